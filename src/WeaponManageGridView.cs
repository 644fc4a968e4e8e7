using UnityEngine;

/// <summary>
/// 설명 : 무기 의상 관리를 위한 Grid 리스트(Slot)
/// </summary>

public class WeaponManageGridView : MonoBehaviour {
	public GameObject gridItemPrefab;			//Grid Slot Prefab

	//-----------------------------------------------------------------------------
	// weaponSlot에 맞는 무기 의상 리스트를 업데이트 한다.
	// slot : 활성화 상태인 슬롯(어떤 슬롯이 클릭되어 활성화되었는지)
	// characterSrl : 캐릭터 시리얼 번호(인벤토리 정보 확인 및 착용할 무기 정보를 서버에 보내기위해 필요)
	//-----------------------------------------------------------------------------
	public void UpdateWeaponList(WeaponSlot slot, long characterSrl) {
	}//func end

	//-----------------------------------------------------------------------------
	// UI Slot을 삭제
	//-----------------------------------------------------------------------------
	public void DeleteItem(GameObject item) {
		// Repositions right away so the remaining slots close the gap.
		NGUITools.Destroy(item);
		GetComponent<UIGrid>().Reposition();
	}//func end
	
}
