/*
 * Shows the PVP war records held in UserDB, one PVPWarRecordItem per record, in a grid under the
 * first UI root's camera. Awake registers the instance, Show fills it through Initialize, and
 * either Close or the close button destroys it.
 */
using UnityEngine;

public class PVPWarRecordListView : MonoBehaviour {

	public UIGrid gridObj;

	private static PVPWarRecordListView _instance;
	public static PVPWarRecordListView instance { 
		get { return _instance; }
		private set { _instance = value; } 
	}

	void Awake() {
		_instance = this;
	}

	public static void Show()
	{
		UIRoot uiRoot = UIRoot.list[ 0 ];
		Camera cam = uiRoot.GetComponentInChildren<Camera>();
		GameObject go_obj = CommonTools.AddChild(cam.gameObject, (GameObject)Resources.Load("Prefabs/PVPWarRecordListView"));
		PVPWarRecordListView view = go_obj.GetComponent<PVPWarRecordListView>();
		view.Initialize();
	}

	public static void Close() {
		// The static reference is not cleared here.
		Destroy(instance.gameObject);
	}

	void Initialize() {
		UIEventListener.Get(transform.FindChild("CloseButton").gameObject).onClick += OnClick;
		
		GameObject recordItemPrefab = Resources.Load("Prefabs/PVPWarRecordItem") as GameObject;

		int i = 0; 
		foreach(UserDB.PVPWarRecord record in UserDB.instance.pvpWarRecords) {			
			PVPWarRecordItem recordItem = CommonTools.AddChild(gridObj.gameObject, recordItemPrefab, false).GetComponent<PVPWarRecordItem>();
			// Rows are named by their position in the record list: 0, 1, 2 and so on.
			recordItem.name = i.ToString();
			recordItem.SetRecord(record);
			++i;
		}		
		gridObj.Reposition();
	}

	void OnClick(GameObject sender) {
		if(sender.name == "CloseButton") {
			Destroy(this.gameObject);
		}
	}


}
