/*
 * Applies server responses about AP, character slots and daily quests to the shared UserDB
 * singleton, and shows the matching popup. The instance getter creates a hidden
 * "@NetworkCommonHandler" GameObject on first access, and Awake registers it with
 * DontDestroyableOnLoad. Both AP recovery callbacks return early when error text is present, then
 * pass the response to OnAPInfoResult, which stores AP and its update time and schedules or
 * cancels local push 10. The other callbacks read fixed keys from the result dictionary and write
 * them into UserDB.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class NetworkCommonHandler : MonoBehaviour
{
	public NetworkCommonHandler() { }	

	static NetworkCommonHandler _instance;
	public static NetworkCommonHandler instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject go = new GameObject("@NetworkCommonHandler");
				_instance = go.AddComponent<NetworkCommonHandler>();
			}

			return _instance;
		}
	}



	void Awake()
	{
		DontDestroyableOnLoad.Join(this);
	}

	//////////////////////////////////////////////////
	// AP
	//////////////////////////////////////////////////

	public void OnAPRecoveryResult(Dictionary<string, object> result, string error)
	{
		// Any non-empty error means the request failed, so UserDB, the inventory and the popup are
		// all left untouched.
		if(string.IsNullOrEmpty(error) == false) return;

		NetworkCommonHandler.instance.OnAPInfoResult(result);

		//인벤토리 아이템 액션
		UserDB.instance.RemoveItemFromInventory(100,1);

		CommonTools.MessageBox(Localization.instance.Get("NETWORKCOMMON_MSG01"), UIPopupType.OK);
	}

	public void OnAPRecoveryByCrystal(Dictionary<string, object> result, string error)
	{
		if(string.IsNullOrEmpty(error) == false) return;

		NetworkCommonHandler.instance.OnAPInfoResult(result);
		// Crystal and the buy count take the server's totals rather than being adjusted locally.
		UserDB.instance.crystal			= Convert.ToInt32(result["CRYSTAL"]);
		UserDB.instance.buyApCount		= Convert.ToInt32(result["BUY_AP_COUNT"]);

		CommonTools.MessageBox(Localization.instance.Get("NETWORKCOMMON_MSG01"), UIPopupType.OK);
	}
	// AP
	public void OnAPInfoResult(Dictionary<string, object> apInfo)
	{
        // Responses without both keys leave AP and the push schedule unchanged.
        if (apInfo.ContainsKey("AP") == false || apInfo.ContainsKey ("AP_UPDATED_TIME") == false)
			return;

        DateTime startDateTime = new DateTime(1970, 1, 1);
        UserDB.instance.ap				= Convert.ToInt32(apInfo["AP"]);
		// AP_UPDATED_TIME is milliseconds since the Unix epoch; it is cut to whole seconds and
		// added to 1970-01-01, which ToLocalTime treats as UTC, e.g. 1500000000123 becomes
		// 1500000000 seconds.
		UserDB.instance.apUpdatedTime	= startDateTime.AddSeconds((int)((Convert.ToInt64(apInfo["AP_UPDATED_TIME"]))/1000)).ToLocalTime();

		//AP 푸시 노티	
		int rcoverPeriod = GameDB.instance.GetBalanceSettingValue("recovery_ap_period_min");
		int recoveryValue = UserDB.instance.maxAp - UserDB.instance.ap;
		
		// Seconds until AP is full: period minutes × missing points × 60, e.g. period 5, maxAp 50,
		// ap 47 gives 3 × 5 × 60 = 900.
		int completeTime = rcoverPeriod*recoveryValue*60;
		
		// Push 10 is set only when AP is below max and the user enabled AP pushes; otherwise it is
		// cancelled so an earlier schedule cannot fire.
		if(recoveryValue > 0 && UserDB.instance.pushOption.ap == true)
			FFNotificationController.UniqueInstance.SetLocalPush(10, completeTime, Localization.instance.Get("COMPLETE_RECOVERAP"));
		else
			FFNotificationController.UniqueInstance.CancelLocalPush (10);
	}

	//////////////////////////////////////////////////
	// CharacterSlot
	//////////////////////////////////////////////////
	public void OnCharacterSlotExpand(Dictionary<string, object> result, string error)
	{
        if (string.IsNullOrEmpty(error) == false) return;

        int cystalPrice	= Convert.ToInt32(result["COST"]);
        int slotCount	= Convert.ToInt32(result["SLOT_COUNT"]);
		UserDB.instance.characterSlotCount = slotCount;
		// The slot count takes the server value, but crystal is reduced locally by COST.
		UserDB.instance.crystal -= cystalPrice;


		List<KeyValuePair<string, string>> eventValues = new List<KeyValuePair<string, string>>();
		eventValues.Add(new KeyValuePair<string, string>("DETAIL_USAGE", "EXPAND_INVENTORY"));
		eventValues.Add(new KeyValuePair<string, string>("COUNT", "1"));
		MonoSingleton<ExternalSDKManager>.UniqueInstance.sendAppsFlyerEvent("USE_CRYSTAL", eventValues);

		CommonTools.MessageBox(string.Format(Localization.instance.Get("INVENEXPANDUI_MSG01"), slotCount), UIPopupType.OK);
	}

	//////////////////////////////////////////////////
	// DailyQuest
	//////////////////////////////////////////////////
	public void OnDailyQuestComplete(Dictionary<string, object> result)
	{
		// There is no error argument here; QUEST_ID and QUEST_COUNT must be present, or the lookup
		// throws.
		int questID = Convert.ToInt32(result["QUEST_ID"]);
		int completeCount = Convert.ToInt32(result["QUEST_COUNT"]);
		UserDB.instance.SetUserQuestCompleteCount(questID,completeCount);
	}
}
