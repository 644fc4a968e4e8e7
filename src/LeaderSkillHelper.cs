/*
 * Fills a leader skill's description template for a level, with levels below 1 treated as 1; each
 * placeholder is replaced by the level's value, probability, turn count or absolute buff value.
 */
using UnityEngine;
using System;

public class LeaderSkillHelper
{
	public static string MakeSkillDesc(int level, GameDB.LeaderSkillInfo leaderSkill)
	{
		if(level < 1)	level = 1;
	
		string s = leaderSkill.desc;
		float skill_value = leaderSkill.GetSkillValue( level );
		int turn = leaderSkill.GetTurn( level );
		float probability = leaderSkill.GetProbability( level );

		// Rounds the value to one decimal: 12.36 becomes "12.4".
		s = s.Replace("[value]", string.Format("{0:F1}", skill_value));
		s = s.Replace("[probability]",probability.ToString());
		s = s.Replace("[turn]",turn.ToString());
		s = s.Replace("[my_buff_value]",Mathf.Abs(leaderSkill.my_buff_value).ToString());
		
		return s;
	}
}
