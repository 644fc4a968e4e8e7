/*
 * Shows a single reward popup. Show closes any open instance, then clones the Resources prefab
 * under the given parent or under the first UI root's camera, stores the clone as the static
 * instance and fills its reward slot. Close destroys the current instance and clears the static
 * reference.
 */
using UnityEngine;



public class GuildDungeonRewardPopupUI : MonoBehaviour {
	/// <summary>
	/// 싱글턴으로 체크해보기
	/// </summary>
	static GuildDungeonRewardPopupUI _instance;
	
	public static GuildDungeonRewardPopupUI instance {
		get { 
			return _instance;
		}
		set {
			_instance = value;
		}
	}
	public EnterRewardSlot rewardSlot;
	
	public static void Close() {
		if (instance) {
			instance.OnClose();
		}
		instance = null;
	}
	
	void OnClose() {
		NGUITools.Destroy (gameObject);
	}
	
	public static GuildDungeonRewardPopupUI Show(int rewardType, int rewardValue, Transform parentUI = null) {
		if (instance != null) {
			Close ();
		}
		
		if (parentUI == null) {
			UIRoot root = UIRoot.list[0];
			Camera cam = root.GetComponentInChildren<Camera>();
			parentUI = cam.transform;
		}
		
		GameObject obj = (GameObject)Resources.Load ("GuildDungeonRewardPopupUI");
		// Changes z to -50 on the loaded prefab asset before AddChild clones it.
		obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, -50);
		GameObject popup = CommonTools.AddChild(parentUI.gameObject, obj, true);
		GuildDungeonRewardPopupUI pUI = popup.GetComponent<GuildDungeonRewardPopupUI>();
		instance = pUI;
		pUI.SetInfo(rewardType, rewardValue);
		
		return pUI;
	}
	
	void SetInfo(int rewardType, int rewardValue) {
		// The reward type int is cast straight to GiftType, and only rewardValue varies; every
		// other argument is a fixed literal.
		rewardSlot.UpdateRewardSlot((GiftType)rewardType, rewardValue, 1, false, 0, false, false, false, 0);
	}
}
