/*
 * Runs the unit management screen: an inventory list of owned characters and a team arrangement
 * panel whose slots hold character serials. Clicking an inventory item or a filled slot stores
 * that character in lastSelectedCharacterSrl and opens CharacterInfoUI. The panel's arrange button
 * turns on the select cursor, and a slot click then moves, swaps or places the stored character
 * through UserDB. It refreshes both views and sends the layout to the server only if it changed.
 * The inventory scroll value is saved before that refresh and written back once in the next
 * LateUpdate through MemPlayerPrefs keys.
 */
using UnityEngine;

public class UnitManagerScene : MonoBehaviour
{
	public UITexture bg;
	public UnitInventory unitInventory;
	public UnitArrangeUI unitArrangeUI;
	public CharacterInfoUI characterInfoUItemplate;

	private long lastSelectedCharacterSrl;

	/// <summary>
	/// Start reads this key and deletes it, so the next start of this scene opens that character's
	/// info panel straight away.
	/// </summary>
	public static void SetOpendCharacterSrl(long charSrl)
	{
		MemPlayerPrefs.instance.SetInt64("UnitManager.OpenCharacterSrl", charSrl);
	}

	void Awake()
	{
		instance = this;
		// Runs in Awake, so first-time unlock popups are raised before Start sets up the inventory
		// and arrangement panel.
		DisplayUnitArrangeMsgBox();
	}

	void Start()
	{
		bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("mainmenu_0") as Texture;

		// inventory
		UnitInventory.ActivationOption activationOption = UnitInventory.ActivationOption.SingleSelect;
		UnitInventory.UnitFilter unitFilter;
		unitFilter = 0;

		unitInventory.Initialize(activationOption, unitFilter);
		unitInventory.SetItemClickDelegate(OnUnitInvenItemClick);

		// arrange
		unitArrangeUI.openCharacterInfoUIDelegate = OnArrangeSlotItemClick;
		unitArrangeUI.arrangeCharacterDelegate = OnArrangeSelectCursorClick;

		// TutorialUnitArrange
		long charSrl = MemPlayerPrefs.instance.GetInt64("UnitManager.OpenCharacterSrl", 0);
		if (charSrl > 0)
		{
			MemPlayerPrefs.instance.DeleteKey("UnitManager.OpenCharacterSrl");
			CharacterInfoUI.Show(UserDB.instance.GetUserOwnedCharacter(charSrl), true, 
			                     OnCharacterInfoReleaseButtonClick, OnCharacterInfoArrangeButtonClick);
			this.lastSelectedCharacterSrl = charSrl;
		}

		if (FETutorial.IsActive())
		{
			int tutorialID = UserDB.instance.GetCurrentTutorialID();
			// If no tutorial starts for the current tutorial ID, the tutorial component is
			// disabled.
			if (FETutorial.inst.StartTutorial(tutorialID) == false)
				FETutorial.inst.enabled = false;
		}
	}

	void LateUpdate()
	{
		//처치 4159- 3. 서브캐릭터 변경시 스크롤 위치 못잡는 버그
		int restoreScroll = MemPlayerPrefs.instance.GetInt("prevScroll");
		// prevScroll is set to 1 only at the end of OnArrangeSelectCursorClick, so the saved
		// scroll value is written back in the LateUpdate that follows a slot change.
		if (restoreScroll != 0)
		{
			GameObject scrollBar = GameObject.Find("UnitInventoryUI");
			if (scrollBar != null )
			{
				UIScrollBar slider = scrollBar.transform.FindChild("Scroll Bar").GetComponent<UIScrollBar>();
				if (slider != null)
				{
					slider.scrollValue = MemPlayerPrefs.instance.GetFloat("CharInfoUIScrollNowPosY");
				}
			}
			//한번만 스크롤 복원
			MemPlayerPrefs.instance.SetInt("prevScroll", 0);
		}
	}

	public void OnUnitInvenItemClick(UnitInventory.ItemData itemData)
	{
		long charSrl = itemData.characterSerial;
		this.lastSelectedCharacterSrl = charSrl;

		CharacterInfoUI.Show(UserDB.instance.GetUserOwnedCharacter(charSrl), 
			true, OnCharacterInfoReleaseButtonClick, OnCharacterInfoArrangeButtonClick);

		unitArrangeUI.ActiveSelectCursor(false);
	}

