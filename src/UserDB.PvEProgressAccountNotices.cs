/*
 * Holds the player's PvE progress, account fields, inventory, tutorial flags and event notices on
 * this UserDB partial, with static data read from GameDB.instance. Every PvE query goes through
 * GetPvECompletionInfo over _userPvECompletionInfos. Per-base grades become region progress
 * percentages and average grades, and those feed entry checks, the last completed region and the
 * unlocked maze ID. The Load* methods fill fields and collections from Dictionary<string, object>
 * and List<object> payloads, and LoadUserInfo also schedules local pushes from the timestamps it
 * has just parsed. LoadEventNotice needs LoadGameEvent to run first, because it prunes cached
 * images and hides notices by comparing against gameEventList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using SmartBeat;
public partial class UserDB : MonoBehaviour
{
    /// <summary>
    /// Decides entry from table data plus completion records, and returns false when the base or
    /// its region is missing from GameDB. Weekly regions open only on a matching weekday. Any other
    /// base needs its prevPveBaseID completed, or, when it is the first base of its region, the
    /// last base of prev_region completed.
    /// </summary>
    public bool CanEnterPvE(int curBaseId)
    {
        GameDB.GamePvEBase pveBase = GameDB.instance.GetPvEBaseInfo(curBaseId);
        if (pveBase == null)
            return false;

        GameDB.GamePvERegion pveRegion = GameDB.instance.GetPvERegion(pveBase.pveRegionID);
        if (pveRegion == null)
            return false;

        if (pveRegion.regionType == PVERegionType.Week)
        {
            System.DayOfWeek day = System.DateTime.Now.DayOfWeek;
            // DayOfWeek runs from Sunday = 0 to Saturday = 6, so on a Wednesday only region 10003
            // passes this check.
            if (pveBase.pveRegionID == 10000 + (int)day)
            {
                if (pveBase.prevPveBaseID == 0)
                {
                    // 선행퀘스트가 없으면 진입중인 던전의 첫퀘스트이므로 진입가능
                    return true;
                }

                // 선행퀘스트 클리어 완료된 것이 있으면 진입가능
                return null != GetPvECompletionInfo(pveBase.prevPveBaseID) ? true : false;
            }
            else
                return false;
        }
        else
        {
            if (pveBase.prevPveBaseID == 0)
            {
                if (pveRegion.prev_region == 0)
                {
                    // 선행퀘스트가 없으면 진입중인 던전의 첫퀘스트이므로 진입가능
                    return true;
                }

                // A first base in a linked region is gated on the last base ID of the previous
                // region, as GetBaseIds returns it, having a completion record.
                GameDB.GamePvERegion prevRegion = GameDB.instance.GetPvERegion(pveRegion.prev_region);
                List<int> vBaseIds = prevRegion != null ? prevRegion.GetBaseIds() : null;
                // A previous region that is missing or has no bases is treated as bad data: the
                // error is logged and entry is refused.
                if (vBaseIds != null && vBaseIds.Count > 0)
                {
                    int nLastBaseid = vBaseIds[vBaseIds.Count - 1];

                    // 연계되는 이전 던전이 있고, 맨 마지막 베이스가 성공했으면 진입가능
                    return null != GetPvECompletionInfo(nLastBaseid);
                }
                else
                {
                    CommonTools.LogError("Invalid base id : " + curBaseId);
                    return false;
                }
            }
            else
            {
                return null != GetPvECompletionInfo(pveBase.prevPveBaseID) ? true : false;
            }   
        }
    }

	/// <summary>
	/// Returns 0 when no completion record exists, so a cleared base with score 0 looks the same as
	/// an uncleared one.
	/// </summary>
	public int GetPvECompletionScore(int regionId, int baseId)
	{
		UserPvECompletionInfo temp = GetPvECompletionInfo(regionId, baseId);
		if (temp != null)
		{
			return temp.score;
		}

		return 0;
	}

	/// <summary>
	/// -1 is the "not cleared" sentinel that GetPvERegionProgress and GetPvERegionGrade test for,
	/// so a real grade must be 0 or above.
	/// </summary>
	public int GetPvECompletionGrade(int regionId, int baseId)
	{
		UserPvECompletionInfo temp = GetPvECompletionInfo(regionId, baseId);
		if (temp != null)
		{
			return temp.grade;
		}

		return -1;
	}

	/// <summary>
	/// Counts only the leading run of cleared bases, in GetBaseIds order. A cleared base after the
	/// first gap adds nothing.
	/// </summary>
	public int GetPvERegionProgress(int regionId)
	{
		if (regionId <= 0)
		{
			return 0;
		}

		// The region lookup is dereferenced directly, so a positive regionId with no region data
		// throws.
		List<int> baseIds = GameDB.instance.GetPvERegion(regionId).GetBaseIds();
		int c = baseIds.Count;
		int i = 0;
		for (; i < c; ++i)
		{
			if (instance.GetPvECompletionGrade(regionId, baseIds[i]) == -1)
			{
				break;
			}
		}

		if (c > 0)
		{
			// Integer percent that rounds down. For example, 3 cleared of 8 bases gives 3 * 100 /
			// 8 = 37, and only a fully cleared region reaches 100.
			return i * 100 / c;
		}

		return 0;
	}
	public int GetPvEUIRegionProgressWithDifficult(int uiregion, Difficultlist.GameDifficult diff)
	{
		int regionId = GameDB.instance.GetPvERegionByUIRegion(uiregion, diff);
		return  GetPvERegionProgress(regionId);
	}
	/// <summary>
	/// Walks UI regions from 1 upward and returns the first one below 100% for the given
	/// difficulty. If a lookup yields a non-positive region ID, progress is 0 and the loop stops
	/// there.
	/// </summary>
	public int GetPvEUIRegionLastProgressWithDifficult(Difficultlist.GameDifficult diff)
	{
		int ret = 1;
		while(true)
		{
			int regionId = GameDB.instance.GetPvERegionByUIRegion(ret, diff);
			int progress = GetPvERegionProgress(regionId);
			if(progress < 100) // 100이면 다음 region으로.
				break;
			ret++;
		}
		return ret;
	}
    /// <summary>
    /// region 내 base들의 평균 grade 반환한다.
    /// region 미클리어시 -1 반환한다.
    /// </summary>
	public int GetPvERegionGrade(int regionId)
	{
		List<int> baseIds = GameDB.instance.GetPvERegion(regionId).GetBaseIds();
		int c = baseIds.Count;
        int nAverage = 0;
        int nIsCleared = 0;
		// Any uncleared base ends the scan with -1 before averaging.
		for (int i = 0; i < c; ++i)
		{
            nIsCleared = instance.GetPvECompletionGrade(regionId, baseIds[i]);
            if (nIsCleared < 0)
            {
                return -1;
            }
            else
            {
                nAverage += instance.GetPvECompletionGrade(regionId, baseIds[i]);
            }
		}
		
		if (c > 0)
		{
			// Integer average that rounds down. Grades 3, 2, 2 give 7 / 3 = 2, and a region with
			// no bases returns 0.
			return (nAverage / c);
		}

		return 0;
	}

	/// <summary>
	/// The region and reward results are used without null checks, so a regionId or grade with no
	/// table entry throws NullReferenceException. The same holds for GetPvERegionRewardValue.
	/// </summary>
	public int GetPvERegionRewardType (int regionId, int grade)
	{
		GameDB.GamePvERegion region = GameDB.instance.GetPvERegion (regionId);
		GameDB.GamePvERegion.RegionReward reward = region.GetPvERegionReward(grade);
		return reward.reward_type;
	}

	public int GetPvERegionRewardValue (int regionId, int grade)
	{
		GameDB.GamePvERegion region = GameDB.instance.GetPvERegion (regionId);
		GameDB.GamePvERegion.RegionReward reward = region.GetPvERegionReward(grade);
		return reward.reward_value;
	}

    ///전투 시간이 지났을 때 구간 기록만 삭제함.
    public void ClearPvECompletionScore()
    {
        _userPvECompletionInfos.Clear();
    }

	/// <summary>
	/// Upserts the record for this region and base. A new pair stores score and grade. An existing
	/// record only ever raises its grade, and its score is left unchanged.
	/// </summary>
	public UserPvECompletionInfo AddPvECompletionScore(int regionId, int baseId, int score, int grade)
	{
		UserPvECompletionInfo temp = GetPvECompletionInfo(regionId, baseId);
		if (temp == null)
		{
			temp = new UserPvECompletionInfo(regionId, baseId, score, grade);
			_userPvECompletionInfos.Add(temp);
		}
		else
		{
			// 갱신시, 더 높은 등급일 때만.
			if (grade > temp.grade)
            {
                temp.grade = grade;
            }
		}

		return temp;

	}

    #region maze id

    /// <summary>
    /// Treats the last record in _userPvECompletionInfos as the most recent clear and returns the
    /// base that follows it. With no records, it returns the first base of the first region in the
    /// list, whatever that region's type.
    /// </summary>
    public int GetCurrentPlayPvEBaseId()
    {
        if (_userPvECompletionInfos.Count > 0)
        {
            int targetBaseId = _userPvECompletionInfos[_userPvECompletionInfos.Count - 1].baseId;
			bool bFind = false;
			// bFind stays set across regions, so clearing the last base of one Normal region
			// yields the first base of the next Normal region in list order. Returns 0 if the
			// target is not found or has no successor.
			foreach(GameDB.GamePvERegion region in GameDB.instance.GetPvERegionList())
			{
				if (region.regionType == PVERegionType.Normal)
				{
					foreach(var baseId in region.GetBaseIds())
					{
						if (bFind == true )
							return baseId;
						if (baseId == targetBaseId)
							bFind = true;
					}
				}
			}
        }
        else
        {
            return GameDB.instance.GetPvERegionList()[0].GetBaseIds()[0];
        }

        return 0;
    }

	/// <summary>
	/// Uses the region of the newest record: that region if it is 100% complete, otherwise GameDB's
	/// previous region ID. Returns 0 when there are no records.
	/// </summary>
	public int GetLastCompletedRegion()
    {
        if (_userPvECompletionInfos.Count > 0)
        {
            int currentRegion = _userPvECompletionInfos[_userPvECompletionInfos.Count - 1].regionId;
            if ( GetPvERegionProgress(currentRegion) == 100)
            {
                return currentRegion;
            }
            else
            {
                return GameDB.instance.GetPvEPrevRegionID(currentRegion);
            }
        }
        return 0;
    }
	/// <summary>
	/// Returns the highest ui_region_id among recorded regions whose UI region is fully cleared at
	/// this difficulty, or 0 if there are none.
	/// </summary>
	public int GetLastCompletedUIRegionNormal(Difficultlist.GameDifficult difficult)
	{
		int ret = 0;
		for(int i =0; i < _userPvECompletionInfos.Count ; i++)
		{
			int regionId = _userPvECompletionInfos[i].regionId;
			// IDs of 10000 and above are skipped, which keeps the weekday regions tested in
			// CanEnterPvE out of this scan.
			if(regionId >= 10000)
				continue;

			GameDB.GamePvERegion region = GameDB.instance.GetPvERegion(regionId);

			// 모든 regionId를 보고, 일반 region이면서, progress가 100인 경우.
			if(region.level_mode == (int)(difficult + 1) && GetPvEUIRegionProgressWithDifficult(region.ui_region_id, difficult) == 100)
			{
				ret = (ret < region.ui_region_id) ? region.ui_region_id : ret;
			}
		}
		return ret;
	}

    /// <summary>
    /// 해금이 된 maze id를 ReadOnly로 반환..
    /// </summary>
    public int GetUnlockedMazeID()
	{
		// Returns 0 when no region is complete; otherwise returns that region's mazeUnlockId.
		int lastCompletedRegion = GetLastCompletedRegion();
		if (lastCompletedRegion > 0)
		{
			return GameDB.instance.GetPvERegion(lastCompletedRegion).mazeUnlockId;
		}
		return 0;
	}

	#endregion

	/// <summary>
	/// The int key is stored under its decimal string form, so Remove(42) deletes the key "42".
	/// </summary>
	public void Remove(int key)
	{
		if (PlayerPrefsWrapper.HasKey(key.ToString()))
		{
			PlayerPrefsWrapper.DeleteKey(key.ToString());
		}
	}

	/// <summary>
	/// GSN is the only key whose absence returns false. Other unguarded keys are read with the
	/// indexer, which throws KeyNotFoundException when a key is absent.
	/// </summary>
	public bool LoadUserInfo(Dictionary<string, object> data)
	{
		if( !data.ContainsKey("GSN") )
		{
			return false;
		}
		gsn = System.Convert.ToInt64(data["GSN"]);
		nick = System.Convert.ToString(data["NAME"]);
		exp = System.Convert.ToInt32(data["EXP"]);
		crystal = System.Convert.ToInt32(data["CRYSTAL"]);
		silver = System.Convert.ToInt32(data["SILVER"]);
		honor = System.Convert.ToInt32(data["HONOR"]);
		stone = System.Convert.ToInt32(data["STONE"]);
		strengthStone = System.Convert.ToInt32(data["STRENGTH_STONE"]);
		maze = System.Convert.ToInt32(data["MAZE"]);

        current_tutorial = System.Convert.ToInt32(data["TUTORIAL"]);
        tutorial_bit_flag = System.Convert.ToInt32(data["TUTORIAL_BIT_FLAG"]);
		
		vipPoint = System.Convert.ToInt32(data["VIP_POINT"]);
		buyApCount = System.Convert.ToInt32(data["BUY_AP_COUNT"]);

		// When UUID or INVITE_CODE is absent, the previous field value stays and is what gets
		// passed on below.
		if ( data.ContainsKey("UUID"))
		{
			uuid = System.Convert.ToString(data["UUID"]);
		}

		if ( data.ContainsKey("INVITE_CODE"))
		{
			inviteCode = System.Convert.ToString(data["INVITE_CODE"]);
		}

		OpenRecInstance.instance.SetNickName(nick);
		SmartBeat.SmartBeat.setUserId(uuid);

		// Unlike the optional counters further down, crystal_paid is reset to 0 when its key is
		// missing.
		if( data.ContainsKey("CRYSTAL_PAID") )
		{
			crystal_paid = System.Convert.ToInt32(data["CRYSTAL_PAID"]);
		}
		else
		{
			crystal_paid = 0;
		}

		string temp = System.Convert.ToString(data["GATHER_CRYSTAL_TIME"]);
		// An empty or null timestamp falls back to 2000-01-01. These parsed times must exist
		// before the push scheduling below, which reads them.
		if( string.IsNullOrEmpty(temp) )
		{
            gather_crystal_time = System.Convert.ToDateTime("2000-01-01");
		}
		else
		{
			gather_crystal_time = System.DateTime.Parse(temp);
		}

		temp = System.Convert.ToString(data["GATHER_STONE_TIME"]);
		if( string.IsNullOrEmpty(temp) )
		{
            gather_stone_time = System.Convert.ToDateTime("2000-01-01");
		}
		else
		{
			gather_stone_time = System.DateTime.Parse(temp);
		}

		temp = System.Convert.ToString(data["FREE_AP_RECOVERY_TIME"]);
		if( string.IsNullOrEmpty(temp) )
		{
            gather_freeAP_time = System.Convert.ToDateTime("2000-01-01");
		}
		else
		{
			gather_freeAP_time = System.DateTime.Parse(temp);
		}

		characterSlotCount = System.Convert.ToInt32(data["CHARACTER_SLOT"]);
		// Limits the slot count to 100–400. For example, 50 becomes 100 and 500 becomes 400.
		characterSlotCount = Mathf.Clamp(characterSlotCount, 100, 400);

        weaponSlotCount = System.Convert.ToInt32(data["WEAPON_SLOT"]);

		isReceiveKakao = System.Convert.ToBoolean(data["IS_RECEIVE_KAKAO"]);

		int receivePush = System.Convert.ToInt32(data["IS_RECEIVE_PUSH"]);
		SetOnlinePush(receivePush);

		NetworkCommonHandler.instance.OnAPInfoResult(data);//스테미나 정보를 받은 직후 호출하여 Ap충전UI, Push관련 관리

        bossRaidIcon = System.Convert.ToInt32(data["BOSS_RAID_TITLE"]);
        bossRaidExpireDate = System.Convert.ToString(data["BOSS_RAID_TITLE_EXPIRE_DATE"]);
		// A boss raid title whose expiry time has already passed is dropped by zeroing the icon.
		if (!string.IsNullOrEmpty(bossRaidExpireDate) && System.DateTime.Parse(bossRaidExpireDate) < System.DateTime.Now)
		{
			bossRaidIcon = 0;
		}

		if(UserDB.instance.pushOption.taxCrystal)
		{
			int nTaxTime = GameDB.instance.GetBalanceSettingValue("crystal_tax_period");
			
			System.DateTime targetTime = gather_crystal_time;
			targetTime = targetTime.AddHours(nTaxTime);
			
			// The push delay is the gather time plus the tax period in hours, minus now. For
			// example, a gather at 10:00 with an 8-hour period, computed at 15:00, gives 18:00 −
			// 15:00 = 10800 seconds.
			System.TimeSpan diffTime = targetTime - System.DateTime.Now;
			FFNotificationController.UniqueInstance.SetLocalPush(12, (int) diffTime.TotalSeconds, Localization.instance.Get("GATHER_CRYSTAL"));
		}

		if(UserDB.instance.pushOption.taxSummonStone)
		{
			int nTaxTime = GameDB.instance.GetBalanceSettingValue("pve_tax_period");
			
			System.DateTime targetTime = gather_stone_time;
			targetTime = targetTime.AddHours(nTaxTime);
			
			System.TimeSpan diffTime = targetTime - System.DateTime.Now;
			FFNotificationController.UniqueInstance.SetLocalPush(11, (int) diffTime.TotalSeconds, Localization.instance.Get("GATHER_STONE"));
		}

		if(UserDB.instance.pushOption.freeApRecovery)
		{
			// Picks the soonest upcoming event begin time. A begin time at or before now is moved
			// forward by one day before the comparison.
			System.DateTime timeMin = System.DateTime.MaxValue;
			GameDB.FreeRewardInfo rewardInfo = GameDB.instance.GetFreeRewardInfo("freeAP");
			
			foreach(var data2 in rewardInfo.eventList)
			{
				GameDB.FreeRewardInfo.EventTime eventTime = data2 as GameDB.FreeRewardInfo.EventTime;
				System.DateTime nextTime = eventTime.begin;
				
				if(nextTime <= System.DateTime.Now)
					nextTime = nextTime.AddDays(1);
				
				if(timeMin > nextTime)
					timeMin = nextTime;
			}
			
			System.TimeSpan diffTime = timeMin - System.DateTime.Now;
			FFNotificationController.UniqueInstance.SetLocalPush(15, (int) diffTime.TotalSeconds, Localization.instance.Get("PUSH_MSG_FREE_AP_TIME"));
		}

		temp = System.Convert.ToString(data["FREE_AP_RECOVERY_TIME"]);
		if( string.IsNullOrEmpty(temp) )
		{
            gather_freeAP_time = System.Convert.ToDateTime("2000-01-01");
		}
		else
		{
			gather_freeAP_time = System.DateTime.Parse(temp);
		}

        resurrection_stone = System.Convert.ToInt32(data["RESURRECTION_STONE"]);
        activeUnit = System.Convert.ToInt32(data["ACTIVE_UNIT"]);
        defenseUnit = System.Convert.ToInt32(data["DEFENSE_UNIT"]);

        // These counters keep their earlier values when their keys are absent.
        if (data.ContainsKey("EXCHANGE_SILVER"))
        {
            exchangeSilverCount = System.Convert.ToInt32(data["EXCHANGE_SILVER"]);
        }
        if (data.ContainsKey("RESET_DUNGEON"))
        {
            resetDungeonCount = System.Convert.ToInt32(data["RESET_DUNGEON"]);
        }
        if (data.ContainsKey("REWARD_QUICKBATTLE_TICKET"))
        {
            rewardQuickbattleTicket = System.Convert.ToInt32(data["REWARD_QUICKBATTLE_TICKET"]);
        }
        if (data.ContainsKey("REWARD_RESURRECTION"))
        {
            rewardResurrection = System.Convert.ToInt32(data["REWARD_RESURRECTION"]);
        }
        if (data.ContainsKey("REWARD_PVEWEEKLY_RESET"))
        {
            rewardPveWeeklyReset = System.Convert.ToInt32(data["REWARD_PVEWEEKLY_RESET"]);
        }

		guildPoint = System.Convert.ToInt32(data["GUILD_POINT"]);
		arenaPoint = System.Convert.ToInt32(data["ARENA_POINT"]);

        CommonTools.Log("LoadUserInfo Complete");

		return true;
	}
	/// <summary>
	/// An empty list returns false and keeps the existing dictionary. Otherwise a fresh dictionary
	/// replaces it, and a repeated characterSerial makes Dictionary.Add throw.
	/// </summary>
	public bool LoadUserCharacterList(List<object> characters)
	{
		if( characters.Count <= 0 )
		{
			return false;
		}
		_userOwnedCharacters = new Dictionary<long, UserOwnedCharacter>();
		foreach( var data in characters )
		{
			Dictionary<string, object> dic = data as Dictionary<string, object>;
			UserOwnedCharacter uoc = new UserOwnedCharacter(dic);
			_userOwnedCharacters.Add(uoc.characterSerial, uoc);
		}

        CommonTools.Log("LoadUserCharacterList Complete: " + _userOwnedCharacters.Count);
		return true;
	}

	public bool LoadUserCharacterSlotInfo(List<object> slots)
	{
		if( slots == null )
		{
			return false;
		}
		// Slots are cleared first, so units missing from the payload end up with no leftover
		// assignments.
		ClearUnitList();
		foreach( var data in slots )
		{
			Dictionary<string, object> dic = data as Dictionary<string, object>;
			int index = System.Convert.ToInt32(dic["UNIT_INDEX"]);
			// Each entry fills six slot columns in the row chosen by UNIT_INDEX.
			_userCharacterSlotInfo[index][0] = System.Convert.ToInt64(dic["SLOT_0"]);
			_userCharacterSlotInfo[index][1] = System.Convert.ToInt64(dic["SLOT_1"]);
			_userCharacterSlotInfo[index][2] = System.Convert.ToInt64(dic["SLOT_2"]);
			_userCharacterSlotInfo[index][3] = System.Convert.ToInt64(dic["SLOT_3"]);
			_userCharacterSlotInfo[index][4] = System.Convert.ToInt64(dic["SLOT_4"]);
			_userCharacterSlotInfo[index][5] = System.Convert.ToInt64(dic["SLOT_5"]);
		}

        CommonTools.Log("LoadUserCharacterSlotInfo Complete");
		return true;
	}

	public bool LoadUserItemInventoryInfo(List<object> items)
	{
		// The clear happens before the null check, so a null payload leaves an empty inventory and
		// returns false. A repeated ITEM_ID makes Add throw.
		_userItemInventory.Clear();
		if( items == null )
		{
			return false;
		}
		foreach( var data in items )
		{
			Dictionary<string, object> dic = data as Dictionary<string, object>;
			int item_id = System.Convert.ToInt32(dic["ITEM_ID"]);
			int item_count = System.Convert.ToInt32(dic["ITEM_COUNT"]);
			_userItemInventory.Add(item_id, item_count);
		}
        
        CommonTools.Log("LoadUserItemInventoryInfo Complete: " + _userItemInventory.Count);
		return true;
	}

	/// <summary>
	/// Returns the live dictionary, not a copy, so edits made through it change the inventory.
	/// </summary>
	public Dictionary<int, int> GetItemInventory()
	{
		return _userItemInventory;
	}

	/// <summary>
	/// A missing item reads as a count of 0.
	/// </summary>
	public int GetItemCount(int item_id)
	{
		int item_count = 0;
		if( !_userItemInventory.TryGetValue(item_id, out item_count) )
		{
			item_count = 0;
		}
		return item_count;
	}




	/// <summary>
	/// Overwrites the count, or adds the entry if it is missing.
	/// </summary>
	public void SetItemCount(int item_id, int item_count)
	{
		_userItemInventory[item_id] = item_count;
	}

	/// <summary>
	/// Routes items exactly as AddItemToInventory does: currency-like types go to their fields and
	/// everything else goes to the dictionary.
	/// </summary>
	public void SetItemToInventory(int item_id, int item_cnt)
	{
		GameDB.ItemInfo itemInfo = GameDB.instance.GetItemInfo(item_id);
		if(itemInfo.item_type == (int)ProtoBuf.Enum_ItemType.Honor)
		{
			silver += itemInfo.param1;
		}
		else if(itemInfo.item_type == (int)ProtoBuf.Enum_ItemType.Crystal)
		{
			crystal += itemInfo.param1;
		}
		else if(itemInfo.item_type == (int)ProtoBuf.Enum_ItemType.Stone)
		{
			stone += item_cnt;
		}
		else if(itemInfo.item_type == (int)ProtoBuf.Enum_ItemType.StrengthStone)
		{
			strengthStone += item_cnt;
		}
        else if (itemInfo.item_type == (int)ProtoBuf.Enum_ItemType.ResurrectionStone)
        {
            instance.resurrection_stone += item_cnt;
        }
		else if(_userItemInventory.ContainsKey(item_id))
		{
			_userItemInventory[item_id] += item_cnt;
		}
		else
		{
			_userItemInventory.Add(item_id, item_cnt);
		}
	}

	/// <summary>
	/// The type is checked against the ItemInfo row from GameDB. Honor and Crystal types add param1
	/// to silver and crystal regardless of item_cnt. Stone, StrengthStone and ResurrectionStone add
	/// item_cnt to their fields. Any other item is accumulated in _userItemInventory.
	/// </summary>
	public void AddItemToInventory(int item_id, int item_cnt)
	{
		GameDB.ItemInfo itemInfo = GameDB.instance.GetItemInfo(item_id);
		if(itemInfo.item_type == (int)ProtoBuf.Enum_ItemType.Honor)
		{
			silver += itemInfo.param1;
		}
		else if(itemInfo.item_type == (int)ProtoBuf.Enum_ItemType.Crystal)
		{
			crystal += itemInfo.param1;
		}
		else if(itemInfo.item_type == (int)ProtoBuf.Enum_ItemType.Stone)
		{
			stone += item_cnt;
		}
		else if(itemInfo.item_type == (int)ProtoBuf.Enum_ItemType.StrengthStone)
		{
			strengthStone += item_cnt;
		}
		else if(itemInfo.item_type == (int)ProtoBuf.Enum_ItemType.ResurrectionStone)
		{
			instance.resurrection_stone += item_cnt;
		}
		else if(_userItemInventory.ContainsKey(item_id))
		{
			_userItemInventory[item_id] += item_cnt;
		}
		else
		{
			_userItemInventory.Add(item_id, item_cnt);
		}
	}

	/// <summary>
	/// Resolves the shop product to its item and adds shopInfo.guage units of it through the
	/// routing above.
	/// </summary>
	public void AddItemToInventory(int product_id)
	{
		GameDB.ItemShopProductInfo shopInfo = GameDB.instance.GetItemShopProductInfo(product_id);
		GameDB.ItemInfo itemInfo = GameDB.instance.GetItemInfo(shopInfo.item_id);
		AddItemToInventory(itemInfo.item_id, shopInfo.guage);
	}

	/// <summary>
	/// Items not present are ignored. An entry stays in the dictionary even when its count reaches
	/// zero or goes below.
	/// </summary>
	public void RemoveItemFromInventory(int item_id, int item_cnt)
	{
		if( _userItemInventory.ContainsKey(item_id) )
		{
			_userItemInventory[item_id] -= item_cnt;
		}
	}

	public void AddExp(int addExp)
	{
		// Caps experience at baseExp of the max-level row. For example, 980 + 50 with a cap of
		// 1000 gives 1000.
		exp = Mathf.Min(exp + addExp, GameDB.instance.GetUserLevelTable(GameDB.instance.MaxUserLevel).baseExp);
	}

	public bool LoadGiftBoxInfo(Dictionary<string, object> data)
	{
		giftsCount = System.Convert.ToInt32(data["GIFT_BOX_COUNT"]);
		newGift = giftsCount > 0 ? true : false;

        CommonTools.Log("LoadGiftBoxInfo Complete");
		return true;
    }

	/// <summary>
	/// Rebuilds the quest map from scratch. A missing or empty UDATE_DATE becomes 2000-01-01.
	/// </summary>
	public bool LoadUserQuestInfo(List<object> list)
	{
		_userQuestInfo.Clear();
		
		foreach(var data in list)
		{
			UserQuestInfo qd = new UserQuestInfo();
			
			Dictionary<string, object> temp = data as Dictionary<string, object>;
			qd.id = System.Convert.ToInt32(temp["QUEST_ID"]);				// quest id
			qd.count = System.Convert.ToInt32(temp["QUEST_COUNT"]);			// quest count
			qd.param = System.Convert.ToInt32(temp["QUEST_PARAM"]);			// quest param
			qd.isGetReward = System.Convert.ToBoolean(temp["IS_GET_REWARD"]);	// 보상을 받았는지 체크
			
			string date = string.Empty;
			if(temp.ContainsKey("UDATE_DATE"))
			{
				date = System.Convert.ToString(temp["UDATE_DATE"]);
			}
			if (string.IsNullOrEmpty(date))
			{
                qd.updateDate = System.Convert.ToDateTime("2000-01-01");
			}
			else
			{
				qd.updateDate = System.DateTime.Parse(date);
			}
			
			// When QUEST_ID repeats, the first entry wins and later ones are dropped.
			if(!_userQuestInfo.ContainsKey(qd.id))
				_userQuestInfo.Add(qd.id, qd);
			
		}
		
        CommonTools.Log("LoadUserQuestInfo Complete");
		return true;
	}
	
	/// <summary>
	/// Each element is a JSON string decoded with MiniJSON. Rankers are appended to the queue
	/// without clearing it first, so repeated calls accumulate.
	/// </summary>
	public bool LoadPreSeasonRankers(List<object> list)
	{
		for(int i=0;i<list.Count;i++)
		{
			string json = list[i] as string;
			CommonTools.Log(json);
			Dictionary<string, object> temp = Json.Deserialize(json) as Dictionary<string,object>;
			PVPPreSeasonRanker ranker = new PVPPreSeasonRanker();
			ranker.gsn = System.Convert.ToInt64(temp["GSN"]);
			ranker.name = System.Convert.ToString(temp["NAME"]);
			preSeasonRankers.Enqueue(ranker);
		}
		
        CommonTools.Log("LoadPreSeasonRankers Complete");
		return true;
	}

    #region tutorial

	public int GetCurrentTutorialID()
    {
        return current_tutorial;
    }
	
    /// <summary>
    /// The local ID changes at once, whatever the server replies. Only positive IDs are sent to the
    /// server.
    /// </summary>
    public void SetCurrentTutorialID(int tutorial_id)
    {
        if (tutorial_id > 0)
           StartCoroutine(SetTutorial(tutorial_id));
        current_tutorial = tutorial_id;
    }

    /// <summary>
    /// Strictly greater means cleared. With current_tutorial 5, ID 4 is cleared and ID 5 is not.
    /// </summary>
    public bool IsClearTutorialID(int tutorial_id)
    {
        return current_tutorial > tutorial_id;
    }

    IEnumerator SetTutorial(int tutorial)
    {
        yield return StartCoroutine(NetworkManager.instance.RequestSetTutorial(instance.gsn, tutorial, OnTutorialResult));
    }

    void OnTutorialResult(Dictionary<string, object> result, string error)
    {
        if (string.IsNullOrEmpty(error) == false)
        {
            return;
        }
        if (result.ContainsKey("RESULT") == false)
        {
            return;
        }
    }

    #endregion
    
    public void AddConditionalTutorialByTutorialID(int tutorialID)
    {
		// A bit value of 0 means the ID has no mapped flag; that case is logged and nothing is
		// sent.
		int bitFlagNumber = ConditionalTutorialController.inst.GetBitFlagNum(tutorialID);
		
		if (bitFlagNumber != 0)
		{
			// ORs the bit into the flags. For example, 0b0101 | 0b0010 gives 0b0111, and a bit
			// already set stays unchanged.
			tutorial_bit_flag |= bitFlagNumber;
			
			StartCoroutine(NetworkManager.instance.RequestAddTutorialBitFlag(instance.gsn, bitFlagNumber, null));
		}
		else
		{
			CommonTools.LogError("Invalid tutorialID : " + tutorialID);
		}
    }
    
    public void AddConditionalTutorialByNum(int number)
    {
		// Sets the given bits locally and sends them with no result callback, with no check for
		// zero.
		tutorial_bit_flag |= number;
		
		StartCoroutine(NetworkManager.instance.RequestAddTutorialBitFlag(instance.gsn, number, null));
    }

    #region game event, notice

    /// <summary>
    /// Replaces the whole event list. NOTICE_TYPE is optional and defaults to 0, and entries are
    /// filtered by type in AddGameEvent.
    /// </summary>
    public void LoadGameEvent(List<object> noticelist)
    {
        gameEventList.Clear();

        foreach (var data in noticelist)
        {
            Dictionary<string, object> temp = data as Dictionary<string, object>;

            long srl = System.Convert.ToInt64(temp["SRL"]);
            string eventname = System.Convert.ToString(temp["NAME"]);
            string imageUrl = System.Convert.ToString(temp["IMAGE_URL"]);
            string imagename = System.Convert.ToString(temp["IMAGE_NAME"]);
            string url = System.Convert.ToString(temp["WEB_URL"]);
            string noticetext = System.Convert.ToString(temp["NOTICE_TEXT"]);
            int priority = System.Convert.ToInt32(temp["PRIORITY"]);
			int type = 0;
			if(temp.ContainsKey("NOTICE_TYPE"))
			{
				type = System.Convert.ToInt32(temp["NOTICE_TYPE"]);
			}
            AddGameEvent(srl, eventname, imageUrl, imagename, url, noticetext, priority, type);
        }

    }

    public void AddGameEvent(long srl, string eventname, string imageurl, string imagename, string url, string noticetext, int priority, int type)
    {
		// Notices of the Pc type are never added to the list.
		if(type == (int)ProtoBuf.Enum_History_NoticeType.Pc)
			return;

        gameEvent temp = new gameEvent();
        temp.srl = srl;
        temp.eventname = eventname;
        temp.imageUrl = imageurl;
        // A named image is lowercased and gets ".png" appended unless it already contains it. For
        // example, "Event01" becomes "event01.png", and that processed name is what goes into
        // imageName.
        if (imagename.Length > 0)
        {
            imagename = imagename.ToLower(); //make lower string
            if (!imagename.Contains(".png")) //안드로이드 플랫폼 고려하여, 확장자가 등록되있지 않은경우 붙힘.
                imagename = imagename + ".png";

            temp.datapath = Application.persistentDataPath + "/" + imagename;
        }
        else if (imageurl.Length > 0)
        {
            System.Guid g;

            g = System.Guid.NewGuid();

            string tempname = g.ToString() + ".png";
            temp.datapath = Application.persistentDataPath + "/" + tempname;

        }
        else
            temp.datapath = string.Empty;
        temp.imageName = imagename;
        temp.webUrl = url;
        temp.notice_text = noticetext;
        temp.priority = priority;
        temp.show = true;
		temp.type = type;
        gameEventList.Add(temp);
    }

    bool FindFileInList(string file)
    {
        foreach (gameEvent g in gameEventList)
        {
            if (g.imageName == file)
                return true;
        }

        return false;
    }

    bool FindEventSRL(long srl)
    {
        foreach (gameEvent g in gameEventList)
        {
            if (g.srl == srl)
                return true;

        }
        return false;
    }

    /// <summary>
    /// Removes only the first match and returns at once, because continuing a foreach after
    /// List.Remove throws InvalidOperationException.
    /// </summary>
    void RemoveNotice(long srl)
    {
		foreach(gameEvent g in gameEventList)
		{
			if(g.srl == srl)
			{
				gameEventList.Remove(g);
				return;
			}
		}
    }

	/// <summary>
	/// Does its work once, until noticeInit is set. It compares against gameEventList, so
	/// LoadGameEvent must run first. It returns whether any notices remain to show.
	/// </summary>
	public bool LoadEventNotice()
	{
		if(!noticeInit)
		{
			var root = new System.IO.DirectoryInfo(Application.persistentDataPath);
			// Searches subfolders too. A PNG is kept only if its name contains "customevent_" or
			// equals some event's imageName; delete failures with IOException are logged and
			// skipped.
			var info = root.GetFiles("*.png", System.IO.SearchOption.AllDirectories);
			foreach(var file in info)
			{
				if(file.Name.Contains("customevent_"))
					continue;
				bool ret = FindFileInList(file.Name);
				if(!ret)
				{
					try
					{
						file.Attributes = System.IO.FileAttributes.Normal;
						System.IO.File.Delete(Application.persistentDataPath + "/" + file.Name);
					}
					catch(System.IO.IOException )
					{
					 	CommonTools.Log("Delete file Failed : " + Application.persistentDataPath + "/" + file.Name);
					}
				}
			}

			// Reloads the saved map of notice SRL strings to date strings from the "eventnotice"
			// entry under the EVENT_NOTICE key.
			notshownoticelist.Clear();
			object temp = PlayerPrefsWrapper.GetObject("EVENT_NOTICE");
			{
				Dictionary<string, object> parse = temp as Dictionary<string, object>;
				if(parse != null && parse.ContainsKey("eventnotice"))
				{
					Dictionary<string, object> eventnoticelist = parse["eventnotice"] as Dictionary<string, object>;
					foreach(var t in eventnoticelist)
					{
						notshownoticelist.Add(t.Key, t.Value as string);
					}
				}
			}
			{
				// Stale keys are collected first and removed afterward, since removing from a
				// dictionary while enumerating it throws. Int64.Parse throws on a non-numeric key.
				List<string> removelist = new List<string>();
				//이전에 등록된 공지 리스트에 대해서, 서버에 실제 보여줘야할 공지리스트를 비교하여 불필요하게 데이타에 남아있는 정보에 대해서 지움.
				foreach(var t in notshownoticelist)
				{
					long k = System.Int64.Parse(t.Key);
					bool ret = FindEventSRL(k);
					if(!ret)
					{
						removelist.Add(t.Key);
					}
				}

				foreach(string t in removelist)
				{
					notshownoticelist.Remove(t);
				}
				//이전에 등록된 리스트에 대해서, day string값이 오늘 날짜와 일치하는지 확인하여 다른경우 지우고 같은 경우 보여주지 않는다.
				foreach(var t in notshownoticelist)
				{
					long k = System.Int64.Parse(t.Key);
					string now = System.DateTime.Now.ToString("yyyy-MM-dd");
					// A notice saved with today's yyyy-MM-dd date is removed from gameEventList so
					// it stays hidden for the rest of the day. Entries with older dates are left
					// in the map and their notices stay visible.
					if(now == t.Value)
					{
						//삭제함.
						RemoveNotice(k);
					}
				}
			}

		}
		noticeInit = true;
		return gameEventList.Count > 0 ? true : false;
	}
    #endregion
}
