/// <summary>
/// Sums the extra critical value that an attacking character's skills grant against a character on
/// the other side. Run asks each skill operation of the attacker through OnCriticalHittable and
/// adds up the results. This class's own override returns the skill value only when the shared cast
/// check succeeds, and 0 otherwise.
/// </summary>
public class CriticalHittableSkill : SkillOperation 
{
	public static float Run(Actor attacker, Actor defender, AttackType attakcType)
	{
		float PER_CATE_CRITICAL_SUM = 0.0f;

		using( BattleLogger.Scope( attacker, "Skill Event: Critical Hittable" ) ) 
        {
    		// Returns 0 when either actor is missing, is not a character, or both are on the same
    		// side.
    		if( BattleLogger.SkillCastable( attacker != null && attacker.isCharacter && defender != null && defender.isCharacter && attacker.side != defender.side, "Character & Other side" ) == false )
			    return 0f;

    		// 내 스킬 순회(버프, 장비 포함)
    		Actor who = attacker;
    		Skill skill = null;
    		for( int i = 0; i < attacker.skillList.Count; ++i )
    		{
    			skill = attacker.skillList[i];
    			// Skills without an operation add nothing.
    			if( skill.operation == null )
    				continue;
    
    			PER_CATE_CRITICAL_SUM += skill.operation.OnCriticalHittable( attacker.skillList[i], who, attacker, defender, attakcType );
    		}

			BattleLogger.Message( "Critical Hit Added:", null );
		}
		
		return PER_CATE_CRITICAL_SUM;
	}

	public override float OnCriticalHittable(Skill skill, Actor trigger, Actor attacker, Actor defender, AttackType attackType)
	{
		SkillCastResult result = SkillHelper.CheckSkillResultIf(skill, trigger, attacker, defender, attackType, ComboType.All);
		if (result.isSuccessful)
		{
			return result.skillValue;
		}

		return 0f;
	}
}
