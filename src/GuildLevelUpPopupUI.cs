/*
 * Shows a guild level-up popup with the old and new level and member counts, and runs a
 * caller-supplied callback when it closes. Show closes any open popup first, so that popup's
 * pending callback fires before the new one is stored.
 */
using UnityEngine;

public delegate void CloseGuildLevelUpPopupUIDelegate();

/// <summary>
/// 길드 레벨업 팝업UI
/// </summary>
public class GuildLevelUpPopupUI : MonoBehaviour {
	/// <summary>
	/// Static, so it belongs to the class rather than a popup object. OnClose invokes it and clears
	/// it.
	/// </summary>
	private static CloseGuildLevelUpPopupUIDelegate _closeDelegate;
	
	/// <summary>
	/// 싱글턴으로 체크해보기
	/// </summary>
	static GuildLevelUpPopupUI _instance;

    public UILabel descLable;
    public UILabel beforeLevelLabel;
    public UILabel afterLevelLabel;
    public UILabel beforeCountLabel;
    public UILabel afterCountLabel;

	public static GuildLevelUpPopupUI instance {
		get { 
			return _instance;
		}
		set {
			_instance = value;
		}
	}
	
	public static void Close() {
		if (instance) {
			instance.OnClose();
		}
		instance = null;
	}
	
	void OnClose() {
		if (_closeDelegate != null) {
			// Invoked and then cleared, so each stored callback runs at most once.
			_closeDelegate();
			_closeDelegate = null;
		}
		NGUITools.Destroy (gameObject);
	}
	
    public void SetCloseDelegate(CloseGuildLevelUpPopupUIDelegate del = null)
    {
		_closeDelegate = del;
	}

	public static GuildLevelUpPopupUI Show(int beforeLv, int afterLv, CloseGuildLevelUpPopupUIDelegate del, Transform parentUI = null) {
		if (instance != null) {
			Close ();
		}
		
		if (parentUI == null) {
			UIRoot root = UIRoot.list[0];
			Camera cam = root.GetComponentInChildren<Camera>();
			parentUI = cam.transform;
		}
		
		GameObject obj = (GameObject)Resources.Load ("GuildLevelUpPopupUI");

		// Places the prefab 20 units in front of the parent's z before cloning; e.g. parent z 0
		// gives -20.
		obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, parentUI.localPosition.z - 20);
		GameObject popup = CommonTools.AddChild(parentUI.gameObject, obj, true);
		GuildLevelUpPopupUI pUI = popup.GetComponent<GuildLevelUpPopupUI>();
		instance = pUI;
		pUI.SetCloseDelegate(del);
		pUI.SetInfo(beforeLv, afterLv);
		
		return pUI;
	}
	
	public void SetInfo(int beforeLv, int afterLv) {
		beforeLevelLabel.text = beforeLv.ToString ();	
		afterLevelLabel.text = afterLv.ToString ();
		
		GameDB.GuildLevelInfo beforeInfo = GameDB.instance.GetGuildLevelInfo(beforeLv);
		// A count label keeps its prefab text when that level has no data.
		if(beforeInfo != null)
		{
			beforeCountLabel.text = beforeInfo.userNumber.ToString();
		}
		
		GameDB.GuildLevelInfo afterInfo = GameDB.instance.GetGuildLevelInfo(afterLv);
		if(afterInfo != null)
		{
			afterCountLabel.text = afterInfo.userNumber.ToString();
		}
	}
}
