using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The row classes of the game tables and the loaders and getters the other parts call.
/// </summary>
public partial class GameDB : MonoBehaviour
{
	#region Indexes
	/// <summary>
	/// Stat slots of CharacterInfo.stats and growth_factor, in eStatType order.
	/// </summary>
	static class StatSlot
	{
		public const int Hp = (int)eStatType.HP;
		public const int Power = (int)eStatType.Power;
		public const int Defence = (int)eStatType.Defence;
		public const int Speed = (int)eStatType.Speed;
		public const int Mass = (int)eStatType.Mass;
	}

	/// <summary>
	/// Facing slots of CharacterInfo.prefab.
	/// </summary>
	static class Direction
	{
		public const int Front = 0;
		public const int FrontSide = 1;
		public const int Side = 2;
		public const int BackSide = 3;
		public const int Back = 4;
		public const int Sit = 5;
		public const int Down = 6;
		public const int Count = 7;
	}
	#endregion

	#region Characters
	public class CharacterInfo
	{
		public int characterID;
		public int character_original_id;
		public CharacterClass classType;
		public string class_key_prefix;
		public Actor._stats stats = new Actor._stats();
		public float[] growth_factor = new float[(int)eStatType.Num];
		public int turnpoint;
		public int cost;
		public string name;
		public string[] prefab = new string[Direction.Count];
		public int grade;
		public int leader_skill_id;
		public int character_skill_id;
		public int[] add_character_skill_id = new int[2];
		public string illust;
		public string illust_large;
		public byte illust_r;
		public byte illust_g;
		public byte illust_b;
		public byte illust_a;
		public string collision_attack_sound;
		public string story;
		public string illust_bg;
		public string get_place;
		public int material_exp_id;
		public int num_skillslot;
		public bool appear_loading;
		public bool appear;
		public int characterType;
		public int max_level;
		public int effect_id;
		public CharacterRace race;
		public bool can_evolve;
		public int soulstone_count;
		public bool is_release;
		public CharacterExtData ext_data;

		/// <summary>
		/// Every unit but a fusion material is a hero.
		/// </summary>
		public bool is_hero
		{
			get { return characterType != (int)CharacterType.FusionMaterial; }
		}

		public string GetClassIcon(bool bigIcon = false)
		{
			return CharacterHelper.GetClassIcon(classType, bigIcon);
		}

		/// <summary>
		/// The table holds one prefab set a unit, the same at every strength grade.
		/// </summary>
		public string GetCharacterPrefabName(int strengthGrade)
		{
			return prefab[Direction.Front];
		}

		public Color32 GetIllustRGB()
		{
			return new Color32(illust_r, illust_g, illust_b, illust_a);
		}

		/// <summary>
		/// Adds the glow of a strength grade under the parent, one effect for each ten grades
		/// (FX_ChaLevel01 from grade 10); null below grade 10 or without the effect.
		/// </summary>
		public static GameObject AddStrengthEffect(GameObject parent, int strengthGrade, bool allLayers, CharacterAliance aliance)
		{
			return AddEffect(parent, strengthGrade / 10, "FX_ChaLevel{0:D2}", allLayers);
		}

		/// <summary>
		/// Adds the mark of a class grade under the parent (FX_ChaGrade01 ...); null for grade 0 or without the effect.
		/// </summary>
		public static GameObject AddGradeEffect(GameObject parent, int grade, bool allLayers)
		{
			return AddEffect(parent, grade, "FX_ChaGrade{0:D2}", allLayers);
		}

		static GameObject AddEffect(GameObject parent, int step, string nameFormat, bool allLayers)
		{
			if (step <= 0)
			{
				return null;
			}
			GameObject prefab = AssetBundleManager.instance.LoadEffectPrefabAsset(string.Format(nameFormat, step)) as GameObject;
			return prefab == null ? null : CommonTools.AddChild(parent, prefab, allLayers);
		}
	}

	public class CharacterClassInfo
	{
		public string class_name;
		public string class_desc;
		public int go_action_id;
		public int collision_action_id;
		public int stop_action_id;
		public int[] strength_bonus = new int[(int)eStatType.Num];
		public string strength_desc;
		public string strength_desc_before;
		public string strength_desc_after;
		public List<int> skill_id = new List<int>();
		public List<int> skill_level = new List<int>();

		/// <summary>
		/// Adds one class skill with its level.
		/// </summary>
		public void AddSkill(int id, int level)
		{
			skill_id.Add(id);
			skill_level.Add(level);
		}
	}

