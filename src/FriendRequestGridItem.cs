/*
 * One row in the incoming request grid, showing name, level and leader character. Accept and
 * reject each send a request for the stored gsn. On success FriendScene is told, and the parent
 * FriendRequestGridView removes this row.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendRequestGridItem : MonoBehaviour {
	
	// 라벨.
	public UILabel uiName;
	public UILabel uiLevel;
	public UnitDisplaySlot unitSlot;

	private long friendGsn;
	private string friendName;

	private UserDB.UserFriendInfo friendInfo;

	public void SetInfo(UserDB.UserFriendInfo friendItem)
	{			
		friendInfo = friendItem;
		this.friendGsn = friendItem.gsn;
		this.friendName = friendItem.name;
		this.uiName.text = this.friendName; 
		this.uiLevel.text = friendItem.level.ToString();
		unitSlot.SetCharacter(friendItem.leaderCharacter, UnitDisplaySlot.Option.Strength);
		
	}
	
	// 친구 수락.
	void OnAcceptButton() {
		StartCoroutine (NetworkManager.instance.RequestAcceptFriend (this.friendGsn, OnAcceptFriendResult));
	}

	private void OnAcceptFriendResult (Dictionary<string, object> result, string error) {
		if (!string.IsNullOrEmpty(error)) {
			return;
		}
		
		// On success the stored friend record goes to FriendScene.AddNewFriend, and an event is
		// sent through ExternalSDKManager after the row is removed.
		if (result != null && result["RESULT"].ToString() == "OK") {
			FriendScene.instance.AddNewFriend(friendInfo);

			transform.parent.GetComponent<FriendRequestGridView>().DeleteRequestFriend(this.gameObject);
			MonoSingleton<ExternalSDKManager>.UniqueInstance.sendTapjoyEvent("Friend", "Accept Friend", 1);
		} else {
			//file, etc 요청 받았지만, 친목도는 증가하지 않음. Client는 가시적 결과를 확인할 수 없으므로, 에러처리.
			CommonTools.MessageBox(Localization.instance.Get("FRIENDREQUESTGRID_MSG02"), UIPopupType.OK, OnAcceptFriendFail);
		}
	}

	/// <summary>
	/// Closing the failure message, whatever its state, sends a reject request, so a failed accept
	/// ends as a reject.
	/// </summary>
	private void OnAcceptFriendFail(UIPopupState state)
	{
		// 거절이랑 동일
		OnRejectButton();
	}

	// 친구 거절(취소)
	void OnRejectButton() {
		StartCoroutine (NetworkManager.instance.RequestRejectFriend (this.friendGsn, OnRejectFriendResult));
	}

	private void OnRejectFriendResult (Dictionary<string, object> result, string error) {
		if (!string.IsNullOrEmpty(error)) {
			return;
		}
		
		// A null result with no error text shows the reject failure message.
		if (result != null && result["RESULT"].ToString() == "OK") {
			FriendScene.instance.RejectFriend(friendInfo);
			transform.parent.GetComponent<FriendRequestGridView>().DeleteRequestFriend(this.gameObject);
			
		} else {
			CommonTools.MessageBox(Localization.instance.Get("FRIENDREQUESTGRID_MSG04"), UIPopupType.OK, null);
		}
	}
	
}
