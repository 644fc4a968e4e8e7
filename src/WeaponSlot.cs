using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One weapon slot, used both for a character's equip slots and for inventory list items; slotType
/// decides which badges, counts and checks apply.
/// </summary>
public class WeaponSlot : MonoBehaviour
{
	public WeaponSlotType slotType;
	
	// Controls
	public UITexture uiIcon;												// 무기 Icon	널일수있음
	public ClassGrade classGrade;											// 무기 클래스
	public UISprite uiBG;													// 무기 Icon BG
	public UISprite uiSlotTypeBG;											// 무기 슬롯 타입
	public UISprite uiSlotColorBG;											// 무기 색 BG
	public UISprite uiSlotRare;												// 무기 
	public UISprite uiSlotSelect;											// 무기 선택
	public UISprite uiInvenSelect;											// 무기 인벤 선택
	public UISprite uiClassIcon;											// 무기 클래스 타입
	public UILabel uiStrenghGrade;											// 무기 강화도
	public GameObject unusableIcon;											// 사용불가
	public UILabel uiCount;													// 보유무기 갯수

	/// <summary>
	/// Only shown as "xN" on list items when greater than zero.
	/// </summary>
	private int weaonCount = 0;												// 한개인지 0 여러개인지 보유갯수

	public UserDB.WeaponSlotData weapon = null;								// 슬롯정보

	public WeaponInfo weaponInfo;											// 무기슬롯 정보

	public WeaponSlotPanel weaponSlotPanel = null;							// 무기슬롯 총합 스크립

	private WeaponListView listView = null;									// 리스트 뷰

	private WeaponSelectManager selectManager = null;						// 셀렉트 매니져

	private bool selectedFlag = false;										// 습득무기 선택Flag

	private UserDBAlarm[] userDBAlarm;





	/// <summary>
	/// 초기화//
	/// </summary>
	void Awake()
	{
		// UpdateBG runs before the empty sprites are set so the slot type background matches
		// slotType from the first frame.
		UpdateBG();

		if (this.uiSlotRare != null) this.uiSlotRare.alpha = 0.0f;
		if (this.uiBG != null) this.uiBG.spriteName = "Slot_Empty_1";
		if (this.uiSlotColorBG != null) this.uiSlotColorBG.spriteName = "Slot_Empty_1";

		if (this.uiSlotTypeBG != null)
		{
			this.uiSlotTypeBG.MakePixelPerfect();
			this.uiSlotTypeBG.color = new Color32(79, 57, 43, 255);
		}
	}

	/// <summary>
	/// 시작//
	/// </summary>
	void Start()
	{
		this.listView = this.transform.parent.GetComponent<WeaponListView>();
	}

	/// <summary>
	/// 무기리스트 뷰 가져오기//
	/// </summary>

	WeaponListView GetListView()
	{
		// Falls back to the parent on each call while the cached view is unset, since this can run
		// before Start.
		if(	listView )
			return this.listView;

		return this.transform.parent.GetComponent<WeaponListView>();
	}

	/// <summary>
	/// 무기리스트 선택 매니져 가져오기//
	/// </summary>
	public WeaponSelectManager GetSelectManager()
	{
		if(	selectManager )
			return this.selectManager;

		// Looked up by object name; the result is cached only when found, so a missing manager is
		// searched for again next time.
		GameObject controlObject = GameObject.Find("WeaponSelectManager");

		if (controlObject != null)
		{
			this.selectManager = controlObject.GetComponent<WeaponSelectManager>();
			return this.selectManager;
		}

		return null;
	}

	/// <summary>
	/// 슬록 업데이트//
	/// </summary>
	public void UpdateSlotEquipedWeapon(UserDB.WeaponSlotData weapon, WeaponSlotPanel weaponeSlotPanel)
	{
		this.weaponSlotPanel = weaponeSlotPanel;

		this.UpdateSlot(weapon);
	}

	/// <summary>
	/// 슬록 상태 업데이트//
	/// </summary>
	public void UpdateStatus()
	{
		this.UpdateSlot(this.weapon);
	}

	/// <summary>
	/// 인벤토리 슬록 업데이트//
	/// </summary>
	public void UpdateInvenSlot(int weaponID, int Count)
	{
		this.slotType = WeaponSlotType.ListItem;
		this.weaonCount = Count;

		UpdateBG();

		this.UpdateSlot(weaponID);
	}

	/// <summary>
	/// 장착 슬록 업데이트//
	/// </summary>
	public void UpdateEquipSlot(int weaponID)
	{
		UpdateBG();

		this.UpdateSlot(weaponID);
	}