	public class CharacterActionInfo
	{
		public int action_id;
		/// <summary>
		/// The class name of the action, e.g. "CharacterActionMeleeAttack".
		/// </summary>
		public string action_type;
		public int range;
		public int fire_count;
		public int fire_angle;
		public int max_enemy_pass;
		public int shoot_range_min;
		public int shoot_range;
		public int shoot_range_angle;
		public int shoot_num;
		public int is_random;
		public int effect_id;
	}

	public class ActionEffectInfo
	{
		/// <summary>
		/// The effect of an action whose effect id is not in the table: no prefab, no sounds.
		/// </summary>
		public static readonly ActionEffectInfo None = new ActionEffectInfo();

		public int effect_id;
		public string effect_prefab = "";
		public string atk_sound = "";
		public string dmg_sound = "";
		public string destroy_effect = "";
	}

	/// <summary>
	/// An action with its effect, as the battle builds it.
	/// </summary>
	public class ActionImplInfo
	{
		public CharacterActionInfo @base;
		public ActionEffectInfo effect;

		public ActionImplInfo(CharacterActionInfo @base, ActionEffectInfo effect)
		{
			this.@base = @base;
			this.effect = effect;
		}
	}

	public class GameAICharacter
	{
		public int aiCharacterId;
		public int characterID;
		public int level;
		public int strengthGrade;
		/// <summary>
		/// The level of the leader and character skills.
		/// </summary>
		public int skill_level;
		public int[] skill_id = new int[3];
		public int[] skill_lv = new int[3];
		public float scale = 1.0f;
		/// <summary>
		/// A fixed hp when above 0.
		/// </summary>
		public int hp;

		public GameAICharacter()
		{
		}

		/// <summary>
		/// Reads one CharacterPreset.txt row.
		/// </summary>
		public GameAICharacter(CSVRow row)
		{
			aiCharacterId = Convert.ToInt32(row["ai_character_id"]);
			characterID = Convert.ToInt32(row["character_id"]);
			level = Convert.ToInt32(row["level"]);
			strengthGrade = Convert.ToInt32(row["strength_grade"]);
			skill_level = Convert.ToInt32(row["skill_level"]);
			for (int i = 0; i < skill_id.Length; ++i)
			{
				skill_id[i] = Convert.ToInt32(row["skill_id_" + i]);
				skill_lv[i] = Convert.ToInt32(row["skill_lv_" + i]);
			}
			scale = Convert.ToSingle(row["scale"]);
			hp = Convert.ToInt32(row["hp"]);
		}
	}

	public class CharacterSalePrice
	{
		public int silver;
		public int honorPoint;

		public CharacterSalePrice()
		{
		}

		public CharacterSalePrice(int silver, int honorPoint)
		{
			this.silver = silver;
			this.honorPoint = honorPoint;
		}

		public CharacterSalePrice(string silver, string honorPoint)
		{
			this.silver = Convert.ToInt32(silver);
			this.honorPoint = Convert.ToInt32(honorPoint);
		}
	}

	public class TrainingMaterialExpInfo
	{
		public int id;
		public int exp_multiple;
		/// <summary>
		/// Exp given as a training material, by strength grade.
		/// </summary>
		public int[] exp_table = new int[6];
	}

	public class TrainingSettingInfo
	{
		public int grade;
		public int training_period;
		public int target_cost;
		public int material_cost;
	}

	public class FusionChartInfo
	{
		public int result_id;
		public int[] material_id = new int[2];
	}

	public class DiscoverTbl
	{
		public int id;
		public int type;
		public int contents_type;
		public int shortcut_value;
		public bool is_release;

		public DiscoverTbl(int id, int type, int contents_type, int shortcut_value, bool is_release)
		{
			this.id = id;
			this.type = type;
			this.contents_type = contents_type;
			this.shortcut_value = shortcut_value;
			this.is_release = is_release;
		}
	}

	public class UserLevelTable
	{
		public int baseExp;
		public int maxAP;
		public int maxTeamCharacter;
		public int rewardtype;
		public int rewardvalue;
	}
	#endregion

	#region Skills
	public class SkillInfo
	{
		/// <summary>
		/// One branch of a skill: the attack and race it applies to and its value.
		/// </summary>
		public class BranchCondition
		{
			public int attack_type;
			public int race;
			public float skill_value;
			public int special_condition_type;
			public int special_condition_value;
		}

