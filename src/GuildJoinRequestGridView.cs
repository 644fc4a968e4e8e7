/*
 * Lists pending join requests as prefab items under this grid. Clear and Destroy remove items and
 * reset the scroll position of the parent's UIDraggablePanel, so the parent must have one.
 */
using UnityEngine;

public class GuildJoinRequestGridView : MonoBehaviour {
	// Grid item Prefab
	public GameObject gridItemPrefab;
	
	public GuildJoinRequestItem addGridItem(Guild.JoinRequestInfo info) {
		GameObject child = CommonTools.AddChild(gameObject, gridItemPrefab);
		GuildJoinRequestItem item = child.GetComponent<GuildJoinRequestItem>();
		item.SetInfo(info);
		
		return item;
	}

	public void Clear() {
		transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
		// Passing true also finds items on inactive objects.
		GuildJoinRequestItem[] items = gameObject.GetComponentsInChildren<GuildJoinRequestItem>(true);
		foreach (GuildJoinRequestItem item in items) {
			NGUITools.Destroy(item.gameObject);
		}
	}
	
	public void Destroy(GuildJoinRequestItem item) {
		NGUITools.Destroy( item.gameObject );
		transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
	}
}
