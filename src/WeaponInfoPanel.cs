/*
 * Shows details for one selected equipment slot: which slot-type arrow is lit, whether the manage
 * or caution block is visible, the equipped item's name, stat and upgrade button, the owned
 * strengthening stone count, and how many owned items fit this slot. UpdateWeaponInfoPanel is the
 * entry point. It stores the slot in equipWeaponSlot, which UpdateWeaponCount and the upgrade
 * popup read afterwards, so it must run before either of them. Counts come from UserDB and texts
 * from Localization.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
// 설명 : 무기의상 정보 표시 UI
//-----------------------------------------------------------------------------
public class WeaponInfoPanel : MonoBehaviour {
	public GameObject objCaution;
	public GameObject objManage;

	public GameObject objEquipButton;
	public GameObject objUpgradeButton;

	public UILabel uiName;
	public UILabel uiStat;
    public UISprite uiAttackArrow;
    public UISprite uiDefenseArrow;
    public UISprite uiAccesoryArrow;
    public UISprite uiRuneStoneArrow;

	//-----------소유 강화석 카운트
	public UILabel stoneCount;

	//-----------착용 가능 무기 갯수
	public UILabel possibleEquipCount;
	/// <summary>
	/// Cached result of the last UpdateWeaponCount, read right after that call to pick the
	/// empty-slot message.
	/// </summary>
	private int intPossibleEquipCount;


	/// <summary>
	/// Slot shown last; null until UpdateWeaponInfoPanel runs.
	/// </summary>
	public WeaponSlot equipWeaponSlot;

	//-----------------------------------------------------------------------------
	// WeaponInfoPanel 정보를 업데이트 한다.
	//-----------------------------------------------------------------------------
	public void UpdateWeaponInfoPanel(WeaponSlot weaponSlot) {
		DisplayArrow(weaponSlot.slotType);		//화살표가 지금 어떤 슬롯을 보고있는지 표시
		// Assigned before the UpdateWeaponCount calls below, which read its slotType.
		equipWeaponSlot = weaponSlot;

		// The layout depends on which hierarchy the panel sits in: under a root tagged "UnitMgr"
		// the manage block shows, anywhere else the caution block shows.
		if(transform.root.CompareTag("UnitMgr")) {
			objCaution.SetActive(false);
			objManage.SetActive(true);
		} else {
			objCaution.SetActive(true);
			objManage.SetActive(false);
		}

		// Empty slot: the upgrade button is hidden and the message depends on whether any owned
		// item of this slot type exists, so a count of 0 picks the second pair of texts. The stone
		// count is not refreshed on this path.
		if(weaponSlot.weapon == null) {
			objUpgradeButton.SetActive(false);
			UpdateWeaponCount();

			if(intPossibleEquipCount > 0) {
				uiName.text = Localization.instance.Get("WEAPONINFO_MSG01");
				uiStat.text = Localization.instance.Get("WEAPONINFO_MSG02");
			} else {
				uiName.text = Localization.instance.Get("WEAPONINFO_MSG03");
				uiStat.text = Localization.instance.Get("WEAPONINFO_MSG04");
			}

			return;
		}

		UpdateStoneCount();
		UpdateWeaponCount();

		//리소스가 완성되지 않은 아이템일경우 리턴해줌
		if(weaponSlot.weapon.weaponInfo == null) {
			// Item without game data: the name is hidden, a placeholder stat text is shown and
			// there is no upgrade button.
			uiName.enabled = false;

			uiStat.text = Localization.instance.Get("WEAPONINFO_MSG05");

			objUpgradeButton.SetActive(false);
			return;
		}

		objUpgradeButton.SetActive(true);

		// Re-enabled because an earlier call for an item without game data may have hidden the
		// name.
		uiName.enabled = true;
		uiStat.enabled = true;

		// The grade is appended in parentheses, so an item at strength grade 3 shows its name
		// followed by "(+3)".
		uiName.text = weaponSlot.weapon.weaponInfo.name + "(+" + weaponSlot.weapon.strengthGrade.ToString() + ")";
		// Stat type name plus the value from GetStatValue; a value of 12 gives the stat name
		// followed by " +12".
		uiStat.text = CharacterHelper.GetStatString((eStatType)weaponSlot.weapon.weaponInfo.stat_type) + " +" +
					weaponSlot.weapon.GetStatValue().ToString();
	}//func end

	//-----------------------------------------------------------------------------
	// 강화석 갯수 업데이트
	//-----------------------------------------------------------------------------
	public void UpdateStoneCount() {
		stoneCount.text = UserDB.instance.strengthStone.ToString();
	}//func end

	//-----------------------------------------------------------------------------
	// 현재 슬롯에 착용 가능한 무기 갯수 표시
	//-----------------------------------------------------------------------------
	public void UpdateWeaponCount() {
		// Reads equipWeaponSlot, so a slot must already have been assigned by
		// UpdateWeaponInfoPanel.
		intPossibleEquipCount = UserDB.instance.GetSameTypeWeaponCount(equipWeaponSlot.slotType);
		possibleEquipCount.text = string.Format(Localization.instance.Get("WEAPONINFO_MSG06"), intPossibleEquipCount);
	}//func end

	//-----------------------------------------------------------------------------
	// 지금 장착한 슬롯을 표시해주는 화살표 설정
	//-----------------------------------------------------------------------------
    private void DisplayArrow(WeaponSlotType type) {
        // Exactly one arrow is enabled for each of the four known slot types; any other value
        // hides all four.
        if (type == WeaponSlotType.Attack) {
            uiAttackArrow.enabled = true;
            uiDefenseArrow.enabled = false;
            uiAccesoryArrow.enabled = false;
            uiRuneStoneArrow.enabled = false;
        } else if (type == WeaponSlotType.Defense) {
            uiAttackArrow.enabled = false;
            uiDefenseArrow.enabled = true;
            uiAccesoryArrow.enabled = false;
            uiRuneStoneArrow.enabled = false;
		} else if(type == WeaponSlotType.Accessory) {
			uiAttackArrow.enabled = false;
			uiDefenseArrow.enabled = false;
			uiAccesoryArrow.enabled = true;
			uiRuneStoneArrow.enabled = false;
        } else if(type == WeaponSlotType.RuneStone) {
            uiAttackArrow.enabled = false;
            uiDefenseArrow.enabled = false;
            uiAccesoryArrow.enabled = false;
            uiRuneStoneArrow.enabled = true;
        } else {
            uiAttackArrow.enabled = false;
			uiDefenseArrow.enabled = false;
			uiAccesoryArrow.enabled = false;
            uiRuneStoneArrow.enabled = false;
		}
	}//func end

	//-----------------------------------------------------------------------------
	// 무기 의상 장착 UI 팝업
	//-----------------------------------------------------------------------------
    private void PopupWeaponInfo(long characterSrl, Transform parentUI = null)      {
        // Without a parent, the popup attaches under the camera of the first UIRoot.
        if(parentUI == null)        {
            UIRoot root = UIRoot.list[0];
            Camera cam = root.GetComponentInChildren<Camera>();
            parentUI = cam.transform;
        } //if end

        GameObject go = CommonTools.AddChild(parentUI.gameObject, Resources.Load("Prefabs/UI/Weapon/WeaponManagerPanel") as GameObject, true);
        if (go != null)
        {
            UIPanel uiPanel = go.GetComponent<UIPanel>();
            uiPanel.Refresh();
        }
    }

	//-----------------------------------------------------------------------------
	// 무기 의상 강화 UI 팝업
	//-----------------------------------------------------------------------------
    private void PopupUpgradeInfo(long characterSrl, Transform parentUI = null)      {
        if(parentUI == null)        {
            UIRoot root = UIRoot.list[0];
            Camera cam = root.GetComponentInChildren<Camera>();
            parentUI = cam.transform;
        }//if end

        GameObject go = CommonTools.AddChild(parentUI.gameObject, Resources.Load("Prefabs/UI/Weapon/WeaponUpgradePanel") as GameObject, true);
        if (go != null)
        {
            WeaponUpgradePanel upgrade = go.GetComponent<WeaponUpgradePanel>();
            // The upgrade panel receives the character and the slot stored by the last
            // UpdateWeaponInfoPanel call.
            upgrade.UpdatePanel(characterSrl, equipWeaponSlot);

            UIPanel uiPanel = go.GetComponent<UIPanel>();
            uiPanel.Refresh();
        }//if end
    }
}