	/// <summary>
	/// 슬록 업데이트//	캐릭터 sturct 가 아닌 weaponID로 업데이트,  주로 기초정보들만 보여질때 사용됨, (장비 무기슬롯 , 착용슬롯 쪽은 strengh 가 안보여짐)
	/// </summary>
	public void UpdateSlot(int weaponID, int weaponStrength = 0)
	{
		if (weaponID > 0)
		{
			// info
			GameDB.WeaponInfo info = GameDB.instance.GetWeaponInfo(weaponID);

			if (info == null)
			{
				this.Clear();
				return;
			}

			// Builds slot data from the id alone, so the strength given here is shown but not
			// stored in this.weapon.
			this.weapon = new UserDB.WeaponSlotData(weaponID, 0);
			
			if (null != unusableIcon)
			{
				// CheckClassType reads this.weapon, so it must come after this.weapon is set.
				if (false == CheckClassType())
				{
					this.unusableIcon.SetActive(true);
				}
				else
				{
					this.unusableIcon.SetActive(false);
				}
			}

			// UI texture
			this.uiIcon.enabled = true;
			this.uiIcon.mainTexture = AssetBundleManager.instance.LoadWeaponIconAsset(info.img_name) as Texture;

			// UI Class Grade
			this.classGrade.gameObject.SetActive(true);
			this.classGrade.UpdateGrade(info.grade);
			this.uiSlotTypeBG.gameObject.SetActive(false);

			// The +N badge shows only for slot types up to ListItem in enum order.
			if (weaponStrength > 0 && (int) this.slotType <= (int) WeaponSlotType.ListItem)
				this.uiStrenghGrade.text = "+" + weaponStrength.ToString();		// Strengh Grade
			else this.uiStrenghGrade.text = string.Empty;

			if (null != uiCount)
			{
				if (this.slotType == WeaponSlotType.ListItem && this.weaonCount > 0)
				{
					uiCount.text = "x" + weaonCount.ToString();
				}
				else
				{
					uiCount.text = string.Empty;
				}
			}

			// UI Class Type
			this.uiClassIcon.enabled = true;
			this.uiClassIcon.spriteName = WeaponHelper.GetClassIcon(info.class_type);
			if (uiClassIcon.spriteName == string.Empty) this.uiClassIcon.enabled = false;

			// UI Slot Rare
			if (this.uiSlotRare != null)
			{
				if (info.IsHighTier())
				{
					this.uiSlotRare.alpha = 1.0f;

					// The rare glow only pulses on equip slots up to Accessory; list items get a
					// steady glow.
					if( this.slotType <= WeaponSlotType.Accessory )
						uiSlotRare.GetComponent<TweenAlpha>().enabled = true;
				}
				else
				{
					this.uiSlotRare.alpha = 0.0f;
					uiSlotRare.GetComponent<TweenAlpha>().enabled = false;
				}
			}

			// 새로운 무기 출력만 무기리스트 창에서 보여집니다 
			if (this.slotType == WeaponSlotType.ListItem)
			{
				if (UserDB.instance.IsNewWeapon(weaponID)) SetVisibleNewMark(true);
				else SetVisibleNewMark(false);
			}
			else
			{
				SetVisibleNewMark(false);
			}
		}
		else
		{
			// Device Icon
			this.uiIcon.enabled = false;
			this.uiClassIcon.enabled = false;
			this.classGrade.gameObject.SetActive(false);
			this.uiBG.color = new Color32(255, 255, 255, 255);
			this.uiStrenghGrade.text = string.Empty;
			if (this.uiCount != null) this.uiCount.text = string.Empty;
			if (this.uiSlotRare != null)
			{
				this.uiSlotRare.alpha = 0.0f;
				uiSlotRare.GetComponent<TweenAlpha>().enabled = false;
			}

			// Empty equip slots show their type background, while list and display slots stay
			// blank.
			if ((int) slotType <= (int) WeaponSlotType.Attack ||
				slotType == WeaponSlotType.Defense ||
				slotType == WeaponSlotType.Accessory ||
				slotType == WeaponSlotType.RuneStone)
				this.uiSlotTypeBG.gameObject.SetActive(true);
			else this.uiSlotTypeBG.gameObject.SetActive(false);

			SetVisibleNewMark(false);
		}
	}

