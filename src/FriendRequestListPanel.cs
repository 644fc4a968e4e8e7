/*
 * Rebuilds the request grid from a list, clearing old rows first; addGridItem skips records not in
 * REQUESTED state.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendRequestListPanel : MonoBehaviour {

	public FriendRequestGridView gridView;
	
	// 팔로잉 요청 리스트 업데이트
	public void UpdateFriendRequestList(List<UserDB.UserFriendInfo> friends)
	{
		// 이전 항목 삭제.
		gridView.Clear ();
		
		foreach (UserDB.UserFriendInfo f in friends) {
			gridView.addGridItem (f);
		}
		gridView.GetComponent<UIGrid> ().Reposition ();
	}

}
