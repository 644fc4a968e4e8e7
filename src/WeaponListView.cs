/*
 * Fills a grid with one WeaponSlot per owned inventory entry, either unfiltered or filtered by
 * slot type. Each call rebuilds the list from scratch and repositions the UIGrid afterwards. Every
 * frame, Update enables only the children within three clip heights of the scroll center and
 * disables the rest, which is why lookups of existing slots include inactive objects.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
// 설명 : 무기 의상 리스트를 표시
//-----------------------------------------------------------------------------
public class WeaponListView : MonoBehaviour {
    public WeaponInfo weaponInfo;
    public GameObject itemPrefab;
    public WeaponManagerPanel weaponManagerPanel;
    public EquipWeaponMain equipWeaponMain;
    public WeaponFilterButtonList filterButtonList;

    //---------전체 무기 리스트----
    public void UpdateWeaponList()      {
        // Resets the filter buttons to All; unlike the filtered overload, this leaves the scroll
        // position where it is.
        filterButtonList.SelectButton(WeaponFilterType.All);

        DeleteListAll();

        System.Collections.Generic.Dictionary<int, int> weaponDic = UserDB.instance.GetWeaponInventory();
        foreach (System.Collections.Generic.KeyValuePair<int, int> pair in weaponDic)       {
            // Entries with a count of zero or less are skipped, as are ids with no game data.
            if (pair.Value <= 0) continue;

            GameDB.WeaponInfo info = GameDB.instance.GetWeaponInfo(pair.Key);
            if (info == null) continue;

            GameObject go = CommonTools.AddChild(gameObject, itemPrefab, false);
            WeaponSlot dress = go.GetComponent<WeaponSlot>();
            dress.UpdateInvenSlot(pair.Key, pair.Value);
        }//for end
        Refresh();
    }//func end

    public void UpdateWeaponListLastType()      {
        // Rebuilds the list using the filter button that is currently selected.
        UpdateWeaponList(filterButtonList.selectType);
    }//func end

	public void UpdateWeaponList(WeaponFilterType type) {
		InitPosition();
		DeleteListAll();

		//------착용할 무기 타입 지정
		int slotType = WeaponHelper.GetSlotTypeByFilterType(type);
		
		//------보유한 무기 표시
		System.Collections.Generic.Dictionary<int, int> weaponDic = UserDB.instance.GetWeaponInventory();
		foreach(System.Collections.Generic.KeyValuePair<int, int> pair in weaponDic) {
			if(pair.Value <= 0) continue;			//갯수가 없을경우 표시하지 않는다.

			// A slotType of -1 or less means no filter, and in that case entries are listed
			// without a game data lookup.
			if(slotType > -1) {
				GameDB.WeaponInfo info = GameDB.instance.GetWeaponInfo(pair.Key);
				if(info == null) continue;

				if(info.slot_type != slotType) continue;
			}//if end

            GameObject slotObj = CommonTools.AddChild(gameObject, itemPrefab, false);
            WeaponSlot weaponSlot = slotObj.GetComponent<WeaponSlot>();
			weaponSlot.UpdateInvenSlot(pair.Key, pair.Value);
        } //for end

		Refresh();
	}//func end

    public void UpdateWeaponStatusList()      {
        // The true argument includes inactive children, which Update may have turned off while
        // they were out of view.
        WeaponSlot[] weaponSlots = GetComponentsInChildren<WeaponSlot>(true);
        foreach (WeaponSlot slot in weaponSlots)        {
            slot.UpdateStatus();
        }
    }//func end

    public void DeleteItem(GameObject item)     {
        NGUITools.Destroy(item);

        Refresh();
    }//func end

    private void DeleteListAll()    {
        WeaponSlot[] items = GetComponentsInChildren<WeaponSlot>(true);
        foreach (WeaponSlot item in items)      {
            NGUITools.Destroy(item.gameObject);
        }

        Refresh();
    }//func end

    public void Refresh() {
        UIGrid grid = gameObject.GetComponent<UIGrid>();
        grid.Reposition();
    }

    void Update() {
        //리스트 보여줌 처리 : 클립 이펙트가 들어가면 클립 범위 밖에 위치한 리스 셀을 보여주는 처리
        float centerY = transform.parent.transform.localPosition.y;
        // The cast applies before the multiply, so a clip height of 400.7 gives 400 * 3 = 1200.
        int roundY = (int)transform.parent.GetComponent<UIPanel>().clipRange.w * 3;

        GameObject tmpGO = null;
        for (int i = 0; i < transform.childCount; i++)      {
            tmpGO = transform.GetChild(i).gameObject;
            // Child y plus parent y is the child's offset from the view. With the parent at 80 and
            // a child at -900 the value is 820, which is inside 1200, so the child stays active.
            float value = Mathf.Abs(tmpGO.transform.localPosition.y + centerY);

            if (value <= roundY) tmpGO.SetActive(true);
            else tmpGO.SetActive(false);
        }
    }

    private void InitPosition() {
		// Dragging is disabled while the panel position and clip offset are reset, keeping the
		// clip size, and then re-enabled.
		transform.parent.GetComponent<UIDraggablePanel>().enabled = false;
		transform.parent.localPosition = new Vector3(transform.parent.localPosition.x, 80, -5);
        Vector4 clip = transform.parent.GetComponent<UIPanel>().clipRange;
        transform.parent.GetComponent<UIPanel>().clipRange = new Vector4(0, -8, clip.z, clip.w);
        transform.parent.GetComponent<UIDraggablePanel>().enabled = true;
	}//func end
}
