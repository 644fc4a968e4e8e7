/*
 * Specializes the discover popup for characters, with two tabs that switch the source list between
 * character and soul stone entries. UpdateInfo fills the header, stores characterid, and uses
 * CheckAvailable to show only tabs that have discover rows. UpdateList rebuilds the list for the
 * tab held in selectButton and redraws the tab sprites; OnCharacter and OnSoulStone switch tabs.
 */
using UnityEngine;
using System.Collections.Generic;

public class DiscoverChar : Discover
{
	int characterid;

	/** 캐릭터, 영웅탭 */
	public UISprite charBtn;
	public UISprite soulstoneBtn;

	public HeroRarityIconAndName heroRarityIconName;

	bool availableChar = false;
	bool availableSoulStone = false;

	/// <summary>
	/// Holds a GiftType as int, the same number UpdateList passes to UpdateDiscoverItemList. Any
	/// value other than 6 draws as the soul stone tab.
	/// </summary>
	int selectButton = 6;	// 6:캐릭터, 14:영혼석

	void Start ()
	{
	
	}

	override public void UpdateInfo(GiftType type, int value, int grade, CloseDelegate _closedel = null)
	{
		closeDelegate = _closedel;
		
		switch(type)
		{
		case GiftType.ITEM:
		case GiftType.CRYSTAL:
		case GiftType.SILVER:
		case GiftType.SUMMON_STONE:
		case GiftType.HONOR_POINT:
		case GiftType.WEAPON:
		case GiftType.STRENGTH_STONE:
        case GiftType.AP_RECOVERY:
		case GiftType.ARENA_POINT:
			break;
			
		case GiftType.CHARACTER:
			GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(value);
			// Grades above 4 return before any list or tab is built.
			if (characterInfo.grade > 4) {
				return;
			}
			heroRarityIconName.SetHeroRarityUI(characterInfo);
			infoLabel.text = string.Format("[C86E41]{0}[-]", characterInfo.story);
			infoLabel.transform.parent.GetComponent<VerticalLayoutEx>().enabled = true;

			gradeStar.spriteName = "Icon_Star_" + grade.ToString();
			gradeStar.MakePixelPerfect();
			gradeStar.transform.localScale *= 0.6f;
			// Must be set before CheckAvailable and UpdateList, which both look up this id.
			characterid = value;
			
			Vector3 originalPos = this.transform.Find("Tab/TabCharacter").gameObject.transform.localPosition;
			
			availableChar= CheckAvailable(6);	// 6:캐릭터
			availableSoulStone = CheckAvailable(14);	// 14:영혼석
			if(availableChar)
			{
				this.transform.Find("Tab/TabCharacter").gameObject.SetActive(true);
			}
			else
			{
				this.transform.Find("Tab/TabCharacter").gameObject.SetActive(false);
				// When the character tab is hidden, the soul stone tab moves into its place.
				this.transform.Find("Tab/TabSoulStone").gameObject.transform.localPosition = originalPos;
			}
			this.transform.Find("Tab/TabSoulStone").gameObject.SetActive(availableSoulStone);

			break;
		}

		// Only a single available tab overrides the selection. With both or neither, the earlier
		// value stays, whether the default 6 or one from SetDefault.
		if(availableChar && !availableSoulStone)
			selectButton = 6;
		else if(!availableChar && availableSoulStone)
			selectButton = 14;

		// For other gift types the switch does nothing, so the list uses whatever characterid and
		// flags remain from before.
		UpdateList();
	}

	bool CheckAvailable(int type)	// 6:캐릭터, 14:영혼석
	{
		GameDB.CharacterInfo info = GameDB.instance.GetCharacterInfo(characterid);
		// An unreleased character has no tabs; otherwise a linear scan looks for a row with this
		// id and the requested type.
		if (info.is_release)
		{	
			List<GameDB.DiscoverTbl> discoverList = GameDB.instance.GetCharacterWeaponDiscover();
			for(int i=0 ; i<discoverList.Count ; i++)
			{
				GameDB.DiscoverTbl discover = discoverList[i];
				if(discover.id == characterid)
				{
					if(discoverList[i].type == type)
						return true;
				}
			}
		}
		return false;
	}

	void UpdateTabs()
	{
		if(selectButton == 6)
		{
			charBtn.spriteName = "Btn_7_Down";
			soulstoneBtn.spriteName = "Btn_7_Up";
		}
		else
		{
			charBtn.spriteName = "Btn_7_Up";
			soulstoneBtn.spriteName = "Btn_7_Down";
		}
	}

	void UpdateList()
	{
		// Cleared first, and left empty when the character is unreleased.
		discoverview.DeleteListAll();

		GameDB.CharacterInfo info = GameDB.instance.GetCharacterInfo(characterid);
		if (info.is_release)
		{
			int count;
			
			count = discoverview.UpdateDiscoverItemList((int)selectButton, characterid);
			
			UIDraggablePanel drag = whereList.GetComponent<UIDraggablePanel>();
			drag.disableDragIfFits = count > 2 ? false : true;
			
			discoverview.SetCloseDelegate(CloseDiscover);
		}

		weaponSlot.gameObject.SetActive(false);
		unitDisplaySlot.gameObject.SetActive(true);
		unitDisplaySlot.SetCharacterID(characterid, UnitDisplaySlot.Option.Init);

		UpdateTabs();
	}

	void OnCharacter()
	{
		// Selecting the current tab again skips the rebuild.
		if (selectButton != 6)
		{
			selectButton = 6;
			UpdateList();
		}
	}

	void OnSoulStone()
	{
		if (selectButton != 14)
		{
			selectButton = 14;
			UpdateList();
		}
	}

	public void SetDefault(GiftType type)
	{
		// Takes effect only if called before UpdateInfo, which overrides it when just one tab is
		// available.
		selectButton = (int)type;
	}
}