	public void OnArrangeSlotItemClick(int slotIdx)
	{
		UnitArrangeSlotItem slotItem = unitArrangeUI.GetArrangeSlotItem(slotIdx);
		// A serial of 0 or less marks an empty slot, which gets a warning instead of the info
		// panel.
		if ( slotItem.characterSrl > 0 )
		{
			this.lastSelectedCharacterSrl = slotItem.characterSrl;
			CharacterInfoUI.Show(UserDB.instance.GetUserOwnedCharacter(slotItem.characterSrl), 
			                     true, OnCharacterInfoReleaseButtonClick, OnCharacterInfoArrangeButtonClick);
		}
		else
		{
			CommonTools.ShortWarningMsg(Localization.instance.Get("UNITMANAGERSCENE_MSG02"), Input.mousePosition);
		}
	}

	public void OnArrangeSelectCursorClick(int slotIdx)
	{
		// Nothing happens unless the slot group of UserDB.activeUnit is released.
		if (false == UserDB.instance.IsReleaseUnitSlot(UserDB.instance.activeUnit))
		{
			return;
		}

		UnitInventory.ItemData itemData = unitInventory.GetInvenItemData(lastSelectedCharacterSrl);
		UnitArrangeSlotItem slotItem = unitArrangeUI.GetArrangeSlotItem(slotIdx);
		
		// Layout snapshot taken before any change; it is compared with a new serialization at the
		// end to decide whether a server request is needed.
		string strSlotMemCheck = UserDB.instance.CharacterSlotSerialize();
		// active unit & OccupiedSlotItem -> exchange 
		if( itemData.isActiveArranged && slotItem.characterSrl > 0 )
		{
			// Read before the removals, because after RemovePartyByCharacterSerial the selected
			// character has no slot to look up. Example: the selected character is in slot 1 and
			// slot 3 holds B; both are removed, the selected one goes into 3 and B into 1.
			int currentSlotId = UserDB.instance.GetSlotIDByCharacterSrl(this.lastSelectedCharacterSrl);
			UserDB.instance.RemovePartyByCharacterSerial(slotItem.characterSrl);
			UserDB.instance.RemovePartyByCharacterSerial(this.lastSelectedCharacterSrl);
			UserDB.instance.SetCharacterSerialInParty(slotIdx, this.lastSelectedCharacterSrl);
			UserDB.instance.SetCharacterSerialInParty(currentSlotId, slotItem.characterSrl);
		}
		// unactive unit & OccupiedSlotItem -> OccupiedSlotItem release -> set unit active 
		else if( false == itemData.isActiveArranged && slotItem.characterSrl > 0 )
		{
			UserDB.instance.RemovePartyByCharacterSerial(slotItem.characterSrl);
			UserDB.instance.SetCharacterSerialInParty(slotIdx, this.lastSelectedCharacterSrl);
		}
		// active unit & EmptySlotItem -> set unit unactive 
		else if( itemData.isActiveArranged && slotItem.characterSrl <= 0 )
		{
			int currentSlotId = UserDB.instance.GetSlotIDByCharacterSrl(this.lastSelectedCharacterSrl);
			// A slot id of 0 or less leaves the party unchanged, but the refresh code below still
			// runs and the snapshot comparison then skips the request.
			if (currentSlotId <= 0)
			{
				// 이동 전 슬롯이 잠겨 있음
				Vector2 pos = Input.mousePosition;
				CommonTools.ShortWarningMsg(Localization.instance.Get("UNITMANAGERSCENE_MSG01"), pos);
			}
			else
			{
				//널 슬롯 체크 방어
				UserDB.instance.RemovePartyByCharacterSerial(this.lastSelectedCharacterSrl);
				UserDB.instance.SetCharacterSerialInParty(slotIdx, this.lastSelectedCharacterSrl);
			}
		}
		// unactive unit & EmptySlotItem -> set unit active
		else
		{
			// An inactive character dropped on an empty slot is placed without removing anyone.
			UserDB.instance.SetCharacterSerialInParty(slotIdx, this.lastSelectedCharacterSrl);
		}
		//처치 4159- 3. 서브캐릭터 변경시 스크롤 위치 못잡는 버그
		GameObject scrollBar = GameObject.Find("UnitInventoryUI");
		//참조 에러 방어
		if (scrollBar != null)
		{
			UIScrollBar slider = scrollBar.transform.FindChild("Scroll Bar").GetComponent<UIScrollBar>(); 
			float nowScrollPos = slider.scrollValue;
			MemPlayerPrefs.instance.SetFloat("CharInfoUIScrollNowPosY", nowScrollPos);
		}
		
		// Both characters are refreshed: the one displaced from the target slot (a serial of 0 or
		// less if the slot was empty) and the selected one.
		unitInventory.RefreshInvenItem(slotItem.characterSrl);
		unitInventory.RefreshInvenItem(this.lastSelectedCharacterSrl);
		unitInventory.Refresh(true);
		unitArrangeUI.Refresh();
		CharacterInfoUI.Close();
		unitArrangeUI.ActiveSelectCursor(false);
		string strSlot = UserDB.instance.CharacterSlotSerialize();
		// Only a changed layout is sent. Example: the locked-slot case above leaves both strings
		// equal, so no request is made.
		if ( strSlotMemCheck != strSlot )
		{
			StartCoroutine(NetworkManager.instance.RequestSetUserCharacterSlotInfo(UserDB.instance.activeUnit,  UserDB.instance.GetCharacterSlotInfo(),
				                                                                       UserDB.instance.OnSetUserCharacterSlotInfoResult));
		}
		unitArrangeUI.UpdateTeamGrade();
		
		//처치 4159- 3. 서브캐릭터 변경시 스크롤 위치 못잡는 버그
		MemPlayerPrefs.instance.SetInt("prevScroll", 1);
	}

