/*
 * Opens a single panel listing the rewards of the current or the previous ranking event. Show
 * closes any open instance and adds the panel under the given parent or the first UI root's
 * camera. It then fills the grid view with one row per reward info and repositions it.
 */
using UnityEngine;

public class PVPWarRankingRewardUI : MonoBehaviour {
	
	static PVPWarRankingRewardUI _instance;
	public static PVPWarRankingRewardUI instance {
		get { return _instance; }
		set { _instance = value; }
	}

	public PVPWarRankingRewardGridView gridView;

	public static void Close() {
		if(instance) {
			instance.OnClose();
		}
		instance = null;
	}
	
	private void OnClose() {
		NGUITools.Destroy(gameObject);
	}

	public static PVPWarRankingRewardUI Show(bool isCurrent = true, Transform parentUI = null) {
		if(instance != null) {
			Close();
		}

		if (parentUI == null) {
			UIRoot uiRoot = UIRoot.list[ 0 ];
			Camera cam = uiRoot.GetComponentInChildren<Camera>();
			parentUI = cam.transform;
		}

		GameObject go = (GameObject)Resources.Load("Prefabs/PVPWarRankingRewardUI");
		go.transform.localPosition = new Vector3( go.transform.localPosition.x, go.transform.localPosition.y, -40.0f );

		GameObject go_obj = CommonTools.AddChild(parentUI.gameObject, go);
		PVPWarRankingRewardUI ui = go_obj.GetComponent<PVPWarRankingRewardUI>();
		instance = ui;
		if(isCurrent) {
			ui.UpdateReward();
		} else {
			ui.UpdatePrevReward();
		}
		return ui;
	}

	void UpdateReward() {
		// No rows are added when the current event's serial is not above 0.
		if(UserDB.instance.pvpRankingEvent.eventSrl <= 0)
			return;

		foreach(UserDB.PVPRankingRewardInfo reward in UserDB.instance.pvpRankingEvent.rewardInfo) {
			gridView.addGridItem(reward);
		}

		gridView.transform.GetComponent<UIGrid>().Reposition();
	}

	void UpdatePrevReward() {
		// The previous event's rewards are listed only when a rank above 0 was recorded for it.
		if(UserDB.instance.pvpRankingEventPrevRecord.rank <= 0)
			return;
		
		foreach(UserDB.PVPRankingRewardInfo reward in UserDB.instance.pvpRankingEventPrevRecord.rewardInfo) {
			gridView.addGridItem(reward);
		}
		
		gridView.transform.GetComponent<UIGrid>().Reposition();
	}
}
