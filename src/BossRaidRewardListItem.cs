/*
 * Fills one reward row with the reward's name and a grid of slots created from templatePrefab.
 */
using UnityEngine;

public class BossRaidRewardListItem : MonoBehaviour {
    public UIGrid rewards;
    public UILabel label;
    public GameObject templatePrefab;

    public void SetItem(UserDB.RaidBossReward rewardInfo) {
        label.text = rewardInfo.name;

        // A positive reward_batch_id adds a badge slot first, with a count of 1.
        if (rewardInfo.reward_batch_id > 0) {
            GameObject badgeReward = CommonTools.AddChild(rewards.gameObject, templatePrefab);
            badgeReward.GetComponent<EnterRewardSlot>().UpdateRewardSlot(GiftType.BADGE, rewardInfo.reward_batch_id, 1);
            badgeReward.GetComponent<BoxCollider>().enabled = false;
        }

        // Reads exactly three reward entries and skips those with type -1; colliders are turned
        // off so the slots ignore touches.
        for (int i = 0; i < 3; ++i) {
            if (rewardInfo.reward_type[i] != -1) {
                GameObject reward = CommonTools.AddChild(rewards.gameObject, templatePrefab);
                reward.GetComponent<EnterRewardSlot>().UpdateRewardSlot((GiftType)rewardInfo.reward_type[i], rewardInfo.reward_value[i], rewardInfo.reward_count[i]);
                reward.GetComponent<BoxCollider>().enabled = false;
            }
        }
        
        // Lays out all slots after they have been added.
        rewards.Reposition();
    }
}
