/*
 * Fills the info panel on the PvP base screen from UserDB and GameDB: while a ranking event is
 * running, it shows the player's standing, the time left, the event map and the rewards for their
 * bracket. Otherwise it shows the previous event's result and the schedule of the next one.
 * Initialize is the entry point and picks the panel; PVPWarMainScene calls it every time scene
 * data is loaded, so every setter must overwrite what an earlier call left.
 */
using UnityEngine;

public class PVPWarMainSceneInfoView : MonoBehaviour
{
    public GameObject pvpWarPanel;
    public GameObject rankingPanel;
    public UILabel titleLable;
    public GameObject pvpWarPrevRank;
    public GameObject pvpWarNoPrev;
    public UISprite pvpWarPrevGradeIcon;
    public UILabel pvpWarPrevGradeLabel;
    public UILabel pvpWarPrevRankLabel;
    public GameObject pvpWarTipInfo;
    public UILabel pvpWarTipLabel;
    public GameObject pvpWarNextRankMap;
    public GameObject pvpWarNextRankInfo;
    public UITexture pvpWarNextRankMapTexture;
    public GameObject pvpWarNoNext;
    public UILabel pvpWarNextRankNameLabel;
    public UILabel pvpWarNextRankStartLabel;
    public UILabel pvpWarNextRankEndLabel;
    public UITexture rankingEventMapTexture;
    public UISprite rankingEventGradeIcon;
    public UILabel rankingEventGradeLabel;
    public UILabel rankingEventRankLabel;
    public UILabel rankingEventScoreLabel;
    public UILabel rankingEventRecordLabel;
    public UILabel rankingEventTipLabel;
    public UILabel rankingEventPeriodLabel;

    public UIGrid rewardGrid;
    public GameObject rewardPrefab;

    public void Initialize()
    {
        if (!UserDB.instance.IsValidPvpRankingEvent())
        {
            pvpWarPanel.SetActive(true);
            rankingPanel.SetActive(false);
            SetPvpWarInfo();
        }
        else
        {
            pvpWarPanel.SetActive(false);
            rankingPanel.SetActive(true);
            SetPvpRankingEventInfo();
        }
    }

    void SetPvpRankingEventInfo()
    {
        titleLable.text = UserDB.instance.pvpRankingEvent.eventName;

        // A player with no wins or losses in this event gets placeholders instead of grade, rank
        // and score.
        if (UserDB.instance.pvpWarUserInfo.attack_win_count + UserDB.instance.pvpWarUserInfo.attack_lost_count <= 0)
        {
            rankingEventGradeIcon.gameObject.SetActive(false);
            rankingEventGradeLabel.text = "--";
            rankingEventRankLabel.text = string.Format(Localization.instance.Get("PVP_RANK_2"), "--");
            rankingEventScoreLabel.text = string.Format(Localization.instance.Get("PVP_RANK_SCORE"), 0);
            rankingEventRecordLabel.text = string.Format(Localization.instance.Get("PVP_RANK_RECORD"), 0, 0);
        }
        else
        {
            rankingEventGradeIcon.gameObject.SetActive(true);
            var gradeInfo = GameDB.instance.GetPVPGradeInfo(UserDB.instance.pvpWarUserInfo.grade);
            rankingEventGradeIcon.spriteName = string.Format("ClassIcon_{0}", UserDB.instance.pvpWarUserInfo.grade);
            rankingEventGradeLabel.text = gradeInfo.grade_name;
            rankingEventRankLabel.text = string.Format(Localization.instance.Get("PVP_RANK_2"), UserDB.instance.pvpWarUserInfo.rank);
            rankingEventScoreLabel.text = string.Format(Localization.instance.Get("PVP_RANK_SCORE"), UserDB.instance.pvpWarUserInfo.rank_point);
            rankingEventRecordLabel.text = string.Format(Localization.instance.Get("PVP_RANK_RECORD"), UserDB.instance.pvpWarUserInfo.attack_win_count, UserDB.instance.pvpWarUserInfo.attack_lost_count);
        }

        rankingEventTipLabel.text = UserDB.instance.pvpRankingEvent.tipTextCurrent;

        // Shows the remaining time in the largest unit above 1, truncated. Example: 2.7 days shows
        // 2 days, and 20 hours shows 20 hours. With one minute or less left, no branch matches and
        // the label keeps its earlier text. Before the start time, or after the end, the
        // season-end message is shown.
        System.TimeSpan time = UserDB.instance.pvpRankingEvent.endDate - System.DateTime.Now;
        if (System.DateTime.Now > UserDB.instance.pvpRankingEvent.startTime && time.Ticks > 0)
        {
            if (time.TotalDays > 1)
                rankingEventPeriodLabel.text = string.Format(Localization.instance.Get("PVPWAR_SEASON_END_REMAIN_DAY"), (int)time.TotalDays);
            else if (time.TotalHours > 1)
                rankingEventPeriodLabel.text = string.Format(Localization.instance.Get("PVPWAR_SEASON_END_REMAIN_HOUR"), (int)time.TotalHours);
            else if (time.TotalMinutes > 1)
                rankingEventPeriodLabel.text = string.Format(Localization.instance.Get("PVPWAR_SEASON_END_REMAIN_MIN"), (int)time.TotalMinutes);
        }
        else
        {
            rankingEventPeriodLabel.text = Localization.instance.Get("PVPWAR_SEASON_END_MSG");
        }

        var map = GameDB.instance.GetMapInfo(UserDB.instance.pvpRankingEvent.mapId);
        rankingEventMapTexture.mainTexture = AssetBundleManager.instance.LoadBackgroundImage(map.pvp_ranking_mininmap) as Texture;

        SetReward();
    }

