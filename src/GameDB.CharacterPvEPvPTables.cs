/*
 * Fills GameDB's lookup tables from CSV text assets and answers queries against them for
 * characters, classes, maps, PvE regions and bases, AI presets, user levels, actions and effects,
 * skills, leader skills and PvP buildings. Each loader gets its table from LoadCSVObject, logs an
 * error and stops if the asset is absent, and otherwise turns every row into an info object stored
 * in a dictionary or list shared by this partial class. The loaders have no yield return, so one
 * step of the enumerator does all of a loader's work. PvE regions must be loaded before PvE bases,
 * since each base registers itself on its region. Most getters return null or 0 for a missing key
 * instead of throwing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class GameDB : MonoBehaviour
{
	/// <summary>
	/// Groups every appearing character ID by its class type into lists sorted by grade, then
	/// ext_data, then race. The method depends on _characterInfos being filled already, and it
	/// clears the groups first so it can safely run again.
	/// </summary>
	private void UpdateCharacterSameClassGradeDB()
	{
		_characterSameClassGradeDB.Clear();

		foreach (var info in _characterInfos)
		{
			CharacterInfo charInfo = info.Value;
			// Characters whose appear flag is false are left out of every group, so
			// GetCharacterSameClassGrade never returns them.
			if (charInfo.appear == false)
			{
				continue;
			}
			if (_characterSameClassGradeDB.ContainsKey((int)charInfo.classType))
			{
				_characterSameClassGradeDB[(int)charInfo.classType].Add(charInfo.characterID);
			}
			else
			{
				List<int> list = new List<int>();
				list.Add(charInfo.characterID);
				_characterSameClassGradeDB.Add((int)charInfo.classType, list);
			}
		}

		// The indexer throws KeyNotFoundException if class values 0 through 5 do not each have at
		// least one appearing character, because a group is created only when its first member is
		// added.
		_characterSameClassGradeDB[(int)0].Sort(CompareClassGrade);
		_characterSameClassGradeDB[(int)1].Sort(CompareClassGrade);
		_characterSameClassGradeDB[(int)2].Sort(CompareClassGrade);
		_characterSameClassGradeDB[(int)3].Sort(CompareClassGrade);
		_characterSameClassGradeDB[(int)4].Sort(CompareClassGrade);
		_characterSameClassGradeDB[(int)5].Sort(CompareClassGrade);
	}

	/// <summary>
	/// Ascending comparison used by List.Sort that looks both IDs up through GameDB.instance. Grade
	/// is compared first, and ext_data and race only break ties. For example, grades 2 and 3 give
	/// -1 without checking the other fields. If either ID has no info, the result is 0 and the pair
	/// counts as equal.
	/// </summary>
	private int CompareClassGrade(int a, int b)
	{
		int ret = 0;
		GameDB.CharacterInfo aInfo = GameDB.instance.GetCharacterInfo(a);
		if (aInfo != null)
		{
			GameDB.CharacterInfo bInfo = GameDB.instance.GetCharacterInfo(b);
			if (bInfo != null)
			{
				ret = aInfo.grade.CompareTo(bInfo.grade);
				if (ret != 0)
				{
					return ret;
				}
				ret = aInfo.ext_data.CompareTo(bInfo.ext_data);
				if (ret != 0)
				{
					return ret;
				}
				ret = aInfo.race.CompareTo(bInfo.race);
				if (ret != 0)
				{
					return ret;
				}
			}
		}
		return ret;
	}
	#region char info

	public GameDB.CharacterInfo GetCharacterInfo(int characterID)
	{
		if (_characterInfos.ContainsKey(characterID))
		{
			return _characterInfos[characterID];
		}
		return null;
	}

	/// <summary>
	/// Returns the live dictionary, so a caller that changes it changes this database.
	/// </summary>
	public Dictionary<int, CharacterInfo> GetAllCharacterInfo()
	{
		return _characterInfos;
	}

	#endregion

	#region class info

	/// <summary>
	/// Builds CharacterClassInfo entries keyed by the class_key column. A repeated class_key makes
	/// Dictionary.Add throw and stops the rest of the load.
	/// </summary>
	private IEnumerator LoadCharacterClassDB()
	{
		// Load csv
		CSVObject csv = LoadCSVObject("CharacterClassInfo.txt");

		if (csv == null)
		{
			CommonTools.LogError("can't find character class");
			yield break;
		}

		//Parse class db
		foreach (CSVRow row in csv)
		{
			CharacterClassInfo info = new CharacterClassInfo();

			string class_key = row["class_key"];
			info.class_name = row["class_name"];
			info.class_desc = row["class_desc"];

			info.go_action_id = System.Convert.ToInt32(row["go_action_id"]);
			info.collision_action_id = System.Convert.ToInt32(row["collision_action_id"]);
			info.stop_action_id = System.Convert.ToInt32(row["stop_action_id"]);

			// These indices 0 to 4 rely on strength_bonus already being allocated with at least
			// five slots by CharacterClassInfo.
			info.strength_bonus[0] = System.Convert.ToInt32(row["strength_bonus_hp"]);
			info.strength_bonus[1] = System.Convert.ToInt32(row["strength_bonus_power"]);
			info.strength_bonus[2] = System.Convert.ToInt32(row["strength_bonus_defence"]);
			info.strength_bonus[3] = System.Convert.ToInt32(row["strength_bonus_speed"]);
			info.strength_bonus[4] = System.Convert.ToInt32(row["strength_bonus_mass"]);

			info.strength_desc = row["strength_desc"];
			info.strength_desc_before = row["strength_desc_before"];
			info.strength_desc_after = row["strength_desc_after"];

			//special skill
			string[] skillIdS = row["skill_id"].Split(new char[] { ';' });

			string[] skillLevelS = row["skill_level"].Split(new char[] { ';' });

			// Mismatched lists are logged but not rejected. Only the shorter length is used, so
			// "101;102;103" with "1;2" adds two skills.
			if (skillIdS.Length != skillLevelS.Length)
			{
				CommonTools.LogError("CharacterClassDB parsing error : skill_id and skill_level has different count");
			}

			int skillCount = Mathf.Min(skillIdS.Length, skillLevelS.Length);

			int id = 0, level = 0;
			for (int i = 0; i < skillCount; ++i)
			{
				// A pair is added only when both parts parse. An empty skill_id cell splits into
				// one empty string, which fails here and logs an error.
				if (int.TryParse(skillIdS[i], out id) && int.TryParse(skillLevelS[i], out level))
				{
					info.AddSkill(id, level);
				}
				else
				{
					CommonTools.LogError("CharacterClassDB parsing error : skill list at line ");
				}
			}

			_characterClassInfos.Add(class_key, info);
		}

		CommonTools.Log("Character Class DB Load Complete: " + _characterClassInfos.Count);
	}

	/// <summary>
	/// The key is the prefix followed by the grade digits, so prefix "A" with grade 3 looks up
	/// "A3". The grade is appended as is, without padding.
	/// </summary>
	public GameDB.CharacterClassInfo GetCharacterClassInfo(string class_key_prefix, int strengthGrade)
	{
		string key = class_key_prefix + strengthGrade.ToString();

		return (_characterClassInfos.ContainsKey(key)) ? _characterClassInfos[key] : null;
	}

	#endregion

	#region map

	/// <summary>
	/// Map rows are keyed by mapID, and a duplicate ID throws from Dictionary.Add.
	/// </summary>
	private IEnumerator LoadMapDB()
	{
		// Load csv
		CSVObject csv = LoadCSVObject("MapInfo.txt");

		if (csv == null)
		{
			CommonTools.LogError("맵 정보 파일 에셋이 없습니다.");
			yield break;
		}

		foreach (CSVRow row in csv)
		{
			MapInfo info = new MapInfo();

			info.mapID = System.Convert.ToInt32(row["mapID"]);
			info.prefab = row["prefab"];
			info.maptype = System.Convert.ToInt32(row["maptype"]);
			info.desc = row["desc"];
			info.camera_mood_color = row["camera_mood_color"];

			// float.Parse uses the current culture, so the decimal separator in the asset has to
			// match it.
			info.tiling_x = float.Parse(row["tiling_x"]);
			info.tiling_y = float.Parse(row["tiling_y"]);
			info.camera_effect = row["camera_effect"];
			info.screen_overwrap_shader = row["screen_overwrap_shader"];
			info.guidelineColor = row["guideline_color"];
			info.guidearrowColor = row["guidearrow_color"];

			info.pvp_ranking_map = System.Convert.ToInt32(row["pvp_ranking_map"]);
			info.pvp_ranking_mininmap = row["pvp_ranking_minimap"];

			_mapInfos.Add(info.mapID, info);
		}

		CommonTools.Log("MapDB Load Complete: " + _mapInfos.Count);
	}

	public GameDB.MapInfo GetMapInfo(int mapID)
	{
		if (_mapInfos.ContainsKey(mapID))
		{
			return _mapInfos[mapID];
		}

		return null;
	}

	#endregion map

	#region Level

	/// <summary>
	/// Each row's parsing is left to the GamePvERegion constructor, and the region is then keyed by
	/// its id.
	/// </summary>
	private IEnumerator LoadPvERegionDB()
	{
		// Load csv
		CSVObject csv = LoadCSVObject("PvERegionInfo.txt");

		if (csv == null)
		{
			CommonTools.LogError("지역 정보 파일 에셋이 없습니다.");
			yield break;
		}

		// Parse PvERegionDB
		foreach (CSVRow row in csv)
		{
			GamePvERegion pveRegion = new GamePvERegion(row);
			_pveRegions.Add(pveRegion.id, pveRegion);
		}

		CommonTools.Log("GamePvERegion Load Complete: " + _pveRegions.Count);
	}

	/// <summary>
	/// Needs LoadPvERegionDB to have run first. The region indexer below throws
	/// KeyNotFoundException for a base whose pveRegionID is not a loaded region.
	/// </summary>
	private IEnumerator LoadPvEBaseDB()
	{
		int count = 0;

		// Load csv
		CSVObject csv = LoadCSVObject("PvEBaseInfo.txt");

		if (csv == null)
		{
			CommonTools.LogError("PVE Base 정보 파일 에셋이 없습니다.");
			yield break;
		}

		// Parse PvEBaseDB
		foreach (CSVRow row in csv)
		{

			GamePvEBase pveBaseInfo = new GamePvEBase(row);
			_pveBaseInfos.Add(pveBaseInfo.id, pveBaseInfo);

			GameDB.GamePvERegion region = _pveRegions[pveBaseInfo.pveRegionID];
			// This call is what fills the per-region base lists that GetPveBaseIdsByRegionId and
			// GetRegionByBaseID read later.
			region.AddBase(pveBaseInfo.id);

			++count;
		}

		CommonTools.Log("PvEBaseDB Load Complete: " + count);
	}

	public bool ContainPvERegion(int pveRegionID)
	{
		return _pveRegions.ContainsKey(pveRegionID);
	}

	/// <summary>
	/// Unlike the indexer, TryGetValue leaves region null for an unknown ID instead of throwing.
	/// </summary>
	public GameDB.GamePvERegion GetPvERegion(int pveRegionID)
	{
		GamePvERegion region;
		_pveRegions.TryGetValue(pveRegionID, out region);
		return region;
	}



	/// <summary>
	/// level_mode is stored one-based while the difficulty enum is zero-based, hence the +1. The
	/// first match in dictionary enumeration order is returned, and 0 means no region matched.
	/// </summary>
	public int GetPvERegionByUIRegion(int uiregion, Difficultlist.GameDifficult diff)
	{
		foreach (var region in _pveRegions)
		{
			if (region.Value.ui_region_id == uiregion &&
				region.Value.level_mode == (int)diff + 1)
			{
				return region.Value.id;
			}
		}

		// 해당지역이 없음
		return 0;
	}


	public List<GameDB.GamePvERegion> GetRegionListByChapter(int chapter, Difficultlist.GameDifficult diff)
	{
		List<GameDB.GamePvERegion> list = new List<GameDB.GamePvERegion>();

		foreach (var pair in _pveRegions)
		{
			// Two page_ids share each zero-based chapter through integer division. Pages 1 and 2
			// give chapter 0, and page 3 gives (3+1)/2-1 = 1.
			if ((pair.Value.page_id + 1) / 2 - 1 == chapter && pair.Value.level_mode == (int)diff + 1)
			{
				list.Add(pair.Value);
			}
		}

		return list;
	}

	/// <summary>
	/// Returns the largest page_id halved with integer division. A largest page of 7 gives 3, and
	/// an empty region table gives 0.
	/// </summary>
	public int GetMaxRegionChapter()
	{
		int max = 0;
		foreach (var pair in _pveRegions)
		{
			if(pair.Value.page_id > max)
			{
				max = pair.Value.page_id;
			}
		}
		return max / 2;
	}

	/// <summary>
	/// Uses the same chapter and difficulty test as GetRegionListByChapter but returns the first
	/// match in dictionary enumeration order. That is not guaranteed to be the lowest page.
	/// </summary>
	public GameDB.GamePvERegion GetFirstRegionByChapter(int chapter, Difficultlist.GameDifficult diff)
	{
		foreach (var pair in _pveRegions)
		{
			if ((pair.Value.page_id + 1) / 2 - 1 == chapter && pair.Value.level_mode == (int)diff + 1)
			{
				return pair.Value;
			}
		}

		return null;
	}

	/// <summary>
	/// Linear scan over every region's base list. It returns the first region that lists the base,
	/// or null.
	/// </summary>
	public GameDB.GamePvERegion GetRegionByBaseID(int baseid)
	{
		foreach (var pair in _pveRegions)
		{
			List<int> baseidlist = pair.Value.GetBaseIds();
			foreach (int id in baseidlist)
			{
				if (id == baseid)
				{
					return pair.Value;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Only regions flagged worldmap_unlock == 1 count. The raw page_id is returned without the
	/// halving used by the chapter methods, and 0 means none are unlocked.
	/// </summary>
	public int MaxOpenedChapter()
	{
		int maxchapter = 0;
		foreach (var pair in _pveRegions)
		{
			if (pair.Value.worldmap_unlock == 1)
			{
				if (maxchapter < pair.Value.page_id)
				{
					maxchapter = pair.Value.page_id;
				}
			}
		}
		return maxchapter;
	}



	public List<GameDB.GamePvERegion> GetPvERegionList()
	{
		// A new list is built each call, so adding to or removing from it does not touch
		// _pveRegions.
		return new List<GamePvERegion>(_pveRegions.Values);
	}

	public List<GameDB.GamePvERegion> GetPvERegionList(Difficultlist.GameDifficult difficult)
	{
		List<GameDB.GamePvERegion> regionList = new List<GameDB.GamePvERegion>();

		foreach (var pair in _pveRegions)
		{
			// Same one-based level_mode against zero-based difficulty mapping as the other
			// filters, written here as a subtraction.
			if (pair.Value.level_mode - 1 == (int)difficult)
			{
				regionList.Add(pair.Value);
			}
		}
		return regionList;
	}


	public GameDB.GamePvEBase GetPvEBaseInfo(int pveBaseID)
	{
		if (_pveBaseInfos.ContainsKey(pveBaseID))
		{
			return _pveBaseInfos[pveBaseID];
		}

		return null;
	}



	public List<int> GetPveBaseIdsByRegionId(int pveRegionID)
	{
		GamePvERegion region = GetPvERegion(pveRegionID);
		if (region != null)
		{
			return region.GetBaseIds();
		}
		return null;
	}

	// 이전 지역의 ID
	public int GetPvEPrevRegionID(int regionid)
	{
		GameDB.GamePvERegion region = GetPvERegion(regionid);
		foreach (var pair in _pveRegions)
		{
			// The previous region is the one with ui_region_id one lower at the same difficulty.
			// Mathf.Max turns a negative id into 0, and 0 also means no previous region.
			if (pair.Value.ui_region_id == region.ui_region_id - 1 &&
				pair.Value.level_mode == region.level_mode)
			{
				return Mathf.Max(0, pair.Value.id);
			}
		}

		return 0;
	}

	/// <summary>
	/// Plain arithmetic with no table lookup. 5 gives 4, and 0 gives 0 rather than -1.
	/// </summary>
	public int GetPvEPrevUIRegionID(int regionid)
	{
		return Mathf.Max(0, regionid - 1);
	}
	#endregion

	#region AI Character

	/// <summary>
	/// 스테이테스 Static DB를 로딩합니다.
	/// </summary>
	private IEnumerator LoadAICharacterDB()
	{
		CSVObject csv = LoadCSVObject("CharacterPreset.txt");

		if (csv == null)
		{
			CommonTools.LogError("AI 캐릭터 정보 파일 에셋이 없습니다.");
			yield break;
		}

		foreach (CSVRow row in csv)
		{
			GameAICharacter aiCharacter = new GameAICharacter(row);
			_aiCharacters.Add(aiCharacter.aiCharacterId, aiCharacter);
		}

		CommonTools.Log("CharacterPreset Load Complete: " + _aiCharacters.Count);

		// Logs the column count and rows times columns, so 10 presets with 5 columns print "  5,
		// 50".
		CommonTools.Log("  " + csv.ColNum + ", " + _aiCharacters.Count * csv.ColNum);
	}

	public GameAICharacter GetAICharacter(int aiCharacterSerial)
	{
		// Zero and negative serials return null without logging, so they can mark an empty slot.
		// Only an unknown positive serial logs an error.
		if (aiCharacterSerial <= 0)
		{
			return null;
		}

		if (_aiCharacters.ContainsKey(aiCharacterSerial))
		{
			return _aiCharacters[aiCharacterSerial];
		}
		else
		{
			CommonTools.LogError("GameDB.GetAICharacter - 요청하신 AI 캐릭터 시리얼 " + aiCharacterSerial + "이(가) 리스트에 없습니다.");
			return null;
		}
	}

	#endregion

	#region User Level

	/// <summary>
	/// 유저 레벨별 정보를 로딩합니다.
	/// </summary>
	private IEnumerator LoadUserLevelTableDB()
	{
		CSVObject csv = LoadCSVObject("UserLevelTable.txt");

		if (csv == null)
		{
			CommonTools.LogError("userLevelTableAsset 이 없습니다.");
			yield break;
		}

		// Rows are appended in file order, so list index i holds level i+1. GetUserLevelTable
		// relies on that order.
		foreach (CSVRow row in csv)
		{
			UserLevelTable info = new UserLevelTable();
			info.baseExp = int.Parse(row["exp"]);
			info.maxAP = int.Parse(row["max_ap"]);
			info.maxTeamCharacter = int.Parse(row["max_team_character"]);
			info.rewardtype = int.Parse(row["reward_type"]);
			info.rewardvalue = int.Parse(row["reward_value"]);

			_userLevelDB.Add(info);
		}

		CommonTools.Log("UserLevelTableDB Load Complete: " + _userLevelDB.Count);
	}

	/// <summary>
	/// 레벨별로 들고 있는 데이터 테이블을 가져오는 예제
	/// </summary>
	public UserLevelTable GetUserLevelTable(int level)
	{
		// 레벨 오버가 발생하면 최대 레벨의 데이터 테이블을 돌려줍니다.
		level = (level <= MaxUserLevel) ? level : MaxUserLevel;

		// Levels above MaxUserLevel are clamped, but nothing raises a low level. Level 0 or below
		// reads index -1 and throws ArgumentOutOfRangeException.
		return _userLevelDB[level - 1];
	}

	/// <summary>
	/// Experience needed to go from this level to the next, found as the difference of their
	/// cumulative baseExp values. If level 3 has 100 and level 4 has 250, the result is 150. At or
	/// above MaxUserLevel it is 0.
	/// </summary>
	public int GetLevelUpExp(int level)
	{
		int maxExp = 0;
		if (level < MaxUserLevel)
		{
			maxExp = GetUserLevelTable(level + 1).baseExp - GetUserLevelTable(level).baseExp;
		}
		return maxExp;
	}

	/// <summary>
	/// Integer percent of progress through the current level. With baseExp rows 0, 100 and 250, exp
	/// 180 resolves to level 2, and (180-100)*100/150 gives 53. Non-positive exp gives 0, and the
	/// top level gives 100.
	/// </summary>
	public int GetExpPercent(int exp)
	{
		int percent = 0;
		if (exp > 0)
		{
			int level = GetUserLevelByExp(exp);
			if (level < MaxUserLevel)
			{
				percent = (exp - GetUserLevelTable(level).baseExp) * 100 / GetLevelUpExp(level);
			}
			else
			{
				percent = 100;
			}
		}
		return percent;
	}

	/// <summary>
	/// Returns the index of the first row whose baseExp is above exp. Because row i is level i+1,
	/// that index is the last level reached. A baseExp of -1 ends the scan, and exp past every row
	/// returns Count. Exp below the first row's baseExp returns 0.
	/// </summary>
	public int GetUserLevelByExp(int exp)
	{
		for (int i = 0; i < _userLevelDB.Count; ++i)
		{
			if (exp < _userLevelDB[i].baseExp || _userLevelDB[i].baseExp == -1)
			{
				return i;
			}
		}

		return _userLevelDB.Count;
	}

	/// <summary>
	/// Finds the first level whose maxTeamCharacter is greater than slotNum. With values 1, 1, 2,
	/// 3, slot 1 unlocks at level 3. It returns 0 if no level ever allows the slot.
	/// </summary>
	public int GetUnlockLevel(int slotNum)
	{
		// 파티 슬롯 잠금 해제 레벨 정보 리턴
		for (int i = 0; i < _userLevelDB.Count; ++i)
		{
			if (slotNum < _userLevelDB[i].maxTeamCharacter)
			{
				return i + 1;
			}
		}

		return 0;
	}

	#endregion

	#region Action

	/// <summary>
	/// 액션 정보를 로딩합니다
	/// </summary>
	private IEnumerator LoadCharacterActionInfoDB()
	{
		CSVObject csv = LoadCSVObject("CharacterActionInfo.txt");

		if (csv == null)
		{
			CommonTools.LogError("can't find actionInfoAsset file");
			yield break;
		}

		foreach (CSVRow row in csv)
		{
			CharacterActionInfo info = new CharacterActionInfo();

			// int.Parse throws on an empty or non-numeric cell, which aborts the rest of the load.
			// A repeated action_id throws from Add.
			info.action_id = int.Parse(row["action_id"]);
			info.action_type = row["action_type"];
			info.range = int.Parse(row["range"]);
			info.fire_count = int.Parse(row["fire_count"]);
			info.fire_angle = int.Parse(row["fire_angle"]);
			info.max_enemy_pass = int.Parse(row["max_enemy_pass"]);

			info.shoot_range_min = int.Parse(row["shoot_range_min"]);
			info.shoot_range = int.Parse(row["shoot_range"]);
			info.shoot_range_angle = int.Parse(row["shoot_range_angle"]);
			info.shoot_num = int.Parse(row["shoot_num"]);

			info.is_random = int.Parse(row["is_random"]);
			info.effect_id = int.Parse(row["effect_id"]);

			_characterActionInfos.Add(info.action_id, info);
		}

		CommonTools.Log("ActionInfoDB Load Complete: " + _characterActionInfos.Count);
	}

	public CharacterActionInfo GetCharacterActionInfo(int action_id)
	{
		CharacterActionInfo retInfo = null;
		_characterActionInfos.TryGetValue(action_id, out retInfo);

		return retInfo;
	}

	/// <summary>
	/// 이펙트 정보를 로딩합니다.
	/// </summary>
	private IEnumerator LoadActionEffectInfo()
	{
		CSVObject csv = LoadCSVObject("ActionEffect.txt");

		if (csv == null)
		{
			CommonTools.LogError("can't find actionEffectInfoAsset file");
			yield break;
		}

		foreach (CSVRow row in csv)
		{
			ActionEffectInfo info = new ActionEffectInfo();

			info.effect_id = int.Parse(row["effect_id"]);
			info.effect_prefab = row["effect_prefab"];
			info.atk_sound = row["atk_sound"];
			info.dmg_sound = row["dmg_sound"];
			info.destroy_effect = row["destroy_effect"];

			// Effects are keyed by effect_id, which CharacterActionInfo.effect_id points at as an
			// action's default effect.
			_actionEffectInfos.Add(info.effect_id, info);
		}

		CommonTools.Log("ActionInfoDB Load Complete: " + _actionEffectInfos.Count);
	}

	public ActionEffectInfo GetActionEffectInfo(int effect_id)
	{
		ActionEffectInfo retInfo = null;
		_actionEffectInfos.TryGetValue(effect_id, out retInfo);

		return retInfo;
	}

	/// <summary>
	/// Pairs an action with its effect. An effect_id of -1 means the action's own default effect is
	/// used. A missing action gives both parts null. A missing effect is replaced by
	/// ActionEffectInfo.None, so callers with a valid action always get a non-null effect.
	/// </summary>
	public ActionImplInfo GetActionImplInfo(int action_id, int effect_id)
	{
		CharacterActionInfo characterActionInfo = GetCharacterActionInfo(action_id);

		if (characterActionInfo == null)
		{
			return new ActionImplInfo(null, null);
		}

		if (effect_id == -1)
		{
			effect_id = characterActionInfo.effect_id;
		}

		ActionEffectInfo actionEffectInfo = GetActionEffectInfo(effect_id) ?? ActionEffectInfo.None;

		return new ActionImplInfo(characterActionInfo, actionEffectInfo);
	}

	#endregion

	#region Skill

	public SkillInfo GetSkillInfo(int skill_id)
	{
		SkillInfo resultInfo;
		_skillInfoDB.TryGetValue(skill_id, out resultInfo);

		return resultInfo;
	}

	/// <summary>
	/// 스킬 강화 비용 정보를 로딩합니다.
	/// </summary>
	private IEnumerator LoadSkillStrengthCostDB()
	{
		CSVObject csv = LoadCSVObject("SkillStrengthCost.txt");

		if (csv == null)
		{
			CommonTools.LogError("can't find skillStrengthCostAsset file");
			yield break;
		}

		foreach (CSVRow row in csv)
		{
			SkillStrengthCostInfo info = new SkillStrengthCostInfo();
			info.skillGrade = int.Parse(row["grade"]);

			// Reads columns level_0 to level_5, so costByLevel must hold at least six entries.
			// Storing with the indexer means a later row with the same grade replaces an earlier
			// one instead of throwing.
			for (int i = 0; i < 6; i++)
			{
				string key = string.Format("level_{0}", i);
				info.costByLevel[i] = int.Parse(row[key]);

				_skillStrengthCostDB[info.skillGrade] = info;
			}
		}

		CommonTools.Log("LoadSkillStrengthCostDB Complete: " + _skillStrengthCostDB.Count);
	}
	#endregion

	#region Leader Skill

	/// <summary>
	/// 팀장 스킬 정보를 로딩합니다.
	/// </summary>
	private IEnumerator LoadLeaderSkillInfoDB()
	{
		CSVObject csv = LoadCSVObject("LeaderSkillInfo.txt");

		if (csv == null)
		{
			CommonTools.LogError("can't find leaderSkillInfoAsset");
			yield break;
		}

		foreach (CSVRow row in csv)
		{
			LeaderSkillInfo info = new LeaderSkillInfo();

			info.id = int.Parse(row["leader_skill_id"]);
			// A leader_skill_id of 0 marks a row with no skill, and the row is skipped before its
			// other columns are parsed.
			if (info.id == 0)
			{
				continue;	// 스킬 없는 키는 추가하지 않습니다.
			}
			info.skill_grade = int.Parse(row["leader_skill_grade"]);
			info.name = row["name"];
			info.desc = row["desc"];
			info.skill_type = int.Parse(row["type"]);
			info.skill_value = float.Parse(row["value"]);
			info.probability = float.Parse(row["probability"]);
			info.buff_type = int.Parse(row["buff_type"]);
			info.turn = int.Parse(row["turn"]);
			info.turn_add = float.Parse(row["turn_add"]);
			info.value_add = float.Parse(row["value_add"]);
			info.probability_add = float.Parse(row["probability_add"]);
			info.icon = row["icon"];
			// Columns from here on are optional and fall back to defaults when absent: empty
			// names, -1 for my_buff_type, 0 for my_buff_value, and true for enable_skill_strength.
			info.target_buff_effect_name = !row.ContainsKey("buff_target_effect") ?
				string.Empty : row["buff_target_effect"];
			info.target_character = int.Parse(row["target_character"]);
			info.effect_fullscreen_name = !row.ContainsKey("screen_effect") ?
				string.Empty : row["screen_effect"];
			info.my_buff_type = !row.ContainsKey("my_buff_type") ?
				-1 : int.Parse(row["my_buff_type"]);
			info.my_buff_value = !row.ContainsKey("my_buff_value") ?
				0 : int.Parse(row["my_buff_value"]);
			info.my_buff_effect_name = !row.ContainsKey("my_buff_effect") ?
				string.Empty : row["my_buff_effect"];
			info.effect_sound_name = !row.ContainsKey("effect_sound") ?
				string.Empty : row["effect_sound"];
			if (row.ContainsKey("enable_skill_strength"))
			{
				// Convert.ToBoolean accepts only "True" or "False" in any letter case. A value
				// such as "1" throws FormatException.
				info.enable_skill_strength = System.Convert.ToBoolean(row["enable_skill_strength"]);
			}
			else
			{
				info.enable_skill_strength = true;
			}
			_leaderSkillInfoDB.Add(info.id, info);
		}

		CommonTools.Log("LeaderSKillInfoDB Load Complete: " + _leaderSkillInfoDB.Count);
	}

	public LeaderSkillInfo GetLeaderSkillInfo(int leader_skill_id)
	{
		LeaderSkillInfo result;
		_leaderSkillInfoDB.TryGetValue(leader_skill_id, out result);

		return result;
	}
	#endregion

	#region ExtendDB

	/// <summary>
	/// Returns the list stored in the table itself, so sorting or editing it changes the grouping
	/// every later caller sees.
	/// </summary>
	public List<int> GetCharacterSameClassGrade(int class_grade)
	{
		if (_characterSameClassGradeDB.ContainsKey(class_grade))
		{
			return _characterSameClassGradeDB[class_grade];
		}
		return null;
	}

	public List<int> GetSkillIDsSameGrade(int skill_grade)
	{
		if (_skillIDSameGradeDB.ContainsKey(skill_grade))
		{
			return _skillIDSameGradeDB[skill_grade];
		}
		return null;
	}

	#endregion

	#region PVP Storage
	private IEnumerator LoadPVPTaxStorageDB()
	{
		// Load csv
		CSVObject csv = LoadCSVObject("PvP_TaxBuilding.txt");


		if (csv == null)
		{
			CommonTools.LogError("pvpTaxStorageAsset 정보 파일 에셋이 없습니다.");
			yield break;
		}

		foreach (CSVRow row in csv)
		{
			PVPTaxStorageInfo info = new PVPTaxStorageInfo();


			info.tax_storage_level = System.Convert.ToInt32(row["building_level"]);
			info.capacity = System.Convert.ToInt32(row["capacity"]);
			info.tax_recovery = System.Convert.ToInt32(row["tax_recovery"]);
			info.upgrade_cost = System.Convert.ToInt32(row["upgrade_cost"]);
			info.unlock_level = System.Convert.ToInt32(row["unlock_level"]);
			info.image = System.Convert.ToString(row["image"]);

			// Storage rows are keyed by building_level, one row per level. A repeated level throws
			// from Add.
			_PVPTaxStorageInfos.Add(info.tax_storage_level, info);

		}

		CommonTools.Log("PVPTaxStorage Load Complete: " + _PVPTaxStorageInfos.Count);
	}

	public PVPTaxStorageInfo GetPVPTaxStorageInfo(int level)
	{
		if (_PVPTaxStorageInfos.ContainsKey(level))
		{
			return _PVPTaxStorageInfos[level];
		}

		return null;
	}
	#endregion

	#region PVP Tower
	/// <summary>
	/// 데이터 테이블을 가져오는 예제
	/// </summary>
	private IEnumerator LoadPVPDefenseTowerDB()
	{
		// Load csv
		CSVObject csv = LoadCSVObject("PvP_DefenseBuilding.txt");

		if (csv == null)
		{
			CommonTools.LogError("pvpDefenseTowerAsset 정보 파일 에셋이 없습니다.");
			yield break;
		}

		foreach (CSVRow row in csv)
		{
			PVPDefenseTowerInfo info = new PVPDefenseTowerInfo();


			info.building_slot_idx = System.Convert.ToInt32(row["building_slot_idx"]);
			info.level = System.Convert.ToInt32(row["level"]);
			info.upgrade_cost = System.Convert.ToInt32(row["upgrade_cost"]);
			info.hp = System.Convert.ToInt32(row["hp"]);
			info.power = System.Convert.ToInt32(row["power"]);
			info.defense = System.Convert.ToInt32(row["defense"]);
			info.repair_silver_per_1 = System.Convert.ToInt32(row["repair_silver_per_1"]);
			info.unlock_tax_storage_level = System.Convert.ToInt32(row["unlock_tax_storage_level"]);
			info.fire_count = System.Convert.ToInt32(row["fire_count"]);
			info.prefab_name = System.Convert.ToString(row["prefab_name"]);
			info.towerName = System.Convert.ToString(row["name"]);
			info.missile_prefab_name = System.Convert.ToString(row["missile_prefab_name"]);
			info.cannon_power = System.Convert.ToInt32(row["cannon_power"]);

			// The composite key joins slot and level with an underscore, so slot 2 at level 5 is
			// stored as "2_5". GetPVPDefenseTowerInfo must build it the same way.
			string key = string.Format("{0}_{1}", info.building_slot_idx, info.level);

			_PVPDefenseTowerInfos.Add(key, info);

		}

		CommonTools.Log("PVPTaxStorage Load Complete: " + _PVPDefenseTowerInfos.Count);
	}

	public PVPDefenseTowerInfo GetPVPDefenseTowerInfo(int slot, int level)
	{
		string key = string.Format("{0}_{1}", slot, level);

		if (_PVPDefenseTowerInfos.ContainsKey(key))
		{
			return _PVPDefenseTowerInfos[key];
		}

		return null;
	}
	#endregion

	#region PVP Mercenary
	private IEnumerator LoadPVPMercenaryDB()
	{
		// Load csv
		CSVObject csv = LoadCSVObject("PvP_Mercenary.txt");

		if (csv == null)
		{
			CommonTools.LogError("pvpMercenaryAsset 정보 파일 에셋이 없습니다.");
			yield break;
		}

		foreach (CSVRow row in csv)
		{
			PVPMercenary info = new PVPMercenary();

			info.level = System.Convert.ToInt32(row["level"]);
			info.character_id = System.Convert.ToInt32(row["character_id"]);
			info.character_level = System.Convert.ToInt32(row["character_level"]);
			info.character_strength_grade = System.Convert.ToInt32(row["character_strength_grade"]);
			info.upgrade_cost = System.Convert.ToInt32(row["upgrade_cost"]);
			info.unlock_tax_storage_level = System.Convert.ToInt32(row["unlock_tax_storage_level"]);

			// Mercenary rows are keyed by their level, so each level can hold only one mercenary
			// definition.
			_PVPMercenaryInfos.Add(info.level, info);

		}

		CommonTools.Log("PVPTaxStorage Load Complete: " + _PVPMercenaryInfos.Count);
	}

	public PVPMercenary GetPVPMercenaryInfo(int level)
	{
		if (_PVPMercenaryInfos.ContainsKey(level))
		{
			return _PVPMercenaryInfos[level];
		}

		return null;
	}

	#endregion
	#region PVP Grade
	private IEnumerator LoadPVPGradeDB()
	{
		// Load csv
		CSVObject csv = LoadCSVObject("PvP_Grade.txt");

		if (csv == null)
		{
			CommonTools.LogError("pvpGradeAsset 정보 파일 에셋이 없습니다.");
			yield break;
		}

		foreach (CSVRow row in csv)
		{
			PVPGradeInfo info = new PVPGradeInfo();

			// Each grade row gives inclusive-looking land and ranking bounds plus two reward
			// pairs. The row is keyed by its id column.
			info.grade_id = System.Convert.ToInt32(row["id"]);
			info.grade_name = System.Convert.ToString(row["name"]);
			info.condition_land_min = System.Convert.ToInt32(row["condition_land_min"]);
			info.condition_land_max = System.Convert.ToInt32(row["condition_land_max"]);
			info.condition_ranking_min = System.Convert.ToInt32(row["condition_ranking_min"]);
			info.condition_ranking_max = System.Convert.ToInt32(row["condition_ranking_max"]);

			info.reward_type = System.Convert.ToInt32(row["reward_type"]);
			info.reward_value = System.Convert.ToInt32(row["reward_value"]);
			info.reward_type2 = System.Convert.ToInt32(row["reward_type_2"]);
			info.reward_value2 = System.Convert.ToInt32(row["reward_value_2"]);

			_PVPGradeInfos.Add(info.grade_id, info);

		}

		CommonTools.Log("PVPGradeDB Load Complete: " + _PVPGradeInfos.Count);
	}

	public PVPGradeInfo GetPVPGradeInfo(int grade_id)
	{
		if (_PVPGradeInfos.ContainsKey(grade_id))
		{
			return _PVPGradeInfos[grade_id];
		}

		return null;
	}
	#endregion
}
