/*
 * Manages the PVP shield, a bought protection period during which a shelter effect shows on the
 * TaxStorage object and a countdown runs. Initialize adds the effect and picks the protected or
 * unprotected UI from protect_time in UserDB. A click checks the daily shield allowance and the
 * crystals, then asks for confirmation. The network result stores the new protect_time, schedules
 * a local push for its end, charges crystals and counts the shield. It then restarts the countdown
 * coroutine, which switches the UI back once the time runs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PVPWarProtectPanel : MonoBehaviour
{
    public GameObject protectFacilities;
    public GameObject statusInfoPanel;
    public UILabel remainTime;
    public GameObject protectButton;
    public GameObject protectingButton;

    public UILabel protectCount_2;
    public UILabel protectCount;

    /// <summary>
    /// Created by Initialize and toggled by the countdown and the handlers, so Initialize must run
    /// before them.
    /// </summary>
    private GameObject shalterEffect;

    public void Initialize()
    {
        GameObject taxStorageObject = GameObject.Find("TaxStorage");

        // Found by object name, so a TaxStorage object must exist in the scene when Initialize
        // runs.
        shalterEffect = CommonTools.AddChild(taxStorageObject, Resources.Load("Prefabs/EffectsFx/FX_BaseShalterEffect") as GameObject, false);
        shalterEffect.transform.localPosition = new Vector3(0, -155f, 345f);

        if (UserDB.instance.pvpWarUserInfo.protect_time > DateTime.Now)
        {
            statusInfoPanel.SetActive(true);
            shalterEffect.SetActive(true);

            SetProtectUI(true);
            StartCoroutine(RefreshRemainTimer());
        }
        else
        {
            SetProtectUI(false);
            statusInfoPanel.gameObject.SetActive(false);
            shalterEffect.SetActive(false);
        }
    }

    public void OnProtectButtonClick()
    {
        // The price depends on which shield of the day this is; for example, with 1 already used
        // the key is pvp_shield_crystal_2.
        if (UserDB.instance.pvpWarUserInfo.daily_shield_count < UserDB.instance.vipLevelInfo.reward_pvp_shield)
        {
            string key = string.Format("pvp_shield_crystal_{0}", UserDB.instance.pvpWarUserInfo.daily_shield_count + 1);
            int cost = GameDB.instance.GetBalanceSettingValue(key);
            // pvp_shield_period only goes into the message text; the end time itself comes from
            // the server.
            int time = GameDB.instance.GetBalanceSettingValue("pvp_shield_period");
            
            // Crystals are checked before the confirm box opens and deducted only after the server
            // answers.
            if (!CommonTools.CheckMoney(MoneyType.Crystal, cost))
                return;
            string dayCountText = string.Format("{0}/{1}", UserDB.instance.pvpWarUserInfo.daily_shield_count, UserDB.instance.vipLevelInfo.reward_pvp_shield);
            string message = string.Format(Localization.instance.Get("PVP_PROTECTION_ACTIVATE_BYCRYSTAL"), cost, time, dayCountText);
            
            // Buying while a shield is still running adds a warning line to the same message.
            if (UserDB.instance.pvpWarUserInfo.protect_time > DateTime.Now)
            {
                message += "\n";
                message += string.Format(Localization.instance.Get("PVP_PROTECTION_ACTIVATE_WARNING"), time);
            }
 
            CommonTools.CostMessageBox( message, ITEMSALETYPE.CRYSTAL,
                cost, UIPopupType.YN, OnProtectMessageBoxResult, null);
        }
        else
        {
            // Once the allowance is used up, players below the top VIP level are offered the VIP
            // shop; at the top level only an info message is shown.
            if (!UserDB.instance.isLastVipLevel())
            {
                UIPopup popup = CommonTools.MessageBox(Localization.instance.Get("PVP_PROTECTION_CONSUME_ALL"), UIPopupType.YN, OnProtectionConsumeAllPopup);
                popup.ChangeButtonName(UIPopupState.SUBMIT, Localization.Localize("INQUIRE_VIP"));
            }
            else
            {
                CommonTools.MessageBox(Localization.Localize("PVP_PROTECTION_CONSUME_ALL_IF_LAST_VIP_LEVEL"));
            }
        }
    }

    private void OnProtectionConsumeAllPopup(UIPopupState state)
    {
        if (state == UIPopupState.SUBMIT)
        {
            ItemShopUI.Show(ITEMSHOPCATEGORY.VIP_BENEFIT);
        }
    }

    public void OnProtectMessageBoxResult(UIPopupState state)
    {
        if (state == UIPopupState.SUBMIT)
        {
            StartCoroutine(NetworkManager.instance.RequestPVPWarActivateProtection(
                new NetworkManager.ResultHandler(this.OnProtectNetworkResult)));
        }
    }

    private void OnProtectNetworkResult(Dictionary<string, System.Object> result, string error)
    {
        if (!string.IsNullOrEmpty(error))
            return;

        StopCoroutine("RefreshRemainTimer");

        string protectTimeStr = Convert.ToString(result["PROTECT_TIME"]);
        // An empty PROTECT_TIME is stored as a date in the past, so every later protect_time >
        // DateTime.Now check treats the shield as expired.
        if (string.IsNullOrEmpty(protectTimeStr))
        {
            UserDB.instance.pvpWarUserInfo.protect_time = new DateTime(2000, 1, 1);
        }
        else
        {
            UserDB.instance.pvpWarUserInfo.protect_time = DateTime.Parse(protectTimeStr);
        }

        TimeSpan protectionRemainTime = UserDB.instance.pvpWarUserInfo.protect_time - DateTime.Now;
        
        // Schedules the push only when time remains and the player's pvpShield option is on; the
        // seconds are cut to an int.
        if (protectionRemainTime.TotalSeconds > 0 && UserDB.instance.pushOption.pvpShield)
        {
            FFNotificationController.UniqueInstance.SetLocalPush((int) NotificationType.PVP_PROTECT, (int) protectionRemainTime.TotalSeconds, Localization.instance.Get("PUSH_MSG_PVPWAR_PROTECTEND"));
        }

        // The daily count goes up before SetProtectUI reads it, so the shown count includes this
        // shield.
        UserDB.instance.crystal -= Convert.ToInt32(result["COST_CRYSTAL"]);
        UserDB.instance.pvpWarUserInfo.daily_shield_count++;

        StartCoroutine(RefreshRemainTimer());
        SetProtectUI(true);

        // AppsFlyer
        List<KeyValuePair<string, string>> b_info_CL   = new List<KeyValuePair<string, string>>();
        b_info_CL.Add(new KeyValuePair<string, string>("DETAIL_USAGE", "PVP_PROTECT"));
        b_info_CL.Add(new KeyValuePair<string, string>("COUNT", "1"));
        ExternalSDKManager.UniqueInstance.sendAppsFlyerEvent("USE_CRYSTAL", b_info_CL);
    }

    // 만료까지 남은 시간 텍스트 업데이트
    private IEnumerator RefreshRemainTimer()
    {
        // Ticks once a second; once the time runs out it hides the panel and effect, shows the buy
        // button and the loop ends.
        while (true)
        {
            // Recomputed on every tick from protect_time, so a time written by
            // OnProtectNetworkResult shows on the next tick.
            TimeSpan ts = UserDB.instance.pvpWarUserInfo.protect_time - DateTime.Now;
            if (ts.TotalSeconds > 0)
            {
                statusInfoPanel.gameObject.SetActive(true);
                shalterEffect.SetActive(true);

                // TotalHours keeps the hours past one day; for example, 1 day 2 h 5 min 9 s shows
                // as 26:05:09.
                remainTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)ts.TotalHours, ts.Minutes, ts.Seconds);
                yield return new WaitForSeconds(1f);
            }
            else
            {
                statusInfoPanel.gameObject.SetActive(false);
                shalterEffect.SetActive(false);
                SetProtectUI(false);
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// false shows the buy button with the next shield's price and the used/allowed count; true
    /// shows the protecting button with the same count.
    /// </summary>
    private void SetProtectUI(bool flag)
    { 
        if (!flag)
        {
            protectButton.SetActive(true);
            protectingButton.SetActive(false);
            protectButton.transform.FindChild("Cost").GetComponent<UILabel>().text =
                GameDB.instance.GetBalanceSettingValue(string.Format("pvp_shield_crystal_{0}", UserDB.instance.pvpWarUserInfo.daily_shield_count + 1)).ToString();
            protectCount_2.text = string.Format("{0}/{1}", 
                UserDB.instance.pvpWarUserInfo.daily_shield_count, UserDB.instance.vipLevelInfo.reward_pvp_shield);
        }
        else
        {
            protectButton.SetActive(false);
            protectingButton.SetActive(true);
            protectCount.text = string.Format("{0}/{1}", UserDB.instance.pvpWarUserInfo.daily_shield_count, UserDB.instance.vipLevelInfo.reward_pvp_shield);
        }
    }
}
