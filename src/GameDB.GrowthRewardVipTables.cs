/*
 * Reads game-design tables from CSV text assets through LoadCSVObject and turns each row into a
 * typed info object held in a field of GameDB, so gameplay code can look values up by id, level,
 * key, rank or scene. Each Load method parses every row and adds it to its own dictionary or list.
 * The matching Get method only reads that collection, so it finds nothing until the loader has
 * run. Most loaders are IEnumerators with no yield return, so all the parsing happens on the first
 * step of the coroutine. A missing asset is logged and the table is left empty. A few getters also
 * read UserDB or settings such as vipEnabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class GameDB : MonoBehaviour
{
    //-------------------------------------------------------------------
    // load battle setup information
    //-------------------------------------------------------------------
    public IEnumerator LoadBattleSetupInfoDB()
    {
        // LoadCSVObject returns null when the asset is missing or unreadable; every loader in this
        // class logs that case and stops before touching its table.
        CSVObject csv = LoadCSVObject("BattleSetupInfo.txt");
        if ( csv == null )
        {
            CommonTools.LogError("battleSetupInfoAsset 정보 파일 에셋이 없습니다.");
            yield break;
        }
        // Each column is converted without a fallback, so a non-numeric cell makes Convert.ToInt32
        // throw and ends the coroutine partway, with the earlier rows already stored.
        foreach (CSVRow row in csv)
        {
            BattleSetupInfo info = new BattleSetupInfo();
            info.game_mode = Convert.ToInt32(row["game_mode"]);
            info.battle_id = Convert.ToInt32(row["battle_id"]);
            info.map_id = Convert.ToInt32(row["map_id"]);
            info.name = row["name"];
            info.desc = row["desc"];
            info.tip = row["tip"];
            info.enemy_turn_point = Convert.ToInt32(row["enemy_turn_point"]);
            info.ap = Convert.ToInt32(row["ap"]);
            info.turn_limit = Convert.ToInt32(row["turn_limit"]);
            info.turnover_win_team = Convert.ToInt32(row["turnover_win_team"]);
            // The comparison is exact and case-sensitive: only the text True gives true, so
            // "true", "1" or an empty cell all give false.
            info.user_win_allkill = (row["user_win_allkill"] == "True") ? true : false;
            info.user_win_destroy_base = (row["user_win_destroy_base"] == "True") ? true : false;
            info.com_win_allkill = (row["com_win_allkill"] == "True") ? true : false;
            info.com_win_kill_leader = (row["com_win_kill_leader"] == "True") ? true : false;
            info.com_win_destroy_base = (row["com_win_destroy_base"] == "True") ? true : false;
            info.leader_index = Convert.ToInt32(row["leader_index"]);
            // The battle field giant_boss_id is filled from the giant_boss_srl column; the field
            // name and the column name differ here.
            info.giant_boss_id = Convert.ToInt32(row["giant_boss_srl"]);
            info.win_condition_text = row["win_condition_text"];
            info.map_feature_id = Convert.ToInt32(row["map_feature_id"]);
            // Spawn columns are found by probing spawn0_object_srl, spawn1_object_srl and so on
            // until the first index with no such column. For example, spawn0..spawn2 holding 12, 0
            // and 7 give spawn_object_srl = [12, 7], because ids of zero or less are skipped.
            int index = 0;
            bool containKey = row.ContainsKey(string.Format("spawn{0}_object_srl", index));
            while(containKey)
            {
                int objectId = Convert.ToInt32(row[string.Format("spawn{0}_object_srl", index)]);
                if (objectId > 0)
                {
                    info.spawn_object_srl.Add(objectId);
                }
                ++index;
                containKey = row.ContainsKey(string.Format("spawn{0}_object_srl", index));
            }

            // Enum.Parse needs the cell to match an AIAggression member name exactly, case
            // included, or to be a number; any other text throws.
            info.ai_aggression = (AIAggression)System.Enum.Parse(typeof(AIAggression), row["ai_aggression"]);
            info.ai_power = Convert.ToInt32(row["ai_power"]);
            info.bg_image = row["bg_image"];

            // Rows are keyed by battle_id, so each battle_id is meant to appear once in the file.
            _battleSetupInfo.Add(info.battle_id, info);
        }
    }

    /// <summary>
    /// Returns null for an id that was not loaded, so callers must check the result.
    /// </summary>
    public BattleSetupInfo GetBattleSetupInfo(int id)
    {
        if(_battleSetupInfo.ContainsKey(id))
            return _battleSetupInfo[id];

        return null;
    }

    //-------------------------------------------------------------------
    // load character strength information
    //-------------------------------------------------------------------
    IEnumerator LoadCharacterStrengthInfoDB()
    {
        CSVObject csv = LoadCSVObject("CharacterStrength.txt");
        if ( csv == null )
        {
            CommonTools.LogError( "characterStrengthAsset 정보 파일 에셋이 없습니다." );
            yield break;
        }
        foreach (CSVRow row in csv)
        {
            CharacterStrengthInfo info = new CharacterStrengthInfo();
            info.strength_grade = Convert.ToInt32(row["strength_grade"]);
            info.grade = Convert.ToInt32(row["grade"]);
            info.cost = Convert.ToInt32(row["cost"]);
            // The six slots of each material array follow the column order knight, archer,
            // heavyarmor, wizard, blackwizard, healer, so index 0 is the knight material and index
            // 5 the healer material.
            info.material_1[0] = Convert.ToInt32(row["material_1_knight_id"]);
            info.material_1[1] = Convert.ToInt32(row["material_1_archer_id"]);
            info.material_1[2] = Convert.ToInt32(row["material_1_heavyarmor_id"]);
            info.material_1[3] = Convert.ToInt32(row["material_1_wizard_id"]);
            info.material_1[4] = Convert.ToInt32(row["material_1_blackwizard_id"]);
            info.material_1[5] = Convert.ToInt32(row["material_1_healer_id"]);
            info.material_1_count = Convert.ToInt32(row["material_1_count"]);
            info.material_2[0] = Convert.ToInt32(row["material_2_knight_id"]);
            info.material_2[1] = Convert.ToInt32(row["material_2_archer_id"]);
            info.material_2[2] = Convert.ToInt32(row["material_2_heavyarmor_id"]);
            info.material_2[3] = Convert.ToInt32(row["material_2_wizard_id"]);
            info.material_2[4] = Convert.ToInt32(row["material_2_blackwizard_id"]);
            info.material_2[5] = Convert.ToInt32(row["material_2_healer_id"]);
            info.material_2_count = Convert.ToInt32(row["material_2_count"]);
            info.material_3[0] = Convert.ToInt32(row["material_3_knight_id"]);
            info.material_3[1] = Convert.ToInt32(row["material_3_archer_id"]);
            info.material_3[2] = Convert.ToInt32(row["material_3_heavyarmor_id"]);
            info.material_3[3] = Convert.ToInt32(row["material_3_wizard_id"]);
            info.material_3[4] = Convert.ToInt32(row["material_3_blackwizard_id"]);
            info.material_3[5] = Convert.ToInt32(row["material_3_healer_id"]);
            info.material_3_count = Convert.ToInt32(row["material_3_count"]);

            // One row per strength_grade; the lookup below returns null for grades not in the
            // file.
            _characterStrengthInfo.Add(info.strength_grade, info);
        }
    }

    public CharacterStrengthInfo GetCharacterStrengthInfo( int strengthGrade )
    {
        if(_characterStrengthInfo.ContainsKey(strengthGrade))
            return _characterStrengthInfo[strengthGrade];

        return null;
    }

    //-------------------------------------------------------------------
    // load character evolution information
    //-------------------------------------------------------------------
    IEnumerator LoadCharacterEvolutionInfoDB()
    {
        CSVObject csv = LoadCSVObject("CharacterEvolve.txt");
        if ( csv == null )
        {
            CommonTools.LogError( "characterEvolutionAsset 정보 파일 에셋이 없습니다." );
            yield break;
        }
        foreach (CSVRow row in csv)
        {
            CharacterEvolutionInfo info = new CharacterEvolutionInfo();
            info.character_id = Convert.ToInt32(row["character_id"]);
            info.cost = Convert.ToInt32(row["cost"]);

            // Each evolution row holds three alternative paths, A, B and C. Each path has three
            // material id and count pairs at matching indexes and the result_id the character
            // becomes. All three are stored under the same character_id.
            CharacterEvolutionMaterial a_material = new CharacterEvolutionMaterial();
            a_material.material_id[0] = Convert.ToInt32(row["a_material_id_1"]);
            a_material.material_id[1] = Convert.ToInt32(row["a_material_id_2"]);
            a_material.material_id[2] = Convert.ToInt32(row["a_material_id_3"]);
            a_material.material_count[0] = Convert.ToInt32(row["a_material_count_1"]);
            a_material.material_count[1] = Convert.ToInt32(row["a_material_count_2"]);
            a_material.material_count[2] = Convert.ToInt32(row["a_material_count_3"]);
            a_material.result_id = Convert.ToInt32(row["a_result_id"]);
            info.material.Add(EvolutionType.A, a_material);

            CharacterEvolutionMaterial b_material = new CharacterEvolutionMaterial();
            b_material.material_id[0] = Convert.ToInt32(row["b_material_id_1"]);
            b_material.material_id[1] = Convert.ToInt32(row["b_material_id_2"]);
            b_material.material_id[2] = Convert.ToInt32(row["b_material_id_3"]);
            b_material.material_count[0] = Convert.ToInt32(row["b_material_count_1"]);
            b_material.material_count[1] = Convert.ToInt32(row["b_material_count_2"]);
            b_material.material_count[2] = Convert.ToInt32(row["b_material_count_3"]);
            b_material.result_id = Convert.ToInt32(row["b_result_id"]);
            info.material.Add(EvolutionType.B, b_material);

            CharacterEvolutionMaterial c_material = new CharacterEvolutionMaterial();
            c_material.material_id[0] = Convert.ToInt32(row["c_material_id_1"]);
            c_material.material_id[1] = Convert.ToInt32(row["c_material_id_2"]);
            c_material.material_id[2] = Convert.ToInt32(row["c_material_id_3"]);
            c_material.material_count[0] = Convert.ToInt32(row["c_material_count_1"]);
            c_material.material_count[1] = Convert.ToInt32(row["c_material_count_2"]);
            c_material.material_count[2] = Convert.ToInt32(row["c_material_count_3"]);
            c_material.result_id = Convert.ToInt32(row["c_result_id"]);
            info.material.Add( EvolutionType.C, c_material );

            _characterEvolutionInfo.Add(info.character_id, info);
        }
    }

    public CharacterEvolutionInfo GetCharacterEvolutionInfo( int characterId )
    {
        if(_characterEvolutionInfo.ContainsKey(characterId))
            return _characterEvolutionInfo[characterId];

        return null;
    }

    //-------------------------------------------------------------------
    // load map feature informaion
    //-------------------------------------------------------------------
    IEnumerator LoadMapFeatureInfoDB()
    {
        // count only feeds the completion log at the end of the load.
        int count = 0;
        CSVObject csv = LoadCSVObject("MapFeature.txt");
        if ( csv == null )
        {
            CommonTools.LogError( "map Feature 정보 파일 에셋이 없습니다." );
            yield break;
        }
        foreach (CSVRow row in csv)
        {
            MapFeatureInfo mapFeatureInfo = new MapFeatureInfo();
            // The feature id is only used as the dictionary key; MapFeatureInfo itself is not
            // given this id here.
            int id = Convert.ToInt32(row["mapfeature_id"]);
            mapFeatureInfo.name = row["name"];
            mapFeatureInfo.desc = row["desc"];
            mapFeatureInfo.mapfeature_type = Convert.ToInt32(row["mapfeature_type"]);
            // Two conditions, each a type with an inclusive-looking min and max value, are stored
            // as read; this loader does not check that min is at most max.
            mapFeatureInfo.condition_type1 = Convert.ToInt32(row["condition_type1"]);
            mapFeatureInfo.condition_value_min1 = Convert.ToInt32(row["condition_value_min1"]);
            mapFeatureInfo.condition_value_max1 = Convert.ToInt32(row["condition_value_max1"]);
            mapFeatureInfo.condition_type2 = Convert.ToInt32(row["condition_type2"]);
            mapFeatureInfo.condition_value_min2 = Convert.ToInt32(row["condition_value_min2"]);
            mapFeatureInfo.condition_value_max2 = Convert.ToInt32(row["condition_value_max2"]);
            mapFeatureInfo.buff_type = Convert.ToInt32(row["buff_type"]);
            mapFeatureInfo.buff_value = Convert.ToInt32(row["buff_value"]);
            mapFeatureInfo.turn = Convert.ToInt32(row["turn"]);

            _mapFeatureInfo.Add(id, mapFeatureInfo);
            count++;
        }
        CommonTools.Log("MapFeatureInfoDB Load Complete: " + count);
    }

    public MapFeatureInfo GetMapFeatureInfo(int id)
    {
        if(_mapFeatureInfo.ContainsKey(id))
            return _mapFeatureInfo[id];
        return null;
    }

    //-------------------------------------------------------------------
    // load mission information
    //-------------------------------------------------------------------
    IEnumerator LoadMissionInfoDB()
    {
        int count = 0;
        CSVObject csv = LoadCSVObject("Mission.txt");
        if ( csv == null )
        {
            CommonTools.LogError( "Mission 정보 파일 에셋이 없습니다." );
            yield break;
        }
        foreach (CSVRow row in csv)
        {
            MissionInfo info = new MissionInfo();
            // Like map features, the mission id is kept only as the key of _missionInfo.
            int id = Convert.ToInt32(row["mission_id"]);
            info.desc = row["desc"];
            info.mission_type = Convert.ToInt32(row["mission_type"]);
            info.mission_param = Convert.ToInt32(row["mission_param"]);
            info.mission_value = Convert.ToInt32(row["mission_value"]);

            _missionInfo.Add(id, info);
            count++;
        }
        CommonTools.Log("LoadMissionInfoDB Load Complete: " + count);
    }

    public MissionInfo GetMissionInfo(int id)
    {
        if(_missionInfo.ContainsKey(id))
            return _missionInfo[id];
        return null;
    }

    //-------------------------------------------------------------------
    // load skill strength information
    //-------------------------------------------------------------------
    IEnumerator LoadSkillStrengthInfoDB()
    {
        CSVObject csv = LoadCSVObject("SkillStrength.txt");
        if ( csv == null )
        {
            CommonTools.LogError( "skillStrengthAsset 정보 파일 에셋이 없습니다." );
            yield break;
        }
        foreach (CSVRow row in csv)
        {
            SkillStrengthInfo info = new SkillStrengthInfo();
            info.skill_lv = Convert.ToInt32(row["skill_lv"]);
            // Material grades and costs are stored by rank letter from index 0 (e) up to index 5
            // (s); GetSkillStrengthCost relies on this order when it indexes by skillGrade.
            info.skill_material_grade[0] = Convert.ToInt32(row["skill_e_material_grade"]);
            info.skill_material_grade[1] = Convert.ToInt32(row["skill_d_material_grade"]);
            info.skill_material_grade[2] = Convert.ToInt32(row["skill_c_material_grade"]);
            info.skill_material_grade[3] = Convert.ToInt32(row["skill_b_material_grade"]);
            info.skill_material_grade[4] = Convert.ToInt32(row["skill_a_material_grade"]);
            info.skill_material_grade[5] = Convert.ToInt32(row["skill_s_material_grade"]);
            info.skill_material_cost[0] = Convert.ToInt32(row["skill_e_material_cost"]);
            info.skill_material_cost[1] = Convert.ToInt32(row["skill_d_material_cost"]);
            info.skill_material_cost[2] = Convert.ToInt32(row["skill_c_material_cost"]);
            info.skill_material_cost[3] = Convert.ToInt32(row["skill_b_material_cost"]);
            info.skill_material_cost[4] = Convert.ToInt32(row["skill_a_material_cost"]);
            info.skill_material_cost[5] = Convert.ToInt32(row["skill_s_material_cost"]);
            info.leader_skill_strength_condition = Convert.ToInt32(row["leader_skill_strength_condition"]);
            // skill_1 has its own field, while skills 2 to 4 go into add_skill_strength_condition
            // at indexes 0 to 2.
            info.character_skill_strength_condition = Convert.ToInt32(row["skill_1_strength_condition"]);
            info.add_skill_strength_condition[0] = Convert.ToInt32(row["skill_2_strength_condition"]);
            info.add_skill_strength_condition[1] = Convert.ToInt32(row["skill_3_strength_condition"]);
            info.add_skill_strength_condition[2] = Convert.ToInt32(row["skill_4_strength_condition"]);

            _skillStrengthInfo.Add(info.skill_lv, info);
        }
    }

    public SkillStrengthInfo GetSkillStrengthInfo(int skillLevel)
    {
        // Levels above 30 are clamped to 30, so level 35 reads the row for 30; levels below the
        // first row are not clamped and give null.
        if(skillLevel >= 30) skillLevel = 30;
        if(_skillStrengthInfo.ContainsKey(skillLevel))
            return _skillStrengthInfo[skillLevel];
        return null;
    }
    
    /// <summary>
    /// Returns -1 when no row exists for the (clamped) level, which callers can tell apart from a
    /// real cost of 0. skillGrade is used directly as the array index, 0 for e up to 5 for s.
    /// </summary>
    public int GetSkillStrengthCost(int skillGrade, int skillLevel)
    {
       int cost = 0;
       SkillStrengthInfo workInfo = GetSkillStrengthInfo(skillLevel);
       if(workInfo == null) return -1;
        cost = workInfo.skill_material_cost[skillGrade];
        return cost;
    }

    //-------------------------------------------------------------------
    // load weapon strength information
    //-------------------------------------------------------------------
    IEnumerator LoadWeaponStrengthInfoDB()
    {
        CSVObject csv = LoadCSVObject("WeaponStrength.txt");
        if ( csv == null )
        {
            CommonTools.LogError( "weaponStrengthAsset 정보 파일 에셋이 없습니다." );
            yield break;
        }
        foreach (CSVRow row in csv)
        {
            WeaponStrengthInfo info = new WeaponStrengthInfo();
            info.weapon_id = Convert.ToInt32(row["weapon_id"]);
            info.strength_grade_min = Convert.ToInt32(row["strength_grade_min"]);
            info.strength_grade_max = Convert.ToInt32(row["strength_grade_max"]);
            info.material_id[0] = Convert.ToInt32(row["material_id_1"]);
            info.material_id[1] = Convert.ToInt32(row["material_id_2"]);
            info.material_id[2] = Convert.ToInt32(row["material_id_3"]);
            info.material_count[0] = Convert.ToInt32(row["material_count_1"]);
            info.material_count[1] = Convert.ToInt32(row["material_count_2"]);
            info.material_count[2] = Convert.ToInt32(row["material_count_3"]);
            
            // Several rows can share a weapon_id, each covering a strength_grade range; they are
            // grouped into one list per weapon in file order.
            if (_weaponStrengthInfo.ContainsKey(info.weapon_id))
            {
                _weaponStrengthInfo[info.weapon_id].Add(info);
            }
            else
            {
                List<WeaponStrengthInfo> infoList = new List<WeaponStrengthInfo>();
                infoList.Add(info);
                _weaponStrengthInfo.Add(info.weapon_id, infoList);
            }
        }
    }

    public List<WeaponStrengthInfo> GetWeaponStrengthInfoList(int weaponId)
    {
        if(_weaponStrengthInfo.ContainsKey(weaponId))
            return _weaponStrengthInfo[weaponId];

        return null;
    }

    /// <summary>
    /// Scans that weapon's rows in file order and returns the first whose inclusive range holds
    /// strengthGrade. For example, with rows 1–5 and 6–10, grade 6 fails the first and matches the
    /// second; grade 11 matches none and gives null.
    /// </summary>
    public WeaponStrengthInfo GetWeaponStrengthInfo(int weaponId, int strengthGrade)
    {
        List<WeaponStrengthInfo> infoList = GetWeaponStrengthInfoList(weaponId);
        if (infoList == null) return null;
        
        foreach (WeaponStrengthInfo info in infoList)
        {
            if (strengthGrade >= info.strength_grade_min && strengthGrade <= info.strength_grade_max)
            {
                return info;
            }
        }

        return null;
    }

    //-------------------------------------------------------------------
    // load free reward information
    //-------------------------------------------------------------------
    // 무료로 주는 보상 정보들.
    IEnumerator LoadFreeRewardInfoDB()
    {
        // Rows are keyed by the text column key rather than by a number.
        CSVObject csv = LoadCSVObject("MainmenuReward.txt");
        if ( csv == null )
        {
            CommonTools.LogError( "mainManuRewardAsset 정보 파일 에셋이 없습니다." );
            yield break;
        }
        foreach (CSVRow row in csv)
        {
            FreeRewardInfo info = new FreeRewardInfo();
            info.key = row["key"];
            info.vip = Convert.ToInt32(row["vip"]);
            info.timeType = Convert.ToInt32(row["time_type"]);
            // timeType 1 holds time ranges in time_value: ranges are split on '/' and each range
            // on '~' into start and end. For example, "a~b/c~d" adds two EventTime entries.
            if(info.timeType == 1){
                string timeStr = row["time_value"];
                string[] splitTimes = timeStr.Split('/');
                foreach(string str in splitTimes){
                    string[] times = str.Split('~');
                    // A piece without exactly two parts ends the loop, so that piece and every
                    // range after it are dropped while the earlier ones stay.
                    if(times.Length != 2)
                        break;
                    FreeRewardInfo.EventTime time = new FreeRewardInfo.EventTime(times[0], times[1]);
                    info.eventList.Add(time);
                }
            }else if(info.timeType == 2){
                // timeType 2 holds a single integer in time_value, added to eventList as it is.
                int min = Convert.ToInt32(row["time_value"]);
                info.eventList.Add(min);
            }else{
                // An unknown timeType is only logged; the row still goes on to be stored with an
                // empty eventList.
                CommonTools.LogError("Undefined timetype : " + info.timeType);
            }
            info.rewardType = Convert.ToInt32(row["reward_type"]);
            info.rewardValue = Convert.ToInt32(row["reward_value"]);

            info.title = row["title"];
            info.desc = row["desc"];
            // A repeated key is logged and the later row skipped, so the first row with that key
            // wins.
            if(_freeRewardInfo.ContainsKey(info.key))
            {
                CommonTools.LogError(info.key + " is aleady contains.");
                continue;
            }
            _freeRewardInfo[info.key] = info;
        }
    }

    public FreeRewardInfo GetFreeRewardInfo(string key)
    {
        if (_freeRewardInfo.ContainsKey(key))
        {
            return _freeRewardInfo[key];
        }
        return null;
    }

    /// <summary>
    /// Builds a new list from the dictionary values each call, so callers may reorder or trim it
    /// without changing the table; the FreeRewardInfo objects themselves are shared. A null
    /// dictionary gives an empty list, not null.
    /// </summary>
    public List<FreeRewardInfo> GetFreeRewardList()
    {
        if(_freeRewardInfo == null)
        {
            return new List<FreeRewardInfo>();    
        }
        List<FreeRewardInfo> list = new List<FreeRewardInfo>(_freeRewardInfo.Values);
        return list;
    }
    #region MonthlyCard
    IEnumerator LoadMonthlyFixedAmountInfoDB()
    {
        CSVObject csv = LoadCSVObject("MonthCard.txt");
        if ( csv == null )
        {
            CommonTools.LogError( "monthlyFixedAmountAsset 정보 파일 에셋이 없습니다." );
            yield break;
        }
        foreach (CSVRow row in csv)
        {
            MonthlyFixedAmount info = new MonthlyFixedAmount();
            info.id = Convert.ToInt32(row["id"]);
            info.immediate_reward_crystal = Convert.ToInt32(row["immediate_reward_crystal"]);
            info.daily_reward_crystal = Convert.ToInt32(row["daily_reward_crystal"]);
            info.add_reward_crystal = Convert.ToInt32(row["add_reward_crystal"]);
            info.special_reward_type = Convert.ToInt32(row["special_reward_type"]);
            info.special_reward_value = Convert.ToInt32(row["special_reward_value"]);
            info.special_reward_count = Convert.ToInt32(row["special_reward_count"]);
            info.special_accumulate_count = Convert.ToInt32(row["special_accumulate_count"]);            
            // Monthly card rows are keyed by id; GetMonthlyFixedAmountInfo returns null for ids
            // not in the file.
            _monthlyFixedAmountInnfo.Add(info.id, info);
        }
    }

    public MonthlyFixedAmount GetMonthlyFixedAmountInfo( int id )
    {
        if(_monthlyFixedAmountInnfo.ContainsKey(id))
            return _monthlyFixedAmountInnfo[id];

        return null;
    }
    #endregion

#region introDesc
    /// <summary>
    /// Returns the live list, so callers see later loads and clears.
    /// </summary>
    public List<IntroDesc> GetIntroDesc()
    {
        return introDescs;
    }
    public void ClearIntroDesc()
    {
        introDescs.Clear();
    }
    /// <summary>
    /// Runs synchronously rather than as a coroutine, and keeps only rows whose scene_name equals
    /// the scene loaded at the time of the call. Results are appended to introDescs, so calling it
    /// twice without ClearIntroDesc adds the captions again.
    /// </summary>
    public void LoadIntroCaptionInfoDB()
    {
        CSVObject csv = LoadCSVObject("IntroCaption.txt");
        if ( csv == null )
        {
            CommonTools.LogError( "IntroCaption 정보 파일 에셋이 없습니다." );
            return;
        }
        IntroDesc introDesc = new IntroDesc();
        foreach (CSVRow row in csv)
        {
            introDesc.scene_name = row["scene_name"];
            if (introDesc.scene_name == UnityEngine.Application.loadedLevelName)
            {
                // float.Parse follows the current culture's number format, so start_time and
                // end_time must be written in that format.
                introDesc.start_time = float.Parse(row["start_time"]);
                introDesc.end_time = float.Parse(row["end_time"]);
                introDesc.text = row["Text"];
                introDescs.Add(introDesc);
            }
        }
    }

#endregion
    public IEnumerator LoadGuildEmblemInfoDB()
    {
        CSVObject csv = LoadCSVObject("GuildEmblem.txt");
        if ( csv == null )
        {
            CommonTools.LogError( "GuildEmblemAsset 정보 파일 에셋이 없습니다." );
            yield break;
        }
        foreach (CSVRow row in csv)
        {
            GuildEmblemInfo info = new GuildEmblemInfo();
            info.index = Convert.ToInt32(row["index"]);
            info.icon_file_name = row["iconfilename"];
            info.condition = Convert.ToInt32(row["condition"]);
            info.value = float.Parse(row["value"]);
            // Emblems are keyed by their index column, and the getter below returns null for an
            // index that is absent.
            _guildEmblemInfo.Add(info.index, info);
        }
    }

    public GuildEmblemInfo GetGuildEmblemInfo(int index)
    {
        if (_guildEmblemInfo.ContainsKey(index))
        {
            return _guildEmblemInfo[index];
        }
        return null;
    }

    public IEnumerator LoadGuildRankRewardDB()
    {
        CSVObject csv = LoadCSVObject("GuildRankingReward.txt");
        if ( csv == null )
        {
            CommonTools.LogError( "GuildRankingRewardAsset 정보 파일 에셋이 없습니다." );
            yield break;
        }
        foreach (CSVRow row in csv)
        {
            GuildRankRewardInfo info = new GuildRankRewardInfo();
            info.name = row["name"];
            info.crystal = Convert.ToInt32(row["crystal"]);
            info.guild_point = Convert.ToInt32(row["guildpoint"]);
            // Guild rank rewards are kept as a plain list in file order, without a key;
            // GetGuildRankRewardList hands out that same list.
            _guildRankRewardList.Add(info);
        }
    }

    public List<GuildRankRewardInfo> GetGuildRankRewardList()
    {
        return _guildRankRewardList;
    }

    public IEnumerator LoadArenaRewardDB()
    {
        CSVObject csv = LoadCSVObject("ArenaReward.txt");
        if ( csv == null )
        {
            CommonTools.LogError( "ArenaReward 정보 파일 에셋이 없습니다." );
            yield break;
        }
        foreach (CSVRow row in csv)
        {
            ArenaRewardInfo info = new ArenaRewardInfo();
            info.name = row["name"];
            info.rank_value_min = Convert.ToInt32(row["rank_value_min"]);
            info.rank_value_max = Convert.ToInt32(row["rank_value_max"]);
            // Each arena reward row carries three reward slots read from columns suffixed _0, _1
            // and _2, with type, value and count at the same index.
            for(int i = 0; i < 3; ++i)
            {
                info.reward_type[i] = Convert.ToInt32(row["reward_type_" + i]);
                info.reward_value[i] = Convert.ToInt32(row["reward_value_" + i]);
                info.reward_count[i] = Convert.ToInt32(row["reward_count_" + i]);
            }
            _arenaRewardList.Add(info);
        }
    }

    public List<ArenaRewardInfo> GetArenaRewardList()
    {
        return _arenaRewardList;
    }

    /// <summary>
    /// Uses the rank stored in UserDB's arena info and returns null when the user has no arena info
    /// yet.
    /// </summary>
    public ArenaRewardInfo GetArenaReward()
    {
        if (UserDB.instance.arenaUserInfo == null)
        {
            return null;
        }
        int rank = UserDB.instance.arenaUserInfo.rank;
        return GetArenaReward(rank);
    }

    /// <summary>
    /// Even with an explicit rank this returns null while UserDB has no arena info. Otherwise it
    /// returns the first row in file order whose inclusive min–max range holds rank.
    /// </summary>
    public ArenaRewardInfo GetArenaReward(int rank)
    {
        if (UserDB.instance.arenaUserInfo == null)
        {
            return null;
        }
        foreach (ArenaRewardInfo workInfo in _arenaRewardList)
        {
            // && binds tighter than ||, so a row with rank_value_max of -1 matches any rank. For
            // example, with rows 1–10 and 11 to -1, rank 50 skips the first and takes the second.
            // Such a row placed first would be returned for every rank.
            if (workInfo.rank_value_min <= rank && rank <= workInfo.rank_value_max ||
                workInfo.rank_value_max == -1)
            {                    
                return workInfo;
            }
        }
        return null;
    }
    
    public IEnumerator LoadGameUIOnOffDB()
    {
        CSVObject csv = LoadCSVObject("GameUIOnOff.txt");
        if ( csv == null )
        {
            CommonTools.LogError( "GameUIOnOff 정보 파일 에셋이 없습니다." );
            yield break;
        }
        foreach (CSVRow row in csv)
        {
            GameUIOnOffInfo info = new GameUIOnOffInfo();
            info.sceneName = row["scenename"];
            info.startTime = float.Parse(row["starttime"]);
            info.deltaTime = float.Parse(row["deltatime"]);
            info.loopCount = Convert.ToInt32(row["loopcount"]);
            info.parentObject = row["parentobject"];
            info.objectPath = row["objectpath"];
            // Convert.ToBoolean accepts only true or false text, in any letter case, and throws on
            // anything else, unlike the "True" comparisons used for battle setup.
            info.active = Convert.ToBoolean(row["active"]);

            // Entries are grouped per scene name in file order, creating the list the first time a
            // scene appears.
            if(!_gameUIOnOffInfoDic.ContainsKey(info.sceneName))
                _gameUIOnOffInfoDic.Add(info.sceneName, new List<GameUIOnOffInfo>());

            _gameUIOnOffInfoDic[info.sceneName].Add(info);
        }
    }

    /// <summary>
    /// Returns the stored list itself, or null when the table or the scene has no entries.
    /// </summary>
    public List<GameDB.GameUIOnOffInfo> GetGameUIOnOffInfos(string sceneName)
    {
        if(_gameUIOnOffInfoDic == null) return null;

        if(!_gameUIOnOffInfoDic.ContainsKey(sceneName))
            return null;

        return _gameUIOnOffInfoDic[sceneName];
    }

#region Vip
    IEnumerator LoadVipInfoDB()
    {        
        CSVObject csv = LoadCSVObject("VipInfo.txt");
        if ( csv == null )
        {
            CommonTools.LogError( "can't find or parse VipInfo.txt" );
            yield break;
        }
        // The list is rebuilt from scratch on each load and then indexed by vip_level, not filled
        // in row order.
        vipLevelInfoList.Clear();

        // Capacity is only raised, to avoid growing the list while the placeholder slots are
        // added.
        if( vipLevelInfoList.Capacity < csv.RowNum - 1)
            vipLevelInfoList.Capacity = csv.RowNum;

        // Creates csv.RowNum - 1 null slots so each row can be written at index vip_level. A level
        // at or beyond that count makes the indexer throw, and a slot no row fills stays null.
        for (int i = 0; i < csv.RowNum - 1; ++i)
            vipLevelInfoList.Add(null);

        foreach (CSVRow row in csv)
        {
            VipLevelInfo info = new VipLevelInfo();
            info.vip_level = Convert.ToInt32(row["vip_level"]);            
            info.vip_point = Convert.ToInt32(row["vip_point"]);
            info.name = row["name"];
            
            info.reward_quickbattle_ticket = Convert.ToInt32(row["reward_quickbattle_ticket"]);
            info.reward_quickbattle_crystal = Convert.ToInt32(row["reward_quickbattle_crystal"]);
            info.reward_quickbattle_10 = (FeatureState)Convert.ToInt32(row["reward_quickbattle_10"]);
            info.reward_quickbattle_1 = (FeatureState)Convert.ToInt32(row["reward_quickbattle_1"]);
            info.reward_resurrection = Convert.ToInt32(row["reward_resurrection"]);
            info.reward_pvp_shield = Convert.ToInt32(row["reward_pvp_shield"]);
            info.reward_pvp_charge_attackcount = Convert.ToBoolean(row["reward_pvp_charge_attackcount"]);
            info.reward_dungeon_reset = Convert.ToInt32(row["reward_dungeon_reset"]);
            info.reward_pvp_honorpoint_bonus_ratio = Convert.ToInt32(row["reward_pvp_honorpoint_bonus_ratio"]);
            info.reward_pvp_tower = Convert.ToInt32(row["reward_pvp_tower"]);
            info.reward_buy_silver = Convert.ToInt32(row["reward_buy_silver"]);
            info.reward_buy_ap = Convert.ToInt32(row["reward_buy_ap"]);
            info.reward_tax_summonstone_bonus_ratio = Convert.ToInt32(row["reward_tax_summonstone_bonus_ratio"]);
            info.reward_bossbattle_count = Convert.ToInt32(row["reward_bossbattle_count"]);
            info.guild_shop_free_reset = Convert.ToInt32(row["guld_shop_free_reset"]);
            info.arena_shop_free_reset = Convert.ToInt32(row["arena_shop_free_reset"]);
            info.reward_pveweekly_reset = Convert.ToInt32(row["reward_pveweekly_reset"]);
            info.infinityTower_count_reset = Convert.ToInt32(row["reward_InfinityTower_reset"]);

            // A negative vip_level marks the non-VIP row. It is renumbered to 0 and kept apart in
            // vipLevelInfoOff instead of in the list, which is why one slot fewer than RowNum is
            // made.
            if ( info.vip_level < 0 ) //nonVip 은 필요없음
            {
                info.vip_level = 0; //nonVip = VIP0 으로 판단.
                vipLevelInfoOff = info;
            }
            else 
                vipLevelInfoList[info.vip_level] = info;
        }
        CommonTools.Log("Vip info DB Load Complete: " + vipLevelInfoList.Count);
    }

    /// <summary>
    /// Returns null for a level outside the list, and also for a slot that no row filled.
    /// </summary>
    public VipLevelInfo GetVipLevelInfoByLevel( int level )
    {
        if ( level < 0 || vipLevelInfoList.Count <= level )
            return null;

        return vipLevelInfoList[level];
    }

    public VipLevelInfo GetVipLevelInfoByPoint ( int  point )
    {
        if(vipLevelInfoList.Count == 0)
            return null;

        // With VIP rules off, every user is given list entry 0, not vipLevelInfoOff.
        if( !vipEnabled ) //vip룰이 적용되지 않으면 모든 유저는 nonVip입니다.
            return vipLevelInfoList[0];

        // Assumes vip_point rises with the level and that no slot is null. The scan returns the
        // level just below the first threshold the points do not reach. For example, with
        // thresholds 0, 100 and 300, point 150 passes index 1 and stops at index 2, returning
        // level 1. Point 500 reaches no stop and falls through to the last level.
        for ( int i = 1; i < vipLevelInfoList.Count; ++i )
        {
            if ( point < vipLevelInfoList[i].vip_point )
                return vipLevelInfoList[i-1];
        }
        return vipLevelInfoList[vipLevelInfoList.Count-1];
    }

    /// <summary>
    /// Returns the highest level slot, that is, the last element of the list.
    /// </summary>
    public VipLevelInfo GetLastVipLevelInfo()
    {
        if( vipLevelInfoList == null || vipLevelInfoList.Count == 0 )
            return null;

        return vipLevelInfoList[vipLevelInfoList.Count-1];
    }

    /// <summary>
    /// Gives out the live list, so any change a caller makes alters the table the other VIP getters
    /// read.
    /// </summary>
    public List<VipLevelInfo> _GetVipLevelInfoList()
    {
        return vipLevelInfoList;
    }
    #endregion

    public string GetBossText(int characterOrgId)
    {
        string bossText = string.Empty;
        // TryGetValue always writes its out argument, so the string.Empty start value is replaced
        // even when the id is absent, and the caller gets whatever the map's miss value is.
        _bossTextMap.TryGetValue(characterOrgId, out bossText);
        return bossText;
    }
}
