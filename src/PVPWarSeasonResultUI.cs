/*
 * Shows the player's result from an earlier PVP war season and lets them claim its reward. Show
 * opens the panel only when the stored result belongs to an older event. SetInfo then fills the
 * scores, win/loss records, grade icon and name, and the reward slots. On a successful claim,
 * OnSessionEndRewardResult writes the returned serial and zeroed stats into the shared user info,
 * counts new gifts, closes the panel and reinitializes the main scene's info view.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PVPWarSeasonResultUI : MonoBehaviour
{
    private static PVPWarSeasonResultUI _instance;
    public static PVPWarSeasonResultUI instance
    {
        get { return _instance; }
        set { _instance = value; }
    }


    public UILabel landPointLabel;
    public UILabel rankLabel;
    public UILabel attackRecordLabel;
    public UILabel defenseRecordLabel;
    public UILabel gradeLabel;
    public UISprite gradeIcon;
    public GameObject arrowIcon;
    public GameObject gradeGrid;
    public GameObject rewardButton;
    public EnterRewardSlot rewardSlot1;
    public EnterRewardSlot rewardSlot2;

    public Transform tfGrade;
    public UILabel gradeLabel2;

    private int grade;


    void Awake()
    {
        _instance = this;
    }


    public static void Close()
    {
        // Uses Unity's object truth test, so a destroyed panel is skipped, and the static
        // reference is cleared either way.
        if (instance)
            instance.OnClose();

        instance = null;
    }


    public void OnClose()
    {
        NGUITools.Destroy(gameObject);
    }


    public static PVPWarSeasonResultUI Show(UserDB.PVPWarUserInfo info)
    {
        // For example, a stored serial of 4 against a current serial of 5 opens the panel, while 5
        // against 5 returns null and shows nothing.
        if (info.event_srl < UserDB.instance.pvpRankingEvent.eventSrl)
        {
            UIRoot uiRoot = UIRoot.list[0];
            Camera uiCamera = uiRoot.GetComponentInChildren<Camera>();
            Transform panelRootTransform = uiCamera.transform;
            GameObject obj = CommonTools.AddChild(panelRootTransform.gameObject, Resources.Load("Prefabs/PVPWarSeasonResultUI") as GameObject, true);

            PVPWarSeasonResultUI ui = obj.GetComponent<PVPWarSeasonResultUI>();
            ui.SetInfo(info);

            return ui;
        }
        return null;
    }


    public void SetInfo(UserDB.PVPWarUserInfo info)
    {
        grade = info.grade;
        // Land points and rank are written only when positive, so a zero keeps whatever text the
        // prefab already has.
        if (info.land > 0)
            landPointLabel.text = string.Format(Localization.instance.Get("N_SCORE"), info.land);

        if (info.rank > 0)
            rankLabel.text = string.Format(Localization.instance.Get("RANK"), info.rank);

        attackRecordLabel.text = string.Format(Localization.instance.Get("PVPWAR_WIN_LOSE_LABEL"), info.attack_win_count, info.attack_lost_count);
        defenseRecordLabel.text = string.Format(Localization.instance.Get("PVPWAR_WIN_LOSE_LABEL"), info.defense_win_count, info.defense_lost_count);

        GameDB.PVPGradeInfo gradeInfo = GameDB.instance.GetPVPGradeInfo(grade);
        gradeIcon.spriteName = string.Format("ClassIcon_{0}", grade);
        gradeLabel.text = gradeInfo.grade_name;

        Vector3 arrowPos = arrowIcon.transform.position;
        // The arrow and the second grade marker both take the x position of the grid child named
        // by the two-digit grade. Grade 3 lines them up under "Icon03", and the icon sprite
        // becomes "ClassIcon_3".
        float gradeGridIconPosX = gradeGrid.transform.FindChild(string.Format("Icon{0:D2}", grade)).position.x;
        arrowPos.x = gradeGridIconPosX;
        arrowIcon.transform.position = arrowPos;

        Vector3 gradePos = tfGrade.position;
        gradePos.x = gradeGridIconPosX;
        tfGrade.position = gradePos;
        gradeLabel2.text = gradeInfo.grade_name;

        rewardSlot1.UpdateRewardSlot((GiftType)gradeInfo.reward_type, gradeInfo.reward_value, 1, false, 0, false, false, false, 0);
        rewardSlot2.UpdateRewardSlot((GiftType)gradeInfo.reward_type2, gradeInfo.reward_value2, 1, false, 0, false, false, false, 0);
    }


    void OnRewardButtonClick()
    {
        rewardButton.SetActive(false);
        StartCoroutine(NetworkManager.instance.RequestPVPWarSeasonEndReward(OnSessionEndRewardResult));
    }


    void OnSessionEndRewardResult(Dictionary<string, object> result, string error)
    {
        if (string.IsNullOrEmpty(error) == false)
            return;

        // Storing the returned serial means the stored result is no longer older than the current
        // event, so Show will not open this panel again for it. The counters, grade, land and rank
        // are zeroed for the new season.
        UserDB.instance.pvpWarUserInfo.event_srl = Convert.ToInt32(result["EVENT_SRL"]);
        UserDB.instance.pvpWarUserInfo.streak_count = 0;
        UserDB.instance.pvpWarUserInfo.attack_lost_count = 0;
        UserDB.instance.pvpWarUserInfo.attack_win_count = 0;
        UserDB.instance.pvpWarUserInfo.defense_win_count = 0;
        UserDB.instance.pvpWarUserInfo.defense_lost_count = 0;
        UserDB.instance.pvpWarUserInfo.grade = 0;
        UserDB.instance.pvpWarUserInfo.land = 0;
        UserDB.instance.pvpWarUserInfo.rank = 0;

        if (result.ContainsKey("REWARD_GIFT_TYPE"))
        {
            // Each reward pair present in the response with a positive value adds one to the gift
            // count. The new-gift flag is recomputed from that count after each pair.
            int giftValue = Convert.ToInt32(result["REWARD_GIFT_VALUE"]);
            if (giftValue > 0)
                UserDB.instance.giftsCount++;
            UserDB.instance.newGift = UserDB.instance.giftsCount > 0;
        }

        if (result.ContainsKey("REWARD_GIFT_TYPE2"))
        {
            int giftValue = Convert.ToInt32(result["REWARD_GIFT_VALUE2"]);
            if (giftValue > 0)
                UserDB.instance.giftsCount++;
            UserDB.instance.newGift = UserDB.instance.giftsCount > 0;
        }

        // The panel is closed first, and the info view is initialized again only after the shared
        // user info has been reset above.
        Close();

        PVPWarMainScene.instance.infoView.Initialize();
    }
}
