/*
 * Creates a CouponEventItem row from the prefab under this grid and fills it with the given event
 * data.
 */
using UnityEngine;

public class CouponGridView : MonoBehaviour
{
	public GameObject gridItemPrefab;

	public CouponEventItem addGridItem(object item)
	{
		GameObject obj = CommonTools.AddChild (this.gameObject, gridItemPrefab, false);
		CouponEventItem itemUI = obj.GetComponent<CouponEventItem>();
		itemUI.SetEvent(item);
		return itemUI;
	}
}
