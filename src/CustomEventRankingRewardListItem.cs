/*
 * Shows one rank reward tier: its name and up to four reward slots built from the parallel
 * reward_type, reward_value and reward_count arrays, skipping entries whose type is -1.
 */
using UnityEngine;

public class CustomEventRankingRewardListItem : MonoBehaviour {
	

	
	public UIGrid rewards;
	public UILabel label;
	public GameObject templatePrefab;

	public void SetItem(GameDB.CustomEventRankReward rewardInfo) {
		
		label.text = rewardInfo.name;
		
		for (int i = 0; i < 4; i++)
		{
			if (rewardInfo.reward_type[i] != -1)
			{
				GameObject newObject = CommonTools.AddChild(rewards.gameObject, templatePrefab);
				newObject.GetComponent<EnterRewardSlot>().UpdateRewardSlot((GiftType)rewardInfo.reward_type[i],rewardInfo.reward_value[i],rewardInfo.reward_count[i],false);
				newObject.GetComponent<BoxCollider>().enabled = false;
			}
		}
		

		rewards.Reposition();
	}
}
