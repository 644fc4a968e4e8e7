/*
 * Popup for managing one built defense tower: it shows the tower's stats and offers repair and
 * upgrade. Show closes any popup held in the static instance, adds a new copy from Resources and
 * calls SetInfo with the tower index. Repair and upgrade each confirm with the player and hide the
 * button set while the server request runs. They then write the returned values into UserDB and
 * refresh both the matching tower in PVPWarMainScene and this popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class PVPWarDefenseTowerManagerPopupUI : MonoBehaviour {

	private static PVPWarDefenseTowerManagerPopupUI _instance;
	
	public static PVPWarDefenseTowerManagerPopupUI instance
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
	
	void Awake()
	{
		// Each new popup registers itself, replacing the reference that Close acts on.
		_instance = this;
	}
	
	public static void Close()
	{
		if( instance )
		{
			instance.OnClose();
		}
		// Cleared even when no popup existed, so the next Show starts fresh.
		instance = null;
	}
	
	public void OnClose()
	{
		NGUITools.Destroy(this.gameObject);
	}
	
	public static void Show( int defenseTowerIndex )
	{
		if(instance != null)//이미 한 popup은 있다. 
		{
			Close();
		}
		
		// The popup is parented under the camera of the first registered UIRoot.
		UIRoot root = UIRoot.list[0];
		Camera cam = root.GetComponentInChildren<Camera>();
		Transform parent = cam.transform;
		PVPWarDefenseTowerManagerPopupUI result = CommonTools.AddChild(parent.gameObject, Resources.Load( "Prefabs/PVPWarDefenseTowerManagerPopupUI" ) as GameObject).GetComponent<PVPWarDefenseTowerManagerPopupUI>();
		result.SetInfo( defenseTowerIndex );
	}
	
	
	public PVPWarDefenseTowerInfoPrefab defenseTowerInfoUI;
	public GameObject btnSetObject;
	public GameObject btnUpgrade;
	public GameObject btnRepair;
	public GameObject btnClose;
	
	/// <summary>
	/// -1 until SetInfo runs; every button handler indexes the UserDB arrays with it, so SetInfo
	/// must come first.
	/// </summary>
	private int mIndex = -1;
	
	public void SetInfo( int index )
	{
		mIndex = index;
		
		int durability = UserDB.instance.pvpWarBuildingInfo.defense_tower_durability[mIndex];
		int level = UserDB.instance.pvpWarBuildingInfo.defense_tower_level[mIndex];
		GameDB.PVPDefenseTowerInfo info = GameDB.instance.GetPVPDefenseTowerInfo(mIndex, level);
		
		defenseTowerInfoUI.SetInfo( info, durability );
	}
	
	public void Refresh()
	{
		SetInfo(mIndex);
	}
	
	void OnRepairButtonClick()
	{
		int selectLevel = UserDB.instance.pvpWarBuildingInfo.defense_tower_level[mIndex];
		int selectDurability = UserDB.instance.pvpWarBuildingInfo.defense_tower_durability[mIndex];
		if(selectDurability >= 100)//100%인 타워를 repair하려면 메세지를 보내준다.
		{
			CommonTools.MessageBox(Localization.Localize("CANNOT_REPAIR"), UIPopupType.OK);
			return;
		}
		GameDB.PVPDefenseTowerInfo info = GameDB.instance.GetPVPDefenseTowerInfo(mIndex, selectLevel);
		if(info != null)
		{
			// Cost grows with missing durability: with repair_silver_per_1 at 20 and durability at
			// 70, the price is 20 * 30 = 600 silver.
			int silver = info.repair_silver_per_1 * (100 - selectDurability);
			
			string msg = string.Format(Localization.Localize("PVPWAR_ASK_DEFENSETOWER_UPGRADE"), silver);
			CommonTools.MessageBox(msg, UIPopupType.YN, OnRepairMessageBoxResult);
		}
	}
	
	private void OnRepairMessageBoxResult(UIPopupState state)
	{
		if(state == UIPopupState.SUBMIT)
		{
			// The buttons stay hidden until the reply arrives, so a second request cannot start in
			// the meantime.
			btnSetObject.SetActive(false);
			StartCoroutine(NetworkManager.instance.RequestPVPWarRepairDefenseTower( mIndex, OnRepairNetworkResult ));
		}
	}
	
	void OnRepairNetworkResult(Dictionary<string, object> result, string error)
	{
		// Restored before the error check, so the buttons come back on failure too.
		btnSetObject.SetActive(true);
		
		if(!string.IsNullOrEmpty(error))
			return;
		
		UserDB.instance.silver -= System.Convert.ToInt32(result["SILVER_COST"]);
		int slotIndex = System.Convert.ToInt32(result["SLOT_INDEX"]);
		// Only durability changes here; a repair leaves the level as it is.
		UserDB.instance.pvpWarBuildingInfo.defense_tower_durability[slotIndex] = System.Convert.ToInt32(result["DEFENSE_TOWER_DURABILITY"]);
		
		CommonTools.MessageBox(Localization.instance.Get("PVPWAR_DEFENSE_TOWER_REPAIRE_COMPLETE"), UIPopupType.OK);
		
		// The tower on the main scene is found by the server's slot index.
		PVPWarMainScene.instance.defenseTowerUIs[slotIndex].Refresh();
		Refresh();
	}
	
	private void OnUpgradeButtonClick()
	{
		int currentLevel = UserDB.instance.pvpWarBuildingInfo.defense_tower_level[mIndex];
		GameDB.PVPDefenseTowerInfo current = GameDB.instance.GetPVPDefenseTowerInfo(mIndex, currentLevel);
		GameDB.PVPDefenseTowerInfo upgrade = GameDB.instance.GetPVPDefenseTowerInfo(mIndex, currentLevel + 1);
		
		// No row for the next level means the tower is already at max level.
		if(upgrade == null)
		{
			CommonTools.MessageBox(Localization.instance.Get("PVPWAR_UPGRADE_ALREADY_MAX_LEVEL"), UIPopupType.OK);
			return;
		}
		
		if(UserDB.instance.pvpWarBuildingInfo.tax_storage_level < upgrade.unlock_tax_storage_level)
		{
			CommonTools.MessageBox(string.Format(Localization.instance.Get("PVPWAR_UPGRADE_LIMIT_LEVEL"), upgrade.unlock_tax_storage_level + 1 ), UIPopupType.OK);
			return;
		}
		
		// Silver is checked before the confirm dialog is shown.
		if(!CommonTools.CheckMoney(MoneyType.Silver, upgrade.upgrade_cost))
		{
			return;
		}
		
		// Both panels use the small prefab, one for the current stats and one for the next
		// level's. No durability is passed, so SetInfo's default of 0 applies.
		GameObject preObject = Resources.Load( "Prefabs/PVPWarDefenseTowerInfoPrefabSmall" ) as GameObject;
		GameObject infoPrefab1 = Instantiate(preObject) as GameObject;
		infoPrefab1.GetComponent<PVPWarDefenseTowerInfoPrefab>().SetInfo(current);
		GameObject infoPrefab2 = Instantiate(preObject) as GameObject;
		infoPrefab2.GetComponent<PVPWarDefenseTowerInfoPrefab>().SetInfo(upgrade);
						
		PVPWarUpgradeConfirmUI msg = PVPWarUpgradeConfirmUI.Show(upgrade.upgrade_cost, infoPrefab1, infoPrefab2, OnUpgradeMessageBoxResult, null);
	}
	
	private void OnUpgradeMessageBoxResult(object param)
	{
		btnSetObject.SetActive(false);
		StartCoroutine(NetworkManager.instance.RequestPVPWarUpgradeDefenseTower( mIndex, OnUpgradeNetworkResult ));
	}
	
	/// <summary>
	/// On success the level is updated and the buttons return after the completion popup is shown;
	/// on error they return at once.
	/// </summary>
	private void OnUpgradeNetworkResult(Dictionary<string, object> result, string error)
	{
		if(!string.IsNullOrEmpty(error))
		{
			btnSetObject.SetActive(true);
			return;
		}
		
		UserDB.instance.silver -= System.Convert.ToInt32(result["SILVER_COST"]);
		int slotIndex = System.Convert.ToInt32( result["SLOT_INDEX"] );
		UserDB.instance.pvpWarBuildingInfo.defense_tower_level[slotIndex] = System.Convert.ToInt32( result["DEFENSE_TOWER_LEVEL"] );
		
		CommonTools.MessageBox(Localization.instance.Get("PVPWAR_UPGRADE_COMPLETE"), UIPopupType.OK);
		btnSetObject.SetActive(true);
		PVPWarMainScene.instance.defenseTowerUIs[slotIndex].Refresh();
		Refresh();
	}
}
