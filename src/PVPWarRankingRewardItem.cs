/*
 * Fills one reward row with the grade's icon and name, the reward's condition text and one slot
 * for each reward entry.
 */
using UnityEngine;


public class PVPWarRankingRewardItem : MonoBehaviour {

	enum ConditionType {
		Rank,
		Percent
	}

	public UISprite gradeIcon;
	public UILabel conditionLabel;
	public UILabel nameLabel;
	public GameObject rewardPrefab;
	public GameObject grid;

	public void SetInfo(UserDB.PVPRankingRewardInfo info) {

		GameDB.PVPGradeInfo gradeInfo = GameDB.instance.GetPVPGradeInfo(info.gradeId);

		gradeIcon.spriteName = string.Format("ClassIcon_{0}", info.gradeId);
		nameLabel.text = gradeInfo.grade_name;
		conditionLabel.text = info.rewardName;

		foreach(UserDB.PVPRankingRewardInfo.Reward reward in info.rewardList) {
			EnterRewardSlot rewardSlot = CommonTools.AddChild(grid, rewardPrefab).GetComponent<EnterRewardSlot>();
			rewardSlot.UpdateRewardSlot((GiftType)reward.type, reward.value, reward.count, false, 0, false, false, false, 0);
			// Lets dragging a slot scroll the panel that contains it.
			rewardSlot.gameObject.AddComponent<UIDragPanelContents>();
		}

		grid.transform.GetComponent<UIGrid>().Reposition();
	}
}
