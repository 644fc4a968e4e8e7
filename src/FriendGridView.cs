using UnityEngine;

public class FriendGridView : MonoBehaviour {

	public GameObject gridItemPrefab;

	/// <summary>
	/// Returns null and adds no row unless the friend is in the ACCEPT state.
	/// </summary>
	public FriendGridItem addGridItem(UserDB.UserFriendInfo friendItem) {
		if (friendItem.state != FRIEND_STATE.ACCEPT) {
			return null;
		}
		
		GameObject gridItem = CommonTools.AddChild(this.gameObject, gridItemPrefab);
		FriendGridItem gridComp = gridItem.GetComponent<FriendGridItem> ();
		gridComp.SetInfo (friendItem);
		
		return gridComp;
	}
	
	// 그리드 삭제
	public void Clear() {
		// Passing true also collects inactive rows, which matters because Update deactivates rows
		// that are off-screen.
		FriendGridItem[] kids = this.gameObject.GetComponentsInChildren<FriendGridItem>(true);
		foreach(FriendGridItem item in kids ){
			NGUITools.Destroy(item.gameObject);
		}
	}

	public void DeleteFriend(GameObject friend) {
		NGUITools.Destroy (friend);
		this.gameObject.GetComponent<UIGrid>().Reposition();
	}
	// 스크롤뷰 - 그리드뷰
	// 스크롤뷰 y 기준.
	// Enable On/Off 그룹
	void Update () {
		// 그리드뷰포지션.
		Vector3 parentPos = this.transform.parent.transform.localPosition;
		float basePosY = parentPos.y;
		// This is three times the clip height. Rows farther than that from the
		// view are deactivated to save drawing.
		int activeRange = (int)(this.transform.parent.GetComponent<UIPanel>().clipRange.w) * 3;
		GameObject item;
		
		for (int i = 0; i < this.transform.childCount; ++i) {
			item = this.transform.GetChild(i).gameObject;
			// The parent's y is added because scrolling moves the panel opposite to the rows'
			// local y.
			float dist = System.Math.Abs(item.transform.localPosition.y + basePosY);
			if (dist <= activeRange) {
				item.SetActive(true);
			} else {
				item.SetActive(false);
			}
		}
	}
}
