/*
 * Keeps the player's owned characters in a dictionary keyed by serial, and a dictionary of party
 * units mapping each unit index to a list of character serials per slot. It answers queries over
 * those two stores, and it loads PvE and PvP war data from server dictionaries into fields. Most
 * party methods default to activeUnit when no unit is given, and they index the unit dictionary
 * directly, so the unit key must already exist. Party slots use -1 as the empty value. Slot
 * serials are resolved to characters through _userOwnedCharacters, and serials missing from it are
 * skipped or return null.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class UserDB : MonoBehaviour {
	/// <summary>
	/// Expects the JSON text to be an array, and converts each element with Convert.ToInt32, so
	/// "[3,7]" yields [3,7].
	/// </summary>
	public List<int> CharacterSlotDeserialize(string json)
	{
		List<int> list = new List<int>();
		List<object> list2 = Json.Deserialize(json) as List<object>;

		for (int i = 0; i < list2.Count; i++)
		{
			list.Add(Convert.ToInt32(list2[i]));
		}

		return list;
	}

	/// <summary>
	/// Serials with no owned character, such as -1 for an empty slot, are skipped, so list
	/// positions need not match slot IDs.
	/// </summary>
	public List<UserOwnedCharacter> GetSlotCharacters()
	{
		List<UserOwnedCharacter> list = new List<UserOwnedCharacter>();
		List<long> list2 = _userCharacterSlotInfo[activeUnit];

		foreach (long item in list2)
		{
			if (_userOwnedCharacters.ContainsKey(item))
			{
				list.Add(_userOwnedCharacters[item]);
				continue;
			}
		}

		return list;
	}

	public List<UserOwnedCharacter> GetSlotCharacters(int unitIndex)
	{
		// A negative index yields null rather than an empty list. Any other index must be an
		// existing unit key.
		if (unitIndex < 0) {
			return null;
		}
		
		List<UserOwnedCharacter> ret = new List<UserOwnedCharacter>();
		List<long> slotInfos = _userCharacterSlotInfo[unitIndex];
		
		foreach( long srl in slotInfos ) {
			if( false == _userOwnedCharacters.ContainsKey( srl ) ) {
				continue;
			}
			ret.Add( _userOwnedCharacters[ srl ] );
		}
		
		return ret;
	}

	/// <summary>
	/// Flattens every unit's slots in enumeration order. Empty -1 entries are kept, and a serial
	/// placed in several units appears once per placement.
	/// </summary>
	public List<long> GetAllCharacterSlotInfo()
	{
		List<long> ret = new List<long>();
		
		foreach (var unitInfo in _userCharacterSlotInfo) {
			
			foreach ( long srl in unitInfo.Value ) {
				ret.Add( srl );
			}
		}

		return ret;
	}

	/// <summary>
	/// Returns a copy, so callers can edit it without changing the stored party.
	/// </summary>
	public List<long> GetCharacterSlotInfo()
	{
		return new List<long>(_userCharacterSlotInfo[activeUnit]);
	}

	public List<long> GetCharacterSlotInfo( int unitIdx )
	{
		return new List<long>(_userCharacterSlotInfo[unitIdx]);
	}

	/// <summary>
	/// An out-of-range slot returns -1, the same value an empty slot holds.
	/// </summary>
	public long GetCharacterSrlBySlotID( int slotID )
	{
		if( slotID >= 0 && slotID < _userCharacterSlotInfo[activeUnit].Count )
			return _userCharacterSlotInfo[activeUnit][slotID];

		return -1;
	}

	public long GetCharacterSrlBySlotID( int slotID, int unitIdx )
	{
		if( slotID >= 0 && slotID < _userCharacterSlotInfo[unitIdx].Count )
			return _userCharacterSlotInfo[unitIdx][slotID];

		return -1;
	}

	/// <summary>
	/// With isActive false, checks slot 0 of units 0, 1 and 2, so those three unit keys must exist.
	/// A character leading unit 2 is found there, but with isActive true only when activeUnit is 2.
	/// </summary>
	public bool IsLeaderCharacter( long characterSrl, bool isActive = true)
	{
		if( isActive ) {
			if( GetCharacterSrlBySlotID( 0, activeUnit ) == characterSrl )
				return true;	
		} else {
			if( GetCharacterSrlBySlotID( 0, 0 ) == characterSrl )
				return true;
			if( GetCharacterSrlBySlotID( 0, 1) == characterSrl )
				return true;
			if( GetCharacterSrlBySlotID( 0, 2) == characterSrl )
				return true;
		}

		return false;
	}

	/// <summary>
	/// The value -1 selects the active unit. The first slot with a positive serial is resolved, and
	/// that lookup can still give null if the serial is not owned.
	/// </summary>
	public UserOwnedCharacter GetFirstCharacterInSlots( int unitIndex = -1 )
	{
		if( unitIndex == -1)
		{
			unitIndex = activeUnit;
		}

		foreach (long srl in _userCharacterSlotInfo[unitIndex])
		{
			if( srl > 0 )
				return GetUserOwnedCharacter( srl );
		}

		return null;
	}

	/// <summary>
	/// Searches only the active unit and returns the first matching slot, or -1.
	/// </summary>
	public int GetSlotIDByCharacterSrl( long characterSrl )
	{
		for( int i = 0; i < _userCharacterSlotInfo[activeUnit].Count; i++ )
		{
			if( _userCharacterSlotInfo[activeUnit][i] == characterSrl )
				return i;
		}

		return -1;
	}

	/// <summary>
	/// slotIdx restarts at 0 for each unit. A character in unit 0 slot 2 and unit 1 slot 0 gives
	/// two entries, (0,2) and (1,0).
	/// </summary>
	public List<CharacterSlotInfo> GetSlotInfoByCharacterSrl ( long characterSrl )
	{
		List<CharacterSlotInfo> ret = new List<CharacterSlotInfo>();
		
		foreach (var unit in _userCharacterSlotInfo) {
		
			int slotIdx = 0;
			foreach ( long srl in unit.Value ) {
				
				if ( srl == characterSrl ) {

					CharacterSlotInfo slotInfo = new CharacterSlotInfo();
					slotInfo.unitIdx = unit.Key;
					slotInfo.slotIdx = slotIdx;
					
					ret.Add( slotInfo );
				}
				
				slotIdx ++;
			}
		}
		
		return ret;
	}

	/// <summary>
	/// 파츠 강화에 필요한 캐릭터(키) 리스트.
	/// </summary>
	public Dictionary<int, int> GetMaterialCountDictionary()
	{
		// First counts owned copies per characterID, then subtracts one per party placement,
		// leaving only copies not placed in any unit. Example: three owned copies of ID 10 with
		// one placed gives {10: 2}. An ID whose count drops to zero is removed, so no zero entries
		// remain.
		Dictionary<int, int> characterIds = new Dictionary<int, int>();

		List<UserOwnedCharacter> characterList = GetAllUserOwnedCharacters();
		foreach (UserOwnedCharacter sourceCharacter in characterList)
		{
			if (!characterIds.ContainsKey(sourceCharacter.characterID))
			{
				characterIds.Add(sourceCharacter.characterID, 1);
			}
			else
			{
				int outCount = characterIds[sourceCharacter.characterID];
				characterIds[sourceCharacter.characterID] = outCount + 1;
			}
		}

		List<long> slotInfoList	= GetAllCharacterSlotInfo();
		foreach (long slotInfo in slotInfoList)
		{
			// Empty or unknown slot serials resolve to null and are skipped before any count
			// changes.
			UserOwnedCharacter ownedCharInfo = GetUserOwnedCharacter( slotInfo );
			if( ownedCharInfo == null )
				continue;
			
			int characterID = ownedCharInfo.characterID;

			if (characterIds.ContainsKey(characterID))
			{
				if (characterIds[characterID] == 1)
				{
					characterIds.Remove(characterID);
				}
				else
				{
					--characterIds[characterID];
				}
			}
			else
			{
				// Reached when placements of an ID outnumber its remaining count, for example a
				// single copy placed in two units.
				CommonTools.LogWarning("character id (" + characterID + ") is invalid.");
			}
		}

		return characterIds;
	}

	/// <summary>
	/// Collects the serials of owned characters whose consumption_lock flag is set.
	/// </summary>
	public List<long> GetAllConsumptionLockCharacterSrl()
	{
		List<UserOwnedCharacter> allCharacterList = GetAllUserOwnedCharacters();
		List<long> retCharacterList = new List<long>();

		foreach (UserOwnedCharacter character in allCharacterList)
		{
			if (character.consumption_lock)
			{
				retCharacterList.Add(character.characterSerial);
			}
		}

		return retCharacterList;
	}

	/// <summary>
	/// True when the serial occupies any slot in any unit.
	/// </summary>
	public bool IsUnitArrangedCharcterSrl( long characterSrl )
	{
		List<CharacterSlotInfo> slotList = GetSlotInfoByCharacterSrl( characterSrl );
		return slotList.Count > 0 ? true : false;
	}

	public bool IsActiveUnitArrangedCharcterSrl( long characterSrl )
	{
		List<CharacterSlotInfo> slotList = GetSlotInfoByCharacterSrl( characterSrl );
		if (slotList.Count <= 0)
			return false;

		foreach ( CharacterSlotInfo slotInfo in slotList ) {
			// Reads activeUnit through UserDB.instance rather than this object.
			if ( slotInfo.unitIdx == UserDB.instance.activeUnit)
				return true;
		}
		return false;
	}
	
	public void SetCharacterSerialInParty(int slotID, long characterSerial, int unitIdx = -1 )
	{
		// Slots 0 to 5 and units 0 to 2 are accepted. Anything outside these ranges is ignored
		// without notice.
		if ((slotID < 0) || (5 < slotID))
		{
			return;
		}

		if( unitIdx == -1)
		{
			unitIdx = activeUnit;
		}
		if ((unitIdx < 0 ) || (2 < unitIdx))
		{
			return;
		}

		// Passing -1 clears the slot without the ownership and duplicate checks below.
		if (characterSerial != -1)
		{
			//이미 등록한 캐릭터인지 확인한다.
			UserDB.UserOwnedCharacter character = GetUserOwnedCharacter(characterSerial);
			if (character == null)
			{
				return;
			}

			// A serial already in this unit may only be written back to its own slot. If serial 42
			// sits in slot 1, writing 42 to slot 3 does nothing, while writing it to slot 1 keeps
			// it.
			if (_userCharacterSlotInfo[unitIdx].Contains(characterSerial))
			{
				//같은 자리에는 입력할 수 있다.
				if (_userCharacterSlotInfo[unitIdx][slotID] != characterSerial)
				{
					return;
				}
			}
		}

		// Writes by index, so the unit's list needs an entry at slotID.
		_userCharacterSlotInfo[unitIdx][slotID] = characterSerial;
	}

	public void OnSetUserCharacterSlotInfoResult(Dictionary<string, object> result, string error)
	{
		if (error == null)
		{
			// The slot lists are replaced only on success, but the input unlock and the tutorial
			// check below run even when error is set.
			LoadUserCharacterSlotInfo(result["SLOT_INFO"] as List<object>);
		}

		CommonTools.UnlockInputForNGUI();

		if( FETutorial.IsActive() )
		{
			FETutorial.inst.ClearCheck( TutorialData.ClearCheckTiming.ArrangeUnit );
		}
	}

	public int GetCharacterInvenMaxCount()
	{
		return characterSlotCount;
	}

	public int GetWeaponInvenMaxCount()
	{
		return weaponSlotCount;
	}

	public void RemovePartyBySlotID(int slotID, int unitIdx = -1 )
	{
		if (unitIdx == -1)
		{
			unitIdx = activeUnit;
		}
		
		// The slot is range-checked here, but the unit index is not, unlike in
		// SetCharacterSerialInParty.
		if ((slotID < 0) || (5 < slotID))
		{
			return;
		}

		_userCharacterSlotInfo[unitIdx][slotID] = -1;
	}

	public void RemovePartyByCharacterSerial(long characterSerial, int unitIdx = -1 )
	{
		if (unitIdx == -1)
		{
			unitIdx = activeUnit;
		}

		// Only the first slot holding the serial in that unit is cleared.
		int slotID = HasCharacterSerialInParty(characterSerial, unitIdx);
		if (slotID != -1)
		{
			_userCharacterSlotInfo[unitIdx][slotID] = -1;
		}
	}

	/// <summary>
	/// Returns the slot index, or -1 when the serial is not in that unit, not a bool.
	/// </summary>
	public int HasCharacterSerialInParty(long characterSerial, int unitIdx = -1)
	{
		if (unitIdx == -1)
		{
			unitIdx = activeUnit;
		}

		for (int i = 0; i < _userCharacterSlotInfo[unitIdx].Count; i++)
		{
			if (_userCharacterSlotInfo[unitIdx][i] == characterSerial)
			{
				return i;
			}
		}

		return -1;
	}

	public UserOwnedCharacter GetUserOwnedCharacter(long characterSerial)
	{
		UserOwnedCharacter character = null;
		// TryGetValue leaves character null when the serial is absent.
		_userOwnedCharacters.TryGetValue(characterSerial, out character);

		return character;
	}

	public UserOwnedCharacter GetUserCharacter(long characterSrl)
	{
		// Each fallback runs only while character is still null, so owned characters win over
		// friend leaders, then cached PvP opponents, then the rental mercenary.
		UserOwnedCharacter character = GetUserOwnedCharacter(characterSrl);

		// UserOwnedCharacter에서 캐릭터를 찿을 수 없다면 SlotCharacter에서 찿아보도록 함
		if (character == null)
		{
			UserFriendInfo friendInfo = GetFriendInfobyLeaderCharacterSrl(characterSrl);
			if (friendInfo != null)
			{
				character = friendInfo.leaderCharacter;
			}
		}

		// PvP배틀의 상대방에 대한 Character 정보 사용 추가.
		if (character == null)
		{
			// The opponent map is read from MemPlayerPrefs, and a missing or differently typed
			// value makes the as-cast null, which skips this step.
			Dictionary<long, UserOwnedCharacter> characterData = MemPlayerPrefs.instance.GetObject("PvPOppUserCharacterInfo") as Dictionary<long, UserOwnedCharacter>;
			if (characterData != null)
			{
				if (characterData.ContainsKey(characterSrl))
				{
					character = characterData[characterSrl];
				}
			}
		}

		// Guild dateViewer의 용병 정보를 사용하는 패치 추가
		if( character == null )
		{
			// This takes the stored mercenary leader only when its serial matches characterSrl.
			Guild.MercenaryInfo rentalMercenaryInfo = MemPlayerPrefs.instance.GetObject("RentalMercenaryInfo") as Guild.MercenaryInfo;
			if( rentalMercenaryInfo != null && rentalMercenaryInfo.leaderCharacter != null && rentalMercenaryInfo.leaderCharacter.characterSerial == characterSrl )
			{
				character = rentalMercenaryInfo.leaderCharacter;
			}
		}
		return character;
	}

	public bool HasCharacter(int id)
	{
		// Linear scan over every owned character, matching by characterID, not serial.
		foreach (var item in _userOwnedCharacters)
		{
			if (item.Value.characterID == id)
			{
				return true;
			}
		}

		return false;
	}

	public List<UserOwnedCharacter> GetAllUserOwnedCharacters()
	{
		// A new list of the dictionary values. Its order follows dictionary enumeration.
		return new List<UserOwnedCharacter>(_userOwnedCharacters.Values);
	}

	public void AddUserOwnedCharacter(UserOwnedCharacter userOwnedCharacter, bool isNew = false) {

		// An existing serial is neither re-added nor replaced. The isNew bookkeeping below still
		// runs for it.
		if (null == GetUserOwnedCharacter( userOwnedCharacter.characterSerial ))
		{
			_userOwnedCharacters.Add(userOwnedCharacter.characterSerial, userOwnedCharacter);
		}

		if (isNew)
		{
			_newUserCharacterSrls.Add(userOwnedCharacter.characterSerial, userOwnedCharacter.characterSerial);
			// Marks the serial as new for IsNewCharacter and records the characterID for the
			// illustration book.
			AddUserCharacterIllustBook(userOwnedCharacter.characterID);
		}
	}

	public void SetUserOwnedCharacter(UserOwnedCharacter userOwnedCharacter)
	{
		// Only replaces an existing entry. An unknown serial is ignored, so use
		// AddUserOwnedCharacter to insert.
		if (null != GetUserOwnedCharacter(userOwnedCharacter.characterSerial))
		{
			_userOwnedCharacters[userOwnedCharacter.characterSerial] = userOwnedCharacter;
		}
	}

	public void RemoveUserOwnedCharacter(long characterSerial)
	{
		if (null == GetUserOwnedCharacter(characterSerial))
			return;

		// Checks only the active unit. A placed character is logged but still removed, and its
		// serial stays in the slot list, where the queries above skip it.
		int slotID = HasCharacterSerialInParty(characterSerial);
		if (slotID != -1)
		{
			CommonTools.LogError("RemoveUserOwnedCharacter : " + characterSerial);
		}

		_userOwnedCharacters.Remove(characterSerial);
	}

	public void RemoveAllUserOwnedCharacter()
	{
		_userOwnedCharacters.Clear();
		// Both stores are emptied, so methods that index a unit throw KeyNotFoundException until
		// slot info is loaded again.
		_userCharacterSlotInfo.Clear();
	}

	public bool IsNewCharacter(long srl)
	{
		if (_newUserCharacterSrls.ContainsKey(srl))
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public List<UserPvECompletionInfo> GetAllUserPvECompletionInfos()
	{
		// Returns the stored list itself, so changes by callers alter the stored data.
		return _userPvECompletionInfos;
	}

	public void LoadPvEInfo(List<object> infos)
	{
		if (infos == null)
		{
			return;
		}

		foreach (var item in infos)
		{
			Dictionary<string, object> info = item as Dictionary<string, object>;
			// Each entry must carry all four keys. The values go to AddPvECompletionScore.
			int baseId = Convert.ToInt32(info["BASE_ID"]);
			int regionId = Convert.ToInt32(info["REGION_ID"]);
			int score = Convert.ToInt32(info["SCORE"]);
			int grade = Convert.ToInt32(info["GRADE"]);

			AddPvECompletionScore(regionId, baseId, score, grade);
		}
	}

	public void LoadPVPWarBuildingInfo(Dictionary<string, object> data )
	{
		pvpWarBuildingInfo.tax_storage_level = Convert.ToInt32(data["TAX_STORAGE_LEVEL"]);
		pvpWarBuildingInfo.tax_storage_silver = Convert.ToInt32(data["TAX_STORAGE_SILVER"]);
		// Six towers use the suffixes 0 to 5, for example DEFENSE_TOWER_LEVEL_0 to
		// DEFENSE_TOWER_LEVEL_5, so the data must hold all twelve keys.
		for(int i = 0; i < 6; i++)
		{
			pvpWarBuildingInfo.defense_tower_level[i] = Convert.ToInt32(data[string.Format("DEFENSE_TOWER_LEVEL_{0}", i)]);
			pvpWarBuildingInfo.defense_tower_durability[i] = Convert.ToInt32(data[string.Format("DEFENSE_TOWER_DURABILITY_{0}", i)]);
		}
		pvpWarBuildingInfo.mercenary = Convert.ToInt32(data["MERCENARY"]);
		// MY_BASE_ID is optional, and the previous myBaseID is kept when it is absent.
		if (data.ContainsKey("MY_BASE_ID"))
			pvpWarBuildingInfo.myBaseID = Convert.ToInt32(data["MY_BASE_ID"]);

		string date = Convert.ToString(data["TAX_STORAGE_UPDATED_TIME"]);
		// An empty timestamp falls back to the current local time. Otherwise DateTime.Parse uses
		// the current culture.
		if( string.IsNullOrEmpty( date ) )
		{
			pvpWarBuildingInfo.tax_storage_updated_time = DateTime.Now;
		}
		else
		{
			pvpWarBuildingInfo.tax_storage_updated_time = DateTime.Parse(date);
		}

		date = Convert.ToString(data["DEFENSE_TOWER_UPDATED_TIME"]);
		if( string.IsNullOrEmpty( date ) )
		{
			pvpWarBuildingInfo.defense_tower_updated_time = DateTime.Now;
		}
		else
		{
			pvpWarBuildingInfo.defense_tower_updated_time = DateTime.Parse(date);
		}
	}

	public void LoadPVPWarInfo( Dictionary<string, object> pvpWarInfo )
	{
		pvpWarUserInfo.event_srl = Convert.ToInt32(pvpWarInfo["RANK_EVENT_SRL"]);
		pvpWarUserInfo.land = Convert.ToInt32(pvpWarInfo["LAND"]);
		pvpWarUserInfo.grade = Convert.ToInt32(pvpWarInfo["GRADE"]);
		pvpWarUserInfo.rank = Convert.ToInt32(pvpWarInfo["RANK"]);
		pvpWarUserInfo.rank_point = Convert.ToInt32(pvpWarInfo["RANK_POINT"]);
		pvpWarUserInfo.attack_ap = Convert.ToInt32(pvpWarInfo["ATTACK_AP"]);
		string date = Convert.ToString(pvpWarInfo["ATTACK_AP_UPDATED_TIME"]);
		if( string.IsNullOrEmpty( date ) )
		{
			pvpWarUserInfo.attack_ap_updated_time = DateTime.Now;
		}
		else
		{
			pvpWarUserInfo.attack_ap_updated_time = DateTime.Parse(date);
		}

		date = Convert.ToString(pvpWarInfo["PROTECT_TIME"]);
		if(string.IsNullOrEmpty(date))
		{
			// An empty protection time becomes the year 2000, so the protection counts as already
			// expired.
			pvpWarUserInfo.protect_time = new DateTime(2000, 1, 1);
		}
		else
		{
			pvpWarUserInfo.protect_time = DateTime.Parse(date);
		}

		pvpWarUserInfo.attack_win_count = Convert.ToInt32(pvpWarInfo["ATTACK_WIN_COUNT"]);
		pvpWarUserInfo.attack_lost_count = Convert.ToInt32(pvpWarInfo["ATTACK_LOST_COUNT"]);
		pvpWarUserInfo.defense_win_count = Convert.ToInt32(pvpWarInfo["DEFENSE_WIN_COUNT"]);
		pvpWarUserInfo.defense_lost_count = Convert.ToInt32(pvpWarInfo["DEFENSE_LOST_COUNT"]);
		pvpWarUserInfo.streak_count = Convert.ToInt32(pvpWarInfo["STREAK_COUNT"]);
		pvpWarUserInfo.daily_shield_count = Convert.ToInt32(pvpWarInfo["DAILY_SHIELD_COUNT"]);

		// Remaining protection in seconds. If protect_time is 90 minutes ahead and the shield push
		// option is on, a local push is scheduled 5400 seconds out.
		TimeSpan leftTime = (instance.pvpWarUserInfo.protect_time - DateTime.Now);
		if( leftTime.TotalSeconds > 0 && instance.pushOption.pvpShield  )
		{
			FFNotificationController.UniqueInstance.SetLocalPush(14, (int)leftTime.TotalSeconds, Localization.instance.Get("PUSH_MSG_PVPWAR_PROTECTEND"));
		}
	}

	public void LoadPVPWarRecord(List<object> infos)
	{
		if (infos == null)
		{
			return;
		}

		// Existing records are discarded before the new list is built.
		pvpWarRecords.Clear();
		foreach (var item in infos)
		{
			Dictionary<string, object> data = item as Dictionary<string, object>;
			PVPWarRecord record = new PVPWarRecord();
			record.id = Convert.ToInt32(data["PVP_RECORD_ID"]);
			record.opp_exp = Convert.ToInt32(data["EXP"]);
			record.opp_gsn = Convert.ToInt64(data["OPP_GSN"]);
			record.opp_name = Convert.ToString(data["OPP_NAME"]);
			// A record with an empty opponent name is skipped entirely and is not added.
			if (record.opp_name == string.Empty)
			{
				continue;
			}
			record.opp_win = Convert.ToInt32(data["OPP_WIN"]);
			record.opp_power = Convert.ToInt32(data["OPP_POWER"]);
			record.opp_leader_cid = Convert.ToInt32(data["OPP_LEADER_CID"]);
			record.opp_grade= Convert.ToInt32(data["OPP_GRADE"]);
			record.revenge = Convert.ToInt32(data["REVENGE"]);
			record.revenge_win = Convert.ToInt32(data["REVENGE_WIN"]);
			record.revenge_match = Convert.ToInt32(data["REVENGE_MATCH"]);
			string date = Convert.ToString(data["RECORD_DATE"]);
			// With an empty date, record_time keeps its default value.
			if( date != string.Empty )
				record.record_time = DateTime.Parse(date);
			record.lost_silver = Convert.ToInt32(data["LOST_SILVER"]);
			// A missing PROTECT_TIME key means the current time. A present one must parse.
			if( data.ContainsKey("PROTECT_TIME") )
			{
				string protectTime = Convert.ToString(data["PROTECT_TIME"]);
				record.protect_time = DateTime.Parse(protectTime);
			}
			else
			{
				record.protect_time = DateTime.Now;
			}
			record.pvp_type = (PvpType)Convert.ToInt32(data["PVP_TYPE"]);
			pvpWarRecords.Add(record);
		}
	}

	public void LoadPVPWarRankingEventInfo(Dictionary<string, object> info)
	{
		if (info == null)
		{
			return;
		}
		
		// eventSrl is set on every call. The EVENT_INFO and MAP_INFO sections are each optional
		// and leave their fields untouched when absent.
		pvpRankingEvent.eventSrl			= Convert.ToInt32( info[ "EVENT_SRL" ] );

		if(info.ContainsKey("EVENT_INFO"))
		{
			Dictionary<string, object> eventInfo = info[ "EVENT_INFO" ] as Dictionary<string, object>;
			pvpRankingEvent.eventName			= Convert.ToString( eventInfo[ "EVENT_NAME" ] );
			pvpRankingEvent.startDate			= DateTime.Parse( Convert.ToString( eventInfo[ "START_DATE" ] ) );
			pvpRankingEvent.endDate				= DateTime.Parse( Convert.ToString( eventInfo[ "END_DATE" ] ) );
			pvpRankingEvent.startTime			= DateTime.Parse( Convert.ToString( eventInfo[ "START_TIME" ] ) );
			pvpRankingEvent.endTime				= DateTime.Parse( Convert.ToString( eventInfo[ "END_TIME" ] ) );
			// TOTAL_USER_COUNT and REWARDS are read from the outer info dictionary, not from
			// eventInfo.
			pvpRankingEvent.totalUserCount		= Convert.ToInt32( info[ "TOTAL_USER_COUNT" ] );
			// Rewards are rebuilt from scratch each load.
			pvpRankingEvent.rewardInfo.Clear();

			List<object> rewards				= info[ "REWARDS" ] as List<object>;
			foreach( object reward in rewards )
			{
				Dictionary<string, object> rewardData	= reward as Dictionary<string, object>;
				PVPRankingRewardInfo rewardInfo	= new PVPRankingRewardInfo();
				rewardInfo.eventSrl				= pvpRankingEvent.eventSrl;
				rewardInfo.gradeId				= Convert.ToInt32( rewardData[ "GRADE_ID" ] );
				rewardInfo.conditionType		= Convert.ToInt32( rewardData[ "CONDITION_TYPE" ] );
				rewardInfo.conditionValueMin	= Convert.ToInt32( rewardData[ "CONDITION_VALUE_MIN" ] );
				rewardInfo.conditionValueMax	= Convert.ToInt32( rewardData[ "CONDITION_VALUE_MAX" ] );
				rewardInfo.rewardName			= Convert.ToString( rewardData[ "NAME" ] );

				// Up to four reward slots. A type of zero or less marks a slot as unused, and its
				// value and count keys are not read. REWARD_TYPE_0=3 with REWARD_TYPE_1=0 through
				// REWARD_TYPE_3=0 gives one reward.
				for( int ind = 0 ; ind < 4 ; ++ind )
				{
					PVPRankingRewardInfo.Reward rewardList	= new PVPRankingRewardInfo.Reward();

					string key						= string.Format( "REWARD_TYPE_{0}", ind );
					rewardList.type					= Convert.ToInt32( rewardData[ key ] );
					if( rewardList.type > 0 )
					{
						key							= string.Format( "REWARD_VALUE_{0}", ind );
						rewardList.value			= Convert.ToInt32( rewardData[ key ] );
						key							= string.Format( "REWARD_COUNT_{0}", ind );
						rewardList.count			= Convert.ToInt32( rewardData[ key ] );
						rewardInfo.rewardList.Add( rewardList );
					}
				}
				pvpRankingEvent.rewardInfo.Add( rewardInfo );
			}
		}

		if( info.ContainsKey("MAP_INFO"))
		{
			Dictionary<string, object> mapInfo	= info[ "MAP_INFO" ] as Dictionary<string, object>;
			pvpRankingEvent.mapId				= Convert.ToInt32( mapInfo[ "MAP_ID" ] );
			// The server's BEFORE text goes to tipTextNext and its ING text to tipTextCurrent.
			pvpRankingEvent.tipTextNext			= Convert.ToString( mapInfo[ "TIP_TEXT_BEFORE" ] );
			pvpRankingEvent.tipTextCurrent		= Convert.ToString( mapInfo[ "TIP_TEXT_ING" ] );
		}
	}

	public void LoadPVPWarNextRankingEventInfo(Dictionary<string, object> info)
	{
		if (info == null)
		{
			return;
		}

		// Unlike the current-event loader, every key here is required, including the PVP_RANK_INFO
		// map section.
		Dictionary<string, object> mapInfo	= info[ "PVP_RANK_INFO" ] as Dictionary<string, object>;
		pvpNextRankingEvent.eventSrl			= Convert.ToInt32( info[ "EVENT_SRL" ] );
		pvpNextRankingEvent.eventName			= Convert.ToString( info[ "EVENT_NAME" ] );
		pvpNextRankingEvent.startDate			= DateTime.Parse( Convert.ToString( info[ "START_DATE" ] ) );
		pvpNextRankingEvent.endDate				= DateTime.Parse( Convert.ToString( info[ "END_DATE" ] ) );
		pvpNextRankingEvent.startTime			= DateTime.Parse( Convert.ToString( info[ "START_TIME" ] ) );
		pvpNextRankingEvent.endTime				= DateTime.Parse( Convert.ToString( info[ "END_TIME" ] ) );
		
		pvpNextRankingEvent.mapId				= Convert.ToInt32( mapInfo[ "MAP_ID" ] );
		pvpNextRankingEvent.tipTextCurrent		= Convert.ToString( mapInfo[ "TIP_TEXT_ING" ] );
		pvpNextRankingEvent.tipTextNext			= Convert.ToString( mapInfo[ "TIP_TEXT_BEFORE" ] );

	}

	public void LoadPVPWarPrevRankingEventRecord(Dictionary<string, object> info)
	{
		if (info == null)
		{
			return;
		}

		pvpRankingEventPrevRecord.eventSrl		= Convert.ToInt32( info[ "EVENT_SRL" ] );
		pvpRankingEventPrevRecord.rank			= Convert.ToInt32( info[ "RANK" ] );
		pvpRankingEventPrevRecord.grade			= Convert.ToInt32( info[ "GRADE" ] );
		pvpRankingEventPrevRecord.score			= Convert.ToInt32( info[ "SCORE" ] );
		// Previous rewards are cleared, then rebuilt with the same four-slot rule used for the
		// current event.
		pvpRankingEventPrevRecord.rewardInfo.Clear();

		List<object> rewards					= info[ "REWARDS" ] as List<object>;
		foreach( object reward in rewards )
		{
			Dictionary<string, object> rewardData	= reward as Dictionary<string, object>;
			PVPRankingRewardInfo rewardInfo	= new PVPRankingRewardInfo();
			rewardInfo.eventSrl				= pvpRankingEvent.eventSrl;
			rewardInfo.gradeId				= Convert.ToInt32( rewardData[ "GRADE_ID" ] );
			rewardInfo.conditionType		= Convert.ToInt32( rewardData[ "CONDITION_TYPE" ] );
			rewardInfo.conditionValueMin	= Convert.ToInt32( rewardData[ "CONDITION_VALUE_MIN" ] );
			rewardInfo.conditionValueMax	= Convert.ToInt32( rewardData[ "CONDITION_VALUE_MAX" ] );
			rewardInfo.rewardName			= Convert.ToString( rewardData[ "NAME" ] );

			for( int ind = 0 ; ind < 4 ; ++ind )
			{
				PVPRankingRewardInfo.Reward rewardList	= new PVPRankingRewardInfo.Reward();

				string key						= string.Format( "REWARD_TYPE_{0}", ind );
				rewardList.type					= Convert.ToInt32( rewardData[ key ] );
				if( rewardList.type > 0 )
				{
					key							= string.Format( "REWARD_VALUE_{0}", ind );
					rewardList.value			= Convert.ToInt32( rewardData[ key ] );
					key							= string.Format( "REWARD_COUNT_{0}", ind );
					rewardList.count			= Convert.ToInt32( rewardData[ key ] );
					rewardInfo.rewardList.Add( rewardList );
				}
			}
			pvpRankingEventPrevRecord.rewardInfo.Add( rewardInfo );
		}
	}


	public void InitPvpWarCurrentEvent()
	{
		pvpRankingEvent				= null;
		// A fresh object replaces the field, and any reference held elsewhere keeps the old event
		// data.
		pvpRankingEvent				= new PVPRankingEvent();
	}

	public UserPvECompletionInfo GetPvECompletionInfo(int regionId, int baseId)
	{
		// Returns the first entry matching both region and base, or null.
		for (int i = 0; i < _userPvECompletionInfos.Count; i++)
		{
			if (
				(_userPvECompletionInfos[i].regionId == regionId) &&
				(_userPvECompletionInfos[i].baseId == baseId))
			{
				return _userPvECompletionInfos[i];
			}
		}

		return null;
	}

	public UserPvECompletionInfo GetPvECompletionInfo(int baseId)
	{
		// Matches on base only, so with the same base in several regions the earliest entry in the
		// list is returned.
		for (int i = 0; i < _userPvECompletionInfos.Count; i++)
		{
			if (_userPvECompletionInfos[i].baseId == baseId)
			{
				return _userPvECompletionInfos[i];
			}
		}

		return null;
	}
}
