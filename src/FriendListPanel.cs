/*
 * Fills the friend grid from UserDB friend records, clearing old rows first. It keeps only the
 * friends for which IsKakaoFriend is true and HasKakaoAppFriend holds, or only those for which
 * IsKakaoFriend is false.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendListPanel : MonoBehaviour {

	public FriendGridView gridView;
	
	// 뷰 갱신.
    public void UpdateFriendList(Dictionary<long, UserDB.UserFriendInfo> friends, bool isKakao)
	{
		// 이전 항목 삭제.
		gridView.Clear ();

		foreach (KeyValuePair<long, UserDB.UserFriendInfo> elem in friends) {
			// 카카오 친구 여부
			if (isKakao) {
				// 카카오 친구다.
				if (elem.Value.IsKakaoFriend () && UserDB.instance.HasKakaoAppFriend (elem.Value.kakaoId)) {
					gridView.addGridItem (elem.Value);
				}
			} else {
				// 현실팔로잉 친구다.
				if (!elem.Value.IsKakaoFriend()) {
					gridView.addGridItem(elem.Value);
				}
			}
		}
		
		// Unlike the list overload, this dictionary overload repositions and refreshes but does
		// not reset the scroll position.
		gridView.GetComponent<UIGrid> ().Reposition ();
		this.GetComponent<UIPanel>().Refresh();
	}
	
	// 뷰 갱신.
    public void UpdateFriendList(List<UserDB.UserFriendInfo> friends, bool isKakao)
	{
		// 이전 항목 삭제.
		gridView.Clear ();
		
		foreach (UserDB.UserFriendInfo f in friends) {
			// 카카오 친구 여부
			if (isKakao) {
				// 카카오 친구다.
				if (f.IsKakaoFriend () && UserDB.instance.HasKakaoAppFriend (f.kakaoId)) {
					gridView.addGridItem (f);
				}
			} else {
				// 현실팔로잉 친구다.
				if (!f.IsKakaoFriend()) {
					gridView.addGridItem(f);
				}
			}
		}
		
		gridView.GetComponent<UIGrid> ().Reposition ();
		this.GetComponent<UIDraggablePanel>().ResetPosition();
		this.GetComponent<UIPanel>().Refresh();
	}

	/// <summary>
	/// Appends one row without clearing. addGridItem returns null for records not in ACCEPT state,
	/// which then add nothing.
	/// </summary>
	public void AddNewFriend(UserDB.UserFriendInfo friend) {
		gridView.addGridItem (friend);
		gridView.GetComponent<UIGrid> ().Reposition ();
	}

}
