/*
 * Confirm popup with one open instance at a time. Show closes any open one, builds the popup from
 * Resources under the camera of the first UIRoot, puts the caller's content prefab into
 * prefabParent, and stores the cost and the callback. OK passes the cost to the callback and then
 * destroys the popup. OnClose clears the static instance, so the next Show starts fresh.
 */
using UnityEngine;

public class PVPWarArrangeConfirmUI : MonoBehaviour {
	public delegate void OkClickDelegate(params object[] args);

	static PVPWarArrangeConfirmUI _instance;
	public static PVPWarArrangeConfirmUI instance
	{
		get { return _instance; }
		set { _instance = value; }
	}

	void Awake() {
		// Each new popup registers itself as the current instance when it wakes.
		instance = this;
	}
	
	public UILabel costLabel;
	public UILabel titleLabel;
	public UILabel msgLabel;
	
	public GameObject prefabParent;
	
	PVPWarArrangeConfirmUI.OkClickDelegate mOkDelegate;
	int mCost;
	
	public static void Close()
	{ instance.OnClose(); }
	public void OnClose()
	{
		instance = null;
		NGUITools.Destroy(gameObject);
	}
	public void OnOk()
	{
		// The callback receives the stored cost as its only argument. The popup closes after the
		// callback returns.
		mOkDelegate(mCost);
		OnClose();
	}

	public static PVPWarArrangeConfirmUI Show(
		int cost,
		GameObject prefab,
		PVPWarArrangeConfirmUI.OkClickDelegate onOkClick
        )
	{
        // An open popup is destroyed first, so at most one stays on screen.
        if (instance != null)
        {
            Close();
        }

        UIRoot uiRoot = UIRoot.list[0];
        Camera uiCamera = uiRoot.GetComponentInChildren<Camera>();
        Transform cameraTransform = uiCamera.transform;
        GameObject prefabConfirmUI = Resources.Load("Prefabs/PVPWarArrangeConfirmUI") as GameObject;
        GameObject confirmUI = CommonTools.AddChild(cameraTransform.gameObject, prefabConfirmUI, true);

        PVPWarArrangeConfirmUI ConfirmUI = confirmUI.GetComponent<PVPWarArrangeConfirmUI>();
        // The caller's prefab is moved under this popup, so it is destroyed along with the popup.
        prefab.transform.parent = ConfirmUI.prefabParent.transform;
        prefab.transform.localPosition = Vector3.zero;
        prefab.transform.localScale = Vector3.one;

		ConfirmUI.mOkDelegate = onOkClick;
		// "n0" formats with group separators and no decimals, for example 12500 shows as "12,500"
		// in an English culture.
		ConfirmUI.costLabel.text = string.Format("{0:n0}", cost); ;
		ConfirmUI.mCost = cost;
		
		return ConfirmUI;
	}
	
	
}
