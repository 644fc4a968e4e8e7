/*
 * Draws one defense tower slot of the PvP war base and drives building it. Level and durability
 * come from the UserDB.pvpWarBuildingInfo arrays, indexed by the slot index. A level of -1 means
 * nothing is built; otherwise levels are zero-based and shown plus one. Building runs from the
 * click through the VIP and table checks, a confirm dialog, the same checks again plus a silver
 * check, and a server request, whose values are written to UserDB before Refresh redraws. Clicking
 * a built tower opens PVPWarDefenseTowerManagerPopupUI for this index.
 */
using UnityEngine;
using System.Collections.Generic;

public class PVPWarDefenseTower : MonoBehaviour {

	public UIMapObject mapObjectUI;
	public UISlider durabilityBar;

	/// <summary>
	/// Slot index into the pvpWarBuildingInfo tower arrays and the GameDB tower table; set by
	/// SetMyDefenseTower.
	/// </summary>
	public int index { get; private set; }

	public GameObject	buildButton;
	public GameObject	simpleInfoUI;
	public UISprite		buildLockIcon;

	public UILabel		levelLabel;

	public GameObject	emptyIcon;

	public Transform buildButtonLabel;

	/// <summary>
	/// True when an unbuilt slot needs a higher tax storage level; only Refresh sets it.
	/// </summary>
	public bool	buildLock{ get; private set; }

	public void SetMyDefenseTower(int index)
	{
		this.index = index;
		Refresh();
	}

	/// <summary>
	/// Draws a tower from the given values instead of UserDB, never with a build button; a negative
	/// level leaves the slot with everything hidden.
	/// </summary>
	public void SetDefenseTower(int index, int level, int durability)
	{
	    buildButton.SetActive(false);
		simpleInfoUI.SetActive(false);
		if (emptyIcon) emptyIcon.SetActive(false);
		if (level >= 0)
		{
		    simpleInfoUI.SetActive(true);
			GameDB.PVPDefenseTowerInfo info = GameDB.instance.GetPVPDefenseTowerInfo(index, level);
			mapObjectUI.SetMapObject(info.prefab_name);
	        mapObjectUI.SetColor(new Color32(0xff,0xff,0xff,0xff));
			// Durability is a percentage: 75 becomes a slider value of 0.75.
			float normalize = (float)durability / 100;
			durabilityBar.sliderValue = normalize;

			// Level is zero-based, so level 0 is shown as 1 after the localized prefix.
			levelLabel.text = Localization.instance.Get("LEVEL_ADDR") + string.Format(" {0}", level + 1);
		}
	}
	
	public void Refresh()
	{
		int level = UserDB.instance.pvpWarBuildingInfo.defense_tower_level[index];
		int durability = UserDB.instance.pvpWarBuildingInfo.defense_tower_durability[index];
		if(level == -1)//아직 짓지 않은 건물이라면
		{
			simpleInfoUI.SetActive(false);
			buildButton.SetActive(true);
			GameDB.PVPDefenseTowerInfo info = GameDB.instance.GetPVPDefenseTowerInfo(index, 0);//level 없음.
			if(emptyIcon) emptyIcon.SetActive(true);
			mapObjectUI.gameObject.SetActive(false);
			// The tower's own collider is off while it is unbuilt, so the body takes no NGUI
			// clicks and only the build button reacts.
			collider.enabled = false;
			// The level 0 row's unlock_tax_storage_level decides the lock; for example, unlock
			// level 3 with tax storage at 2 locks building.
			if(UserDB.instance.pvpWarBuildingInfo.tax_storage_level < info.unlock_tax_storage_level)
			{
				buildLock = true;
			}
			else
			{
				buildLock = false;
			}
			buildLockIcon.gameObject.SetActive(buildLock);
			if(!buildLock)
			{
				Vector3 orgPos = buildButtonLabel.localPosition;
				orgPos.x = 0.0f;
				buildButtonLabel.localPosition = orgPos;
			}
		}
		else
		{
			simpleInfoUI.SetActive(true);
			buildButton.SetActive(false);
			if(emptyIcon) emptyIcon.SetActive(false);
			GameDB.PVPDefenseTowerInfo info = GameDB.instance.GetPVPDefenseTowerInfo(index, level);
			mapObjectUI.gameObject.SetActive(true);
			mapObjectUI.SetMapObject(info.prefab_name);
			mapObjectUI.SetColor(new Color32(0xff,0xff,0xff,0xff));
			collider.enabled = true;
			buildLock = false;
			float normalize = (float)durability / 100;
			durabilityBar.sliderValue = normalize;
			
			levelLabel.text = Localization.instance.Get("LEVEL_ADDR") + string.Format(" {0}", level + 1);
			if(!buildLock)
			{
				Vector3 orgPos = buildButtonLabel.localPosition;
				orgPos.x = 0.0f;
				buildButtonLabel.localPosition = orgPos;
			}
		}
	}
	
