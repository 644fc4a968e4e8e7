/*
 * Keeps the player's client-side state built from server responses: game setup values, raid boss
 * reward tiers, friends and a daily NPC friend, guild and guild dungeon data, and a weapon
 * inventory of counts by weapon id. Most loaders empty their cache and then rebuild it from a list
 * of string-keyed dictionaries, and the getters read those caches. Equipping takes one unit out of
 * the weapon counts and puts it into a character's weapon slot, and releasing does the reverse;
 * both write the character back through SetUserOwnedCharacter. Several methods read or write
 * through the shared instance instead of this.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public partial class UserDB : MonoBehaviour
{	
	// Game Setup
	public void LoadGameSetup(List<object> info)
	{
		// The whole table is rebuilt on each call. If NAME repeats, the entry with that name that
		// comes later in the list replaces the earlier one.
		_userGamesetup.Clear();
		foreach(object _item in info)
		{
			Dictionary<string, object> item = _item as Dictionary<string, object>;
			GameSetupInfo sInfo = new GameSetupInfo();
			sInfo.value1	= System.Convert.ToString(item["VALUE_1"]);
			sInfo.value2	= System.Convert.ToString(item["VALUE_2"]);
			string sKey = System.Convert.ToString(item["NAME"]);
			if(_userGamesetup.ContainsKey(sKey) == true) // 이미 데이터가 있을 때
			{
				_userGamesetup.Remove(sKey);
			}
			_userGamesetup.Add(sKey, sInfo);
		}
	}
	
	/// <summary>
	/// Returns null for an unknown key, so callers must check the result before reading value1 or
	/// value2.
	/// </summary>
	public GameSetupInfo GetGameSetup(string key)
	{
		if(_userGamesetup.ContainsKey(key)) {
			return _userGamesetup[key];
		} else {
			return null;
		}
	}

	/// <summary>
	/// The eight packet names each match exactly one branch, so one call adds at most one to
	/// battleSRL. Any other packet name leaves battleSRL unchanged.
	/// </summary>
	public void IncreaseBattleSrl(string packet) {
		if (packet == "startUserPvE" ||
		    packet == "startUserAutoPVE") {
			battleSRL ++;
		}
		if (packet == "startUserDungeon" ||
		    packet == "startUserEventDungeon") {
			battleSRL ++;
		}
		if (packet == "friendBattleStart" ||
		    packet == "pvpWarStart") {
			battleSRL ++;
		}
		if (packet == "startRaidBoss") {
			battleSRL ++;
		}
		if (packet == "startUserGuildDungeon" ) {
			battleSRL ++;
		}
	}

	/// <summary>
	/// A linear search over the received scores. It returns true only when this exact score value
	/// has been recorded.
	/// </summary>
	public bool isCustomEventRewardReceived(int score) {
		for (int i = 0; i < userCustomEventRewardReceived.Count; i ++) {
			if (userCustomEventRewardReceived[i] == score) { return true; }
		}
		return false;
	}

	/// <summary>
	/// Does nothing when the score is already present, so each score appears at most once in the
	/// list.
	/// </summary>
	public void AddCustomEventRewardReceived(int score) {
		for (int i = 0; i < userCustomEventRewardReceived.Count; i ++) {
			if (userCustomEventRewardReceived[i] == score) { return; }
		}
		userCustomEventRewardReceived.Add(score);
	}

	/// <summary>
	/// Rebuilds the reward table. A row is kept only when all 15 keys are present: the six header
	/// fields and three type/value/count triples. A row missing any key is skipped without a
	/// message.
	/// </summary>
	public void LoadRaidBossReward(List<object> rewardlist)
	{
		this._raidBossRewards.Clear();
		for (int i = 0; i < rewardlist.Count; i++) 
		{
			Dictionary<string, object> item = rewardlist[i] as Dictionary<string, object>;
			bool it = true;
			if (item.ContainsKey("REWARD_BATCH_ID") == false) it = false;
			if (item.ContainsKey("NAME") == false) it = false;
			if (item.ContainsKey("BOSS_ID") == false) it = false;
			if (item.ContainsKey("CONDITION_TYPE") == false) it = false;
			if (item.ContainsKey("CONDITION_VALUE_MIN") == false) it = false;
			if (item.ContainsKey("CONDITION_VALUE_MAX") == false) it = false;
			if (item.ContainsKey("REWARD_TYPE_0") == false) it = false;
			if (item.ContainsKey("REWARD_VALUE_0") == false) it = false;
			if (item.ContainsKey("REWARD_COUNT_0") == false) it = false;
			if (item.ContainsKey("REWARD_TYPE_1") == false) it = false;
			if (item.ContainsKey("REWARD_VALUE_1") == false) it = false;
			if (item.ContainsKey("REWARD_COUNT_1") == false) it = false;
			if (item.ContainsKey("REWARD_TYPE_2") == false) it = false;
			if (item.ContainsKey("REWARD_VALUE_2") == false) it = false;
			if (item.ContainsKey("REWARD_COUNT_2") == false) it = false;
			if (it == true)
			{
				RaidBossReward info = new RaidBossReward();
				info.reward_batch_id = System.Convert.ToInt32(item["REWARD_BATCH_ID"]);
				info.name = System.Convert.ToString(item["NAME"]);
				info.boss_id =System.Convert.ToInt32(item["BOSS_ID"]);
				info.condition_type = System.Convert.ToInt32(item["CONDITION_TYPE"]);
				info.condition_value_min = System.Convert.ToInt32(item["CONDITION_VALUE_MIN"]);
				info.condition_value_max = System.Convert.ToInt32(item["CONDITION_VALUE_MAX"]);
				// The three numbered triples go into indices 0 to 2 of the reward_type,
				// reward_value and reward_count arrays, which the RaidBossReward object must
				// already provide.
				info.reward_type[0] = System.Convert.ToInt32(item["REWARD_TYPE_0"]);
				info.reward_type[1] = System.Convert.ToInt32(item["REWARD_TYPE_1"]);
				info.reward_type[2] = System.Convert.ToInt32(item["REWARD_TYPE_2"]);
				info.reward_value[0] = System.Convert.ToInt32(item["REWARD_VALUE_0"]);
				info.reward_value[1] = System.Convert.ToInt32(item["REWARD_VALUE_1"]);
				info.reward_value[2] = System.Convert.ToInt32(item["REWARD_VALUE_2"]);
				info.reward_count[0] = System.Convert.ToInt32(item["REWARD_COUNT_0"]);
				info.reward_count[1] = System.Convert.ToInt32(item["REWARD_COUNT_1"]);
				info.reward_count[2] = System.Convert.ToInt32(item["REWARD_COUNT_2"]);
				this._raidBossRewards.Add(info);
			}
		}
	}
	
	/// <summary>
	/// Returns the live list, not a copy, so changes made by the caller change the cached table.
	/// </summary>
	public List<RaidBossReward> GetRaidBossRewards() 
	{
		return this._raidBossRewards;
	}
	
	/// <summary>
	/// Tiers with condition_type 1 are tested first against the raw rank. Only when none of them
	/// matches are tiers with condition_type 0 tested against the rank as a percentage of
	/// totalUser. Both ends of each min/max range are inclusive, and the first matching tier in
	/// list order wins.
	/// </summary>
	public RaidBossReward GetRaidBossReward(int bossid, int rank, int totalUser) 
	{
		foreach (RaidBossReward info in this._raidBossRewards) {
			if (info.boss_id == bossid && info.condition_type == 1) {
				if (rank >= info.condition_value_min && rank <= info.condition_value_max) {
					return info;
				}
			}
		}

		// Example: rank 37 of 500 users gives 7.4, which rounds to 7, so a condition_type 0 tier
		// with min 6 and max 10 matches.
		float rate = ((float)rank / (float)totalUser) * 100;
		int roundRate = Mathf.RoundToInt(rate);
		foreach (RaidBossReward info in this._raidBossRewards) {
			if (info.boss_id == bossid && info.condition_type == 0) {
				if (roundRate >= info.condition_value_min && roundRate <= info.condition_value_max) {
					return info;
				}
			}
		}
		// Null means no tier for this boss covers either the rank or the percentage.
		return null;
	}

	/// <summary>
	/// Restores the default settings on the shared instance: full volume with music and sound on,
	/// every push option off except training, the first character control type, and no record
	/// control.
	/// </summary>
	public void ResetSetting() {
		instance.musicVol = 1.0f;
		instance.soundVol = 1.0f;
		instance.musicEnable = true;
		instance.soundEnable = true;
		instance.pushOption.ap = false;
		instance.pushOption.training = true;
		instance.pushOption.taxCrystal = false;
		instance.pushOption.taxGold = false;
		instance.pushOption.taxSummonStone = false;
		instance.pushOption.freeApRecovery = false;
		instance.pushOption.pvpShield = false;
		instance.characterControlType = CharacterContolType.Type1_Control;
		instance.recordControlType = RecordContolType.None;
	}

	/// <summary>
	/// The event is active only with a positive serial and when the local current time lies between
	/// startTime and endTime, both ends included.
	/// </summary>
	public bool IsValidPvpRankingEvent() {
		if (this.pvpRankingEvent.eventSrl <=0) return false;
		if (DateTime.Compare(this.pvpRankingEvent.startTime, DateTime.Now) > 0) return false;
		if (DateTime.Compare(DateTime.Now, this.pvpRankingEvent.endTime) > 0) return false;
		return true;
	}

	public bool IsSpecialPvPMatch() {
		if (this.pvpWarUserInfo == null) return false;
		// Counts attacks played so far. The result is true when that count is 4, 9, 14 and so on,
		// that is, when the next attack is every fifth one. A count of 5 gives false.
		int matchCount = this.pvpWarUserInfo.attack_win_count + this.pvpWarUserInfo.attack_lost_count;
		return (matchCount % 5 == 4) 
			? true : false;
	}

	/// <summary>
	/// A positive rank in the stored previous record counts as having taken part. A rank of zero or
	/// less counts as no earlier event.
	/// </summary>
	public bool HasPrevPvpRankingEvent() {
		if (instance.pvpRankingEventPrevRecord.rank > 0) return true;
		return false;
	}

	public int selectedDungeonId { get; set; } // 선택한 던전 아이디
	public int currentDungeonStage { get; set; } // 현재 도전하는 던전 스테이지, 보스는 0
	/// <summary>
	/// A non-null info that is not a dictionary reaches SetInfo as null.
	/// </summary>
	public void LoadDungeonInfo(object info)
	{
		if (info == null) return;
		Dictionary<string, object> item = info as Dictionary<string, object>;
		dungeonInfo.SetInfo(item);
	}

	/// <summary>
	/// Splits a packed value into two parts. Example: 305 gives dungeon 3 and stage 5, and 1200
	/// gives dungeon 12 and stage 0.
	/// </summary>
	public void SetDungeonProgress(int progress)
	{
		selectedDungeonId = progress / 100;
		currentDungeonStage = progress % 100;
	}

	/// <summary>
	/// Returns a new list, so the caller can add or remove entries without touching friendList. The
	/// friend objects in it are shared.
	/// </summary>
	public List<UserFriendInfo> GetFriendList()
	{
		return new List<UserFriendInfo>(this.friendList.Values);
	}
	
	/// <summary>
	/// Scans accepted friends only; the NPC friend lives in npcfriendList and is not searched. When
	/// several friends match, the first in dictionary enumeration order is returned.
	/// </summary>
	public UserFriendInfo GetFriendInfobyLeaderCharacterSrl(long srl) {
		foreach (var item in this.friendList) {
			if (item.Value.leaderCharacter.characterSerial == srl) {
				return item.Value;
			}
		}
		return null;
	}
	
	/// <summary>
	/// A linear scan over the values, not a keyed lookup, although friendList is keyed by gsn too.
	/// </summary>
	public UserFriendInfo GetFriendInfo(long gsn) {
		foreach (var item in this.friendList) {
			if (item.Value.gsn == gsn) {
				return item.Value;
			}
		}
		return null;
	}

	public bool LoadFriendsForKakaoSync(Dictionary<string, object> data)
	{
		// Checks for FRIEND_LIST at the top level, so the call proceeds only when that key is
		// present. Friends without a KAKAO_ID are skipped. For a repeated id
		// the first gsn is kept.
		if (data == null || data.ContainsKey("FRIEND_LIST") == false) return false;
		// Clearing happens only after the key check passes, so a rejected call keeps the previous
		// mapping.
		this.friendListForKakaoSync.Clear();

		List<object> fList = data["FRIEND_LIST"] as List<object>;
		foreach(var fListItem in fList)
		{
			Dictionary<string, object> fListItemInfo = fListItem as Dictionary<string, object>;
			// FRIEND_GSN is converted for every entry, including entries that are skipped
			// afterwards for having no KAKAO_ID.
			long friendGsn = System.Convert.ToInt64(fListItemInfo["FRIEND_GSN"]);
			string friendKakaoId = string.Empty;
			if (fListItemInfo.ContainsKey("KAKAO_ID") && fListItemInfo["KAKAO_ID"] != null) {
				friendKakaoId = fListItemInfo["KAKAO_ID"].ToString();
				if (!this.friendListForKakaoSync.ContainsKey(friendKakaoId)) 
					this.friendListForKakaoSync.Add(friendKakaoId, friendGsn);
			}
		}
		CommonTools.Log ("LoadFriendsForKakaoSync Complete");
		return true;
	}

	/// <summary>
	/// Requires FRIEND_REQUESTED and then reads FRIEND_LIST with no key check of its own. Accepted
	/// friends go into friendList, and the most recent loss within the last day sets
	/// lastInvaderFriendGsn. The last requested entry in list order becomes lastRequestedFriend.
	/// </summary>
	public bool LoadFriendsInfo(Dictionary<string, object> data)
	{
		if (data == null || data.ContainsKey("FRIEND_REQUESTED") == false)
		{
			CommonTools.Log(Localization.instance.Get("HAVENT_FRIEND_INFO"));
			return false;
		}
		this.friendList.Clear();
		this.requestedFriendCount = System.Convert.ToInt32(data["FRIEND_REQUESTED"]);
		
		List<object> fList = data["FRIEND_LIST"] as List<object>;
		// Starts at DateTime.MinValue, so the first qualifying loss always replaces it.
		DateTime lastInvaderDateTime = new DateTime();
		DateTime convertedDateTime = new DateTime();
		foreach(var fListItem in fList)
		{
			UserFriendInfo friendInfo = new UserFriendInfo();
			friendInfo.SetInfo(fListItem);

			if (friendInfo.state == FRIEND_STATE.ACCEPT) {
				// For a repeated gsn, the first friend is kept and the later one is only logged.
				// The later one still takes part in the match-date check below.
				if (friendList.ContainsKey(friendInfo.gsn)) CommonTools.Log(Localization.instance.Get("DUPLICATE_FRIEND_CHAR") + friendInfo.name);
				else friendList.Add(friendInfo.gsn, friendInfo);
				
				if (!string.IsNullOrEmpty(friendInfo.matchDate)) {
					// DateTime.Parse uses the current culture and throws on text it cannot read.
					convertedDateTime = DateTime.Parse(friendInfo.matchDate);	
					if (friendInfo.matchResult == "LOSE") {
						// Losses older than one day are skipped. Among the newer ones, the latest
						// date wins. lastInvaderFriendGsn is assigned only here, so a call with no
						// qualifying loss keeps its earlier value.
						if (!(DateTime.Now.Subtract(convertedDateTime) < new TimeSpan(1, 0, 0, 0))) continue;
						if (lastInvaderDateTime.CompareTo(convertedDateTime) < 0) {
							lastInvaderDateTime = convertedDateTime;
							lastInvaderFriendGsn = friendInfo.gsn;
						}
					}
				}
			} else if (friendInfo.state == FRIEND_STATE.REQUESTED) {
				// Later requested entries overwrite earlier ones. Like the invader, this field is
				// not cleared at the start of the call.
				lastRequestedFriend = friendInfo;
			}
		}

		if (lastRequestedFriend != null) CommonTools.Log("lastRequestedFriend: " + lastRequestedFriend.name);
 
		// The NPC list is optional. Without it, npcfriendList keeps whatever it held before.
		if (data.ContainsKey("NPC_RENTAL_INFO")) {
			List<object> npcfriendItem = data["NPC_RENTAL_INFO"] as List<object>;
			SetNpcFriendInfo(npcfriendItem);
		}
		CommonTools.Log ("LoadFriendInfo Complete");
		return true;
	}

	/// <summary>
	/// Does nothing for a gsn that is not an accepted friend, including the negative NPC keys.
	/// </summary>
	public void SetSendApTime(long friendGsn, string sendApTime)
	{
		if (this.friendList.ContainsKey(friendGsn))
		{
			this.friendList[friendGsn].sendApTime = sendApTime;
		}
	}

	/// <summary>
	/// Picks a single NPC per day of the year. Example: day 45 with 4 entries gives index 1. An
	/// empty list makes the modulo throw DivideByZeroException.
	/// </summary>
	private void SetNpcFriendInfo(List<object> npcfriendItem) 
	{
		npcfriendList.Clear();
		DateTime date = DateTime.Now;
		int idxNpc = date.DayOfYear % npcfriendItem.Count;
		object _item = npcfriendItem[idxNpc];

		Dictionary<string, object> item = _item as Dictionary<string, object>;
		var aiCharSrl = System.Convert.ToInt32(item["AI_CHARACTER_SRL"]);
		var rentDate = System.Convert.ToString(item["UNIT_RENTAL_DATE"]);
		GameDB.GameAICharacter npcInfo = GameDB.instance.GetAICharacter(aiCharSrl);

		UserFriendInfo npcInfoItem = new UserFriendInfo();
		npcInfoItem.unitRentalDate = rentDate;
		// Negating the AI serial keeps NPC keys apart from positive user gsn values. Example: AI
		// serial 7 becomes gsn and key -7.
		npcInfoItem.gsn = -aiCharSrl;
		npcInfoItem.name = string.Empty;
		npcInfoItem.level = npcInfo.level;
		npcInfoItem.leaderCharacter = new UserOwnedCharacter((long)npcInfo.aiCharacterId, npcInfo.characterID, npcInfo.strengthGrade, 0);
		npcInfoItem.state = FRIEND_STATE.ACCEPT;
		npcfriendList.Add(-aiCharSrl, npcInfoItem); // npc는 gsn음수로 만들자
	}

	// guild
	public bool IsJoinGuild() {
		// Both conditions are needed: a positive guild serial with a non-Join status, such as a
		// pending request, does not count as membership.
		if (userGuildInfo.guildSrl > 0 && userGuildInfo.joinStatus == GuildJoinStatus.Join) return true;
		return false;
	}
	
	/// <summary>
	/// True only while the stored request is pending for this exact guild.
	/// </summary>
	public bool IsGuildJoinRequest(long guildSrl) {
		if (userGuildInfo.guildSrl == guildSrl && userGuildInfo.joinStatus == GuildJoinStatus.Request) return true;
		return false;
	}
	
	public bool isGuildMaster() {
		if (userGuildInfo.masterGsn == instance.gsn) return true;
		return false;
	}
	
	public bool IsPraiseGuildMember() {
		// True while praiseCount is 0 or 1 and false from 2 upward.
		if (userGuildInfo.praiseCount < 2) return true;
		return false;
	}
	
	/// <summary>
	/// Overwrites five fields of the existing userGuildInfo object instead of replacing it, so the
	/// fields not set here keep their values.
	/// </summary>
	public void LoadGuildInfo(object info)
	{
		if (info == null) return;
		Dictionary<string, object> item = info as Dictionary<string, object>;
		
		userGuildInfo.guildSrl = System.Convert.ToInt64(item["GUILD_SRL"]);
		userGuildInfo.joinStatus = (GuildJoinStatus)System.Convert.ToInt32(item["JOIN_STATUS"]);
		userGuildInfo.masterGsn = System.Convert.ToInt64(item["MASTER_GSN"]);
		userGuildInfo.seasonId = System.Convert.ToInt32(item["SEASON_ID"]);
		userGuildInfo.dungeonSeasonId = System.Convert.ToInt32(item["DUNGEON_SEASON_ID"]);
	}
	
	/// <summary>
	/// Null input leaves the current list untouched. Otherwise the list is rebuilt, and a repeated
	/// character serial keeps the entry that comes later.
	/// </summary>
	public void LoadGuildMercenaryInfo(List<object> infos)
	{
		if (infos == null) { return; }
		_userGuildMercenaryList.Clear();
		foreach(object _item in infos)
		{
			Dictionary<string, object> item = _item as Dictionary<string, object>;
			Guild.MercenaryInfo newMercenary = new Guild.MercenaryInfo(item);
			
			if(_userGuildMercenaryList.ContainsKey(newMercenary.characterSrl))
			{
				_userGuildMercenaryList.Remove(newMercenary.characterSrl);
			}
			
			_userGuildMercenaryList.Add(newMercenary.characterSrl, newMercenary);
		}
	}
	
	/// <summary>
	/// Returns the live dictionary. GetGuildAllMercenaryList below returns a copy of its values
	/// instead.
	/// </summary>
	public Dictionary<long, Guild.MercenaryInfo> GetGuildMercenaryList()
	{
		return _userGuildMercenaryList;
	}

	public void ClearGuildMercenaryList()
	{
		_userGuildMercenaryList.Clear();
	}
	
	public List<Guild.MercenaryInfo> GetGuildAllMercenaryList() 
	{
		return new List<Guild.MercenaryInfo>(_userGuildMercenaryList.Values);
	}
	
	public int GetGuildAllMercenaryCount() 
	{
		return _userGuildMercenaryList.Count;
	}
	
	/// <summary>
	/// Adds only when the serial is absent, so an existing entry is never replaced by this call.
	/// </summary>
	public void SetGuildMercenaryInfo(Guild.MercenaryInfo info)
	{
		if (!_userGuildMercenaryList.ContainsKey(info.characterSrl))
		{
			_userGuildMercenaryList[info.characterSrl] = info;
		}
	}
	
	public void RemoveGuildMercenaryInfo(long characterSrl)
	{
		if (_userGuildMercenaryList.ContainsKey(characterSrl))
		{
			_userGuildMercenaryList.Remove(characterSrl);
		}
	}
	
	public Guild.MercenaryInfo GetGuildMercenaryInfo(long mercenarySrl) {
		if (_userGuildMercenaryList.ContainsKey(mercenarySrl)) return _userGuildMercenaryList[mercenarySrl];
		return null;
	}
	
	public void LoadGuildDungeonInfo(object info)
	{
		if (info == null) return;
		Dictionary<string, object> item = info as Dictionary<string, object>;
		
		userGuildDungeonInfo = new Guild.GuildDungeonProgressInfo(item);
	}
	
	/// <summary>
	/// Keeps slot order but skips serials the player does not own, so the result can hold fewer
	/// than six characters.
	/// </summary>
	public List<UserOwnedCharacter> GetGuildDungeonSlotCharacters() {
		List<UserOwnedCharacter> slotLeader = new List<UserOwnedCharacter>();
		foreach(var srl in guildDungeonCharacterSlot) {
			if(_userOwnedCharacters.ContainsKey(srl)) slotLeader.Add(_userOwnedCharacters[srl]);
		}
		return slotLeader;
	}
	
	/// <summary>
	/// A missing or non-dictionary info falls back to a record built from the current guild serial
	/// and name.
	/// </summary>
	public void LoadGulidDungeonGuildInfo(object info) {
		Dictionary<string, object> item = info as Dictionary<string, object>;

		if(item != null) {
			guildDungeonGuildInfo = new Guild.GuildDungeonGuildInfo(item);
		} else {
			guildDungeonGuildInfo = new Guild.GuildDungeonGuildInfo(instance.userGuildInfo.guildSrl, instance.guildInfo.name, 0, 0);
		}
	}
	
	/// <summary>
	/// Add throws ArgumentException if two entries share a srl, and a null list throws when
	/// enumerated.
	/// </summary>
	public void LoadGulidDungeonProgressCharacter(List<object> list) {
		guildDungeonProgressCharacterList.Clear();
		foreach(object _item in list)
		{
			Dictionary<string, object> item = _item as Dictionary<string, object>;

			Guild.GuildDungeonCharacterInfo newGuildDungeonProgressCharacter = 
				new Guild.GuildDungeonCharacterInfo(item);
			guildDungeonProgressCharacterList.Add(newGuildDungeonProgressCharacter.srl, 
			                                      newGuildDungeonProgressCharacter);
		}
	}
	
	/// <summary>
	/// A non-dictionary info leaves the old slots in place. Otherwise exactly six serials are
	/// stored, SLOT_0 to SLOT_5 in order.
	/// </summary>
	public void LoadGuildDungeonCharacterSlot(object info) {
		if (info == null) return;
		Dictionary<string, object> item = info as Dictionary<string, object>;
		
		if(item != null) {
			guildDungeonCharacterSlot.Clear();
			guildDungeonCharacterSlot.Add(System.Convert.ToInt64(item["SLOT_0"]));
			guildDungeonCharacterSlot.Add(System.Convert.ToInt64(item["SLOT_1"]));
			guildDungeonCharacterSlot.Add(System.Convert.ToInt64(item["SLOT_2"]));
			guildDungeonCharacterSlot.Add(System.Convert.ToInt64(item["SLOT_3"]));
			guildDungeonCharacterSlot.Add(System.Convert.ToInt64(item["SLOT_4"]));
			guildDungeonCharacterSlot.Add(System.Convert.ToInt64(item["SLOT_5"]));
		}
	}
	
	/// <summary>
	/// Each member is listed under every dungeon id below its progressDungeonId. Example: progress
	/// 4 adds the member under ids 3, 2 and 1, while progress 1 or lower adds it nowhere.
	/// </summary>
	public void LoadGuildDungeonClearUserList(List<object> list) {
		guildDungeonClearUserList.Clear();
		foreach(object _item in list)
		{
			Dictionary<string, object> item = _item as Dictionary<string, object>;
			
			Guild.DungeonMemberInfo newClearInfo = new Guild.DungeonMemberInfo(item);
			for(int i = newClearInfo.progressDungeonId - 1; i > 0; i--) {
				if(guildDungeonClearUserList.ContainsKey(i)) {
					guildDungeonClearUserList[i].Add(newClearInfo);
				} else {
					List<Guild.DungeonMemberInfo> newInfo = new List<Guild.DungeonMemberInfo>();
					newInfo.Add (newClearInfo);
					guildDungeonClearUserList.Add(i, newInfo);
				}
			}
		}
	}
	
	/// <summary>
	/// Each section is optional, and a missing section leaves its cached data as it was, except
	/// guild info, which falls back to the current guild serial and name.
	/// </summary>
	public void LoadEnterGuildDungeon(Dictionary<string, object> result) {
		if(result.ContainsKey("GUILD_INFO")) { LoadGulidDungeonGuildInfo(result["GUILD_INFO"]); }
		else { guildDungeonGuildInfo = new Guild.GuildDungeonGuildInfo(instance.userGuildInfo.guildSrl, instance.guildInfo.name, 0, 0); }
		if(result.ContainsKey("GUILD_DUNGEON_PROGRESS_INFO")) { LoadGuildDungeonInfo(result["GUILD_DUNGEON_PROGRESS_INFO"]); }
		if(result.ContainsKey("CHARACTER_LIST")) { LoadGulidDungeonProgressCharacter(result["CHARACTER_LIST"] as List<object>); }
		if(result.ContainsKey("ENEMY_CHARACTER_LIST")) { LoadGulidDungeonProgressEnemyCharacter(result["ENEMY_CHARACTER_LIST"] as List<object>); }
		if(result.ContainsKey("SLOT_INFO")) { LoadGuildDungeonCharacterSlot(result["SLOT_INFO"]); }
		if(result.ContainsKey("CLEAR_LIST")) { LoadGuildDungeonClearUserList(result["CLEAR_LIST"] as List<object>); }
	}
	
	/// <summary>
	/// Clearing happens before the null check, so a null list leaves the enemy table empty. Entries
	/// are grouped by dungeonId and then keyed by index, and a repeated index within one dungeon
	/// throws.
	/// </summary>
	public void LoadGulidDungeonProgressEnemyCharacter(List<object> list) {
		guildDungeonProgressEnemyCharacterList.Clear ();
		if (list == null) return;
		foreach(object _item in list)
		{
			Dictionary<string, object> item = _item as Dictionary<string, object>;
			
			Guild.GuildDungeonEnemyCharacterInfo newGuildDungeonProgressEnemyCharacter = 
				new Guild.GuildDungeonEnemyCharacterInfo(item);
			if(guildDungeonProgressEnemyCharacterList.ContainsKey(newGuildDungeonProgressEnemyCharacter.dungeonId)) {
				guildDungeonProgressEnemyCharacterList[newGuildDungeonProgressEnemyCharacter.dungeonId].Add(newGuildDungeonProgressEnemyCharacter.index,
				                                      												newGuildDungeonProgressEnemyCharacter);
			} else {
				Dictionary<int, Guild.GuildDungeonEnemyCharacterInfo> newInfo = new Dictionary<int, Guild.GuildDungeonEnemyCharacterInfo>();
				newInfo.Add (newGuildDungeonProgressEnemyCharacter.index, newGuildDungeonProgressEnemyCharacter);
				guildDungeonProgressEnemyCharacterList.Add(newGuildDungeonProgressEnemyCharacter.dungeonId, newInfo);
			}
		}
	}

	/// <summary>
	/// Reports only whether any enemy entry was loaded for the dungeon, not a particular index.
	/// </summary>
	public bool IstGuildDungeonEnemyCharacterInfo(int dungeonId) {
		if (guildDungeonProgressEnemyCharacterList.ContainsKey(dungeonId)) return true;
		return false;
	}

	/// <summary>
	/// Null when either the dungeon or the character index is missing.
	/// </summary>
	public Guild.GuildDungeonEnemyCharacterInfo GetGuildDungeonEnemyCharacterInfo(int dungeonId, int characterIndex) {
		if(guildDungeonProgressEnemyCharacterList.ContainsKey(dungeonId)) {
			Dictionary<int, Guild.GuildDungeonEnemyCharacterInfo> data = guildDungeonProgressEnemyCharacterList[dungeonId];
			if(data.ContainsKey(characterIndex)) return data[characterIndex];
		}
		
		return null;
	}
	
	/// <summary>
	/// Null input keeps the existing list. Duplicates are not filtered, since entries are appended
	/// as they come.
	/// </summary>
	public void LoadGuildArrangedMercenaryInfo(List<object> infos)
	{
		if (infos == null) { return; }
		guildArrangedMecenary.Clear();
		foreach(object _item in infos)
		{
			Dictionary<string, object> item = _item as Dictionary<string, object>;
			Guild.ArrangedMercenaryInfo newArrangedMercenary = new Guild.ArrangedMercenaryInfo(item);
			guildArrangedMecenary.Add(newArrangedMercenary);
		}
	}
	
	/// <summary>
	/// Only the first matching entry is removed. The break also ends the foreach right after
	/// RemoveAt, before the enumerator would see the changed list.
	/// </summary>
	public void RemoveGuildArrangedMercenary(long srl) {
		int i = 0;
		foreach(Guild.ArrangedMercenaryInfo item in guildArrangedMecenary) {
			if(item.characterSrl == srl) {
				guildArrangedMecenary.RemoveAt(i);
				break;
			}
			i++;
		}
	}
	
	/// <summary>
	/// The inventory is emptied before the null check, so null input leaves it empty and returns
	/// false. A repeated WEAPON_ID makes Add throw.
	/// </summary>
	public bool LoadUserWeaponInventoryInfo(List<object> weapons)
	{
		_userWeaponInventory.Clear();
		if(weapons == null) return false;

		foreach(object _item in weapons)
		{
			Dictionary<string, object> item = _item as Dictionary<string, object>;
			int weapon_id = System.Convert.ToInt32(item["WEAPON_ID"]);
			int weapon_cnt = System.Convert.ToInt32(item["WEAPON_COUNT"]);
			_userWeaponInventory.Add(weapon_id, weapon_cnt);
		}
		CommonTools.Log("LoadUserWeaponInventoryInfo Complete: " + _userWeaponInventory.Count);
		return true;
	}
	
	public Dictionary<int, int> GetWeaponInventory()
	{
		return _userWeaponInventory;
	}
	
	/// <summary>
	/// A stored negative count is clamped to 0 and written back, so reading a count can change the
	/// inventory. An unknown id returns 0.
	/// </summary>
	public int GetWeaponCount(int weapon_id)
	{
		int count = 0;
		if (_userWeaponInventory.ContainsKey(weapon_id))
		{
			count = _userWeaponInventory[weapon_id];
			if (count < 0)
			{
				_userWeaponInventory[weapon_id] = 0;
				count = 0;
			}
		}
		return count;
	}
	
	/// <summary>
	/// Adds to an existing count, or creates the entry with weapon_cnt.
	/// </summary>
	public void AddWeaponToInventory(int weapon_id, int weapon_cnt = 1)
	{
		if (_userWeaponInventory.ContainsKey(weapon_id))
		{
			_userWeaponInventory[weapon_id] += weapon_cnt;
		}
		else
		{
			_userWeaponInventory.Add(weapon_id, weapon_cnt);
		}
	}
	
	/// <summary>
	/// An unknown id is ignored. For a known id, the count can go below zero here, and
	/// GetWeaponCount later resets it to 0.
	/// </summary>
	public void RemoveWeaonFromInventory(int weapon_id, int weapon_cnt = 1)
	{
		if (_userWeaponInventory.ContainsKey(weapon_id))
		{
			_userWeaponInventory[weapon_id] -= weapon_cnt;
		}
	}

	/// <summary>
	/// Checks only that the key exists, so an entry whose count has dropped to 0 or below still
	/// returns true.
	/// </summary>
	public bool HasWeaponInInventory(int weaponId)
	{
		if (_userWeaponInventory.ContainsKey(weaponId) == true)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Sums the stored counts as they are, without the clamp that GetWeaponCount applies. Example:
	/// counts 3 and 2 give 5.
	/// </summary>
	public int GetTotalWeaponCount()
	{
		int retVal = 0;
		Dictionary<int, int> weaponInventory = this.GetWeaponInventory();
		
		foreach(KeyValuePair<int, int> item in weaponInventory)
		{
			retVal += item.Value;
		}
		
		return retVal;
	}
	
	/// <summary>
	/// Counts distinct weapon ids of the slot type, not units. Example: three of one id and one of
	/// another give 2. Ids unknown to GameDB are skipped.
	/// </summary>
	public int GetSameTypeWeaponCount(WeaponSlotType type)
	{
		int retVal = 0;
		Dictionary<int, int> weaponInventory = this.GetWeaponInventory();
		
		foreach(KeyValuePair<int, int> item in weaponInventory)
		{
			GameDB.WeaponInfo weaponInfo = GameDB.instance.GetWeaponInfo(item.Key);
			
			if(weaponInfo != null && type == (WeaponSlotType)weaponInfo.slot_type)
			{
				retVal++;
			}
		}
		
		return retVal;
	}
	
	/// <summary>
	/// Only a positive serial of an owned character is accepted. The slot is updated, the character
	/// is stored back, and one unit leaves the inventory.
	/// </summary>
	private bool EquipWeapon(long characterSrl, GameDB.WeaponInfo weaponInfo)
	{
		if (characterSrl > 0)
		{
			UserOwnedCharacter character = GetUserOwnedCharacter(characterSrl);
			if (character == null)
			{
				return false;
			}
			character.weaponSlot.EquipWeapon((WeaponSlotType)weaponInfo.slot_type, weaponInfo.weapon_id);
			instance.SetUserOwnedCharacter(character);
			RemoveWeaonFromInventory(weaponInfo.weapon_id, 1);
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// The weapon must exist in GameDB and have at least one unit before the private overload runs,
	/// so the decrement there does not start from zero or below.
	/// </summary>
	public bool EquipWeapon(long characterSrl, int weaponID)
	{
		GameDB.WeaponInfo weaponInfo = GameDB.instance.GetWeaponInfo(weaponID);
		if(weaponInfo == null) { 
			CommonTools.Log("장착 실패: 정상적인 장비가 아닙니다"); 
			return false; 
		}
		if(this.GetWeaponCount(weaponID) <= 0) {
			CommonTools.Log("장착 실패: 소유하고 있는 장비가 아닙니다");
			return false;
		}
		if(!this.EquipWeapon(characterSrl, weaponInfo)) 
		{
			CommonTools.Log("캐릭터에 장비 장착을 실패 하였습니다.");
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Checks key presence in _newWeaponIds; the stored value is not read.
	/// </summary>
	public bool IsNewWeapon(int id)
	{
		if (this._newWeaponIds.ContainsKey(id) == true)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Mirrors the equip path: after the same weapon and character checks, the slot is released,
	/// the character is stored back, and one unit returns to the inventory.
	/// </summary>
	public bool ReleaseWeapon(long characterSrl, int weaponID)
	{
		GameDB.WeaponInfo weaponInfo = GameDB.instance.GetWeaponInfo(weaponID);
		if (weaponInfo == null)
		{
			return false;
		}
		if (characterSrl > 0)
		{
			UserOwnedCharacter character = GetUserOwnedCharacter(characterSrl);
			if (character == null)
			{
				return false;
			}
			
			character.weaponSlot.ReleaseWeapon((WeaponSlotType)weaponInfo.slot_type, weaponInfo.weapon_id);
			instance.SetUserOwnedCharacter(character);
			AddWeaponToInventory(weaponInfo.weapon_id, 1);

			return true;
		}
		
		return false;
	}

	public int recommendFriendScanCode { get { return this._recommendFriendScanCode; } }
	/// <summary>
	/// Returns a new list of the recommended friends' values. The recommendFriendList dictionary
	/// itself is left unchanged.
	/// </summary>
	private List<RecommendFrindInfo> GetRecommendFriendList()
	{
		return new List<RecommendFrindInfo>(this.recommendFriendList.Values);
	}
}
