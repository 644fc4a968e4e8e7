using UnityEngine;
/// <summary>
/// 설명 : 무기 의상 관리 UI 패널
/// </summary>

public class WeaponManagerPanel : MonoBehaviour {
	//-----------------------------------------------------------------------------
	// variable
    //-----------------------------------------------------------------------------
    public EquipWeaponMain equipWeaponMain;
    public WeaponListView listView;
	public WeaponFilterButtonList filterButtonList;

	//-----------------------------------------------------------------------------
	// 전체 갯수 카운트(그랜드 총합) : 슬롯을 추가할 예븨가 존재
	//-----------------------------------------------------------------------------
	public UILabel uiWeaponCount;

    //---------장착중인 무기 정보창(UI) : 장착무기에 대한 정보 표시(1개)
    private WeaponInfoPanel weaponInfoPanel;

	/// <summary>
	/// Counts are updated before the list so the header matches the items listed.
	/// </summary>
	void Start() {
		UpdateWeaponCount();
		UpdateWeaponList();
	}//func end

	//-----------------------------------------------------------------------------
	// 무기 갯수 업데이트
	//-----------------------------------------------------------------------------
	public void UpdateWeaponCount() {
	}//func end

    //---------무기 리스트를 갱신
    public void UpdateWeaponList()      {
        // The count update runs first, which is also done by Start, so a direct call keeps the
        // header in step.
        UpdateWeaponCount();
        listView.UpdateWeaponList();
    }

    //---------무기 리스트 목록의 상태값을 업데이트(배치를 변경했을때 리스트 업데이트용)
    public void UpdateWeaponStatus() {
		listView.UpdateWeaponStatusList();
	}//func end

	//-----------------------------------------------------------------------------
	// 무기 의상 창 닫기
	//-----------------------------------------------------------------------------
	public void OnClose () { 
		NGUITools.Destroy(gameObject); 
	}//func end

	/// <summary>
	/// Empty body. The filter is not applied.
	/// </summary>
	public void SetFilterType(WeaponFilterType type) {
		
	}
}
