/// <summary>
/// Plain integer enums for game logic: map features and entry conditions, map types, stats, skills,
/// PvP grades, push notifications, training and touch states, and team sides. None of them has
/// methods or attributes, so each value is only its integer. Several types start at 1 or at a
/// negative number rather than 0, which matters wherever a default value or a raw integer is cast
/// back to the enum.
/// </summary>
public enum MapFeature
{
	MAP_NO_LIMIT = 0,
	MAP_ENTER_LIMIT,
	MAP_BUFF,
	MAP_TORNADO
}

public enum MapFeatureCondition
{
	CONDITION_GRADE = 0,
	CONDITION_STRENTH,
	CONDITION_CLASS,
	CONDITION_RACE,
	CONDITION_GENDER,
	CONDITION_TORNADO_TURN,
	CONDITION_TORNADO_DAMAGE
}

/// <summary>
/// Real maps run from Lake = 0 to Mountain = 4, and the two negative values sit outside that range.
/// </summary>
public enum MapType
{
	Disabled = -2,
	All = -1,
	Lake = 0,
	Forest,
	Desert,
	Snow,
	Mountain
}

/// <summary>
/// Each grade's value is ten times the grade plus one, so CLASS_GRADE_3 gives (3 + 1) * 10 = 40.
/// </summary>
public enum MaxStrengthByClassGrade
{
	CLASS_GRADE_0 = 10,
	CLASS_GRADE_1 = 20,
	CLASS_GRADE_2 = 30,
	CLASS_GRADE_3 = 40,
	CLASS_GRADE_4 = 50,
	CLASS_GRADE_5 = 60,
	CLASS_GRADE_6 = 70
}

public enum MessageBoxType
{
	MB_Normal = 0,
	MB_Cost,
	MB_Warning,
	MB_WarningCost
}

/// <summary>
/// Numbering starts at 1, so default(Mission), which is 0, matches no named member.
/// </summary>
public enum Mission
{
	MISSION_TURN = 1,
	MISSION_COMBO,
	MISSION_RACE,
	MISSION_CLASS,
	MISSION_ALIVE_PLAER,
	MISSION_NO_REVIVAL,
	MISSION_DAMAGE_PLAYER,
	MISSION_DAMAGE_ENEMY
}

public enum NoticeType
{
	Normal = 0,
	MaintenanceNotice,
	CrossPromotion
}

public enum PVERegionType
{
	Normal = 0,
	Week,
	Event
}

public enum PVE_CONST
{
	FIRST_REGION_ID = 1,
	FIRST_BASE_ID = 101
}

public enum PVP_WAR_GRADE
{
	NORMAL = 0,
	NORMALKNIGHT,
	KNIGHT,
	PRIMEKNIGHT,
	BARON,
	VISCOUNT,
	EARL,
	DUKE,
	GRANDDUKE,
	ARCHDUKE,
	EMPEROR,
	/// <summary>
	/// NUM follows EMPEROR at 11, which is the number of real grades from NORMAL = 0.
	/// </summary>
	NUM
}

public enum ProtectionType
{
	Resist = 0,
	Absorb
}

/// <summary>
/// Each value is a distinct bit (1, 2, 4, 8), so settings can be OR-combined; ProtectFail |
/// FriendGift gives 10.
/// </summary>
public enum PushSettingType
{
	All = 1,
	ProtectFail = 2,
	ProtectSuccess = 4,
	FriendGift = 8
}

public enum PushType
{
	CompleteTraining0 = 0,
	CompleteTraining1 = 1,
	CompleteTraining2 = 2,
	CompleteTraining3 = 3,
	Complete_RecoverAP = 10,
	CanGather_Stone = 11,
	CanGather_Crystal = 12,
	Complete_PVPWar_TaxRecovery = 13,
	Complete_PVPWar_ProtectEnd = 14,
	CanGather_FreeAP = 15
}

public enum PvpType
{
	NormalPvpWar = 0,
	RankingEvent,
	SpecialMatch
}

public enum RandomChacacterOpenType
{
	Summon = 1,
	Crystal = 2
}

public enum RecordContolType
{
	None = 0,
	Record,
	Record_Me
}

public enum SkillCategory
{
	Self = 0,
	Defence,
	Attack,
	TeamDefence
}

public enum SkillCountConditionType
{
	None = 0,
	Collision,
	OppCollision,
	MyCollisionCharacter,
	NonCollisionAttackCharacter
}

public enum SkillPassiveCondition
{
	NONE = -1,
	SPECIAL_CHAR_SRL = 0,
	SPECIAL_RACE,
	MONTH
}

public enum SkillSlotType
{
	LeaderSkill = 0,
	CharacterClassSkill,
	CharacterSkill,
	AddedSkill,
	WeaponSkill
}

public enum SkillType
{
	DebuffAttack = 0,
	DamageUp,
	DamageUpByOppCollisionCount,
	DamageUpByCollisionCount,
	AssistAttack,
	DefenceUp,
	Counterattack,
	ProtectDebuff,
	AttachBuff,
	DetachDebuff,
	Revival,
	BuffSkill,
	DamageUpMapObject,
	DoubleMove,
	MissDefenseCollisionAttack,
	StealHp,
	LeaderSkillGauge,
	MissilePassZero,
	ChangeDamageToBuff,
	DetachAllDebuffMyTeam,
	DefensePercentDamage,
	Ver_1_End,

	/// <summary>
	/// Ver_2_Begin and RangedTeamDefenseUp both equal Ver_1_End, which is 21, so the later skills
	/// continue from 22 to PiercingArrow at 27. Because three names share 21, ToString on that
	/// value may return any of them.
	/// </summary>
	Ver_2_Begin = Ver_1_End,
	RangedTeamDefenseUp = Ver_2_Begin,
	CriticalHittable,
	DamageIgnorable,
	MeteoDamageIgnorable,
	CooperativeAttack,
	ArcherDoubleAttack,
	PiercingArrow
}

public enum SoulStonCount
{
	SOULSTON_PVE_CLEAR_COUNT = 5,
	SOULSTON_LEADER_LEVELUP_COUNT = 1
}

public enum StatusEffectType
{
	Buff = 1,
	Protection = 2
}

public enum TeamSide
{
	UserTeam = 0,
	ComTeam,
	NeutralTeam
}

public enum TowerType
{
	Fix = 0,
	Switch,
	OnLeaderSkill
}

public enum TrainingStatus
{
	Empty = 0,
	Training,
	Complete,
	Special
}

public enum UserTouch
{
	Touch_None = 0,
	Touch_Push,
	Touch_Release,
	Touch_Pushed
}

public enum eStatType
{
	HP = 0,
	Power,
	Defence,
	Speed,
	Mass,
	/// <summary>
	/// Num counts the five stats, so it can size an array indexed by the stat values.
	/// </summary>
	Num
}
