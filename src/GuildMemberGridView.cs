/*
 * Builds and removes rows of the guild member management grid; each row is a prefab copy whose
 * item receives one member's info.
 */
using UnityEngine;

public class GuildMemberGridView : MonoBehaviour
{
	public GameObject gridItemPrefab;
	
	public GuildMemberManageItem addGridItem(Guild.MemberInfo info)
	{
		GameObject obj = CommonTools.AddChild(this.gameObject, this.gridItemPrefab, true);        
		GuildMemberManageItem item = obj.GetComponent<GuildMemberManageItem>();
        item.SetInfo(info);
        
        return item;
	}

	public void Clear()
	{
		// The parent draggable panel scrolls back to its start before the rows go, and again after
		// a single row is removed.
		this.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
		
		GuildMemberManageItem[] items = this.gameObject.GetComponentsInChildren<GuildMemberManageItem>(true);
		
		foreach(GuildMemberManageItem obj in items)
		{
			NGUITools.Destroy(obj.gameObject);
		}
	}

	public void Destroy(GuildMemberManageItem item)
	{
		NGUITools.Destroy(item.gameObject);
		this.transform.GetComponent<UIGrid>().Reposition();
		
		this.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
	}
}
