/*
 * Shows one hunting point reward: the required points with a pts suffix (150 prints as 150pts),
 * the reward icon through the slot, and the reward's text.
 */
using UnityEngine;

public class GuildDungeonRewardItem : MonoBehaviour {
public UILabel pointLabel;
public UILabel nameLabel;
public EnterRewardSlot rewardSlot;

    public void SetInfo(GameDB.GuildHuntingPointReward reward) {
        pointLabel.text = string.Format("{0}pts", reward.condition_point);
        rewardSlot.UpdateRewardSlot((GiftType)reward.reward_type, reward.reward_value, 1, false, 0, false, false, false);
        nameLabel.text = RewardHelp.GetRewardText((GiftType)reward.reward_type, reward.reward_value);
    }
}
