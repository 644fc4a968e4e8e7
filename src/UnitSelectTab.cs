/*
 * Team tab control for three teams, indices 0 to 2. Awake wires every child tab button and selects
 * the team stored in UserDB for the current mode. A click on an unlocked team either updates the
 * weapon panels locally or locks NGUI input and asks the server to set the active, defense or
 * arena defense team. The matching result callback stores the team, reloads slot info and
 * refreshes the linked arrangement, inventory or scene panel. It then reselects the team and
 * unlocks input. Grade and power labels are recomputed on each selection.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UnitSelectTab : MonoBehaviour
{
	public enum TabMode
	{
		MgrType = 0,
		SmallType = 1,
		DefenseType = 2,
		WeaponType = 3,
		ArenaDefenseType = 4,
	}

	/// <summary>
	/// Index of the team shown as selected, set by clicks before the server replies and by
	/// SelectButton(int).
	/// </summary>
	public int selectedUnitIndex = 0;
	
	public TabMode tabMode = TabMode.SmallType;
	public Color32 selectColor = new Color32( 255, 255, 255, 255 );
	public Color32 unSelectColor = new Color32( 194, 149, 124, 255 );
	
	public UnitArrangeUI unitArrangeUI;
	public UnitInventory unitInventory;
	public PVPWarBaseSelectScene pvpWarBaseSelectScene;
	public EquipWeaponPanel equipWeaponPanel;
	/// <summary>
	/// Optional labels found under "Rank" in Awake. They stay null when absent, and UpdateTeamGrade
	/// then skips them.
	/// </summary>
	UILabel labelTeamPower = null;
	UILabel labelTeamGrade = null;
	
	GameObject selectedButton = null;

	
	void Awake()
	{
		Transform LabelTeamGrade = transform.Find("Rank/LabelTeamGrade");
		Transform LabelTeamPowerNm = transform.Find("Rank/LabelTeamPower");

		if (null != LabelTeamGrade)
		{
			labelTeamGrade = LabelTeamGrade.GetComponent<UILabel>();
		}

		if (null != LabelTeamPowerNm)
		{
			labelTeamPower = LabelTeamPowerNm.GetComponent<UILabel>();
		}

		// Passing true includes inactive buttons, so hidden tabs are wired too.
		UnitSelectTabButton[] buttons = GetComponentsInChildren<UnitSelectTabButton>(true);
		foreach(UnitSelectTabButton button in buttons)
		{
			UIEventListener.Get( button.gameObject).onClick += OnTabButtonClick;
		}

		if( tabMode == TabMode.DefenseType )
		{
			SelectButton( UserDB.instance.defenseUnit );
		}
		else if( tabMode == TabMode.ArenaDefenseType )
		{
			SelectButton( UserDB.instance.arenaUserInfo.defenseUnit );
		}
		else
		{
			SelectButton( UserDB.instance.activeUnit );
		}
	}
	
	void OnTabButtonClick(GameObject sender)
	{
		UnitSelectTabButton button = sender.GetComponent<UnitSelectTabButton>();

		// Locked teams 1 and 2 show a red message naming the PvE base whose clear unlocks them,
		// read from balance settings. Any other locked index returns silently.
		if(!UserDB.instance.IsReleaseUnitSlot( button.unitIndex ))
		{
			if(button.unitIndex == 1 )
			{
				// 팀 2를 사용하려면 [%@]지역에서 Stage를 클리어 해야 합니다.
				string messageText = CommonTools.redColorStr + 
					GameDB.instance.GetPvEBaseInfo(GameDB.instance.GetBalanceSettingValue("unitslot_open_1")).name + 
						Localization.instance.Get("MENUCOUNTALARM_MSG01");

				CommonTools.MessageBox( messageText );
			}
			else if(button.unitIndex == 2 )
			{
				string messageText = CommonTools.redColorStr + 
					GameDB.instance.GetPvEBaseInfo(GameDB.instance.GetBalanceSettingValue("unitslot_open_2")).name + 
						Localization.instance.Get("MENUCOUNTALARM_MSG01");

				CommonTools.MessageBox( messageText );
			}
			return;
		}

		selectedUnitIndex = button.unitIndex;

		// Weapon mode changes only local panels and sends no request. It updates the character
		// list for the team and the main weapon view for its first slotted character, if there is
		// one, then selects the first list entry.
		if( tabMode == TabMode.WeaponType )
		{
			if( equipWeaponPanel != null )
			{
				equipWeaponPanel.equipCharacterPanel.UpdateCharacterList( selectedUnitIndex );
				UserDB.UserOwnedCharacter character = UserDB.instance.GetFirstCharacterInSlots( selectedUnitIndex );
				if( character != null )
				{
					equipWeaponPanel.equipWeaponMain.UpdateEquipWeaponMain( character );
				}
								
				equipWeaponPanel.equipCharacterPanel.equipCharacterList.SelectSlotByIndex( 0 );
			}
			
			UpdateButtonStatus();
			return;
		}

		// In each server mode input is locked before the request and unlocked at the end of the
		// matching result callback, whether or not the request failed.
		if( tabMode == TabMode.DefenseType )
		{
			// 방어팀 선택.
			CommonTools.LockInputForNGUI();
			StartCoroutine(NetworkManager.instance.RequestSetUserDefenseUnit(selectedUnitIndex, OnSetUserDefenseUnitResult));
		}
		else if( tabMode == TabMode.ArenaDefenseType )
		{
			// 방어팀 선택.
			CommonTools.LockInputForNGUI();
			StartCoroutine(NetworkManager.instance.RequestSetArenaDefenseUnit(selectedUnitIndex, OnSetArenaDefenseUnitResult));
		}
		else
		{
			// 전투팀 선택.
			CommonTools.LockInputForNGUI();
			StartCoroutine(NetworkManager.instance.RequestSetUserActiveUnit(selectedUnitIndex, OnSetUserActiveUnitResult));
		}
	}
	
	public void OnSetUserActiveUnitResult(Dictionary<string, object> result, string error)
	{
		if( error == null )
		{
			// The clicked index is stored first. If the reply carries ACTIVE_UNIT, that value
			// overrides both the cache and selectedUnitIndex, so a click on team 2 answered with
			// ACTIVE_UNIT 0 selects team 0.
			UserDB.instance.activeUnit = this.selectedUnitIndex;
			if(unitArrangeUI == null)
			{
				unitArrangeUI = NGUITools.FindInParents<UnitArrangeUI>(gameObject);
			}
			
			if(result.ContainsKey("ACTIVE_UNIT"))
			{
				int nowUnit = Convert.ToInt32(result["ACTIVE_UNIT"]);
				UserDB.instance.activeUnit = this.selectedUnitIndex = nowUnit;
			}

			// Slot info must be reloaded before the refreshes below, since they read slot lists
			// from UserDB.
			UserDB.instance.LoadUserCharacterSlotInfo( result["SLOT_INFO"] as List<object> );
			
			if( tabMode == TabMode.SmallType && unitArrangeUI != null )
			{
				unitArrangeUI.Refresh();
			}
			
			// mgr 일때는 slot과 inventory 둘다 갱신해준다
			if( tabMode == TabMode.MgrType && unitArrangeUI != null )
			{
				unitArrangeUI.Refresh();
				RefreshInvenItem();
			}
			
			if( tabMode == TabMode.DefenseType && pvpWarBaseSelectScene!=null )
			{
				pvpWarBaseSelectScene.RefreshUnit();
			}
			
			SelectButton(selectedUnitIndex);
		}
		
		CommonTools.UnlockInputForNGUI();
	}
	
	public void OnSetUserDefenseUnitResult(Dictionary<string, object> result, string error)
	{
		if( error == null )
		{
			// No index is read back from this reply, so the clicked index is stored as is.
			UserDB.instance.defenseUnit = this.selectedUnitIndex;
			UserDB.instance.LoadUserCharacterSlotInfo( result["SLOT_INFO"] as List<object> );
			
			if( tabMode == TabMode.SmallType && unitArrangeUI != null )
			{
				unitArrangeUI.Refresh();
			}
			
			// mgr 일때는 slot과 inventory 둘다 갱신해준다
			if( tabMode == TabMode.MgrType && unitArrangeUI != null )
			{
				unitArrangeUI.Refresh();
				RefreshInvenItem();
			}
			
			if( tabMode == TabMode.DefenseType && pvpWarBaseSelectScene!=null )
			{
				pvpWarBaseSelectScene.RefreshUnit();
			}
			
			SelectButton(selectedUnitIndex);
		}
		
		CommonTools.UnlockInputForNGUI();
	}
	
	public void OnSetArenaDefenseUnitResult(Dictionary<string, object> result, string error)
	{
		if( error == null )
		{
			UserDB.instance.arenaUserInfo.defenseUnit = this.selectedUnitIndex;
			UserDB.instance.LoadUserCharacterSlotInfo( result["SLOT_INFO"] as List<object> );
			
			if( tabMode == TabMode.SmallType && unitArrangeUI != null )
			{
				unitArrangeUI.Refresh();
			}
			
			// mgr 일때는 slot과 inventory 둘다 갱신해준다
			if( tabMode == TabMode.MgrType && unitArrangeUI != null )
			{
				unitArrangeUI.Refresh();
				RefreshInvenItem();
			}
			
			if( tabMode == TabMode.DefenseType && pvpWarBaseSelectScene!=null )
			{
				pvpWarBaseSelectScene.RefreshUnit();
			}			
			
			// After the shared refreshes, the arrangement is redrawn from the arena defense team's
			// own slot list instead of the default list. Its labels are then recomputed for that
			// team.
			SelectButton(selectedUnitIndex);

			// 방어팀 배치창에 바로 반영 해주기.
			unitArrangeUI.Refresh(UserDB.instance.arenaUserInfo.defenseUnit);
			UpdateTeamGrade(UserDB.instance.arenaUserInfo.defenseUnit);
		}
		
		CommonTools.UnlockInputForNGUI();
	}
	
	/// <summary>
	/// Deselects the previously selected button when it differs, then marks the new one. The object
	/// must carry UnitSelectTabButton.
	/// </summary>
	public void SelectButton(GameObject button)
	{
		if(selectedButton != button)
		{
			if( selectedButton != null )
				selectedButton.GetComponent<UnitSelectTabButton>().SelectButton(false);
		}
		
		selectedButton = button;
		button.GetComponent<UnitSelectTabButton>().SelectButton(true);
	}
	
	public void SelectButton(int index)
	{
		selectedUnitIndex = index;
		// UpdateButtonStatus runs the no-argument grade update, which also plays the power-up
		// effect. The indexed call then overwrites the labels with this team's power.
		UpdateButtonStatus();

		this.UpdateTeamGrade(index);
	}
	
	public void UpdateButtonStatus()
	{
		UpdateTeamGrade();

		// Children must be named Unit_0 to Unit_2. The selected one is disabled and given
		// selectColor, and the others are enabled with unSelectColor. An index outside 0 to 2
		// leaves every button as it was.
		switch(selectedUnitIndex)
		{
		case 0:
			transform.Find("Unit_0").GetComponent<UnitSelectTabButton>().SelectButton(true);
			transform.Find("Unit_1").GetComponent<UnitSelectTabButton>().SelectButton(false);
			transform.Find("Unit_2").GetComponent<UnitSelectTabButton>().SelectButton(false);
			
			transform.Find("Unit_0").FindChild("Label").GetComponent<UILabel>().color = selectColor;
			transform.Find("Unit_1").FindChild("Label").GetComponent<UILabel>().color = unSelectColor;
			transform.Find("Unit_2").FindChild("Label").GetComponent<UILabel>().color = unSelectColor;
			
			break;
		case 1:
			transform.Find("Unit_0").GetComponent<UnitSelectTabButton>().SelectButton(false);
			transform.Find("Unit_1").GetComponent<UnitSelectTabButton>().SelectButton(true);
			transform.Find("Unit_2").GetComponent<UnitSelectTabButton>().SelectButton(false);
			
			transform.Find("Unit_0").FindChild("Label").GetComponent<UILabel>().color = unSelectColor;
			transform.Find("Unit_1").FindChild("Label").GetComponent<UILabel>().color = selectColor;
			transform.Find("Unit_2").FindChild("Label").GetComponent<UILabel>().color = unSelectColor;
			
			break;
		case 2:
			transform.Find("Unit_0").GetComponent<UnitSelectTabButton>().SelectButton(false);
			transform.Find("Unit_1").GetComponent<UnitSelectTabButton>().SelectButton(false);
			transform.Find("Unit_2").GetComponent<UnitSelectTabButton>().SelectButton(true);
			
			transform.Find("Unit_0").FindChild("Label").GetComponent<UILabel>().color = unSelectColor;
			transform.Find("Unit_1").FindChild("Label").GetComponent<UILabel>().color = unSelectColor;
			transform.Find("Unit_2").FindChild("Label").GetComponent<UILabel>().color = selectColor;
			
			break;
		}
		
		// Weapon slots are reinitialized whenever a WeaponSelectManager object exists in the
		// scene.
		GameObject obj = GameObject.Find("WeaponSelectManager");
		if( obj != null )
		{
			WeaponSelectManager wsm = obj.GetComponent<WeaponSelectManager>();
			wsm.InitWeaponSlot();
		}
	}

	public void RefreshInvenItem()
	{
		if( unitInventory == null )
		{
			return;
		}
		
		// 모든 캐릭터 slot에 있는 캐릭터 리스트 가져오기
		List<long> slotInfo = UserDB.instance.GetAllCharacterSlotInfo();
		// Each serial in any team slot has its inventory entry refreshed. Nothing happens without
		// a linked inventory.
		foreach(long srl in slotInfo)
		{
			unitInventory.RefreshInvenItem(srl);
		}
	}

	/// <summary>
	/// Index -1 means the default team: its power comes from GetMyTeamAndSkillPower() and the
	/// power-up effect plays. The effect is drawn at depth -10 without an arrangement UI, otherwise
	/// at its parent's z minus 100, so parent z 0 gives -100. Any other index computes that team's
	/// power without the effect.
	/// </summary>
	public void UpdateTeamGrade(int index = -1)
	{
		int nTeamPower = 0;

		if (index == -1)
		{
			nTeamPower = CharacterHelper.GetMyTeamAndSkillPower();

			float depth = (this.unitArrangeUI == null) ? -10 : this.unitArrangeUI.transform.parent.localPosition.z - 100;
			CharacterHelper.PlayTeamPowerUpEffect(depth);
		}
		else
		{
			nTeamPower = CharacterHelper.GetMyTeamAndSkillPower(index);
		}

		if (null != labelTeamGrade)
		{
			labelTeamGrade.text = CharacterHelper.GetTeamGrade(nTeamPower);
		}
		
		if (null != labelTeamPower)
		{
			labelTeamPower.text = CharacterHelper.GetTeamAndSkillPowerString(nTeamPower);
		}
	}
}
