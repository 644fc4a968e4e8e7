public class SkillOperation
{
	public static SkillOperation NaV = new SkillOperation();
	
	public virtual float OnTeamDefense(Skill skill, Actor trigger, Actor attacker, Actor defender, AttackType attackType) { return 0; }
	public virtual float OnCriticalHittable(Skill skill, Actor trigger, Actor attacker, Actor defender, AttackType attackType) { return 0; }
	public virtual bool OnDamageIgnorable(Skill skill, Actor trigger, Actor attacker, Actor defender, AttackType attackType, int damage) { return false; }
	public virtual void OnShow(Skill skill, Actor owner, bool showSkill) { }

	/// <summary>
	/// The shared instance returns itself; subclasses that keep state can return a copy.
	/// </summary>
	public virtual SkillOperation CloneIf() { return this; }

	public static void ShowControlWaitSkill(Actor owner, bool doShowSkill)
	{
		Skill skill = null;
		for (int i = 0; i < owner.skillList.Count; ++i)
		{
			skill = owner.skillList[i];
			if(skill.operation == null)
				continue;

			// Only skills of this type are shown or hidden while a character waits for control.
			if(skill.skill_type != SkillType.Ver_1_End)
				continue;

			skill.operation.OnShow(skill, owner, doShowSkill);
		}        
	}
}

[System.Serializable]
public class SkillBranchCondition
{
    public AttackType attackType;
    public CharacterRace race;
    public float skill_value;
    public SkillPassiveCondition specialConditionType;
    public int specialConditionValue;
}

[System.Serializable]
public class Skill
{
    public int skill_id; // 스킬 ID
    public SkillType skill_type; // 스킬 타입. 보통 여타의 효과 타입
    public SkillCategory skill_category; // 스킬 분류. 보통은 공격 약/강/특수 와 같이 나뉘고 패시브도 있다.
    public int skill_level;

    public float probability;

    // the rest of condition
    public CharacterClass condition_class; // 스킬을 발동시키려 할 때 컨디션
	public ComboType condition_combo_type; // 컨디션
	public float condition_hp_min; // 스킬을 발동시키려 할 때 HP 컨디션
    public float condition_hp_max; // 스킬을 발동시키려 할 때 HP 컨디션
    public MapType condition_map_type;
    public SkillCountConditionType condition_count_type { get; set; } // 스킬을 발동시키려 할 때 몬스터수량 조건
    public int condition_count_min { get; set; } // 스킬을 발동시키려 할 때 몬스터수량 조건
    public int condition_count_max { get; set; } //< 스킬 발동 조건: 최대 카운트가지 충족 (불리업), 0으로 설정 시 조건 무시
	/// <summary>
	/// Reads the first branch condition, so branchCondition must hold at least one entry.
	/// </summary>
	public AttackType hack_attack_type { get { return this.branchCondition[0].attackType; } }



    public ConditionGameMode condition_gamemode{ get; set; }
    public enum ConditionGameMode : int
    {
        All = -1,
        GuildDungeonOnly = 11,
        ArenaOnly = 12,
    }

	public bool isGameModeAvailable( BattleSetupInfo.GameMode mode )
	{
		if( condition_gamemode == ConditionGameMode.All ) return true;

		if( (int)condition_gamemode == (int)mode ) return true;

		// Value 13 has no named member but is accepted only for infinity-tower PvP.
		if( mode == BattleSetupInfo.GameMode.InfinityTower_PvP && condition_gamemode == (ConditionGameMode)13 ) return true;

		return false;
	}

    public BuffType buff_type;
    public int buff_turn;

    public float lastUseTime;

    public SkillBranchCondition[] branchCondition;

    // 다양한 동작추가를 위해 skillOperation 추가
    public SkillOperation operation;

    public string my_effect_name;
    public string target_effect_name;
}
