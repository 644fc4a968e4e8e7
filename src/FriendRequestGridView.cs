/*
 * Builds and removes rows of the request grid. Only records in REQUESTED state get a row;
 * addGridItem returns null for any other. Clear also removes inactive rows.
 */
using UnityEngine;

public class FriendRequestGridView : MonoBehaviour {
		
	public GameObject gridItemPrefab;
	
	public FriendRequestGridItem addGridItem(UserDB.UserFriendInfo friendItem) {
		if (friendItem.state != FRIEND_STATE.REQUESTED) {
			return null;
		}
		
		GameObject gridItem = CommonTools.AddChild(this.gameObject, gridItemPrefab);
		FriendRequestGridItem gridComp = gridItem.GetComponent<FriendRequestGridItem> ();
		gridComp.SetInfo (friendItem);
		
		return gridComp;
	}
	
	// 그리드 삭제
	public void Clear() {
		FriendRequestGridItem[] kids = this.GetComponentsInChildren<FriendRequestGridItem>(true);
		if (kids != null) {
			foreach(FriendRequestGridItem item in kids ){
				NGUITools.Destroy(item.gameObject);
			}
		}
	}
	
	public void DeleteRequestFriend(GameObject friend) {
		NGUITools.Destroy (friend);
		// Closes the gap left by the removed row.
		this.gameObject.GetComponent<UIGrid>().Reposition();
	}
}