		public int id;
		public string name = "";
		public string desc = "";
		public string icon = "";
		public int skill_grade;
		public int skill_type;
		public int skill_category;
		public int buff_type;
		public int turn;
		public float turn_add;
		public float probability;
		public float probability_add;
		public float value_add;
		public int condition_class;
		public int condition_combo;
		public float condition_hp_min;
		public float condition_hp_min_add;
		public float condition_hp_max;
		public float condition_hp_max_add;
		public int condition_count_type;
		public int condition_count_min;
		public int condition_count_max;
		public int condition_maptype;
		public int condition_gamemode;
		public string my_effect = "";
		public string target_effect = "";
		public bool enable_skill_strength = true;
		public BranchCondition[] branch_condition = new BranchCondition[0];

		/// <summary>
		/// Levels above 1 add their per-level growth; level 1 and below give the base values.
		/// </summary>
		static int Steps(int skill_lv)
		{
			return Mathf.Max(skill_lv, 1) - 1;
		}

		public float GetSkillValue(int branch, int skill_lv)
		{
			return branch_condition[branch].skill_value + value_add * Steps(skill_lv);
		}

		public float GetFirstSkillValue(int skill_lv)
		{
			return GetSkillValue(0, skill_lv);
		}

		public int GetTurn(int skill_lv)
		{
			return turn + (int)(turn_add * Steps(skill_lv));
		}

		public float GetProbability(int skill_lv)
		{
			return probability + probability_add * Steps(skill_lv);
		}

		public float GetSkillConditionMinHP(int skill_lv)
		{
			return condition_hp_min + condition_hp_min_add * Steps(skill_lv);
		}

		public float GetSkillConditionMaxHP(int skill_lv)
		{
			return condition_hp_max + condition_hp_max_add * Steps(skill_lv);
		}

		public override string ToString()
		{
			return name;
		}
	}

	public class SkillStrengthCostInfo
	{
		public int skillGrade;
		public int[] costByLevel = new int[6];
	}

	public class LeaderSkillInfo
	{
		public int id;
		public int skill_grade;
		public string name;
		public string desc;
		public string icon;
		public int skill_type;
		public float skill_value;
		public float probability;
		public int buff_type;
		public int turn;
		public float turn_add;
		public float value_add;
		public float probability_add;
		public string target_buff_effect_name;
		public int target_character;
		public string effect_fullscreen_name;
		public int my_buff_type;
		public int my_buff_value;
		public string my_buff_effect_name;
		public string effect_sound_name;
		public bool enable_skill_strength;

		static int Steps(int level)
		{
			return Mathf.Max(level, 1) - 1;
		}

		public float GetSkillValue(int level)
		{
			return skill_value + value_add * Steps(level);
		}

		public float GetProbability(int level)
		{
			return probability + probability_add * Steps(level);
		}

		public int GetTurn(int level)
		{
			return turn + (int)(turn_add * Steps(level));
		}
	}

