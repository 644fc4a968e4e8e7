/*
 * Shows one accepted friend as a row in the friend grid and handles that row's buttons. SetInfo
 * must run first: it stores the friend record that every button handler later reads for the gsn
 * and name. The battle button runs a two-step network sequence through ReadyBattle.
 * OnPvPOppUserInfo stores the opponent's characters, slots and base in MemPlayerPrefs and sets
 * oppUserInfoLoaded, and only then does OnPvPStart load the battle scene. The gift and delete
 * buttons each send one request and update the row, UserDB and the parent FriendGridView from the
 * reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendGridItem : MonoBehaviour {

	// 라벨.
	public UILabel uiName;
	public UILabel uiLastLoginTime;
	public UILabel uiLevel;
	/// <summary>
	/// Shown only when matchResult is not "NONE"; SetInfo picks its sprite name.
	/// </summary>
	public UISprite uiMatchResult;
	public UILabel uiMatchResultLabel;
	public UILabel uiMatchDate;
	public GameObject objSendGiftButton;
    public UILabel uiRewardStone;
	public ProfilePhoto profilePhoto;
	public UnitDisplaySlot unitSlot;

	public GameObject objDeleteButton;
	public GameObject objVisitButtonSmall;
	public GameObject objVisitButtonBig;

	/// <summary>
	/// Set by SetInfo; every request handler takes the friend's gsn from it.
	/// </summary>
	private UserDB.UserFriendInfo friendInfo;
	/// <summary>
	/// ReadyBattle resets it before the opponent-info request, and it is set true only at the end
	/// of OnPvPOppUserInfo; it decides whether the battle-start request is sent.
	/// </summary>
	private bool oppUserInfoLoaded;

	/// <summary>
	/// Turns a last-login timestamp string into a localized "ago" text in a single unit. Null or
	/// empty input and any parse failure give an empty string; failures are logged, not thrown.
	/// </summary>
	private string GetElapsedTime(string lastTime) {

		string showLastTime = string.Empty;
		try {
			if (string.IsNullOrEmpty(lastTime))
				return string.Empty;

			DateTime lastLoginDateTime = DateTime.Parse(lastTime);
			TimeSpan elapsed = DateTime.Now.Subtract(lastLoginDateTime);

			// Under an hour counts minutes, under a day counts hours, and anything longer counts
			// days. Each count is cut down by the int cast, so 90 minutes has TotalHours 1.5 and
			// gives the BEFORE_TIME text with 1.
			if (elapsed.TotalMinutes < 60) {
				showLastTime = string.Format(Localization.instance.Get("BEFORE_MINUTES"), (int)elapsed.TotalMinutes);
			} else if (elapsed.TotalMinutes >= 60 && elapsed.TotalMinutes < 60 * 24) {
				showLastTime = string.Format(Localization.instance.Get("BEFORE_TIME"), (int)elapsed.TotalHours);
			} else if (elapsed.TotalMinutes >= 60 * 24) {
				showLastTime = string.Format(Localization.instance.Get("BEFORE_DAY"), (int)elapsed.TotalDays);
			} else {
				showLastTime = string.Empty;
			}
		} catch (Exception e) {
			CommonTools.LogError("GetElapsedTime Exception Start");
			CommonTools.LogError("GetElapsedTime: " + e.ToString());
			CommonTools.LogError("GetElapsedTime Exception End");
		}
		return showLastTime;
	}

	public void SetInfo(UserDB.UserFriendInfo friendItem)
	{
        friendInfo = friendItem;

		string elapsedTimeTxt = GetElapsedTime(friendInfo.lastLoginTime);

		// Friends for which IsKakaoFriend is true show the nickname and profile photo with only
		// the large visit button. Others show the name and leader character, with the delete
		// button and the small visit button.
		if(friendInfo.IsKakaoFriend()) {
			uiName.text = friendInfo.GetKakaoNick();
			uiLastLoginTime.text = elapsedTimeTxt;
			CommonTools.SafeSetActive(profilePhoto.gameObject, true);
			profilePhoto.SetProfileUrl(friendInfo.GetKakaoPhotoUrl());
			CommonTools.SafeSetActive(unitSlot.gameObject, false);
			objDeleteButton.SetActive(false);
			objVisitButtonSmall.SetActive(false);
			objVisitButtonBig.SetActive(true);

		} else {
			uiName.text = friendInfo.name;
			uiLastLoginTime.text = elapsedTimeTxt;
			CommonTools.SafeSetActive(profilePhoto.gameObject, false);
			CommonTools.SafeSetActive(unitSlot.gameObject, true);
			unitSlot.SetCharacter(friendItem.leaderCharacter, UnitDisplaySlot.Option.Strength);
			objDeleteButton.SetActive(true);
			objVisitButtonSmall.SetActive(true);
			objVisitButtonBig.SetActive(false);
		}
		uiLevel.text = friendInfo.level.ToString();

		// Any value other than "NONE" shows the icon, and every value other than "LOSE" is shown
		// as a win.
		if (friendInfo.matchResult != "NONE") {
			this.uiMatchResult.enabled = true;
			this.uiMatchResultLabel.enabled = true;
			
			if(friendInfo.matchResult == "LOSE") {
				this.uiMatchResult.spriteName = "i_lose";
				this.uiMatchResultLabel.text = "LOSE";
			} else {
				this.uiMatchResult.spriteName = "i_win";
				this.uiMatchResultLabel.text = "WIN";
			}
		} else {
			this.uiMatchResult.enabled = false;
			this.uiMatchResultLabel.enabled = false;
		}

        // DateTime.Parse here is outside any try, so an unparsable match date throws out of
        // SetInfo.
        if (!string.IsNullOrEmpty(friendInfo.matchDate))
        {
            DateTime dt = System.DateTime.Parse(friendInfo.matchDate);

            // The month is padded to two digits but the day is not: month 3 and day 7 give the
            // year followed by ".03.7".
            this.uiMatchDate.text = dt.Year + ".";
            if (dt.Month < 10)
                this.uiMatchDate.text += "0";

            this.uiMatchDate.text += dt.Month + "." + dt.Day;
        }
        else
        {
            this.uiMatchDate.text = string.Empty;
        }

		//현실세계 스톤 증정.
		if (friendInfo.IsSendAp()) {
			// The gift button is enabled only while IsSendAp is true for this friend.
			SetGiftButton (true);	
		} else {
			SetGiftButton (false);
		}
	}

	void OnFriendInfoButton() {
		CommonTools.RequestFriendUnitInfo (friendInfo.gsn);
	}

	private void SetGiftButton(bool active)
	{
		if(active) {
            objSendGiftButton.GetComponent<UIImageButton>().isEnabled = true;
            // Besides isEnabled, the child named Icon gets one tint when the button is enabled and
            // another when it is disabled.
            objSendGiftButton.transform.FindChild("Icon").GetComponent<UISprite>().color = new Color32(255, 255, 255, 255); 
		} else {
			objSendGiftButton.GetComponent<UIImageButton>().isEnabled = false;
			objSendGiftButton.transform.FindChild("Icon").GetComponent<UISprite>().color = new Color32(186, 179, 174, 102); 
		}
	}

	private void OnBattleButton() {
		// 체크 추가.
		// 공격 invade AP 체크.
		int balanceSetValue = GameDB.instance.GetBalanceSettingValue ("friend_attack_ap");
		// The AP cost comes from the "friend_attack_ap" balance setting. If InvadeHelper reports
		// that attacking is not possible, nothing is locked and no request is sent.
		if ( InvadeHelper.IsInvadableState(balanceSetValue, 0, 0, BattleSetupInfo.GameMode.FriendBattle) == false)
			return;

		// Input stays locked until ReadyBattle or OnPvPStart unlocks it.
		CommonTools.LockInputForNGUI();
		StartCoroutine (ReadyBattle ());
	}

	/// <summary>
	/// The battle start request is sent only after the opponent info request succeeds. Input is
	/// unlocked after both, even if a request fails.
	/// </summary>
	IEnumerator ReadyBattle()
	{
		// A gsn of 0 means there is no friend to fight, so only the lock is released.
		if (this.friendInfo.gsn != 0) {
			// 상대방 데이터 불러온다.
			oppUserInfoLoaded = false;
			// Resetting the flag first stops a success from an earlier battle attempt from letting
			// this one start without fresh opponent data.
			yield return StartCoroutine (NetworkManager.instance.RequestFriendBattleUserInfo (this.friendInfo.gsn, OnPvPOppUserInfo));
			if (oppUserInfoLoaded)
				yield return StartCoroutine (NetworkManager.instance.RequestFriendBattleStart (this.friendInfo.gsn, OnPvPStart));
			// Runs whether or not the requests succeeded. After a successful start, OnPvPStart has
			// already unlocked input once.
			CommonTools.UnlockInputForNGUI();
		} else {
			CommonTools.UnlockInputForNGUI();
			CommonTools.Log("Can't find friend");
		}
	}

	void OnPvPOppUserInfo(Dictionary<string, object> result, string error) {
		if (!string.IsNullOrEmpty(error)) {
			return;
		}

		List<long> slotInfo = new List<long> ();
		Dictionary<long, UserDB.UserOwnedCharacter> oppCharacters = new Dictionary<long, UserDB.UserOwnedCharacter> ();

		// Each CHARACTERS entry becomes a UserOwnedCharacter keyed by characterSerial;
		// Dictionary.Add throws on a repeated serial.
		List<object> otherPlayerCharacters = result ["CHARACTERS"] as List<object>;
		foreach (object jO in otherPlayerCharacters) {
			UserDB.UserOwnedCharacter c = new UserDB.UserOwnedCharacter (jO as Dictionary<string, object>);
			oppCharacters.Add (c.characterSerial, c);
		}
		CommonTools.Log("OnPvPOppUserInfo Target Characters: " + oppCharacters.Count);

		var characterSlotInfo = result["SLOTINFO"] as Dictionary<string, object>;
		// Slots are read in order SLOT_0 to SLOT_5, so list index i matches slot i; all six keys
		// must be present.
		slotInfo.Add (Convert.ToInt64(characterSlotInfo["SLOT_0"]));
		slotInfo.Add (Convert.ToInt64(characterSlotInfo["SLOT_1"]));
		slotInfo.Add (Convert.ToInt64(characterSlotInfo["SLOT_2"]));
		slotInfo.Add (Convert.ToInt64(characterSlotInfo["SLOT_3"]));
		slotInfo.Add (Convert.ToInt64(characterSlotInfo["SLOT_4"]));
		slotInfo.Add (Convert.ToInt64(characterSlotInfo["SLOT_5"]));
		CommonTools.Log ("OnPvPOppUserInfo Target SlotInfo: " + slotInfo.Count);

		// -1 stands for an absent BASE_ID.
		int baseId = -1;
		if (result.ContainsKey("BASE_ID")) {
			baseId = Convert.ToInt32(result["BASE_ID"]);
		}

		// The opponent data is written under fixed MemPlayerPrefs keys. The flag is set only after
		// all five writes.
		MemPlayerPrefs.instance.SetInt64 ("PvPOppUserGsn", this.friendInfo.gsn);
		MemPlayerPrefs.instance.SetString ("PvPOppUserName", this.friendInfo.name);
		MemPlayerPrefs.instance.SetObject ("PvPOppUserCharacterInfo", oppCharacters);
		MemPlayerPrefs.instance.SetObject ("PvPOppUserSlotInfo", slotInfo);
		MemPlayerPrefs.instance.SetInt ("PVPOppUserBaseID", baseId);
		oppUserInfoLoaded = true;
	}

	/// <summary>
	/// Runs only after the opponent data is stored. On an error it returns at once, and
	/// ReadyBattle's later unlock releases input.
	/// </summary>
	void OnPvPStart (Dictionary<string, object> result, string error) {
		if (!string.IsNullOrEmpty(error)) {
			return;
		}

		// 이전값 넣어둔다.
		UserDB.instance.selectGameMode = BattleSetupInfo.GameMode.PvP;

		// Result 있으면 카운트.
		NetworkCommonHandler.instance.OnAPInfoResult(result);

		CommonTools.LoadBattleScene(BattleSetupInfo.GameMode.FriendBattle, false);
		CommonTools.UnlockInputForNGUI();
	}

	private void OnGiftStone()
	{
		// The gift button stays enabled until SendGiftStoneResult disables it.
		StartCoroutine(NetworkManager.instance.RequestSendGiftStone(this.friendInfo.gsn, this.SendGiftStoneResult));
	}

	private void SendGiftStoneResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error)) {
			return;
		}

		// REWARD_STONE must be present. SEND_AP_TIME is optional and, when given, is recorded in
		// UserDB for this friend's gsn.
		int rewardstone = Convert.ToInt32(result["REWARD_STONE"]);
		string endTime = "";
		if(result.ContainsKey("SEND_AP_TIME") && result["SEND_AP_TIME"] != null)
		{
			endTime = result["SEND_AP_TIME"].ToString();

			UserDB.instance.SetSendApTime(this.friendInfo.gsn, endTime);
		}

		//Daily Quest
		Dictionary<string, object> questList;
		// Quest data is forwarded only when the reply has a DAILY_QUEST key.
		if (result.ContainsKey("DAILY_QUEST")) {
			questList = result ["DAILY_QUEST"] as Dictionary<string, object>;
			NetworkCommonHandler.instance.OnDailyQuestComplete (questList);
		}
        // The button is disabled from the reply alone, without checking IsSendAp again.
        SetGiftButton(false);

        //이펙트 효과
        GameObject effect = transform.FindChild("Friend/Effect").gameObject;
        TweenPosition tween = effect.GetComponent<TweenPosition>();
        // Setting from.x and to.x to the effect's current x keeps the tween from moving it
        // horizontally; only the other axes animate.
        tween.from.x = effect.transform.localPosition.x;
        tween.to.x = effect.transform.localPosition.x;

		// The label shows the amount with a plus sign, e.g. "+5" for a reward of 5.
		uiRewardStone.text = "+" + rewardstone.ToString();
        effect.SetActive(true);

        // The local stone total is raised by the same amount, not fetched again.
        UserDB.instance.stone += rewardstone;
	}

	
	/// <summary>
	/// Only rows where IsKakaoFriend is false can be deleted, which matches SetInfo showing the
	/// delete button only for them. The name is prefixed with an NGUI color tag.
	/// </summary>
	private void OnDeleteButton() {
		if (!friendInfo.IsKakaoFriend())
			CommonTools.MessageBox("[9B2837]" + friendInfo.name + Localization.instance.Get("FRIENDSCENE_MSG03"), UIPopupType.YN, OnDeletePopupResult );
	}

	private void OnDeletePopupResult(UIPopupState state)
	{
		// Only the SUBMIT state sends the request; any other popup result does nothing.
		if (state == UIPopupState.SUBMIT) {
			StartCoroutine (NetworkManager.instance.RequestDeleteFriend (this.friendInfo.gsn, OnDeleteFriendResult));
		}
	}

	private void OnDeleteFriendResult (Dictionary<string, object> result, string error) {
		if (!string.IsNullOrEmpty(error)) {
			return;
		}
		// A null result with no error text also shows the failure message.
		if (result != null && result["RESULT"].ToString() == "OK") {
			
			// 목록 삭제.
			UserDB.instance.friendList.Remove (this.friendInfo.gsn);
			// The friend is removed from UserDB.friendList first. The parent FriendGridView then
			// destroys this row and repositions the grid, so the row must be a direct child of
			// that view.
			transform.parent.GetComponent<FriendGridView>().DeleteFriend(this.gameObject);
			
		} else {
			CommonTools.MessageBox(Localization.instance.Get("FRIENDSCENE_MSG04"), UIPopupType.OK, null);
		}
	}
	
}
