/*
 * Builds a scrolling list of all exclusive weapons and hides rows that are far from view.
 * UpdateList destroys the existing rows, sorts the weapon ids, adds one item per id, and
 * repositions the grid and scroll panel. Update then runs each frame and toggles every row's
 * active state by its distance from the scrolled position.
 */
using UnityEngine;
using System;

using WeaponInfo = GameDB.WeaponInfo;

public class WeaponExclusiveListView : MonoBehaviour
{
    public GameObject itemPrefab;

    public void UpdateList()
    {
        Clear();

		var exclusiveWeaponIDs = GameDB.instance.GetExclusiveWeaponList();
		// Sorts ascending by character_original_id, then by slot_type, grade and weapon_id. For
		// example, two weapons of one character and slot with grades 3 and 1 list grade 1 first.
		exclusiveWeaponIDs.Sort(CompareFunc);
		foreach (var weaponID in exclusiveWeaponIDs)
        {
			var weaponInfo = GameDB.instance.GetWeaponInfo(weaponID);
            var item = CommonTools.AddChild(gameObject, itemPrefab, false).GetComponent<WeaponExclusiveInfoItem>();
			item.SetInfo(weaponInfo);
        }

        Refresh();
    }

	public int CompareFunc(int leftID, int rightID)
	{
		var leftWeaponInfo = GameDB.instance.GetWeaponInfo (leftID);
		var rightWeaponInfo = GameDB.instance.GetWeaponInfo (rightID);

		if (leftWeaponInfo.character_original_id > rightWeaponInfo.character_original_id)
			return 1;
		else if (leftWeaponInfo.character_original_id < rightWeaponInfo.character_original_id)
			return -1;

		if (leftWeaponInfo.slot_type > rightWeaponInfo.slot_type)
			return 1;
		else if (leftWeaponInfo.slot_type < rightWeaponInfo.slot_type)
			return -1;

		if (leftWeaponInfo.grade > rightWeaponInfo.grade)
			return 1;
		else if (leftWeaponInfo.grade < rightWeaponInfo.grade)
			return -1;

		if (leftWeaponInfo.weapon_id > rightWeaponInfo.weapon_id)
			return 1;
		else if (leftWeaponInfo.weapon_id < rightWeaponInfo.weapon_id)
			return -1;
		else
			return 0;
	}

    private void Clear()
    {
        // Includes inactive children, because Update deactivates off-screen rows and those must be
        // removed too.
        foreach (WeaponExclusiveInfoItem weaponExclusiveInfo in base.GetComponentsInChildren<WeaponExclusiveInfoItem>(true))
        {
            NGUITools.Destroy(weaponExclusiveInfo.gameObject);
        }

        Refresh();
    }

    public void Refresh()
    {
        GetComponent<UIGrid>().Reposition();

        UIDraggablePanel panel = transform.parent.GetComponent<UIDraggablePanel>();
        if (panel)
        {
            panel.ResetPosition();
        }
    }

    private void Update()
    {
        float posY = transform.parent.transform.localPosition.y;
        
        // The cast truncates clipRange.w before the multiply, so 400.7 becomes 400 and gives 1200.
        int panelSize = (int)transform.parent.GetComponent<UIPanel>().clipRange.w * 3;

        GameObject go = null;
        //Item Set Off
        for (int i = 0; i < transform.childCount; i++)
        {
            go = transform.GetChild(i).gameObject;

            // Adding the parent's y cancels the scroll offset. A row at -1500 with the parent at
            // 200 gives 1300, which is beyond 1200, so the row is hidden.
            float distance = Math.Abs(go.transform.localPosition.y + posY);

            if (distance <= panelSize)
            {
                go.SetActive(true);
            }
            else
            {
                go.SetActive(false);
            }
        }
    }
}
