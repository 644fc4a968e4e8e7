/*
 * Shows the arena ranking in pages of ten ranks, up to ten pages, plus a fixed row for the local
 * user. Each navigation button sets tempPage and requests that page's rank range. page only moves
 * to tempPage when a non-empty result arrives, so an error or an empty reply leaves the current
 * page and list as they were. Received rows are sorted by rank and handed to the grid view.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenaRankingPopup : MonoBehaviour
{
	public ArenaRankingGridView gridView;
	public ArenaRankingItem myRanking;

	public static ArenaRankingPopup instance;

	/// <summary>
	/// page is the page on screen; tempPage is the page most recently requested.
	/// </summary>
	private int page = 1;
	private int tempPage = 1;

	private List<ArenaRankerInfo> rankerList = new List<ArenaRankerInfo>();

	private void Awake()
	{
		// Only one ranking popup is kept at a time; a new one destroys the old one.
		if(instance != null) Destroy(instance.gameObject);
		instance = this;
	}

	private void Start()
	{
		RequestGetArenaRanking();
		
		myRanking.Init();
	}

	private void Refresh()
	{
		gridView.Init(rankerList);
		gridView.ResetPosition();
	}

	public void Clear()
	{
		ArenaRankingItem[] slots = gameObject.GetComponentsInChildren<ArenaRankingItem>(true);
		foreach(ArenaRankingItem s in slots) NGUITools.Destroy(s.gameObject);
	}

	public void OnClose()
	{
		instance = null;
		Destroy(gameObject);
	}


	private void RequestGetArenaRanking()
	{
		// Page 3 requests ranks 21 to 30.
		int rankMin = (tempPage - 1) * 10 + 1;
		int rankMax = tempPage * 10;
		StartCoroutine(NetworkManager.instance.RequestGetArenaRanking(rankMin, rankMax, OnArenaRankingResult));
	}

	public void OnNext10()
	{
		if(page >= 10) return;
		tempPage = page + 1;
		RequestGetArenaRanking();
	}

	/// <summary>
	/// Jumps two pages forward, clamped so that page 9 moves only to 10.
	/// </summary>
	public void OnNext20()
	{
		if(page >= 10) return;
		if(page == 9)
		{
			tempPage = page + 1;
		}
		else
		{
			tempPage = page + 2;
		}
		RequestGetArenaRanking();
	}

	public void OnPrev10()
	{
		if(page <= 1) return;
		tempPage = page - 1;
		RequestGetArenaRanking();
	}

	/// <summary>
	/// Jumps two pages back, clamped so that page 2 moves only to 1.
	/// </summary>
	public void OnPrev20()
	{
		if(page <= 1) return;
		if(page == 2)
		{
			tempPage = page - 1;
		}
		else
		{
			tempPage = page - 2;
		}
		RequestGetArenaRanking();
	}

	private void OnArenaRankingResult(Dictionary<string, object> result, string error)
	{
		if(!string.IsNullOrEmpty(error))
		{
			CommonTools.LogError("error : " + error);
			return;
		}

		if(result == null || result.ContainsKey("RANKING_INFO") == false)
		{
			CommonTools.LogError("Invalid Result.");
			return;
		}

		List<object> rankerInfoList = result["RANKING_INFO"] as List<object>;
        // An empty list keeps the previous rows and page.
        if(rankerInfoList == null || rankerInfoList.Count == 0) return;
        rankerList.Clear();

        foreach(object obj in rankerInfoList)
        {
            Dictionary<string, object> d = obj as Dictionary<string, object>;
            ArenaRankerInfo info = new ArenaRankerInfo(d);
            rankerList.Add(info);
        }
		
		// Sorts ascending by rank, so rank 1 comes first.
		rankerList.Sort(CompareFunc);
                
		page = tempPage;
		Refresh();
	}
	
	public int CompareFunc(ArenaRankerInfo left, ArenaRankerInfo right)
	{
		if(left.rank > right.rank) return 1;
		else if(left.rank < right.rank) return -1;
		else return 0;
	}
}
