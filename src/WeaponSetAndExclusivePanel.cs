/*
 * Opens a popup with two tabs, set details and exclusive weapons, and keeps at most one open
 * through a static instance. Show closes any existing popup and instantiates the prefab under the
 * given parent, or under the first UIRoot's camera. It then fills the popup through UpdateInfo,
 * which refreshes the exclusive list and opens on the set tab.
 */
using UnityEngine;

public class WeaponSetAndExclusivePanel : MonoBehaviour
{
	private static WeaponSetAndExclusivePanel _instance;
	public static WeaponSetAndExclusivePanel instance
	{
		get { return _instance; }
		set { _instance = value; }
	}
	
	public GameObject objWeaponSetDetailInfoPanel;
	public GameObject objWeaponExclusiveDetailInfoPanel;
	public WeaponExclusiveListView weaponExclusiveListView;
	public WeaponSetDetailInfoPanel weaponSetDetailInfoPanel;
	
	/// <summary>
	/// Label tints: selectColor for the active tab and unSelectColor for the inactive one.
	/// </summary>
	public Color32 selectColor = new Color32(255, 255, 255, 255);
	public Color32 unSelectColor = new Color32(194, 149, 124, 255); 
	
	void Awake()
	{
		_instance = this;
	}
	
	public static void Show(string selectSetID, Transform parentUI = null)
	{
		// 세트 정보 팝업은 한개만 띄운다.
		if (instance != null)
			Close();
		
		if( parentUI == null )
		{
			UIRoot topRoot = UIRoot.list[0];
			Camera uiCamera = topRoot.gameObject.GetComponentInChildren<Camera>();
			parentUI = uiCamera.transform;
		}
		
		GameObject obj = CommonTools.AddChild(parentUI.gameObject, (GameObject)Resources.Load("Prefabs/UI/Weapon/WeaponSetAndExclusivePanel"), true);
		if (obj != null)
		{
			obj.GetComponent<WeaponSetAndExclusivePanel>().UpdateInfo(selectSetID);
			obj.GetComponent<UIPanel>().Refresh();
		}
	}

	/// <summary>
	/// Destroys the open popup if the instance still exists, and always clears the static reference
	/// so Show can run again.
	/// </summary>
	public static void Close()
	{
		if(_instance)
			instance.OnClose();
		
		instance = null;
	}
	
	public void OnClose()
	{
		NGUITools.Destroy(gameObject);
	}
	
	public void UpdateInfo(string set_id)
	{
		weaponExclusiveListView.UpdateList();
		OnSetInfo();
		weaponSetDetailInfoPanel.UpdateInfo(set_id);
	}
	
	private void OnSetInfo()
	{
		objWeaponSetDetailInfoPanel.SetActive(true);
		objWeaponExclusiveDetailInfoPanel.SetActive(false);
		
		// The active tab's button is disabled so it can't be pressed again, and its label takes
		// selectColor; the other tab stays enabled with unSelectColor. Children are found by name,
		// so the prefab has to keep Tap_Set, Tap_Exclusive and their Label children.
		this.transform.FindChild("Tap_Exclusive").GetComponent<UIImageButton>().isEnabled = true;
		this.transform.FindChild("Tap_Set").GetComponent<UIImageButton>().isEnabled = false;
		this.transform.FindChild("Tap_Exclusive").FindChild("Label").GetComponent<UILabel>().color = unSelectColor;
		this.transform.FindChild("Tap_Set").FindChild("Label").GetComponent<UILabel>().color = selectColor;
	}
	
	private void OnExclusiveInfo()
	{
		objWeaponSetDetailInfoPanel.SetActive(false);
		objWeaponExclusiveDetailInfoPanel.SetActive(true);

		this.transform.FindChild("Tap_Exclusive").GetComponent<UIImageButton>().isEnabled = false;
		this.transform.FindChild("Tap_Set").GetComponent<UIImageButton>().isEnabled = true;
		this.transform.FindChild("Tap_Exclusive").FindChild("Label").GetComponent<UILabel>().color = selectColor;
		this.transform.FindChild("Tap_Set").FindChild("Label").GetComponent<UILabel>().color = unSelectColor;
	}
}