    /// <summary>
    /// Shows the rewards for the player's current bracket. Players with no battles get no grid.
    /// </summary>
    void SetReward()
    {
        // The scene is entered again after a season reward: the earlier call's slots go first. Destroy
        // waits for the frame's end, so they are hidden too and Reposition skips them.
        foreach (Transform child in rewardGrid.transform)
        {
            child.gameObject.SetActive(false);
            Destroy(child.gameObject);
        }

        if (UserDB.instance.pvpWarUserInfo.attack_win_count + UserDB.instance.pvpWarUserInfo.attack_lost_count <= 0)
        {
            rewardGrid.gameObject.SetActive(false);
            return;
        }

        rewardGrid.gameObject.SetActive(true);

        int rank = UserDB.instance.pvpWarUserInfo.rank;
        bool isSkip = false;
        int percent = 0;

        // With no user count, percent stays 0, so percentage brackets are matched as if at the
        // top.
        if (UserDB.instance.pvpRankingEvent.totalUserCount > 0)
        {
            // Example: rank 25 of 200 is 12.5, truncated to 12; rank 1 of 1000 gives 0.
            percent = (int)((float)rank / UserDB.instance.pvpRankingEvent.totalUserCount * 100);
        }

        System.Collections.Generic.List<UserDB.PVPRankingRewardInfo.Reward> reward = null;
        // The first bracket in list order that matches wins: type 1 compares the rank itself with
        // the range, type 0 compares the percent, and both bounds count.
        foreach (UserDB.PVPRankingRewardInfo info in UserDB.instance.pvpRankingEvent.rewardInfo)
        {
            if (info.conditionType == 1 && !isSkip &&
                info.conditionValueMin <= rank && info.conditionValueMax >= rank)
            {
                isSkip = true;
                reward = info.rewardList;
                break;
            }
            else if (info.conditionType == 0 && !isSkip &&
                info.conditionValueMin <= percent && info.conditionValueMax >= percent)
            {
                isSkip = true;
                reward = info.rewardList;
                break;
            }
        }

        if (reward != null)
        {
            foreach (UserDB.PVPRankingRewardInfo.Reward info in reward)
            {
                // Entries with a type of zero or less do not get a slot.
                if(info.type <=0)
                {
                    continue;
                }

                CommonTools.AddChild(rewardGrid.gameObject, rewardPrefab).GetComponent<EnterRewardSlot>().UpdateRewardSlot((GiftType)info.type, info.value, info.count, false, 0);
            }
        }

        // Lays out the new slots; ones hidden above are skipped.
        rewardGrid.Reposition();
    }

