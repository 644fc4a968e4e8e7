/*
 * Lets the player place characters with enough strength grade into six guild dungeon slots and
 * save the layout to the server. Show clears the six slots, filters the inventory, then draws the
 * remaining count, the inventory page and the slots. Clicking an inventory item puts it in the
 * first empty slot, and clicking it again or clicking a slot takes it out; selectList and
 * tempArrangeCount track these unsaved changes against the UserDB progress and slot lists. Saving
 * sends six serials, reloads UserDB from the reply and closes with SUBMIT; closing any other way
 * reports CANCEL to the static delegate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GuildDungeonArrangeUnitPanel : MonoBehaviour
{
	public delegate void CloseGuildDungeonArrangeUnitPanelDelegate(UIPopupState state);
	/// <summary>
	/// Static and shared by every instance; OnClose calls it once with the current state and then
	/// clears it.
	/// </summary>
	private static CloseGuildDungeonArrangeUnitPanelDelegate _closeDelegate = null;
	
	private static GuildDungeonArrangeUnitPanel _instance = null;
	public static GuildDungeonArrangeUnitPanel instance
	{
		get
		{
			return _instance;
		}
		set
		{
			_instance = value;
		}
	}

	public GuildDungeonCharacterGridView gridView;
	public GameObject slotList;
	public UILabel remainArrangeCount;
	public GuildDungeonUnitInvenItem[] slotItems;
	public UIImageButton arrangeButton;
	public UILabel noHeroMsg;
	public GameObject noHeroBG;

	public UIImageButton prevButton;
	public UIImageButton nextButton;
	public UIImageButton[] pageButton;

	/// <summary>
	/// Used as a set of serials, key and value alike, for characters marked as selected in this
	/// session.
	/// </summary>
	private Dictionary<long, long> selectList = new Dictionary<long, long>();
	private List<UserDB.UserOwnedCharacter> characterInventory = new List<UserDB.UserOwnedCharacter>();
	/// <summary>
	/// Change in used capacity since the last save: it rises when a character is placed and falls
	/// when one is removed, and setup lowers it for progressing characters outside the slots.
	/// </summary>
	private int tempArrangeCount = 0;
	private int currentPage = 1;

	/// <summary>
	/// Stays CANCEL unless a save succeeds, so a plain close reports CANCEL.
	/// </summary>
	private UIPopupState state = UIPopupState.CANCEL;

	void Start()
	{

	}

	public static void Close()
	{
		if (instance)
			instance.OnClose();
		
		instance = null;
	}

	private void OnClose()
	{
		if(_closeDelegate != null)
		{
			_closeDelegate(state);
			_closeDelegate = null;
		}
		NGUITools.Destroy(gameObject);
	}
	
	public void SetCloseDelegate(CloseGuildDungeonArrangeUnitPanelDelegate del = null)
	{
		_closeDelegate = del;
	}

	public static GuildDungeonArrangeUnitPanel Show(Transform parentUI = null)
	{
		if (instance != null)
			Close();
		
		if (parentUI == null)
		{
			UIRoot root = UIRoot.list[0];
			Camera cam = root.GetComponentInChildren<Camera>();
			parentUI = cam.transform;
		}
		
		GameObject resourceObj = Resources.Load("GuildDungeonArrangeUnitPanel") as GameObject;
		// The copied prefab's z is thirty below the parent's, set on the resource before it is
		// copied.
		resourceObj.transform.localPosition = new Vector3(resourceObj.transform.localPosition.x, resourceObj.transform.localPosition.y, parentUI.localPosition.z - 30);
		GameObject newObj = CommonTools.AddChild(parentUI.gameObject, resourceObj) as GameObject;
		GuildDungeonArrangeUnitPanel panel = newObj.GetComponent<GuildDungeonArrangeUnitPanel>();
		instance = panel;

		// Order matters: slots are blanked before inventory setup, and UpdateInfo draws from the
		// counts and selections that setup leaves.
		panel.InitCharacterSlot();
		panel.InitCharacterInventory();
		panel.UpdateInfo();		
		
		return panel;
	}

	private void UpdateCharacterList()
	{
		// Page buttons refresh even when there are no characters; with a total of 0 every page
		// button ends up disabled.
		UpdatePageButtonStatus();

		gridView.Clear();
		
		List<UserDB.UserOwnedCharacter> currentCharacterInventory = GetCharacterListPage();
		
		if (currentCharacterInventory == null)
		{
			// With no eligible character, the message shows the required strength grade and the
			// grid stays empty.
			noHeroMsg.text = string.Format(Localization.instance.Get("GUILD_DUNGEON_ARRANGE_NO_HERO_MSG"), GameDB.instance.GetBalanceSettingValue("mercenarydungeon_condition_charenchant").ToString());
			return;
		}
		else
		{
			noHeroBG.SetActive(false);
			noHeroMsg.gameObject.SetActive(false);
		}
		foreach (UserDB.UserOwnedCharacter info in currentCharacterInventory) 
		{
			// A character already in the dungeon progress list is drawn with its dungeon info
			// unless it sits in a slot without having joined battle or being selected in this
			// session.
			if (UserDB.instance.guildDungeonProgressCharacterList.ContainsKey(info.characterSerial) == true)
			{
				if(IsInSlot(info.characterSerial))
				{
					if(UserDB.instance.guildDungeonProgressCharacterList[info.characterSerial].isJoinedBattle)
					{
						gridView.addGridItem(info, UserDB.instance.guildDungeonProgressCharacterList[info.characterSerial]);						
					}
					else if (selectList.ContainsKey(info.characterSerial))
					{
						gridView.addGridItem(info, UserDB.instance.guildDungeonProgressCharacterList[info.characterSerial]);						
					}
					else
					{
						gridView.addGridItem(info, null);
					}
				}
				else
				{
					gridView.addGridItem(info, UserDB.instance.guildDungeonProgressCharacterList[info.characterSerial]);
				}
			}
			else
			{
				// Characters not yet in the dungeon show a select mark if this session has already
				// placed them.
				if (selectList.ContainsKey(info.characterSerial))
				{
					GuildDungeonUnitInvenItem newItem = gridView.addGridItem(info, null);
					newItem.SelectMark(true);
				}
				else
				{
					gridView.addGridItem(info, null);
				}
			}
		}
		
		gridView.transform.GetComponent<UIGrid>().Reposition();
	}

	private void UpdateCharacterSlotList()
	{
		int index = 0;
		// Slots fill in the order of UserDB's slot list, so that list may hold no more entries
		// than slotItems.
		foreach (long characterSrl in UserDB.instance.guildDungeonCharacterSlot) 
		{
			UserDB.UserOwnedCharacter info = UserDB.instance.GetUserOwnedCharacter(characterSrl);
			if (UserDB.instance.guildDungeonProgressCharacterList.ContainsKey(characterSrl))
			{
				slotItems[index].SetSlot(info, UserDB.instance.guildDungeonProgressCharacterList[characterSrl]);
				// Only slots holding a progressing character get this panel set here; new
				// placements set it in OnUnitItemClicked.
				slotItems[index].SetPanel(this);
			}
			else
			{
				slotItems[index].SetSlot(info);
			}
			index++;
		}
	}

	private void InitCharacterSlot()
	{
		// Six slots are assumed here and in OnSaveSlot, so slotItems needs at least six entries.
		for(int i=0; i<6; i++)
		{
			slotItems[i].SetSlot(null);
		}
	}

	private void UpdateInfo()
	{
		UpdateCount();
		UpdateCharacterList();
		UpdateCharacterSlotList();
	}

	private void UpdateCount()
	{
		// Remaining equals max minus (progress count plus tempArrangeCount); for example a max of
		// 6, 3 progressing characters and a tempArrangeCount of -1 show "4/6".
		remainArrangeCount.text = string.Format("{0}/{1}", GameDB.instance.GetBalanceSettingValue("mercenarydungeon_max_char") - (UserDB.instance.guildDungeonProgressCharacterList.Count + tempArrangeCount), GameDB.instance.GetBalanceSettingValue("mercenarydungeon_max_char"));
	}

	public void OnUnitItemClicked(GuildDungeonUnitInvenItem item)
	{
		if (item.itemType == GuildDungeonUnitInvenItem.ItemType.Inven)
		{
			// selectFlag tells whether the click marked this inventory item; if it did, the
			// character is placed, otherwise its slot is emptied.
			if (item.selectFlag)
			{
				// At full capacity the new mark is undone and nothing is placed; the count label
				// is not refreshed on this path.
				if (UserDB.instance.guildDungeonProgressCharacterList.Count + tempArrangeCount >= GameDB.instance.GetBalanceSettingValue("mercenarydungeon_max_char"))
				{
					item.SelectMark(false);
					return;
				}

				GuildDungeonUnitInvenItem emptySlot = GetEmptySlot();
				// With no empty slot the click returns before anything is recorded, and the item
				// keeps its mark.
				if (emptySlot == null) return;
				emptySlot.SetSlot(item.character);
				emptySlot.SetPanel(this);
				AddSelectItem(item.character.characterSerial);
				tempArrangeCount++;
			}
			else
			{
				GuildDungeonUnitInvenItem sameItem = GetArrangedSlot(item.character.characterSerial);
				if (sameItem != null)
				{
					RemoveSelectItem(item.character.characterSerial);
					sameItem.Empty(true);
					tempArrangeCount--;
				}
			}
		}
		else if (item.itemType == GuildDungeonUnitInvenItem.ItemType.Slot)
		{
			// Clicking a filled slot empties it and clears the matching selection and inventory
			// mark.
			RemoveSelectItem(item.character.characterSerial);
			item.Empty(true);
			tempArrangeCount--;
		}
		
		UpdateCount();
	}

	public GuildDungeonUnitInvenItem GetEmptySlot()
	{
		// The first empty slot in child order is used, including inactive ones.
		GuildDungeonUnitInvenItem[] items = slotList.transform.GetComponentsInChildren<GuildDungeonUnitInvenItem>(true);
		foreach (GuildDungeonUnitInvenItem item in items) 
		{
			if (item.isEmpty)
				return item;
		}

		return null;
	}

	public GuildDungeonUnitInvenItem GetArrangedSlot(GuildDungeonUnitInvenItem item)
	{
		GuildDungeonUnitInvenItem[] items = slotList.transform.GetComponentsInChildren<GuildDungeonUnitInvenItem>(true);
		foreach (GuildDungeonUnitInvenItem selectedSlot in items) 
		{
			if (selectedSlot.character != null && selectedSlot.character.characterSerial == item.character.characterSerial)
				return selectedSlot;
		}
		
		return null;
	}

	public GuildDungeonUnitInvenItem GetArrangedSlot(long characterSrl)
	{
		GuildDungeonUnitInvenItem[] items = slotList.transform.GetComponentsInChildren<GuildDungeonUnitInvenItem>(true);
		foreach (GuildDungeonUnitInvenItem selectedSlot in items) 
		{
			if (selectedSlot.character != null && selectedSlot.character.characterSerial == characterSrl)
				return selectedSlot;
		}
		
		return null;
	}

	public GuildDungeonUnitInvenItem GetSelectSlot(long characterSrl)
	{
		// Only the current page is searched, since the grid holds one page at a time; a character
		// on another page is not found here.
		GuildDungeonUnitInvenItem[] items = gridView.transform.GetComponentsInChildren<GuildDungeonUnitInvenItem>(true);
		foreach (GuildDungeonUnitInvenItem selectedSlot in items) 
		{
			if (selectedSlot.character != null && selectedSlot.character.characterSerial == characterSrl)
				return selectedSlot;
		}
		
		return null;
	}

	private void AddSelectItem(long characterSrl)
	{
		if(selectList.ContainsKey(characterSrl) == false)
		{
			selectList.Add(characterSrl, characterSrl);
		}
	}

	private void RemoveSelectItem(long characterSrl)
	{
		if (selectList.ContainsKey(characterSrl) == true)
		{
			// The grid mark is cleared only when the item is on the current page, but the serial
			// is always removed from the set.
			GuildDungeonUnitInvenItem item = GetSelectSlot(characterSrl);
			if(item != null)
			{
				item.SelectMark(false);
			}
			selectList.Remove(characterSrl);
		}
	}

	private void OnSaveSlot()
	{
		List<long> srlList = new List<long>();

		for(int i=0;i<6;i++)
		{
			if(slotItems[i].character != null)
			{
				srlList.Add(slotItems[i].character.characterSerial);
			}
			else
			{
				// Empty slots are sent as -1, so the request always lists six positions in slot
				// order.
				srlList.Add(-1);
			}
		}

		if(srlList.Count != 6)
			return;

		StartCoroutine(NetworkManager.instance.RequestSetUserGuildDungeonCharacterSlot(srlList, OnSetUserGuildDungeonCharacterSlotResult));
	}

	public void OnSetUserGuildDungeonCharacterSlotResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error))
		{
			return;
		}
		
		if (result.ContainsKey("CHARACTER_LIST") == true)
		{
			// The progress list and slot layout are reloaded from the reply before the view is
			// redrawn.
			UserDB.instance.LoadGulidDungeonProgressCharacter(result["CHARACTER_LIST"] as List<object>);
		}
		
		if(result.ContainsKey("SLOT_INFO") == true)
		{
			UserDB.instance.LoadGuildDungeonCharacterSlot(result["SLOT_INFO"]);
		}

		// Reset before UpdateInfo so the remaining count reflects only the saved data.
		tempArrangeCount = 0;

		UpdateInfo();
		// SUBMIT is set just before OnClose so the delegate receives it.
		state = UIPopupState.SUBMIT;
		OnClose();
	}

	public bool IsInSlot(long characterSrl)
	{
		foreach (long srl in UserDB.instance.guildDungeonCharacterSlot) 
		{
			if (characterSrl == srl)
				return true;
		}
		return false;
	}

	private void InitCharacterInventory()
	{
		characterInventory.Clear();
		List<UserDB.UserOwnedCharacter> characters = UserDB.instance.GetAllUserOwnedCharacters();
		foreach (UserDB.UserOwnedCharacter info in characters)
		{
			int condition_charenchant = GameDB.instance.GetBalanceSettingValue("mercenarydungeon_condition_charenchant");
			// Characters below the balance setting's strength grade are left out of the inventory.
			if (info.strengthGrade < condition_charenchant) continue;

			characterInventory.Add(info);
			// A progressing character that has not joined battle starts selected; if it is also
			// outside the slots, tempArrangeCount drops by one so it does not use up capacity.
			if (UserDB.instance.guildDungeonProgressCharacterList.ContainsKey(info.characterSerial) && UserDB.instance.guildDungeonProgressCharacterList[info.characterSerial].isJoinedBattle == false)
			{
				AddSelectItem(info.characterSerial);
				if(IsInSlot(info.characterSerial) == false) 
					tempArrangeCount--;
			}
		}
	}

	private int GetInventoryTotalPage()
	{
		int pageCount = 0;
		
		int gridColumns = gridView.GetComponent<UIGrid>().maxPerLine;
		// Pages hold two rows; for example 4 columns give 8 per page, and 20 characters give
		// ceil(2.5) = 3 pages.
		int pageItemCount = gridColumns * 2;
		pageCount = (int)Mathf.Ceil((float)characterInventory.Count / pageItemCount);
		
		return pageCount;
	}
	
	private List<UserDB.UserOwnedCharacter> GetCharacterListPage()
	{
		List<UserDB.UserOwnedCharacter> pageList = new List<UserDB.UserOwnedCharacter>();
		
		if (characterInventory.Count <= 0)
			return null;
		
		if (currentPage < 1)
			currentPage = 1;
		
		int gridColumns = gridView.GetComponent<UIGrid>().maxPerLine;
		int pageItemCount = gridColumns * 2;
		
		int startIndex = (currentPage -1) * pageItemCount;
		int endIndex = currentPage * pageItemCount -1;
		if (endIndex > characterInventory.Count -1)
			endIndex = characterInventory.Count -1;
		for (int index = startIndex; index <= endIndex; index++) 
		{
			pageList.Add(characterInventory[index]);
		}		
		return pageList;
	}
	
	private void OnPrevPage()
	{
		if (currentPage < 4)
			return;
		
		// Page buttons come in groups of three ending at ceil(page/3)*3; from page 5 the group
		// ends at 6, and Prev goes to 6 - 5 = 1, the first page of the previous group.
		currentPage = (int)Mathf.Ceil((float)currentPage/3)*3-5;
		UpdateCharacterList();
	}
	
	private void OnNextPage()
	{
		// Next goes to the first page of the following group, for example from 5 to 7, only if
		// that page exists.
		int nextPage = (int)Mathf.Ceil((float)currentPage/3)*3+1;
		if (nextPage > GetInventoryTotalPage())
			return;
		
		currentPage = nextPage;
		UpdateCharacterList();
	}

	void OnPage_0()
	{
		// The three page buttons pick the first, second or third page of the current group; on
		// page 5 they give 4, 5 and 6.
		currentPage = (int)Mathf.Ceil((float)currentPage/3)*3-2;
		UpdateCharacterList();
	}

	void OnPage_1()
	{
		currentPage = (int)Mathf.Ceil((float)currentPage/3)*3-1;
		UpdateCharacterList();
	}

	void OnPage_2()
	{
		currentPage = (int)Mathf.Ceil((float)currentPage/3)*3;
		UpdateCharacterList();
	}

	private void UpdatePageButtonStatus()
	{
		// Prev is enabled only from page 4 on, since pages 1 to 3 form the first group.
		if (currentPage < 4)
		{
			prevButton.isEnabled = false;
		}
		else
		{
			prevButton.isEnabled = true;
		}

		int nextPage = (int)Mathf.Ceil((float)currentPage/3)*3+1;
		if (nextPage > GetInventoryTotalPage())
		{
			nextButton.isEnabled = false;
		}
		else
		{
			nextButton.isEnabled = true;
		}

		int firstPage = (int)Mathf.Ceil((float)currentPage/3)*3 - 2;
		for (int i = 0; i < 3; i++)
		{
			pageButton[i].transform.FindChild("Label").GetComponent<UILabel>().text = (firstPage + i).ToString();
			// Pages past the total are disabled with DisableBg shown; the current page is disabled
			// with DisableBg hidden, which sets it apart from out-of-range pages.
			if(GetInventoryTotalPage () >= firstPage + i)
			{
				if(currentPage == firstPage + i)
				{
					pageButton[i].isEnabled = false;
					pageButton[i].transform.FindChild("DisableBg").gameObject.SetActive(false);
				}
				else
				{					
					pageButton[i].isEnabled = true;
					pageButton[i].transform.FindChild("DisableBg").gameObject.SetActive(true);
				}
			}
			else
			{
				pageButton[i].isEnabled = false;
				pageButton[i].transform.FindChild("DisableBg").gameObject.SetActive(true);
			}
		}
	}
}
