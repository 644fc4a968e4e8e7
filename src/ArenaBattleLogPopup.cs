using UnityEngine;
using System.Collections.Generic;

public class ArenaBattleLogPopup : MonoBehaviour
{
	public ArenaBattleLogGridView gridView;

	List<ArenaRecord> recordList = new List<ArenaRecord>();

	static public ArenaBattleLogPopup instance;

	void Awake()
	{
		// Only one popup is kept in instance; an older one is destroyed.
		if (instance != null) {
			Destroy(instance.gameObject);
		}

		instance = this;
	}

	void Start()
	{
		StartCoroutine(NetworkManager.instance.RequestGetArenaUserRecord(OnGetArenaUserRecordResult));
	}
	
	public void OnClose()
	{
		// instance is cleared before destroying so later callers do not reach a destroyed popup.
		instance = null;
		Destroy(gameObject);
	}

	private void OnGetArenaUserRecordResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error)) {
			CommonTools.LogError("error : " + error);
			return;
		}

		if (result == null || !result.ContainsKey("USER_ARENA_RECORD")) {
			CommonTools.LogError("Invalid Result.");
			return;
		}

		List<object> dataList = result["USER_ARENA_RECORD"] as List<object>;
		// An empty or missing list leaves the grid as it was instead of clearing it.
		if (dataList == null || dataList.Count == 0) {
			return;
		}
		
		// Records are rebuilt from scratch on each result, so repeated responses do not pile up.
		recordList.Clear();
		
		foreach (object objData in dataList) {
			Dictionary<string, object> data = objData as Dictionary<string, object>;
			ArenaRecord record = new ArenaRecord(data);
			recordList.Add(record);
		}
		
		gridView.Init(recordList);
		gridView.ResetPosition();
	}

}