	public void OnBuildButtonClick()
	{
		// The VIP benefit caps how many towers can be built: the tower at index 2 needs a
		// reward_pvp_tower of at least 3. Failing that, a yes/no popup offers the VIP shop through
		// OnVipBuildingPopup.
		if(UserDB.instance.vipLevelInfo.reward_pvp_tower < index+1)
		{
			int requireVipLevel = VipRequisiteLevel.reward_pvp_tower(index+1);
			UIPopup uiPopup = CommonTools.MessageBox(string.Format(Localization.instance.Get("VIP_PVP_BUILD_TOWER"), requireVipLevel ), UIPopupType.YN, OnVipBuildingPopup);
			uiPopup.ChangeButtonName(UIPopupState.SUBMIT, Localization.Localize("INQUIRE_VIP"));
			return;
		}
		
		// Next level to reach; for an unbuilt tower this is -1 + 1 = 0, the build level.
		int level = UserDB.instance.pvpWarBuildingInfo.defense_tower_level[index] + 1;
		GameDB.PVPDefenseTowerInfo info = GameDB.instance.GetPVPDefenseTowerInfo(index, level);
		if(info == null)//maxLevel Check
		{
			CommonTools.MessageBox(Localization.instance.Get("PVP_TAX_STORAGE_UPGRADE_LEVEL_MAX"), UIPopupType.OK);
			return;
		}
		
		// Unlock levels are zero-based like tower levels, so the message shows them plus one. A
		// level of 0 gives the build message and any other level the upgrade message.
		if(UserDB.instance.pvpWarBuildingInfo.tax_storage_level < info.unlock_tax_storage_level)
		{
			if(level == 0)
				CommonTools.MessageBox(string.Format(Localization.instance.Get("PVP_DEFENSETOWER_BUILD_LEVEL_LIMIT"), info.unlock_tax_storage_level + 1 ), UIPopupType.OK);
			else
				CommonTools.MessageBox(string.Format(Localization.instance.Get("PVP_DEFENSETOWER_UPGRADE_LEVEL_LIMIT"), info.unlock_tax_storage_level + 1 ), UIPopupType.OK);
			return;
		}
					
		// The dialog shows the level 0 stats and their upgrade_cost, since Refresh shows this
		// button only on unbuilt slots.
		GameDB.PVPDefenseTowerInfo buildInfo = GameDB.instance.GetPVPDefenseTowerInfo(index, 0);
		GameObject infoPrefab = Instantiate(Resources.Load("Prefabs/PVPWarDefenseTowerInfoPrefab")) as GameObject;
		infoPrefab.GetComponent<PVPWarDefenseTowerInfoPrefab>().SetInfo(buildInfo);
					
		PVPWarArrangeConfirmUI msg = PVPWarArrangeConfirmUI.Show(buildInfo.upgrade_cost, infoPrefab, new PVPWarArrangeConfirmUI.OkClickDelegate(OnBuildMessageBoxResult));
		msg.msgLabel.text = Localization.instance.Get("PVP_DEFENSETOWER_BUILD_MSG");
		msg.titleLabel.text = Localization.instance.Get("PVP_DEFENSETOWER_BUILD_CAPTION");
	}
	
	private void OnVipBuildingPopup(UIPopupState state)
	{
		if(state == UIPopupState.SUBMIT)
		{
			ItemShopUI.Show(ITEMSHOPCATEGORY.VIP_BENEFIT);
		}
	}

	/// <summary>
	/// Runs after the dialog is confirmed, taking args[0] as the silver needed. The max-level and
	/// tax storage checks run again against the current UserDB values, and the request is sent only
	/// if CheckMoney passes.
	/// </summary>
	public void OnBuildMessageBoxResult(params object[] args)
	{
		int needSilver = System.Convert.ToInt32(args[0]);

		int level = UserDB.instance.pvpWarBuildingInfo.defense_tower_level[index] + 1;
		GameDB.PVPDefenseTowerInfo info = GameDB.instance.GetPVPDefenseTowerInfo(index, level);
		if(info == null)//maxLevel Check
		{
			CommonTools.MessageBox(Localization.instance.Get("PVP_TAX_STORAGE_UPGRADE_LEVEL_MAX"), UIPopupType.OK);
			return;
		}
		
		if(UserDB.instance.pvpWarBuildingInfo.tax_storage_level < info.unlock_tax_storage_level)
		{
			if(level == 0)
				CommonTools.MessageBox(string.Format(Localization.instance.Get("PVP_DEFENSETOWER_BUILD_LEVEL_LIMIT"), info.unlock_tax_storage_level + 1 ), UIPopupType.OK);
			else
				CommonTools.MessageBox(string.Format(Localization.instance.Get("PVP_DEFENSETOWER_UPGRADE_LEVEL_LIMIT"), info.unlock_tax_storage_level + 1 ), UIPopupType.OK);
			return;
		}
		
		if(CommonTools.CheckMoney(MoneyType.Silver, needSilver ))
		{
			StartCoroutine(NetworkManager.instance.RequestPVPWarUpgradeDefenseTower( index, OnBuildNetworkResult ));
		}
	}
	
	void OnBuildNetworkResult(Dictionary<string, object> result, string error)
	{
		// On an error nothing in UserDB changes and the tower keeps its old look.
		if(!string.IsNullOrEmpty(error))
			return;
		
		UserDB.instance.silver -= System.Convert.ToInt32(result["SILVER_COST"]);
		
		// The server's slot index, not this tower's index, chooses which array entries are
		// updated; Refresh then redraws only this tower.
		int slotIndex = System.Convert.ToInt32( result["SLOT_INDEX"] );
		UserDB.instance.pvpWarBuildingInfo.defense_tower_level[slotIndex] = System.Convert.ToInt32( result["DEFENSE_TOWER_LEVEL"] );
		UserDB.instance.pvpWarBuildingInfo.defense_tower_durability[slotIndex] = System.Convert.ToInt32( result["DEFENSE_TOWER_DURABILITY"] );
		
		Refresh();
	}
	
	
	public void OnBuildingClick()
	{
		PVPWarDefenseTowerManagerPopupUI.Show(index);
	}
	
	public void OnLockClick()
	{
		GameDB.PVPDefenseTowerInfo info = GameDB.instance.GetPVPDefenseTowerInfo(index, 0);
		CommonTools.MessageBox(string.Format(Localization.instance.Get("PVP_DEFENSETOWER_UPGRADE_LEVEL_LIMIT"), info.unlock_tax_storage_level + 1 ), UIPopupType.OK);
	}
}
