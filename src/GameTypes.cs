/*
 * Shared game enums and plain data structs for combat, auto-battle setup, characters, buffs,
 * gifts, friends and guild joining. Several enums reserve -1 for an All or None member that lies
 * outside their zero-based range. AttackType_Count and CharacterClass.Num equal the number of
 * members that come before them.
 */
using System.Collections.Generic;

public enum AIAggression
{
    OnlyDefense = 0,
    Defensive = 1,
    Offensive = 2,
}

/// <summary>
/// Holds the sound names, the sub-attack stage and an extra damage ratio for one attack. Because it
/// is a struct, it is copied on assignment.
/// </summary>
public struct AttackInfo
{
    public string atkSound;
    public string dmgSound;
    public SubAttackType subAttack;
    public float plusDamageRatio;

    public enum SubAttackType
    {
        None = 0,
        First = 1,
        Second = 2,
    }
}

public enum AttackType
{
    AttackType_All = -1,
    AttackType_Collision = 0,
    AttackType_Melee,
    AttackType_Missile,
    AttackType_Area,
    AttackType_SpecialZoneFire,
    AttackType_MapObjectMelee,
    AttackType_MapObjectMissile,
    AttackType_CounterAttack,
    AttackType_Assist,
    AttackType_Character,
    AttackType_Bomb,
    AttackType_Death,
    AttackType_TimeBomb,
    AttackType_Tornado,
    AttackType_LeaderSkillBegin,
    AttackType_FixedDamage,
    AttackType_PercentDamage,
    /// <summary>
    /// Equals 17, the number of members from Collision to PercentDamage.
    /// </summary>
    AttackType_Count,
}

/// <summary>
/// The struct holds list references, so copies share the same lists, and changing list contents
/// through one copy shows in the other.
/// </summary>
public struct AutoBattleSetupInfo
{
    public GameDB.GamePvEBase pveBaseInfo;
    public GameDB.DungeonStageInfo dungeonStageInfo;
    public int regionId;
    public int baseId;
    public AutoBattleTeamInfo userTeam;
    public AutoBattleTeamInfo comTeam;
    public GameDB.PVPMercenary mercenary;
    public List<int> comTeam_defensetower_level_list;
    public List<int> comTeam_defensetower_durability_list;
}

public struct AutoBattleTeamInfo
{
    public int userLevel;
    public string userName;
    public int teamPower;
    public int pvpGrade;
    public List<long> characterSerials;
}

public enum BuffType
{
    All = -1,
    HpRecovery = 0,
    Power,
    Defence,
    Speed,
    Sturn,
    InActiveSkill,
    MaxHp,
    TornadoImmune,
    TowerDefence,
    DefenceSpecificChar,
    Infection,
}

/// <summary>
/// The members are numeric settings, not states. For example, going from DEFAULT_COUNT 100 to
/// MAX_COUNT 400 in steps of ITEM_INCREASE_COUNT 10 takes 30 increases.
/// </summary>
public enum CHARACTER_INVEN
{
    DEFAULT_COUNT = 100,
    MAX_COUNT = 400,
    ITEM_INCREASE_COUNT = 10,
    ITEM_INCREASE_COUNT_COST_PEEK = 5,
    HIGH_GRADE = 2,
    HIGH_STRENGTH_GRADE = 3,
}

public enum CharacterActionType
{
    GoAction = 0,
    CollisionAction,
    FinishAction,
}

public enum CharacterAliance
{
    None = -1,
    Human = 0,
    Elf,
    Dark,
    Devil,
}

public enum CharacterClass
{
    All = -1,
    Knight = 0,
    Archer,
    Heavyarmor,
    Wizard,
    BlackWizard,
    Healer,
    /// <summary>
    /// Equals 6, the count of classes from Knight to Healer.
    /// </summary>
    Num,
}

public enum CharacterRace
{
    All = -1,
    None = 0,
    Human,
    Elf,
    Drake,
    FallenAngel,
    Monster,
    Angel,
    Fairy,
    Golem,
    Giant,
    Spirit,
    Demon,
    Undead,
    Dark,
    Slime,
    Gagoyle,
    StrengthMaterial,
    EvolutionMaterial,
    ExpMaterial,
    Sango,
    GoldMaterial,
}

public enum CharacterSlotGrade
{
    _0 = 0,
    _1,
    _2,
    _3,
    _4,
    _5,
}

public enum CharacterType
{
    Normal = 0,
    FusionMaterial,
    Mercenary,
}

public enum ComboType
{
    All = -1,
    Trap = 0,
    Assist,
    Blow,
    CrashEnemies,
}

internal enum Condition
{
    InArray,
    InObject,
    NotAProperty,
    Property,
    Value,
}

public enum CustomEventType
{
    EVENT_CUSTOMRANK = 19,
    EVENT_MAX = 20,
}

public enum EvolutionType
{
    A = 0,
    B,
    C,
}

/// <summary>
/// Two pairs share values: HIGH_GRADE with ACCEPT (2) and HIGH_STRENGTH_GRADE with REJECT (3).
/// Comparisons treat each pair as equal.
/// </summary>
public enum FRIEND_STATE
{
    REQUEST = 0,
    REQUESTED = 1,
    ACCEPT = 2,
    REJECT = 3,
    HIGH_GRADE = 2,
    HIGH_STRENGTH_GRADE = 3,
}

public enum FeatureState
{
    NotSupported = -1,
    Disabled = 0,
    Enabled = 1,
}

public enum FeverType
{
    PVP_Fever = 0,
    PVP_Buff = 1,
}

public enum FxEffectPriority
{
    Normal = 1,
    High = 2,
}

public enum Gender
{
    UNKNOW = 0,
    MALE,
    FEMALE,
}

/// <summary>
/// Real kinds run from SILVER at 1 to ARENA_POINT at 16. NaV is -1, and 0 has no name.
/// </summary>
public enum GiftType
{
    NaV = -1,
    SILVER = 1,
    CRYSTAL,
    SUMMON_STONE,
    ITEM,
    HONOR_POINT,
    CHARACTER,
    WEAPON,
    STRENGTH_STONE,
    AP_RECOVERY,
    PVP_AP_RECOVERY,
    RESURRECTION_STONE,
    SOUL_DUNGEON_TICKET,
    BADGE,
    SOULSTONE,
    GUILD_POINT,
    ARENA_POINT,
}

public enum GuildJoinRequestCode
{
    Reject = 0,
    Accept = 1,
}

public enum GuildJoinType
{
    Immediately = 0,
    Admission = 1,
    Reject = 2,
}
