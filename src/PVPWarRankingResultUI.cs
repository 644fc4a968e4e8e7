/*
 * Shows a result panel for a finished ranking event: grade icon and name, rank, score, win-loss
 * record and one reward slot per reward. Show adds the panel under the first UI root's camera and
 * fills it through SetInfo. Awake registers the new object as the instance, and Close destroys it
 * and clears the reference.
 */
using UnityEngine;
using System.Collections.Generic;

public class PVPWarRankingResultUI : MonoBehaviour {

	static PVPWarRankingResultUI _instance;

	public static PVPWarRankingResultUI instance {
		get { return _instance; }
		set { _instance = value; }
	}
		
	public UIGrid rewardGrid;

	public GameObject rewardPrefab;

	public UISprite gradeIcon;

	public UILabel gradeLabel;

	public UILabel rankLabel;

	public UILabel scoreLabel;

	public UILabel recordLabel;

	// Use this for initialization
	void Awake () {
		_instance = this;
	}

	public static void Close() {
		if(instance) {
			instance.OnClose();
		}
		instance = null;
	}

	public void OnClose() {
		NGUITools.Destroy(gameObject);
	}

	/// <summary>
	/// Returns null and shows nothing when rewardList is null. It does not close an earlier
	/// instance first.
	/// </summary>
	public static PVPWarRankingResultUI Show(int rank, int grade, int score, int win, int lose, List<UserDB.PVPRankingRewardInfo.Reward> rewardList) {
		if(rewardList == null) {
			return null;
		}

		UIRoot uiRoot = UIRoot.list[ 0 ];
		Camera cam = uiRoot.GetComponentInChildren<Camera>();
		Transform parentUI = cam.transform;
		
		GameObject go = CommonTools.AddChild(parentUI.gameObject, (GameObject)Resources.Load("Prefabs/PVPWarRankingResultUI"));
		PVPWarRankingResultUI ui = go.GetComponent<PVPWarRankingResultUI>();
		ui.SetInfo(rank, grade, score, win, lose, rewardList);
		return ui;
	}

	public void SetInfo(int rank, int grade, int score, int win, int lose, List<UserDB.PVPRankingRewardInfo.Reward> rewardList) {
		GameDB.PVPGradeInfo gradeInfo = GameDB.instance.GetPVPGradeInfo(grade);
		// Grade icons are named by grade number, so grade 3 uses ClassIcon_3.
		gradeIcon.spriteName = string.Format("ClassIcon_{0}", grade);
		gradeLabel.text = gradeInfo.grade_name;
		rankLabel.text = string.Format(Localization.instance.Get("PVP_RANK_2"), rank);
		scoreLabel.text = string.Format(Localization.instance.Get("PVP_RANK_SCORE"), score);
		recordLabel.text = string.Format(Localization.instance.Get("PVP_RANK_RECORD"), win, lose);

		foreach(UserDB.PVPRankingRewardInfo.Reward rewardInfo in rewardList) {
			EnterRewardSlot reward = CommonTools.AddChild(rewardGrid.gameObject, rewardPrefab).GetComponent<EnterRewardSlot>();
			reward.UpdateRewardSlot((GiftType)rewardInfo.type, rewardInfo.value, rewardInfo.count, false, 0, false, false, false, 0);
		}
		rewardGrid.Reposition();
	}
}
