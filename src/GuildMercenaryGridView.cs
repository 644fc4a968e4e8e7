/*
 * Holds the mercenary items in a UIGrid. It adds items from a prefab and destroys either all of
 * them or one item, chosen by reference or by characterSrl. Each frame it turns on only the
 * children that lie near the visible area of the parent clipping panel.
 */
using UnityEngine;

public class GuildMercenaryGridView : MonoBehaviour
{
	public GameObject gridItemPrefab;
	
	//-------------------------------------------------------------------------------------------------
	// 아이템 추가.
	public GuildMercenaryCharacterItem addGridItem(Guild.MercenaryInfo info)
	{
		GameObject newGO = CommonTools.AddChild(gameObject, gridItemPrefab);
		GuildMercenaryCharacterItem item = newGO.GetComponent<GuildMercenaryCharacterItem>();
		item.SetInfo(info);
		return item;
	}
	
	//-------------------------------------------------------------------------------------------------
	public void Clear()
	{
		// The true argument includes inactive children, which Update creates by switching off
		// items that are out of range.
		GuildMercenaryCharacterItem[] items = gameObject.GetComponentsInChildren<GuildMercenaryCharacterItem>(true);
		foreach(GuildMercenaryCharacterItem item in items)
		{
			NGUITools.Destroy(item.gameObject);
		}
	}
	
	public void Destroy(GuildMercenaryCharacterItem item)
	{
		NGUITools.Destroy(item.gameObject);
		transform.GetComponent<UIGrid>().Reposition();
	}
	
	public void Destroy(long characterSrl)
	{
		GuildMercenaryCharacterItem[] items = gameObject.GetComponentsInChildren<GuildMercenaryCharacterItem>(true);
		foreach(GuildMercenaryCharacterItem item in items)
		{
			if (item.characterSrl == characterSrl)
			{
				NGUITools.Destroy(item.gameObject);
				transform.GetComponent<UIGrid>().Reposition();
				// Only the first item with a matching characterSrl is removed.
				return;
			}
		}
	}
	
	//-------------------------------------------------------------------------------------------------
	private void Update()
	{
		float centerY = transform.parent.transform.localPosition.y;
		// The zone is three times the clip height, cast to int before multiplying; a w of 400.7
		// gives 1200.
		int progressZoneCoord = (int)transform.parent.GetComponent<UIPanel>().clipRange.w * 3;
		for (int i = 0; i < transform.childCount; i++)
		{
			GameObject obj = transform.GetChild(i).gameObject;
			// The child's y plus the parent's y gives its offset from the panel centre; e.g. a
			// child at -900 with the parent at 300 has a distance of 600.
			float distY = System.Math.Abs(obj.transform.localPosition.y + centerY);
			
			if (distY <= progressZoneCoord)
			{
				obj.SetActive(true);
			}
			else
			{
				obj.SetActive(false);
			}
		}
	}
}
