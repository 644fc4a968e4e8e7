/*
 * Runs the PvP base scene: it loads the player's war data from the server, builds the base screen
 * from it, and handles exploring, buying attack points, starting battles and ranking-event
 * rewards. Start ensures a war user record exists, then requests scene info; OnEnterWarResult
 * stores the reply in UserDB and only then calls Initialize, which sets up the info view,
 * facilities, towers and leader display. Nearly all state lives in UserDB, so these callbacks work
 * by writing there first and refreshing widgets after. A ranking reward reply requests scene info
 * again, which runs Initialize a second time.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class PVPWarMainScene : MonoBehaviour
{
    #region Attributes

    /// <summary>
    /// Set in Awake to the most recent scene object so other code can reach it without a reference.
    /// </summary>
    public static PVPWarMainScene instance;

    public UnityEngine.GameObject bgEventPanel;
    public UITexture bg;
    public UITexture bgEvent;

    public PVPWarMainSceneInfoView infoView;
    public GameObject ruinEffects;
    public GameObject pvpFacilities;
    public PVPWarProtectPanel protectPanel;
    public PVPWarTaxStorage taxStorage;
    public PVPWarMecenary mercenaryUI;
    public PVPAlarm pvpAlarm;

    public FeverInfo feverInfo;
    public BuffInfo buffInfo;
    /// <summary>
    /// Fever and buff events from the last fever reply, kept so UpdateFeverEventInfo and
    /// OnFeverEvent can both read them after the reply is handled.
    /// </summary>
    private System.Collections.Generic.List<FeverInfo.EventInfo> _feverEventInfoList = new System.Collections.Generic.List<FeverInfo.EventInfo>();

    /// <summary>
    /// Holds the choice made in BattleStart until OnPVPWarStartResult, which needs it to decide
    /// whether an auto-battle result must be stored.
    /// </summary>
    private bool _isAuto = false;
    public GameObject eventdisp;
    public GameObject buffdisp;

    /// <summary>
    /// One widget per shown tower; the index passed to SetMyDefenseTower is the tower's slot in the
    /// building info arrays.
    /// </summary>
    public PVPWarDefenseTower[] defenseTowerUIs = new PVPWarDefenseTower[4];

    public ClassGrade gradeUI;
    public UIAnimationCharacter charAniSprite;
    public UILabel levelLabel;
    public UILabel strengthLabel;
    public UISprite classIcon;
    public UISprite leaderIcon;
    public UILabel defenseUnitLabel;

    /// <summary>
    /// Set by OnEnterWarResult from the presence of GET_REWARD and read by
    /// CheckPvpRankingEventReward during Initialize.
    /// </summary>
    private bool isGetReward = false;

    #endregion

    #region Unity Core

    void Awake()
    {
        ContentsRollBook.Check("PvP");
        instance = this;
    }

    /// <summary>
    /// Facilities stay hidden until Initialize runs. An event_srl of -1 makes the create request
    /// run and finish before the enter request, because of the yield. The fever request is started
    /// without waiting on it, so its reply can arrive before or after Initialize.
    /// </summary>
    IEnumerator Start()
    {
        UserDB.instance.selectGameMode = BattleSetupInfo.GameMode.PvP;

        bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("BG_PVP_a_noblur") as Texture;

        pvpFacilities.SetActive(false);
        if (UserDB.instance.pvpWarUserInfo.event_srl == -1)
        {
            yield return StartCoroutine(NetworkManager.instance.RequestCreatePVPWarUserInfo(null));
        }

        yield return StartCoroutine(NetworkManager.instance.RequestEnterPVPWarSceneInfo(OnEnterWarResult));
        StartCoroutine(NetworkManager.instance.RequestGetFeverEventInfo(UserDB.instance.gsn, 1, OnReceiveFeverEventInfo));
    }

    void Initialize()
    {
        if (UserDB.instance.IsValidPvpRankingEvent())
        {
            bgEvent.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("BG_PVP_a_noblur_event") as Texture;
            bgEventPanel.SetActive(true);
        }
        else
        {
            bgEventPanel.SetActive(false);
        }

        pvpFacilities.SetActive(true);
        infoView.Initialize();

        protectPanel.Initialize();
        taxStorage.Initilize();
        mercenaryUI.Initialize();

        InitDefenseTowerUI();
        SetLeaderCharacter();
        CheckPvpRankingEventReward();

        // The old id is read before the newest one is stored, so the comparison below uses the
        // value from the previous visit.
        int lastCheckedPvPRecordID = PlayerPrefsWrapper.GetInt("LastCheckedPVPRecordID", 0);
        if (UserDB.instance.pvpWarRecords.Count > 0)
        {
            PlayerPrefsWrapper.SetInt("LastCheckedPVPRecordID", UserDB.instance.pvpWarRecords[0].id);
            // Ruins and the record list appear only for a record newer than the last one seen
            // whose opponent won; since the id is saved first, the same record does not trigger
            // them on the next visit.
            if (UserDB.instance.pvpWarRecords[0].id > lastCheckedPvPRecordID &&
                UserDB.instance.pvpWarRecords[0].opp_win == 1)
            {
                ruinEffects.SetActive(true);
                PVPWarRecordListView.Show();
            }
        }

            FETutorial.TutorialStart();
    }

    void InitDefenseTowerUI()
    {
        for (int i = 0; i < defenseTowerUIs.Length; ++i)
        {
            defenseTowerUIs[i].SetMyDefenseTower(i);
        }

        // Started by name, so a later StopCoroutine with the same name can end it; each call to
        // Initialize starts another copy.
        StartCoroutine("DefunseTowerDurabilityRecovery");
    }

    public void RefreshDefenseTowerUI()
    {
        for (int i = 0; i < defenseTowerUIs.Length; ++i)
        {
            defenseTowerUIs[i].Refresh();
        }
    }

    /// <summary>
    /// Runs the hourly catch-up once a minute, so recovery lands at most about a minute after each
    /// full hour passes.
    /// </summary>
    IEnumerator DefunseTowerDurabilityRecovery()
    {
        while (true)
        {
            DefunseTowerDoDurabilityRecovery();

            yield return new WaitForSeconds(1f * 60f);
        }
    }

    /// <summary>
    /// Catches up one hour per loop pass and moves the stored time forward by exactly an hour, so
    /// partial hours carry over. Example: a stored time 2h30m old runs the loop twice and leaves it
    /// 30m old. Towers with level -1 are skipped. Durability is capped at 100; with a recovery
    /// setting of 10, 95 becomes 100.
    /// </summary>
    void DefunseTowerDoDurabilityRecovery()
    {
        TimeSpan hour = new TimeSpan(1, 0, 0);
        while (DateTime.Now - UserDB.instance.pvpWarBuildingInfo.tax_storage_updated_time > hour)
        {
            UserDB.instance.pvpWarBuildingInfo.tax_storage_updated_time += hour;

            for (int i = 0; i < 6; ++i)
            {
                if (UserDB.instance.pvpWarBuildingInfo.defense_tower_level[i] > -1)
                {
                    UserDB.instance.pvpWarBuildingInfo.defense_tower_durability[i] += GameDB.instance.GetBalanceSettingValue("pvp_building_durability_recovery");
                    UserDB.instance.pvpWarBuildingInfo.defense_tower_durability[i] = Mathf.Min(UserDB.instance.pvpWarBuildingInfo.defense_tower_durability[i], 100);

                    defenseTowerUIs[i].Refresh();
                }
            }
        }
    }

    void OnExploreButtonClick()
    {
        FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.ClickPvPExploreButton);
        Explore();
    }
    #endregion

    #region Statics

    #endregion

    #region Public Methods

    /// <summary>
    /// With attack points left, exploring goes straight to the server. With none, the VIP check may
    /// show its own message and stop here; otherwise a yes/no box offers a refill at the crystal
    /// price from the balance settings.
    /// </summary>
    public void Explore()
    {
        if (UserDB.instance.pvpWarUserInfo.attack_ap > 0)
        {
            StartCoroutine(NetworkManager.instance.RequestPVPWarExplore(OnExploreWarResult));
        }
        else
        {
            if (CommonTools.ShowMessageBoxLackVipIf(VipRequisiteLevel.reward_pvp_charge_attackcount, "VIP_LACK_PVP_AP_REFILL", "VIP_LACK_PVP_AP_REFILL_MAX"))
            {
                return;
            }

            string message = string.Format(Localization.instance.Get("PVPWAR_SCENE_REFILL"),
                           GameDB.instance.GetBalanceSettingValue("pvp_attack_count_crystal"));

            CommonTools.MessageBox(message, UIPopupType.YN, OnRecoveryFreeChanceByCrystal);
        }
    }

    /// <summary>
    /// An empty update time from the server falls back to the device clock. A reply without OPP_GSN
    /// means no opponent was found, and only a failure message is shown.
    /// </summary>
    void OnExploreWarResult(Dictionary<string, object> result, string error)
    {
        if (!string.IsNullOrEmpty(error))
        {
            return;
        }

        UserDB.instance.pvpWarUserInfo.attack_ap = Convert.ToInt32(result["ATTACK_AP"]);
        var attack_ap_updated_time = Convert.ToString(result["ATTACK_AP_UPDATED_TIME"]);
        if (string.IsNullOrEmpty(attack_ap_updated_time))
        {
            UserDB.instance.pvpWarUserInfo.attack_ap_updated_time = DateTime.Now;
        }
        else
        {
            UserDB.instance.pvpWarUserInfo.attack_ap_updated_time = DateTime.Parse(attack_ap_updated_time);
        }
        if (result.ContainsKey("OPP_GSN"))
        {
            long opp_gsn = Convert.ToInt64(result["OPP_GSN"]);
            int grade = Convert.ToInt32(result["OPP_GRADE"]);
            int land_id = Convert.ToInt32(result["OPP_LAND"]);
            PVPWarExploreResultOppUser.Show(opp_gsn, land_id, grade);
        }
        else
        {
            CommonTools.MessageBox(Localization.instance.Get("PVP_EXPLORE_FAILED"), UIPopupType.OK, null);
        }
    }

    /// <summary>
    /// Refused with a message if points are already above zero by the time the player confirms.
    /// </summary>
    void OnRecoveryFreeChanceByCrystal(UIPopupState state)
    {
        if (state == UIPopupState.SUBMIT)
        {
            if (UserDB.instance.pvpWarUserInfo.attack_ap > 0)
            {
                CommonTools.MessageBox(Localization.instance.Get("CANNOT_CHARGE_ATTACK_AP"), UIPopupType.OK, null);
                return;
            }

            StartCoroutine(NetworkManager.instance.RequestPVPWarAPRecoveryByCrystal(OnRecoveryAPByCrystalNetworkResult));
        }
    }

    /// <summary>
    /// The crystal cost comes from the server reply and is subtracted from the local balance, then
    /// the spend is reported as an analytics event with a count of 1.
    /// </summary>
    void OnRecoveryAPByCrystalNetworkResult(Dictionary<string, object> result, string error)
    {
        if (!string.IsNullOrEmpty(error))
        {
            return;
        }

        UserDB.instance.pvpWarUserInfo.attack_ap = Convert.ToInt32(result["ATTACK_AP"]);
        var attack_ap_updated_time = Convert.ToString(result["ATTACK_AP_UPDATED_TIME"]);
        if (string.IsNullOrEmpty(attack_ap_updated_time))
        {
            UserDB.instance.pvpWarUserInfo.attack_ap_updated_time = DateTime.Now;
        }
        else
        {
            UserDB.instance.pvpWarUserInfo.attack_ap_updated_time = DateTime.Parse(attack_ap_updated_time);
        }
        UserDB.instance.crystal -= Convert.ToInt32(result["COST_CRYSTAL"]);


        List<KeyValuePair<string, string>> ExternalKeyValue = new List<KeyValuePair<string, string>>();
        ExternalKeyValue.Add(new KeyValuePair<string, string>("DETAIL_USAGE", "RECHARGE_PVP_SEARCH_USER"));
        ExternalKeyValue.Add(new KeyValuePair<string, string>("COUNT", "1"));
        MonoSingleton<ExternalSDKManager>.UniqueInstance.sendAppsFlyerEvent("USE_CRYSTAL", ExternalKeyValue);  //use_crystal
    }

    /// <summary>
    /// The attack-point cost from the balance settings is passed to InvadeHelper, which decides
    /// whether the battle can start. The opponent is read from memory prefs under PvPOppUserGsn, so
    /// it must be stored there before this call. Protect time is set to now locally before the
    /// request is sent.
    /// </summary>
    public void BattleStart(bool isAuto)
    {
        _isAuto = isAuto;
        int money = GameDB.instance.GetBalanceSettingValue("pvp_attack_ap");
        if (InvadeHelper.IsInvadableState(money, 0, 0, BattleSetupInfo.GameMode.PvP))
        {
            //network battle start

            long oppGsn = MemPlayerPrefs.instance.GetInt64("PvPOppUserGsn");

            UserDB.instance.pvpWarUserInfo.protect_time = System.DateTime.Now;
            StartCoroutine(NetworkManager.instance.RequestPvPWarStart(oppGsn, _isAuto, OnPVPWarStartResult));
        }
    }

    void OnPVPWarStartResult(Dictionary<string, object> result, string error)
    {
        if (!string.IsNullOrEmpty(error))
        {
            return;
        }

        // AP values in the reply are applied before the scene changes, whatever the battle mode.
        NetworkCommonHandler.instance.OnAPInfoResult(result);

        // Auto battles are resolved by the server; its result is kept in memory prefs for the
        // battle scene. Without it, the battle scene is not loaded.
        if (_isAuto)
        {
            if (result.ContainsKey("AUTO_BATTLE"))
            {
                MemPlayerPrefs.instance.SetObject("PvPAutoBattleResult", result["AUTO_BATTLE"] as Dictionary<string, object>);
            }
            else
            {
                CommonTools.LogError("No auto battle result");
                return;
            }
        }

        CommonTools.LoadBattleScene(BattleSetupInfo.GameMode.PvP, _isAuto);
    }

    void OnCreatePVPUserResult(Dictionary<string, object> result, string error)
    {

    }


    /// <summary>
    /// Stores every part of the reply in UserDB before Initialize, which reads it. Missing ranking
    /// sections reset to empty or initial events. PVP_WAR_INFO and PVP_WAR_BUILDING_INFO are read
    /// with the indexer, so a reply without them throws KeyNotFoundException.
    /// </summary>
    void OnEnterWarResult(Dictionary<string, object> result, string error)
    {
        if (!string.IsNullOrEmpty(error))
        {
            return;
        }

        if (result.ContainsKey("NEXT_RANK_EVENT"))
            UserDB.instance.LoadPVPWarNextRankingEventInfo(result["NEXT_RANK_EVENT"] as Dictionary<string, object>);
        else
        {
            UserDB.instance.pvpNextRankingEvent = null;
            UserDB.instance.pvpNextRankingEvent = new UserDB.PVPRankingEvent();
        }

        if (result.ContainsKey("PVP_RANK_EVENT"))
            UserDB.instance.LoadPVPWarRankingEventInfo(result["PVP_RANK_EVENT"] as Dictionary<string, object>);
        else
        {
            UserDB.instance.InitPvpWarCurrentEvent();
        }

        if (result.ContainsKey("PREV_RANK_RECORD"))
            UserDB.instance.LoadPVPWarPrevRankingEventRecord(result["PREV_RANK_RECORD"] as Dictionary<string, object>);

        UserDB.instance.LoadPVPWarInfo(result["PVP_WAR_INFO"] as Dictionary<string, object>);
        UserDB.instance.LoadPVPWarBuildingInfo(result["PVP_WAR_BUILDING_INFO"] as Dictionary<string, object>);

        if (result.ContainsKey("PVP_WAR_RECORD"))
        {
            UserDB.instance.LoadPVPWarRecord(result["PVP_WAR_RECORD"] as List<object>);
        }
        // Only the key's presence matters; its value is not read.
        if (result.ContainsKey("GET_REWARD"))
            isGetReward = true;
        else
            isGetReward = false;
        // The alarm is optional, so it is checked for null.
        if (pvpAlarm != null)
            pvpAlarm.UpdateContinuousWinAlarm();
        Initialize();
    }

    /// <summary>
    /// Returns the base map for a grade from GameDB; the lookup result is used without a null
    /// check.
    /// </summary>
    public static int GetMapID(int grade)
    {
        GameDB.PVPUserBaseMapInfo info = GameDB.instance.GetPVPUserBaseMapInfo(grade);
        return info.map_id;
    }

    void OnWarRecordButtonClick()
    {
        PVPWarRecordListView.Show();
    }

    void OnUserBaseMapButtonClick()
    {
        CommonTools.LoadLevel("PVPWarBaseSelectScene");
    }

    /// <summary>
    /// Shows the current event's ranks when one is running, else the previous event's, else a
    /// message.
    /// </summary>
    void OnRankButtonClick()
    {
        if (UserDB.instance.IsValidPvpRankingEvent())
            PVPWarRankingEventRankUI.Show(true);
        else if (UserDB.instance.HasPrevPvpRankingEvent())
            PVPWarRankingEventRankUI.Show(false);
        else
            CommonTools.MessageBox(Localization.instance.Get("PVP_NO_RANK_GRADE_INFO"), UIPopupType.OK);
    }

    /// <summary>
    /// Chooses between the current and previous event in the same way as OnRankButtonClick.
    /// </summary>
    void OnRewardButtonClick()
    {
        if (UserDB.instance.IsValidPvpRankingEvent())
            PVPWarRankingRewardUI.Show(true);
        else if (UserDB.instance.HasPrevPvpRankingEvent())
            PVPWarRankingRewardUI.Show(false);
        else
            CommonTools.MessageBox(Localization.instance.Get("PVP_NO_RANK_REWARD_INFO"), UIPopupType.OK);
    }

    void OnHonorShopButtonClick()
    {
        ItemShopUI.Show(ITEMSHOPCATEGORY.HONOR_SHOP);
    }

    /// <summary>
    /// Clears the map feature info and buff feature id before rebuilding the list, so values from
    /// an earlier reply do not survive. A missing or non-list EVENT_LIST leaves the list empty.
    /// </summary>
    void OnReceiveFeverEventInfo(Dictionary<string, object> result, string error)
    {
        if (!string.IsNullOrEmpty(error))
        {
            return;
        }

        UserDB.instance.pvpMapFeatureInfo = null;
        UserDB.instance.buffevent_map_feature_id = 0;

        var eventList = result["EVENT_LIST"] as List<object>;
        _feverEventInfoList.Clear();
        if(eventList != null)
        {
            foreach (var obj in eventList)
            {
                var eventInfo = new FeverInfo.EventInfo(obj);
                _feverEventInfoList.Add(eventInfo);
            }
        }

        UpdateFeverEventInfo();
    }

    /// <summary>
    /// Each panel is shown only when its UpdateInfo returns true. BuffInfo also gets
    /// RefreshOpenedBuffEvent so it can redraw the buff display while that is open.
    /// </summary>
    void UpdateFeverEventInfo()
    {
        if (feverInfo.UpdateInfo(_feverEventInfoList))
        {
            feverInfo.gameObject.SetActive(true);
        }
        else
        {
            feverInfo.gameObject.SetActive(false);
        }

        if (buffInfo.UpdateInfo(_feverEventInfoList, RefreshOpenedBuffEvent))
        {
            buffInfo.gameObject.SetActive(true);
        }
        else
        {
            buffInfo.gameObject.SetActive(false);
        }
    }

    void RefreshOpenedBuffEvent()
    {
        if(buffdisp.activeSelf)
        {
            OnBuffEvent();
        }
    }

    /// <summary>
    /// Fills the buff display from BuffInfo's description and the map feature description stored in
    /// UserDB.
    /// </summary>
    void OnBuffEvent()
    {
        buffdisp.SetActive(true);
        UILabel buffdesc = buffdisp.transform.Find("BuffDesc").GetComponent<UILabel>();
        UILabel bufflebel = buffdisp.transform.Find("BuffLebel").GetComponent<UILabel>();
        BuffInfo buff = buffInfo.GetComponent<BuffInfo>();
        buffdesc.text = buff.buff_desc;
        bufflebel.text = UserDB.instance.pvpMapFeatureInfo.desc;
    }

    /// <summary>
    /// Adds up bonuses across fever_type 0 events only, then packs the non-zero ones into the top
    /// labels. Example: sums of 0, 5, 0 and 3 show character EXP in Txt_1 and honor in Txt_2, while
    /// Txt_3 and Txt_4 stay hidden.
    /// </summary>
    void OnFeverEvent()
    {
        eventdisp.SetActive(true);
        int[] values = new int[4];
        string[] descFormat = new string[4] { "PVP_FEVER_LEADER_EXP", "PVP_FEVER_CHARACTER_EXP", "PVP_FEVER_SILVER", "PVP_FEVER_HONOR" };
        foreach (var info in _feverEventInfoList)
        {
            if (info.fever_type == 0)
            {
                values[0] += info.bonusExp;
                values[1] += info.bonusCharacterExp;
                values[2] += info.bonusSilver;
                values[3] += info.bonusHonorPoint;
            }
        }
        eventdisp.transform.Find("Txt_1").gameObject.SetActive(false);
        eventdisp.transform.Find("Txt_2").gameObject.SetActive(false);
        eventdisp.transform.Find("Txt_3").gameObject.SetActive(false);
        eventdisp.transform.Find("Txt_4").gameObject.SetActive(false);

        int idx = 1;
        for (int i = 0; i < 4; i++)
        {
            if (values[i] > 0)
            {
                string name = "Txt_" + idx.ToString();
                eventdisp.transform.Find(name).gameObject.SetActive(true);
                UILabel txt = eventdisp.transform.Find(name).GetComponent<UILabel>();
                string message = string.Format( Localization.instance.Get(descFormat[i]), values[i]);
                txt.text = message;
                idx++;
            }
        }
    }

    void OnCloseEventDisp()
    {
        eventdisp.SetActive(false);
        buffdisp.SetActive(false);
    }
    /// <summary>
    /// Shows the character in slot 0 of the current defense unit. The strength label gets "+n" for
    /// a positive grade and "0" otherwise. The unit number is shown one-based, so unit 0 reads as
    /// 1.
    /// </summary>
    public void SetLeaderCharacter()
    {
        long srl = UserDB.instance.GetCharacterSrlBySlotID(0, UserDB.instance.defenseUnit);
        UserDB.UserOwnedCharacter info = UserDB.instance.GetUserOwnedCharacter(srl);

        gradeUI.UpdateGrade( info.grade);
        classIcon.spriteName = info.characterInfo.GetClassIcon(false);
        levelLabel.text = string.Format("Lv {0}", info.level);
        strengthLabel.text = info.strengthGrade.ToString();
        if ( info.strengthGrade > 0)
        {
            strengthLabel.text = string.Format("+{0}", info.strengthGrade);
        }
        else
        {
            strengthLabel.text = "0";
        }
        charAniSprite.SetCharacter(info.characterID, info.strengthGrade, 0.55f);

        defenseUnitLabel.text = Localization.instance.Get("PVP_DEFENSE_BASE") + string.Format(" {0}", UserDB.instance.defenseUnit+1);
    }

    void CheckPvpRankingEventReward()
    {
        if (isGetReward)
        {
            StartCoroutine(NetworkManager.instance.RequestPVPWarRankingEventEndReward(OnRankingEventRewardResult));
        }
    }

    /// <summary>
    /// Shows the result popup only when the reply has REWARD_LIST, with one entry per row.
    /// Afterwards it asks for scene info again, which runs OnEnterWarResult and Initialize again
    /// with fresh data. Another reward request follows only if that reply has GET_REWARD again.
    /// </summary>
    void OnRankingEventRewardResult(Dictionary<string, object> result, string error)
    {
        if (!string.IsNullOrEmpty(error))
        {
            return;
        }
        int rank = Convert.ToInt32(result["RANK"]);
        int grade = Convert.ToInt32(result["GRADE"]);
        int score = Convert.ToInt32(result["SCORE"]);
        int win = Convert.ToInt32(result["WIN"]);
        int lose = Convert.ToInt32(result["LOSE"]);

        if (result.ContainsKey("REWARD_LIST"))
        {
            List<UserDB.PVPRankingRewardInfo.Reward> rewardList = new List<UserDB.PVPRankingRewardInfo.Reward>();
            var reward = result["REWARD_LIST"] as List<object>;
            foreach (object row in reward)
            {
                Dictionary<string, object> info = row as Dictionary<string, object>;
                UserDB.PVPRankingRewardInfo.Reward r = new UserDB.PVPRankingRewardInfo.Reward();
                r.type = Convert.ToInt32(info["type"]);
                r.value = Convert.ToInt32(info["value"]);
                r.count = Convert.ToInt32(info["count"]);
                rewardList.Add(r);
            }
            PVPWarRankingResultUI.Show(rank, grade, score, win, lose, rewardList);
        }
        StartCoroutine(NetworkManager.instance.RequestEnterPVPWarSceneInfo(OnEnterWarResult));
    }
    #endregion
}
