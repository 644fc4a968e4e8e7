/*
 * Signs the player in through a chain of asynchronous requests, each started from the previous
 * one's result handler. Start sends one login request chosen by certification type, and
 * OnLoginResult copies the reply into UserDB and other stores, then starts the friend list
 * request. OnFriendListResult starts the training request, OnTrainingInfoResult asks GameDB to
 * update, and LoadLevel runs when that update finishes. An error string at any handler ends the
 * chain there, so no scene is loaded. The only state kept on the component is openeventnotice,
 * written during the login reply and read in LoadLevel to pick the next scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Login scene: signs in by the stored certification type, loads the player data from the reply,
/// fetches friends and trainings, refreshes game data, then opens the event notice or the main menu.
/// </summary>
public class Login : MonoBehaviour
{
	/// <summary>
	/// Written once in OnLoginResult and read in LoadLevel; true sends the player to the
	/// EventNotice scene instead of MainMenu.
	/// </summary>
	bool openeventnotice = false;

	/// <summary>
	/// Runs as a Unity coroutine and waits until the chosen login request's coroutine ends; exactly
	/// one branch runs, and every branch hands the reply to OnLoginResult.
	/// </summary>
	IEnumerator Start()
	{
		CommonTools.LockInputForNGUI();

		CommonTools.Log("[Login] GSN : " + UserDB.instance.gsn);
		CommonTools.Log("[Login] OS : " + UserDB.instance.os);

		// kakao, DeviceId, facebook and Ljsdk each have their own request; any other value falls
		// through to the plain GSN login at the end.
		AccountCertificationType certType = Singleton<AccountCertifier>.instance.accountCertType;

		if (certType == AccountCertificationType.kakao)
		{
			yield return StartCoroutine(NetworkManager.instance.RequestLoginByKakao(
				UserDB.instance.gsn,
				UserDB.instance.os,
				UserDB.instance.kakaoId,
				KakaoManager.instance.GetAccessToken(),
				KakaoManager.instance.sdkVersion,
				UserDB.instance.pmangplusAccessToken,
				UserDB.instance.pmangplusId,
				new NetworkManager.ResultHandler(OnLoginResult)));
		}
		else if (certType == AccountCertificationType.DeviceId)
		{
			string loginid = Singleton<AccountCertifier>.instance.AccountId;
			string secondDeviceId = UserDB.instance.androidNewDeviceid; // 기기변경용
			int androidversion = UserDB.instance.androidVersion;
			// Sends both the certifier's account id and the stored second device id, along with
			// the Android version and push id.
			yield return StartCoroutine(NetworkManager.instance.RequestLoginByDeviceId(
				UserDB.instance.gsn,
				UserDB.instance.os,
				loginid,
				secondDeviceId,
				androidversion,
				MonoSingleton<FFMobileInterface>.UniqueInstance.pushID,
				new NetworkManager.ResultHandler(OnLoginResult)));
		}
		else if (certType == AccountCertificationType.facebook)
		{
			yield return StartCoroutine(NetworkManager.instance.RequestLoginByFacebook(
					UserDB.instance.gsn, 
					UserDB.instance.os, 
					Singleton<AccountCertifier>.instance.AccountId, 
					Singleton<AccountCertifier>.instance.AccessToken,
					MonoSingleton<FFMobileInterface>.UniqueInstance.pushID,
					new NetworkManager.ResultHandler(OnLoginResult)));
		}
		else if (certType == AccountCertificationType.Ljsdk)
		{
			// Unlike the other branches, this one sends the certification type itself, cast to
			// int, together with the certifier's sub-parameter, id and token.
			yield return StartCoroutine(NetworkManager.instance.RequestLoginByAccount(
					UserDB.instance.gsn, 
					UserDB.instance.os,
					(int)certType,
					Singleton<AccountCertifier>.instance.AccountSubParam,
					Singleton<AccountCertifier>.instance.AccountId,
					Singleton<AccountCertifier>.instance.AccessToken,
					MonoSingleton<FFMobileInterface>.UniqueInstance.pushID,
					new NetworkManager.ResultHandler(OnLoginResult)));
		}
		else
		{
			// Fallback for every other certification type: only GSN, OS and push id are sent.
			yield return StartCoroutine(NetworkManager.instance.RequestLoginByGsn(
				UserDB.instance.gsn,
				UserDB.instance.os,
				MonoSingleton<FFMobileInterface>.UniqueInstance.pushID,
				new NetworkManager.ResultHandler(OnLoginResult)));
		}
	}

	/// <summary>
	/// Copies the login reply into client state. Keys read by plain indexing (GRS_KEY, USER_INFO,
	/// WEAPON_LIST, CHARACTERS, SLOT_INFO, PVE_INFO, PVP_WAR_BUILDING_INFO, ITEM_INVENTORY,
	/// DUNGEON_INFO) must be present, because a missing key throws KeyNotFoundException and ends
	/// the method there. Every other key is checked with ContainsKey first and skipped when absent.
	/// </summary>
	void OnLoginResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error))
		{
			// On error the handler stops here, so nothing is loaded and the friend and training
			// requests are never started.
			return;
		}

		CommonTools.LockInputForNGUI();

		// Saved after a reply without error but before the block check, so a blocked account's
		// certification is saved too.
		Singleton<AccountCertifier>.instance.SavePerference();

		// A blocked account shows BLOCK_MSG, which must then be present, in an OK popup whose
		// callback quits the app; the return skips all loading below.
		if (result.ContainsKey("IS_BLOCKED"))
		{
			bool isBlocked = Convert.ToBoolean(result["IS_BLOCKED"]);

			if (isBlocked)
			{
				string blockMessage = Convert.ToString(result["BLOCK_MSG"]);
				CommonTools.MessageBox(blockMessage, UIPopupType.OK, OnBlockPopupResult);

				return;
			}
		}

		// Crypto.KEY is taken from the reply before any other reply data is loaded.
		Crypto.KEY = Convert.ToString(result["GRS_KEY"]);

		// The as casts give null, not an exception, when a value has another shape; each loader
		// then receives that null.
		UserDB.instance.LoadUserInfo(result["USER_INFO"] as Dictionary<string, object>);
		if (result.ContainsKey("EVER_IAP"))
			UserDB.instance.everIap = Convert.ToInt32(result["EVER_IAP"]) == 0 ? false :true;
		if (result.ContainsKey("PASSWORD"))
			UserDB.instance.password = Convert.ToString(result["PASSWORD"]);
		UserDB.instance.LoadUserWeaponInventoryInfo(result["WEAPON_LIST"] as List<object>);
		UserDB.instance.LoadUserCharacterList(result["CHARACTERS"] as List<object>);
		UserDB.instance.LoadUserCharacterSlotInfo(result["SLOT_INFO"] as List<object>);
		UserDB.instance.LoadPvEInfo(result["PVE_INFO"] as List<object>);

		UserDB.instance.LoadPVPWarBuildingInfo(result["PVP_WAR_BUILDING_INFO"] as Dictionary<string, object>);

		if (result.ContainsKey("PVP_WAR_INFO"))
			UserDB.instance.LoadPVPWarInfo(result["PVP_WAR_INFO"] as Dictionary<string, object>);

		if (result.ContainsKey("PVP_WAR_RECORD"))
			UserDB.instance.LoadPVPWarRecord(result["PVP_WAR_RECORD"] as List<object>);
		
		if (result.ContainsKey("ARENA_INFO"))
			UserDB.instance.LoadArenaInfo(result["ARENA_INFO"] as Dictionary<string, object>);

		if (result.ContainsKey("PVP_RANK_EVENT"))
			UserDB.instance.LoadPVPWarRankingEventInfo(result["PVP_RANK_EVENT"] as Dictionary<string, object>);

		if (result.ContainsKey("INFINITY_TOWER_TODAY_BATTLE_COUNT"))
		{
			UserDB.instance.infinityTowerUserInfo.usedTicket = System.Convert.ToInt32(result["INFINITY_TOWER_TODAY_BATTLE_COUNT"]);
		}

		UserDB.instance.LoadUserItemInventoryInfo(result["ITEM_INVENTORY"] as List<object>);

		// The gift box loader gets the whole reply and reads its own keys, as do the
		// EventRewardMgr loaders below.
		UserDB.instance.LoadGiftBoxInfo(result);
		UserDB.instance.LoadDungeonInfo(result["DUNGEON_INFO"]);

		if (result.ContainsKey("SOULSTONE_INFO"))
		{
			UserDB.instance.LoadSoulStoneInfo(result["SOULSTONE_INFO"] as List<object>);
		}

		if (result.ContainsKey("GUILD_OFF"))
		{
			UserDB.instance.isGuildOff = Convert.ToBoolean(result["GUILD_OFF"]);
		}
		// 길드 정보가 있으면 셋팅
		if (result.ContainsKey("GUILD_INFO"))
		{
			UserDB.instance.LoadGuildInfo(result["GUILD_INFO"]);
		}
		// 길드 용병 부대 정보
		if (result.ContainsKey("GUILD_MERCENARY_LIST"))
		{
			UserDB.instance.LoadGuildMercenaryInfo(result["GUILD_MERCENARY_LIST"] as List<object>);
		}
		if (result.ContainsKey("ARRANGE_GUILD_MERCENARY_INFO"))
		{
			UserDB.instance.LoadGuildArrangedMercenaryInfo(result["ARRANGE_GUILD_MERCENARY_INFO"] as List<object>);
		}

		// 길드 던전 정보
		if (result.ContainsKey("GUILD_DUNGEON_PROGRESS_INFO"))
		{
			UserDB.instance.LoadGuildDungeonInfo(result["GUILD_DUNGEON_PROGRESS_INFO"]);
		}

		EventRewardMgr.LoadStraightLoginEvent(result);
		EventRewardMgr.LoadLoginRewardEvent(result);
		EventRewardMgr.LoadRandomCharacterEvent(result);
		EventRewardMgr.LoadSaleEvent(result);		
		EventRewardMgr.LoadMonsterHuntingEvent(result);
		EventRewardMgr.LoadPackageItemEvent(result);
		
		if (result.ContainsKey("DAILY_QUEST"))
			UserDB.instance.LoadUserQuestInfo(result["DAILY_QUEST"] as List<object>);

		if (result.ContainsKey("PRE_SEASON_RANKERS"))
			UserDB.instance.LoadPreSeasonRankers(result["PRE_SEASON_RANKERS"] as List<object>);

		if (result.ContainsKey("VISITOR_COUNT") && result.ContainsKey("LIKE_COUNT"))
		{
			UserDB.instance.visitorCount = System.Convert.ToInt32(result["VISITOR_COUNT"]);
			UserDB.instance.likeCount = System.Convert.ToInt32(result["LIKE_COUNT"]);
		}

		// 이벤트 공지사항
		if (result.ContainsKey("EVENT_NOTICE"))
		{
			List<object> eventNotice = result["EVENT_NOTICE"] as List<object>;
			UserDB.instance.LoadGameEvent(eventNotice);
		}

		// The cross promotion behind a type 2 event notice.
		if (result.ContainsKey("CROSS_PROMOTION"))
			UserDB.instance.LoadCrossPromotion(result);

		// 게임 쿠폰 이벤트
		if (result.ContainsKey("COUPON_EVENT"))
		{
			// An exception while adding coupons is logged and ends the loop, and coupons added
			// before it stay. This includes the null list produced when the value is not a list.
			try
			{
				List<object> couponList = result["COUPON_EVENT"] as List<object>;
				foreach(object o in couponList)
				{
					UserDB.instance.AddCouponEvent(o);
				}
			}
			catch(System.Exception e)
			{
				UnityEngine.Debug.LogError(e.Message);
			}			
		}

		// 친구 초대 이벤트
		if (result.ContainsKey("RECOMMEND_EVENT"))
		{
			// Unlike coupons, recommend events have no try/catch, so an exception here propagates
			// out of the handler.
			List<object> recommendList = result["RECOMMEND_EVENT"] as List<object>;
			foreach (object o in recommendList)
			{
				UserDB.instance.AddRecommendEvent(o);
			}
		}

		// 맞춤형 이벤트 
		if (result.ContainsKey("CUSTOM_EVENT"))
		{
			List<object>customEventList =result["CUSTOM_EVENT"] as List<object>;
			// Only the first list entry is used; an empty list throws ArgumentOutOfRangeException.
			Dictionary<string,object> customEvent =  customEventList[0] as Dictionary<string,object>;
			UserDB.instance.SetCustomEvent(customEvent["INFO"]);
		}

		// 패키지 상품 프로모션 아이템
		if (result.ContainsKey("PACKAGEITEM_PROMOTION"))
		{
			Dictionary<string, object> data = result["PACKAGEITEM_PROMOTION"] as Dictionary<string, object>;
			PackageItemShopUI.SetPromotionInfo(data);
		}

		// BOSS RAID 정보
		if (result.ContainsKey("BOSS_RAID_INFO"))
		{
			UserDB.instance.LoadBossRaidInfo(result["BOSS_RAID_INFO"] as Dictionary<string, object>);
		}

		if (result.ContainsKey("BOSS_RAID_USER_INFO"))
		{
			UserDB.instance.LoadBossRaidUserInfo(result["BOSS_RAID_USER_INFO"] as Dictionary<string, object>);
		}
		else
		{
			// Without BOSS_RAID_USER_INFO, raid_ap is reset to the current VIP level's
			// reward_bossbattle_count, e.g. 3 when that level grants 3.
			GameDB.VipLevelInfo currentInfo = UserDB.instance.vipLevelInfo;
			UserDB.instance.bossRaidUserInfo.raid_ap = currentInfo.reward_bossbattle_count;
		}

		// 이벤트 공지사항
		string eventNoticeWebviewUrl = GameDB.instance.GetBalanceSettingStrValue("event_notice_webview_url");
		// Either source turns the notice on: LoadEventNotice returning false with a non-empty
		// event_notice_webview_url setting still gives true.
		openeventnotice = UserDB.instance.LoadEventNotice();

		if (!string.IsNullOrEmpty(eventNoticeWebviewUrl))
			openeventnotice = true;

		// MONTHLY_FIXED_AMOUNT
		if (result.ContainsKey("MONTHLY_FIXED_AMOUNT"))
		{
			UserDB.instance.LoadMonthlyFixedAmountInfo(result["MONTHLY_FIXED_AMOUNT"] as Dictionary<string, object>);
		}

		// kakao friends
		RequestFriendList();

		// PVE - 매주 이벤트
		if (result.ContainsKey("WEEK_PVE_COUNT"))
		{
			UserDB.instance.week_pve_count = System.Convert.ToInt32(result["WEEK_PVE_COUNT"]);
		}

		if (result.ContainsKey("FREE_CHARACTER_AVAILABLE_TIME"))
		{
			// DateTime.Parse uses the current culture and throws FormatException on an unparsable
			// string; an absent key sets MaxValue instead.
			UserDB.instance.freeCharacter.minAvaiableTime = System.DateTime.Parse(result["FREE_CHARACTER_AVAILABLE_TIME"].ToString());
		}
		else
		{			
			UserDB.instance.freeCharacter.minAvaiableTime = System.DateTime.MaxValue;
		}

		if (result.ContainsKey("PASSWORD_REGISTRATION_REWARD"))
		{
			UserDB.instance.canGetPasswordRegistrationReward = Convert.ToBoolean(result["PASSWORD_REGISTRATION_REWARD"]);
		}

		if (result.ContainsKey("GAME_SETUP"))
		{
			UserDB.instance.LoadGameSetup(result["GAME_SETUP"] as List<object>);
		}

		// The key is cleared first so a value stored earlier does not survive when this reply has
		// no IOS_IAP_SKIP.
		MemPlayerPrefs.instance.DeleteKey("IOS_IAP_SKIP");
		if (result.ContainsKey("IOS_IAP_SKIP"))
		{
			int iapSkip = Convert.ToInt32(result["IOS_IAP_SKIP"]);
			MemPlayerPrefs.instance.SetInt("IOS_IAP_SKIP", iapSkip);
		}
		if (result.ContainsKey("BATTLESRL"))
		{
			UserDB.instance.battleSRL = System.Convert.ToInt64(result["BATTLESRL"]);
		}

		if (result.ContainsKey("OPEN_NEW_SLOT"))
		{
			int slotIdx = System.Convert.ToInt32(result["OPEN_NEW_SLOT"]);
			// 0 leaves openNewSlotIndex unchanged; e.g. 3 stores 3.
			if (slotIdx != 0)
			{
				UserDB.instance.openNewSlotIndex = slotIdx;
			}
		}


		if(result.ContainsKey("SERVER_TIMEZONE"))
		{
			TimeTool.ServerTimezoneOffset = System.Convert.ToInt32(result["SERVER_TIMEZONE"]);
		}
		// 인앤환 여부에 따라 팀 power 구간별 이펙트 초기화
		CharacterHelper.TeamPowerEffectInit();

		// GameDB still holds its pre-update contents here, since UpdateGameDB runs only after the
		// training reply.
		MonoSingleton<FFMobileInterface>.UniqueInstance.InitPurchase(GameDB.instance.GetItemShopGoogleProductList());

		// Fired after the login data is loaded and before the GameDB update later in the chain.
		GameApp.UniqueInstance.events.enterServer.Fire();

		MonoSingleton<ExternalSDKManager>.UniqueInstance.sendAfterLogin();
	}

	void OnBlockPopupResult(UIPopupState state)
	{
		// Quits whatever the popup state is.
		GameApp.UniqueInstance.Quit();
	}

	void RequestFriendList()
	{
		StartCoroutine(NetworkManager.instance.RequestLoginFriendList(
			UserDB.instance.gsn, 
			new NetworkManager.ResultHandler(OnFriendListResult)));
	}

	void OnAddNewKakaoFriends()
	{
		CommonTools.Log("[OnAddNewKakaoFriends] newKakaoFriendsCount:" + UserDB.instance.newKakaoFriendsCount);
		CommonTools.Log("[OnAddNewKakaoFriends] kakaoFriendsCount:" + UserDB.instance.kakaoAppFriendCount);
		if (UserDB.instance.newKakaoFriendsCount > 0)
		{
			StartCoroutine(NetworkManager.instance.RequestAddNewKakaoFriends(
				UserDB.instance.gsn,
				UserDB.instance.GetNewKakaoFriends(),
				new NetworkManager.ResultHandler(OnAddNewKakaoFriendsResult)));
		}
		else
		{
			StartCoroutine(NetworkManager.instance.RequestLoginFriendList(
				UserDB.instance.gsn,
				new NetworkManager.ResultHandler(OnFriendListResult)));
		}
	}

	void OnAddNewKakaoFriendsResult(Dictionary<string, object> result, string error)
	{
		StartCoroutine(NetworkManager.instance.RequestLoginFriendList(
			UserDB.instance.gsn,
			new NetworkManager.ResultHandler(OnFriendListResult)));
	}

	void OnFriendListResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error))
		{
			return;
		}

		CommonTools.LockInputForNGUI();

		// App activation is sent to the Facebook SDK only when it reports a logged-in user.
		if (FB.IsLoggedIn)
			FB.ActivateApp();

		UserDB.instance.LoadFriendsInfo(result);
		UserDB.instance.LoadRecommendFriends(result, true);

		// Training info is requested only after friends are loaded, keeping the chain sequential.
		StartCoroutine(NetworkManager.instance.RequestGetTrainingCharacterInfo(
			new NetworkManager.ResultHandler(OnTrainingInfoResult)));
	}

	/// <summary>
	/// The account's trainings, loaded before the main menu so its shortcut and the training state
	/// find them.
	/// </summary>
	void OnTrainingInfoResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error))
		{
			return;
		}

		// TRAINING_CHARACTER_INFO is indexed directly, so it must be in the reply.
		UserDB.instance.LoadTrainingCharacterInfo(result["TRAINING_CHARACTER_INFO"] as List<object>);

		// LoadLevel is passed as the finish delegate, so the scene change waits for the GameDB
		// update.
		GameDB.instance.UpdateGameDB(
				new GameDB.DBUpdateFinishDelegate(LoadLevel));
	}

	void LoadLevel()
	{
		// mainbgm comes from the GAME_SETUP list loaded at login; without it the current BGM is
		// left as is.
		UserDB.GameSetupInfo setupInfo = UserDB.instance.GetGameSetup("mainbgm");
		if (setupInfo != null)
		{
			BGMPlayer.SetCommonBGM(setupInfo.value1);
			BGMPlayer.PlayCommon();
		}

		// openeventnotice from the login reply picks EventNotice over MainMenu.
		if(openeventnotice)
			CommonTools.LoadLevel("EventNotice", false, true, false);
		else
			CommonTools.LoadLevel("MainMenu", false, true, false);
	}
}
