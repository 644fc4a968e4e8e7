/*
 * Runs a single guild ranking window. Show builds it, starts the countdown to the weekly reset,
 * and asks the server for the total guild count, whose reply loads page 1. Pages are fetched from
 * the server one at a time, and page 0 marks the single-row view of the player's own unranked
 * guild. The my-guild request can also jump the list to whatever page the server returns.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GuildRankPanel : MonoBehaviour {
	private static GuildRankPanel _instance;
	public GuildRankGridView gridView;
	public UILabel remainTimeLabel;
	public UILabel weekExpLabel;
	public ObjectPosSetup posSetupWeekExp;
	public ObjectPosSetup posSetupTitleHelp;

	/// <summary>
	/// Lets Update call SetPos on the two position helpers once, on the first Update, then never
	/// again.
	/// </summary>
	private bool isStart = false;

	/// <summary>
	/// Current page: 0 before the first load and while the own-guild single row is shown.
	/// </summary>
	private int page = 0;
	/// <summary>
	/// Total guild count from the server, which bounds OnNextPageButton at ceil(totalCount / 4)
	/// pages.
	/// </summary>
	private int totalCount = 0;

	public static GuildRankPanel instance {
		get {
			return _instance;
		}
		set {
			_instance = value;
		}
	}

	void Update() {
		if(isStart == false) {
			if(posSetupWeekExp != null) {
				posSetupWeekExp.SetPos();
			}
			if(posSetupTitleHelp != null) {
				posSetupTitleHelp.SetPos();
			}
			this.isStart = true;
		}
	}

	public static void Close() {
		if(instance) {
			instance.OnClose();
		}
		instance = null;
	}

	private void OnClose() {
		NGUITools.Destroy(this.gameObject);
	}

	public static GuildRankPanel Show(Transform parentUI = null) {
		// 이전 창 삭제
		if(instance != null) {
			Close();
		}

		// 렌더카메라 하위에 생성
		if(parentUI == null) {
			UIRoot uiRoot = UIRoot.list[0];
			Camera cam = uiRoot.GetComponentInChildren<Camera>();
			parentUI = cam.transform;
		}

		GameObject tempObj = (GameObject)Resources.Load("GuildRankPanel");
		// Writes parentUI's local z minus 20 into the loaded prefab before it is cloned.
		tempObj.transform.localPosition = new Vector3(tempObj.transform.localPosition.x,
				tempObj.transform.localPosition.y, parentUI.localPosition.z - 20);
		GameObject go = CommonTools.AddChild(parentUI.gameObject, tempObj);
		GuildRankPanel uiInstance = go.GetComponent<GuildRankPanel>();
		instance = uiInstance;

		uiInstance.UpdateRankingResetTime();
		uiInstance.GetRankTotalCountToServer();

		return uiInstance;
	}

	public void GetRankTotalCountToServer() {
		StartCoroutine(
				NetworkManager.instance.RequestGetGuildRankTotalCount(OnGetGuildRankTotalCountResult)
		);
	}

	private void OnGetGuildRankTotalCountResult(Dictionary<string, object> result, string error) {
		if(error != null && error.Length > 0) {
			return;
		}

		// ChangePage(1) sends a request here because page starts at 0.
		totalCount = System.Convert.ToInt32(result["TOTAL_COUNT"]);
		ChangePage(1);
	}

	/// <summary>
	/// Replaces the grid with the returned rows, and shows the guild's weekly exp when those keys
	/// are present.
	/// </summary>
	public void OnGetGuildRankListResult(Dictionary<string, object> result, string error) {
		if(error != null && error.Length > 0) {
			return;
		}

		if(result.ContainsKey("GUILD_RANK_LIST")) {
			gridView.Clear();
			List<object> rankList = result["GUILD_RANK_LIST"] as List<object>;

			foreach(object data in rankList) {
				Dictionary<string, object> dataSrtDict = data as Dictionary<string, object>;
				Guild.GuildRankInfo guildInfo = new Guild.GuildRankInfo(dataSrtDict);
				gridView.addGridItem(guildInfo);
			}
			gridView.GetComponent<UIGrid>().Reposition();
		}

		if(result.ContainsKey("GUILD_WEEK_EXP")) {
			int weekExp = System.Convert.ToInt32(result["GUILD_WEEK_EXP"]);
			weekExpLabel.text = weekExp.ToString();
		}
	}

	/// <summary>
	/// From page 0, both the previous and next buttons go to page 1.
	/// </summary>
	private void OnPrevPageButton() {
		if(page > 1) {
			ChangePage(page - 1);
		} else if(page == 0) {
			ChangePage(1);
		}
	}

	private void OnNextPageButton() {
		// Pages are capped at 100 and at ceil(totalCount / 4); with 9 guilds the limit is 3.
		if(page < 100) {
			if(page == 0) {
				ChangePage(1);
			} else {
				int totalPage = (int)Math.Ceiling(totalCount / 4f);
				if(page < totalPage) {
					ChangePage(page + 1);
				}
			}
		}
	}

	/// <summary>
	/// Ignores a request for the page already shown. Otherwise it clears the grid at once and
	/// refills it when the reply arrives.
	/// </summary>
	public void ChangePage(int pageNum) {
		if(page != pageNum) {
			page = pageNum;
			gridView.Clear();
			StartCoroutine( NetworkManager.instance.RequestGetGuildRankList(page, OnGetGuildRankListResult) );
		}
	}

	private void OnMyGuildRankPage() {
		StartCoroutine( NetworkManager.instance.RequestGetMyGuildRank(OnGetMyGuildRankResult) );
	}

	/// <summary>
	/// A RANK of 0 or less shows only GUILD_INFO as one row and sets page to 0. A positive rank
	/// shows the returned list and sets page to the server's PAGE directly, bypassing ChangePage.
	/// </summary>
	public void OnGetMyGuildRankResult(Dictionary<string, object> result, string error) {
		if(error != null && error.Length > 0) {
			return;
		}

		if(result.ContainsKey("RANK")) {
			int rank = System.Convert.ToInt32(result["RANK"]);

			if(rank <= 0) {
				if(result.ContainsKey("GUILD_INFO")) {
					gridView.Clear();
					Dictionary<string, object> rdata = result["GUILD_INFO"] as Dictionary<string, object>;
					Guild.GuildRankInfo guildInfo = new Guild.GuildRankInfo(rdata);
					gridView.addGridItem(guildInfo);
					gridView.GetComponent<UIGrid>().Reposition();
					page = 0;
				}
			} else {
				if(result.ContainsKey("GUILD_RANK_LIST")) {
					gridView.Clear();
					List<object> rankList = result["GUILD_RANK_LIST"] as List<object>;
					foreach(object data in rankList) {
						Dictionary<string, object> dataSrtDict = data as Dictionary<string, object>;
						Guild.GuildRankInfo guildInfo = new Guild.GuildRankInfo(dataSrtDict);
						gridView.addGridItem(guildInfo);
					}
					gridView.GetComponent<UIGrid>().Reposition();

					page = System.Convert.ToInt32(result["PAGE"]);
				}
			}
		}
	}

	private void OnRankReward() {
		GuildRankRewardPanel.Show(this.transform);
	}

	/// <summary>
	/// Scans today and the next 7 days for a Thursday and targets 03:00 local time on it. Today
	/// counts only when the hour is 3 or earlier: Thursday 02:30 counts down to 03:00 today, while
	/// Thursday 04:10 moves to the next week.
	/// </summary>
	private void UpdateRankingResetTime() {
		bool flag = false;
		DateTime nextResetDate = DateTime.Now;
		for(int i = 0; i <= 7; i++) {
			nextResetDate = DateTime.Now.AddDays(i);

			if(nextResetDate.DayOfWeek == DayOfWeek.Thursday) {
				if(nextResetDate.Year == DateTime.Now.Year &&
				  nextResetDate.Month == DateTime.Now.Month &&
				  nextResetDate.Day == DateTime.Now.Day &&
				  nextResetDate.Hour > 3) {
					continue;
				}
				flag = true;
				nextResetDate = new DateTime(nextResetDate.Year, nextResetDate.Month, nextResetDate.Day, 3, 0, 0);
				break;
			}
		}

		// Any 8 consecutive days include a Thursday past the skipped one, so the scan sets flag.
		if(flag) {
			StartCoroutine(UpdateRemainTime(nextResetDate));
		}
	}

	/// <summary>
	/// Refreshes ten times a second. Under a day it shows h:mm:ss; otherwise it uses the localized
	/// DAY format with days rounded up, so 2.3 days shows 3.
	/// </summary>
	private IEnumerator UpdateRemainTime(DateTime resetDate) {
		while(true) {
			TimeSpan time = resetDate - DateTime.Now;

			string remainTime = string.Empty;
			if(time.TotalDays < 1) {
				remainTime = string.Format("{0}:{1:D2}:{2:D2}", Math.Truncate(time.TotalHours), time.Minutes, time.Seconds);
			} else {
				remainTime = string.Format(Localization.instance.Get("DAY"), Math.Ceiling(time.TotalDays));
			}

			remainTimeLabel.text = string.Format(Localization.instance.Get("GUILD_RANKING_REMAIN_TIME"), remainTime);

			yield return new WaitForSeconds(0.1f);
		}
	}

	private void OnHelpButton() {
		CommonTools.MessageBoxBig(Localization.instance.Get("GUILD_RANK_HELP_MSG"), UIPopupType.OK, UIWidget.Pivot.Left);
	}
}
