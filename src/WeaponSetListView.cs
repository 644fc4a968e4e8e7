/*
 * Fills a grid with one item per visible set whose three weapons all exist and are released, and
 * marks the item matching the given set ID. After the grid repositions, it scrolls the clipping
 * panel toward that item, and it keeps one selected item at a time.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 무기리스트뷰 컨트롤
/// </summary>
public class WeaponSetListView : MonoBehaviour
{
	// Prefabs
	public GameObject itemPrefab;

	/// <summary>
	/// 셋트무기정보 업데이트//
	/// </summary>
	public void UpdateWeaponList(string set_id, WeaponSetDetailInfoPanel mainPanel )
	{
		// 리스트 생성
		List<GameDB.WeaponSetInfo> setList = GameDB.instance.GetWeaponSetList();
		// Counts only created items; skipped sets do not advance it.
		int index = 0;
		foreach (GameDB.WeaponSetInfo info in setList)
		{
			if (!info.appear) continue;

			GameDB.WeaponInfo attackWeaponInfo = GameDB.instance.GetWeaponInfo( info.attack_weapon_id );
			if( attackWeaponInfo == null || attackWeaponInfo.is_release == false )
			{
				continue;
			}

			GameDB.WeaponInfo defenceWeaponInfo = GameDB.instance.GetWeaponInfo(info.defense_weapon_id);
			if( defenceWeaponInfo == null || defenceWeaponInfo.is_release == false )
			{
				continue;
			}
			
			GameDB.WeaponInfo accessoryWeaponInfo = GameDB.instance.GetWeaponInfo(info.accessory_weapon_id);
			if( accessoryWeaponInfo == null || accessoryWeaponInfo.is_release == false )
			{
				continue;
			}

			GameObject obj = CommonTools.AddChild(this.gameObject, this.itemPrefab, true);

			WeaponSetInfoItem item = obj.GetComponent<WeaponSetInfoItem>();

			item.UpdateInfo( info, mainPanel, WeaponSetInfoItem.WEAPON_SET_INFO_TYPE.UserInventory, 0 );
				
			if (set_id == info.id)
			{
				// 기존정보가 오픈되어있을 때
				selectedIndex = index - 2;
				this.beforeItem = item;
				item.Select();
			}

			index += 1;
		}

		GetComponent<UIGridEx>().onReposition = this.SetTransfromSetItem;
		GetComponent<UIGridEx>().Reposition();
	}

	private int selectedIndex;

	private WeaponSetInfoItem beforeItem;

	private void SetTransfromSetItem()
	{
		// Stored values under 6, i.e. matches among the first eight items, leave the panel
		// unscrolled.
		if( selectedIndex < 6 )
			return;

		UIGridEx grid = GetComponent<UIGridEx>();
		UIPanel panel = transform.parent.GetComponent<UIPanel>();

		if( grid == null )
		{
			return;
		}

		WeaponSetInfoItem[] items = gameObject.GetComponentsInChildren<WeaponSetInfoItem>(true);			
		Transform target  = items[ selectedIndex ].transform;
		Transform pos	  = items[0].transform;

		if( target  != null )
		{
			Vector4 a = panel.clipRange;
			
			// Moves the panel up by the first-to-target item distance and shifts the clip center
			// by the same amount the other way, so the visible region follows.
			panel.transform.localPosition = new Vector3( panel.transform.localPosition.x, ( target.localPosition.y - pos.localPosition.y )* -1, panel.transform.localPosition.z );
			
			a.y += ( target.localPosition.y - pos.localPosition.y );
			
			panel.clipRange = a;
		}      
	}

	public void SetSelectFrame(WeaponSetInfoItem item)
	{
		if (null != this.beforeItem)
		{
			this.beforeItem.Release();
		}

		item.Select();
		this.beforeItem = item;
		return;
	}
}
