using UnityEngine;

//-----------------------------------------------------------------------------
// 설명 : 무기 의상 관리 목록을 나타내는 Slot
//-----------------------------------------------------------------------------
public class WeaponManageItem : MonoBehaviour {
    public UITexture uiIcon;
    public UILabel uiName;
    public UILabel uiStat;
    public UISprite uiWeaponBG;
    public GameObject objEquipButton;
    public GameObject objUnusableMsg;
    public UILabel uiGradeLabel;
    public UILabel uiAfterStat;
    public ClassGrade classGrade;

	private WeaponManagerPanel weaponManagePanel;
	private GameDB.WeaponInfo weaponInfo;					//무기 슬롯데이터

	private long characterSrl = -1;							//캐릭터 시리얼 번호

	//-----------------------------------------------------------------------------
	// 리스트 슬롯 정보를 업데이트한다.
	//-----------------------------------------------------------------------------
	public void SetInfo(long characterSrl, GameDB.WeaponInfo weaponItem) {
        // Depends on the prefab being nested exactly four levels below the WeaponManagerPanel. A
        // different hierarchy leaves this null, and the sale result then fails.
        weaponManagePanel = transform.parent.parent.parent.parent.GetComponent<WeaponManagerPanel>();

		this.characterSrl = characterSrl;

		weaponInfo = weaponItem;

		UserDB.UserOwnedCharacter userWeapon = UserDB.instance.GetUserOwnedCharacter(characterSrl);
		// For an unknown character the slot is left unfilled, but weaponInfo is already set, so
		// the buttons still work.
		if(userWeapon == null) {
			return;
		}

		uiIcon.mainTexture
            = AssetBundleManager.instance.LoadWeaponIconAsset(weaponInfo.img_name) as Texture;

		uiName.text = weaponItem.name;
		uiStat.text = CharacterHelper.GetStatString((eStatType)weaponInfo.stat_type) +
					" +" + weaponInfo.stat_value.ToString();

		//-----등급 UI
        classGrade.UpdateGrade(weaponInfo.grade);

		//-----무기 등급 제한에 따른 착용 가능 여부 표시
		if(userWeapon.grade < weaponInfo.grade) {
			objEquipButton.SetActive(false);
			objUnusableMsg.SetActive(true);

			uiGradeLabel.text = "X" + weaponInfo.grade.ToString();
		} else {
			objUnusableMsg.SetActive(false);
			objEquipButton.SetActive(true);
		}

		//-------지금 착용하고 있는 무기정보와 비교해서 강화치 증감 표시
		UserDB.WeaponSlotData equipWeaponData = userWeapon.weaponSlot.GetEquipWeaponData((WeaponSlotType)weaponInfo.slot_type);
		if(equipWeaponData == null) {
			//해당 슬롯에 장착되어있는 무기가 없다면 증가치만 표시
			uiAfterStat.color = new Color32(11, 226, 0, 255);
			uiAfterStat.text = "+" + weaponInfo.stat_value.ToString();
		} else {
			//지금 장착하고자 하는 무기와 장착중인 무기의 스탯을 비교한다.
            //현재 장착 중인 무기 강화 수치는 제외
			int diff = weaponInfo.stat_value - equipWeaponData.weaponInfo.stat_value;
			if(diff >= 0) {
				uiAfterStat.color = new Color32(11, 226, 0, 255);
				uiAfterStat.text = "+" + diff.ToString();
			} else {
				uiAfterStat.color = new Color32(255, 70, 70, 255);
				uiAfterStat.text = diff.ToString();
			}
		}//if end

        uiWeaponBG.color = WeaponHelper.GetBGColor(0);
	}//func end

	//-----------------------------------------------------------------------------
	// 무기 및 아이템 장착 버튼을 눌렀을때(장착 팝업 출력)
	//-----------------------------------------------------------------------------
	void OnEquipButton() {
		if(weaponInfo == null) {
			CommonTools.MessageBox(Localization.instance.Get("WEAPONMNGITEM_MSG01"));
			return;
		}//if end

		string strPopupMessage = weaponInfo.name + Localization.instance.Get("WEAPONMNGITEM_MSG02");

		//UIPopupType.YNC/YN	예, 아니오, 취소	/ 예, 아니오
		CommonTools.MessageBox(strPopupMessage, UIPopupType.YN, OnClosePopupEquip);
	}//func end

	//-----------------------------------------------------------------------------
	// 장착 팝업창을 닫았을때
	//-----------------------------------------------------------------------------
	public void OnClosePopupEquip(UIPopupState state) {
		switch(state) {
			case UIPopupState.SUBMIT:
				// Sends the equip request only when the player confirms. Any other popup state
				// does nothing.
				StartCoroutine(NetworkManager.instance.RequestEquipWeapon(characterSrl, weaponInfo.weapon_id, OnEquipWeaponResult));
				break;
			default:
				break;
		}//switch end
	}//func end
	private void OnEquipWeaponResult(System.Collections.Generic.Dictionary<string, object> result, string error) {
		if(string.IsNullOrEmpty(error) == false) {
			return;
		}
	}//func end

	//-----------------------------------------------------------------------------
	// 판매 버튼을 눌렀을때(판매 팝업 출력)
	//-----------------------------------------------------------------------------
	void OnSaleButton() {
		if(weaponInfo == null) {
			CommonTools.MessageBox(Localization.instance.Get("WEAPONMNGITEM_MSG01"));
			return;
		} //if end

		// The second argument is 0 here, matching the strength grade shown for these list items.
		int salePrice = WeaponHelper.GetWeaponSalePrice((int)weaponInfo.weapon_id, 0);
		string strPopup = string.Format(Localization.instance.Get("WEAPONMNGITEM_MSG03"), weaponInfo.name, salePrice);
		CommonTools.MessageBox(strPopup, UIPopupType.YN, OnClosePopupSale);
	}//func end
	
	//-----------------------------------------------------------------------------
	// 판매 팝업창을 닫았을때
	//-----------------------------------------------------------------------------
	public void OnClosePopupSale(UIPopupState state) {
		switch(state) {
			case UIPopupState.SUBMIT:
                // Sells exactly one unit of this weapon id.
                StartCoroutine(NetworkManager.instance.RequestSellWeapon((int)weaponInfo.weapon_id, 1, OnSaleWeaponResult));
				break;
			default:
				break;
		}//switch end
	}//func end

	private void OnSaleWeaponResult(System.Collections.Generic.Dictionary<string, object> result, string error) {
		if(string.IsNullOrEmpty(error) == false) {
			return;
		}
		
		// Expects the server result to hold SALE_PRICE and DEL_WEAPON_ID. If either is missing,
		// indexing throws.
		int salePrice = System.Convert.ToInt32(result["SALE_PRICE"]);
		int delWeaponID = System.Convert.ToInt32(result["DEL_WEAPON_ID"]);

		//--------획득한 Silver
		UserDB.instance.silver += salePrice;
		//--------판매한 무기 인벤토리에서 제거
		UserDB.instance.RemoveWeaonFromInventory(delWeaponID, 1);

		//------------정보창(무기관리창)은 그대로 두고 인벤토리 업데이트만 시켜줌
		weaponManagePanel.UpdateWeaponCount();
	}//func end
}
