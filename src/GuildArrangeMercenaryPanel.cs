/*
 * Shows a paged, single-choice list of the player's owned characters and hands the chosen
 * character's serial back to whoever opened the list. Show replaces any open panel, builds the
 * panel from the "GuildArrangeMercenaryPanel" resource, filters the inventory and draws page 1.
 * Clicking a grid item moves the one selection mark, and OnArrange passes the selected serial to
 * the static close delegate before destroying the panel. The inventory list and currentPage are
 * shared by the paging buttons and the grid rebuild.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GuildArrangeMercenaryPanel : MonoBehaviour
{
	public delegate void CloseGuildArrangeMercenaryPanelDelegate(long characterSrl);
	/// <summary>
	/// Static, so one delegate is shared by every instance; it is called and cleared only in
	/// OnArrange, and Close or OnClose leave it as it is.
	/// </summary>
	private static CloseGuildArrangeMercenaryPanelDelegate _closeDelegate = null;
	
	private static GuildArrangeMercenaryPanel _instance = null;
	public static GuildArrangeMercenaryPanel instance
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

	public GuildArrangeMercenaryGridView gridView;

	/// <summary>
	/// At most one item is selected at a time; null means nothing is chosen, so OnArrange passes no
	/// serial.
	/// </summary>
	public GuildArrangeMercenaryItem arrangeSelectedItem = null;

	/// <summary>
	/// Page numbers start at 1; GetCharacterListPage raises any lower value to 1.
	/// </summary>
	private int currentPage = 1;
	private List<UserDB.UserOwnedCharacter> characterInventory = new List<UserDB.UserOwnedCharacter>();

	public static void Close()
	{
		if (instance)
			instance.OnClose();

		// The static reference is cleared even when no panel was open, so the next Show starts
		// fresh.
		instance = null;
	}

	private void OnClose()
	{
		NGUITools.Destroy(gameObject);
	}

	public void SetCloseDelegate(CloseGuildArrangeMercenaryPanelDelegate del = null)
	{
		_closeDelegate = del;
	}

	public static GuildArrangeMercenaryPanel Show(Transform parentUI = null)
	{
		if (instance != null)
			Close();
		
		if (parentUI == null)
		{
			UIRoot root = UIRoot.list[0];
			Camera cam = root.GetComponentInChildren<Camera>();
			parentUI = cam.transform;
		}
		
		GameObject resourceObj = Resources.Load("GuildArrangeMercenaryPanel") as GameObject;
		// Changing the loaded prefab's z before copying it gives the new panel a z ten below the
		// parent's, so it is layered apart from the parent UI.
		resourceObj.transform.localPosition = new Vector3(resourceObj.transform.localPosition.x, resourceObj.transform.localPosition.y, parentUI.localPosition.z-10);
		GameObject newObj = CommonTools.AddChild(parentUI.gameObject, resourceObj) as GameObject;
		GuildArrangeMercenaryPanel panel = newObj.GetComponent<GuildArrangeMercenaryPanel>();
		instance = panel;
		// The inventory must be filtered before the first page is drawn, because
		// UpdateCharacterList reads characterInventory.
		panel.InitCharacterInventory();
		panel.UpdateCharacterList();

		return panel;
	}

	public void UpdateCharacterList()
	{
		gridView.Clear();

		List<UserDB.UserOwnedCharacter> currentCharacterInventory = GetCharacterListPage();
		// An empty inventory yields null, so the grid stays empty after Clear.
		if (currentCharacterInventory == null) return;
		foreach (UserDB.UserOwnedCharacter info in currentCharacterInventory) 
		{
			GuildArrangeMercenaryItem item = gridView.addGridItem(info);
			
			// Every item routes its clicks to OnSelectClick, which keeps the single selection.
			UIEventListener.Get(item.gameObject).onClick += OnSelectClick;
		}
		
		gridView.transform.GetComponent<UIGrid>().Reposition();		
	}

	void OnArrange()
	{
		// The delegate is only invoked when a hero has been selected.
		if(_closeDelegate != null)
		{
			if (arrangeSelectedItem != null)
				_closeDelegate(arrangeSelectedItem.characterSrl);
			_closeDelegate = null;
		}
		OnClose();
	}

	void OnSelectClick(GameObject sender)
	{
		// Items whose GameObject is named "disabled" ignore clicks and cannot be selected.
		if (sender.name == "disabled") return;

		GuildArrangeMercenaryItem selectedItem = null;
		// Passing true also searches inactive items, so a selection on a hidden item is still
		// found and cleared.
		GuildArrangeMercenaryItem[] items = gridView.gameObject.GetComponentsInChildren<GuildArrangeMercenaryItem>(true);
		foreach (GuildArrangeMercenaryItem item in items) 
		{
			if(item.state == GuildArrangeMercenaryItem.GridITemState.Selected)
			{
				selectedItem = item;
				break;
			}
		}

		// Clicking the already selected item toggles it off; clicking another item moves the mark
		// to it.
		if (sender.GetComponent<GuildArrangeMercenaryItem>() == selectedItem)
		{
			selectedItem.OnNormaled ();
			arrangeSelectedItem = null;
		}
		else
		{
			if(selectedItem)
				selectedItem.OnNormaled ();
			
			sender.GetComponent<GuildArrangeMercenaryItem>().OnSelected ();
			arrangeSelectedItem = sender.GetComponent<GuildArrangeMercenaryItem>();
		}
	}

	private void InitCharacterInventory()
	{
		GuildMercenaryPanel parent = transform.parent.GetComponent<GuildMercenaryPanel>();
		// Without a GuildMercenaryPanel parent the inventory stays empty and the list shows
		// nothing.
		if (parent == null) return;

		characterInventory.Clear();
		List<UserDB.UserOwnedCharacter> characters = UserDB.instance.GetAllUserOwnedCharacters();
		foreach (UserDB.UserOwnedCharacter info in characters)
		{
			// Characters the parent already has arranged are left out so they cannot be picked
			// twice.
			if (parent.IsArrangeMercenaryCharacter(info.characterSerial))
				continue;

			//경험치 재료 용병은 거름
			if (info.characterInfo.race == CharacterRace.ExpMaterial || 
			    info.characterInfo.race == CharacterRace.EvolutionMaterial || 
			    info.characterInfo.race == CharacterRace.StrengthMaterial) 
			{
				continue;
			}

			characterInventory.Add(info);
		}
	}

	private int GetInventoryTotalPage()
	{
		int pageCount = 0;
		
		int gridColumns = gridView.GetComponent<UIGrid>().maxPerLine;
		int pageItemCount = gridColumns * 4;
		// Pages hold four rows; for example 5 columns give 20 per page, and 45 characters give
		// ceil(2.25) = 3 pages.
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
		int pageItemCount = gridColumns * 4;
		
		int startIndex = (currentPage -1) * pageItemCount;
		// The end index is clamped to the last entry; with 20 per page and 45 characters, page 3
		// covers indices 40 to 44.
		int endIndex = currentPage * pageItemCount -1;
		if (endIndex > characterInventory.Count -1)
			endIndex = characterInventory.Count -1;
		for (int index = startIndex; index <= endIndex; index++) 
		{
			pageList.Add(characterInventory[index]);
		}
		
		return pageList;
	}

	private void OnPrevButton()
	{
		if (currentPage <= 1)
			return;
		
		currentPage--;
		UpdateCharacterList();
	}
	
	private void OnNextButton()
	{
		// With an empty inventory the total is 0, so Next does nothing.
		if (currentPage >= GetInventoryTotalPage())
			return;
		
		currentPage++;
		UpdateCharacterList();
	}
}
