/*
 * Runs the tax storage building of the PVP war screen, which fills with silver over time up to a
 * capacity set by its level. Initilize starts a coroutine that, every second, credits one recovery
 * amount per full minute elapsed since the stored update time. Refresh draws the level, gauge,
 * coin pile and building sprite from the shared building info. Collecting is requested only at
 * half capacity or more. Collecting and upgrading both replace the stored silver and update time
 * with the server's values before redrawing.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PVPWarTaxStorage : MonoBehaviour
{
    public UILabel levelLabel;
    public UILabel taxLabel;
    public GameObject upgradeButton;
    public GameObject storageSpriteSet;
    public UISprite storageBotSprite;
    public UISprite storageTopSprite;

    public UISlider taxPercentBar;

    public void Initilize()
    {
        // Started by name because the upgrade result stops it with StopCoroutine("TaxRecovery"),
        // which only affects coroutines started with that same string.
        StartCoroutine("TaxRecovery");
        Refresh();
    }


    /// <summary>
    /// Restores the empty-gauge look, meaning the sprite, the offset and a zero-width foreground.
    /// Refresh calls it when the fill is zero or less.
    /// </summary>
    void InitPercentBar()
    {
        taxPercentBar.foreground.GetComponent<UISprite>().spriteName = "pvp_Info_gauge_1";
        taxPercentBar.foreground.localPosition = new Vector3(3, 0, 0);
        taxPercentBar.foreground.localScale = new Vector3(0, 8, 1);
    }

    public void Refresh()
    {
        int level = UserDB.instance.pvpWarBuildingInfo.tax_storage_level;

        // Levels are zero-based in the data, so level 0 shows as step 1.
        levelLabel.text = string.Format(Localization.instance.Get("STEP_VALUE"), level + 1);
        GameDB.PVPTaxStorageInfo info = GameDB.instance.GetPVPTaxStorageInfo(level);
        // For example, 600 silver in a storage with a capacity of 1000 gives a fill of 0.6. The
        // same ratio drives the gauge, the coin sprite and the tweens, and the same ratio is
        // recomputed for the collect check.
        float fill = ((float)UserDB.instance.pvpWarBuildingInfo.tax_storage_silver / (float)info.capacity);
        taxPercentBar.sliderValue = fill;

        // At half full or more, the gauge switches sprite, moves to a new offset, widens its
        // foreground by 25 from its current x and sets its height to 35. For a fill strictly
        // between 0 and 0.5, the foreground is left as it was.
        if (fill >= 0.5f)
        {
            taxPercentBar.foreground.GetComponent<UISprite>().spriteName = "pvp_Info_gauge_0";
            Vector3 pos = new Vector3(-9, 0, 0);
            taxPercentBar.foreground.localPosition = pos;
            Vector3 scale = taxPercentBar.foreground.localScale;
            scale = new Vector3(scale.x + 25, 35, taxPercentBar.foreground.localScale.z);
            taxPercentBar.foreground.localScale = scale;
        }
        else if (fill <= 0)
            InitPercentBar();

        taxLabel.text = string.Format("{0}/{1}", UserDB.instance.pvpWarBuildingInfo.tax_storage_silver, info.capacity);

        // The coin pile follows four bands: under 0.1 it is hidden, under 0.5 it is Coin_a, under
        // 0.9 it is Coin_b, and from 0.9 up it is Coin_c. So 0.45 shows Coin_a and 0.95 shows
        // Coin_c.
        if (fill < 0.1f)
            storageTopSprite.gameObject.SetActive(false);
        else if (fill < 0.5f)
        {
            storageTopSprite.gameObject.SetActive(true);
            storageTopSprite.spriteName = "Coin_a";
        }
        else if (fill < 0.9f)
        {
            storageTopSprite.gameObject.SetActive(true);
            storageTopSprite.spriteName = "Coin_b";
        }
        else
        {
            storageTopSprite.gameObject.SetActive(true);
            storageTopSprite.spriteName = "Coin_c";
        }

        storageBotSprite.spriteName = info.image;
        // The building takes the "_open" form of the level's image while the scene's ruin effects
        // are active in the hierarchy.
        if (PVPWarMainScene.instance.ruinEffects.activeInHierarchy)
            storageBotSprite.spriteName = info.image + "_open";

        // The highlight tweens restart whenever the storage reaches the collectable half. Below
        // it, they are reset and disabled so they rest at their start state.
        if (fill >= 0.5f)
        {
            storageTopSprite.GetComponent<TweenColor>().Reset();
            storageTopSprite.GetComponent<TweenColor>().Play(true);

            storageSpriteSet.GetComponent<TweenScale>().Reset();
            storageSpriteSet.GetComponent<TweenScale>().Play(true);
        }
        else
        {
            storageTopSprite.GetComponent<TweenColor>().Reset();
            storageTopSprite.GetComponent<TweenColor>().enabled = false;
            storageSpriteSet.GetComponent<TweenScale>().Reset();
            storageSpriteSet.GetComponent<TweenScale>().enabled = false;
        }
    }


    /// <summary>
    /// Runs once immediately on StartCoroutine, then once per second until stopped.
    /// </summary>
    IEnumerator TaxRecovery()
    {
        while (true)
        {
            DoTaxRecovery();

            yield return new WaitForSeconds(1);
        }
    }


    void DoTaxRecovery()
    {
        GameDB.PVPTaxStorageInfo info = GameDB.instance.GetPVPTaxStorageInfo(UserDB.instance.pvpWarBuildingInfo.tax_storage_level);
        if (info == null)
            return;

        // 꽉 채워져 있으면 건너 뜀.
        if (UserDB.instance.pvpWarBuildingInfo.tax_storage_silver >= info.capacity)
            return;

        bool recovered = false;
        TimeSpan ts = new TimeSpan(0, 1, 0);
        // Time is consumed in whole minutes: each pass moves the update time forward one minute
        // and adds tax_recovery. Example: the time was 3 minutes 30 seconds ago, with 100 silver,
        // a recovery of 50 and a capacity of 1000. Three passes leave 250 silver and an update
        // time 30 seconds ago.
        while (DateTime.Now - UserDB.instance.pvpWarBuildingInfo.tax_storage_updated_time > ts)
        {
            recovered = true;
            if (UserDB.instance.pvpWarBuildingInfo.tax_storage_silver < info.capacity)
            {
                UserDB.instance.pvpWarBuildingInfo.tax_storage_updated_time += ts;
                UserDB.instance.pvpWarBuildingInfo.tax_storage_silver += info.tax_recovery;

                // 충전 해서 꽉 채워지면 멈춤.
                if (UserDB.instance.pvpWarBuildingInfo.tax_storage_silver > info.capacity)
                {
                    // Overflow is clamped to capacity, and the loop stops without consuming the
                    // rest of the elapsed time.
                    UserDB.instance.pvpWarBuildingInfo.tax_storage_silver = info.capacity;
                    break;
                }
            }
            // 더 이상 은행 금고가 채워질 여지가 없으면 나감.
            else
                break;
        }

        // The effect prefab and the redraw happen only on ticks where at least one minute was
        // credited.
        if (recovered == true)
        {
            CommonTools.AddChild(gameObject, Resources.Load("Prefabs/PVPWarTaxEffectPrefab") as GameObject, true);
            Refresh();
        }
    }


    void OnTaxStorageUpgradeButtonClick()
    {
        int currentLevel = UserDB.instance.pvpWarBuildingInfo.tax_storage_level;
        GameDB.PVPTaxStorageInfo curInfo = GameDB.instance.GetPVPTaxStorageInfo(currentLevel);
        GameDB.PVPTaxStorageInfo nextInfo = GameDB.instance.GetPVPTaxStorageInfo(currentLevel + 1);
        if (nextInfo == null)
        {
            CommonTools.MessageBox(Localization.instance.Get("PVP_TAX_STORAGE_UPGRADE_LEVEL_MAX"), UIPopupType.OK, null, null, null, false);
            return;
        }

        if (UserDB.instance.level < nextInfo.unlock_level)
        {
            CommonTools.MessageBox(string.Format(Localization.instance.Get("PVP_TAX_STORAGE_UPGRADE_LEVEL_LIMIT"), nextInfo.unlock_level, UserDB.instance.level), UIPopupType.OK, null, null, null, false);
            return;
        }

        // Two copies of the info prefab show the current and next level. The confirm popup
        // reparents them into its own slots.
        GameObject prefab = Resources.Load("Prefabs/PVPWarTaxStorageInfoPrefab") as GameObject;

        GameObject beforePrefab = Instantiate(prefab) as GameObject;
        beforePrefab.GetComponent<PVPWarTaxStorageInfoPrefab>().SetInfo(curInfo);

        GameObject afterPrefab = Instantiate(prefab) as GameObject;
        afterPrefab.GetComponent<PVPWarTaxStorageInfoPrefab>().SetInfo(nextInfo);

        PVPWarUpgradeConfirmUI.Show(nextInfo.upgrade_cost, beforePrefab, afterPrefab, OnTaxStorageUpgradeMessageBoxResult, null);
    }


    void OnTaxStorageUpgradeMessageBoxResult(params object[] args)
    {
        // args[0] is the cost, because the confirm popup's OnOk passes its stored cost as the
        // first argument. The request is sent only if CheckMoney accepts that amount of silver.
        int cost = Convert.ToInt32(args[0]);
        if (CommonTools.CheckMoney(MoneyType.Silver, cost))
            StartCoroutine(NetworkManager.instance.RequestPVPWarUpgradeTaxStorage(OnTaxStorageUpgradeNetworkResult));
    }


    void OnTaxStorageUpgradeNetworkResult(Dictionary<string, object> result, string error)
    {
        if (string.IsNullOrEmpty(error) == false)
            return;

        // The coroutine is stopped while the level, silver and time are replaced. It is then
        // restarted, so its first tick runs at once against the new values.
        StopCoroutine("TaxRecovery");

        UserDB.instance.pvpWarBuildingInfo.tax_storage_level = Convert.ToInt32(result["TAX_STORAGE_LEVEL"]);
        UserDB.instance.pvpWarBuildingInfo.tax_storage_silver = Convert.ToInt32(result["TAX_STORAGE_SILVER"]);
        string pvp_last_update_time = Convert.ToString(result["TAX_STORAGE_UPDATED_TIME"]);
        // An empty time string restarts the one-minute count from now.
        if (string.IsNullOrEmpty(pvp_last_update_time))
            UserDB.instance.pvpWarBuildingInfo.tax_storage_updated_time = DateTime.Now;
        else
            UserDB.instance.pvpWarBuildingInfo.tax_storage_updated_time = DateTime.Parse(pvp_last_update_time);
        // The deducted price comes from the response's SILVER_COST, not from the cost shown in the
        // popup.
        UserDB.instance.silver = UserDB.instance.silver - Convert.ToInt32(result["SILVER_COST"]);

        StartCoroutine("TaxRecovery");

        Refresh();

        CommonTools.MessageBox(Localization.instance.Get("PVP_TAX_STORAGE_UPGRADE_COMPLETE"), UIPopupType.OK, null, null, null, false);

        PVPWarMainScene.instance.RefreshDefenseTowerUI();
        PVPWarMainScene.instance.mercenaryUI.Refresh();
    }


    void OnCollectTaxClick()
    {
        GameDB.PVPTaxStorageInfo info = GameDB.instance.GetPVPTaxStorageInfo(UserDB.instance.pvpWarBuildingInfo.tax_storage_level);
        float fill = ((float)UserDB.instance.pvpWarBuildingInfo.tax_storage_silver / (float)info.capacity);
        // Matches the 0.5 threshold in Refresh: below half full, only a tooltip is shown and no
        // request is sent.
        if (fill < 0.5f)
        {
            ToolTipMessage.SetMessage(Localization.instance.Get("PVP_COLLECT_TAX_CONDITION_50"), transform.position + new Vector3(0.0f, 0.0f, -1.0f));
            return;
        }
        StartCoroutine(NetworkManager.instance.RequestPVPWarCollectTax(OnCollectTaxNetworkResult));
    }


    void OnCollectTaxNetworkResult(Dictionary<string, object> result, string error)
    {
        if (string.IsNullOrEmpty(error) == false)
            return;

        bool collectSuccess = Convert.ToBoolean(result["COLLECT_SUCCESS"]);
        if (collectSuccess == true)
        {
            int silver = Convert.ToInt32(result["COLLECT_SILVER"]);
            UserDB.instance.silver += silver;
            UserDB.instance.pvpWarBuildingInfo.tax_storage_silver = Convert.ToInt32(result["TAX_STORAGE_SILVER"]);
            string pvp_last_update_time = Convert.ToString(result["TAX_STORAGE_UPDATED_TIME"]);
            if (string.IsNullOrEmpty(pvp_last_update_time))
                UserDB.instance.pvpWarBuildingInfo.tax_storage_updated_time = DateTime.Now;
            else
                UserDB.instance.pvpWarBuildingInfo.tax_storage_updated_time = DateTime.Parse(pvp_last_update_time);

            CommonTools.MessageBox(string.Format(Localization.instance.Get("PVP_COLLECT_TAX_STORAGE"), silver), UIPopupType.OK, null, null, null, false);

            if (result.ContainsKey("DAILY_QUEST"))
            {
                Dictionary<string, object> quest_order = result["DAILY_QUEST"] as Dictionary<string, object>;
                NetworkCommonHandler.instance.OnDailyQuestComplete(quest_order);
            }

            GameDB.PVPTaxStorageInfo taxInfo = GameDB.instance.GetPVPTaxStorageInfo(UserDB.instance.pvpWarBuildingInfo.tax_storage_level);
            int diff = taxInfo.capacity - UserDB.instance.pvpWarBuildingInfo.tax_storage_silver;
            // Counts the one-minute recovery steps left until full, dropping any remainder.
            // Capacity 1000, 400 silver and a recovery of 50 give 12 steps, and the push is set
            // with 720.
            int sec = diff / taxInfo.tax_recovery;

            // The reminder is set only when the player enabled it in push options and at least one
            // step remains.
            if (sec > 0 && UserDB.instance.pushOption.taxGold == true)
                FFNotificationController.UniqueInstance.SetLocalPush(13, sec * 60, Localization.instance.Get("PUSH_MSG_PVPWAR_TAX_FULL"));
        }
        else
        {
            // A failed collection returns before Refresh, so the view keeps its previous state.
            CommonTools.MessageBox(Localization.instance.Get("PVP_TAX_STORAGE_INCORRECT"), UIPopupType.OK, null, null, null, false);
            return;
        }

        Refresh();
    }
}
