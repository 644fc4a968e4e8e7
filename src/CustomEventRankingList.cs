/*
 * Shows a paged event ranking in a scrollable grid, ten entries per page. Initialize reads a
 * cached first response from MemPlayerPrefs, renders it and deletes the cache key. OnPrev and
 * OnNext request another page from the server, and the callback renders it through the same
 * ParseResult. okpage holds the requested page; currentPage takes that value only once a response
 * with at least one row arrives, so a failed or empty reply leaves the shown page unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomEventRankingList : MonoBehaviour {
	
	public UIDraggablePanel	draggablePanel;
	public UIGrid			grid;
	public GameObject		templateListItem;
	private int currentPage;
	private int maxranking;
	private readonly int pageperrank = 10;
	private int okpage;
	
	public void Initialize() {
		// The cached value must be a Dictionary<string, object>; anything else becomes null here,
		// and ParseResult then fails on it.
		object results = MemPlayerPrefs.instance.GetObject("CustomEventRanking");
		Dictionary<string, object> resultCache = results as Dictionary<string, object>;
		ParseResult (resultCache);
		MemPlayerPrefs.instance.DeleteKey("CustomEventRanking");
	}
	
	private void ParseResult(Dictionary<string, object> result) {
		// maxranking keeps its previous value when TOTAL_COUNT is absent; OnNext uses it to stop
		// paging past the last rank.
		if(result.ContainsKey("TOTAL_COUNT")) {
			maxranking = System.Convert.ToInt32(result["TOTAL_COUNT"]);
		}
		
		List<object> rankList = new List<object> ();
		if (result.ContainsKey ("RANKLIST")) {
			rankList = result["RANKLIST"] as List<object>;
			// Old rows are cleared only when the new page has entries, so an empty page leaves the
			// previous rows in place.
			if(rankList.Count > 0) {
				RemoveAllItem();
				if(rankList.Count > 0) {
					currentPage = okpage;
              	}
			}
			for(int i=0; i<rankList.Count;++i) {
				Dictionary<string, object> user = rankList[i] as Dictionary<string, object>;
				
				int level = GameDB.instance.GetUserLevelByExp(System.Convert.ToInt32(user["EXP"]));
				string name = System.Convert.ToString(user["NAME"]);
				int score = System.Convert.ToInt32(user["SCORE"]);
				long gsn = System.Convert.ToInt64(user["GSN"]);
				// Rank counts across all pages: on page 2 the fourth row (i = 3) gets 2*10 + 3 + 1
				// = 24.
				int ranking = currentPage*pageperrank + i + 1;
				
				GameObject newObject = CommonTools.AddChild(grid.gameObject, templateListItem);
				newObject.GetComponent<CustomEventRankingListItem>().SetItem(gsn, name, level, ranking, score);
				
			}
			draggablePanel.ResetPosition();
			grid.Reposition();
		}
	}
	
	private void RemoveAllItem() {
		CustomEventRankingListItem[] items = grid.GetComponentsInChildren<CustomEventRankingListItem>();
		foreach( CustomEventRankingListItem item in items )
		{
			item.gameObject.SetActive(false);
			Destroy(item.gameObject);
		}
	}
	
	public void OnClose()	{	NGUITools.Destroy(gameObject);	}
	
	// PAGE
	public void OnPrev() {
		if (currentPage <= 0) {
            return;
        }
        okpage = currentPage - 1;

        ChangePage(okpage);
  	}
	
	public void OnNext() {
		 // The same constant 10 also limits the number of pages, so paging stops at page 9 and at
		 // most 100 ranks can be browsed.
		 if (currentPage + 1 >= pageperrank) {
            return;
  		}
  		
  		// Paging also stops when the next page would start past the total: with maxranking 25 on
  		// page 2, 25 <= 30 blocks a move to page 3.
  		if (maxranking <= (currentPage + 1) * pageperrank) {
            return;
       	}
       	
       	okpage = currentPage + 1;

        ChangePage(okpage);
	}
	
	private void ChangePage(int page) {
		StartCoroutine(NetworkManager.instance.RequestGetCustomEventTotalRank(UserDB.instance.customevent.eventsrl, page, GetCustomEventTotalRank));
	}
	
	void GetCustomEventTotalRank(Dictionary<string, object> result, string error) {
		// Errors are ignored without any message, so the current page and rows stay as they were.
		if(string.IsNullOrEmpty(error) == false) {
			return;
		}
		
		ParseResult(result);
	}

}
