/*
 * Drives one row of the daily quest list. SetItem fills the icon, texts, reward slot and counts
 * from a GameDB quest row plus UserDB progress, and records state, mQuestID and quest_status,
 * which DailyQuestPanel sorts by. SetItem must run before GetReward, because the reward callback
 * uses the owning DailyQuestPanel to refresh the entire-quest view and resort the list. Claimed
 * rows are dimmed by scaling child alpha and lose their reward button. GoFromDailyQuestScene sends
 * the user to the scene that advances an unfinished quest, unless isLock finds that content still
 * locked and shows a popup instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailyQuestListItem : MonoBehaviour
{
    /// <summary>
    /// The declaration order matters: DailyQuestPanel sorts ascending on these values, so claimable
    /// rows come first, then unfinished rows, then claimed rows.
    /// </summary>
    public enum MissionState
    {
        Completed,
        NotCompleted,
        GivenReward
    }

    public UISprite quest_icon;
    public UILabel quest_name;
    public UILabel quest_desc;
    public UILabel quest_count;
    public GameObject complete_mark;
    public GameObject reward_button;
    public EnterRewardSlot reward_slot;
    public GameObject selectFrame;
    public GameObject indispensableMark;

    private DailyQuestPanel mDailyQuestPanel;

    public int mQuestID = 0;
    public MissionState state = MissionState.NotCompleted;
    /// <summary>
    /// Copied from the quest row by SetItem; it is -1 only before that call. Rows with status 0
    /// show indispensableMark.
    /// </summary>
    public int quest_status = -1;

    public void SetItem(GameDB.DailyQuestInfo questInfo, DailyQuestPanel dailyQuestPanel)
    {
        selectFrame.SetActive(false);
        mQuestID = questInfo.quest_id;
        mDailyQuestPanel = dailyQuestPanel;
        quest_status = questInfo.quest_status;

        // Icon                
        quest_icon.spriteName = questInfo.quest_icon;
        // The per-icon scales below run after MakePixelPerfect, so they multiply the sprite's
        // native size; for example, icon_adventure ends at 0.68 of its pixel size.
        quest_icon.MakePixelPerfect();

        if (quest_icon.spriteName == "icon_adventure")
        {
            quest_icon.transform.localScale = new Vector3(quest_icon.transform.localScale.x * 0.68f, quest_icon.transform.localScale.y * 0.68f, 1);
        }

        if (quest_icon.spriteName == "Icon_Dungeon")
        {
            quest_icon.transform.localScale = new Vector3(quest_icon.transform.localScale.x * 0.9f, quest_icon.transform.localScale.y * 0.9f, 1);
        }

        if (quest_icon.spriteName == "bt_friend_ap")
        {
            quest_icon.transform.localScale = new Vector3(quest_icon.transform.localScale.x * 1.1f, quest_icon.transform.localScale.y * 1.1f, 1);
        }

        // 이름
        quest_name.text = questInfo.quest_name;

        // 설명
        quest_desc.text = questInfo.quest_desc;

        // 보상
        reward_slot.UpdateRewardSlot((GiftType)questInfo.reward_type, questInfo.reward_value);

        int complete_count = UserDB.instance.GetUserQuestCompleteCount(mQuestID);
        int condition_count = questInfo.condition_count;

        // Reset to opaque black first, because claimed rows dim this to alpha 50 and that value
        // would otherwise stay.
        reward_button.GetComponentInChildren<UILabel>().effectColor = new Color32(0, 0, 0, 255);

        // A quest is complete once complete_count reaches condition_count. A surplus still reads
        // as full; for example, 7 of 5 shows 5/5.
        if (complete_count >= condition_count)
        {
            quest_count.text = string.Format("{0}/{0}", condition_count);
            reward_button.GetComponent<UIImageButton>().isEnabled = true;
            state = MissionState.Completed;
        }
        else
        {
            quest_count.text = string.Format("{0}/{1}", complete_count, condition_count);
            reward_button.GetComponent<UIImageButton>().isEnabled = false;
            state = MissionState.NotCompleted;
        }

        // A given reward overrides Completed with GivenReward, hides the button and dims the row.
        bool already_getreward = UserDB.instance.HaveGivenUserQuestReward(mQuestID);
        if (already_getreward)
        {
            complete_mark.SetActive(true);

            reward_button.GetComponentInChildren<UILabel>().effectColor = new Color32(0, 0, 0, 50);
            reward_button.GetComponent<UIButtonMessage>().enabled = false;
            reward_button.SetActive(false);
            state = MissionState.GivenReward;

            ChangeAlphaCompletedQuest();
        }
        else
        {
            complete_mark.SetActive(false);
        }

        if (questInfo.quest_status == 0)
        {
            indispensableMark.SetActive(true);
        }
        else
        {
            indispensableMark.SetActive(false);
        }
    }

    /// <summary>
    /// Multiplies alpha by 0.55 on child sprites, labels and textures. Each call compounds, so two
    /// calls leave 0.3025 of the original alpha.
    /// </summary>
    private void ChangeAlphaCompletedQuest()
    {
        UISprite[] sprites = transform.GetComponentsInChildren<UISprite>();
        UILabel[] labels = transform.GetComponentsInChildren<UILabel>();
        UITexture[] textures = transform.GetComponentsInChildren<UITexture>();

        foreach (UISprite sprite in sprites)
        {
            // The completion badge sprites and the mark background keep their alpha, so they stay
            // prominent on the dimmed row.
            if (sprite.gameObject.name != "CompleteBG" && sprite.gameObject.name != "CompleteIcon" && sprite.name != "IndispensableMarkBG")
            {
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, sprite.color.a * 0.55f);
            }
        }
        foreach (UILabel label in labels)
        {
            // The mark label is reassigned with its own color, so its alpha is unchanged.
            if (label.name == "IndispensableMarkLabel")
                label.color = new Color(label.color.r, label.color.g, label.color.b, label.color.a);
            else
                label.color = new Color(label.color.r, label.color.g, label.color.b, label.color.a * 0.55f);

            // QuestDesc then gets a fixed color, replacing the dimmed value set just above.
            if (label.name == "QuestDesc")
            {
                label.color = new Color32(127, 64, 48, 180);
            }
        }
        foreach (UITexture texture in textures)
        {
            texture.color = new Color(texture.color.r, texture.color.g, texture.color.b, texture.color.a * 0.55f);
        }

    }

    public void GetReward()
    {
        GameDB.DailyQuestInfo questInfo = GameDB.instance.GetDailyQuestInfo(mQuestID);
        int complete_count = UserDB.instance.GetUserQuestCompleteCount(mQuestID);
        // This blocks claims before completion; in that case SetItem has also disabled the button.
        if (complete_count < questInfo.condition_count)
        {
            CommonTools.MessageBox(Localization.instance.Get("CLICK_RECEIVE_REWARD_BUTTON"), UIPopupType.OK);
            return;
        }

        if (InstantRewardHelper.ShowPreAcquireError(questInfo.reward_type, questInfo.reward_value))
            return;

        StartCoroutine(NetworkManager.instance.RequestGetDailyQuestReward(mQuestID, OnGetRewardNetworkResult));
    }

    private void OnGetRewardNetworkResult(Dictionary<string, object> result, string error)
    {
        // ApplyPostAcquire judges success from the result and the error. When it returns false,
        // nothing below runs.
        if (InstantRewardHelper.ApplyPostAcquire(result, error) == false)
            return;

        GameDB.DailyQuestInfo questInfo = GameDB.instance.GetDailyQuestInfo(mQuestID);

        quest_count.text = string.Format("{0}/{0}", questInfo.condition_count);

        UserDB.instance.SetUserQuestGetReward(mQuestID);

        complete_mark.SetActive(true);

        reward_button.GetComponentInChildren<UILabel>().effectColor = new Color32(0, 0, 0, 50);
        reward_button.GetComponent<UIButtonMessage>().enabled = false;
        reward_button.SetActive(false);

        state = MissionState.GivenReward;
        ChangeAlphaCompletedQuest();


        SoundManager.Inst.Play("REWARD");

        // A new reward slot prefab is loaded from Resources, filled with this quest's reward and
        // passed to the popup to show what was received.
        GameObject tempSlot = Instantiate(Resources.Load("DailyQuestRewardSlot")) as GameObject;

        EnterRewardSlot slot = tempSlot.GetComponent<EnterRewardSlot>();
        slot.UpdateRewardSlot((GiftType)questInfo.reward_type, questInfo.reward_value);

        CommonTools.MessageBox(Localization.instance.Get("RECIEVE_REWARD"), UIPopupType.OK, null, null, tempSlot);

        // Claiming this quest can raise the entire quest's claimed count, so that view is
        // refreshed. The resort then moves this row, now GivenReward, toward the bottom.
        mDailyQuestPanel.QuestEntireView.Refresh();

        mDailyQuestPanel.SortDailyQuestList();
    }


    public void GoFromDailyQuestScene()
    {
        GameDB.DailyQuestInfo questInfo = GameDB.instance.GetDailyQuestInfo(mQuestID);
        int complete_count = UserDB.instance.GetUserQuestCompleteCount(mQuestID);
        int condition_count = questInfo.condition_count;

        // Clicking a finished quest does nothing.
        if (complete_count >= condition_count)
            return;

        // The frame stays shown while the next scene loads; a lock popup clears it through
        // OnLockPopupResult.
        selectFrame.SetActive(true);

        // mQuestID is compared first, so isLock runs, and may show its popup, only in the one
        // branch whose ID matches. Only IDs 0 to 8 and 10 to 14 have a branch.
        if (mQuestID == 0 && isLock(questInfo.contents_code) == false)
        {
            CommonTools.LoadLevel("PvE", false);
        }
        else if (mQuestID == 1 && isLock(questInfo.contents_code) == false)
        {
            CommonTools.LoadLevel("PvE", false);
        }
        else if (mQuestID == 4 && isLock(questInfo.contents_code) == false)
        {
            CommonTools.LoadLevel("PVPWarMainScene", false);
        }
        else if (mQuestID == 2 && isLock(questInfo.contents_code) == false) // 주간 게릴라 모드
        {
            // This is the only branch that stores extra state before loading: a MemPlayerPrefs
            // string under GoWeekRegionFromDailyQeustScene.
            MemPlayerPrefs.instance.SetString("GoWeekRegionFromDailyQeustScene", "GoWeekRegion");
            CommonTools.LoadLevel("PvE", false);
        }
        else if (mQuestID == 3 && isLock(questInfo.contents_code) == false) // 일반 던전
        {
            CommonTools.LoadLevel("DungeonList", false);
        }
        else if (mQuestID == 6 && isLock(questInfo.contents_code) == false) // 콜로세움
        {
            CommonTools.LoadLevel("PVPWarMainScene", false);
        }
        else if (mQuestID == 5 && isLock(questInfo.contents_code) == false)
        {
            CommonTools.LoadLevel("BossRaidScene", false);
        }
        else if (mQuestID == 7 && isLock(questInfo.contents_code) == false) //친구!
        {
            CommonTools.LoadLevel("Friend", false);
        }
        else if (mQuestID == 8 && isLock(questInfo.contents_code) == false)
        {
            CommonTools.LoadLevel("RandomCharacter", false);
        }
        else if (mQuestID == 10 && isLock(questInfo.contents_code) == false)
        {
            CommonTools.LoadLevel("UnitMgrScene", false);
        }
        else if (mQuestID == 11 && isLock(questInfo.contents_code) == false) // 유닛강화
        {
            CommonTools.LoadLevel("UnitMgrScene", false);
        }
        else if (mQuestID == 12 && isLock(questInfo.contents_code) == false) // 유닛성장
        {
            CommonTools.LoadLevel("UnitMgrScene", false);
        }
        else if (mQuestID == 13 && isLock(questInfo.contents_code) == false) // 유닛편성
        {
            CommonTools.LoadLevel("UnitMgrScene", false);
        }
        else if (mQuestID == 14 && isLock(questInfo.contents_code) == false)
        {
            // ID 14 does not load a level. It opens a reward panel under the main UI camera,
            // placed at z -20.
            GameObject rewardPenel = NGUITools.AddChild(UICamera.mainCamera.gameObject, Resources.Load("Prefabs/UI/MainMenu/MainmenuRewardPenel") as GameObject);
            rewardPenel.transform.localPosition = new Vector3(0, 0, -20);
        }
    }

    // 열릴 조건인지 확인
    private bool isLock(string contents_code)
    {
        // With no unlock row for the contents code, the content is open. Otherwise it is locked
        // when a required stage is set (pve_base_id above 0) but has no completion record, or when
        // the required tutorial step is beyond the user's current one.
        GameDB.UnlockMenuInfo unlockInfo = GameDB.instance.GetUnlockInfoByContentsCode(contents_code);

        if (unlockInfo != null)
        {
            // The message is built before the checks, and both lock cases show the same message.
            string stageName = CommonTools.redColorStr + GameDB.instance.GetPvEBaseInfo(unlockInfo.pve_base_id).name +  Localization.instance.Get("MENUCOUNTALARM_MSG01");
   
            // 스테이지 클리어
            if (unlockInfo.pve_base_id > 0 && UserDB.instance.GetPvECompletionInfo(unlockInfo.pve_base_id) == null)
            {
                BGMPlayer.PlayOneShot("Click");
                CommonTools.MessageBox(stageName, UIPopupType.OK, OnLockPopupResult);
                return true;
            }
            // 튜토리얼
            else if (unlockInfo.tutorial_id > UserDB.instance.current_tutorial)
            {
                BGMPlayer.PlayOneShot("Click");
                CommonTools.MessageBox(stageName, UIPopupType.OK, OnLockPopupResult);
                return true;
            }
            return false;
        }
        return false;
    }

    public void MouseOver()
    {
    }

    public void MouseOut()
    {
    }

    /// <summary>
    /// Popup callback for a locked destination; it hides the selection frame that was shown at
    /// click.
    /// </summary>
    public void OnLockPopupResult(UIPopupState state)
    {
        selectFrame.SetActive(false);
    }
}
