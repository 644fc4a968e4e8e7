/*
 * Sends game analytics, attribution and ad calls to several third-party SDKs. Awake does three
 * steps in order: it creates a Google Analytics tracker when the launch profile lists one, runs an
 * Android setup step, then starts Fox sessions and configures AppsFlyer. Game code then calls the
 * public senders for logins, character gains, purchases and battle results. Each sender turns its
 * arguments into events for Tapjoy, AppsFlyer, InMobi, PartyTrack or TalkingData. The InMobi and
 * PartyTrack calls do nothing unless their key fields are non-empty. The TalkingData calls do
 * nothing unless ActiveTDGA is true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using TapjoyUnity;
using System;

public class ExternalSDKManager : MonoSingleton<ExternalSDKManager>
{
	/// <summary>
	/// A non-empty value is what turns on every InMobi call through IsEnableInmobi. The value is
	/// also passed to InMobiAndroid.init.
	/// </summary>
	private string InmobiAppID = string.Empty;
	/// <summary>
	/// The same id is used both to load the interstitial and to create the banner.
	/// </summary>
	private string InmobiAdAppID = string.Empty;
	/// <summary>
	/// Only PartyTrackAppKey decides whether PartyTrack is on. This id is passed alongside the key
	/// to Partytrack.start.
	/// </summary>
	private int PartyTrackAppID = 0;
	private string PartyTrackAppKey = string.Empty;
	private string TDGA_appID = string.Empty;
	private string TDGA_channelId = string.Empty;
	/// <summary>
	/// The dev key handed to AppsFlyer.setAppsFlyerKey in InitAppsFlyer.
	/// </summary>
	private string appsFlyerID = "YOUR_APPSFLYER_DEV_KEY";

	/// <summary>
	/// Set by SetAccount. While it is null, SetLevel and SetGameServer log an error and return, so
	/// SetAccount has to succeed before either of them can take effect.
	/// </summary>
	private TDGAAccount account;

	/// <summary>
	/// The order matters: plugins are created first, then configured, then started. As a result the
	/// Fox and AppsFlyer start calls run after any Google Analytics tracker exists.
	/// </summary>
	void Awake ()
	{
		LoadPlugins ();
		SetupPlugins ();
		StartPlugins ();
	}

	private void LoadPlugins()
	{
		// The profile list is read directly, so LaunchEnv.profile and its extSdkList must already
		// be set when Awake runs.
		List<LaunchProfile.ExtSdk> plugins = LaunchEnv.profile.extSdkList;
		for (int i = 0; i < plugins.Count; ++i) {
			LaunchProfile.ExtSdk plugin = plugins [i];
			// Only entries named exactly GoogleAnalyticsV3 act here. Each call to
			// GaV3Manager.Create destroys the previous tracker, so if the entry appears twice, the
			// last one wins.
			if (plugin.name == "GoogleAnalyticsV3") {
				GaV3Manager.Create(plugin);
			}
		}
	}


	void SetupPlugins ()
	{
		SetSDKProperties_Android ();
	}

	void StartPlugins ()
	{
		FoxPlugin.sendConversion ("default");
		FoxPlugin.sendStartSession ();
		InitAppsFlyer ();
	}

	void OnEnable ()
	{
	}

	void OnDestroy ()
	{
		Debug.Log ("onDestroy");
	}

	void OnDisable ()
	{
	}

	/// <summary>
	/// These InMobi handlers only log. The ones that receive a data dictionary dump it with
	/// Prime31.Utils.logObject.
	/// </summary>
	void onDismissInterstitialScreenEvent ()
	{
		Debug.Log ("[inmobi] onDismissInterstitialScreenEvent");
	}

	void onInterstitialFailedEvent (IMErrorCode error)
	{
		Debug.Log ("[inmobi] onInterstitialFailedEvent: " + error);
	}

	void onInterstitialInteractionEvent (Dictionary<string,object> data)
	{
		Debug.Log ("[inmobi] onInterstitialInteractionEvent");
		Prime31.Utils.logObject (data);
	}

	void onInterstitialLoadedEvent ()
	{
		Debug.Log ("[inmobi] onInterstitialLoadedEvent");
	}

	void onLeaveApplicationEvent ()
	{
		Debug.Log ("[inmobi] onLeaveApplicationEvent");
	}

	void onShowInterstitialScreenEvent ()
	{
		Debug.Log ("[inmobi] onShowInterstitialScreenEvent");
	}

	void onIncentCompletedEvent (Dictionary<string,object> data)
	{
		Debug.Log ("[inmobi] onIncentCompletedEvent");
		Prime31.Utils.logObject (data);
	}

	void onBannerInteractionEvent (Dictionary<string,object> data)
	{
		Debug.Log ("[inmobi] onBannerInteractionEvent");
		Prime31.Utils.logObject (data);
	}

	void onBannerRequestFailedEvent (IMErrorCode error)
	{
		Debug.Log ("[inmobi] onBannerRequestFailedEvent: " + error);
	}

	void onBannerRequestSucceededEvent ()
	{
		Debug.Log ("[inmobi] onBannerRequestSucceededEvent");
	}

	void onDismissBannerScreenEvent ()
	{
		Debug.Log ("[inmobi] onDismissBannerScreenEvent");
	}

	void onShowBannerScreenEvent ()
	{
		Debug.Log ("[inmobi] onShowBannerScreenEvent");
	}

	#region Common

	/// <summary>
	/// Length is read without a null check, so this needs a non-null string. An empty string means
	/// disabled.
	/// </summary>
	private bool IsEnableInmobi ()
	{
		if (InmobiAppID.Length > 0) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only the key is checked, so a key paired with an id of 0 still counts as enabled.
	/// </summary>
	private bool IsEnablePartyTrack ()
	{
		if (PartyTrackAppKey.Length > 0) {
			return true;
		}
		return false;
	}

	#endregion


	void SetSDKProperties_Android ()
	{
	}

	void SetSDKProperties_iOS ()
	{
	}

	/// <summary>
	/// Initialises InMobi with the language set to jpn, then at once starts loading an interstitial
	/// for InmobiAdAppID. This means a load has begun before ShowInterstitial is called.
	/// </summary>
	public void InitialInMobi ()
	{
		if (IsEnableInmobi ()) {
			Dictionary<string, string> content = new Dictionary<string, string> ();
			content.Add ("language", "jpn");
			
			InMobiAndroid.init (InmobiAppID, content);
			InMobiAndroid.loadInterstitial (InmobiAdAppID);
		}
	}

	public void ShowInterstitial ()
	{
		if (!IsEnableInmobi ()) {
			return;
		}
	
		InMobiAndroid.showInterstitial ();
	}

	public void TrackInmobiEvent (string trackTag)
	{
		if (!IsEnableInmobi ()) {
			return;
		}
	
		InMobiAndroid.tagEvent (trackTag, null);
	}

	public void ShowInmobiBanner ()
	{
		if (!IsEnableInmobi ()) {
			return;
		}

		// Places a banner at the bottom centre. The size constant and the final -1 are passed to
		// the SDK unchanged.
		InMobiAndroid.createBanner (InMobiAdPosition.BottomCenter, InmobiAdAppID, InMobiAdSize.Banner_to_728x90, -1);
	}

	public void DestroyBanner ()
	{
		if (!IsEnableInmobi ()) {
			return;
		}
		InMobiAndroid.destroyBanner ();
	}

	public void StartPartyTrack ()
	{
		if (!IsEnablePartyTrack ()) {
			return; 	
		}
		Partytrack.start (PartyTrackAppID, PartyTrackAppKey);
	}

	public void SendPartyTrackEvent (int nEventID)
	{
		if (!IsEnablePartyTrack ()) {
			return;
		}
		Partytrack.sendEvent (nEventID);
	}

	/// <summary>
	/// The parameter order here differs from Partytrack.sendPayment, which takes name, count,
	/// currency, price. The arguments are reordered to match.
	/// </summary>
	public void SendPatryTrackPayment (string itemName, float itemPrice, string currency, int itemNum)
	{
		if (!IsEnablePartyTrack ()) {
			return;
		}
		
		Partytrack.sendPayment (itemName, itemNum, currency, itemPrice);
	}

	#region Tapjoy

	/// <summary>
	/// A linear scan by exact name. It returns true for any listed SDK name, including entries that
	/// LoadPlugins does nothing with.
	/// </summary>
	public bool isPluginLoaded (string name)
	{
		List<LaunchProfile.ExtSdk> plugins = LaunchEnv.profile.extSdkList;
		for (int i = 0; i < plugins.Count; ++i) {
			if (plugins [i].name == name) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Tapjoy content Placement
	/// </summary>
	/// <param name="name">Name.</param>
	public void sendTapjoyPlacement (string name)
	{
		// If CreatePlacement returns null, no content is requested and nothing is logged.
		TJPlacement placement = TJPlacement.CreatePlacement (name);
		if (placement != null) {
			placement.RequestContent ();
			string log = "Requesting content for placement: " + name;
			CommonTools.Log (log);
		}
	}

	/// <summary>
	/// Tapjoy event
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="value">Value.</param>
	public void sendTapjoyEvent (string name, long value)
	{
		Tapjoy.TrackEvent (name, value);
		string log = string.Format ("[sendTapjoyEvent] name : {0} , value {1}", name, value);
		CommonTools.Log (log);
	}

	public void sendTapjoyEvent (string category, string name, long value)
	{
		Tapjoy.TrackEvent (category, name, value);
		string log = string.Format ("[sendTapjoyEvent] category : {0}, name : {1} , value {2}", category, name, value);
		CommonTools.Log (log);
	}

	public void sendTapjoyEvent (string category, string name, string parameter, string valueName, long value)
	{
		// The parameter goes in as the third argument and null as the fourth. The log line leaves
		// out the parameter.
		Tapjoy.TrackEvent (category, name, parameter, null, valueName, value);
		string log = string.Format ("[sendTapjoyEvent] category : {0}, name : {1} , valueName {2}, value {3}", category, name, valueName, value);
		CommonTools.Log (log);
	}



	/// <summary>
	/// Tapjoy Login.
	/// </summary>
	public void sendAfterLogin ()
	{
		sendTapjoyInit ();
	}

	/// <summary>
	/// Reads pmangid and level from UserDB.instance, so user data must be loaded first. That is why
	/// it runs from sendAfterLogin.
	/// </summary>
	void sendTapjoyInit ()
	{
		
		Tapjoy.SetUserID (UserDB.instance.pmangid);
		Tapjoy.SetUserLevel (UserDB.instance.level);
		CommonTools.Log ("sendTapjoyInit : " + UserDB.instance.pmangid + " : " + UserDB.instance.level.ToString ());

	}

	/// <summary>
	/// Send Get character.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="grade">Grade.</param>
	public void sendGetcharacter (int id, int grade)
	{
		// The grade is shifted up by one, so grade 0 gives "Get Character 1". The name serves as
		// both the event name and the value name; the id is the parameter and the value is 1.
		string name = "Get Character " + (grade + 1).ToString ();

		sendTapjoyEvent ("Player", name, id.ToString (), name, 1);
	}

	/// <summary>
	/// Sends the tapjoy event battle result.
	/// </summary>
	/// <param name="gameMode">Game mode.</param>
	/// <param name="regionid">Regionid.</param>
	/// <param name="baseid">Baseid.</param>
	/// <param name="srl">Srl.</param>
	/// <param name="win">If set to <c>true</c> win.</param>
	public void sendTapjoyEventBattleResult (BattleSetupInfo.GameMode gameMode, int regionid, int baseid, long srl, bool win)
	{
		#region Win

		string winlose = "lose";
		if (win) {
			winlose = "win";
		}

		#endregion

		#region Mode Sort

		switch (gameMode) {
		case BattleSetupInfo.GameMode.PvE:

			// findPvE
			UserDB.UserPvECompletionInfo pveinfo = UserDB.instance.GetPvECompletionInfo (regionid, baseid);

			// Reports only when UserDB holds no completion record for this region and base pair.
			// Week regions report as WeekDungeon and all others as PvE, both keyed by baseid.
			if (pveinfo == null) {
				GameDB.GamePvERegion region = GameDB.instance.GetPvERegion (regionid);
				
				if (region.regionType == PVERegionType.Week) {
					sendTapjoyEvent ("MAP", "WeekDungeon", baseid.ToString (), winlose, 1);
				} else {
					sendTapjoyEvent ("MAP", "PvE", baseid.ToString (), winlose, 1);
				}
			}
			
			break;

		// Dungeon is keyed by regionid and EventDungeon by srl. Any other game mode sends nothing
		// to Tapjoy.
		case BattleSetupInfo.GameMode.Dungeon:
			#region Mode Dungeon

			sendTapjoyEvent ("MAP", "WeaponDungeon", regionid.ToString (), winlose, 1);
			
			#endregion
			break;
		case BattleSetupInfo.GameMode.EventDungeon:
			#region Mode EventDungeon

			sendTapjoyEvent ("MAP", "EventDungeon", srl.ToString (), winlose, 1);

			#endregion
			break;
		}

		#endregion
	}

	#endregion

	/// <summary>
	/// Turns a battle outcome into one or more AppsFlyer events, each built as a key/value list.
	/// Unlike the Tapjoy version, this also covers raid, PvP, tower and guild modes, and PvE can
	/// emit extra grade events.
	/// </summary>
	public void sendAppsFlyerBattleResult (BattleSetupInfo.GameMode gameMode, Dictionary<string, object> result, int regionid, int baseid, long srl, bool win)
	{
		#region Win

		string winlose = "lose";
		if (win) {
			winlose = "win";
		}

		#endregion
		
		#region Mode Sort
		
		switch (gameMode) {
			
		case BattleSetupInfo.GameMode.PvE:
			
			// Each GRADE_LIST entry of 4 or more sends its own PVE_GRADE_CLEAR event. The region
			// key uses regionid mod 10; for example, regionid 23 gives the key PVE_3 with the
			// value "23".
			if (result.ContainsKey ("GRADE_LIST")) {
				List<System.Object> gradelist	= new List<System.Object> ();
				gradelist		= result ["GRADE_LIST"] as List<System.Object>;
				
				for (int i = 0; i < gradelist.Count; ++i) {
					int grade	= System.Convert.ToInt32 (gradelist [i]);

					if (grade >= 4) {
						int	region	= regionid % 10;
						
						List<System.Collections.Generic.KeyValuePair<string, string> > list	= new List<System.Collections.Generic.KeyValuePair<string, string>> ();

						list.Add (new KeyValuePair<string, string> ("baseID", baseid.ToString ())); 
						list.Add (new KeyValuePair<string, string> ("Grade", grade.ToString ())); 
						list.Add (new KeyValuePair<string, string> ("PVE_" + region, regionid.ToString ())); 

						sendAppsFlyerEvent ("PVE_GRADE_CLEAR", list);
					}
				}
				
			}
			
			// findPvE
			UserDB.UserPvECompletionInfo pveinfo = UserDB.instance.GetPvECompletionInfo (regionid, baseid);
			
			// As in the Tapjoy path, this sends only when there is no completion record. Week
			// regions are keyed by MAP_ID set to regionid, where Tapjoy uses baseid.
			if (pveinfo == null) {
				GameDB.GamePvERegion region			= GameDB.instance.GetPvERegion (regionid);
				
				string evname						= string.Empty;
				List<System.Collections.Generic.KeyValuePair<string, string> > list	= new List<System.Collections.Generic.KeyValuePair<string, string>> ();
				
				if (region.regionType == PVERegionType.Week) {
					// WeekDungeon
					evname									= "WeekDuneon";
					list.Add (new KeyValuePair<string, string> ("MAP_ID", regionid.ToString ())); 
					list.Add (new KeyValuePair<string, string> ("WIN_LOSE", winlose)); 
					list.Add (new KeyValuePair<string, string> ("COUNT", "1")); 
				} else {
					// PvE
					evname									= "PvE";
					// The same mod 10 key as the grade events, so regionid 41 produces PVE_1 =
					// "41".
					int	regionNo							= regionid % 10;
					list.Add (new KeyValuePair<string, string> ("PVE_" + regionNo, regionid.ToString ())); 
					list.Add (new KeyValuePair<string, string> ("WIN_LOSE", winlose)); 
					list.Add (new KeyValuePair<string, string> ("COUNT", "1")); 
				}
				
				sendAppsFlyerEvent (evname, list);
			}
			
			break;

		case BattleSetupInfo.GameMode.Dungeon:
			#region Mode Dungeon

			{
				// Each case wraps its list in its own block, which lets every case declare a local
				// named list.
				List<System.Collections.Generic.KeyValuePair<string, string> > list	= new List<System.Collections.Generic.KeyValuePair<string, string>> ();
				list.Add (new KeyValuePair<string, string> ("MAP_ID", regionid.ToString ())); 
				list.Add (new KeyValuePair<string, string> ("WIN_LOSE", winlose)); 
				list.Add (new KeyValuePair<string, string> ("COUNT", "1")); 

				sendAppsFlyerEvent ("WeaponDungeon", list);
			}

			#endregion
			break;
		case BattleSetupInfo.GameMode.EventDungeon:
			#region Mode EventDungeon

			{
				List<System.Collections.Generic.KeyValuePair<string, string> > list	= new List<System.Collections.Generic.KeyValuePair<string, string>> ();
				list.Add (new KeyValuePair<string, string> ("EVENT_SRL", srl.ToString ())); 
				list.Add (new KeyValuePair<string, string> ("WIN_LOSE", winlose)); 
				list.Add (new KeyValuePair<string, string> ("COUNT", "1")); 
				
				sendAppsFlyerEvent ("EventDungeon", list);
			}

			#endregion
			break;

		// The raid boss is identified by baseid. PvP below sends only the outcome and the count.
		case BattleSetupInfo.GameMode.RaidBossBattle:
			#region Mode RaidBossBattle

			{
				List<System.Collections.Generic.KeyValuePair<string, string> > list	= new List<System.Collections.Generic.KeyValuePair<string, string>> ();
				list.Add (new KeyValuePair<string, string> ("BOSS_ID", baseid.ToString ())); 
				list.Add (new KeyValuePair<string, string> ("WIN_LOSE", winlose)); 
				list.Add (new KeyValuePair<string, string> ("COUNT", "1")); 
				
				sendAppsFlyerEvent ("RaidBossBattle", list);
			}
			
			#endregion
			break;

		case BattleSetupInfo.GameMode.PvP:
			#region Mode PvP
			{
				List<System.Collections.Generic.KeyValuePair<string, string> > list	= new List<System.Collections.Generic.KeyValuePair<string, string>> ();
				list.Add (new KeyValuePair<string, string> ("WIN_LOSE", winlose)); 
				list.Add (new KeyValuePair<string, string> ("COUNT", "1")); 
				
				sendAppsFlyerEvent ("PvP", list);			}
			#endregion
			break;

		case BattleSetupInfo.GameMode.InfinityTower:
			#region Mode InfinityTower
			{
				List<System.Collections.Generic.KeyValuePair<string, string> > list	= new List<System.Collections.Generic.KeyValuePair<string, string>> ();
				list.Add (new KeyValuePair<string, string> ("TOWER_ID", baseid.ToString ())); 
				list.Add (new KeyValuePair<string, string> ("WIN_LOSE", winlose)); 
				list.Add (new KeyValuePair<string, string> ("COUNT", "1")); 
				
				sendAppsFlyerEvent ("InfinityTower", list);
			}
			#endregion
			break;

		case BattleSetupInfo.GameMode.GuildDungeon:
			#region Mode GuildDungeon
			{
				List<System.Collections.Generic.KeyValuePair<string, string> > list	= new List<System.Collections.Generic.KeyValuePair<string, string>> ();
				list.Add (new KeyValuePair<string, string> ("GUILD_ID", baseid.ToString ())); 
				list.Add (new KeyValuePair<string, string> ("WIN_LOSE", winlose)); 
				list.Add (new KeyValuePair<string, string> ("COUNT", "1")); 
				
				sendAppsFlyerEvent ("GuildDungeon", list);
			}
			#endregion
			break;

		}
		
		#endregion
	}

	#region TapjoyIAB
	public void sendIABEventTapjoy(string productId, double productPrice)
	{
		// The currency is fixed to JPY whatever the product is. The final argument is passed as
		// null.
		Tapjoy.TrackPurchase(productId, "JPY",productPrice, null);
		
		string log = string.Format("[sendIABEventTapjoy] productId : {0}, productPrice : {1}", productId, productPrice);
		CommonTools.Log(log);
	}
	#endregion

	#region TDGA

	/// <summary>
	/// Starts TalkingData with the app and channel ids, then launches HandlePushMessage.
	/// </summary>
	private void StartTDGA ()
	{
		CommonTools.Log ("StartTDGA...#1");

		CommonTools.Log ("StartTDGA...#2");
		TalkingDataGA.OnStart (TDGA_appID, TDGA_channelId);

		CommonTools.Log ("StartTDGA...#3");
		StartCoroutine (HandlePushMessage ());

		CommonTools.Log ("StartTDGA...#4");
	}

	/// <summary>
	/// Loops forever, waking once a second and doing nothing else. Unity stops it when this
	/// component is destroyed or its object is deactivated.
	/// </summary>
	IEnumerator HandlePushMessage ()
	{
		while (true) {
			yield return new WaitForSeconds (1.0f);
		}
	}

	private void EndTDGA ()
	{
	}

	public void SendAccountInfo_TDGA (string userName, int level, string gameServer = "China001")
	{
	}
		
	/**
	 * @brief 設置账号(可以用playerid、usernick、email等，但必须要保证全局唯一性)
	 * @param userName:(字符串类型)用户的账号标识
	 * @return
	 *  void
	 **/
	private void SetAccount (string userName)
	{
		// On a null or empty name, it logs and leaves any earlier account in place.
		if (string.IsNullOrEmpty (userName)) {
			CommonTools.LogError ("[TDGA] userName is null or empty.");
			return;
		}
		
		account = TDGAAccount.SetAccount (userName);
	}
	
	/**
	 * @brief 设置角色等级
	 * @param level:(整数类型)
	 * @return
	 *  void
	 **/
	private void SetLevel (int level)
	{
		// A level of 0 is accepted. Only negative levels are rejected.
		if (level < 0) {
			CommonTools.LogError ("invalid level : " + level);
			return;
		}
		
		if (account == null) {
			CommonTools.LogError ("account is null.");
			return;
		}
		
		account.SetLevel (level);
	}
	
	/**
	 * @brief 设置游戏服名称，若没有区服应该设置像服务器大区的概念
	 * @param gameServer:(字符串类型)
	 * @return
	 *  void
	 **/
	private void SetGameServer (string gameServer)
	{
		if (string.IsNullOrEmpty (gameServer)) {
			CommonTools.LogError ("gameServer is null or empty.");
			return;
		}

		if (account == null) {
			CommonTools.LogError ("account is null.");
			return;
		}

		account.SetGameServer (gameServer);
	}

	// 充值請求.
	public void SendChargeRequestInfo_TDGA (string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType)
	{
		// Every TalkingData sender below begins with this same ActiveTDGA check.
		if (!ActiveTDGA) {
			return;
		}

		TDGAVirtualCurrency.OnChargeRequest (orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType);
	}
	
	// 充值成功.
	public void SendChargeSuccessInfoTDGA (string orderId)
	{
		if (!ActiveTDGA) {
			return;
		}

		TDGAVirtualCurrency.OnChargeSuccess (orderId);
	}
	
	// 游戏内货币系统奖励.
	public void SendRewardInfo_TDGA (double virtualCurrencyAmount, string reason)
	{
		if (!ActiveTDGA) {
			return;
		}

		TDGAVirtualCurrency.OnReward (virtualCurrencyAmount, reason);
	}

	// 任务事件-开始任务.
	public void SendMissionBeginInfo_TDGA (string missionId)
	{
		if (!ActiveTDGA) {
			return;
		}

		TDGAMission.OnBegin (missionId);
	}
	
	// 任务事件-完成任务.
	public void SendMissionCompletedInfo_TDGA (string missionId)
	{
		if (!ActiveTDGA) {
			return;
		}

		TDGAMission.OnCompleted (missionId);
	}
	
	// 道具购买.
	public void SendItemPurchaseInfo_TDGA (string item, int itemNumber, double priceInVirtualCurrency)
	{
		if (!ActiveTDGA) {
			return;
		}

		TDGAItem.OnPurchase (item, itemNumber, priceInVirtualCurrency);
	}
	
	// 道具消耗.
	public void SendItemUseInfo_TDGA (string item, int itemNumber)
	{
		if (!ActiveTDGA) {
			return;
		}

		TDGAItem.OnUse (item, itemNumber);
	}	
	
	// カスタムイベント(User任意に発生するイベント).
	public void SendCustomeEventInfo_TDGA (string actionId, string key, System.Object value)
	{
		if (!ActiveTDGA) {
			return;
		}

		// Wraps a single key and value in a dictionary and hands it to the overload below, which
		// checks ActiveTDGA again. A null key makes Dictionary.Add throw.
		Dictionary<string, System.Object> parameters = new Dictionary<string, System.Object> ();
		parameters.Add (key, value);
		SendCustomeEventInfo_TDGA (actionId, parameters);		
	}

	public void SendCustomeEventInfo_TDGA (string actionId, Dictionary<string, System.Object> parameters)
	{
		if (!ActiveTDGA) {
			return;
		}

		TalkingDataGA.OnEvent (actionId, parameters);
	}	

	#region Battle Result Send
	/// <summary>
	/// Only wins are reported. The mode mapping mirrors sendTapjoyEventBattleResult, but the id is
	/// sent as a custom event value string.
	/// </summary>
	public void SendBattleResult_TDGA (BattleSetupInfo.GameMode gameMode, int regionid, int baseid, long srl, bool win)
	{
		if (!ActiveTDGA) {
			return;
		}

		if (!win) {
			return;
		}
		
		#region Mode Sort
		
		switch (gameMode) {
		case BattleSetupInfo.GameMode.PvE:
			// findPvE
			UserDB.UserPvECompletionInfo pveinfo = UserDB.instance.GetPvECompletionInfo (regionid, baseid);
			
			if (pveinfo == null) {
				GameDB.GamePvERegion region = GameDB.instance.GetPvERegion (regionid);
				
				if (region.regionType == PVERegionType.Week) {
					SendCustomeEventInfo_TDGA ("MAP", "WeekDungeon", baseid.ToString ());
				} else {
					SendCustomeEventInfo_TDGA ("MAP", "PvE", baseid.ToString ());
				}
			}
			break;
		case BattleSetupInfo.GameMode.Dungeon:
			#region Mode Dungeon
			
			SendCustomeEventInfo_TDGA ("MAP", "WeaponDungeon", regionid.ToString ());
			
			#endregion
			break;
		case BattleSetupInfo.GameMode.EventDungeon:
			#region Mode EventDungeon
			
			SendCustomeEventInfo_TDGA ("MAP", "EventDungeon", srl.ToString ());
			
			#endregion
			break;
		}
		
		#endregion
	}

	#endregion
	#endregion

	#region Settings

	/// <summary>
	/// The getter returns false, and that one value gates every public TalkingData sender in this
	/// class.
	/// </summary>
	private bool ActiveTDGA {
		get {
			return false;
		}
	}

	#endregion

	#region AppsFlyer

	/// <summary>
	/// Sets the dev key and ties debug mode to whether this is a debug build. It takes the app id
	/// and sender number from FFMobileSettings and passes the name AppsFlyerTrackerCallbacks to
	/// loadConversionData.
	/// </summary>
	private void InitAppsFlyer ()
	{
		AppsFlyer.setAppsFlyerKey (appsFlyerID);
		AppsFlyer.setIsDebug (UnityEngine.Debug.isDebugBuild);
		AppsFlyer.setAppID(FFMobileSettings.Instance.GoogleID);
		AppsFlyer.loadConversionData ("AppsFlyerTrackerCallbacks");
		AppsFlyer.setGCMProjectNumber (FFMobileSettings.Instance.GoogleSenderID);
	}

	/// <summary>
	/// Every AppsFlyer event carries the user's gsn under GSN. Because Dictionary.Add is used, an
	/// eventParam of "GSN" throws an ArgumentException.
	/// </summary>
	public void sendAppsFlyerEvent (string eventType, string eventParam, long valueParam = 1)
	{
		string gsn											= UserDB.instance.gsn.ToString ();
		Dictionary<string, string> eventValues = new Dictionary<string, string> ();
		eventValues.Add ("GSN", gsn);		
		eventValues.Add (eventParam, valueParam.ToString ());		
		
		AppsFlyer.trackRichEvent (eventType, eventValues);
	}
	
	public void sendAppsFlyerEvent (string eventType, string eventParam, string valueParam)
	{
		string gsn											= UserDB.instance.gsn.ToString ();
		Dictionary<string, string> eventValues = new Dictionary<string, string> ();
		eventValues.Add ("GSN", gsn);		
		eventValues.Add (eventParam, valueParam);		
		
		AppsFlyer.trackRichEvent (eventType, eventValues);
	}
	
	/// <summary>
	/// List entries are copied in order after GSN. A duplicate key, or a key of "GSN", throws an
	/// ArgumentException.
	/// </summary>
	public void sendAppsFlyerEvent (string eventType, List<System.Collections.Generic.KeyValuePair<string, string> > list)
	{
		string gsn											= UserDB.instance.gsn.ToString ();
		Dictionary<string, string> eventValues = new Dictionary<string, string> ();
		eventValues.Add ("GSN", gsn);		
		
		for (int i = 0; i < list.Count; ++i) {
			eventValues.Add (list [i].Key, list [i].Value);	
		}
		AppsFlyer.trackRichEvent (eventType, eventValues);
	}

	#endregion
}
