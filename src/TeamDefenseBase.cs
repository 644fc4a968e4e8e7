/*
 * Base for skills that let teammates cut damage taken by a defender. Run asks every skill of every
 * other teammate for a defense fraction through OnTeamDefense and keeps the largest. It plays that
 * skill's effect on the defender and lowers the damage by the fraction. OnTeamDefense calls the
 * subclass's _OnTeamdDefenseSuccess only after the cast check succeeds.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class TeamDefenseBase : SkillOperation
{
	protected const float doNothingValue = 0f;

    public static int Run(Actor attacker, Actor defender, AttackType attackType, int originalDamage)
    {
		// With no team list, the damage is returned unchanged.
		if (defender.teamChracters == null)
			return originalDamage;
        
		using( BattleLogger.Scope( defender, "Skill Event: TeamDefense" ) ) 
        {
    		if( BattleLogger.SkillCastable( attacker != null && attacker.isCharacter && defender != null && defender.isCharacter && attacker.side != defender.side, "Character & Other side" ) == false )
    			return originalDamage;
    		
    		// 내 스킬 순회(버프, 장비 포함)
    		float maxDefense = 0f;
    		
    		Character defenseChar = null;
    		Skill defenseSkill = null;
    		
    		float defense = 0f;
    		
    		Character who = null;
    		Skill skill = null;
    		
    		foreach (KeyValuePair<long, Character> pair in defender.teamChracters)
            {
    			who = pair.Value;
    			
    			// The defender's own skills never defend itself.
    			if (who == defender)
    				continue;

			    // who가 death여도 처음부터 loop
    			for (int i = 0; i < who.skillList.Count; ++i)
    			{
    				skill = who.skillList[i];
    				if (skill.operation == null)
    					continue;
    				
    				defense = skill.operation.OnTeamDefense(skill, who, attacker, defender, attackType);
    				
    				// 큰 것이 우선이며 큰 게 있다면
    				if (defense > maxDefense + float.Epsilon)
    				{
    					maxDefense = defense;
    					defenseChar = who;
    					defenseSkill = skill;
    				}
    			}
    		}
    		
    		BattleLogger.Message( "Defense", maxDefense );
    		
    		if( defenseChar != null )
    			defender.PlaySkillEffect(defenseSkill);
    		
    		
    		// For example, 250 damage with a fraction of 0.3 floors to 75 and returns 175.
    		return (originalDamage - Mathf.FloorToInt(originalDamage * maxDefense));
        }
	}
	
	public override float OnTeamDefense(Skill skill, Actor trigger, Actor attacker, Actor defender, AttackType attackType)
	{
		SkillCastResult result = SkillHelper.CheckSkillResultIf(skill, trigger, attacker, defender, attackType, ComboType.All);
		if (result.isSuccessful)
		{
			return _OnTeamdDefenseSuccess(skill, trigger, attacker, defender, attackType, result);
		}
		
		return 0f;
	}
	
	protected abstract float _OnTeamdDefenseSuccess(Skill skill, Actor trigger, Actor attacker, Actor defender, AttackType attackType, SkillCastResult skillResult);
}
