/*
 * Adds one reward row under this object per call, built from gridItemPrefab and filled from the
 * given reward info. The caller repositions the grid afterwards.
 */
using UnityEngine;


public class PVPWarRankingRewardGridView : MonoBehaviour {

	public GameObject gridItemPrefab;
	
	public PVPWarRankingRewardItem addGridItem(UserDB.PVPRankingRewardInfo reward) {
		PVPWarRankingRewardItem rewardItem = CommonTools.AddChild(this.gameObject, gridItemPrefab).GetComponent<PVPWarRankingRewardItem>();
		rewardItem.SetInfo(reward);
		return rewardItem;
	}
}