	/// <summary>
	/// Loads SkillInfo.txt. Each skill has branch{N}_attack_type, branch{N}_race, branch{N}_value,
	/// branch{N}_special_condition_type and branch{N}_special_condition_value columns from N = 0; a branch
	/// whose attack type cell is empty is unused. Row id 0 is the empty skill.
	/// </summary>
	IEnumerator LoadSkillInfoDB()
	{
		CSVObject csv = LoadCSVObject("SkillInfo.txt");
		if (csv == null)
		{
			CommonTools.LogError("can't find skill db");
			yield break;
		}

		foreach (CSVRow row in csv)
		{
			SkillInfo info = new SkillInfo();
			info.id = Convert.ToInt32(row["skill_id"]);
			info.name = row["name"];
			info.desc = row["desc"];
			info.icon = row["icon"];
			info.skill_grade = Convert.ToInt32(row["skill_grade"]);
			info.skill_type = Convert.ToInt32(row["skill_type"]);
			info.skill_category = Convert.ToInt32(row["skill_category"]);
			info.buff_type = Convert.ToInt32(row["buff_type"]);
			info.turn = Convert.ToInt32(row["turn"]);
			info.turn_add = Convert.ToSingle(row["turn_add"]);
			info.probability = Convert.ToSingle(row["probability"]);
			info.probability_add = Convert.ToSingle(row["probability_add"]);
			info.value_add = Convert.ToSingle(row["value_add"]);
			info.condition_class = Convert.ToInt32(row["condition_class"]);
			info.condition_combo = Convert.ToInt32(row["condition_combo"]);
			info.condition_hp_min = Convert.ToSingle(row["condition_hp_min"]);
			info.condition_hp_min_add = Convert.ToSingle(row["condition_hp_min_add"]);
			info.condition_hp_max = Convert.ToSingle(row["condition_hp_max"]);
			info.condition_hp_max_add = Convert.ToSingle(row["condition_hp_max_add"]);
			info.condition_count_type = Convert.ToInt32(row["condition_count_type"]);
			info.condition_count_min = Convert.ToInt32(row["condition_count_min"]);
			info.condition_count_max = Convert.ToInt32(row["condition_count_max"]);
			info.condition_maptype = Convert.ToInt32(row["condition_maptype"]);
			info.condition_gamemode = Convert.ToInt32(row["condition_gamemode"]);
			info.my_effect = row["my_effect"];
			info.target_effect = row["target_effect"];
			if (row.ContainsKey("enable_skill_strength"))
			{
				info.enable_skill_strength = Convert.ToBoolean(row["enable_skill_strength"]);
			}

			List<SkillInfo.BranchCondition> branches = new List<SkillInfo.BranchCondition>();
			for (int n = 0; row.ContainsKey("branch" + n + "_attack_type"); ++n)
			{
				string prefix = "branch" + n + "_";
				if (string.IsNullOrEmpty(row[prefix + "attack_type"]))
				{
					continue;
				}
				SkillInfo.BranchCondition branch = new SkillInfo.BranchCondition();
				branch.attack_type = Convert.ToInt32(row[prefix + "attack_type"]);
				branch.race = Convert.ToInt32(row[prefix + "race"]);
				branch.skill_value = Convert.ToSingle(row[prefix + "value"]);
				branch.special_condition_type = Convert.ToInt32(row[prefix + "special_condition_type"]);
				branch.special_condition_value = Convert.ToInt32(row[prefix + "special_condition_value"]);
				branches.Add(branch);
			}
			info.branch_condition = branches.ToArray();

			// A skill_id that appears twice throws here and stops this loader.
			_skillInfoDB.Add(info.id, info);

			if (info.id != 0)
			{
				if (!_skillIDSameGradeDB.ContainsKey(info.skill_grade))
				{
					_skillIDSameGradeDB.Add(info.skill_grade, new List<int>());
				}
				_skillIDSameGradeDB[info.skill_grade].Add(info.id);
			}
		}

		CommonTools.Log("SkillInfoDB Load Complete: " + _skillInfoDB.Count);
	}
	#endregion

	#region Items and shop
	public class ItemInfo
	{
		public int item_id;
		public int item_type;
		public string name;
		public string icon;
		public string use_after_text;
		public int max_gauge;
		public int param1;
		public string item_grade_text;
		public int recommend_product_id;
	}

	public class PackageItemInfo
	{
		public int package_id;
		public string name;
		public int[] reward_type = new int[5];
		public int[] reward_value = new int[5];
		public int[] reward_gauge = new int[5];
	}

	public class ItemShopProductInfo
	{
		public int product_id;
		public int category_id;
		public int item_id;
		public int package_id;
		public string product_name;
		public string google_id;
		public string apple_id;
		public int guage;
		public int sale_type;
		public int price;
		public int bonus_display;
		public string desc;
		public bool is_show;
		public bool is_show_client;
		public bool is_limited_period;

		/// <summary>
		/// The store's id of the product on this platform.
		/// </summary>
		public string GetItemShopStoreID()
		{
#if UNITY_IPHONE
			return apple_id;
#else
			return google_id;
#endif
		}
	}
	#endregion

	#region Maps, dungeons, quests
	public class MapInfo
	{
		public int mapID;
		public string prefab;
		public int maptype;
		public string desc;
		public string camera_mood_color;
		public float tiling_x;
		public float tiling_y;
		public string camera_effect;
		public string screen_overwrap_shader;
		public string guidelineColor;
		public string guidearrowColor;
		public int pvp_ranking_map;
		public string pvp_ranking_mininmap;
	}

	public class DungeonInfo
	{
		public int id;
		public string name;
		public int recommend_grade;
		public string recommend_text;
		public int last_stage_ai_power;
		public int page_id;
		public int region_coordinate_x;
		public int region_coordinate_y;
		public string worldmap_image;
		public int worldmap_unlock;
		public string text_string;
		public int grade_min;
		public int grade_max;
	}

