/*
 * Loads game data tables from CSV text assets into in-memory collections and answers lookups
 * against them. Each Load method calls LoadCSVObject, logs an error and stops early when the asset
 * is missing, and otherwise converts each row's columns and stores the result in a collection that
 * the matching getters read. A getter therefore only sees data after its loader has run. Most
 * getters return null, zero or a zero price for an unknown key. Some getters hand back a copied
 * list, while GetLoadingTipList and GetPVPUserBaseMapInfos return the stored collection itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class GameDB : MonoBehaviour
{
    #region 함수
    #region DB 로드 함수

    //스테이지 최종보상 DB 매칭용 데이터를 긁어 만듬. set_id 로 구분될것임. 1개의 set_id 에는 1개의 스테이지가 있음.
    public List < int > GetFinalStageEmenylist ( int dungeonid )
    {
        List < int > resultlist     = new List < int > ();
        List < int > spawnobjlist   = new List < int > ();
        foreach ( var item in _dungeonstageInfo )
        {
            if ( item.Value.dungeon_id == dungeonid )
            {
                // Each matching stage entry replaces spawnobjlist with a fresh copy of its
                // spawn_object_srl, so the entry enumerated last among the matches decides the
                // result.
                spawnobjlist.Clear ();
                spawnobjlist = new List < int > ( item.Value.spawn_object_srl );
                continue;
            }
            else if (resultlist.Count > 0)
            {
                break; 
            }
        }
        // Copies spawn ids in order and skips repeats, so [5, 7, 5, 9] becomes [5, 7, 9]; when no
        // stage matches dungeonid the result is an empty list.
        foreach (var item in spawnobjlist)
        {
            if (!resultlist.Contains(item))
            {
                resultlist.Add(item);
            }
        }
        
        return resultlist;
    }


    /// <summary>
    /// Builds a two-level table: set_id maps to a dictionary from dungeon_id to that dungeon's
    /// first-clear reward.
    /// </summary>
    private IEnumerator LoadDungeonFirstRewardDB()
    {
        CSVObject csv = LoadCSVObject ( "DungeonFirstReward.txt" );
        if ( csv == null )
        {
            CommonTools.LogError ( "DungeonFirstReward 정보 파일 에셋이 없습니다." );
            yield break;
        }

        foreach ( CSVRow row in csv )
        {
            DungeonFirstReward info = new DungeonFirstReward ();
            info.set_id = Convert.ToInt32 ( row[ "set_id" ] );
            info.dungeon_id = Convert.ToInt32 ( row[ "dungeon_id" ] );
            info.first_reward_type = Convert.ToInt32 ( row[ "first_reward_type" ] );
            info.first_reward_value = Convert.ToInt32 ( row[ "first_reward_value" ] );
            // The inner dictionary is created the first time a set_id appears, so later rows of
            // the same set add to it.
            if (false == _dungeonFirstReward.ContainsKey ( info.set_id ) )
            {
                _dungeonFirstReward [ info.set_id ] = new Dictionary<int, DungeonFirstReward> ();
            }

            // Indexer assignment means a repeated (set_id, dungeon_id) pair overwrites the earlier
            // row instead of throwing.
            _dungeonFirstReward [ info.set_id ] [ info.dungeon_id ] = info;
        }
    }

    public DungeonFirstReward GetDungeonFirstReward ( int dungeonId )
    {
        DungeonFirstReward first_reward = null;
        // The reward set is chosen by the device's current month. In March, DateTime.Now.Month is
        // 3, so the set id comes from the balance setting "dungeon_first_clear_reward_set_3".
        int set_id = GetBalanceSettingValue ( string.Format ( "dungeon_first_clear_reward_set_{0}", DateTime.Now.Month ) );
        if (_dungeonFirstReward.ContainsKey ( set_id ) )
        {
            // TryGetValue leaves first_reward null when the dungeon is not in the chosen set.
            _dungeonFirstReward [ set_id ].TryGetValue ( dungeonId, out first_reward );
        }

        // A missing set and a missing dungeon both end here: the error is logged and null is
        // returned.
        if (first_reward == null )
            CommonTools.LogError ( string.Format("GetDungeonFirstReward, Not Exist, SetId : {0}, DungeonId : {1}", set_id, dungeonId ) );
        return first_reward;
    }

    // 무기 세트 정보 로드
    private IEnumerator LoadWeaponSetInfoDB()
    {
        CSVObject csv = LoadCSVObject("WeaponSetInfo.txt");
        if (csv == null)
        {
            CommonTools.LogError("weaponSetInfoAsset 정보 파일 에셋이 없습니다.");
            yield break;
        }

        foreach (CSVRow row in csv)
        {
            // id
            WeaponSetInfo info = new WeaponSetInfo();
            // The id stays a string and becomes the dictionary key used by GetWeaponSetInfo.
            info.id = row["id"];

            info.name = row["name"];
			info.grade = System.Convert.ToInt32(row["grade"]);
            info.attack_weapon_id = System.Convert.ToInt32(row["attack_weapon_id"]);
            info.defense_weapon_id = System.Convert.ToInt32(row["defense_weapon_id"]);
            info.accessory_weapon_id = System.Convert.ToInt32(row["accessory_weapon_id"]);
            info.hp = System.Convert.ToInt32(row["hp"]);
            info.power = System.Convert.ToInt32(row["power"]);
            info.defense = System.Convert.ToInt32(row["defense"]);
            info.mass = System.Convert.ToInt32(row["mass"]);
            info.speed = System.Convert.ToInt32(row["speed"]);
            info.set_character_original_id = System.Convert.ToInt32(row["set_character_original_id"]);
            info.set_character_id = System.Convert.ToInt32(row["set_character_id"]);
            info.set_character_skill_id = System.Convert.ToInt32(row["set_character_skill_id"]);
            info.hp_add = System.Convert.ToInt32(row["hp_add"]);
            info.power_add = System.Convert.ToInt32(row["power_add"]);
            info.defense_add = System.Convert.ToInt32(row["defense_add"]);
            info.mass_add = System.Convert.ToInt32(row["mass_add"]);
            info.speed_add = System.Convert.ToInt32(row["speed_add"]);
            // Convert.ToBoolean on text accepts only "True" or "False" (any case), so a cell such
            // as "1" throws FormatException.
            info.appear = System.Convert.ToBoolean(row["appear"]);
            // Dictionary.Add throws on a repeated id, so each id must appear in only one row.
            _weaponSetInfo.Add(info.id, info);
        }
    }

    public WeaponSetInfo GetWeaponSetInfo(string id_key)
    {
        if (_weaponSetInfo.ContainsKey(id_key))
            return _weaponSetInfo[id_key];
        return null;
    }

    // 무기 세트 정보 리스트 
    public List<WeaponSetInfo> GetWeaponSetList()
    {
        // Returns a new list, so callers may reorder or change it without touching the stored
        // table.
        return new List<WeaponSetInfo>(_weaponSetInfo.Values);
    }

    public string GetWeaponSetFirstId()
    {
        // Returns whichever key the dictionary enumerates first.
        var enumerator = _weaponSetInfo.Keys.GetEnumerator();
        enumerator.MoveNext();
        return enumerator.Current;
    }

    // 육성시 세팅 정보 로드
    private IEnumerator LoadTrainingSettingInfoDB()
    {
        CSVObject csv = LoadCSVObject("TrainingSetting.txt");
        if (csv == null)
        {
            CommonTools.LogError("trainingSettingAsset 정보 파일 에셋이 없습니다.");
            yield break;
        }

        foreach (CSVRow row in csv)
        {
            TrainingSettingInfo info = new TrainingSettingInfo();
            info.grade = System.Convert.ToInt32(row["grade"]);
            info.training_period = System.Convert.ToInt32(row["training_period"]);
            info.target_cost = System.Convert.ToInt32(row["target_cost"]);
            info.material_cost = System.Convert.ToInt32(row["material_cost"]);
            // Keyed by grade through Add, so each grade may appear in only one row.
            _trainingSettingInfo.Add(info.grade, info);
        }
    }

    public TrainingSettingInfo GetTrainingSetttingInfo(int grade)
    {
        if (_trainingSettingInfo.ContainsKey(grade))
            return _trainingSettingInfo[grade];
        return null;
    }

    // 무기 강화비용 정보 로드
    private IEnumerator LoadWeaponStrengthCostDB()
    {
        CSVObject csv = LoadCSVObject("WeaponStrengthCost.txt");
        if (csv == null)
        {
            CommonTools.LogError("weaponStrengthCostAsset 정보 파일 에셋이 없습니다.");
            yield break;
        }

        foreach (CSVRow row in csv)
        {
            // One row per strength grade holds the cost for item grades 0 to 4. List index equals
            // item grade, so grade_2 lands at index 2.
            int strengthGrade = System.Convert.ToInt32(row["strength_grade"]);
            List<int> grade = new List<int>();
            grade.Add(System.Convert.ToInt32(row["grade_0"]));
            grade.Add(System.Convert.ToInt32(row["grade_1"]));
            grade.Add(System.Convert.ToInt32(row["grade_2"]));
            grade.Add(System.Convert.ToInt32(row["grade_3"]));
            grade.Add(System.Convert.ToInt32(row["grade_4"]));
            _weaponStrengthCostInfo.Add(strengthGrade, grade);
        }
    }

    public int GetWeaponStrengthCost(int strengthGrade, int grade)
    {
        if (_weaponStrengthCostInfo.ContainsKey(strengthGrade))
            return _weaponStrengthCostInfo[strengthGrade][grade];
        return 0;
    }

	/**
	 * 채팅 금지어 로드
	 */ 
	public List<string> LoadCurseWordList () {
		// Unlike the other loaders, this runs at once and returns a new list on each call instead
		// of filling a field; a missing asset yields an empty list.
		List<string> curse_words = new List<string>();
		CSVObject csv = LoadCSVObject("Curses.txt");
		if (csv == null)
		{
			CommonTools.LogError("curseAsset 정보 파일 에셋이 없습니다.");
			return curse_words;
		}

		foreach (CSVRow row in csv)
		{
			string curse = row["character"];
			// Words are stored lowercased, so matching against them works case-insensitively only
			// if the checked text is lowercased too.
			curse = curse.ToLower();
			curse_words.Add(curse);
		}

		return curse_words;
	}

    public int GetFusionCost(int grade)
    {
        // An unknown grade returns 0, which callers cannot tell apart from a zero cost.
        if (_fusionCostInfo.ContainsKey(grade))
            return _fusionCostInfo[grade];
        return 0;
    }

    // 컨텐츠 해금 정보 로드
    public IEnumerator LoadUnlockMenuInfoDB()
    {
        CSVObject csv = LoadCSVObject("UnlockMenu.txt");
        if (csv == null)
        {
            CommonTools.LogError("unlockMenu 정보 파일 에셋이 없습니다.");
            yield break;
        }

        foreach (CSVRow row in csv)
        {
            UnlockMenuInfo info = new UnlockMenuInfo();

            info.contents_code = row["contents_code"];
            info.user_level = Convert.ToInt32(row["user_level"]);
            info.tutorial_id = Convert.ToInt32(row["tutorial_id"]);
            info.message_box_text = row["message_box_text"];
            info.shortcut_scene = row["shortcut_scene"];
			info.contents_name = row["contents_name"];
            // Any nonzero value turns the new mark on.
            info.new_mark = Convert.ToInt32(row["new_mark"]) == 0 ? false : true;
            // The column holds semicolon-separated ids: "101;102" gives the list [101, 102]. Every
            // piece must parse as an integer, so an empty cell throws FormatException.
            string[] base_ids = row["pve_base_id"].Split(';');
            foreach (string id in base_ids)
            {
                info.pve_base_id_list.Add(Convert.ToInt32(id));
            }
            // Only the first id is copied into pve_base_id, and GetUnlockMenuInfoByBaseID compares
            // against that single value.
            if (info.pve_base_id_list.Count > 0)
                info.pve_base_id = info.pve_base_id_list[0];

            // Keyed by contents_code through Add, so a repeated code throws.
            _unlockMenuInfo.Add(info.contents_code, info);
        }
    }

    // 베이스 id로 해금정보 찾기
    public UnlockMenuInfo GetUnlockMenuInfoByBaseID(int base_id)
    {
        // Linear scan that matches only each entry's first base id. If several entries share it,
        // the first one enumerated wins; no match gives null.
        foreach (var item in _unlockMenuInfo)
        {
            if (item.Value.pve_base_id == base_id)
                return item.Value;
        }
        return null;
    }

    // 튜토리얼 id로 해금정보 찾기
    public UnlockMenuInfo GetUnlockMenuInfoByTutorialID(int tutorial_id)
    {
        // When several menus share a tutorial id, the first one enumerated is returned.
        foreach (var item in _unlockMenuInfo)
        {
            if (item.Value.tutorial_id == tutorial_id)
                return item.Value;
        }
        return null;
    }

    // 컨텐츠코드로 해금정보 찾기
    public UnlockMenuInfo GetUnlockInfoByContentsCode(string contents_code)
    {
        // Compares each entry's contents_code field and returns null when none matches.
        foreach (var item in _unlockMenuInfo)
        {
            if (item.Value.contents_code == contents_code)
                return item.Value;
        }
        return null;
    }

    // 유저 레벨로 해금정보 찾기
    public UnlockMenuInfo GetUnlockInfoByUserLevel(int user_level)
    {
        foreach (var item in _unlockMenuInfo)
        {
            // Matches the exact level only, not levels at or below it. A level that unlocks
            // nothing returns null, and if several menus share a level only one is returned.
            if (item.Value.user_level == user_level)
                return item.Value;
        }
        return null;
    }

    // 로딩 팁 로드
    public IEnumerator LoadLoadingTipDB()
    {
        CSVObject csv = LoadCSVObject("LoadingTip.txt");
        if (csv == null)
        {
            CommonTools.LogError("loadingTip 정보 파일 에셋이 없습니다.");
            yield break;
        }

        foreach (CSVRow row in csv)
        {
            LoadingTip tip = new LoadingTip();
            tip.text = row["text"];
            // Tips are appended in file order.
            _loadingTips.Add(tip);
        }
    }

    public List<LoadingTip> GetLoadingTipList()
    {
        // Returns the stored list itself, so changes made by a caller affect every later reader.
        return _loadingTips;
    }

    // 무기 판매 비용 정보 로드
    public IEnumerator LoadWeaponSellDB()
    {
        CSVObject csv = LoadCSVObject("WeaponSell.txt");
        if (csv == null)
        {
            CommonTools.LogError("weaponSell 정보 파일 에셋이 없습니다.");
            yield break;
        }

        foreach (CSVRow row in csv)
        {
            // Same layout as the strength cost table: one row per strength grade and five grade
            // columns, indexed 0 to 4.
            int strengthGrade = System.Convert.ToInt32(row["strength_grade"]);
            List<int> grade = new List<int>();
            grade.Add(System.Convert.ToInt32(row["grade_0"]));
            grade.Add(System.Convert.ToInt32(row["grade_1"]));
            grade.Add(System.Convert.ToInt32(row["grade_2"]));
            grade.Add(System.Convert.ToInt32(row["grade_3"]));
            grade.Add(System.Convert.ToInt32(row["grade_4"]));
            _weaponsellInfo.Add(strengthGrade, grade);
        }
    }

    public int GetWeaponSellPrice(int strengthGrade, int grade)
    {
        int sell_price = 0;
        if (_weaponsellInfo.ContainsKey(strengthGrade))
            sell_price = _weaponsellInfo[strengthGrade][grade];
        return sell_price;
    }

    // 캐릭터 판매 비용 정보 로드
    public IEnumerator LoadCharacterSellDB()
    {
        CSVObject csv = LoadCSVObject("CharacterSell.txt");
        if (csv == null)
        {
            CommonTools.LogError("characterSell 정보 파일 에셋이 없습니다.");
            yield break;
        }

        
        foreach (CSVRow row in csv)
        {
            int strengthGrade = System.Convert.ToInt32(row["strength_grade"]);
            List<CharacterSalePrice> grade = new List<CharacterSalePrice>();
            // Six grades, 0 to 5. Each price is built from the raw text of the price cell and its
            // honor point cell.
            grade.Add(new CharacterSalePrice(row["grade_0"], row["grade_0_honorpoint"]));
            grade.Add(new CharacterSalePrice(row["grade_1"], row["grade_1_honorpoint"]));
            grade.Add(new CharacterSalePrice(row["grade_2"], row["grade_2_honorpoint"]));
            grade.Add(new CharacterSalePrice(row["grade_3"], row["grade_3_honorpoint"]));
            grade.Add(new CharacterSalePrice(row["grade_4"], row["grade_4_honorpoint"]));
            grade.Add(new CharacterSalePrice(row["grade_5"], row["grade_5_honorpoint"]));

            List<CharacterSalePrice> goldGrade = new List<CharacterSalePrice>();
            // The gold variant reads its own price columns but reuses the normal
            // grade_N_honorpoint cells, so both variants carry the same honor points.
            goldGrade.Add(new CharacterSalePrice(row["goldfairy_grade_0"], row["grade_0_honorpoint"]));
            goldGrade.Add(new CharacterSalePrice(row["goldfairy_grade_1"], row["grade_1_honorpoint"]));
            goldGrade.Add(new CharacterSalePrice(row["goldfairy_grade_2"], row["grade_2_honorpoint"]));
            goldGrade.Add(new CharacterSalePrice(row["goldfairy_grade_3"], row["grade_3_honorpoint"]));
            goldGrade.Add(new CharacterSalePrice(row["goldfairy_grade_4"], row["grade_4_honorpoint"]));
            goldGrade.Add(new CharacterSalePrice(row["goldfairy_grade_5"], row["grade_5_honorpoint"]));

            // Both tables are filled from the same row under the same strength grade, so they
            // always hold the same keys.
            _sellcharacterInfo.Add(strengthGrade, grade);
            _sellGoldCharacterInfo.Add(strengthGrade, goldGrade);
        }
    }

    public CharacterSalePrice GetCharacterSellPrice(int strengthGrade, int grade, bool isGold)
    {
        if(!isGold)
        {
            if(_sellcharacterInfo.ContainsKey(strengthGrade))
                return _sellcharacterInfo[strengthGrade][grade];
        }
        else
        {
            if(_sellGoldCharacterInfo.ContainsKey(strengthGrade))
                return _sellGoldCharacterInfo[strengthGrade][grade];
        }
        
        // An unknown strength grade returns a new zero price instead of null; a grade outside 0 to
        // 5 throws before reaching here.
        return new CharacterSalePrice(0, 0);
    }

    public IEnumerator LoadCharacterWeaponDiscoverDB() {
        CSVObject csv = LoadCSVObject("CharacterWeaponDiscover.txt");
        if (csv == null) {
            CommonTools.LogError("characterWeaponDiscoverAsset 정보 파일 에셋이 없습니다.");
            yield break;
        }

        foreach (CSVRow row in csv) {
            int id = Convert.ToInt32(row["id"]);
            int type = Convert.ToInt32(row["type"]);
            int contents_type = Convert.ToInt32(row["contents_type"]);
            int shortcut_value = Convert.ToInt32(row["shortcut_value"]);
            DiscoverTbl discover_info = new DiscoverTbl(id, type, contents_type, shortcut_value, true);
            // The same shortcut_value is looked up both as a region base id and as a dungeon id.
            // These lookups only find entries that were already loaded.
            GamePvERegion pveRegionInfo = GameDB.instance.GetRegionByBaseID(shortcut_value);
            DungeonInfo dungeonInfo = GameDB.instance.GetDungeonInfo(shortcut_value);

            // Composite key of all four fields: id 12, type 1, contents 2 and shortcut 3005 give
            // "12_1_2_3005". Identical rows collapse into one entry.
            string key_string = string.Format("{0}_{1}_{2}_{3}", discover_info.id, discover_info.type, discover_info.contents_type, discover_info.shortcut_value);

            // Rows with shortcut 0 are always kept. Otherwise a matching region decides and the
            // dungeon is not consulted. Rows whose target has worldmap_unlock 0, or that match
            // neither a region nor a dungeon, are dropped.
            if(shortcut_value == 0) {
                _characterDiscoverDic[key_string] = discover_info;
            } else if(pveRegionInfo != null) {
                if (pveRegionInfo.worldmap_unlock != 0)
                    _characterDiscoverDic[key_string] = discover_info;
            } else if (dungeonInfo != null) {
                if (dungeonInfo.worldmap_unlock != 0)
                    _characterDiscoverDic[key_string] = discover_info;
            }
        }
    }

    public List<DiscoverTbl> GetCharacterWeaponDiscover() {
        // Returns a copy in dictionary enumeration order.
        return new List<DiscoverTbl>(_characterDiscoverDic.Values);
    }

    //데일리퀘스트 DB
    public IEnumerator LoadDailyQuestDB()
    {
        CSVObject csv = LoadCSVObject("DailyQuest.txt");
        if (csv == null)
        {
            CommonTools.LogError("dailyQuest 정보 파일 에셋이 없습니다.");
            yield break;
        }

        foreach (CSVRow row in csv)
        {
            DailyQuestInfo qi = new DailyQuestInfo();
            qi.quest_id = Convert.ToInt32(row["quest_id"]);
            qi.quest_name = Convert.ToString(row["name"]);
            qi.quest_desc = Convert.ToString(row["desc"]);
            qi.quest_icon = Convert.ToString(row["quest_icon"]);
            qi.quest_status = Convert.ToInt32(row["quest_status"]);
            qi.reward_type = Convert.ToInt32(row["reward_type"]);
            qi.reward_value = Convert.ToInt32(row["reward_value"]);
            qi.condition_count = Convert.ToInt32(row["condition_count"]);
            qi.contents_code = Convert.ToString(row["contents_code"]);
            // The "on" column is optional; when the table lacks it, every quest counts as enabled.
            if (row.ContainsKey("on"))
            {
                qi.on = Convert.ToInt32(row["on"]);
            }
            else
            {
                qi.on = 1;
            }

            // Disabled quests are never stored, so GetDailyQuestInfo returns null for them.
            if(qi.on == 0)
            {
                continue;
            }

            // Add throws if two enabled rows share a quest_id.
            _dailyQuestInfos.Add(qi.quest_id, qi);
        }
        CommonTools.Log("LoadDailyQuest Complete: " + _dailyQuestInfos.Count);
    }

    public DailyQuestInfo GetDailyQuestInfo(int quest_id)
    {
        return _dailyQuestInfos.ContainsKey(quest_id) ? _dailyQuestInfos[quest_id] : null;
    }

    public List<DailyQuestInfo> GetDailyQuestList()
    {
        return new List<DailyQuestInfo>(_dailyQuestInfos.Values);
    }
    
    // PVP베이스맵 DB
    public IEnumerator LoadPVPUserBaseMapDB()
    {
        CSVObject csv = LoadCSVObject ( "PvPUserBaseMapInfo.txt" );
        if ( csv == null )
        {
            CommonTools.LogError ( "PvPUserBaseMapInfo 정보 파일 에셋이 없습니다." );
            yield break;
        }

        foreach ( CSVRow row in csv )
        {
            PVPUserBaseMapInfo pbm = new PVPUserBaseMapInfo ();
            pbm.id          = Convert.ToInt32 ( row [ "id" ] );
            pbm.name        = Convert.ToString ( row [ "name" ] );
            pbm.desc        = Convert.ToString ( row [ "desc" ] );
            pbm.image       = Convert.ToString ( row [ "image" ] );
            pbm.map_id      = Convert.ToInt32 ( row [ "map_id" ] );
            pbm.limit_lv    = Convert.ToInt32 ( row [ "limit_lv" ]);
            _PVPUserBaseMapInfos.Add ( pbm.id, pbm );
        }
        CommonTools.Log ( "LoadPVPUserBaseMapDB Complete: " + _PVPUserBaseMapInfos.Count );
    }

    public PVPUserBaseMapInfo GetPVPUserBaseMapInfo ( int id )
    {
        // Returns null for an unknown map id.
        if ( _PVPUserBaseMapInfos.ContainsKey ( id ) )
            return _PVPUserBaseMapInfos [ id ];
        return null;
    }

    public Dictionary < int, PVPUserBaseMapInfo > GetPVPUserBaseMapInfos ()
    {
        // Returns the stored dictionary itself; callers that modify it change the shared table.
        return _PVPUserBaseMapInfos;
    }

    //빅보스DB
    public IEnumerator LoadGiantBossInfoDB()
    {
        CSVObject csv = LoadCSVObject("GiantBossInfo.txt");
        if (csv == null)
        {
            CommonTools.LogError("giantBossInfoAsset 정보 파일 에셋이 없습니다.");
            yield break;
        }

        foreach (CSVRow row in csv)
        {
            BigBossInfo info = new BigBossInfo();
            info.giant_boss_id = Convert.ToInt32(row["giant_boss_srl"]);
            info.boss_type = Convert.ToInt32(row["boss_type"]);

            info.name = Convert.ToString(row["name"]);
            info.story = Convert.ToString(row["story"]);
            info.prefab = Convert.ToString(row["prefab"]);
            info.hp = Convert.ToInt32(row["hp"]);
            info.defense = Convert.ToInt32(row["defense"]);
            info.pattern_change_hp = Convert.ToInt32(row["pattern_change_hp"]);
            // Column suffixes run 1 to 4 while array slots run 0 to 3: at i = 0, function_1_1 goes
            // into function_1[0]. These arrays are filled but not created here, so BigBossInfo
            // must already give them at least four slots.
            for (int i = 0; i < 4; i++)
            {
                string func1 = "function_1_" + (i + 1).ToString();
                string funcval1 = "function_value_1_" + (i + 1).ToString();
                string func2 = "function_2_" + (i + 1).ToString();
                string funcval2 = "function_value_2_" + (i + 1).ToString();

                info.function_1[i] = Convert.ToString(row[func1]);
                info.function_value_1[i] = Convert.ToString(row[funcval1]);
                info.function_2[i] = Convert.ToString(row[func2]);
                info.function_value_2[i] = Convert.ToString(row[funcval2]);
            }
            // This array, unlike the others, is allocated here, replacing any array BigBossInfo
            // already held.
            info.parts_dmg_ratio = new float[4];
            info.parts_dmg_ratio[0] = Convert.ToSingle(row["parts_dmg_ratio_1"]);
            info.parts_dmg_ratio[1] = Convert.ToSingle(row["parts_dmg_ratio_2"]);
            info.parts_dmg_ratio[2] = Convert.ToSingle(row["parts_dmg_ratio_3"]);
            info.parts_dmg_ratio[3] = Convert.ToSingle(row["parts_dmg_ratio_4"]);

            for (int i = 0; i < 4; i++)
            {
                string p1 = "power_1_" + (i + 1).ToString();
                string p2 = "power_2_" + (i + 1).ToString();
                // power_1 and power_2 are filled into existing arrays the same way, suffix i + 1
                // into slot i.
                info.power_1[i] = Convert.ToInt32(row[p1]);
                info.power_2[i] = Convert.ToInt32(row[p2]);
            }
            info.desc = Convert.ToString(row["desc"]);
            info.sprite_name = Convert.ToString(row["sprite_name"]);
            info.illust_name = Convert.ToString(row["illust_name"]);
            info.fullsize_illust_name = Convert.ToString(row["fullsize_illust_name"]);
            info.icon_name = Convert.ToString(row["icon_name"]);
            info.battle_id = Convert.ToInt32(row["battle_id"]);
            info.race = (CharacterRace)Convert.ToInt32(row["race"]);
            // Keyed by giant_boss_srl through Add, so each boss id may appear in only one row.
            _bigBossInfos.Add(info.giant_boss_id, info);
        }

        CommonTools.Log("LoadGiantBossInfoDB Complete: " + _bigBossInfos.Count);
    }
    public BigBossInfo GetGiantBossInfo(int id)
    {
        return _bigBossInfos.ContainsKey(id) ? _bigBossInfos[id] : null;
    }

    // 보스 패턴. (돌림판)
    public IEnumerator LoadRaidBossPatternDB()
    {
        CSVObject csv = LoadCSVObject("BossPattern.txt");
        if (csv == null)
        {
            CommonTools.LogError("raidBossPatternAsset 정보 파일 에셋이 없습니다.");
            yield break;
        }

        foreach (CSVRow row in csv)
        {
            RaidBossPattern pattern = new RaidBossPattern();
            pattern.giant_boss_id = Convert.ToInt32(row["giant_boss_srl"]);
            pattern.state = Convert.ToString(row["state"]);
            pattern.turn = Convert.ToInt32(row["turn"]);
            // Here the column suffixes start at 0, so the eleven pairs are skill_id_0 to
            // skill_id_10 and skill_probability_0 to skill_probability_10. The pattern's arrays
            // must already hold eleven slots.
            for (int i = 0; i < 11; i++)
            {
                string idstr = "skill_id_" + i.ToString();
                string probstr = "skill_probability_" + i.ToString();
                pattern.skill_id[i] = Convert.ToInt32(row[idstr]);
                pattern.skill_probability[i] = Convert.ToInt32(row[probstr]);
            }
            // Kept as a flat list, because one boss and state can have several rows, one for each
            // turn.
            _raidBossPattern.Add(pattern);
        }
    }

    // 보스 패턴 검색
    public RaidBossPattern GetRaidBossPattern(long id, string state, int turn)
    {
        List<RaidBossPattern> results = new List<RaidBossPattern>();

        // id, state 로 찾고
        foreach (var item in _raidBossPattern)
        {
            // Collects every pattern for this boss in this state; the long id is compared with the
            // int giant_boss_id after widening.
            if (item.giant_boss_id == id && item.state == state)
                results.Add(item);
        }

        // 턴이 범위를 벗어나면 재설정(마지막 턴으로)
        if (turn > results.Count)
            turn = results.Count;

        // 나온 결과중에서 턴으로 찾기
        foreach (var item in results)
        {
            // A turn of 0 or below is not clamped and finds nothing unless a row uses that turn
            // number. With no matches the count is 0, the loop is empty and the result is null.
            if (item.turn == turn)
                return item;
        }

        return null;
    }

    // 보스 스킬
    public IEnumerator LoadRaidBossSkillDB()
    {
        CSVObject csv = LoadCSVObject("BossSkill.txt");
        if (csv == null)
        {
            CommonTools.LogError("raidBossSkillAsset 정보 파일 에셋이 없습니다.");
            yield break;
        }

        foreach (CSVRow row in csv)
        {
            RaidBossSkill skill = new RaidBossSkill();
            // The skill id serves only as the dictionary key and is not stored on the skill
            // object.
            int id = Convert.ToInt32(row["bossskill_id"]);
            skill.giant_boss_id = Convert.ToInt32(row["giant_boss_srl"]);
            skill.prefunction = Convert.ToString(row["prefunction"]);
            skill.function = Convert.ToString(row["function"]);
            skill.attackfunction = Convert.ToString(row["attack_function"]);
            skill.name = Convert.ToString(row["name"]);
            skill.description = Convert.ToString(row["description"]);
            skill.turn = Convert.ToInt32(row["turn"]);
            skill.target = Convert.ToInt32(row["target"]);
            // The parameter array is filled but not created here, so RaidBossSkill must give it at
            // least six slots; parameter_1 goes to slot 0.
            skill.parameter[0] = Convert.ToInt32(row["parameter_1"]);
            skill.parameter[1] = Convert.ToInt32(row["parameter_2"]);
            skill.parameter[2] = Convert.ToInt32(row["parameter_3"]);
            skill.parameter[3] = Convert.ToInt32(row["parameter_4"]);
            skill.parameter[4] = Convert.ToInt32(row["parameter_5"]);
            skill.parameter[5] = Convert.ToInt32(row["parameter_6"]);

            // Add throws if two rows share a bossskill_id.
            _raidBossSkills.Add(id, skill);
        }
    }

    public RaidBossSkill GetRaidBossSkill(int id)
    {
        return _raidBossSkills.ContainsKey(id) ? _raidBossSkills[id] : null;
    }

    public List<RaidBossSkill> GetRaidBossSkills()
    {
        // Returns a copy of all skills across all bosses in dictionary enumeration order.
        return new List<RaidBossSkill>(_raidBossSkills.Values);
    }
    #endregion
    #endregion
}
