/*
 * Shows a paged ranking list for the current or the previous ranking event. It has a tab that
 * opens at the page the server reports for the player and a tab for the top of the ranking. Show
 * keeps one instance alive and requests the player's page. Both result callbacks clear the grid
 * and build one row per returned entry. The paging buttons request other pages through ChangePage,
 * and those replies go to the top-list callback. currentPage, okPage and maxRank carry state from
 * a request to its reply.
 */
using UnityEngine;
using System.Collections.Generic;

public class PVPWarRankingEventRankUI : MonoBehaviour {

	private enum TabType {
		My,
		Top,
	};
	
	static PVPWarRankingEventRankUI _instance;
	
	public static PVPWarRankingEventRankUI instance {
		get { return _instance; }
		set { _instance = value; }
	}
	
	public UIGrid grid;
	public GameObject templatePrefab;
	public UIDraggablePanel draggablePanel;

	/// <summary>
	/// Rows per page. OnNext and OnNext2 also compare page numbers against it, so only pages 0 to 9
	/// can be reached.
	/// </summary>
	private readonly int pagePerRank = 10;
	private int myRank;
	private int currentPage;
	private int maxRank;
	/// <summary>
	/// Page most recently requested by a paging button. It becomes currentPage only when that
	/// request returns a non-empty list.
	/// </summary>
	private int okPage;

	public UIImageButton tab_0;
	public UIImageButton tab_1;

	public bool isCurrentEvent = true;

	public GameObject myRankButton;

	TabType tabType;

	public static void Close() {
		if(instance) {
			instance.OnClose();
		}
		instance = null;
	}
	
	private void OnClose() {
		NGUITools.Destroy(gameObject);
	}

	/// <summary>
	/// Closes any open instance first, so at most one exists. The loaded prefab asset's z is set to
	/// -40 before cloning, so the copy inherits it. isCurrentEvent must be set before
	/// GetMyRankList, which reads it to choose the event and the request.
	/// </summary>
	public static PVPWarRankingEventRankUI Show(bool isCurrent = true, Transform parentUI = null) {
		if(instance != null) {
			Close();
		}

		if (parentUI == null) {
			UIRoot uiRoot = UIRoot.list[ 0 ];
			Camera cam = uiRoot.GetComponentInChildren<Camera>();
			parentUI = cam.transform;
		}

		GameObject go = (GameObject)Resources.Load("Prefabs/PVPWarRankingEventRankUI");
		go.transform.localPosition = new Vector3( go.transform.localPosition.x, go.transform.localPosition.y, -40.0f );

		GameObject go_obj = CommonTools.AddChild(parentUI.gameObject, go);
		PVPWarRankingEventRankUI ui = go_obj.GetComponent<PVPWarRankingEventRankUI>();
		instance = ui;
		ui.UpdateTabButton(0);
		ui.isCurrentEvent = isCurrent;
		ui.GetMyRankList();
		return ui;
	}

	public void GetMyRankList() {
		currentPage = 0;
		okPage = 0;

		if(isCurrentEvent) {	
			// Request Event Rank
			StartCoroutine( NetworkManager.instance.RequestGetPVPRankingEventMyRank(UserDB.instance.pvpRankingEvent.eventSrl, OnGetMyRankListResult) );
		} else {
			StartCoroutine( NetworkManager.instance.RequestGetPVPPrevRankingEventMyRank(UserDB.instance.pvpRankingEventPrevRecord.eventSrl, OnGetMyRankListResult) );
		}
	}

	public void GetTopRankList() {
		currentPage = 0;
		okPage = 0;
		
		if(isCurrentEvent) {
			// Request Event Rank
			StartCoroutine( NetworkManager.instance.RequestGetPVPRankingEventRank(UserDB.instance.pvpRankingEvent.eventSrl, 0, OnGetTopRankListResult) );
		} else {
			StartCoroutine( NetworkManager.instance.RequestGetPVPPrevRankingEventRank(UserDB.instance.pvpRankingEventPrevRecord.eventSrl, 0, OnGetTopRankListResult) );
		}
	}

	/// <summary>
	/// On error, the rows already shown are left in place. A reply without MY_RANK hides the My tab
	/// and its button and switches to the top list. Otherwise, row numbers follow the returned
	/// PAGE: PAGE 3 makes the first row 31.
	/// </summary>
	void OnGetMyRankListResult(Dictionary<string, object> result, string error) {
		if(!string.IsNullOrEmpty(error))
			return;

		RemoveAllItem();

		if(result.ContainsKey("MY_RANK")){
			myRank = System.Convert.ToInt32(result["MY_RANK"]); 
		} else { 
			tab_0.gameObject.SetActive(false);
			myRankButton.SetActive(false);
			DisplayTopRank();
			return; 
		}

		if(result.ContainsKey("PAGE")){
			currentPage = System.Convert.ToInt32(result["PAGE"]); 
		}

		if(result.ContainsKey("TOTAL_COUNT")){
			maxRank = System.Convert.ToInt32(result["TOTAL_COUNT"]); 
		}

		List<object>list = new List<object>();
		if(result.ContainsKey("RANKLIST")) {
			list = result["RANKLIST"] as List<object>;
			for(int i = 0; i < list.Count; ++i) {
				Dictionary<string, object> r = list[i] as Dictionary<string, object>;
				AddGridItem(i, r);
			}
			draggablePanel.ResetPosition();
			grid.Reposition();
		}
	}
	
