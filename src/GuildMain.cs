/*
 * Drives the guild lobby screen. On start it plays the lobby music, sets the background, shows the
 * manage button only to the guild master and, if the user has a guild, requests the guild's main
 * info. The reply fills shared UserDB state (guild info, rank and dungeon season info, shop
 * purchases and reset info, mercenaries) and the labels. It then runs the popups in a fixed order:
 * level-up, then the rank season reward, then the dungeon season reward. Each step starts from the
 * previous popup's close handler or from the previous reply. Button handlers open other guild
 * panels, withdraw the user or change scenes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GuildMain : MonoBehaviour {

	public UITexture bg;
	public GameObject manageButton; 
	public UILabel	uiName;
	public UILabel	uiMemberCount;
	public UILabel	uiExp;
	public UILabel	uiRank;
	public UILabel	uiNotice;
	public UITexture	uiGuildMark;
	public UILabel	uiLevel;
	public UILabel	uiGuildMaster;
	
	/// <summary>
	/// Set only by a successful main-info reply, and UpdateGuildInfo and UpdateMemberCount read it,
	/// so both need that reply first.
	/// </summary>
	private Guild.GuildInfo	guildInfo;
	// Use this for initialization
	void Start () {
		
		BGMPlayer.PlayAssetBundleMusic("BGM_GUILD_LOBBY");

		{
			Texture texture;
			texture = AssetBundleManager.instance.LoadBackgroundImage("bg_guild_lobby") as Texture;
			bg.mainTexture = texture;
		}
		
		GetGuildInfoToServer();
		
		// Decided here from stored state, and decided again in UpdateGuildInfo after the reply has
		// copied masterGsn.
		if(UserDB.instance.isGuildMaster())
		{
			manageButton.SetActive(true);
		}
		else
		{
			manageButton.SetActive(false);
		}
	}
	
	public void GetGuildInfoToServer()
	{
		// A serial of 0 or less means the user has no guild, so no request is made and the labels
		// keep their scene values.
		if(UserDB.instance.userGuildInfo.guildSrl <= 0)
		{
			return;
		}
		
		StartCoroutine(NetworkManager.instance.RequestGetGuildMainInfo(OnGetGuildInfoResult));
	}
	
	void OnGetGuildInfoResult(Dictionary<string, object> result, string error)
	{
		if(!string.IsNullOrEmpty(error))
		{
			return;
		}
		
		if(result.ContainsKey("GUILD_INFO") == true)
		{
			var info = result["GUILD_INFO"] as Dictionary<string, object>;
			if(info != null)
			{
				// Two separate GuildInfo objects are built from the same dictionary, so
				// UpdateMemberCount later changes only this screen's copy.
				guildInfo = new Guild.GuildInfo(info);
				UserDB.instance.guildInfo = new Guild.GuildInfo(info);
				// masterGsn is copied into the user's guild record before UpdateGuildInfo runs its
				// own isGuildMaster check.
				UserDB.instance.userGuildInfo.masterGsn = guildInfo.masterGsn;
				UpdateGuildInfo();
			}
		}
		
		if(result.ContainsKey("GUILD_SEASON_INFO") == true)
		{
			var info = result["GUILD_SEASON_INFO"] as Dictionary<string, object>;
			
			if(info != null)
			{
				UserDB.instance.guildRankSeasonInfo = new Guild.GuildRankSeasonInfo(info);
			}
		}

		if(result.ContainsKey("GUILD_DUNGEON_SEASON_INFO") == true)
		{
			var info = result["GUILD_DUNGEON_SEASON_INFO"] as Dictionary<string, object>;
			
			if(info != null)
			{
				UserDB.instance.guildDungeonSeasonInfo = new Guild.GuildDungeonSeasonInfo(info);
			}
		}

		if(result.ContainsKey("PURCHASE_LIST") == true)
		{
			// The purchase map is emptied and refilled, keyed by productID, so products missing
			// from this reply drop out.
			UserDB.instance.guildShopPurchaseInfoList.Clear();
			
			List<object> list = result["PURCHASE_LIST"] as List<object>;
			foreach(object obj in list)
			{
				Dictionary<string, object> purchaseInfo = obj as Dictionary<string, object>;
				Guild.GuildShopPurchaseInfo temp = new Guild.GuildShopPurchaseInfo(purchaseInfo);
				
				UserDB.instance.guildShopPurchaseInfoList.Add(temp.productID, temp);
			}
		}
		
		if(result.ContainsKey("RESET_INFO") == true)
		{
			UserDB.instance.guildShopResetInfo = new Guild.GuildShopResetInfo(result["RESET_INFO"] as Dictionary<string, object>);
		}

		if(result.ContainsKey("GUILD_MERCENARY_LIST") == true)
		{
			UserDB.instance.LoadGuildMercenaryInfo(result["GUILD_MERCENARY_LIST"] as List<object>);
		}


		// A level-up popup holds the season checks back until it closes; without a level-up they
		// start at once.
		if(result.ContainsKey("LEVEL_UP") == true)
		{
			var info = result["LEVEL_UP"] as Dictionary<string, object>;
			int before = System.Convert.ToInt32( info["BEFORE_LEVEL"] );
			int after = System.Convert.ToInt32( info["AFTER_LEVEL"] );
			GuildLevelUpPopupUI.Show(before, after, OnCloseLevelUp);
		}
		else
		{
			CheckSeasonRankReward();
		}
	}

	void OnCloseLevelUp()
	{
		CheckSeasonRankReward();
	}
	
	void UpdateGuildInfo()
	{
		// When the level has no table entry, nothing is drawn, and the manage button isn't updated
		// either.
		GameDB.GuildLevelInfo levelInfo = GameDB.instance.GetGuildLevelInfo(guildInfo.level);
		
		if(levelInfo == null)
		{
			return;
		}
		
		uiMemberCount.text = guildInfo.memberCount.ToString() + "/" + guildInfo.maxMemberCount.ToString();
		uiExp.text = guildInfo.exp.ToString() + "/" + GameDB.instance.GetGuildLevelUpExp(guildInfo.level).ToString();
		uiName.text = guildInfo.name;
		uiNotice.text = guildInfo.notice;
		
		if(guildInfo.rank>0)
		{
			// The n0 format adds group separators; for example, rank 1234 shows as 1,234 under
			// comma grouping. A rank of 0 or below shows as --.
			uiRank.text = string.Format("{0:n0}", guildInfo.rank);
		}
		else
		{
			uiRank.text = "--";
		}
		
		GameDB.GuildEmblemInfo emblemInfo = GameDB.instance.GetGuildEmblemInfo(guildInfo.emblemIndex);

		uiGuildMark.enabled = true;
		// The emblem texture is found by the emblem table's icon file name but loaded through the
		// background-image loader.
		uiGuildMark.mainTexture = AssetBundleManager.instance.LoadBackgroundImage(emblemInfo.icon_file_name) as Texture;
		uiLevel.text = guildInfo.level.ToString();
		
		if(UserDB.instance.isGuildMaster())
		{
			manageButton.SetActive(true);
		}
		else
		{
			manageButton.SetActive(false);
		}
		
		uiGuildMaster.text = guildInfo.masterName;
	}

	/// <summary>
	/// Reads guildRankSeasonInfo, which the main-info reply fills. Every path that requests no rank
	/// reward falls through to the dungeon check, so both checks run in turn.
	/// </summary>
	void CheckSeasonRankReward()
	{
		// 시즌 랭킹 보상 팝업
		if(UserDB.instance.userGuildInfo.seasonId < UserDB.instance.guildRankSeasonInfo.season_id)
		{
			// A reward is requested only when the stored season is older and the current time lies
			// inside the new season's window; outside that window only the dungeon reward is
			// checked.
			if(DateTime.Now > UserDB.instance.guildRankSeasonInfo.start_time &&
				DateTime.Now < UserDB.instance.guildRankSeasonInfo.end_time)
			{
				StartCoroutine(NetworkManager.instance.RequestGuildRankSeasonEndReward(OnGetGuildRankSeasonEndRewardResult));
			}
			else
			{
				CheckDungeonSeasonReward();
			}
		}
		else
		{
			CheckDungeonSeasonReward();
		}
	}
	
	/// <summary>
	/// When any of the three conditions fails, no request is made and the popup chain ends here;
	/// the time bounds are strict on both ends.
	/// </summary>
	void CheckDungeonSeasonReward()
	{
		// 던전 참여보상 팝업
		if(UserDB.instance.userGuildInfo.dungeonSeasonId < UserDB.instance.guildDungeonSeasonInfo.season_id &&
			DateTime.Now > UserDB.instance.guildDungeonSeasonInfo.start_time &&
			DateTime.Now < UserDB.instance.guildDungeonSeasonInfo.end_time)
		{
			StartCoroutine(NetworkManager.instance.RequestGuildDungeonSeasonEndReward(OnGetGuildDungeonSeasonEndRewardResult));
		}
	}
	
	void OnGetGuildRankSeasonEndRewardResult(Dictionary<string, object> result, string error)
	{
		if(!string.IsNullOrEmpty(error))
		{
			return;
		}
		
		// A RANK key marks a rank reward. Its popup holds the dungeon check back until it closes;
		// without a RANK key the dungeon check runs right away.
		if(result.ContainsKey("RANK"))
		{
			int rank = System.Convert.ToInt32(result["RANK"]);
			int exp = System.Convert.ToInt32(result["EXP"]);
			int type1 = System.Convert.ToInt32(result["REWARD_GIFT_TYPE_0"]);
			int type2 = System.Convert.ToInt32(result["REWARD_GIFT_TYPE_1"]);
			int val1 = System.Convert.ToInt32(result["REWARD_GIFT_VALUE_0"]);
			int val2 = System.Convert.ToInt32(result["REWARD_GIFT_VALUE_1"]);
	
			GuildRankingRewardPopupUI.Show(rank, exp, type1, val1, type2, val2, OnCloseRankReward);
			
			UserDB.instance.newGift = true;
		}
		else
		{
			CheckDungeonSeasonReward();
		}
		
		// SEASON_ID is stored whether or not a reward came back, so later checks compare against
		// this season.
		UserDB.instance.userGuildInfo.seasonId = System.Convert.ToInt32(result["SEASON_ID"]);
	}
	
	void OnCloseRankReward()
	{
		CheckDungeonSeasonReward();
	}
	
	void OnGetGuildDungeonSeasonEndRewardResult(Dictionary<string, object> result, string error)
	{
		if(!string.IsNullOrEmpty(error))
		{
			return;
		}

		if(result.ContainsKey("REWARD_GIFT_TYPE"))
		{
			int type = System.Convert.ToInt32(result["REWARD_GIFT_TYPE"]);
			int val = System.Convert.ToInt32(result["REWARD_GIFT_VALUE"]);

			UserDB.instance.newGift = true;
			
			GuildDungeonRewardPopupUI.Show(type, val);
		}
		
		// As with the rank reward, the season is stored whether or not a gift came back.
		UserDB.instance.userGuildInfo.dungeonSeasonId = System.Convert.ToInt32(result["SEASON_ID"]);
	}
	
	void OnGuildManagerPopup()
	{
		GuildManagePopupPanel.Show();
	}
	
	void OnWithdraw()
	{
		CommonTools.MessageBox(  Localization.instance.Get( "WITHDRAW_GUILD_MSG") , UIPopupType.YN, OnWithdrawPopup );
	}
	
	void OnWithdrawPopup(UIPopupState state)
	{
		if(state == UIPopupState.SUBMIT)
		{
			StartCoroutine(NetworkManager.instance.RequestWithdrawGuildMeber(UserDB.instance.userGuildInfo.guildSrl, UserDB.instance.gsn, OnWithdrawGuildMeberResult));
		}
	}
	
	void OnWithdrawGuildMeberResult(Dictionary<string, object> result, string error)
	{
		if(!string.IsNullOrEmpty(error))
		{
			return;
		}

		// Guild membership and mercenary data are cleared locally before the confirmation popup,
		// and the scene reload comes after it.
		UserDB.instance.userGuildInfo.Clear();
        UserDB.instance.ClearGuildMercenaryList();
		
		CommonTools.MessageBox(  Localization.instance.Get( "WITHDRAW_GUILD_RESULT_MSG") , UIPopupType.OK, OnWithdrawGuildMeberPopup );
	}
	
	void OnWithdrawGuildMeberPopup(UIPopupState state)
	{
		// The scene reloads when the OK popup is confirmed.
		if(state == UIPopupState.SUBMIT)
		{
			CommonTools.LoadLevel("GuildScene", false, false, false);
		}
	}
	
	void OnMember()
	{
		GuildMemberPraisePanel.Show();
	}
	
	void OnMercenary()
	{
		GuildMercenaryPanel.Show();
	}
	
	void OnRank()
	{
		GuildRankPanel.Show();
	}
	
	void OnGuildSkill()
	{
		CommonTools.MessageBox(  Localization.instance.Get( "UPDATE_COMING_SOON") , UIPopupType.OK);
	}
	
	void OnGuildDungeon()
	{
		CommonTools.LoadLevel("GuildDungeon", true);
	}
	
	void OnMakeWeapon()
	{
		CommonTools.MessageBox(  Localization.instance.Get( "UPDATE_COMING_SOON") , UIPopupType.OK);
	}
	
	public void UpdateNotice(string notice)
	{
		uiNotice.text = notice;
	}
	
	/// <summary>
	/// A deported member's row passes -1, which turns, for example, 20/30 into 19/30. guildInfo
	/// must already be set by the main-info reply.
	/// </summary>
	public void UpdateMemberCount(int delta)
	{
		guildInfo.memberCount += delta;
		uiMemberCount.text = guildInfo.memberCount.ToString() + "/" + guildInfo.maxMemberCount.ToString();
	}
	
	public void OnHelpButton()
	{
		GuildLevelInfoPanel.Show();
	}
}
