/*
 * Builds the user rank list by cloning a prefab item under this grid and filling it. Clear and
 * Destroy remove items and reset the scroll position of the UIDraggablePanel on the parent.
 */
using UnityEngine;

public class GuildDungeonUserRankGridView : MonoBehaviour {
	// Grid item Prefab
	public GameObject gridItemPrefab;
	
	public GuildDungeonUserRankItem addGridItem(Guild.GuildDungeonProgressUserInfo info) {
		GameObject child = CommonTools.AddChild(gameObject, gridItemPrefab);
		GuildDungeonUserRankItem item = child.GetComponent<GuildDungeonUserRankItem>();
		item.SetInfo(info);
		
		return item;
	}

	public void Clear() {
		// The parent must carry a UIDraggablePanel, or this line throws.
		transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
		GuildDungeonUserRankItem[] items = gameObject.GetComponentsInChildren<GuildDungeonUserRankItem>(true);
		foreach (GuildDungeonUserRankItem item in items) {
			NGUITools.Destroy(item.gameObject);
		}
	}

	public void Destroy(GuildDungeonUserRankItem item) {
		NGUITools.Destroy( item.gameObject );
		transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
	}
}
