/*
 * Keeps every exchange added to this view in itemlist and redraws the whole grid from it on each
 * add, while Clear removes only the row objects.
 */
using UnityEngine;
using System.Collections.Generic;


public class SilverShopGridView : MonoBehaviour
{
	public GameObject gridItemPrefab;

	struct SilverItemInfo
	{
		public bool enableBG;
		public int crystal;
		public int silver;
		public int lucky;
	}

	List<SilverItemInfo> itemlist = new List<SilverItemInfo>();

	public void addItem(int crystal,int silver,int lucky)
	{
		Clear();
		SilverItemInfo item = new SilverItemInfo();
		item.crystal = crystal;
		item.silver = silver;
		item.lucky = lucky;
		itemlist.Add(item);
		// Rows are built from newest to oldest and odd indices get a background, so with three
		// entries indices 2, 1, 0 get off, on, off.
		for(int i = itemlist.Count - 1; i >= 0; i--)
		{
			SilverShopGridItem gridItemUI = CommonTools.AddChild(gameObject, gridItemPrefab, false).GetComponent<SilverShopGridItem>();
			gridItemUI.SetItem(i % 2 == 0 ? false : true,itemlist[i].crystal,itemlist[i].silver,itemlist[i].lucky);
		}
		Refresh();
	}

	public void Clear()
	{
		// Requires the parent to carry a UIDraggablePanel.
		transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
		SilverShopGridItem[] items = GetComponentsInChildren<SilverShopGridItem>();
		foreach (var item in items)
		{
			NGUITools.Destroy(item.gameObject);
		}
		Refresh();
	}

	public void Refresh()
	{
		GetComponent<UIGrid>().Reposition();
		transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
	}
}