	/// <summary>
	/// 슬록 업데이트//  캐릭터 sturct.weapon
	/// </summary>
	public void UpdateSlot(UserDB.WeaponSlotData weapon)
	{
		this.weapon = weapon;

		// 리스트 처음 무기 보유 유저체크 
		if ( null != this.weaponSlotPanel )
		{
			// Resets alarms for the panel's character before drawing, even when the new weapon is
			// null.
			this.UpdateAlarm( this.weaponSlotPanel.equipWeaponMain.character.characterSerial );
		}

		if (weapon != null)
		{
			GameDB.WeaponInfo info = weapon.weaponInfo;

			// With slot data but no weapon info the previous visuals are left as they were.
			if (info == null)
			{
				return;
			}

			if (null != unusableIcon)
			{
				if (false == CheckClassType())
				{
					this.unusableIcon.SetActive(true);
				}
				else
				{
					this.unusableIcon.SetActive(false);
				}
			}

			// UI texture
			this.uiIcon.enabled = true;
			this.uiIcon.mainTexture = AssetBundleManager.instance.LoadWeaponIconAsset(info.img_name) as Texture;

			// UI Class Grade
			this.classGrade.gameObject.SetActive(true);
			this.classGrade.UpdateGrade(info.grade);
			this.uiSlotTypeBG.gameObject.SetActive(false);

			if (weapon.strengthGrade > 0)
				this.uiStrenghGrade.text = "+" + weapon.strengthGrade.ToString();		// Strengh Grade
			else this.uiStrenghGrade.text = string.Empty;

			if (null != uiCount)
			{
				if (this.slotType == WeaponSlotType.ListItem && this.weaonCount > 0)
				{
					uiCount.text = "x" + weaonCount.ToString();
				}
				else
				{
					uiCount.text = string.Empty;
				}
			}

			// UI Class Type
			this.uiClassIcon.enabled = true;
			this.uiClassIcon.spriteName = WeaponHelper.GetClassIcon(info.class_type);
			if (uiClassIcon.spriteName == string.Empty) this.uiClassIcon.enabled = false;

			// UI Slot Rare
			if (this.uiSlotRare != null)
			{
				// The rare tween is stopped first so a glow started by the id-based update does
				// not keep running.
				this.uiSlotRare.GetComponent<TweenAlpha>().enabled = false;

				if (info.IsHighTier())
				{
					this.uiSlotRare.alpha = 1.0f;
				}
				else
				{
					this.uiSlotRare.alpha = 0.0f;
				}
			}

			// 새로운 무기 출력만 무기리스트 창에서 보여집니다 
			if (this.slotType == WeaponSlotType.ListItem)
			{
				if (UserDB.instance.IsNewWeapon(weapon.id)) SetVisibleNewMark(true);
				else SetVisibleNewMark(false);
			}
			else
			{
				SetVisibleNewMark(false);
			}
		}
		else
		{
			// Device Icon
			this.uiIcon.enabled = false;
			this.uiClassIcon.enabled = false;
			this.classGrade.gameObject.SetActive(false);
			this.uiBG.color = new Color32(255, 255, 255, 255);
			this.uiStrenghGrade.text = string.Empty;
			if (this.uiCount != null) this.uiCount.text = string.Empty;
			if (this.uiSlotRare != null)
			{
				this.uiSlotRare.alpha = 0.0f;
				uiSlotRare.GetComponent<TweenAlpha>().enabled = false;
			}

			if ((int) slotType <= (int) WeaponSlotType.Attack ||
				slotType == WeaponSlotType.Defense ||
				slotType == WeaponSlotType.Accessory ||
				slotType == WeaponSlotType.RuneStone)
				this.uiSlotTypeBG.gameObject.SetActive(true);
			else this.uiSlotTypeBG.gameObject.SetActive(false);

			SetVisibleNewMark(false);
		}
	}