	public void OnCharacterInfoArrangeButtonClick(long charSrl)
	{
		CharacterInfoUI.Close();

		// 편성 커서를 띄운다.
		unitArrangeUI.ActiveSelectCursor(true);
	}

	public void OnCharacterInfoReleaseButtonClick(long charSrl)
	{
		// Unlike the arrange path, release always sends the slot layout without comparing it
		// first.
		UserDB.instance.RemovePartyByCharacterSerial(charSrl);

		unitInventory.RefreshInvenItem(charSrl);
		unitInventory.Refresh(true);

		unitArrangeUI.Refresh();

		CharacterInfoUI.Close();
		unitArrangeUI.UpdateTeamGrade();
		StartCoroutine(NetworkManager.instance.RequestSetUserCharacterSlotInfo(UserDB.instance.activeUnit, UserDB.instance.GetCharacterSlotInfo(), 
			UserDB.instance.OnSetUserCharacterSlotInfoResult));
	}

	private void DisplayUnitArrangeMsgBox()
	{
		// Each flag is set to 1 the first time its popup is shown, so each unlock message appears
		// only while its flag is still 0.
		const string UNIT_2_OPEN_FIRST_ENTER = "Unit_2_Open_Msg";
		const string UNIT_3_OPEN_FIRST_ENTER = "Unit_3_Open_Msg";

		// 2 unit team panel open
		if (UserDB.instance.IsReleaseUnitSlot(1))
		{
			int unit2FirstVisit = PlayerPrefsWrapper.GetInt(UNIT_2_OPEN_FIRST_ENTER, 0);
			if (unit2FirstVisit == 0)
			{
				PlayerPrefsWrapper.SetInt(UNIT_2_OPEN_FIRST_ENTER, 1);
				CommonTools.MessageBox(Localization.instance.Get("UNIT_2_OPEN_MSG"), UIPopupType.OK, null, null);
			}
		}

		// 3 unit team panel open
		if (UserDB.instance.IsReleaseUnitSlot(2))
		{
			int unit3FirstVisit = PlayerPrefsWrapper.GetInt(UNIT_3_OPEN_FIRST_ENTER, 0);
			if (unit3FirstVisit == 0)
			{
				PlayerPrefsWrapper.SetInt(UNIT_3_OPEN_FIRST_ENTER, 1);
				CommonTools.MessageBox(Localization.instance.Get("UNIT_3_OPEN_MSG"), UIPopupType.OK, null, null);
			}
		}
	}

	public void OnOpenIllustBookScene()
	{
		CommonTools.LoadLevel("IllustBook", true, false);		// 일러스트 북 사운드나 배경 유지 할 시 
	}
	public static UnitManagerScene instance;
}
