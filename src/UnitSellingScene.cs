/*
 * Drives the unit-selling screen: a multi-select unit inventory, a running sale price, a
 * confirmation popup and the sell request. Each click recomputes the total over all selected units
 * and stores it in priceSilver and priceHonorPoint, which the sell button later puts into its
 * message. After confirmation, the server's reply credits currency, removes sold units from UserDB
 * and the inventory, and raises a prevScroll flag in MemPlayerPrefs. The next LateUpdate reads the
 * scroll value the sell button saved and puts the scroll bar back there. The filter popup feeds
 * UnitFilter.Select to pick units in bulk.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;
 
public class UnitSellingScene : MonoBehaviour 
{	
	public UITexture bg;
	/// <summary>
	/// Set in Awake, so the last instance to wake holds it.
	/// </summary>
	public static UnitSellingScene instance;
	
	public UnitInventory unitInventory;
	public UnitSellingCharacterInfoUI characterInfo;
	
	public UILabel costLabel;
	public HorizontalLayout costLayout;
	public UILabel honorPointLabel;
	public HorizontalLayout honorPointLayout;
	public UILabel selectedCountLabel;
	
	public UnitSellingFilterPopup filterPopup;
	
	private int priceSilver;
	private int priceHonorPoint;
 
	void Awake()
	{
		instance = this;
		filterPopup.gameObject.SetActive(false);
		
		priceSilver = 0;
		priceHonorPoint = 0;
	}

	// Use this for initialization
	void Start ()
	{
		bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("mainmenu_0") as Texture;
		
		Reset();
	}
	
	void LateUpdate()
	{
		// This flag is raised by OnSellCharacterNetworkResult. A non-zero value means a scroll
		// position saved in OnSellingBtnClick is waiting to be restored.
		int checkScroll = MemPlayerPrefs.instance.GetInt("prevScroll");
		
		if (checkScroll != 0)
		{	
			GameObject go = GameObject.Find("UnitInventoryUI");
			
			if (go != null)
			{
				UIScrollBar scrollBar = go.transform.FindChild("Scroll Bar").GetComponent<UIScrollBar>();
				
				if (scrollBar != null)
				{
					scrollBar.scrollValue = MemPlayerPrefs.instance.GetFloat("CharInfoUIScrollNowPosY");
				}
			}
			
			// The flag is cleared even when the object or the bar is missing, so restoration is
			// tried only once per sale.
			MemPlayerPrefs.instance.SetInt("prevScroll", 0);
		}
	}
	
	void Reset()
	{
		const UnitInventory.ActivationOption activationOption = UnitInventory.ActivationOption.MultiSelect;
		const UnitInventory.UnitFilter filterCondition = UnitInventory.UnitFilter.ExceptArrangedUnit;
		List<long> deactiveCharacterSerialList = new List<long>();
		
		List<UserDB.UserOwnedCharacter> entireCharacter = UserDB.instance.GetAllUserOwnedCharacters();
		
		// Serials of units that have guild mercenary info are collected and handed to the
		// inventory as its deactivation list.
		foreach (var iter in entireCharacter)
		{
			if (UserDB.instance.GetGuildMercenaryInfo(iter.characterSerial) != null)
				deactiveCharacterSerialList.Add(iter.characterSerial);
		}
		
		// Removing everything first means Initialize starts from an empty inventory.
		unitInventory.RemoveAllItem();
		unitInventory.Initialize(activationOption, filterCondition, deactiveCharacterSerialList);
		unitInventory.SetMultiClickDelegate(OnUnitInvenItemClick);
		
		selectedCountLabel.text = string.Format(Localization.instance.Get("UNITSELLSCENE_MSG01"), 0);
		UpdateCostLabel(0, 0);
		characterInfo.Reset();
	}
	
	public void OnUnitInvenItemClick(UnitInventory.ItemData itemData, bool select)
	{
		characterInfo.SetCharacter(itemData.characterSerial);
		
		// The total is rebuilt from all selected items on every click, so deselecting is handled
		// the same way as selecting. Example: two selected units at 100 and 250 silver give 350.
		List<UnitInventory.ItemData> selectedItems = unitInventory.GetSelectedInvenItems();
		
		selectedCountLabel.text = string.Format(Localization.instance.Get("UNITSELLSCENE_MSG01"), selectedItems.Count);
		
		int silver = 0;
		int honorPoint = 0;
		
		foreach (UnitInventory.ItemData item in selectedItems)
		{
			GameDB.CharacterSalePrice price = UnitSlotHelper.GetCharacterSalePrice(item.characterSerial);
			
			silver += price.silver;						
			honorPoint += price.honorPoint;
		}
		
		UpdateCostLabel(silver, honorPoint);
	}
	
	public void OnSellingBtnClick()
	{
		List<UnitInventory.ItemData> selectedItems = unitInventory.GetSelectedInvenItems();
		
		if (selectedItems.Count <= 0)
			return;
		
		bool hasHighGradeChar = false;
		bool hasStrengthenedChar = false;
		
		foreach (var item in selectedItems)
		{
			// A grade above 1 or a strength grade above 2 switches to the warning popup; one
			// matching unit is enough.
			if (item.grade > 1)
				hasHighGradeChar = true;
			
			if (item.strengthGrade > 2)
				hasStrengthenedChar = true;
		}
		
		StringBuilder msgSb = new StringBuilder();
		StringBuilder warningSb = new StringBuilder();
		
		// The stored prices are the last totals passed to UpdateCostLabel, normally those from the
		// latest click or filter.
		string localizeKey = priceHonorPoint <= 0 ? "UNIT_SELL_SILVER" : "UNIT_SELL_SILVER_HONOR_POINT";		
		msgSb.AppendFormat(Localization.Localize(localizeKey), priceSilver, priceHonorPoint);
		
		if (hasHighGradeChar)
		{
			warningSb.Append(Localization.Localize("SELL_POPUP_WARNING_GRADE_MESSAGE"));
			// The '|' separator is added only when both warnings apply.
			if (hasStrengthenedChar)
				warningSb.Append('|');
		}
		
		if (hasStrengthenedChar)
			warningSb.Append(Localization.Localize("SELL_POPUP_WARNING_STRENGTH_MESSAGE"));
		
		if ((!hasHighGradeChar) && (!hasStrengthenedChar))
			CommonTools.MessageBox(msgSb.ToString(), UIPopupType.YN, OnMessageBoxResult);
		else
			CommonTools.MessageBoxWarning(msgSb.ToString(), warningSb.ToString(), UIPopupType.YN, OnMessageBoxResult);
		
		// The scroll value is saved before the sale so that LateUpdate can restore it after the
		// inventory is refreshed.
		GameObject go = GameObject.Find("UnitInventoryUI");
		
		if (go != null)
		{
			UIScrollBar scrollBar = go.transform.FindChild("Scroll Bar").GetComponent<UIScrollBar>();
			float scrollValue = scrollBar.scrollValue;
			MemPlayerPrefs.instance.SetFloat("CharInfoUIScrollNowPosY", scrollValue);
		}
	}
	
	public void OnMessageBoxResult(UIPopupState state)
	{
		if (state ==  UIPopupState.SUBMIT)
		{
			// The selection is read again at confirm time, so the request lists what is selected
			// when the popup is accepted.
			List<UnitInventory.ItemData> selectedItems = unitInventory.GetSelectedInvenItems();
			
			List<long> characterList = new List<long>();
			foreach (var item in selectedItems)
			{
				characterList.Add(item.characterSerial);
			}
			
			StartCoroutine(NetworkManager.instance.RequestSellCharacter(characterList, OnSellCharacterNetworkResult));
			
		}
	}
	
	private void OnSellCharacterNetworkResult(Dictionary<string, object> result, string error)
	{
		// On error nothing changes: currency, inventory and selection stay as they were.
		if (!string.IsNullOrEmpty(error))
			return;
		
		var resultInfo = result["RESULT"] as Dictionary<string, object>;
		
		int totalSalePrice  = Convert.ToInt32(resultInfo["TOTAL_SALE_PRICE"]);
		int totalSaleHonour = Convert.ToInt32(resultInfo["TOTAL_SALE_HONROR_POINT"]);
		
		UserDB.instance.silver += totalSalePrice;
		UserDB.instance.honor  += totalSaleHonour;
		
		var deactiveCharacterList = resultInfo["CHARACTER_LIST"] as List<object>;
		
		// Only serials listed by the server are removed; unlisted units stay in both UserDB and
		// the inventory.
		foreach (var iter in deactiveCharacterList)
		{
			long charSrl = Convert.ToInt64(iter);
			
			UserDB.instance.RemoveUserOwnedCharacter(charSrl);		
			unitInventory.RemoveItem(charSrl);
		}
		
		unitInventory.Refresh();
		unitInventory.ResetPosition();
		UpdateCostLabel(0,0);
		costLabel.text = string.Format("{0:n0}", 0);
		selectedCountLabel.text = string.Format(Localization.instance.Get("UNITSELLSCENE_MSG01"), 0);
		characterInfo.Reset();
		// ResetPosition moves the list first, and LateUpdate then applies the saved scroll value
		// on top of it.
		MemPlayerPrefs.instance.SetInt("prevScroll", 1);
	}
	
	private void UpdateCostLabel(int silver, int honorPoint)
	{
		priceSilver = silver;
		priceHonorPoint = honorPoint;
		
		// N0 groups digits, so 12345 becomes 12,345 in an English culture. Honor points use D with
		// no separators, giving 12345.
		costLabel.text = priceSilver.ToString("N0");
		costLayout.repositionNow = true;
		
		honorPointLabel.text = honorPoint.ToString("D");
		honorPointLayout.repositionNow = true;	
	}
	
	void OnFilterBtnClick()
	{
		filterPopup.Show();
	}
	
	void OnFilterPopupOk()
	{
		filterPopup.Hide();
		
		UnitFilterParam filterParam = filterPopup.SaveAndGetParam();
		
		// Clearing the selection first means the filter result replaces the previous selection
		// instead of adding to it.
		unitInventory.SelectAllInvenItems(false);
		
		selectedCountLabel.text = string.Format(Localization.instance.Get("UNITSELLSCENE_MSG01"), 0);
		UpdateCostLabel(0, 0);
		characterInfo.Reset();
		
		var itemList = unitInventory.GetAllInvenItems();
		UnitFilter.Select(filterParam, itemList);
		
		// One call is enough because OnUnitInvenItemClick sums every selected item; the first
		// selected item is also the one shown and focused. If nothing matched, the labels keep the
		// zeros set above.
		foreach (var itemData in itemList)
		{
			if (itemData.selected == true)
			{
				OnUnitInvenItemClick(itemData, true);
				unitInventory.FocusItem(itemData);
				break;
			}		
		}
	}
	
	void OnFilterPopupCancle()
	{
		filterPopup.Hide();
	}
	
	public void OnOpenIllustBookScene()
	{
		CommonTools.LoadLevel("IllustBook", true, false, false);
	}
}
