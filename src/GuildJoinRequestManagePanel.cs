/*
 * Popup for managing guild join requests. Show replaces any open instance with a fresh clone of
 * the Resources prefab, placed under the given parent or the first UI root's camera.
 * GetJoinRequestListToServer asks the server for the user's guild's requests. Its reply rebuilds
 * the grid from GUILD_JOIN_REQUEST_LIST, one item per entry.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 가입요청자 관리 팝업
/// </summary>
public class GuildJoinRequestManagePanel : MonoBehaviour {
	/// <summary>
	/// 싱글턴으로 체크해보기
	/// </summary>
	static GuildJoinRequestManagePanel _instance;

	public GuildJoinRequestGridView gridView;

	public static GuildJoinRequestManagePanel instance {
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
		NGUITools.Destroy (gameObject);
	}
	
	public static GuildJoinRequestManagePanel Show(Transform parentUI = null) {
		if (instance != null) {
			Close ();
		}
		
		if (parentUI == null) {
			UIRoot root = UIRoot.list[0];
			Camera cam = root.GetComponentInChildren<Camera>();
			parentUI = cam.transform;
		}
		
		GameObject obj = (GameObject)Resources.Load ("GuildJoinRequestManagePanel");
		// Changes z to -10 on the loaded prefab before it is cloned.
		obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, -10);
		GameObject popup = CommonTools.AddChild(parentUI.gameObject, obj, true);
		GuildJoinRequestManagePanel pUI = popup.GetComponent<GuildJoinRequestManagePanel>();
		instance = pUI;
		
		return pUI;
	}
	
	public void GetJoinRequestListToServer()
	{
		//기존길드 가입요청 리스트조회
		StartCoroutine(NetworkManager.instance.RequestGuildJoinRequestList( UserDB.instance.userGuildInfo.guildSrl, OnGuildJoinRequestListResult));
	}
		
	public void OnGuildJoinRequestListResult(Dictionary<string, object> result, string error) 
	{
		if (!string.IsNullOrEmpty(error))
			return;

		// Without the key the existing rows are kept. With it, the grid is cleared first, so
		// repeated calls do not duplicate rows.
		if(result.ContainsKey("GUILD_JOIN_REQUEST_LIST"))
		{
			gridView.Clear();
			// as yields null for a value that is not a list, and the foreach then throws.
			List<object> listData = result["GUILD_JOIN_REQUEST_LIST"] as List<object>;
			foreach (var item in listData)
			{
				Dictionary<string, object> dicData = item as Dictionary<string, object>;
				Guild.JoinRequestInfo userData = new Guild.JoinRequestInfo(dicData);
				gridView.addGridItem(userData);
			}

			// Lays the newly added children out in grid order.
			gridView.GetComponent<UIGrid>().Reposition();
		}
	}
}
