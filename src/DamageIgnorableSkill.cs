///
/// 추상 공격에 의한 일정 데미지 이하는 무시합니다
///
public class DamageIgnorableSkill : SkillOperation 
{
    /// <summary>
    /// Returns 0 as soon as one of the defender's skills reports the hit as ignorable; otherwise
    /// the damage comes back unchanged, as it also does when the actor check fails.
    /// </summary>
    public static int Run(Actor attacker, Actor defender, AttackType attackType, int damage)
    {
		using( BattleLogger.Scope( defender, "Skill Event: Damage Ignorable", damage ) ) 
        {
    		if( BattleLogger.SkillCastable( attacker != null && attacker.isCharacter && defender != null && defender.isCharacter && attacker.side != defender.side, "Character & Other side" ) == false )
    			return damage;

    		// 내 스킬 순회(버프, 장비 포함)
    		Actor who = defender;
    		Skill skill = null;
    		// The defender's skills are scanned here, not the attacker's.
    		for( int i = 0; i < who.skillList.Count; ++i )
    		{
    			skill = who.skillList[i];
    			if( skill.operation == null )
    				continue;
    
    			if( skill.operation.OnDamageIgnorable( skill, who, attacker, defender, attackType, damage ) )
    				return 0;
    		}
		
		    return damage;
        }
	}
	
	public override bool OnDamageIgnorable(Skill skill, Actor trigger, Actor attacker, Actor defender, AttackType attackType, int damage)
	{
		SkillCastResult result = SkillHelper.CheckSkillResultIf(skill, trigger, attacker, defender, attackType, ComboType.All);
		if (result.isSuccessful)
		{
			// The comparison is strict, so with a skill value of 50 a hit of 49 is ignored and a
			// hit of 50 is not.
			bool ignored = (damage < result.skillValue - float.Epsilon);
			if( ignored ) BattleLogger.Message( "Damgae ignored skill value", result.skillValue );
			return ignored;
		}
		
		return false;
	}
}
