/*
 * Drives a single guild-mercenary window. Show builds it from a resource and asks the server for
 * the player's two placed mercenaries. That reply then requests the guild's full mercenary list,
 * unless the reply carries an error. Each of the two placement slots has its own UI toggle,
 * elapsed-time coroutine, run flag and server callbacks. Placing, recovering and paging update the
 * UserDB caches, then redraw the four-per-page grid and the count label from those caches.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GuildMercenaryPanel : MonoBehaviour {
	/// <summary>
	/// Backing field for the one open panel; Show replaces it and Close clears it.
	/// </summary>
	private static GuildMercenaryPanel _instance;
	public GuildMercenaryGridView gridView;
	public GuildArrangeMercenaryItem slot_0;
	public GuildArrangeMercenaryItem slot_1;
	public GameObject remainTime_0;
	public GameObject arrangeButton_0;
	public GameObject recoveryButton_0;
	public UILabel remainTimeLabel_0;
	public GameObject remainTime_1;
	public GameObject arrangeButton_1;
	public GameObject recoveryButton_1;
	public UILabel remainTimeLabel_1;
	public GameObject noRegisteredMercenary;
	public UILabel regMecenaryCount;
	/// <summary>
	/// 1-based page into the guild mercenary list, four entries per page as used by
	/// GetCharacterListPage and GetMercenaryTotalPage.
	/// </summary>
	private int currentPage = 1;

	/// <summary>
	/// Run flags for the two elapsed-time coroutines; SetArrangeUI_0/1 set them, and each coroutine
	/// exits at its next tick once its flag is false.
	/// </summary>
	private bool runUpdatePassTime_0 = false;
	private bool runUpdatePassTime_1 = false;

	public static GuildMercenaryPanel instance {
		get {
			return _instance;
		}
		set {
			_instance = value;
		}
	}

	/// <summary>
	/// Destroys the current panel if one exists, and clears the static reference in either case.
	/// </summary>
	public static void Close() {
		if(instance) {
			instance.OnClose();
		}
		instance = null;
	}

	private void OnClose() {
		NGUITools.Destroy(this.gameObject);
	}

	/// <summary>
	/// Loads the prefab from Resources and parents a copy under parentUI, or under the first
	/// UIRoot's camera. It then registers the copy as instance and starts the placement request.
	/// </summary>
	public static GuildMercenaryPanel Show(Transform parentUI = null) {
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

		GameObject tempObj = (GameObject)Resources.Load("GuildMercenaryPanel");
		// Writes z = -50 into the loaded prefab's own transform before AddChild clones it.
		tempObj.transform.localPosition = new Vector3(tempObj.transform.localPosition.x, tempObj.transform.localPosition.y, -50.0f);
		GameObject go = CommonTools.AddChild(parentUI.gameObject, tempObj);
		GuildMercenaryPanel uiInstance = go.GetComponent<GuildMercenaryPanel>();
		instance = uiInstance;

		// Starts the request chain: the placement reply in turn requests the guild mercenary list.
		uiInstance.GetArrangeMercenaryToServer();

		return uiInstance;
	}

	public void GetArrangeMercenaryToServer() {
		StartCoroutine(
			NetworkManager.instance.RequestGetArrangeGuildMercenary( OnGetArrangeMercenaryResult )
		);
	}

	/// <summary>
	/// Rebuilds UserDB.guildArrangedMecenary from the server list, filling slot 0 from the first
	/// entry and slot 1 from the second; later entries are stored but not shown. A missing key
	/// skips straight to the list request, while an error returns without requesting the list.
	/// </summary>
	private void OnGetArrangeMercenaryResult(Dictionary<string, object> result, string error) {
		if(error != null && error.Length > 0) {
			return;
		}

		if(result.ContainsKey("ARRANGE_GUILD_MERCENARY_INFO")) {
			List<object> guildArrangeList = result["ARRANGE_GUILD_MERCENARY_INFO"] as List<object>;
			// A value that is not a list skips the cache rebuild and goes straight to the
			// mercenary list request.
			if(guildArrangeList == null) {
				GetMercenaryListToServer();
				return;
			}

			int editCount = 0;
			// Cleared first so the cache holds only this reply's entries.
			UserDB.instance.guildArrangedMecenary.Clear();

			foreach(object data in guildArrangeList) {
				Dictionary<string, object> dataSrtDict = data as Dictionary<string, object>;
				Guild.ArrangedMercenaryInfo arrangedMercenary = new Guild.ArrangedMercenaryInfo(dataSrtDict);
				UserDB.instance.guildArrangedMecenary.Add(arrangedMercenary);

				// Can be null when the character is not in the owned list; SetInfoArrange receives
				// it as is.
				UserDB.UserOwnedCharacter ownedChar = UserDB.instance.GetUserOwnedCharacter(arrangedMercenary.characterSrl);
				
				// editCount maps list order to slots: index 0 goes to slot_0 and index 1 to
				// slot_1.
				if(editCount == 0) {
					// Sets the run flag before starting the coroutine, since the coroutine breaks
					// on its first check if the flag is false.
					SetArrangeUI_0(true);
					slot_0.SetInfoArrange(ownedChar, arrangedMercenary.rentalCount);
					StartCoroutine(UpdatePassTime_0(arrangedMercenary.regDate));
				} else if(editCount == 1) {
					SetArrangeUI_1(true);
					slot_1.SetInfoArrange(ownedChar, arrangedMercenary.rentalCount);
					StartCoroutine(UpdatePassTime_1(arrangedMercenary.regDate));
				}
				editCount++;
			}
		}
		GetMercenaryListToServer();
	}

	/// <summary>
	/// Shows elapsed time since placement, capped at the configured maximum. The setting is in
	/// minutes, so recoveryTimeSec is the cap in seconds: 1440 minutes gives 86400 seconds and
	/// a cap label of 24:00:00.
	/// </summary>
	private IEnumerator UpdatePassTime_0(string regDate) {
		// Setting in minutes; the cap label shows recoveryTime / 60 whole hours with integer
		// division, so a value of 90 shows 01:00:00.
		int recoveryTime = GameDB.instance.GetBalanceSettingValue("mercenaryrentals_max_time");
		int recoveryTimeSec = recoveryTime * 60;
		// Parsed with the current culture; a string it cannot parse throws here, before any label
		// update.
		DateTime regDateTime = DateTime.Parse(regDate);
		while(true) {
			if(runUpdatePassTime_0 == false) {
				break;
			}

			TimeSpan totalTime = DateTime.Now - regDateTime;
			// A registration time at or after the local clock shows zero and keeps ticking.
			if(totalTime.TotalSeconds < 0) {
				totalTime = TimeSpan.Zero;
			}
			// Past the cap, writes the capped label and money once and ends, so the label stops
			// changing.
			if(totalTime.TotalSeconds > recoveryTimeSec) {
				int hour = recoveryTime / 60;
				remainTimeLabel_0.text = string.Format("{0:D2}:{1:D2}:{2:D2}", hour, 0, 0);
				slot_0.UpdateCollectMoney(hour);
				break;
			}

			// TotalHours is truncated rather than wrapped, so hours can pass 23: 25h 3m 7s shows
			// 25:03:07. The same whole-hour count feeds UpdateCollectMoney.
			remainTimeLabel_0.text = string.Format(
					"{0:D2}:{1:D2}:{2:D2}", (int)totalTime.TotalHours, totalTime.Minutes, totalTime.Seconds);
			slot_0.UpdateCollectMoney((int)totalTime.TotalHours);

			// Ticks once per second until the flag clears or the cap is reached.
			yield return new WaitForSeconds(1.0f);
		}
		yield return null;
	}

	/// <summary>
	/// Same loop as UpdatePassTime_0, but driving slot_1, remainTimeLabel_1 and
	/// runUpdatePassTime_1.
	/// </summary>
	private IEnumerator UpdatePassTime_1(string regDate) {
		int recoveryTime = GameDB.instance.GetBalanceSettingValue("mercenaryrentals_max_time");
		int recoveryTimeSec = recoveryTime * 60;
		DateTime regDateTime = DateTime.Parse(regDate);
		while(true) {
			if(runUpdatePassTime_1 == false) {
				break;
			}

			TimeSpan totalTime = DateTime.Now - regDateTime;
			if(totalTime.TotalSeconds < 0) {
				totalTime = TimeSpan.Zero;
			}

			if(totalTime.TotalSeconds > recoveryTimeSec) {
				int hour = recoveryTime / 60;
				remainTimeLabel_1.text = string.Format(
					"{0:D2}:{1:D2}:{2:D2}", hour, 0, 0);
				slot_1.UpdateCollectMoney(hour);
				break;
			}

			remainTimeLabel_1.text = string.Format(
					"{0:D2}:{1:D2}:{2:D2}", (int)totalTime.TotalHours, totalTime.Minutes, totalTime.Seconds);
			slot_1.UpdateCollectMoney((int)totalTime.TotalHours);

			yield return new WaitForSeconds(1.0f);
		}
		yield return null;
	}

	/// <summary>
	/// Requests the mercenaries of the player's guild, identified by UserDB.userGuildInfo.guildSrl.
	/// </summary>
	public void GetMercenaryListToServer() {
		StartCoroutine(NetworkManager.instance.RequestGetGuildMercenaryList( UserDB.instance.userGuildInfo.guildSrl, OnGetGuildMercenaryListResult));
	}

	/// <summary>
	/// Loads the list into UserDB when the key is present, then redraws from the cache. If the key
	/// is missing, the grid and count come from whatever the cache already held.
	/// </summary>
	private void OnGetGuildMercenaryListResult(Dictionary<string, object> result, string error) {
		if(error != null && error.Length > 0) {
			return;
		}

		if(result.ContainsKey("GUILD_MERCENARY_LIST")) {
			List<object> mercenaryList = result["GUILD_MERCENARY_LIST"] as List<object>;
			UserDB.instance.LoadGuildMercenaryInfo(mercenaryList);
		}
		
		// Only a non-empty cache redraws the grid; with zero entries the empty-message object is
		// shown instead.
		if( UserDB.instance.GetGuildAllMercenaryCount() <= 0) {
			noRegisteredMercenary.SetActive(true);
		} else {
			noRegisteredMercenary.SetActive(false);
			UpdateMercenaryList();
		}

		// The localized string is a format that takes the total count as {0}.
		regMecenaryCount.text = string.Format(Localization.instance.Get("GUILD_MECENARY_LIST_COUNT"),
				UserDB.instance.GetGuildAllMercenaryCount());
	}

	/// <summary>
	/// Replaces the grid contents with the current page's entries; a null page, returned for an
	/// empty cache, returns before Clear.
	/// </summary>
	private void UpdateMercenaryList() {
		List<Guild.MercenaryInfo> data = GetCharacterListPage();
		if(data == null) {
			return;
		}

		gridView.Clear();
		foreach(Guild.MercenaryInfo member in data) {
			gridView.addGridItem(member);
		}
		// Reposition lays out the newly added children in the UIGrid.
		gridView.transform.GetComponent<UIGrid>().Reposition();
	}

	/// <summary>
	/// When true, shows the filled slot with its recovery button and timer; when false, shows the
	/// empty slot's arrange button. Either way, sets the timer's run flag to match.
	/// </summary>
	private void SetArrangeUI_0(bool flag) {
		runUpdatePassTime_0 = flag;
		if(flag) {
			slot_0.gameObject.SetActive(true);
			arrangeButton_0.SetActive(false);
			recoveryButton_0.SetActive(true);
			remainTime_0.SetActive(true);
		} else {
			slot_0.gameObject.SetActive(false);
			arrangeButton_0.SetActive(true);
			recoveryButton_0.SetActive(false);
			remainTime_0.SetActive(false);
		}
	}

	/// <summary>
	/// Slot 1 counterpart of SetArrangeUI_0, using the _1 objects and runUpdatePassTime_1.
	/// </summary>
	private void SetArrangeUI_1(bool flag) {
		runUpdatePassTime_1 = flag;
		if(flag) {
			slot_1.gameObject.SetActive(true);
			arrangeButton_1.SetActive(false);
			recoveryButton_1.SetActive(true);
			remainTime_1.SetActive(true);
		} else {
			slot_1.gameObject.SetActive(false);
			arrangeButton_1.SetActive(true);
			recoveryButton_1.SetActive(false);
			remainTime_1.SetActive(false);
		}
	}

	/// <summary>
	/// Opens the character picker as a child of this panel, and registers OnArranged_0 as its close
	/// delegate to receive the picked characterSrl.
	/// </summary>
	private void OnArrange_0() {
		GuildArrangeMercenaryPanel guildArrangeMercenaryPanel = GuildArrangeMercenaryPanel.Show(this.transform);
		guildArrangeMercenaryPanel.SetCloseDelegate(OnArranged_0);
	}

	/// <summary>
	/// Sends the picked character to the server; the reply goes to the slot 0 handler.
	/// </summary>
	private void OnArranged_0(long characterSrl) {
		StartCoroutine(
			NetworkManager.instance.RequestSetGuildMercenary(characterSrl, OnSetGuildMercenaryResult)
		);
	}

	/// <summary>
	/// On success, fills slot 0 with the placed character at zero rentals and starts its timer from
	/// the server's REG_DATE. It then records the placement in UserDB and redraws the list.
	/// </summary>
	private void OnSetGuildMercenaryResult(Dictionary<string, object> result, string error) {
		if(error != null && error.Length > 0) {
			return;
		}

		if(result.ContainsKey("GUILD_MERCENARY_SRL")) {
			long characterSrl = System.Convert.ToInt64(result["GUILD_MERCENARY_SRL"]);
			string regDate = System.Convert.ToString(result["REG_DATE"]);

			UserDB.UserOwnedCharacter ownedChar = UserDB.instance.GetUserOwnedCharacter(characterSrl);

			// If the character is not owned locally, slot 0 stays as it was, but the mercenary
			// info below is still stored.
			if(ownedChar != null) {
				SetArrangeUI_0(true);
				slot_0.SetInfoArrange(ownedChar, 0);
				StartCoroutine(UpdatePassTime_0(regDate));

				Guild.ArrangedMercenaryInfo arrangedMercenary = new Guild.ArrangedMercenaryInfo(characterSrl);
				UserDB.instance.guildArrangedMecenary.Add(arrangedMercenary);
			}

			// Stores a MercenaryInfo built from the srl alone through SetGuildMercenaryInfo,
			// before the grid is redrawn from the cache.
			Guild.MercenaryInfo editMercenary = new Guild.MercenaryInfo(characterSrl);
			UserDB.instance.SetGuildMercenaryInfo(editMercenary);

			UpdateMercenaryList();
		}

		// Runs even when the key is missing, so after any non-error reply the empty message and
		// count reflect the cache.
		UpdateNoRegisteredMercenaryMsg();
	}

	private void OnArrange_1() {
		GuildArrangeMercenaryPanel guildArrangeMercenaryPanel = GuildArrangeMercenaryPanel.Show(this.transform);
		guildArrangeMercenaryPanel.SetCloseDelegate(OnArranged_1);
	}

	/// <summary>
	/// Same request as OnArranged_0, with the reply routed to the slot 1 handler.
	/// </summary>
	private void OnArranged_1(long characterSrl) {
		StartCoroutine(
			NetworkManager.instance.RequestSetGuildMercenary(characterSrl, OnSetGuildMercenary_1_Result)
		);
	}

	/// <summary>
	/// Slot 1 counterpart of OnSetGuildMercenaryResult, filling slot_1 and starting
	/// UpdatePassTime_1.
	/// </summary>
	private void OnSetGuildMercenary_1_Result(Dictionary<string, object> result, string error) {
		if(error != null && error.Length > 0) {
			return;
		}

		if(result.ContainsKey("GUILD_MERCENARY_SRL")) {
			long characterSrl = System.Convert.ToInt64(result["GUILD_MERCENARY_SRL"]);
			string regDate = System.Convert.ToString(result["REG_DATE"]);

			UserDB.UserOwnedCharacter ownedChar = UserDB.instance.GetUserOwnedCharacter(characterSrl);

			if(ownedChar != null) {
				SetArrangeUI_1(true);
				slot_1.SetInfoArrange(ownedChar, 0);
				StartCoroutine(UpdatePassTime_1(regDate));

				Guild.ArrangedMercenaryInfo arrangedMercenary = new Guild.ArrangedMercenaryInfo(characterSrl);
				UserDB.instance.guildArrangedMecenary.Add(arrangedMercenary);
			}

			Guild.MercenaryInfo editMercenary = new Guild.MercenaryInfo(characterSrl);
			UserDB.instance.SetGuildMercenaryInfo(editMercenary);

			UpdateMercenaryList();
		}

		UpdateNoRegisteredMercenaryMsg();
	}

	/// <summary>
	/// Asks for yes/no confirmation; only SUBMIT sends the recovery request for slot_0's character.
	/// </summary>
	private void OnRecovery_0() {
		CommonTools.MessageBox(
			Localization.instance.Get("MERCENARY_RECOVERY_MSG"), UIPopupType.YN, OnRecoveryMercenaryPopup );
	}

	private void OnRecoveryMercenaryPopup(UIPopupState state) {
		if(state == UIPopupState.SUBMIT) {
			// slot_0.characterSrl identifies which placed character the server should return.
			StartCoroutine(
				NetworkManager.instance.RequestRecoveryGuildMercenary(slot_0.characterSrl, OnRecoveryGuildMercenaryResult)
			);
		}
	}

	/// <summary>
	/// Adds the server's COST to silver and empties slot 0. It then removes the character from both
	/// UserDB caches before redrawing.
	/// </summary>
	private void OnRecoveryGuildMercenaryResult(Dictionary<string, object> result, string error) {
		if(error != null && error.Length > 0) {
			return;
		}

		if(result.ContainsKey("GUILD_MERCENARY_SRL")) {
			long characterSrl = System.Convert.ToInt64(result["GUILD_MERCENARY_SRL"]);
			int cost = System.Convert.ToInt32(result["COST"]);

			// The server reports COST; the local silver total is increased by it without a fresh
			// balance fetch.
			UserDB.instance.silver += cost;

			UserDB.UserOwnedCharacter ownedChar = UserDB.instance.GetUserOwnedCharacter(characterSrl);

			if(ownedChar != null) {
				// Clearing the run flag through SetArrangeUI_0(false) makes UpdatePassTime_0 exit
				// at its next tick.
				SetArrangeUI_0(false);
			}

			UserDB.instance.RemoveGuildArrangedMercenary(characterSrl);
			UserDB.instance.RemoveGuildMercenaryInfo(characterSrl);

			UpdateMercenaryList();

		}

		UpdateNoRegisteredMercenaryMsg();
	}

	/// <summary>
	/// Slot 1 confirmation, routed to OnRecoveryMercenaryPopup_1.
	/// </summary>
	private void OnRecovery_1() {
		CommonTools.MessageBox(
			Localization.instance.Get("MERCENARY_RECOVERY_MSG"), UIPopupType.YN, OnRecoveryMercenaryPopup_1 );
	}

	private void OnRecoveryMercenaryPopup_1(UIPopupState state) {
		if(state == UIPopupState.SUBMIT) {
			StartCoroutine(
				NetworkManager.instance.RequestRecoveryGuildMercenary(slot_1.characterSrl, OnRecoveryGuildMercenaryResult_1)
			);
		}
	}

	/// <summary>
	/// Slot 1 counterpart of OnRecoveryGuildMercenaryResult, emptying slot_1 and stopping its
	/// timer.
	/// </summary>
	private void OnRecoveryGuildMercenaryResult_1(Dictionary<string, object> result, string error) {
		if(error != null && error.Length > 0) {
			return;
		}

		if(result.ContainsKey("GUILD_MERCENARY_SRL")) {
			long characterSrl = System.Convert.ToInt64(result["GUILD_MERCENARY_SRL"]);
			int cost = System.Convert.ToInt32(result["COST"]);

			UserDB.instance.silver += cost;

			UserDB.UserOwnedCharacter ownedChar = UserDB.instance.GetUserOwnedCharacter(characterSrl);

			if(ownedChar != null) {
				SetArrangeUI_1(false);
			}

			UserDB.instance.RemoveGuildArrangedMercenary(characterSrl);
			UserDB.instance.RemoveGuildMercenaryInfo(characterSrl);

			UpdateMercenaryList();

		}

		UpdateNoRegisteredMercenaryMsg();
	}

	/// <summary>
	/// True exactly when GetGuildMercenaryInfo returns non-null for the srl.
	/// </summary>
	public bool IsArrangeMercenaryCharacter(long characterSrl) {
		Guild.MercenaryInfo selectInfo = UserDB.instance.GetGuildMercenaryInfo(characterSrl);
		if(selectInfo != null) {
			return true;
		}
		return false;
	}

	private void OnHelpButton() {
		CommonTools.MessageBoxBig(
			Localization.instance.Get("GUILD_MERCENARY_HELP_MSG"), UIPopupType.OK, UIWidget.Pivot.Left);
	}

	/// <summary>
	/// Same empty-message and count update as the end of OnGetGuildMercenaryListResult, without
	/// touching the grid.
	/// </summary>
	private void UpdateNoRegisteredMercenaryMsg() {
		if( UserDB.instance.GetGuildAllMercenaryCount() <= 0) {
			noRegisteredMercenary.SetActive(true);
		} else {
			noRegisteredMercenary.SetActive(false);
		}

		regMecenaryCount.text = string.Format(Localization.instance.Get("GUILD_MECENARY_LIST_COUNT"), 
				UserDB.instance.GetGuildAllMercenaryCount());
	}

	/// <summary>
	/// Rounds up: 9 entries at 4 per page gives ceil(2.25) = 3 pages, and 0 entries gives 0 pages.
	/// </summary>
	private int GetMercenaryTotalPage() {
		int totalPageCount = 0;
		int itemPerPage = 4;
		totalPageCount = (int)Mathf.Ceil(
			(float)UserDB.instance.GetGuildAllMercenaryCount() / (float)itemPerPage );

		return totalPageCount;
	}

	/// <summary>
	/// Returns null for an empty cache, otherwise the slice for currentPage. With 9 entries, page 2
	/// covers indexes 4 to 7, and page 3 covers only index 8, because endIndex is clamped to count
	/// - 1.
	/// </summary>
	private List<Guild.MercenaryInfo> GetCharacterListPage() {
		List<Guild.MercenaryInfo> mercenaryList = new List<Guild.MercenaryInfo>();
		if(UserDB.instance.GetGuildAllMercenaryCount() <= 0) {
			return null;
		}

		// Pages below 1 are pulled back to 1, so startIndex is never negative.
		if(currentPage < 1) {
			currentPage = 1;
		}
		int itemPerPage = 4;
		int startIndex = (currentPage - 1) * itemPerPage;
		int endIndex = (currentPage) * itemPerPage - 1;
		if(endIndex > UserDB.instance.GetGuildAllMercenaryCount()-1) {
			endIndex = UserDB.instance.GetGuildAllMercenaryCount()-1;
		}

		List<Guild.MercenaryInfo> guildDataList = UserDB.instance.GetGuildAllMercenaryList();

		for(int i = startIndex; i <= endIndex; i++) {
			mercenaryList.Add(guildDataList[i]);
		}

		return mercenaryList;
	}

	/// <summary>
	/// Stops at page 1; each turn redraws from the local cache without a server request.
	/// </summary>
	private void OnPrevButton() {
		if(currentPage <= 1) { return; }
		currentPage--;
		UpdateMercenaryList();
	}

	private void OnNextButton() {
		// Stops at the last page reported by GetMercenaryTotalPage.
		if(currentPage >= GetMercenaryTotalPage()) { return; }
		currentPage++;
		UpdateMercenaryList();
	}
}
