/// <summary>
/// Leader skill kinds as the AI scores them; the values are LeaderSkillInfo.skill_type, in the
/// order of LeaderSkill.Type (Action is FixedDamageAttack ... SpecialReward is Transformation).
/// </summary>
public enum LeaderSkillType
{
	Action = 0,
	StasusUp,
	Recovery,
	Buff,
	AddBuff,
	SideControl,
	Dead,
	Recovery2,
	SpecialReward,
}

/// <summary>
/// MapFeatureInfo.mapfeature_type; the first four are MapFeature's, WonderfulMap is the guild
/// battle map where the vote and protect leader skills are used.
/// </summary>
public enum MapFeatureType
{
	NoLimit = MapFeature.MAP_NO_LIMIT,
	EnterLimit = MapFeature.MAP_ENTER_LIMIT,
	Buff = MapFeature.MAP_BUFF,
	Tornado = MapFeature.MAP_TORNADO,
	WonderfulMap,
}

/// <summary>
/// Slots of an actor's stats (Actor._stats), named as the map objects and mirrors use them.
/// </summary>
public static class Battle
{
	public const int GP_OFFSET_MAX_HP = (int)eStatType.HP;
	public const int GP_OFFSET_ATTACK = (int)eStatType.Power;
	public const int GP_OFFSET_DEFENCE = (int)eStatType.Defence;
	public const int GP_OFFSET_MOVE_SPEED = (int)eStatType.Speed;
	public const int GP_OFFSET_ATTACK_RANGE = (int)eStatType.Mass;
	public const int GP_STATS_COUNT = (int)eStatType.Num;
}
