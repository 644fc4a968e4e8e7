/*
 * Shows the owned-character count against the inventory limit and runs the paid slot-expansion
 * flow. The parameterless OnCharacterSlotExpand starts CommonTools.ExpandCharacterSlot. Its popup
 * callback sends the expansion request only on SUBMIT, and the server reply updates the cached
 * slot count and crystals before the view is redrawn. The selling button saves the inventory
 * scroll position before loading the selling scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InvenExpandUI : MonoBehaviour
{
	public UILabel countLabel;
	public GameObject expandButton;
	
	// Use this for initialization
	void Start ()
	{
		Refresh();
	}

	/// <summary>
	/// The label reads owned/limit, so 37 owned with a limit of 50 gives "37/50". The expand button
	/// is hidden once the slot count reaches 400.
	/// </summary>
	public void Refresh()
	{
		countLabel.text = UserDB.instance.userOwnedCharacterCount + "/" + UserDB.instance.GetCharacterInvenMaxCount();
		if(UserDB.instance.characterSlotCount >= 400)
		{
			expandButton.SetActive(false);
		}
		else
		{
			expandButton.SetActive(true);
		}
	}

	void OnCharacterSlotExpand()
	{
		CommonTools.ExpandCharacterSlot(OnExpandPopup);
	}
	
	void OnExpandPopup(UIPopupState state)
	{
		if(state == UIPopupState.SUBMIT)
		{
			StartCoroutine(NetworkManager.instance.RequestSetCharacterSlotExpand(OnCharacterSlotExpand));
		}
	}
	
	/// <summary>
	/// The reply's SLOT_COUNT is the new absolute count and replaces the cached value, while COST
	/// is subtracted locally: 500 crystals with COST 50 leaves 450. On error nothing changes.
	/// </summary>
	void OnCharacterSlotExpand(Dictionary<string, object> result, string error)
	{
		if(!string.IsNullOrEmpty(error))
		{
			return;
		}
		
		int cost = Convert.ToInt32(result["COST"]);
		int count = Convert.ToInt32(result["SLOT_COUNT"]);
		
		UserDB.instance.characterSlotCount = count;
		UserDB.instance.crystal -= cost;
		
		List<KeyValuePair<string, string>> kvList = new List<KeyValuePair<string, string>>();
		kvList.Add(new KeyValuePair<string, string>("DETAIL_USAGE", "EXPAND_INVENTORY"));
		kvList.Add(new KeyValuePair<string, string>("COUNT", "1")); // 구매하는 경우만 판단
		MonoSingleton<ExternalSDKManager>.UniqueInstance.sendAppsFlyerEvent("USE_CRYSTAL", kvList);

		CommonTools.MessageBox( string.Format(Localization.instance.Get("INVENEXPANDUI_MSG01"), count ) );
		Refresh();
	}

	void OnCharacterSellingBtnClick()
	{
		GameObject go = GameObject.Find ("UnitInventoryUI");
		if(go != null)
		{
			UIScrollBar sb = go.transform.FindChild("Scroll Bar").GetComponent<UIScrollBar>();
			
			float nowScrollPos = sb.scrollValue;
			MemPlayerPrefs.instance.SetFloat("CharInfoUIScrollNowPosY", nowScrollPos);
		}
		
		CommonTools.LoadLevel ("UnitSellingScene");
	}
}
