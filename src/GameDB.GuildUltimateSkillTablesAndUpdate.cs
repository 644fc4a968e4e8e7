/*
 * Loads game data tables from parsed CSV assets into GameDB's dictionaries and lists, and exposes
 * lookups over them; the tables cover boss text, guild dungeons, hunting-point rewards, guild
 * levels, ranking-event tables, slot-open rewards, device exceptions and ultimate skills. Each
 * loader is a coroutine that gets a fresh CSVObject from LoadCSVObject, which resolves lowercased
 * file names through the map MakeParsedGameDBLink builds, so that map must be filled before any
 * loader runs. A second part patches character, weapon and discover data at runtime. UpdateGameDB
 * applies changes cached in PlayerPrefs under version-stamped keys and asks the server, by
 * bitmask, for the parts it lacks. OnGameDBAlterInfos caches and applies the reply, then calls the
 * stored finish delegate.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class GameDB : MonoBehaviour
{
    //      boss_text.txt 파일을 파싱한다.
    #region boss_text
    private IEnumerator LoadBossText()
    {
        CSVObject csv    = LoadCSVObject("BossText.txt");
        if(csv == null)
        {
            CommonTools.LogError("No Boss text");
            yield break;
        }

        // Clears the map first so that a reload replaces the earlier text instead of adding to it.
        _bossTextMap.Clear();
        foreach(CSVRow row in csv)
        {
            int id          = Convert.ToInt32(row["character_original_id"]);
            string text     = row["boss_text"];
            if(_bossTextMap.ContainsKey(id))
            {
                CommonTools.LogError("Conflict boss text id = " + id);
            }
            
            _bossTextMap.Add(id, text);
        }
    }
    #endregion

	#region 길드 던전 정보
	/// <summary>
	/// Builds one GuildDungeonInfo per row and stores it under its dungeon_id; Dictionary.Add
	/// throws if two rows share an id.
	/// </summary>
	private IEnumerator LoadGuildDungeonInfoDB()
	{
        CSVObject csv    = LoadCSVObject("GuildDungeon.txt");
		if(csv == null)
		{
			CommonTools.LogError("guildDungeon 정보 파일 에셋이 없습니다.");
			yield break;
		}
		
		foreach(CSVRow row in csv)
		{
			GuildDungeonInfo info = new GuildDungeonInfo();
			//공통
			info.dungeon_id = Convert.ToInt32(row["dungeon_id"]);
			info.name = row["name"];
			info.desc = row["desc"];
			info.win_condition_text = row["win_condition_text"];
			
			//유저 승리조건
			info.user_win_all_kill = System.Convert.ToBoolean(row["user_win_allkill"]);
			// Row values are strings, so Convert.ToBoolean accepts only "true" or "false" in any
			// letter case and throws a FormatException on other text such as "1" or "0".
			info.user_win_leader_kill = System.Convert.ToBoolean(row["user_win_kill_leader"]);
			info.user_win_destory_base = System.Convert.ToBoolean(row["user_win_destroy_base"]);
			
			//컴퓨터 승리조건
			info.com_win_all_kill = System.Convert.ToBoolean(row["com_win_allkill"]);
			info.com_win_kill_leader = System.Convert.ToBoolean(row["com_win_kill_leader"]);
			info.com_win_destory_base = System.Convert.ToBoolean(row["com_win_destroy_base"]);
			info.enemy_turn_point = Convert.ToInt32(row["enemy_turn_point"]);
			info.turn_limit = Convert.ToInt32(row["turn_limit"]);
			info.turnover_win_team = Convert.ToInt32(row["turnover_win_team"]);
			//맵
			info.map_id = Convert.ToInt32(row["map_id"]);
			info.map_feature_id = Convert.ToInt32(row["map_feature_id"]);
			
			//spawn_value 정보들
			int index = 0;
			// Reads spawn0_object_srl, spawn1_object_srl and so on until the first index with no
			// column; with columns spawn0 through spawn4 the list gets five IDs in index order,
			// and with no spawn0 column it stays empty.
			bool containKey = row.ContainsKey( string.Format("spawn{0}_object_srl", index) );
			while(containKey)
			{
				int objectId = Convert.ToInt32(row[string.Format("spawn{0}_object_srl", index)]);
				info._spawn_object_Id_List.Add(objectId);
				++index;
				containKey = row.ContainsKey( string.Format("spawn{0}_object_srl", index) );
			}

			// The same leader_index column also fills the leader_index field further down.
			info.leader_character_spawn_index = Convert.ToInt32(row["leader_index"]);
			// Enum.Parse accepts a member name or a numeric string and throws on any other text;
			// the name match is case-sensitive.
			info.ai_aggression = (AIAggression)System.Enum.Parse(typeof(AIAggression), row["ai_aggression"]);

			// Exactly three display rewards are built, always with 0 as the third argument, and
			// they are added in column order 1, 2, 3.
			RandomRewardMgr.RandomRewardBox reward_1 = new RandomRewardMgr.RandomRewardBox
				(Convert.ToInt32(row["display_reward1_type"]), Convert.ToInt32(row["display_reward1_value"]), 0);
			RandomRewardMgr.RandomRewardBox reward_2 = new RandomRewardMgr.RandomRewardBox
				(Convert.ToInt32(row["display_reward2_type"]), Convert.ToInt32(row["display_reward2_value"]), 0);
            RandomRewardMgr.RandomRewardBox reward_3 = new RandomRewardMgr.RandomRewardBox
				(Convert.ToInt32(row["display_reward3_type"]), Convert.ToInt32(row["display_reward3_value"]), 0);
			
			info._displayRewardList.Add(reward_1);			
			info._displayRewardList.Add(reward_2);			
			info._displayRewardList.Add(reward_3);			

			info.leader_index = Convert.ToInt32(row["leader_index"]);
            info.pre_dungeion_id = Convert.ToInt32(row["pre_dungeon_id"]);
			info.hunting_point = Convert.ToInt32(row["hunting_point"]);
			info.guild_exp = Convert.ToInt32(row["guild_exp"]);
			info.guild_point = Convert.ToInt32(row["guild_point"]);
			_guildDungeonInfo.Add(info.dungeon_id, info );
		}
	}
	
	/// <summary>
	/// Returns null for an id that no row defined.
	/// </summary>
	public GuildDungeonInfo GetGuildDungeonInfo( int dungeon_id )
	{
		if( _guildDungeonInfo.ContainsKey(dungeon_id) )
		{
			return _guildDungeonInfo[dungeon_id] as GuildDungeonInfo;
		}
		else
		{
			return null;
		}
	}
	
	/// <summary>
	/// Returns a new list, so adding or removing items does not touch the table; the info objects
	/// inside are still shared.
	/// </summary>
	public List<GuildDungeonInfo> GetGuildDungeonList()
	{
		return new List<GuildDungeonInfo>(_guildDungeonInfo.Values);
	}
	#endregion
	
	
	#region 길드 사냥 포인트 보상
	/// <summary>
	/// Keeps rows in file order with no key or dedupe, and the lookups below index and scan in that
	/// order.
	/// </summary>
	private IEnumerator LoadGuildHuntingPointRewardDB()
	{
        CSVObject csv    = LoadCSVObject("HuntingPointReward.txt");
       
		if (csv == null)
		{
			CommonTools.LogError("HuntingPointReward 정보 파일 에셋이 없습니다.");
			yield break;
		}
		
		foreach(CSVRow row in csv)
		{
			GuildHuntingPointReward info = new GuildHuntingPointReward();
			
			info.index = Convert.ToInt32(row["index"]);
			info.condition_point = Convert.ToInt32(row["condition_point"]);
			info.reward_type = Convert.ToInt32(row["rewardtype"]);
			info.reward_value = Convert.ToInt32(row["reward_value"]);
			
			_guildHuntingPointReward.Add(info);
		}		
	}
	
	/// <summary>
	/// Returns the first entry, in file order, whose condition_point is above the given point; with
	/// thresholds 100, 200 and 300, a point of 150 gives the 200 entry, and a point of 300 or more
	/// gives null.
	/// </summary>
	public GuildHuntingPointReward GetGuildHuntingPointNextReward( int point )
	{		
		foreach( GuildHuntingPointReward info in _guildHuntingPointReward )
		{
			if( info.condition_point > point )
			{
				return info;
			}
		}
		return null;
	}
	
	public List<GuildHuntingPointReward> GetGuildHuntingPointRewardList()
	{
		// Returns the stored list itself, so a caller's changes alter the table.
		return _guildHuntingPointReward;
	}
   
	/// <summary>
	/// Takes the last row's condition_point; an empty table makes the index -1 and the indexer
	/// throws.
	/// </summary>
	public int GetGuildHuntingMaxPoint()
	{
		GuildHuntingPointReward reward = _guildHuntingPointReward[_guildHuntingPointReward.Count-1];
		return reward.condition_point;
	}

    /// <summary>
    /// The index is 1-based: index 1 reads element 0, and index 0 or anything past Count throws.
    /// </summary>
    public GuildHuntingPointReward GetGuildHuntingPointReward(int index)
    {
        return _guildHuntingPointReward[index - 1];
    }
	#endregion
	
	
	#region 길드 레벨 정보
	/// <summary>
	/// Stores each row under its level; Dictionary.Add throws on a repeated level.
	/// </summary>
	private IEnumerator LoadGuildLevelInfoDB()
	{
        CSVObject csv    = LoadCSVObject("GuildLV.txt");
        
		if (csv == null)
		{
			CommonTools.LogError("GuildLV 정보 파일 에셋이 없습니다.");
			yield break;
		}
		
		foreach(CSVRow row in csv)
		{
			GuildLevelInfo info = new GuildLevelInfo();
			//공통
			info.level = Convert.ToInt32(row["level"]);
			info.userNumber = Convert.ToInt32(row["usernumber"]);
			info.levelUpExp = Convert.ToInt32(row["levelupexp"]);
			_guildLevelInfo.Add(info.level, info );
		}
	}
	
	public GuildLevelInfo GetGuildLevelInfo( int level )
	{
		if( _guildLevelInfo.ContainsKey(level) )
		{
			return _guildLevelInfo[level] as GuildLevelInfo;
		}
		else
		{
			return null;
		}
	}
	
	/// <summary>
	/// Returns the exp needed to leave the given level, taken from the entry for level+1.
	/// </summary>
	public int GetGuildLevelUpExp( int level)
	{
		int levelUpExp = 0;
		
		// A level at or above the entry count starts from the last element of the values list;
		// with levels 1 to 10, level 10 finds no key 11 and keeps that value.
		if( level >= _guildLevelInfo.Count )
		{
			levelUpExp = GetGuildLevelInfoList()[_guildLevelInfo.Count-1].levelUpExp;
		}
		
		// A defined next level always wins, so with levels 1 to 10, level 3 returns level 4's
		// levelUpExp; with no next entry and a level below Count, the result stays 0.
		if( _guildLevelInfo.ContainsKey(level+1) )
		{
			levelUpExp = _guildLevelInfo[level+1].levelUpExp;
		}
		
		return levelUpExp;
	}
	
	public List<GuildLevelInfo> GetGuildLevelInfoList()
	{
		return new List<GuildLevelInfo>(_guildLevelInfo.Values);
	}
	#endregion

	/// <summary>
	/// Maps each parsed asset by its lowercased filename; a later asset with the same name replaces
	/// an earlier one.
	/// </summary>
	void MakeParsedGameDBLink()
	{
		_mParsedGameDB.Clear();
		for(int i=0;i<parsedGameDBs.Length;++i)
		{
			_mParsedGameDB[parsedGameDBs[i].filename.ToLower()] = parsedGameDBs[i];
		}
	}

    private CSVObject LoadCSVObject(string filename, int headerRow = 0)
    {
		// Lowercasing here matches the lowercased keys, so "BossText.txt" and "bosstext.txt"
		// resolve to the same asset.
		filename = filename.ToLower();

		if(!_mParsedGameDB.ContainsKey(filename))
		{
			// A missing file whose name ends in "_qa.txt" returns null without logging; any other
			// missing name is logged before returning null.
			if( !filename.EndsWith("_qa.txt") )
			{
				CommonTools.LogError(string.Format("GameDB.LoadCSVObject, Cannot Find File = {0}", filename));
			}

			return null;
		}

		ParsedGameDB parsedGameDB = _mParsedGameDB[filename];

		CSVObject csv    = new CSVObject();
		// Each call builds a new CSVObject from the asset's header and values, and headerRow is
		// passed through unchanged.
		csv.LoadCSV(parsedGameDB.LoadHeader(), parsedGameDB.LoadValues(), headerRow);
		return csv;
    }
	
	/// <summary>
	/// Sets vipEnabled, reloads the vip table, then either replaces the level list with the single
	/// vipLevelInfoOff entry or drops that entry.
	/// </summary>
	public void ReloadVipInfo(bool enabled)
	{
		vipEnabled = enabled;
        // Drains the enumerator here instead of using StartCoroutine, so the whole load finishes
        // inside this call, before the checks below.
        IEnumerator enumerator   = LoadVipInfoDB();
        while(enumerator.MoveNext())
        {
        	
        }

		if(!vipEnabled)
		{
			vipLevelInfoList.Clear();
			vipLevelInfoList.Add(vipLevelInfoOff);
		}
		else
		{
			vipLevelInfoOff = null;
		}
	}

	#region GameDB 갱신 로직

    /// <summary>
    /// Stores the given dictionary under "&lt;setup key&gt;_&lt;version&gt;"; with version 7 the
    /// key is "gamedb_character_info_version_7". Nothing is saved when the setup entry is missing
    /// or its value1 is empty.
    /// </summary>
    private void SaveAlterInfoFromLocal(GameSetupKey gameSetupKey, Dictionary<string, object> result)
    {
		UserDB.GameSetupInfo gameSetupInfo = UserDB.instance.GetGameSetup(gameSetupKey.ToString());
		if(gameSetupInfo!=null && !string.IsNullOrEmpty(gameSetupInfo.value1))
		{
	    	// value1 must be an integer string; other text makes Convert.ToInt32 throw a
	    	// FormatException.
	    	int gamedb_version = System.Convert.ToInt32(gameSetupInfo.value1);
	    	string gamedb_local_save_key = string.Format("{0}_{1}", gameSetupKey.ToString(), gamedb_version);
	    	PlayerPrefsWrapper.SetObject(gamedb_local_save_key, result);
	    	PlayerPrefsWrapper.Save();
     	}
    }

    /// <summary>
    /// Reads back what SaveAlterInfoFromLocal stored under the same version-stamped key, so after a
    /// version change the old entry is no longer found and null comes back.
    /// </summary>
    private Dictionary<string, object> LoadAlterInfoFromLocal(GameSetupKey gameSetupKey)
    {
		UserDB.GameSetupInfo gameSetupInfo = UserDB.instance.GetGameSetup(gameSetupKey.ToString());
		if(gameSetupInfo!=null && !string.IsNullOrEmpty(gameSetupInfo.value1))
		{
	    	int gamedb_version = System.Convert.ToInt32(gameSetupInfo.value1);
	    	string gamedb_local_save_key = string.Format("{0}_{1}", gameSetupKey.ToString(), gamedb_version);
	    	// The as cast yields null when nothing is stored or the stored object is not a
	    	// string-keyed dictionary.
	    	Dictionary<string, object> result = PlayerPrefsWrapper.GetObject(gamedb_local_save_key) as Dictionary<string, object>;
	    	return result;
		}
		return null;
    }
		
	/// <summary>
	/// Builds a bitmask of tables with no usable local cache: 1 for character, 2 for weapon, 4 for
	/// discover; a missing weapon cache alone gives 2, and all three give 7.
	/// </summary>
	public void UpdateGameDB(DBUpdateFinishDelegate del)
	{
		dbUpdateFinishDelegate = del;
		
		int target = 0;
		target += LoadCharacterInfoFromLocal() ? 0 : 1;
		target += LoadWeaponInfoFromLocal() ? 0 : 2;
		target += LoadCharacterWeaponDiscoverInfoFromLocal() ? 0 : 4;

		// With every part satisfied locally, the delegate runs at once within this call, and no
		// request is sent.
		if( target == 0 )
		{
			dbUpdateFinishDelegate();
		}
		else
		{
			// The server is asked only for the parts in the mask, and OnGameDBAlterInfos receives
			// the reply.
			StartCoroutine(NetworkManager.instance.RequestGetGameDBAlterInfos(target, OnGameDBAlterInfos));
		}
	}
    
    /// <summary>
    /// Returns false only when a character version setup exists but no cache is stored for it; true
    /// means either no setup entry exists or the cached changes were applied.
    /// </summary>
    private bool LoadCharacterInfoFromLocal()
    {
    	if(UserDB.instance.GetGameSetup(GameSetupKey.gamedb_character_info_version.ToString()) != null)
    	{
	    	Dictionary<string, object> result = LoadAlterInfoFromLocal(GameSetupKey.gamedb_character_info_version);
	    	if(result == null)
	    	{
	    		return false;
	    	}
	    	UpdateCharacterInfo(result);
	    }

	    return true;
    }
    
    /// <summary>
    /// Same rule as the character loader, for weapon data, which is bit 2 in UpdateGameDB.
    /// </summary>
    private bool LoadWeaponInfoFromLocal()
    {
    	if(UserDB.instance.GetGameSetup(GameSetupKey.gamedb_weapon_info_version.ToString()) != null)
    	{
	    	Dictionary<string, object> result = LoadAlterInfoFromLocal(GameSetupKey.gamedb_weapon_info_version);
	    	if(result == null)
	    	{
	    		return false;
	    	}
	    	UpdateWeaponInfo(result);
	    }

	    return true;
    }
    
    /// <summary>
    /// Same rule for discover data, which is bit 4 in UpdateGameDB.
    /// </summary>
    private bool LoadCharacterWeaponDiscoverInfoFromLocal()
    {
    	if(UserDB.instance.GetGameSetup(GameSetupKey.gamedb_character_weapon_discover_info_version.ToString()) != null)
    	{
	    	Dictionary<string, object> result = LoadAlterInfoFromLocal(GameSetupKey.gamedb_character_weapon_discover_info_version);
	    	if(result == null)
	    	{
	    		return false;
	    	}
	    	UpdateCharacterWeaponDiscoverInfo(result);
	    }

	    return true;
    }
	
    private void OnGameDBAlterInfos(Dictionary<string, object> result, string error)
    {
    	// On an error or a reply without RESULT, the finish delegate is still called, so the
    	// caller of UpdateGameDB gets its callback on every path.
    	if(!string.IsNullOrEmpty(error))
    	{
    		CommonTools.LogError("OnGameDBAlterInfos error : " + error);
    		dbUpdateFinishDelegate();
    		return;
    	}

    	if(!result.ContainsKey("RESULT"))
    	{
    		CommonTools.LogError("result data is null.");
    		dbUpdateFinishDelegate();
    		return;
    	}

    	Dictionary<string, object> responseResult = result["RESULT"] as Dictionary<string, object>;
    	
    	// Each section is cached and applied independently; the whole RESULT dictionary is saved
    	// under each section's own version key.
    	if(responseResult != null && responseResult.ContainsKey("CHARACTER_ALTER_INFO"))
    	{
    		SaveAlterInfoFromLocal(GameSetupKey.gamedb_character_info_version, responseResult);
    		UpdateCharacterInfo(responseResult);
    	}
    	
    	if(responseResult != null && responseResult.ContainsKey("WEAPON_ALTER_INFO"))
    	{
    		SaveAlterInfoFromLocal(GameSetupKey.gamedb_weapon_info_version, responseResult);
    		UpdateWeaponInfo(responseResult);
    	}
    	
    	if(responseResult != null && responseResult.ContainsKey("CHARACTER_WEAPON_DISCOVER_ALTER_INFO"))
    	{
    		SaveAlterInfoFromLocal(GameSetupKey.gamedb_character_weapon_discover_info_version, responseResult);
    		UpdateCharacterWeaponDiscoverInfo(responseResult);
    	}
    	
		dbUpdateFinishDelegate();
	}

    /*
    "CHARACTER_ALTER_INFO" : {
    "10014":{"characterID":10014, "appear":1, "is_release":1, "soulstone_count":100}, 
    "10022":{"characterID":10022, "appear":1, "is_release":1, "soulstone_count":20} 
	},
    */
    private void UpdateCharacterInfo(Dictionary<string, object> result)
    {
    	// Applies server changes to appear, is_release and soulstone_count on characters already
    	// loaded.
    	if(!result.ContainsKey("CHARACTER_ALTER_INFO"))
    	{
    		return;
    	}
    	
    	Dictionary<string, object> resultObj = result["CHARACTER_ALTER_INFO"] as Dictionary<string, object>;
    	
    	// The outer keys are not used; the ID comes from each entry's characterID field.
    	foreach(KeyValuePair<string, object> o in resultObj)
    	{
     		Dictionary<string, object> info = o.Value as Dictionary<string, object>;
    		int characterID = System.Convert.ToInt32(info["characterID"]);
    		// For numeric values, Convert.ToBoolean maps 0 to false and any other number to true.
    		bool appear = System.Convert.ToBoolean(info["appear"]);
    		bool is_release = System.Convert.ToBoolean(info["is_release"]);
    		int soulstone_count = System.Convert.ToInt32(info["soulstone_count"]);
    		
			// Only existing characters are changed; an ID not in _characterInfos is logged and
			// skipped, and no entry is created.
			if(_characterInfos.ContainsKey(characterID))
			{
            	CharacterInfo characterInfo                        = _characterInfos[characterID];
            	characterInfo.appear = appear;
           	    characterInfo.is_release = is_release;
           	    characterInfo.soulstone_count = soulstone_count;
            }
            else
            {
				CommonTools.LogWarning("characterID is found  " + characterID);
            }
		}
		
		// Runs once, after every entry has been applied.
		UpdateCharacterSameClassGradeDB();
    }


    /*
    "WEAPON_ALTER_INFO" : {
    "20003":{"weapon_id":20003, "is_release":0}, 
    "20004":{"weapon_id":20004, "is_release":1} 
    },
    */
    private void UpdateWeaponInfo(Dictionary<string, object> result )
    {
    	// Changes only is_release on weapons already loaded; an unknown weapon_id is logged and
    	// skipped.
    	if(!result.ContainsKey("WEAPON_ALTER_INFO"))
    	{
    		return;
    	}
    	
    	Dictionary<string, object> resultObj = result["WEAPON_ALTER_INFO"] as Dictionary<string, object>;
    	
    	foreach(KeyValuePair<string, object> o in resultObj)
    	{
     		Dictionary<string, object> info = o.Value as Dictionary<string, object>;
    		int weapon_id = System.Convert.ToInt32(info["weapon_id"]);
    		bool is_release = System.Convert.ToBoolean(info["is_release"]);
    		
			if(_WeaponInfo.ContainsKey(weapon_id))
			{
            	WeaponInfo info2                        = _WeaponInfo[weapon_id];
           	    info2.is_release = is_release;
            }
            else
            {
				CommonTools.LogWarning("weapon_id is found  " + weapon_id);
            }
		}
		
        // Runs once, after all weapon flags are set.
        UpdateExclusiveWeaponInfoList();
    }


    /*
{"id":110, "type":40, "contents_type":20, "shortcut_value":30100, "is_release":0},
{"id":128, "type":10, "contents_type":30, "shortcut_value":30120, "is_release":0}
*/
    private void UpdateCharacterWeaponDiscoverInfo(Dictionary<string, object> result)
    {
    	if(!result.ContainsKey("CHARACTER_WEAPON_DISCOVER_ALTER_INFO"))
    	{
    		return;
    	}
    	
    	// This section is read as a list of entry dictionaries, not keyed by ID like the other
    	// two.
    	List<object> resultObj = result["CHARACTER_WEAPON_DISCOVER_ALTER_INFO"] as List<object>;
    	
    	foreach(object o in resultObj)
    	{
     		Dictionary<string, object> info = o as Dictionary <string, object>;
    		int id = System.Convert.ToInt32(info["id"]);
    		int type = System.Convert.ToInt32(info["type"]);
    		int contents_type = System.Convert.ToInt32(info["contents_type"]);
    		int shortcut_value = System.Convert.ToInt32(info["shortcut_value"]);
    		bool is_release = System.Convert.ToBoolean(info["is_release"]);
    		
    		// The key joins all four numbers, so the sample entry 110, 40, 20, 30100 becomes
    		// "110_40_20_30100".
    		string key = string.Format("{0}_{1}_{2}_{3}", id, type, contents_type, shortcut_value);
    		DiscoverTbl infoDiscoverTbl = new DiscoverTbl(id, type, contents_type, shortcut_value, is_release);
			// Both lookups use shortcut_value for every entry, and their results decide the
			// branches below.
			GamePvERegion infoGamePvERegion = instance.GetRegionByBaseID(shortcut_value);
			DungeonInfo infoDungeonInfo = instance.GetDungeonInfo(shortcut_value);
			
			// An entry that is not released is removed. A released entry with shortcut_value 0 is
			// stored. Any other released entry is stored only if its region or dungeon has a
			// nonzero worldmap_unlock, and an entry with neither a region nor a dungeon is
			// dropped. Storing overwrites an entry with the same key.
			if(!infoDiscoverTbl.is_release)
			{
				if(_characterDiscoverDic.ContainsKey(key))
				{
					_characterDiscoverDic.Remove(key);
				}
			}
			else if(infoDiscoverTbl.shortcut_value == 0)
			{
				_characterDiscoverDic[key] = infoDiscoverTbl;
			}
			else if(null != infoGamePvERegion)
			{
				// A found region decides the case on its own: when its worldmap_unlock is 0, the
				// dungeon is not checked.
				if(infoGamePvERegion.worldmap_unlock != 0)
				{
					_characterDiscoverDic[key] = infoDiscoverTbl;
				}
			}
			else if(null != infoDungeonInfo)
			{
				if(infoDungeonInfo.worldmap_unlock != 0)
				{
					_characterDiscoverDic[key] = infoDiscoverTbl;
				}
			}
		}
    }
    #endregion
    #region 이벤트 난이도 정보 (난이도 랭킹전 전용)
    /// <summary>
    /// Stores one entry per difficulty value; item_0_id to item_2_id fill item_id slots 0 to 2.
    /// </summary>
    private IEnumerator LoadCustomEventInfo()
    {
        CSVObject csv = LoadCSVObject("RankingEvent_Info.txt");

        if (csv == null)
        {
            CommonTools.LogError("RankingEvent_Info 정보 파일 에셋이 없습니다.");
            yield break;
        }

        foreach (CSVRow row in csv)
        {
			CustomEventInfo info                            = new CustomEventInfo();
			info.difficult                                  = Convert.ToInt32(row["pve_game_difficult"]);
			info.item_id[0]                                 = Convert.ToInt32(row["item_0_id"]);
			info.item_id[1]                                 = Convert.ToInt32(row["item_1_id"]);
			info.item_id[2]                                 = Convert.ToInt32(row["item_2_id"]);
			// When two rows share a difficulty, the first row is kept and later ones are skipped
			// silently.
			if (!customEventInfo.ContainsKey(info.difficult))
			{
				customEventInfo.Add(info.difficult, info);
			}
		}
        CommonTools.Log("RankingEvent_Info Complete: " + customEventInfo.Count);
    }

    public CustomEventInfo GetCustomEventInfo(Difficultlist.GameDifficult difficult)
    {
		// The key is the enum value plus one, so a difficulty whose value is 0 reads key 1; a key
		// that was never loaded makes the indexer throw KeyNotFoundException.
		return customEventInfo[(int)difficult + 1] as CustomEventInfo;
    }
    #endregion
    #region 이벤트 보상 정보 (난이도 랭킹전 전용)
    private IEnumerator LoadCustomEventScoreReward()
    {
        CSVObject csv = LoadCSVObject("RankingEvent_Score_Reward.txt");

        if (csv == null)
        {
            CommonTools.LogError("RankingEvent_Score_Reward 정보 파일 에셋이 없습니다.");
            yield break;
        }

        foreach (CSVRow row in csv)
        {
			CustomEventScoreReward info         = new CustomEventScoreReward();
			info.score                          = Convert.ToInt32(row["score"]);
			info.name                           = Convert.ToString(row["name"]);

			// Four reward slots come from columns suffixed _0 to _3, each giving a type, value and
			// count.
			for (var i = 0; i < 4; i++)
			{
				info.reward_type[i] 		    = Convert.ToInt32(row["reward_type_" + i]);
				info.reward_value[i]            = Convert.ToInt32(row["reward_value_" + i]);
				info.reward_count[i]            = Convert.ToInt32(row["reward_count_" + i]);
			}

			// Keyed by score; the first row for a score wins.
			if (!customEventScoreReward.ContainsKey(info.score))
			{
				customEventScoreReward.Add(info.score, info);
			}
		}
        CommonTools.Log("RankingEvent_Score_Reward Complete: " + customEventScoreReward.Count);
    }

    public Dictionary<int, CustomEventScoreReward> GetCustomEventScoreReward()
    {
        // Returns the stored dictionary itself, so a caller's changes alter the table.
        return customEventScoreReward;
    }
    #endregion
    #region 이벤트 랭킹 정보 (난이도 랭킹전 전용)
    private IEnumerator LoadCustomEventRankReward()
    {
        CSVObject csv = LoadCSVObject("RankingEvent_Ranking_Reward.txt");

        if (csv == null)
        {
            CommonTools.LogError("RankingEvent_Ranking_Reward 정보 파일 에셋이 없습니다.");
            yield break;
        }

        foreach (CSVRow row in csv)
        {
			CustomEventRankReward info          = new CustomEventRankReward();
			info.name                           = Convert.ToString(row["name"]);
			info.condition_type                 = Convert.ToInt32(row["condition_type"]);
			info.condition_value_min            = Convert.ToInt32(row["condition_value_min"]);
			info.condition_value_max            = Convert.ToInt32(row["condition_value_max"]);

			for (var i = 0; i < 4; i++)
			{
				info.reward_type[i] 		    = Convert.ToInt32(row["reward_type_" + i]);
				info.reward_value[i]            = Convert.ToInt32(row["reward_value_" + i]);
				info.reward_count[i]            = Convert.ToInt32(row["reward_count_" + i]);
			}

			// Rank rewards are kept in file order with no dedupe; min and max bounds are stored as
			// read.
			customEventRankReward.Add(info);
		}
        CommonTools.Log("RankingEvent_Ranking_Reward Complete: " + customEventRankReward.Count);
    }

    public List<CustomEventRankReward> GetCustomEventRankReward()
    {
        // Returns the stored list itself.
        return customEventRankReward;
    }
    #endregion
    #region 캐릭터 슬롯 오픈 보상 정보
    private IEnumerator LoadSlotOpenRewardDB()
	{
        CSVObject csv    = LoadCSVObject("SlotOpenReward.txt");
       
		if (csv == null)
		{
			CommonTools.LogError("SlotOpenReward 정보 파일 에셋이 없습니다");
			yield break;
		}
		
		foreach(CSVRow row in csv)
		{
			// The column name contains a space and must match the header exactly.
			int slot = Convert.ToInt32(row["Slot No"]);
			int characterId = Convert.ToInt32(row["charID"]);

			// Groups character IDs by slot, keeping file order inside each slot's list.
			if(!_slotOpenRewardInfoList.ContainsKey(slot))
			{
				_slotOpenRewardInfoList[slot] = new List<int>();
			}

			_slotOpenRewardInfoList[slot].Add(characterId);
		}		

		CommonTools.Log("SlotOpenReward Complete");
	}

	/// <summary>
	/// Returns null for a slot with no rows; otherwise it returns the stored list itself.
	/// </summary>
	public List<int> GetSlotOpenRewards(int slot)
	{
		if(!_slotOpenRewardInfoList.ContainsKey(slot))
		{
			return null;
		}

		return _slotOpenRewardInfoList[slot];
	}
	#endregion
    #region device unique id로 요술봉으로 변경 체크용도
    private IEnumerator LoadDeviceIDExceptionList()
    {
        CSVObject csv = LoadCSVObject("DeviceIDExceptionList.txt");

        if (csv == null)
        {
            CommonTools.LogError("DeviceIDExceptionList 정보 파일 에셋이 없습니다");
            yield break;
        }

        foreach (CSVRow row in csv)
        {
			string devicename             = Convert.ToString(row["device_name"]);

			exceptiondevicelist.Add(devicename);
        }

        CommonTools.Log("DeviceIDExceptionList Complete");
    }

    /// <summary>
    /// Returns true on the first exact, case-sensitive match against the loaded device names, and
    /// false for an empty list.
    /// </summary>
    public bool CheckExceptionDevice(string deviceid)
    {
    	bool zBugFound = false;
        for(int i = 0; i < exceptiondevicelist.Count; i++)
	    {
	    	if(exceptiondevicelist[i] == deviceid)
	    	{
	    		zBugFound = true;
	    		break;
	    	}
	    }

	    return zBugFound;
    }
    #endregion
	#region Ultimate Skill Info
	/// <summary>
	/// Groups skill rows by skill_id; each id's list keeps file order, which the min, max and level
	/// lookups rely on.
	/// </summary>
	private IEnumerator LoadUltimateSkillInfoDB()
	{
        CSVObject csv    = LoadCSVObject("UltimateSkillInfo.txt");

		if(csv == null)
		{
			CommonTools.LogError("UltimateSkillInfo 정보 파일 에셋이 없습니다");
			yield break;
		}

		foreach(CSVRow row in csv)
		{
			UltimateSkillInfo info             = new UltimateSkillInfo();
			info.id                            = Convert.ToInt32(row["skill_id"]);
			info.level                         = Convert.ToInt32(row["skill_level"]);
            info.grade                         = Convert.ToInt32(row["skill_grade"]);
			info.nameId                        = Convert.ToInt32(row["name_id"]);
			info.descId                        = Convert.ToInt32(row["desc_id"]);
			info.cooldownMax                   = Convert.ToInt32(row["cooldown"]);
			info.skillType                     = (UltimateSkillInfo.SkillType)Convert.ToInt32(row["type"]);
			info.targetType                    = (UltimateSkillInfo.TargetType)Convert.ToInt32(row["target_type"]);
			info.race                          = (CharacterRace)Convert.ToInt32(row["race"]);
            info.icon                          = row["icon"];
			info.screenEffect                  = UltimateSkillInfo.ToString(row["screen_effect"]);
			info.effectSound                   = UltimateSkillInfo.ToString(row["effect_sound"]);

			// Column numbers start at 1 while indices start at 0, so targetParam[0] comes from
			// "tparam1"; the array length decides how many columns are read.
			for (int i = 0; i < info.targetParam.Length; i++)
			{
				info.targetParam[i]            = Convert.ToInt32(row[string.Format("tparam{0}", i+1)]);
			}

			for (int i = 0; i < info.stringParam.Length; i++)
			{
				info.stringParam[i]            = UltimateSkillInfo.ToString(row[string.Format("sparam{0}", i+1)]);
			}

			for (int i = 0; i < info.raceParam.Length; i++)
			{
				info.raceParam[i]              = Convert.ToInt32(row[string.Format("rparam{0}", i+1)]);
			}

			// A list is created only when its first row is added, so no stored list is empty.
			if(!_ultimateSkillInfoList.ContainsKey(info.id))
			{
				_ultimateSkillInfoList[info.id]  = new List<UltimateSkillInfo>();
			}

			_ultimateSkillInfoList[info.id].Add(info);
		}

		CommonTools.Log("UltimateSkillInfo Complete");
	}

	/// <summary>
	/// Searches the id's list linearly for the first row with that level, and returns null when the
	/// id or the level is absent.
	/// </summary>
	public UltimateSkillInfo GetUltimateSkillInfo(int id, int level)
	{
		if(!_ultimateSkillInfoList.ContainsKey(id))
		{
			return null;
		}

		List<UltimateSkillInfo> skillInfoList = _ultimateSkillInfoList[id];
		for(int i = 0; i < skillInfoList.Count; i++)
		{
			if(skillInfoList[i].level == level)
			{
				return skillInfoList[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the first row loaded for the id; it is the lowest level only when the file lists
	/// levels in rising order.
	/// </summary>
	public UltimateSkillInfo GetUltimateSkillMinInfo(int id)
	{
		if(!_ultimateSkillInfoList.ContainsKey(id))
		{
			return null;
		}

		List<UltimateSkillInfo> skillInfoList = _ultimateSkillInfoList[id];
		return skillInfoList[0];
	}

	/// <summary>
	/// Returns the last row loaded for the id, under the same ordering condition as the min lookup.
	/// </summary>
	public UltimateSkillInfo GetUltimateSkillMaxInfo(int id)
	{
		if(!_ultimateSkillInfoList.ContainsKey(id))
		{
			return null;
		}

		List<UltimateSkillInfo> skillInfoList = _ultimateSkillInfoList[id];
		return skillInfoList[skillInfoList.Count-1];
	}

	/// <summary>
	/// Names and descriptions share one table from UltimateSkillDescription.txt, keyed by id; a
	/// missing id yields an empty string.
	/// </summary>
	public string GetUltimateSkillName(UltimateSkillInfo skillInfo)
	{
		if(!_ultimateSkillDescList.ContainsKey(skillInfo.nameId))
		{
			return string.Empty;
		}

		return _ultimateSkillDescList[skillInfo.nameId];
	}

	public string GetUltimateSkillDesc(UltimateSkillInfo skillInfo)
	{
		if(!_ultimateSkillDescList.ContainsKey(skillInfo.descId))
		{
			return string.Empty;
		}

		// The raw text is passed to the skill's GetDesc, which returns the final string.
		return skillInfo.GetDesc(_ultimateSkillDescList[skillInfo.descId]);
	}
	
	
	private IEnumerator LoadUltimateSkillDescDB()
	{
        CSVObject csv    = LoadCSVObject("UltimateSkillDescription.txt");

		if(csv == null)
		{
			CommonTools.LogError("UltimateSkillDescription 정보 파일 에셋이 없습니다");
			yield break;
		}

		foreach(CSVRow row in csv)
		{
			int descId = Convert.ToInt32(row["desc_id"]);
			// Indexer assignment means a repeated desc_id keeps the text from the last row.
			_ultimateSkillDescList[descId] = row["desc"];
		}

	}

	#endregion

	#region Ultimate skill upgrade info
	private IEnumerator LoadUltimateSkillUpgradeInfoDB()
	{
        CSVObject csv    = LoadCSVObject("UltimateSkillUpgradeInfo.txt");

		if(csv == null)
		{
			CommonTools.LogError("UltimateSkillUpgradeInfo 정보 파일 에셋이 없습니다");
			yield break;
		}

		foreach(CSVRow row in csv)
		{
			UltimateSkillUpgradeInfo info  = new UltimateSkillUpgradeInfo();
			info.level                     = Convert.ToInt32(row["level_id"]);
			info.unlockCondition           = Convert.ToInt32(row["unlock_condition"]);
			info.unlockGold                = Convert.ToInt32(row["unlock_gold"]);
			info.expMax                    = Convert.ToInt32(row["exp_max"]);
			info.expGold                   = Convert.ToInt32(row["gold"]);

			// Five grade columns, numbered 1 to 5, fill array indices 0 to 4 for both unlock and
			// exp characters.
			for(int i = 0; i < 5; i++)
			{
				info.unlockGradeChars[i]   = Convert.ToInt32(row[string.Format("unlock_grade{0}_char", i+1)]);
				info.expGradeChars[i]      = Convert.ToInt32(row[string.Format("exp_grade{0}_char", i+1)]);
			}
			
			// Keyed by level_id; a repeated level keeps the last row read.
			_ultimateSkillUpgradeInfoList[info.level]  = info;
		}
		CommonTools.Log("UltimateSkillUpgradeInfo Complete");
	}

	/// <summary>
	/// Returns null for a level that has no row.
	/// </summary>
	public UltimateSkillUpgradeInfo GetUltimateSkillUpgradeInfo(int level)
	{
		if(!_ultimateSkillUpgradeInfoList.ContainsKey(level))
		{
			return null;
		}

		return _ultimateSkillUpgradeInfoList[level];
	}
	#endregion
}
