/*
 * Shows a paged list of guilds in a grid. On start it asks the server for the total guild count,
 * which sets the page total; each page change then clears the grid and requests that page. The
 * page label is written only when a count or list reply succeeds.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildListPanel : MonoBehaviour {

	public UILabel	currentPage;
	public UILabel	maxPage;
	public GuildGridView gridView;
	
	/// <summary>
	/// Starts at 0, and the previous-page handler treats 1 as the lowest page.
	/// </summary>
	private int		page = 0;
	/// <summary>
	/// Stays 0 until TOTAL_COUNT arrives, so until then totalPage is 0 and next-page does nothing:
	/// page 0 &gt;= 0 returns.
	/// </summary>
	private int		totalCount;
	private int		totalPage
	{
		// A partial last page counts as a whole page: 9 guilds give 3 pages, and 3 guilds give
		// 1.
		get { return (int)System.Math.Ceiling((double)this.totalCount / 4d); }
	}

	// Use this for initialization
	void Start () {
		StartCoroutine( NetworkManager.instance.RequestGetGuildTotalCount( OnGetGuildTotalCountResult ) );
	}
	
	void OnGetGuildTotalCountResult(Dictionary<string, object> result, string error)
	{
		if(!string.IsNullOrEmpty(error))
		{
			return;
		}
		
		this.totalCount = System.Convert.ToInt32 (result["TOTAL_COUNT"]);
		
		this.maxPage.text = totalPage.ToString();
		UpdatePage();
	}

	public void UpdateGuildList(List<Guild.GuildInfo> list)
	{
		gridView.Clear();
		
		foreach(Guild.GuildInfo info in list)
		{
			gridView.addGridItem(info);
		}
		
		gridView.GetComponent<UIGrid>().Reposition();
	}
	
	void OnPrevPageButton()
	{
		if (this.page <= 1)
			return;
		
		ChangePage(this.page - 1);
	}
	
	void OnNextPageButton()
	{
		// Paging stops at page 100 or at the page count, whichever comes first.
		if (this.page >= 100 || this.page >= this.totalPage)
			return;
		
		ChangePage(this.page + 1);
	}
	
	public void ChangePage(int pageNum)
	{
		// Picking the page already shown sends no request, so repeated clicks don't refetch.
		if (this.page == pageNum)
			return;
		
		this.page = pageNum;
		
		// The grid empties at once, and page already holds the new number, while the label only
		// catches up in OnGuildListResult.
		gridView.Clear();
		StartCoroutine( NetworkManager.instance.RequestGuildList (this.page, OnGuildListResult ) );
	}
	
	void UpdatePage()
	{
		currentPage.text = page.ToString();
	}
	
	void OnGuildListResult(Dictionary<string, object> result, string error)
	{
		if(!string.IsNullOrEmpty(error))
		{
			return;
		}
		
		gridView.Clear();

		// Each GUILD_LIST entry is a field dictionary that Guild.GuildInfo turns into one grid
		// row.
		List<object> list = result[ "GUILD_LIST" ] as List<object>;
		
		
		foreach (object val in list) 
		{
			Dictionary<string, object> dungeonList = val as Dictionary<string, object>;
			Guild.GuildInfo info = new Guild.GuildInfo( dungeonList );
			gridView.addGridItem(info);
		}
		
		gridView.GetComponent<UIGrid>().Reposition();
		UpdatePage();
	}

	
}
