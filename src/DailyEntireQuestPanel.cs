/*
 * Shows and claims the daily entire quest (ID 9). Its progress is the number of required daily
 * quests, those with quest_status 0 among IDs 0 to 14, whose rewards the user has already
 * received. SetQuestInfo reads GameDB and UserDB to fill the progress label, slider, reward slot
 * and buttons, and Refresh reruns it; DailyQuestListItem calls Refresh after a single quest is
 * claimed so this count goes up. GetReward recounts the same way before sending the reward
 * request, and its callback writes the claimed state into UserDB and hides the button. The
 * immediate-commit path asks for confirmation with a crystal cost, then sends a request, reloads
 * quest data from the reply and reloads the level once the user presses OK.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DailyEntireQuestPanel : MonoBehaviour
{
    /// <summary>
    /// The entire quest's own GameDB row: its condition_count is the number of claimed required
    /// quests needed, and its reward type and value are what this panel grants.
    /// </summary>
    private const int EntireQuestID = 9;
    /// <summary>
    /// Every count and check in this class scans daily quest IDs 0 to 14.
    /// </summary>
    private const int DailyQuestCount = 15;

    public UILabel quest_count;
    public GameObject complete_mark;
    /// <summary>
    /// Optional: each use is null-checked, unlike the other UI fields.
    /// </summary>
    public GameObject reward_button;
    public EnterRewardSlot reward_slot;
    public GameObject immediateCommit_button;
    public UISlider quest_count_progressBar;

    public void SetQuestInfo()
    {
        GameDB.DailyQuestInfo questInfo = GameDB.instance.GetDailyQuestInfo(EntireQuestID);

        reward_slot.UpdateRewardSlot((GiftType)questInfo.reward_type, questInfo.reward_value, 1, false, 0, false, false, true, 0);

        immediateCommit_button.SetActive(false);
        // The button is shown only while at least one required quest is still short of its
        // condition, because only then is there something left to commit.
        if (DoNotHaveCompleteDailyQuest())
        {
            immediateCommit_button.SetActive(true);
        }
        // The button needs a child named Cost with a UILabel, which shows the
        // quest_complet_crystal balance setting as the price.
        immediateCommit_button.transform.FindChild("Cost").GetComponent<UILabel>().text = GameDB.instance.GetBalanceSettingValue("quest_complet_crystal").ToString();

        // Counts required quests whose reward was already given, not quests that are merely
        // complete. Null rows are skipped.
        int count = 0;
        for (int i = 0; i < DailyQuestCount; ++i)
        {
            GameDB.DailyQuestInfo info = GameDB.instance.GetDailyQuestInfo(i);
            if (info != null && info.quest_status == 0)
            {
                if (UserDB.instance.HaveGivenUserQuestReward(i))
                    count += 1;
            }
        }

        // For example, 3 claimed against a condition of 5 gives 0.6.
        quest_count_progressBar.sliderValue = (float)count / (float)questInfo.condition_count;

        // A count above the target still reads as full; for example, 6 of 5 shows [5/5].
        if (count >= questInfo.condition_count)
        {
            quest_count.text = string.Format("[{0}/{0}]", questInfo.condition_count);

            if (reward_button != null)
            {
                reward_button.GetComponent<UIImageButton>().isEnabled = true;
            }
        }
        else
        {
            quest_count.text = string.Format("[{0}/{1}]", count, questInfo.condition_count);

            if (reward_button != null)
            {
                reward_button.GetComponent<UIImageButton>().isEnabled = false;
            }
        }

        // Once the reward is claimed, the mark replaces the button, and the button's
        // UIButtonMessage is disabled as well as hidden.
        bool already_getreward = UserDB.instance.HaveGivenUserQuestReward(EntireQuestID);
        if (already_getreward)
        {
            complete_mark.SetActive(true);

            if (reward_button != null)
            {
                reward_button.GetComponent<UIButtonMessage>().enabled = false;
                reward_button.SetActive(false);
            }
        }
        else
        {
            complete_mark.SetActive(false);
        }
    }

    public void Refresh()
    {
        SetQuestInfo();
    }

    public void GetReward()
    {
        GameDB.DailyQuestInfo questInfo = GameDB.instance.GetDailyQuestInfo(EntireQuestID);

        // This is the same count as in SetQuestInfo, redone at click time so the click is judged
        // against current UserDB state rather than what was last drawn.
        int count = 0;
        for (int i = 0; i < DailyQuestCount; ++i)
        {
            GameDB.DailyQuestInfo info = GameDB.instance.GetDailyQuestInfo(i);
            if (info == null)
                continue;

            if (info.quest_status != 0)
                continue;

            if (UserDB.instance.HaveGivenUserQuestReward(i))
                count += 1;
        }

        if (count < questInfo.condition_count)
        {
            CommonTools.MessageBox(Localization.instance.Get("CLICK_RECEIVE_REWARD_BUTTON"), UIPopupType.OK);
            return;
        }

        // When this returns true, the request is not sent.
        if (InstantRewardHelper.ShowPreAcquireError(questInfo.reward_type, questInfo.reward_value))
            return;

        StartCoroutine(NetworkManager.instance.RequestGetDailyQuestReward(EntireQuestID, OnGetRewardNetworkResult));
    }

    private void OnGetRewardNetworkResult(Dictionary<string, object> result, string error)
    {
        // On an error, nothing here or in UserDB is changed.
        if (string.IsNullOrEmpty(error) == false)
            return;

        if (InstantRewardHelper.ApplyPostAcquire(result, error) == false)
            return;

        GameDB.DailyQuestInfo questInfo = GameDB.instance.GetDailyQuestInfo(EntireQuestID);
        quest_count.text = string.Format("[{0}/{0}]", questInfo.condition_count);

        // Writing the full count and the reward flag into UserDB makes a later SetQuestInfo show
        // this quest as claimed.
        UserDB.instance.SetUserQuestCompleteCount(EntireQuestID, questInfo.condition_count);

        UserDB.instance.SetUserQuestGetReward(EntireQuestID);

        complete_mark.SetActive(true);

        if (reward_button != null)
        {
            reward_button.GetComponent<UIButtonMessage>().enabled = false;
            reward_button.SetActive(false);
        }
    }

    public void ClickImmediateCommitButton()
    {
        GameDB.DailyQuestInfo questInfo = GameDB.instance.GetDailyQuestInfo(EntireQuestID);
        if (InstantRewardHelper.ShowPreAcquireError(questInfo.reward_type, questInfo.reward_value))
            return;

        int immediateCommit_price = GameDB.instance.GetBalanceSettingValue("quest_complet_crystal");
        // Rechecked at click time: if every required quest is already complete, the button is
        // hidden and no cost popup appears.
        if (DoNotHaveCompleteDailyQuest())
        {
            CommonTools.CostMessageBox(Localization.instance.Get("IMMEDIATE_COMMIT_DESC"), ITEMSALETYPE.CRYSTAL, immediateCommit_price, UIPopupType.YN, ClickImmediateCommitButtonResult);
        }
        else
        {
            if (immediateCommit_button)
                immediateCommit_button.SetActive(false);
        }
    }

    private void ClickImmediateCommitButtonResult(UIPopupState state)
    {
        if (state == UIPopupState.SUBMIT)
        {
            // The local check uses the price shown on the button.
            if (CommonTools.CheckMoney(MoneyType.Crystal, GameDB.instance.GetBalanceSettingValue("quest_complet_crystal")) == true)
            {
                StartCoroutine(NetworkManager.instance.RequestImmediateCommitDailyQuest(100, OnImmediateOKNetworkResult));
            }
        }
    }

    private void OnImmediateOKNetworkResult(Dictionary<string, object> result, string error)
    {
        if (string.IsNullOrEmpty(error) == false)
            return;

        // Quest progress is reloaded from the reply. Pressing OK on the completion popup reloads
        // the current level so every view is rebuilt.
        if (result.ContainsKey("DAILY_QUEST"))
        {
            UserDB.instance.LoadUserQuestInfo(result["DAILY_QUEST"] as List<object>);

            CommonTools.MessageBox(Localization.instance.Get("IMMEDIATE_COMMIT_COMPLETE"), UIPopupType.OK, OnImmediateOKNetworkResultOK);
        }

        if (result.ContainsKey("CRYSTAL"))
        {
            // The amount subtracted from the local crystal balance comes from the server reply,
            // not from the price in the balance settings.
            int use_crystal = Convert.ToInt32(result["CRYSTAL"]);
            UserDB.instance.crystal -= use_crystal;
        }
    }

    private void OnImmediateOKNetworkResultOK(UIPopupState state)
    {
        CommonTools.LoadCurrentLevel();
    }

    /// <summary>
    /// Returns true as soon as one status-0 quest among IDs 0 to 14 has fewer completions than its
    /// condition_count. Returns false when all are met or when no such quest exists.
    /// </summary>
    private bool DoNotHaveCompleteDailyQuest()
    {
        for (int i = 0; i < DailyQuestCount; ++i)
        {
            GameDB.DailyQuestInfo questInfo = GameDB.instance.GetDailyQuestInfo(i);
            if (questInfo != null)
            {
                if (questInfo.quest_status == 0)
                {
                    int complete_count = UserDB.instance.GetUserQuestCompleteCount(i);
                    int condition_count = questInfo.condition_count;
                    if (complete_count < condition_count)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }
}
