/*
 * Fills the team slot widgets from cached slot lists: the arena defense team's list in arena
 * defense mode, the default list otherwise. Slot clicks become arrange or info callbacks, or a
 * locked-slot rewards popup. Start names each slot by its index, and that name is how a click
 * finds its slot.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UnitArrangeUI : MonoBehaviour
{
	public enum UIMode
	{
		ActiveUnitType = 0,
		ArenaDefenseUnitType
	}

	public UnitArrangeSlotItem[] slots;
	public UnitSelectTab unitSelectTab;
	
	public UnitArrangeUI.OnUnitArrangeSlotItemClickDelegate openCharacterInfoUIDelegate { get; set; }
	public UnitArrangeUI.OnUnitArrangeSlotItemClickDelegate arrangeCharacterDelegate { get; set; }

	public UIMode uiMode;

	public delegate void OnUnitArrangeSlotItemClickDelegate(int param);

	public bool isArrangeable = false;
	
	void Awake()
	{
		for (int i=0; i<slots.Length; i++)
		{
			slots[i].MarkRearrangeable(isArrangeable);
		}
	}

	// Use this for initialization
	void Start ()
	{
		int i = 0;
		foreach(var slot in slots)
		{
			UIEventListener.Get(slot.gameObject).onClick += OnSlotClick;
			// OnSlotClick parses this name back into the slot index, so renaming slot objects
			// breaks click handling.
			slot.name = (i++).ToString();
		}

		Initialize();
	}

	public void Initialize()
	{
		if(uiMode == UIMode.ArenaDefenseUnitType)
		{
			Refresh(UserDB.instance.arenaUserInfo.defenseUnit);
		}
		else
		{
			Refresh();
		}
	}

	// 슬롯에 캐릭터 배치
	public void Refresh()
	{
		// Assumes the list holds at least slots.Length entries. Each slot is reset before it gets
		// its index and character.
		var ids = UserDB.instance.GetCharacterSlotInfo();

		for (int i=0; i<slots.Length; i++)
		{
			slots[i].Reset();
			
			slots[i].SetSlotIdx(i);
			slots[i].SetCharacter(ids[i]);
		}

		UpdateTeamGrade();
	}

	public void Refresh(int unitIdx)
	{
		List<long> ids = UserDB.instance.GetCharacterSlotInfo(unitIdx);
		
		for (int i=0; i<slots.Length; i++)
		{
			slots[i].Reset();
			
			slots[i].SetSlotIdx(i);
			slots[i].SetCharacter(ids[i]);
		}
		
		UpdateTeamGrade();
	}

	// 체인지 가능 커서 표시
	public void ActiveSelectCursor(bool active)
	{
		for (int i=0; i<slots.Length; i++)
		{
			if(slots[i].IsLock)
			{
				// 잠겨있는 슬롯에는 커서 안보임
				slots[i].selectCursor.SetActive(false);
				// 잠겨있는 슬롯의 경우 캐릭터 배치 하는 동안 눌러지면 안됨
				slots[i].collider.enabled = !active;
			}
			else
			{
				slots[i].selectCursor.SetActive(active);
			}
		}
	}

	public UnitArrangeSlotItem GetArrangeSlotItem(int index)
	{
		// Only the upper bound is checked here.
		if(index >= slots.Length)
			return null;

		return slots[index];
	}
	
	public void OnSlotClick(GameObject sender)
	{
		int index = Convert.ToInt32(sender.name);
		
		// A visible cursor means arrange mode, as set by ActiveSelectCursor. Otherwise a locked
		// slot shows rewards for its 1-based slot number, so index 2 shows slot 3.
		if(slots[index].selectCursor.activeSelf)
		{
			// arrange
			if(arrangeCharacterDelegate != null)
			{
				arrangeCharacterDelegate(index);
			}
		}
		else
		{
			// open
			if(slots[index].IsLock)
			{
				UnitOpenNewSlotRewards.Show(index + 1);
			}
			else
			{
				if(openCharacterInfoUIDelegate != null)
				{
					openCharacterInfoUIDelegate(index);
				}
			}
		}
	}

	public void OnHelpButtonClick()
	{
		string helpMessage = Localization.Localize("UNIT_ARRANGE_HELP_MSG");
		CommonTools.MessageBoxBig(helpMessage);
	}

	public void UpdateTeamGrade()
	{
		if(uiMode == UIMode.ArenaDefenseUnitType)
		{
			unitSelectTab.UpdateTeamGrade(UserDB.instance.arenaUserInfo.defenseUnit);
		}
		else
		{
			unitSelectTab.UpdateTeamGrade();
		}
	}
}