	/// <summary>
	/// 착용무기 타입 체크//특정 케릭터의 무기슬롯타입 과 습득무기의 무기슬롯타입이 같은지 체크//
	/// </summary>
	public bool CheckClassType()
	{		
		// 무기리스트 상태, 획득무기목록만 클래스 체크 (장비창에서의 체크는 무의미하다.)
		if (this.slotType == WeaponSlotType.ListItem)
		{
			BoxCollider box = this.gameObject.collider as BoxCollider;

			if (box != null) box.size = new Vector3(109, 114, 1);

			if (GetListView() != null)
			{
				int listViewClassType = (int) this.GetListView().equipWeaponMain.character.characterInfo.classType;

				// A weapon class of -1 fits every character class.
				if (listViewClassType != this.weapon.weaponInfo.class_type && this.weapon.weaponInfo.class_type != -1)
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// 착용무기 타입 체크//특정 케릭터의 캐릭터등급과 습득무기의 착용가능 케릭터등급보다 높은지 체크//
	/// </summary>
	public bool CheckClassGrade()
	{		
		// 무기리스트 상태, 획득무기목록만 클래스 체크 (장비창에서의 체크는 무의미하다.)
		if(	this.slotType == WeaponSlotType.ListItem )
		{
			BoxCollider box = this.gameObject.collider as BoxCollider;

			if (box != null) box.size = new Vector3(109, 114, 1);

			if (GetListView() != null)
			{
				int charGrade = this.GetListView().equipWeaponMain.character.grade;

				// Fails when the character's grade is below the weapon's grade.
				if (charGrade < this.weapon.weaponInfo.grade)
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// 착용무기 타입 체크//특정 케릭터의 초월강화치와 습득무기 착용가능 초월강화치보다 높은지 체크//
	/// </summary>
	public bool CheckStrengthType()
	{		
		// 무기리스트 상태, 획득무기목록만 클래스 체크 (장비창에서의 체크는 무의미하다.)
		if(	this.slotType == WeaponSlotType.ListItem )
		{
			BoxCollider box = this.gameObject.collider as BoxCollider;

			if (box != null) box.size = new Vector3(109, 114, 1);

			if (GetListView() != null)
			{
				int strengthGrade =  this.GetListView().equipWeaponMain.character.strengthGrade;

				if (strengthGrade < this.weapon.weaponInfo.character_strength_grade)
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// 주무기의 등급이 해금슬롯에서 요구하는 주무기의 등급만큼 되는지
	/// </summary>
	public bool CheckEquipWeaponGrade()
	{
		// 무기리스트 상태, 획득무기목록만 클래스 체크 (장비창에서의 체크는 무의미하다.)
		if( slotType == WeaponSlotType.ListItem )
		{
			BoxCollider box = this.gameObject.collider as BoxCollider;

			if (box != null)
			{
				box.size = new Vector3(109, 114, 1);
			}
			
			if (GetListView() != null)
			{
				// A condition of zero or less means the weapon puts no demand on the weapon
				// already in its slot.
				if (weapon.weaponInfo.slot_weapon_grade_condition <= 0)		// 주 무기 등급 체크를 위한 조건이 필요없는 경우
				{
					return true;
				}

				// The equipped weapon compared is the one in the slot this weapon would take,
				// given by its slot_type.
				UserDB.WeaponSlotData equipMain = GetListView().equipWeaponMain.character.weaponSlot.GetEquipWeaponData((WeaponSlotType) weapon.weaponInfo.slot_type);

				// If that slot is empty the condition cannot be met.
				if (equipMain == null)
				{
					return false;
				}

				if (equipMain.weaponInfo.grade < weapon.weaponInfo.slot_weapon_grade_condition)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// 부무기의 강화도 여부에 따라 장비 가능 여부
	/// </summary>
	public bool CheckEquipWeaponStrengthGrade()
	{
		// 무기리스트 상태, 획득무기목록만 클래스 체크 (장비창에서의 체크는 무의미하다.)
		if(	slotType == WeaponSlotType.ListItem )
		{
			BoxCollider box = this.gameObject.collider as BoxCollider;
			
			if (box != null)
			{
				box.size = new Vector3(109, 114, 1);
			}
			
			if (GetListView() != null)
			{
				if (weapon.weaponInfo.slot_weapon_strength_condition <= 0)		// 주 무기 강화조건을 체크하기 위한 조건이 필요없는 경우
				{
					return true;
				}
				
				UserDB.WeaponSlotData equipMain = GetListView().equipWeaponMain.character.weaponSlot.GetEquipWeaponData((WeaponSlotType) weapon.weaponInfo.slot_type);

				if (equipMain == null)
				{
					return false;
				}
				
				if (equipMain.strengthGrade < weapon.weaponInfo.slot_weapon_strength_condition )
				{
					return false;
				}
			}
		}
		return true;
	}
	
	/// <summary>
	/// 배경 업데이트//
	/// </summary>
	private void UpdateBG()
	{
		// Relies on enum order: every type from ListItem upward is treated as a list slot.
		if (this.slotType >= WeaponSlotType.ListItem) 			// Weapon List
		{
			this.uiSlotTypeBG.gameObject.SetActive(false);
		}
		else  													// Character Weapon Equip Slot
		{
			this.uiSlotTypeBG.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// 클릭되었을때 //
	/// </summary>
	void OnClick()
	{
		// Empty slots and slots with no select manager ignore clicks, and tutorial progress is not
		// checked either.
		if (weapon == null) return;
		if (weapon.id <= 0) return;
		if (GetSelectManager() == null) return;

		// 선택처리
		if (this.slotType != WeaponSlotType.Display)
		{
			if (this.selectedFlag == false)
			{
				Select();
			}
			else
			{
				Release();
			}

			// Passes the panel's character serial when the slot belongs to a character's panel.
			if ((null != this.weaponSlotPanel)) this.GetSelectManager().SelectSlot(this, this.selectedFlag, this.weaponSlotPanel.equipWeaponMain.character.characterSerial);
			else this.GetSelectManager().SelectSlot(this, this.selectedFlag);
		}

		if( FETutorial.IsActive() ) FETutorial.inst.ClearCheck(TutorialData.ClearCheckTiming.SelectEquipWeapon);
		if (ConditionalTutorialController.IsActive()) ConditionalTutorialController.inst.ClearCheck(TutorialData.ClearCheckTiming.SelectWeaponType);
	}

	/// <summary>
	/// 선택//
	/// </summary>
	public void Select()
	{
		this.selectedFlag = true;
		this.uiSlotSelect.gameObject.SetActive(this.selectedFlag);
	}

	/// <summary>
	/// 선택풀기
	/// </summary>
	public void Release()
	{
		this.selectedFlag = false;
		this.uiBG.color = new Color32(255, 255, 255, 255);
		this.uiSlotSelect.gameObject.SetActive(this.selectedFlag);
	}

	/// <summary>
	/// 현재 선택중인 슬롯 타입이라면 선택풀지 말고 유지합니다.
	/// </summary>
	public void SelectedWeaponSlotType(WeaponSlot selectedSlot)
	{
		// Keeps this slot selected when its type matches the slot type of the newly selected
		// weapon; selectedSlot must hold weapon info.
		if((int)this.slotType == selectedSlot.weapon.weaponInfo.slot_type)
		{
			return;
		}

		this.Release();
	}
	
	/// <summary>
	/// New마크 표시 여부//
	/// </summary>
	private void SetVisibleNewMark(bool flag)
	{
		// The new mark is optional; slots without a "newMark" child are skipped.
		Transform newMark = this.transform.FindChild("newMark");

		if (newMark != null)
		{
			newMark.gameObject.SetActive(flag);
		}
	}	
	
	/// <summary>
	/// 클리어//
	/// </summary>
	private void Clear()
	{
		// Device Icon
		this.uiIcon.enabled = false;
		this.uiClassIcon.enabled = false;
		this.classGrade.gameObject.SetActive(false);
		this.uiBG.color = new Color32(255, 255, 255, 255);
		this.uiStrenghGrade.text = string.Empty;

		if (this.uiCount != null) this.uiCount.text = string.Empty;
		
		if (this.uiSlotRare != null)
		{
			this.uiSlotRare.alpha = 0.0f;
			this.uiSlotRare.GetComponent<TweenAlpha>().enabled = false;
		}

		if ((int) slotType <= (int) WeaponSlotType.Attack ||
		    slotType == WeaponSlotType.Defense ||
		    slotType == WeaponSlotType.Accessory ||
		    slotType == WeaponSlotType.RuneStone)
			this.uiSlotTypeBG.gameObject.SetActive(true);
		else this.uiSlotTypeBG.gameObject.SetActive(false);

		SetVisibleNewMark(false);
	}
	

	/// <summary>
	/// 폐기//
	/// </summary>
	public void SetBlackAlpha(bool Flag)
	{
		Transform blackAlpha = this.transform.FindChild("BlackAlpha");
		
		if (blackAlpha == null)
		{
			return;
		}
		
		blackAlpha.gameObject.SetActive(Flag);
	}	

	/// <summary>
	/// 리스트 처음 오픈햇늕지 체크// 
	/// </summary>
	private void UpdateAlarm(long charSrl)
	{
		// Resets every alarm under the same parent, then refreshes the alarm on all equip
		// character slots in the scene.
		userDBAlarm = transform.parent.GetComponentsInChildren<UserDBAlarm>();
		
		if(userDBAlarm != null)
		{
			foreach(UserDBAlarm a in userDBAlarm)
				a.resetAlarm( charSrl );

			// 장비창 표시 업데이트
			{
				EquipCharacterSlot[] list = GameObject.FindObjectsOfType<EquipCharacterSlot>();
				foreach(EquipCharacterSlot item in list)
					item.UpdateAlarm( item.characterSrl );
			}
		}
	}

}
