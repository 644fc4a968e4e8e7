/*
 * Drives the weapon management screen's action buttons around one selected WeaponSlot. Slot clicks
 * arrive through SelectSlot, which stores the choice in selectedSlot and refreshes the stat and
 * info panels. ChangeButtonStatus then enables, tints and swaps the strength, sale, equip and
 * release buttons to suit the kind of slot chosen. Each button handler checks the selection,
 * usually asks for confirmation in a message box, and starts a NetworkManager coroutine. Its
 * result callback updates UserDB, the slot lists and the panels, clears selectedSlot and
 * recomputes the buttons, so the selection has to stay in place until the server replies.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WeaponSelectManager : MonoBehaviour
{
	public UITexture bg;
	public EquipWeaponMain equipWeaponMain;
	public WeaponManagerPanel weaponManagerPanel;
	
	public WeaponInfo weaponInfo;
	public UnitSelectTab selectTab;
	public UIImageButton strengthButton;
	public UIImageButton saleButton;
	public UIImageButton equipButton;
	public UIImageButton releaseButton;
	
	/// <summary>
	/// The single slot every button acts on; null means nothing is selected, and then strength,
	/// sale and equip are all disabled.
	/// </summary>
	private WeaponSlot selectedSlot;

	/// <summary>
	/// Runs once. It loads the menu background and puts the buttons into their nothing-selected
	/// state, since selectedSlot starts null. It then starts the general tutorial and, if a
	/// conditional tutorial is active, the one whose ID the controller reports.
	/// </summary>
	void Start() {		
		bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("mainmenu_0") as Texture;
		ChangeButtonStatus();
		
		// 튜토리얼
		FETutorial.TutorialStart();
		
		// ConditionalTutorial 튜토리얼
		if (ConditionalTutorialController.IsActive() == true)
		{
			int tutorialID = ConditionalTutorialController.inst.GetEnableTutorialID();
			ConditionalTutorialController.inst.StartTutorial(tutorialID);
		}
	}
	
	/// <summary>
	/// Drops the current selection: the previous slot is told to Release before the reference is
	/// cleared, and the buttons then fall back to their disabled state.
	/// </summary>
	public void InitWeaponSlot()
	{
		if (selectedSlot != null)
		{
			selectedSlot.Release();
		}
		
		selectedSlot = null;
		ChangeButtonStatus();
	}

	// 현재 선택한 아이템
	public void SelectSlot(WeaponSlot weaponSlot, bool selected, long characterSrl = 0)
	{	
		// Deselecting clears the stat panel and releases every slot in the slot panel. Selecting
		// first releases the previously chosen slot so only one stays highlighted, then shows
		// stats only for inventory (ListItem) slots; equipped slots pass null.
		if (selected == false)
		{
			selectedSlot = null;
			equipWeaponMain.UpdateStatInfo(null);
			equipWeaponMain.weaponSlotPanel.ReleaseAllSlot();
		}
		else
		{
			if (selectedSlot != null)
			{
				selectedSlot.Release();
			}
			
			selectedSlot = weaponSlot;
			if (weaponSlot.slotType == WeaponSlotType.ListItem)
				equipWeaponMain.UpdateStatInfo(weaponSlot.weapon.weaponInfo);
			else
				equipWeaponMain.UpdateStatInfo(null);
			
			equipWeaponMain.weaponSlotPanel.SelectedWeaponSlotType(weaponSlot);
		}
		
		ChangeButtonStatus();
		// The info panel's rune-stone flag comes from the weapon's own slot_type, not from the
		// slot it sits in. If the slot, the weapon or its info is missing, the type stays ListItem
		// and the flag is false; a weapon whose slot_type equals RuneStone gives true.
		WeaponSlotType slotType = WeaponSlotType.ListItem;
		if (weaponSlot != null && weaponSlot.weapon != null && weaponSlot.weapon.weaponInfo != null)
			slotType = (WeaponSlotType)weaponSlot.weapon.weaponInfo.slot_type;
		weaponInfo.UpdateWeaponInfo(weaponSlot.weapon, null, characterSrl, slotType == WeaponSlotType.RuneStone);
	}
	
	/// <summary>
	/// Sets the buttons from selectedSlot.slotType in four cases: nothing selected, an equipment
	/// slot (type below RuneStone), a rune-stone slot, and an inventory item. Any other type falls
	/// to the last branch with everything disabled. The enum's order matters, because equipment
	/// slots are recognised by comparing below RuneStone. Sale and release share one spot, and in
	/// each branch exactly one of the two objects is active.
	/// </summary>
	void ChangeButtonStatus()
	{
		// 비활성
		if (selectedSlot == null)
		{
			// Strength
			strengthButton.isEnabled = false;
			
			// Sale
			saleButton.isEnabled = false;
			
			// Equip
			equipButton.isEnabled = false;
			
			// 버튼 토글
			saleButton.gameObject.SetActive(true);
			releaseButton.gameObject.SetActive(false);
			
			// 버튼 비활성화 효과
			strengthButton.target.color = GetDisableColor();
			saleButton.target.color = GetDisableColor();
			equipButton.target.color = GetDisableColor();
			
			
			SetEquipUnusableIcon(false);
			SetStrengthUnusableIcon(false);
			
			// 아무것도 선택 안됨
			return;
		}
		
		// 장비여부검사
		if (selectedSlot.slotType < WeaponSlotType.RuneStone)
		{
			// Strength
			strengthButton.isEnabled = true;
			
			// Sale
			saleButton.isEnabled = false;
			
			// Equip
			equipButton.isEnabled = false;
			
			// 버튼 토글
			saleButton.gameObject.SetActive(false);
			releaseButton.gameObject.SetActive(true);
			
			// 버튼 토글 효과
			strengthButton.target.color = GetOrgColor();
			saleButton.target.color = GetDisableColor();
			equipButton.target.color = GetDisableColor();
			
			
			SetEquipUnusableIcon(false);
			SetStrengthUnusableIcon(true);
		}
		else if(selectedSlot.slotType == WeaponSlotType.RuneStone)
		{
			// Strength
			strengthButton.isEnabled = false;
			
			// Sale
			saleButton.isEnabled = false;
			
			// Equip
			equipButton.isEnabled = false;
			
			// 버튼 토글
			saleButton.gameObject.SetActive(false);
			releaseButton.gameObject.SetActive(true);
			
			// 버튼 토글 효과
			strengthButton.target.color = GetDisableColor();
			saleButton.target.color = GetDisableColor();
			equipButton.target.color = GetDisableColor();
			
			
			SetEquipUnusableIcon(false);
			SetStrengthUnusableIcon(true);
		}
		else	// 인벤토리서 아이템 선택
		if (selectedSlot.slotType == WeaponSlotType.ListItem)
		{
			// Strength
			strengthButton.isEnabled = false;
			
			// Sale
			saleButton.isEnabled = true;
			
			// Equip
			equipButton.isEnabled = true;
			
			// 버튼 토글
			saleButton.gameObject.SetActive(true);
			releaseButton.gameObject.SetActive(false);
			
			// 버튼 토글 효과
			strengthButton.target.color = GetDisableColor();
			saleButton.target.color = GetOrgColor();
			equipButton.target.color = GetOrgColor();
			
			// 장착 불가 아이콘 표시
			if (selectedSlot == null)
			{
				SetEquipUnusableIcon(false);
			}
			else if((selectedSlot.CheckClassType() == false) || (selectedSlot.CheckStrengthType() == false)
				|| (selectedSlot.CheckEquipWeaponGrade() == false) || (selectedSlot.CheckEquipWeaponStrengthGrade() == false))
			{
				// Any single failed check (class, character strength, weapon grade or weapon
				// strength grade) is enough to show the unusable mark. Equip stays enabled, and
				// OnEquipButton reports the specific reason when pressed.
				SetEquipUnusableIcon(true);
			}
			else
			{
				SetEquipUnusableIcon(false);
			}
				
				
			SetStrengthUnusableIcon(false);
		}
		else
		{
			// Strength
			strengthButton.isEnabled = false;
			
			// Sale
			saleButton.isEnabled = false;
			
			// Equip
			equipButton.isEnabled = false;
			
			// 버튼 토글
			saleButton.gameObject.SetActive(true);
			releaseButton.gameObject.SetActive(false);
			
			// 버튼 토글 효과
			strengthButton.target.color = GetDisableColor();
			saleButton.target.color = GetDisableColor();
			equipButton.target.color = GetDisableColor();
			
			SetEquipUnusableIcon(false);
			SetStrengthUnusableIcon(false);
		}
	}
	
	/// <summary>
	/// Untinted white, applied to buttons that can be used.
	/// </summary>
	public static Color32 GetOrgColor()
	{
		return new Color32(255, 255, 255, 255);
	}
	
	/// <summary>
	/// Grey at 127 per channel, fully opaque, applied to disabled buttons.
	/// </summary>
	public static Color32 GetDisableColor()
	{
		return new Color32(127, 127, 127, 255);
	}
	
	/**@brief 장착 불가 아이콘 출력 */
	void SetEquipUnusableIcon(bool flag)
	{
	
		// Finds the child named "Unusable" under the equip button by name on every call, so the
		// prefab has to keep that child name.
		equipButton.transform.FindChild("Unusable").gameObject.SetActive(flag);
	}
	
	/**@brief 강화 불가 아이콘 출력 */
	void SetStrengthUnusableIcon(bool flag)
	{
	}

	// 장비와 인벤토리 주시의 변경 
	void OnEquipButton()
	{
		// Checks run in order and stop at the first failure, each with its own message: a
		// selection exists, the slot is an inventory slot (equipment slots return silently),
		// weapon info exists, then class, character strength, weapon grade and weapon strength
		// grade. The yes/no confirmation opens only after all of them pass.
		if (selectedSlot == null)
		{
			// show error message
            CommonTools.MessageBox(Localization.instance.Get("WEAPONMNGITEM_MSG01"), UIPopupType.OK);
			return;
		}
		
		// 선택된 슬롯이 장비 슬롯인경우
		if (selectedSlot.slotType < WeaponSlotType.ListItem)
			return;
		
			GameDB.WeaponInfo weaponInfo = selectedSlot.weapon.weaponInfo;
		if (weaponInfo == null)
		{
			// show error message
            CommonTools.MessageBox(Localization.instance.Get("WEAPONMNGITEM_MSG01"), UIPopupType.OK);
			return;
		}
		
		if (selectedSlot.CheckClassType() == false)
		{
			string className = Localization.instance.Get("CLASS_BASE_NAME_" + selectedSlot.weapon.weaponInfo.class_type);
            CommonTools.MessageBox(string.Format(Localization.instance.Get("WEAPONMNGITEM_MSG04"), className), UIPopupType.OK);
			return;
		}
		
		if (selectedSlot.CheckStrengthType() == false)
		{
            CommonTools.MessageBox(string.Format(Localization.instance.Get("WEAPONMNGITEM_MSG05"), selectedSlot.weapon.weaponInfo.character_strength_grade), UIPopupType.OK);
			return;
		}
		
		if (selectedSlot.CheckEquipWeaponGrade() == false)
		{
            // The grade condition is shown plus one, so a stored condition of 2 appears as 3,
            // together with the weapon's name.
            CommonTools.MessageBox(string.Format(Localization.instance.Get("WEAPONMNGITEM_MSG08"), selectedSlot.weapon.weaponInfo.slot_weapon_grade_condition + 1, selectedSlot.weapon.weaponInfo.name), UIPopupType.OK);
			return;
		}
		if (selectedSlot.CheckEquipWeaponStrengthGrade() == false)
		{
            CommonTools.MessageBox(string.Format(Localization.instance.Get("WEAPONMNGITEM_MSG09"), selectedSlot.weapon.weaponInfo.slot_weapon_strength_condition), UIPopupType.OK);
			return;
		}

		string messge;
		// Enchanting stones get a fixed confirmation text; any other weapon has its name put in
		// front of the generic text.
		if(CommonTools.isEnchantingStone(weaponInfo.weapon_id))
		{
			messge = Localization.instance.Get("WEAPONMNGITEM_MSG10");
		}
		else
		{
			messge = weaponInfo.name +  Localization.instance.Get("WEAPONMNGITEM_MSG02");
		}

		CommonTools.MessageBox(messge, UIPopupType.YN, OnClosePopupEquip);
	}
	
	public void OnClosePopupEquip(UIPopupState state)
	{
		// Only SUBMIT sends the request, and the weapon ID is read from selectedSlot at the moment
		// the button is pressed.
		if (state == UIPopupState.SUBMIT)
		{
			// 장착 요청
			StartCoroutine(NetworkManager.instance.RequestEquipWeapon(equipWeaponMain.character.characterSerial, 
				selectedSlot.weapon.id, OnEquipWeaponResult))	;
		}
	}	
	
	// 장착 요청 결과
	void OnEquipWeaponResult(Dictionary<string, object> result, string error)
	{
		// On a server error the callback does nothing, so the selection, the inventory and the
		// buttons stay as they were.
		if (!string.IsNullOrEmpty(error))
		{
			return;
		}
		
		// The reply gives the character, the equipped weapon ID and how many copies of that weapon
		// remain in the inventory after equipping.
		long characterSerial = Convert.ToInt64(result["EQUIP_CHARACTER_SRL"]);
		int weaponId = Convert.ToInt32(result["WEAPON_ID"]);
		int weaponCount = Convert.ToInt32(result["WEAPON_COUNT"]);
		
		// 반환하는 WEAPON이 있으면 ( 원래 장착했던 무기 해제 ) 
		if (result.ContainsKey("RELEASE_WEAPON_ID") == true)
		{
			// When the character already wore a weapon there, the server returns it, and it is
			// added back to the local inventory before the new weapon is equipped locally.
			int releaseWeaponId = Convert.ToInt32(result["RELEASE_WEAPON_ID"]);
			int releaseWeaponCount = Convert.ToInt32(result["RELEASE_WEAPON_COUNT"]);
			
			UserDB.instance.AddWeaponToInventory(releaseWeaponId, releaseWeaponCount );
			
		}
		
		// 인벤의 무기 장착 
		if(UserDB.instance.EquipWeapon(characterSerial, weaponId))
		{
			// The local equip succeeded: the equipped slots are refreshed, the stats cleared and
			// the weapon count updated before the list entry is fixed.
			equipWeaponMain.UpdateWeaponSlotPanel();
			equipWeaponMain.UpdateStatInfo(null);
			
			weaponManagerPanel.UpdateWeaponCount();

			// 인벤에서 삭제
			// 0개면 인벤에서 삭제하고 0개 아니면 업뎃
			if (weaponCount <= 0)
			{
				// A remaining count of 0 or less removes the list entry, as when the last copy is
				// equipped; otherwise the slot shows the new count. Both use selectedSlot, which
				// is released and cleared only afterwards.
				weaponManagerPanel.listView.DeleteItem(selectedSlot.gameObject);
			}
			else
			{
				selectedSlot.UpdateInvenSlot(weaponId, weaponCount);
			}
			
			selectedSlot.Release();
			selectedSlot = null;
			
			ChangeButtonStatus();
			
			//부스트 포인트 연출
			CharacterHelper.PlayTeamPowerUpEffect(-10);

			// 교체 무기 ( 기존 장착 되어있는 무기가 있을 경우 )
			// 벗어나는 무기는 인벤에 동일한 무기가 없으면 추가되므로 리스트를 업데이트 해준다.
			if(result.ContainsKey("RELEASE_WEAPON_ID") == true)
			{
				// The returned weapon may need a new list entry, so the whole list is rebuilt only
				// in that case.
				weaponManagerPanel.UpdateWeaponList();
			}
		}
		else
		{
            // When UserDB.EquipWeapon returns false, only an error message is shown and the
            // selection is kept.
            CommonTools.MessageBox(Localization.instance.Get("WEAPONMNGITEM_MSG06"), UIPopupType.OK);
		}

		// The equip sound plays after any reply without an error, even when the local equip
		// failed.
		BGMPlayer.PlayOneShot("EQUIP");
	}
	
	
	
	// 판매
	void OnSaleButton()
	{
		// 장비 슬롯 선택 해제
		if (selectedSlot == null)
		{
			// Uses the same selection guards as equipping, so only inventory items can be sold.
			CommonTools.MessageBox(Localization.instance.Get("WEAPONMNGITEM_MSG01"), UIPopupType.OK);
			return;
		}
		
		// 선택된 슬롯이 장비 슬롯인경우
		if (selectedSlot.slotType < WeaponSlotType.ListItem)
			return;
		
		GameDB.WeaponInfo weaponInfo = selectedSlot.weapon.weaponInfo;
		if (weaponInfo == null)
		{
			CommonTools.MessageBox(Localization.instance.Get("WEAPONMNGITEM_MSG01"), UIPopupType.OK);
			return;
		}
		
		// With more than one copy, the quantity popup opens and reports back through
		// OnClosePopupSale. A single copy gets a yes/no box showing the price of one, answered
		// through OnClosePopupSaleOne.
		int ownCount = UserDB.instance.GetWeaponCount(weaponInfo.weapon_id);
		if (ownCount > 1)
		{
			WeaponSellUI.Show( weaponInfo.weapon_id, OnClosePopupSale );
		}
		else
		{
			int salesPrice = WeaponHelper.GetWeaponSalePrice(selectedSlot.weapon.id, 0);
			string message = String.Format(Localization.instance.Get("WEAPONMNGITEM_MSG03"), weaponInfo.name, salesPrice);
			CommonTools.MessageBox(message, UIPopupType.YN, OnClosePopupSaleOne);
		}
	}
	
	/// <summary>
	/// Receives the array built by WeaponSellUI.OnOk. Index 0 is the weapon ID and index 1 is the
	/// quantity, already converted from the zero-based slider position, so position 2 arrives as 3
	/// copies.
	/// </summary>
	public void OnClosePopupSale(params object[] args)
	{
		int saleWeaponId = Convert.ToInt32(args[0]);
		int count = Convert.ToInt32(args[1]);
		
		StartCoroutine(NetworkManager.instance.RequestSellWeapon(saleWeaponId, count, OnSaleWeaponResult));
	}
	
	public void OnClosePopupSaleOne(UIPopupState state)
	{
		if (state == UIPopupState.SUBMIT)
		{
			// A confirmed single sale always sells exactly one copy of the selected weapon.
			StartCoroutine(NetworkManager.instance.RequestSellWeapon(selectedSlot.weapon.id, 1, OnSaleWeaponResult));
		}
	}
	
	// 판매 요청 결과
	void OnSaleWeaponResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error))
		{
			return;
		}
		
		// 판매가격
		int salePrice = Convert.ToInt32(result["SALE_PRICE"]);
		// 삭제한 무기 아이디
		int delWeaponId = Convert.ToInt32(result["DEL_WEAPON_ID"]);
		// 삭제한 무기의 개수
		int delWeaponCount = Convert.ToInt32(result["DEL_WEAPON_COUNT"]);
		
		// 판매하고 나서 아이템 사용자 DB에서 제거
		UserDB.instance.silver += salePrice;
		// Silver is credited with the server's total price and the deleted copies leave the local
		// inventory. The local count left over then decides whether the list entry is removed or
		// just shows the new number.
		UserDB.instance.RemoveWeaonFromInventory(delWeaponId, delWeaponCount);
		
		if (UserDB.instance.GetWeaponCount(delWeaponId) <= 0)
		{
			weaponManagerPanel.listView.DeleteItem(selectedSlot.gameObject);
		}
		else
		{
			selectedSlot.UpdateInvenSlot(delWeaponId, UserDB.instance.GetWeaponCount(delWeaponId));
			selectedSlot.Release();
		}
		
		// Whichever branch ran, the selection is cleared and the info panel emptied, so no button
		// can act on the sold weapon.
		selectedSlot = null;
		weaponInfo.UpdateWeaponInfo(null);
		weaponManagerPanel.UpdateWeaponCount();
		ChangeButtonStatus();	
		
		// 판매 완료 메세지 출력
		CommonTools.MessageBox(string.Format(Localization.instance.Get("WEAPON_SELL_RESULT_MSG"), salePrice), UIPopupType.OK);
	}
	
	
	// 강화버튼 클릭
	void OnUpgradeButton()
	{
		// Upgrading accepts any selected slot type here; only the strength button's enabled state
		// limits it to equipment slots.
		if (equipWeaponMain.weaponSlotPanel == null)
			return;
		
		// 장비 슬롯 선택 해제
		if (selectedSlot == null)
		{
			CommonTools.MessageBox(Localization.instance.Get("WEAPONMNGITEM_MSG01"), UIPopupType.OK);
			return;
		}
		
		// A strength grade of 10 or more is refused with a message; grade 9 can still open the
		// upgrade panel.
		if (selectedSlot.weapon.strengthGrade >= 10)
		{
			CommonTools.MessageBox(Localization.instance.Get("WEAPONINFO_MSG08"), UIPopupType.OK);
			return;
		}
		
		PopupUpgradeInfo(equipWeaponMain.character.characterSerial);
	}
	
	void PopupUpgradeInfo( long characterSrl, Transform parentUI = null )
	{
		// With no parent given, the panel is attached under the camera of the first UIRoot. It
		// receives OnCloseUpgradePopup as its close callback, the character serial and the current
		// selectedSlot, and its UIPanel is then refreshed.
		if( parentUI == null )
		{
			UIRoot topRoot				= UIRoot.list[0];
			Camera uiCamera				= topRoot.gameObject.GetComponentInChildren<Camera>();
			parentUI					= uiCamera.transform;
		}
		GameObject obj			= CommonTools.AddChild( parentUI.gameObject
		                                               , (GameObject)Resources.Load("Prefabs/UI/Weapon/WeaponUpgradePanel"), true );
		if( obj != null )
		{
			obj.GetComponent<WeaponUpgradePanel>().SetCloseDelegate(OnCloseUpgradePopup);
			obj.GetComponent<WeaponUpgradePanel>().UpdatePanel( characterSrl, selectedSlot );
			obj.GetComponent<UIPanel>().Refresh();
		}
	}

	/// <summary>
	/// Runs when the upgrade panel closes and redraws the inventory list through
	/// UpdateWeaponListLastType.
	/// </summary>
	public void OnCloseUpgradePopup()
	{
		// 강화 후 인벤토리 정보 갱신
		weaponManagerPanel.listView.UpdateWeaponListLastType();
	}
	
	
	// 해제버튼
	void OnReleaseButton()
	{
		// 장비 슬롯 선택 해제
		if (selectedSlot == null)
		{
			// Release works the opposite way to equip and sale: only slots below ListItem, the
			// equipped ones, go on, and inventory items return silently.
			CommonTools.MessageBox(Localization.instance.Get("WEAPONMNGITEM_MSG01"), UIPopupType.OK);
			return;
		}
		
		// 선택된 슬롯이 인벤토리인경우
		if (selectedSlot.slotType >= WeaponSlotType.ListItem)
			return;
		
		GameDB.WeaponInfo weaponInfo = selectedSlot.weapon.weaponInfo;
		if (weaponInfo == null)
		{
			CommonTools.MessageBox(Localization.instance.Get("WEAPONMNGITEM_MSG01"), UIPopupType.OK);
			return;
		}
		
		if (selectedSlot.weapon == null)
		{
			CommonTools.MessageBox(Localization.instance.Get("WEAPONMNGITEM_MSG01"), UIPopupType.OK);
			return;
		}
	
		
		// A strengthened weapon (grade above 0) needs a yes/no answer through OnClosePopupRelease
		// first; an unstrengthened one is released at once.
		if (selectedSlot.weapon.strengthGrade > 0)
		{
			// 메세지 표시 [경고] 강화를 한적이 있으면 강화수치가 초기화 됩니다. 해제 하시겠습니까?
			CommonTools.MessageBox(Localization.instance.Get("WEAPONMNGITEM_MSG11"), UIPopupType.YN, OnClosePopupRelease);
		}
		else
		{
			StartCoroutine(NetworkManager.instance.RequestReleaaseWeapon(equipWeaponMain.character.characterSerial, 
				selectedSlot.weapon.id, OnReleaseWeaponResult))	;
		}
	}
	
	public void OnClosePopupRelease(UIPopupState state)
	{
		if (state == UIPopupState.SUBMIT)
		{
			// 해제 요청
			StartCoroutine(NetworkManager.instance.RequestReleaaseWeapon(equipWeaponMain.character.characterSerial, 
				selectedSlot.weapon.id, OnReleaseWeaponResult))	;
		}
	}	
	
	// 해제 요청 결과
	void OnReleaseWeaponResult(Dictionary<string, object> result, string error)
	{
		// Errors leave everything unchanged.
		if (!string.IsNullOrEmpty(error))
		{
			return;
		}
		
		long characterSerial = Convert.ToInt64(result["CHARACTER_SRL"]);
		int weaponId = Convert.ToInt32(result["WEAPON_ID"]);
		
		// The screen updates only when UserDB also applies the release. The whole inventory list
		// is rebuilt because the weapon may need a new entry. Unlike equipping, a local failure
		// shows no message and plays no sound.
		if(UserDB.instance.ReleaseWeapon(characterSerial, weaponId))
		{
			equipWeaponMain.UpdateWeaponSlotPanel();
			
			selectedSlot = null;
			weaponInfo.UpdateWeaponInfo(null);
			
			weaponManagerPanel.UpdateWeaponList();
			
			equipWeaponMain.UpdateStatInfo(null);
			ChangeButtonStatus();
			
			// 부스트 포인트 연출
			CharacterHelper.PlayTeamPowerUpEffect(-10);
			
			BGMPlayer.PlayOneShot("EQUIP");
		}
	}
}
