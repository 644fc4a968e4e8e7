/*
 * Holds the row types that a partial GameDB MonoBehaviour uses for battle, raid, guild, PvE, maze,
 * arena, skill, VIP and event data. Most classes are plain field holders whose fixed-size arrays
 * and empty collections are created up front, so a loader can write by index or call Add without
 * null checks. GameMazeBase, GamePvEBase and GamePvERegion fill themselves from a CSVRow in their
 * constructors. They read named columns and walk numbered column series until a key is missing.
 * BalanceSettingBuyAp must have Parse called before getCost. ParsedGameDB keeps a table as
 * serializable rows and rebuilds it as a column-major 2D array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class GameDB : MonoBehaviour
{
    public partial class RaidBossPattern
    {
        /// <summary>
        /// Both arrays get the same length of eleven zeroed slots, so a single index can walk them
        /// together without resizing.
        /// </summary>
        public RaidBossPattern()
        {
            skill_id = new int[11];
            skill_probability = new int[11];
        }
    }

    /// <summary>
    /// Describes one giant raid boss skill: three function-name strings, a turn and target value,
    /// and a fixed block of integer parameters.
    /// </summary>
    public class RaidBossSkill
    {
        public int giant_boss_id;
        public string prefunction;
        public string function;
        public string attackfunction;
        public string name;
        public string description;
        public int turn;
        public int target;
        public int[] parameter;

        public RaidBossSkill()
        {
            // The six parameter slots start at zero, so unused parameters read as 0 rather than
            // throwing on index.
            parameter = new int[6];
        }
    }

    /// <summary>
    /// Setup for one battle: map, AP cost, turn rules, which win conditions apply to each side, AI
    /// behaviour and the objects to spawn.
    /// </summary>
    public class BattleSetupInfo
    {
        public int game_mode;
        public int battle_id;
        public int map_id;
        public string name;
        public string desc;
        public string tip;
        public int enemy_turn_point;
        public int ap;
        public int turn_limit;
        public int turnover_win_team;
        public bool user_win_allkill;
        public bool user_win_destroy_base;
        public bool com_win_allkill;
        public bool com_win_kill_leader;
        public bool com_win_destroy_base;
        public int leader_index;
        public int giant_boss_id;
        public string win_condition_text;
        public AIAggression ai_aggression;
        public int ai_power;
        public string bg_image;
        public int map_feature_id;
        /// <summary>
        /// Starts empty rather than null, so readers can iterate or Add without a null check.
        /// </summary>
        public List<int> spawn_object_srl = new List<int>();
    }

    /// <summary>
    /// Cost and three material groups for one strength grade; each group has a count plus a
    /// six-slot array.
    /// </summary>
    public class CharacterStrengthInfo
    {
        public int strength_grade;
        public int grade;
        public int cost;
        public int material_1_count;
        public int material_2_count;
        public int material_3_count;
        public int[] material_1 = new int[6];
        public int[] material_2 = new int[6];
        public int[] material_3 = new int[6];
    }

    public class CharacterEvolutionMaterial
    {
        public int result_id;
        /// <summary>
        /// material_id and material_count are parallel three-slot arrays; the same index pairs an
        /// id with its count.
        /// </summary>
        public int[] material_id = new int[3];
        public int[] material_count = new int[3];
    }

    public class CharacterEvolutionInfo
    {
        public int character_id;
        public int cost;
        /// <summary>
        /// Keyed by EvolutionType, so there is at most one material set per type; Dictionary.Add
        /// with an existing type throws ArgumentException.
        /// </summary>
        public Dictionary<EvolutionType, CharacterEvolutionMaterial> material = new Dictionary<EvolutionType, CharacterEvolutionMaterial>();
    }

    /// <summary>
    /// Each map feature has two conditions, each given as a type with a min..max value range, plus
    /// a buff type, value and turn count.
    /// </summary>
    public class MapFeatureInfo
    {
        public string name;
        public string desc;
        public int mapfeature_type;
        public int condition_type1;
        public int condition_value_min1;
        public int condition_value_max1;
        public int condition_type2;
        public int condition_value_min2;
        public int condition_value_max2;
        public int buff_type;
        public int buff_value;
        public int turn;
    }

    public class MissionInfo
    {
        public string desc;
        public int mission_type;
        public int mission_param;
        public int mission_value;
    }

    public class SkillStrengthInfo
    {
        public int skill_lv;
        public int leader_skill_strength_condition;
        public int character_skill_strength_condition;
        public int[] skill_material_grade = new int[6];
        public int[] skill_material_cost = new int[6];
        public int[] add_skill_strength_condition = new int[3];
    }

    /// <summary>
    /// Covers the strength grades from strength_grade_min to strength_grade_max for one weapon,
    /// with three parallel material id/count slots.
    /// </summary>
    public class WeaponStrengthInfo
    {
        public int weapon_id;
        public int strength_grade_min;
        public int strength_grade_max;
        public int[] material_id = new int[3];
        public int[] material_count = new int[3];
    }

    /// <summary>
    /// サーバーに配信テストしてもらうためのデバッグ用CSV.
    /// </summary>
    public class FreeRewardInfo
    {
        public string key;
        public int vip;
        public int timeType;        // 0:不定、1:期間
        public int rewardType;
        public int rewardValue;
        public string title;
        public string desc;
        /// <summary>
        /// Holds untyped entries, so a reader must check or cast each item's type before use.
        /// </summary>
        public List<object> eventList = new List<object>();

        public class EventTime
        {
            public DateTime begin;
            public DateTime end;

            /// <summary>
            /// Both strings go through DateTime.Parse, so text the current culture cannot read
            /// throws FormatException out of the constructor.
            /// </summary>
            public EventTime(string strBegin, string strEnd)
            {
                begin = GetDateTime(strBegin);
                end = GetDateTime(strEnd);

                // 開始時間と終了時間が同じ場合は期間内とする.
                if(begin == end) {
                    // Example: begin and end both parse to midnight of the same day, so end
                    // becomes 23:59:59.9999999 of that day and the single date covers the whole
                    // day.
                    end = end.AddDays(1).AddTicks(-1);
                }
            }

            /// <summary>
            /// Thin wrapper so both bounds are parsed the same way; no format or culture is passed.
            /// </summary>
            DateTime GetDateTime(string strTime)
            {
                return DateTime.Parse(strTime);
            }
        }
    }

    /// <summary>
    /// One monthly fixed-amount pack: crystals granted on start and per day, an accumulated bonus,
    /// and a special reward paid after a number of days.
    /// </summary>
    public class MonthlyFixedAmount
    {
        public int id;                          // 月額固定報酬パック商品のID
        public int immediate_reward_crystal;    // 起動時に付与される日にちに応じたクリスタルの数
        public int daily_reward_crystal;        // 前回のログインから一定時間が経つと付与される日にちに応じたクリスタルの数
        public int add_reward_crystal;          // 累積加算報酬
        public int special_reward_type;         // 特別ボーナスの報酬タイプ
        public int special_reward_value;        // 特別ボーナスの報酬タイプの値
        public int special_reward_count;        // 特別ボーナスの報酬タイプの個数
        public int special_accumulate_count;    // 特別ボーナスの日数
    }

    /// <summary>
    /// Per-VIP-level limits and bonuses; several counts and ratios are read raw, and the three
    /// properties below derive flags from them.
    /// </summary>
    public class VipLevelInfo
    {
        public int vip_level;                           // vipレベル
        public int vip_point;                           // vipに必要な累積課金額
        public string name;                             // 表示用VIP名
        public int reward_quickbattle_ticket;           // チケットで購入できるチケット数
        public int reward_quickbattle_crystal;          // クリスタルで購入できるチケット数
        public int reward_resurrection;                 // 追加の蘇生回数
        public int reward_pvp_shield;                   // 追加のシールド
        public bool reward_pvp_charge_attackcount;      // チャージの初期回数
        public int reward_dungeon_reset;                // 洞窟の報酬受け取り回数
        public int reward_buy_silver;                   // 銀貨の最大購買数
        public int reward_buy_ap;                       // APの最大購買数
        public FeatureState reward_quickbattle_10;      // 10回のオート周回
        public FeatureState reward_quickbattle_1;       // 1回のオート周回
        public int reward_tax_summonstone_bonus_ratio;  // 召喚の税金結果の報酬倍率
        public int reward_pvp_honorpoint_bonus_ratio;   // PVP勝利時のPvP報酬倍率
        public int reward_bossbattle_count;             // ボスバトルの報酬受け取り回数
        public int reward_pvp_tower;
        public int guild_shop_free_reset;
        public int arena_shop_free_reset;
        public int reward_pveweekly_reset;
        public int infinityTower_count_reset;

        /// <summary>
        /// True for every FeatureState except NotSupported, so any other state of
        /// reward_quickbattle_1 enables PvE auto-battle support.
        /// </summary>
        public bool reward_pve_autobattle_support { get { return reward_quickbattle_1 != FeatureState.NotSupported ? true : false; } }
        /// <summary>
        /// Zero still counts as buyable; only a negative reward_buy_ap turns AP buying off. The
        /// same rule applies to silver below.
        /// </summary>
        public bool can_buy_ap { get { return reward_buy_ap >= 0; } }
        public bool can_buy_silver { get { return reward_buy_silver >= 0; } }
    }

    public class GuildEmblemInfo
    {
        public int index;
        public string icon_file_name;
        public int condition;
        public float value;
    }

    public class GuildRankRewardInfo
    {
        public string name;
        public int crystal;
        public int guild_point;
    }

    /// <summary>
    /// Guild dungeon setup, close to BattleSetupInfo but with guild-specific payouts
    /// (hunting_point, guild_exp, guild_point).
    /// </summary>
    public class GuildDungeonInfo
    {
        public int dungeon_id;
        public int map_id;
        public string name;
        public int pre_dungeion_id;
        public int leader_index;
        public int turn_limit;
        public int enemy_turn_point;
        public int turnover_win_team;
        public string desc;
        public string win_condition_text;
        public int map_feature_id;
        public bool user_win_all_kill;
        public bool user_win_leader_kill;
        public bool user_win_destory_base;
        public bool com_win_all_kill;
        public bool com_win_kill_leader;
        public bool com_win_destory_base;
        public int leader_character_spawn_index;
        public AIAggression ai_aggression;
        public int hunting_point;
        public int guild_exp;
        public int guild_point;
        public List<int> _spawn_object_Id_List = new List<int>();
        public List<RandomRewardMgr.RandomRewardBox> _displayRewardList = new List<RandomRewardMgr.RandomRewardBox>();
        
        /// <summary>
        /// Returns the stored list itself, not a copy, so changes made by the caller show up in
        /// this object.
        /// </summary>
        public List<int> GetAllSpawnObjects() {
            return _spawn_object_Id_List;
        }

        public List<RandomRewardMgr.RandomRewardBox> GetDisplayRewardList() {
            return _displayRewardList;
        }
    }

    public class GuildHuntingPointReward
    {
        public int index;
        public int condition_point;
        public int reward_type;
        public int reward_value;
    }

    /// <summary>
    /// One rank bracket from rank_value_min to rank_value_max, paying up to MAX_ARENA_REWARD
    /// rewards through parallel type/value/count arrays.
    /// </summary>
    public class ArenaRewardInfo
    {
        public const int MAX_ARENA_REWARD = 3;    // 順位制プレイ表彰で配布される報酬の種類
        public string name;
        public int rank_value_min;
        public int rank_value_max;
        public int[] reward_type;
        public int[] reward_value;
        public int[] reward_count;

        public ArenaRewardInfo()
        {
            // All three arrays take their length from MAX_ARENA_REWARD, so index i refers to the
            // same reward in each.
            reward_type = new int[MAX_ARENA_REWARD];
            reward_value = new int[MAX_ARENA_REWARD];
            reward_count = new int[MAX_ARENA_REWARD];
        }
    }

    /// <summary>
    /// Timed show/hide of one UI object in a scene: start time, interval, repeat count, object path
    /// and target active state.
    /// </summary>
    public class GameUIOnOffInfo
    {
        public string sceneName;
        public float startTime;
        public float deltaTime;
        public int loopCount;
        public string parentObject;
        public string objectPath;
        public bool active;
    }

    public class GuildLevelInfo
    {
        public int level;
        public int userNumber;
        public int levelUpExp;
    }

    /// <summary>
    /// Stats for one map object preset: HP, defence, power, and the radius and power of its bomb.
    /// </summary>
    public class MapObjectPresetInfo
    {
        public int object_id;
        public TowerType towerType;
        public int max_hp;
        public int defence;
        public int power;
        public int bomb_radius;
        public int bomb_power;
    }

    /// <summary>
    /// Price table for buying AP with crystals. Parse must run before getCost, because the table is
    /// only created in Parse.
    /// </summary>
    public class BalanceSettingBuyAp
    {
        /// <summary>
        /// Matches the ten keys buy_ap_crystal_1 to buy_ap_crystal_10 read in Parse.
        /// </summary>
        const int AP_COST_TABLE_LENGTH = 10;

        public int apPerBuy;
        /// <summary>
        /// Null until Parse runs; calling getCost earlier throws NullReferenceException.
        /// </summary>
        int[] apCostTable;

        public BalanceSettingBuyAp()
        {
            apPerBuy = 0;
        }

        /// <summary>
        /// Uses the Dictionary indexer, so a missing buy_ap_gauge or buy_ap_crystal_N key throws
        /// KeyNotFoundException and leaves the object partly filled.
        /// </summary>
        public void Parse(Dictionary<string, int> _balanceSetting)
        {
            apPerBuy = _balanceSetting["buy_ap_gauge"];

            apCostTable = new int[AP_COST_TABLE_LENGTH];
            for (int i = 0; i < apCostTable.Length; ++i) {
                // Keys are numbered from 1 while the array is indexed from 0, so slot 0 holds
                // buy_ap_crystal_1.
                string key = "buy_ap_crystal_" + (i + 1);
                apCostTable[i] = _balanceSetting[key];
            }
        }

        /// <summary>
        /// Clamps the purchase count into the table. Example: count 4 gives index 4, the price from
        /// buy_ap_crystal_5. Count -2 gives index 0. Count 25 gives index 9, so the tenth price
        /// repeats for every later purchase.
        /// </summary>
        public int getCost(int userBuyApCount)
        {
            int index = Mathf.Clamp(userBuyApCount, 0, apCostTable.Length - 1);
            return apCostTable[index];
        }
    }

    /// <summary>
    /// Unity3DはDictionary非対応ですが、データ共有のために配列で連携
    /// </summary>
    [Serializable]
    public class ParsedGameDB
    {
        /// <summary>
        /// One table row's cells as strings; marked Serializable so Unity can store it inside
        /// ParsedGameDB.
        /// </summary>
        [Serializable]
        public class Row{
            public string[] values;
        }
        public string filename;
        /// <summary>
        /// Column names, in the same order as each Row's values.
        /// </summary>
        public string[] header;
        public Row[] rows;

        public string[] LoadHeader ()
        {
            // Returns the stored array itself, so edits by the caller change this object.
            return header;
        }

        /// <summary>
        /// Transposes row-major storage into a [column, row] array. Example: 2 rows of 3 cells give
        /// an array sized [3, 2], and rows[1].values[2] lands at [2, 1].
        /// </summary>
        public string[,] LoadValues ()
        {
            // With no rows it returns null instead of an empty array, so callers must check for
            // null.
            if (rows.Length == 0) {
                return null;
            }
            // The width is taken from the first row only. A later, longer row throws
            // IndexOutOfRangeException, and a shorter one leaves null cells.
            string[,] values = new string[rows[0].values.Length, rows.Length];
            for (int rowIndex = 0; rowIndex < rows.Length; ++rowIndex) {
                for (int colIndex = 0; colIndex < rows[rowIndex].values.Length; ++colIndex) {
                    values[colIndex, rowIndex] = rows[rowIndex].values[colIndex];
                }
            }
            return values;
        }
    }

    /// <summary>
    /// Difficulty level plus three item id slots for a custom event.
    /// </summary>
    public class CustomEventInfo
    {
        public int difficult = 0;
        public int[] item_id;

        public CustomEventInfo()
        {
            item_id = new int[3];
        }
    }

    /// <summary>
    /// Reward paid at a score threshold, with up to four rewards in parallel type/value/count
    /// arrays.
    /// </summary>
    public class CustomEventScoreReward
    {
        public int score = 0;
        public string name;
        public int[] reward_type;
        public int[] reward_value;
        public int[] reward_count;

        public CustomEventScoreReward()
        {
            reward_type = new int[4];
            reward_value = new int[4];
            reward_count = new int[4];
        }
    }

    /// <summary>
    /// Reward bracket selected by a condition type and a min..max range, with four parallel reward
    /// slots.
    /// </summary>
    public class CustomEventRankReward
    {
        public string name;
        public int condition_type;
        public int condition_value_min;
        public int condition_value_max;
        public int[] reward_type;
        public int[] reward_value;
        public int[] reward_count;

        public CustomEventRankReward()
        {
            reward_type = new int[4];
            reward_value = new int[4];
            reward_count = new int[4];
        }
    }

    /// <summary>
    /// Data for one ultimate skill level: kind, targeting, race, cooldown, effect assets and
    /// parameter arrays that GetDesc substitutes into text.
    /// </summary>
    public class UltimateSkillInfo
    {
        public enum SkillType
        {
            /// <summary>
            /// The numbers are explicit and jump from 8 to 20, so casting an integer to SkillType
            /// depends on these exact values.
            /// </summary>
            None = -1,
            FixedDamageAttack = 0,
            PercentDamageAttack = 1,
            AttachMyTeamBuff = 2,
            DettachMyTeamDebuff = 3,
            AttachOppTemDebuff = 4,
            ActivateMyTeam = 5,
            Revival = 6,
            AttachSelfBuff = 7,
            Transformation = 8,
            AddDamage = 20,
            MirrorImage = 21,
            StatUp = 22,
            CriticalAttack = 23,
            Elemental = 24,
            MultiMissile = 25,
            AreaDamage = 26,
            ResistDamage = 27,
            ShootTeam = 28,
            GroupHeal = 29,
            ExpandArea = 30,
            BigShoot = 31,
            AbsorbDamage = 32,
        }

        public enum TargetType   // create.py
        {
            /// <summary>
            /// No member has the value 0, so casting 0 yields an unnamed TargetType value rather
            /// than None.
            /// </summary>
            None = -1,
            Self = 1,
            MyTeamCollision = 2,
            OppTeamCollision = 3,
            OppTarget = 4,
            MyTeamAll = 5,
            OppTeamAll = 6,
        }

        public int id;
        public int level;
        public int grade;
        public int nameId;
        public int descId;
        public int cooldownMax;
        public SkillType skillType;
        public TargetType targetType;
        public CharacterRace race;
        public string icon;
        public string screenEffect;
        public string effectSound;
        /// <summary>
        /// Seven slots, matching the placeholders [tparam1] to [tparam7] that GetDesc replaces.
        /// </summary>
        public int[] targetParam = new int[7];
        public string[] stringParam = new string[2];
        public int[] raceParam = new int[4];

        /// <summary>
        /// Replaces placeholders in a single pass over the text. Example: "Deal [tparam1] damage"
        /// with targetParam[0] = 150 becomes "Deal 150 damage". [race] becomes the localized text
        /// for the key "RACE_" plus the upper-cased name of race. [rparamN] takes raceParam[N-1].
        /// Placeholders with no matching slot stay in the text.
        /// </summary>
        public string GetDesc(string descOrigin)
        {
            string result = descOrigin;
            for (int i = 0; i < targetParam.Length; ++i) {
                result = result.Replace(string.Format("[tparam{0}]", i + 1), targetParam[i].ToString());
            }
            // Reads Localization.instance, so the localization singleton must exist before this is
            // called.
            result = result.Replace("[race]", Localization.instance.Get("RACE_" + race.ToString().ToUpper()));
            for (int i = 0; i < raceParam.Length; ++i) {
                result = result.Replace(string.Format("[rparam{0}]", i + 1), raceParam[i].ToString());
            }

            return result;
        }

        /// <summary>
        /// Maps the string "0" to an empty string and returns every other value unchanged. Example:
        /// "0" gives "", and "fx" stays "fx".
        /// </summary>
        public static string ToString(string value)
        {
            return value == "0" ? string.Empty : value;
        }
    }

    /// <summary>
    /// Unlock and experience costs for one ultimate skill level, with five per-grade character
    /// counts for each.
    /// </summary>
    public class UltimateSkillUpgradeInfo
    {
        public int level;
        public int unlockCondition;
        public int unlockGold;
        public int expMax;
        public int expGold;
        public int[] unlockGradeChars = new int[5];
        public int[] expGradeChars = new int[5];
    }

    public class ComboBonusInfo
    {
        public enum BonusType	//create.py: bonusType
        {
            /// <summary>
            /// Members after Power count up by one from 1: Power 1, Defence 2, Speed 3, Critical 4,
            /// PassiveSkillLv 5, HeroExp 6, UserExp 7, Money 8.
            /// </summary>
            Power = 1,
            Defence,
            Speed,
            Critical,
            PassiveSkillLv,
            HeroExp,
            UserExp,
            Money,

            /// <summary>
            /// An alias with the value 5, the same as PassiveSkillLv; it does not add a ninth
            /// member.
            /// </summary>
            StatCount = PassiveSkillLv // PassiveSkillLv以前がステータス系
        }

        public int id;
        public BonusType bonusType;
        public int value;
        public int probability;
        public string desc;

        /// <summary>
        /// True for Power through PassiveSkillLv (values 1 to 5) and false for HeroExp, UserExp and
        /// Money. Undefined values below 6, such as 0, also return true.
        /// </summary>
        public bool CanAttachToActor()
        {
            return bonusType < BonusType.HeroExp;
        }
    }

    /// <summary>
    /// One maze stage, built directly from a CSV row. It holds battle rules, spawns, seven score
    /// thresholds and three reward character ids.
    /// </summary>
    public class GameMazeBase
    {
        /// <summary>
        /// Loads in the constructor, so a missing column or an unparsable cell throws out of new
        /// GameMazeBase(row).
        /// </summary>
        public GameMazeBase(CSVRow row)
        {
            LoadDB(row);
        }

        public int id { get; set; }
        public int prevMazeBaseID { get; set; }
        public string name { get; set; }
        public string desc { get; set; }
        public string winConditionText { get; set; }
        public int ap { get; set; }
        public bool userWinAllkill { get; set; }
        public bool userWinLeaderkill { get; set; }
        public bool userWinDestoryBase { get; set; }
        public bool comWinAllkill { get; set; }
        public bool comWinKillLeader { get; set; }
        public bool comWinDestoryBase { get; set; }
        public int turnLimit { get; set; }
        public int enemyTurnPoint { get; set; }
        public int turnoverWinTeam { get; set; }
        public int mapID { get; set; }
        public int leaderCharacterSpawnIndex { get; set; }
        public AIAggression aiAggression { get; set; }
        public int summonStone { get; set; }

        public int unlockCharacterId;

        /// <summary>
        /// Stored as long although the loader adds int ids; the values are widened as they are
        /// added.
        /// </summary>
        List<long> _spawnObjectIdList = new List<long>();
        List<int> _gradePoints = new List<int>();
        List<int> _rewardCharacterIDs = new List<int>();

        /// <summary>
        /// Returns a copy, so callers can change the list without affecting this stage.
        /// </summary>
        public List<long> GetAllSpawnObjects()
        {
            return new List<long>(_spawnObjectIdList);
        }
        /// <summary>
        /// Counts how many thresholds the score reaches, stopping at the first one it misses.
        /// Example: thresholds 100, 200 … 700 and score 250 pass 100 and 200, then stop at 300, so
        /// the result is 2. A score of 50 gives 0, and 700 or more gives 7.
        /// </summary>
        public int CalculateGrade(int score)
        {
            int grade = 0;
            for (; grade < 7; ++grade) {
                if (score < _gradePoints[grade]) {
                    break;
                }
            }

            return grade;
        }

        /// <summary>
        /// Linear search over the three reward ids read by LoadDB.
        /// </summary>
        public bool IsRewardCharacter(int character_id)
        {
            foreach (int id in _rewardCharacterIDs) {
                if (id == character_id) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads cells by column name. Convert.ToInt32 throws FormatException on non-numeric text,
        /// and Convert.ToBoolean on a string accepts only "true" or "false" in any case. The lists
        /// are appended to and never cleared, so a second LoadDB on the same object adds duplicate
        /// entries.
        /// </summary>
        public void LoadDB(CSVRow row)
        {
            id = Convert.ToInt32(row["base_id"]);
            prevMazeBaseID = Convert.ToInt32(row["pre_base_id"]);
            name = row["name"];
            desc = row["desc"];
            winConditionText = row["win_condition_text"];
            ap = Convert.ToInt32(row["ap"]);
            userWinAllkill = Convert.ToBoolean(row["user_win_allkill"]);
            userWinLeaderkill = false;  // 実装予定がないので強制false
            userWinDestoryBase = Convert.ToBoolean(row["user_win_destroy_base"]);
            comWinAllkill = Convert.ToBoolean(row["com_win_allkill"]);
            comWinKillLeader = Convert.ToBoolean(row["com_win_kill_leader"]);
            comWinDestoryBase = Convert.ToBoolean(row["com_win_destroy_base"]);
            enemyTurnPoint = Convert.ToInt32(row["enemy_turn_point"]);
            turnLimit = Convert.ToInt32(row["turn_limit"]);
            turnoverWinTeam = Convert.ToInt32(row["turnover_win_team"]);
            mapID = Convert.ToInt32(row["map_id"]);

            // Walks spawn0_object_srl, spawn1_object_srl, … until a key is absent, skipping ids of
            // 0 or less. Example: spawn0 = 12, spawn1 = 0, spawn2 = 7 gives [12, 7], so list
            // positions need not match column numbers.
            int index = 0;
            while (row.ContainsKey(string.Format("spawn{0}_object_srl", index))) {
                int object_srl = Convert.ToInt32(row[string.Format("spawn{0}_object_srl", index)]);
                if (object_srl > 0) {
                    _spawnObjectIdList.Add(object_srl);
                }
                ++index;
            }
            leaderCharacterSpawnIndex = Convert.ToInt32(row["leader_index"]);
            // Enum.Parse accepts a member name or a numeric string, is case-sensitive, and throws
            // ArgumentException on anything else.
            aiAggression = (AIAggression)Enum.Parse(typeof(AIAggression), row["ai_aggression"]);

            // Seven thresholds added in order C, C+, B, B+, A, A+, S; CalculateGrade relies on
            // this order and on exactly seven entries being present.
            _gradePoints.Add(Convert.ToInt32(row["point_for_C"]));
            _gradePoints.Add(Convert.ToInt32(row["point_for_Cplus"]));
            _gradePoints.Add(Convert.ToInt32(row["point_for_B"]));
            _gradePoints.Add(Convert.ToInt32(row["point_for_Bplus"]));
            _gradePoints.Add(Convert.ToInt32(row["point_for_A"]));
            _gradePoints.Add(Convert.ToInt32(row["point_for_Aplus"]));
            _gradePoints.Add(Convert.ToInt32(row["point_for_S"]));

            _rewardCharacterIDs.Add(Convert.ToInt32(row["reward1_character_id"]));
            _rewardCharacterIDs.Add(Convert.ToInt32(row["reward2_character_id"]));
            _rewardCharacterIDs.Add(Convert.ToInt32(row["reward3_character_id"]));

            summonStone = Convert.ToInt32(row["summon_stone"]);

            unlockCharacterId = Convert.ToInt32(row["unlock_character_srl"]);
        }
    }

    /// <summary>
    /// One PvE stage, built from a CSV row. It holds battle rules, spawns, named map-object
    /// presets, display rewards, and dungeon mission and score thresholds.
    /// </summary>
    public class GamePvEBase
    {
        public GamePvEBase(CSVRow row)
        {
            LoadDB(row);
        }

        public int id { get; set; }
        public int pveRegionID { get; set; }
        public int prevPveBaseID { get; set; }
        public string name { get; set; }
        public string desc { get; set; }
        public string winConditionText { get; set; }
        public int ap { get; set; }
        public bool userWinAllkill { get; set; }
        public bool userWinLeaderkill { get; set; }
        public bool userWinDestoryBase { get; set; }
        public bool comWinAllkill { get; set; }
        public bool comWinKillLeader { get; set; }
        public bool comWinDestoryBase { get; set; }
        public int turnLimit { get; set; }
        public int enemyTurnPoint { get; set; }
        public int turnoverWinTeam { get; set; }
        public int mapID { get; set; }
        public int leaderCharacterSpawnIndex { get; set; }
        public AIAggression aiAggression { get; set; }
        public int teamPower { get; set; }
        public int displayRewardType;
        public int displayRewardValue;

        // Dungeonで必要なパラメーター
        public int leader_index;
        /// <summary>
        /// The fields from here on are the dungeon-specific parameters, all read by LoadDB from
        /// columns of the same name.
        /// </summary>
        public int map_feature_id;
        public int mission_id;
        public int point_mission_1;
        public int point_turn_1;
        public int point_turn_2;
        public int point_score_1;
        public int point_score_2;
        public int point_score_3;
        public int point_score_4;
        public int boss_display;

        List<int> _spawnObjectIdList = new List<int>();
        /// <summary>
        /// Maps a map-object name to its preset value; entries are filled by LoadDB from the
        /// numbered object columns.
        /// </summary>
        Dictionary<string, int> _mapObjectPresets = new Dictionary<string, int>();
        public List<RandomRewardMgr.RandomRewardBox> _displayRewardList = new List<RandomRewardMgr.RandomRewardBox>();
        

        /// <summary>
        /// Returns a copy, unlike GetAllMapObjectPresetInfo and GetDisplayRewardList, which hand
        /// out the stored collections.
        /// </summary>
        public List<int> GetAllSpawnObjects()
        {
            return new List<int>(_spawnObjectIdList);
        }

        public Dictionary<string, int> GetAllMapObjectPresetInfo() {
            return _mapObjectPresets;
        }

        /// <summary>
        /// Same column-reading approach as GameMazeBase.LoadDB, with the same exceptions. The
        /// collections are appended to, so a second call duplicates entries, and a repeated object
        /// name makes Dictionary.Add throw.
        /// </summary>
        public void LoadDB(CSVRow row)
        {
            id = Convert.ToInt32(row["pve_base_id"]);
            pveRegionID = Convert.ToInt32(row["pve_region_id"]);
            prevPveBaseID = Convert.ToInt32(row["pre_pve_base_id"]);
            name = row["name"];
            desc = row["desc"];
            winConditionText = row["win_condition_text"];
            ap = Convert.ToInt32(row["ap"]);
            userWinAllkill = Convert.ToBoolean(row["user_win_allkill"]);
            userWinLeaderkill = Convert.ToBoolean(row["user_win_kill_leader"]);
            userWinDestoryBase = Convert.ToBoolean(row["user_win_destroy_base"]);
            comWinAllkill = Convert.ToBoolean(row["com_win_allkill"]);
            comWinKillLeader = Convert.ToBoolean(row["com_win_kill_leader"]);
            comWinDestoryBase = Convert.ToBoolean(row["com_win_destroy_base"]);
            enemyTurnPoint = Convert.ToInt32(row["enemy_turn_point"]);
            turnLimit = Convert.ToInt32(row["turn_limit"]);
            turnoverWinTeam = Convert.ToInt32(row["turnover_win_team"]);
            mapID = Convert.ToInt32(row["map_id"]);

            // Unlike the maze loader, ids of 0 are kept, so list index N corresponds to column
            // spawnN_object_srl.
            int index = 0;
            while (row.ContainsKey(string.Format("spawn{0}_object_srl", index))) {
                int object_srl = Convert.ToInt32(row[string.Format("spawn{0}_object_srl", index)]);
                _spawnObjectIdList.Add(object_srl);
                ++index;
            }

            // Object columns are numbered from 1. Names of "0" are skipped. Example: object_1_name
            // = "0" and object_2_name = "gate" with value 3 store only gate → 3.
            index = 1;
            while (row.ContainsKey(string.Format("object_{0}_name", index))) {
                string objectName = Convert.ToString(row[string.Format("object_{0}_name", index)]);
                int value = Convert.ToInt32(row[string.Format("object_{0}_value", index)]);
                if(objectName != "0"){
                    _mapObjectPresets.Add(objectName, value);
                }
                ++index;
            }

            // The leader_index field further down reads this same column, so the two fields end up
            // holding the same number.
            leaderCharacterSpawnIndex = Convert.ToInt32(row["leader_index"]);
            aiAggression = (AIAggression)Enum.Parse(typeof(AIAggression), row["ai_aggression"]);
            teamPower = Convert.ToInt32(row["ai_power"]);
            displayRewardType = Convert.ToInt32(row["display_reward_type"]);
            displayRewardValue = Convert.ToInt32(row["display_reward_value"]);
            // Exactly three display rewards are built, with 0 as the third constructor argument,
            // and each is added even when its type column is 0.
            RandomRewardMgr.RandomRewardBox reward1 = new RandomRewardMgr.RandomRewardBox(Convert.ToInt32(row["display_reward1_type"]),Convert.ToInt32(row["display_reward1_value"]),0);
            RandomRewardMgr.RandomRewardBox reward2 = new RandomRewardMgr.RandomRewardBox(Convert.ToInt32(row["display_reward2_type"]), Convert.ToInt32(row["display_reward2_value"]), 0);
            RandomRewardMgr.RandomRewardBox reward3 = new RandomRewardMgr.RandomRewardBox(Convert.ToInt32(row["display_reward3_type"]), Convert.ToInt32(row["display_reward3_value"]), 0);
            _displayRewardList.Add(reward1);
            _displayRewardList.Add(reward2);
            _displayRewardList.Add(reward3);

            // Dungeon
            leader_index = Convert.ToInt32(row["leader_index"]);
            map_feature_id = Convert.ToInt32(row["map_feature_id"]);
            mission_id = Convert.ToInt32(row["mission_id"]);
            point_mission_1 = Convert.ToInt32(row["point_mission_1"]);
            point_turn_1 = Convert.ToInt32(row["point_turn_1"]);
            point_turn_2 = Convert.ToInt32(row["point_turn_2"]);
            point_score_1 = Convert.ToInt32(row["point_score_1"]);
            point_score_2 = Convert.ToInt32(row["point_score_2"]);
            point_score_3 = Convert.ToInt32(row["point_score_3"]);
            point_score_4 = Convert.ToInt32(row["point_score_4"]);
            boss_display = Convert.ToInt32(row["boss_display"]);

        }

        /// <summary>
        /// The highest score threshold is point_score_4, the last of the four score columns.
        /// </summary>
        public int GetScoreMaxGrade() {
            return point_score_4;
        }

        /// <summary>
        /// Builds an icon name from the grade number. Example: grade 3 gives "ClassIcon_PvE_3".
        /// </summary>
        public static string GetGradeIcon(int grade) {
            return "ClassIcon_PvE_" + grade;
        }

        public List<RandomRewardMgr.RandomRewardBox> GetDisplayRewardList() {
            return _displayRewardList;
        }

    }

    /// <summary>
    /// A PvE region: map placement, boss, unlock links, the PvE base ids it contains, and one
    /// completion reward per grade.
    /// </summary>
    public class GamePvERegion
    {
        #region クラス属性
        public string bg_image;
        public int page_id;
        public int region_coordinate_x;
        public int region_coordinate_y;
        public string worldmap_image;
        public int worldmap_unlock;
        /// <summary>
        /// Not filled by LoadDB; it only grows through AddBase, which is called from outside this
        /// class.
        /// </summary>
        List<int> _pveBaseIds = new List<int>();
        List<RegionReward> _rewardlist = new List<RegionReward>();
        #endregion

        #region コンストラクタ
        public GamePvERegion(CSVRow row)
        {
            LoadDB(row);
        }
        #endregion

        #region パブリック変数

        public int id { get; set; }
        public int ui_region_id { get; set; }
        public int prev_region { get; set; }
        public int level_mode { get; set; }
        public string name { get; set; }
        public int bossId { get; set; }
        public int bossType { get; set; }
        public PVERegionType regionType { get; set; }
        public int mazeUnlockId { get; set; }

        public void AddBase(int pveBaseId)
        {
            // Ids are appended with no duplicate check, so adding the same id twice lists it
            // twice.
            _pveBaseIds.Add(pveBaseId);
        }

        public List<int> GetBaseIds()
        {
            // Returns the stored list itself, so callers see and can change the region's contents.
            return _pveBaseIds;
        }
        #endregion

        #region DB読み込み
        public void LoadDB(CSVRow row)
        {
            id = Convert.ToInt32(row["pve_region_id"]);
            name = row["name"];
            bossId = Convert.ToInt32(row["boss_srl"]);
            bossType = Convert.ToInt32(row["boss_type"]);
            mazeUnlockId = Convert.ToInt32(row["maze_unlock_id"]);
            // A plain cast, so any integer in the column is accepted even if PVERegionType has no
            // member for it.
            regionType = (PVERegionType)Convert.ToInt32(row["type"]);
            bg_image = Convert.ToString(row["bg_image"]);
            page_id = Convert.ToInt32(row["page_id"]);
            region_coordinate_x = Convert.ToInt32(row["region_coordinate_x"]);
            region_coordinate_y = Convert.ToInt32(row["region_coordinate_y"]);
            worldmap_image = Convert.ToString(row["worldmap_image"]);
            worldmap_unlock = Convert.ToInt32(row["worldmap_unlock"]);
            ui_region_id = Convert.ToInt32(row["ui_region_id"]);
            prev_region = Convert.ToInt32(row["prev_region"]);
            level_mode = Convert.ToInt32(row["level_mode"]);
            // Eight grades with two columns each (type and value), in the order d, c, cp, b, bp,
            // a, ap, s.
            string[] strRewards = new string[16] {
                "complete_d_reward_type",
                "complete_d_reward_value",
                "complete_c_reward_type",
                "complete_c_reward_value",
                "complete_cp_reward_type",
                "complete_cp_reward_value",
                "complete_b_reward_type",
                "complete_b_reward_value",
                "complete_bp_reward_type",
                "complete_bp_reward_value",
                "complete_a_reward_type",
                "complete_a_reward_value",
                "complete_ap_reward_type",
                "complete_ap_reward_value",
                "complete_s_reward_type",
                "complete_s_reward_value"};

            // Reward i reads columns 2i and 2i+1. Example: i = 2 reads complete_cp_reward_type and
            // complete_cp_reward_value, so index 0 is grade d and index 7 is grade s.
            for (int i = 0; i < 8; ++i) {
                RegionReward reward = new RegionReward();
                reward.reward_type = Convert.ToInt32(row[strRewards[i * 2]]);
                reward.reward_value = Convert.ToInt32(row[strRewards[i * 2 + 1]]);
                _rewardlist.Add(reward);
            }
        }

        public class RegionReward
        {
            public int reward_type;
            public int reward_value;
        }

        /// <summary>
        /// Grades 0 to 7 return a reward, and 8 or more return null. A negative grade throws
        /// ArgumentOutOfRangeException from the List indexer.
        /// </summary>
        public RegionReward GetPvERegionReward(int grade)
        {
            if (grade >= _rewardlist.Count) {
                return null;
            }
            return _rewardlist[grade];
        }
        #endregion
    }

    #region ゲーム進行に必要なデータを格納
    /// <summary>
    /// The values are explicit (1, 2, 4), so 3 is not a member.
    /// </summary>
    public enum GameSetupKey
    {
        gamedb_character_info_version = 1,
        gamedb_weapon_info_version = 2,
        gamedb_character_weapon_discover_info_version = 4,
    }
    #endregion
    #region XMLからローディングテキスト、プロローグを読み取る
    //IntroStringOptionのデータを入れる構造体
    public struct IntroDesc
    {
        /// <summary>
        /// A value type, so assigning or passing it copies all four fields; each entry shows text
        /// from start_time to end_time in the named scene.
        /// </summary>
        public string scene_name;
        public float start_time;
        public float end_time;
        public string text;
    }
    //LoadingStringOptionのデータを入れる構造体
    public struct LoadingTip
    {
        public string text;
    }
    #endregion

    #region DBの更新が完了した時
    /// <summary>
    /// Callback with no arguments and no result, matching the region heading for when a database
    /// update finishes.
    /// </summary>
    public delegate void DBUpdateFinishDelegate();
    #endregion
    #region Emumの初期化

    /// <summary>
    /// Unloaded has the value 0, the default for the enum, so an uninitialized State field reads as
    /// Unloaded.
    /// </summary>
    public enum State
    {
        /// <summary>
        /// Load開始前
        /// </summary>
        Unloaded,
        /// <summary>
        /// Loa中
        /// </summary>
        Loading,
        /// <summary>
        /// Load完了
        /// </summary>
        Loaded
    }
    #endregion
}