    void SetPvpWarInfo()
    {
        // A rank of 0 is treated as having no previous record, so the empty panel is shown.
        if (UserDB.instance.pvpRankingEventPrevRecord.rank == 0)
        {
            titleLable.text = Localization.instance.Get("PREV_PVP_WAR_RESULT");
            pvpWarNoPrev.SetActive(true);
            pvpWarPrevRank.SetActive(false);
        }
        else
        {
            titleLable.text = Localization.instance.Get("PREV_PVP_WAR_RESULT");
            pvpWarNoPrev.SetActive(false);
            pvpWarPrevRank.SetActive(true);
            var gradeInfo = GameDB.instance.GetPVPGradeInfo(UserDB.instance.pvpRankingEventPrevRecord.grade);
            pvpWarPrevGradeIcon.spriteName = string.Format("ClassIcon_{0}", UserDB.instance.pvpRankingEventPrevRecord.grade);
            pvpWarPrevGradeLabel.text = gradeInfo.grade_name;
            pvpWarPrevRankLabel.text = string.Format(Localization.instance.Get("PVP_RANK_2"), UserDB.instance.pvpRankingEventPrevRecord.rank);
        }

        // A negative serial means no next event, and the whole next-event block is replaced by the
        // empty notice.
        if (UserDB.instance.pvpNextRankingEvent.eventSrl < 0)
        {
            pvpWarTipInfo.SetActive(false);
            pvpWarNextRankMap.SetActive(false);
            pvpWarNextRankInfo.SetActive(false);
            pvpWarNoNext.SetActive(true);
        }
        else
        {
            pvpWarTipInfo.SetActive(true);
            pvpWarNextRankMap.SetActive(true);
            pvpWarNextRankInfo.SetActive(true);
            pvpWarNoNext.SetActive(false);
            pvpWarNextRankNameLabel.text = UserDB.instance.pvpNextRankingEvent.eventName;
            // Month and day come from the date fields and hour and minute from the separate time
            // fields, so both must be filled for the labels to be right.
            pvpWarNextRankStartLabel.text = string.Format(Localization.instance.Get("PVP_RANK_START_DATE"),
            UserDB.instance.pvpNextRankingEvent.startDate.Month,
                UserDB.instance.pvpNextRankingEvent.startDate.Day,
                UserDB.instance.pvpNextRankingEvent.startTime.Hour,
                UserDB.instance.pvpNextRankingEvent.startTime.Minute);
            pvpWarNextRankEndLabel.text = string.Format(Localization.instance.Get("PVP_RANK_END_DATE"),
            UserDB.instance.pvpNextRankingEvent.endDate.Month,
                UserDB.instance.pvpNextRankingEvent.endDate.Day,
                UserDB.instance.pvpNextRankingEvent.endTime.Hour,
                UserDB.instance.pvpNextRankingEvent.endTime.Minute);
            pvpWarTipLabel.text = UserDB.instance.pvpNextRankingEvent.tipTextNext;
            var map = GameDB.instance.GetMapInfo(UserDB.instance.pvpNextRankingEvent.mapId);
            pvpWarNextRankMapTexture.mainTexture = AssetBundleManager.instance.LoadBackgroundImage(map.pvp_ranking_mininmap) as Texture;
        }
    }

    void OnMapPreview()
    {
        CommonTools.LoadBattleScene(BattleSetupInfo.GameMode.PvP_Rank_Event_Preview);
    }

    public void OnHelpButtonClick()
    {
        ArenaRolePopup.Show("PVP_RULE_DESC_TITLE", "PVP_RULE_NOTICE_", 7);
    }
}
