/*
 * Adds and removes rows of the guild praise grid, passing each row its member info and whether
 * that member is already praised.
 */
using UnityEngine;

public class GuildMemberPraiseGridView : MonoBehaviour
{
	public GameObject gridItemPrefab;
	
	public GuildMemberPraiseItem addGridItem(Guild.MemberInfo info, bool isPraise = false)
	{
		GameObject obj = CommonTools.AddChild(this.gameObject, this.gridItemPrefab, true);        
		GuildMemberPraiseItem item = obj.GetComponent<GuildMemberPraiseItem>();
        item.SetInfo(info, isPraise);
        
        return item;
	}

	public void Clear()
	{
		this.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
		
		GuildMemberPraiseItem[] items = this.gameObject.GetComponentsInChildren<GuildMemberPraiseItem>(true);
		
		foreach(GuildMemberPraiseItem obj in items)
		{
			NGUITools.Destroy(obj.gameObject);
		}
	}

	/// <summary>
	/// Unlike the member-management grid, removing a row here does not reposition the remaining
	/// rows.
	/// </summary>
	public void Destroy(GuildMemberPraiseItem item)
	{
		NGUITools.Destroy(item.gameObject);

		this.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
	}
}
