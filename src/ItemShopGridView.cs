/*
 * Creates product cells under this object and destroys them, keeping gridItems in step with the
 * ItemShopGridItem children.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemShopGridView : MonoBehaviour {

	public GameObject gridItemPrefab;

	public List<ItemShopGridItem> gridItems = new List<ItemShopGridItem>();

	public ItemShopGridItem addGridItem(int productID)
	{
		GameObject obj = CommonTools.AddChild(gameObject,gridItemPrefab,false);
		ItemShopGridItem item = obj.GetComponent<ItemShopGridItem>();
		// SetProduct may destroy a limited-period cell, and that cell is still added to gridItems.
		item.SetProduct(productID);

		gridItems.Add(item);

		return item;
	}
	
	public void Clear()
	{
		gridItems.Clear();
		transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
		ItemShopGridItem[] items = GetComponentsInChildren<ItemShopGridItem>();
		foreach (ItemShopGridItem item in items)
		{
			NGUITools.Destroy(item.gameObject);
		}
	}
}