	/// <summary>
	/// Handles both the top tab and every page change. TOTAL_COUNT updates maxRank, which bounds
	/// OnNext and OnNext2.
	/// </summary>
	void OnGetTopRankListResult(Dictionary<string, object> result, string error) {
		if(!string.IsNullOrEmpty(error))
			return;

		RemoveAllItem();

		if(result.ContainsKey("TOTAL_COUNT")){
			maxRank = System.Convert.ToInt32(result["TOTAL_COUNT"]); 
		}

		if(result.ContainsKey("MY_RANK")){
			myRank = System.Convert.ToInt32(result["MY_RANK"]); 
		}

		List<object>list = new List<object>();
		if(result.ContainsKey("RANKLIST")) {
			list = result["RANKLIST"] as List<object>;

			// An empty page keeps the old currentPage, so numbering and paging bounds stay on the
			// last page that had data.
			if(list.Count > 0 && list.Count > 0) {
				currentPage = okPage;
			}

			for(int i = 0; i < list.Count; ++i) {
				Dictionary<string, object> r = list[i] as Dictionary<string, object>;
				AddGridItem(i, r);
			}
			draggablePanel.ResetPosition();
			grid.Reposition();
		}
	}

	void RemoveAllItem() {
		// Includes inactive rows. Each row is hidden before Destroy because Destroy only takes
		// effect at the end of the frame.
		PVPWarRankingEventRankItem[] items = grid.GetComponentsInChildren<PVPWarRankingEventRankItem>(true);
		foreach(PVPWarRankingEventRankItem item in items) {
			item.gameObject.SetActive(false);
			Destroy(item.gameObject);
		}
	}

	/// <summary>
	/// A missing EXP, NAME, RANK_POINT, GSN or GRADE key throws. The shown position is derived
	/// rather than read: on currentPage 2 the entry at i 4 shows as 25.
	/// </summary>
	void AddGridItem(int i, Dictionary<string, object> r) {
		int level = GameDB.instance.GetUserLevelByExp(System.Convert.ToInt32(r["EXP"]));
		string name = System.Convert.ToString(r["NAME"]);
		int rank = System.Convert.ToInt32(r["RANK_POINT"]);
		long gsn = System.Convert.ToInt64(r["GSN"]);
		int grade = System.Convert.ToInt32(r["GRADE"]);
		int row = currentPage * pagePerRank + i + 1;
		GameObject go_item = CommonTools.AddChild(grid.gameObject, templatePrefab);
		var itemTemplate = go_item.GetComponent<PVPWarRankingEventRankItem>();
		itemTemplate.SetItem(gsn, name, level, row, rank, grade);
	}

	void DisplayUserRank(){
		UpdateTabButton(0);
		GetMyRankList();
	}

	void DisplayTopRank() {
		UpdateTabButton(1);
		GetTopRankList();
	}

	void OnMyRank() {
		UpdateTabButton(0);
		DisplayUserRank();
	}

	public void OnPrev() {
		if (currentPage > 0) {
			okPage = currentPage - 1;
			ChangePage(okPage);
		}
	}
	
	/// <summary>
	/// Steps back two pages, or one page from page 1, so the page never drops below 0.
	/// </summary>
	public void OnPrev2() {
		if(currentPage <= 0){
			return;
		}

		if (currentPage > 1) {
			okPage = currentPage - 2;
			ChangePage(okPage);
		}else if(currentPage == 1){
			okPage = currentPage-1;
			ChangePage(okPage);
		}
	}
	
	/// <summary>
	/// Moves forward only when another page exists. With maxRank 35 on page 2, 30 &lt; 35, so page
	/// 3 is requested. On page 3, 40 is not below 35, so nothing happens.
	/// </summary>
	public void OnNext() {
		if((currentPage + 1) < pagePerRank){
			if (maxRank > ((currentPage+ 1) * pagePerRank)) {
				okPage = currentPage + 1;
				ChangePage(okPage);
			}
		}
	}
	
	/// <summary>
	/// Jumps two pages when that page exists within the ten-page limit. Otherwise it falls back to
	/// a single step, which may also do nothing.
	/// </summary>
	public void OnNext2() {
		if((currentPage + 2) < pagePerRank && maxRank > ((currentPage+ 2) * pagePerRank)){
			okPage = currentPage + 2;
			ChangePage(okPage);
		}else{
			OnNext();
		}
	}
	
	/// <summary>
	/// Fetches one page of the top list for the event chosen by isCurrentEvent. The reply always
	/// goes to OnGetTopRankListResult.
	/// </summary>
	void ChangePage(int page) {
		if(isCurrentEvent) {
			StartCoroutine( NetworkManager.instance.RequestGetPVPRankingEventRank(UserDB.instance.pvpRankingEvent.eventSrl, page, OnGetTopRankListResult) );
		} else {
			StartCoroutine( NetworkManager.instance.RequestGetPVPPrevRankingEventRank(UserDB.instance.pvpRankingEventPrevRecord.eventSrl, page, OnGetTopRankListResult) );
		}
	}
	
	/// <summary>
	/// The disabled button marks the selected tab. Any index other than 0 or 1 changes nothing.
	/// </summary>
	void UpdateTabButton(int index) {
		switch(index) {
			case 0:
				tabType = TabType.My;
				tab_0.isEnabled = false;
				tab_1.isEnabled = true;
				break;
			case 1:
				tabType = TabType.Top;
				tab_0.isEnabled = true;
				tab_1.isEnabled = false;
				break;
		}
	}
}