	public class DungeonStageInfo
	{
		public int dungeon_id;
		public int stage_index;
		public int reward_money;
		public int reward_exp;
		public int map_feature_id;
		public int[] reward_type = new int[4];
		public int[] reward_value = new int[4];
		public int map_id;
		public int enemy_turn_point;
		public int ap;
		public int turn_limit;
		public int turnover_win_team;
		public bool user_win_allkill;
		public bool user_win_kill_leader;
		public bool user_win_destroy_base;
		public bool com_win_allkill;
		public bool com_win_kill_leader;
		public bool com_win_destroy_base;
		public int leader_index;
		public string win_condition_text;
		public List<int> spawn_object_srl = new List<int>();
		public AIAggression ai_aggression;
		public int ai_power;
		public int boss_display;

		/// <summary>
		/// The win condition text with its [turn] tag filled in.
		/// </summary>
		public string GetWinCoditionText()
		{
			return win_condition_text.Replace("[turn]", turn_limit.ToString());
		}
	}

	public class DungeonFirstReward
	{
		public int set_id;
		public int dungeon_id;
		public int first_reward_type;
		public int first_reward_value;
	}

	public class UnlockMenuInfo
	{
		public string contents_code;
		public int user_level;
		public int tutorial_id;
		public string message_box_text;
		public string shortcut_scene;
		public string contents_name;
		public bool new_mark;
		public int pve_base_id;
		public List<int> pve_base_id_list = new List<int>();
	}

	public class DailyQuestInfo
	{
		public int quest_id;
		public int quest_status;
		public string quest_name;
		public string quest_desc;
		public string quest_icon;
		public int reward_type;
		public int reward_value;
		public int condition_count;
		public string contents_code;
		public int on;
	}

	public class BigBossInfo
	{
		public int giant_boss_id;
		public int boss_type;
		public string name;
		public string story;
		public string prefab;
		public int hp;
		public int defense;
		public int pattern_change_hp;
		public string[] function_1 = new string[4];
		public string[] function_value_1 = new string[4];
		public string[] function_2 = new string[4];
		public string[] function_value_2 = new string[4];
		public float[] parts_dmg_ratio = new float[4];
		public int[] power_1 = new int[4];
		public int[] power_2 = new int[4];
		public string desc;
		public string sprite_name;
		public string illust_name;
		public string fullsize_illust_name;
		public string icon_name;
		public int battle_id;
		public CharacterRace race;
	}

	public partial class RaidBossPattern
	{
		public int giant_boss_id;
		public string state;
		public int turn;
		public int[] skill_id;
		public int[] skill_probability;
	}

	/// <summary>
	/// Loads MapObjectPreset.txt: the stats that a PvE base's object_N_value gives a map object.
	/// </summary>
	IEnumerator LoadMapObjectPreSet()
	{
		CSVObject csv = LoadCSVObject("MapObjectPreset.txt");
		if (csv == null)
		{
			CommonTools.LogError("can't find map object preset db");
			yield break;
		}

		foreach (CSVRow row in csv)
		{
			MapObjectPresetInfo info = new MapObjectPresetInfo();
			info.object_id = Convert.ToInt32(row["object_id"]);
			info.towerType = (TowerType)Convert.ToInt32(row["tower_type"]);
			info.max_hp = Convert.ToInt32(row["max_hp"]);
			info.defence = Convert.ToInt32(row["defence"]);
			info.power = Convert.ToInt32(row["power"]);
			info.bomb_radius = Convert.ToInt32(row["bomb_radius"]);
			info.bomb_power = Convert.ToInt32(row["bomb_power"]);
			_mapObjectPresetInfo.Add(info.object_id, info);
		}

		CommonTools.Log("MapObjectPreset Load Complete: " + _mapObjectPresetInfo.Count);
	}

	public MapObjectPresetInfo GetMapObjectPresetInfo(int object_id)
	{
		MapObjectPresetInfo info;
		_mapObjectPresetInfo.TryGetValue(object_id, out info);
		return info;
	}

	/// <summary>
	/// Null when the id is not in the combo bonus table.
	/// </summary>
	public ComboBonusInfo GetComboBonusInfo(int id)
	{
		ComboBonusInfo info;
		_comboBonusInfoDic.TryGetValue(id, out info);
		return info;
	}

	/// <summary>
	/// Null when the game mode has no combo bonuses.
	/// </summary>
	public List<ComboBonusInfo> GetComboBonusList(global::BattleSetupInfo.GameMode gameMode)
	{
		List<ComboBonusInfo> list;
		_comboBonusInfoList.TryGetValue(gameMode, out list);
		return list;
	}
	#endregion

	#region Weapons
	public class WeaponInfo
	{
		public int weapon_id;
		public string name;
		public int grade;
		public int slot_type;
		public string img_name;
		public int stat_type;
		public int stat_value;
		public float add_value;
		public string desc;
		public int character_strength_grade;
		public int class_type;
		public int tier;
		public int character_original_id;
		public int character_id;
		public int character_skill_id;
		public int slot_weapon_grade_condition;
		public int slot_weapon_strength_condition;
		public string set_id;
		public bool is_release;

		/// <summary>
		/// A weapon belongs to a set when its set id is filled and not "0".
		/// </summary>
		public bool IsSet()
		{
			return !string.IsNullOrEmpty(set_id) && set_id != "0";
		}

		/// <summary>
		/// An exclusive weapon names the unit it belongs to.
		/// </summary>
		public bool IsExclusive()
		{
			return character_original_id > 0;
		}

		/// <summary>
		/// Tiers above the first get the rare glow.
		/// </summary>
		public bool IsHighTier()
		{
			return tier > 1;
		}

		/// <summary>
		/// The stat value grows by add_value at each strength grade.
		/// </summary>
		public int GetStatValueByStrengthGrade(int strengthGrade)
		{
			return stat_value + (int)(add_value * strengthGrade);
		}

		/// <summary>
		/// The weapon's value for that stat, 0 for any other stat.
		/// </summary>
		public int GetStatValueByStatType(int statType, int strengthGrade)
		{
			return statType == stat_type ? GetStatValueByStrengthGrade(strengthGrade) : 0;
		}
	}

	public class WeaponSetInfo
	{
		public string id;
		public string name;
		public int grade;
		public int attack_weapon_id;
		public int defense_weapon_id;
		public int accessory_weapon_id;
		public int hp;
		public int power;
		public int defense;
		public int mass;
		public int speed;
		public int hp_add;
		public int power_add;
		public int defense_add;
		public int mass_add;
		public int speed_add;
		public int set_character_original_id;
		public int set_character_id;
		public int set_character_skill_id;
		public bool appear;
	}
	#endregion

	#region PvP
	public class PVPGradeInfo
	{
		public int grade_id;
		public string grade_name;
		public int condition_land_min;
		public int condition_land_max;
		public int condition_ranking_min;
		public int condition_ranking_max;
		public int reward_type;
		public int reward_value;
		public int reward_type2;
		public int reward_value2;
	}

	public class PVPTaxStorageInfo
	{
		public int tax_storage_level;
		public int capacity;
		public int tax_recovery;
		public int upgrade_cost;
		public int unlock_level;
		public string image;
	}

	public class PVPDefenseTowerInfo
	{
		public int building_slot_idx;
		public int level;
		public int upgrade_cost;
		public int hp;
		public int power;
		public int defense;
		public int repair_silver_per_1;
		public int unlock_tax_storage_level;
		public int fire_count;
		public int cannon_power;
		public string prefab_name;
		public string towerName;
		public string missile_prefab_name;
	}

	public class PVPMercenary
	{
		public int level;
		public int character_id;
		public int character_level;
		public int character_strength_grade;
		public int upgrade_cost;
		public int unlock_tax_storage_level;
	}

	public class PVPUserBaseMapInfo
	{
		public int id;
		public string name;
		public string desc;
		public string image;
		public int map_id;
		public int limit_lv;
	}
	#endregion

	#region Infinity tower
	/// <summary>
	/// One round of a tower level: its enemies and win conditions.
	/// </summary>
	public class GameInfinityTowerRoundInfo
	{
		public int level;
		public int round;
		public bool userWinAllkill;
		public bool userWinLeaderkill;
		public bool userWinDestoryBase;
		public bool comWinAllkill;
		public bool comWinKillLeader;
		public bool comWinDestroyBase;
		public int leader_index;
		public AIAggression aiAggression;
		public int ai_power;
		public List<int> spawnObjectSerials = new List<int>();

		public List<long> CloneSpawnObjectSerials()
		{
			return spawnObjectSerials.ConvertAll(serial => (long)serial);
		}
	}
	#endregion
}
