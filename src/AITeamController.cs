/*
 * Runs one computer-controlled turn step for a team. It waits briefly and may fire a leader skill.
 * Then either one unfinished boss acts, or the character with the highest evaluated action is
 * moved, a turn point is spent and the controller state changes. FindLeaderSkillCaster picks the
 * caster in priority tiers using GetSkillScore, which turns each leader skill's type into a number
 * from its value, probability and counts taken from the team's characters by the private count
 * helpers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AITeamController : TeamController
{
	#region Char control

	/// <summary>
	/// Returns true as soon as any boss in team.bosses still has action_finish false; an empty
	/// dictionary gives false.
	/// </summary>
	private bool needBossAction()
	{
		bool needAction = false;
		
		Dictionary<int, BigBoss> bosses = team.bosses;
		if (bosses.Count > 0)
		{
			foreach (var pair in bosses)
			{
				if (pair.Value.action_finish == false)
				{
					needAction = true;
					break;
				}
			}
		}
		
		return needAction;
	}

	/// <summary>
	/// Coroutine: each yield hands control back to Unity, so the leader skill, camera moves and
	/// unit choice happen over several frames before the state change at the end.
	/// </summary>
	protected override IEnumerator CharacterControlWaitState()
	{
		yield return new WaitForSeconds(0.3f);
		
		if (isLeaderSkillAvailable)
		{
			// A null caster skips the whole leader skill sequence and the turn goes straight to
			// bosses or characters.
			Character caster = FindLeaderSkillCaster();
			if (caster != null)
			{
				Transform casterXform = caster.transform;
				battleCamera.ChaseTransform(casterXform);
				BattleController.instance.battleEffect.PlayEffectAutoSelecting(casterXform);
				// A Unity object reference tests false once null or destroyed, so this loop waits
				// until the camera drops its chase target before continuing.
				while (battleCamera.targetTransform)
				{
					yield return null;
				}
				
				yield return new WaitForSeconds(0.2f);
				
				UseLeaderSkill(caster);
				// Polls each frame until the skill reports itself used, so unit selection never
				// starts while the skill is still resolving.
				do
				{
					yield return null;
				} while (!isLeaderSkillUsedInTurn);
			}
		}
		
		Dictionary<int, BigBoss> bosses = team.bosses;
		// Boss branch: only the first unfinished boss in dictionary order acts per call, and this
		// branch spends no turn point and calls no ChangeState.
		if (needBossAction() == true)
		{
			foreach (var pair in bosses)
			{
				if (pair.Value.action_finish == false)
				{
					pair.Value.ChaseCamera();
					BattleController.instance.battleEffect.PlayEffectAutoSelecting(pair.Value.transform);
					while (battleCamera.targetTransform)
					{
						yield return null;
					}
					
					yield return new WaitForSeconds(0.2f);
					
					pair.Value.Action();
					// The break limits each call to a single boss action even if several are
					// unfinished.
					break;
				}
			}
			yield return null;
		}
		else
		{
			// 액션이 가능한 유닛 중에서 최적화된 수를 두는 유닛을 고름
			
			Dictionary<long, Character> actionableCharacters = new Dictionary<long, Character>();
			Dictionary<long, Character> awayCharacters = team.characters;
			
			foreach (var pair in awayCharacters)
			{
				// A character qualifies only if the team's current turn points cover its turnPoint
				// cost and it is waiting; for example, CurTurnPoint 2 with turnPoint 3 excludes
				// it.
				if (team.CurTurnPoint >= pair.Value.turnPoint && pair.Value.controlState == Character.ControlState.Wait)
				{
					actionableCharacters.Add(pair.Value.gameObject.GetInstanceID(), pair.Value);
				}
			}
			
			// Cleared so a character from an earlier turn is never reused when nothing qualifies.
			actingCharacter = null;
			
			Character.EvaluatedAction bestAction = null;
			Character.EvaluatedAction evaluatedAction = null;
			
			// Keeps the highest actionValue; because the comparison is strict, a tie keeps the
			// character met first in dictionary order.
			foreach (var pair in actionableCharacters)
			{
				evaluatedAction = pair.Value.EvaluateAction();
				
				if (actingCharacter == null)
				{
					actingCharacter = pair.Value;
					bestAction = evaluatedAction;
				}
				else
				{
					if (evaluatedAction.actionValue > bestAction.actionValue)
					{
						actingCharacter = pair.Value;
						bestAction = evaluatedAction;
					}
				}
			}

			if (actingCharacter != null)
			{
				battleCamera.ChaseTransform(actingCharacter.transform);
				BattleController.instance.battleEffect.PlayEffectAutoSelecting(actingCharacter.transform);
				// The acting character may belong to the user side, in which case the user
				// controller's dock icon is selected to match.
				if (actingCharacter.teamController.GetTeam().side == TeamSide.UserTeam) // 유저 캐릭터면,
				{
					(BattleController.instance.userTeam.teamController as UserTeamController).SelectDockIcon(actingCharacter);
				}
				while (battleCamera.targetTransform)
				{
					yield return null;
				}
				yield return new WaitForSeconds(0.2f);
			}
			
			if (actingCharacter != null)
			{
				if (actingCharacter.side == TeamSide.ComTeam)
				{
					// Only computer-side characters are passed to SelectedAICharacter.
					SelectedAICharacter(actingCharacter);
				}

				// bestAction is always set together with actingCharacter, so it is non-null here;
				// the direction is normalized so only throwerPower sets the strength.
				actingCharacter.MoveByForce(bestAction.dir.normalized, bestAction.throwerPower, bestAction.goState);

				battleCamera.PlayCameraOnlyZoomOut(0.8f, 0.3f);
				
				BattleController.instance.battleEffect.actionCharacterCircle.AttachToAICharacter(actingCharacter);
			}

			// 턴포인트 감소
			team.AddTurnPoint(-1);
			
			// Runs after one turn point has been deducted, which happens even when no character
			// qualified.
			BattleController.instance.OnUnitMoveStart();
			
			yield return null;
			
			// A found character moves into CharacterAction; otherwise the turn goes straight to
			// CharacterActionEnd.
			if (actingCharacter)
			{
				ChangeState(ControlState.CharacterAction);
			}
			else
			{
				ChangeState(ControlState.CharacterActionEnd);
			}
		}
	}

	#endregion // Char control
	
	#region Leader skill
	
	/// <summary>
	/// Eligible means non-null, IsSkillAvailable and LeaderSkillException both true. Tiers are
	/// tried in order, and each returns as soon as it has a caster: skill IDs 2201 and 2501 under
	/// the map feature check, then 2301 when an opposing long-attack object exists, then every
	/// other skill, then the best-scoring eligible character of any skill.
	/// </summary>
	protected Character FindLeaderSkillCaster()
	{
		// select skill caster
		List<Character> candidates = new List<Character>(team.characters.Values);
		
		List<Character> caster = new List<Character>();
		
		// Unity returns an empty array when the scene has no such objects, so the length check
		// below decides whether the second tier runs.
		MapObjectLongAttack[] longAttackObjects = GameObject.FindObjectsOfType<MapObjectLongAttack>();
		
		CommonTools.Log("_________ FindLeaderSkillCaster __________");
		
		GameDB.MapFeatureInfo mapFeatureInfo = null;
		
		// The map feature is looked up only in guild dungeon mode; elsewhere it stays null and the
		// first tier is skipped.
		if (BattleController.instance.battleSetupInfo != null && BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.GuildDungeon)
		{
			GameDB.GamePvEBase baseInfo = GameDB.instance.GetPvEBaseInfo( BattleController.instance.baseID );
			if (baseInfo != null) {
				mapFeatureInfo = GameDB.instance.GetMapFeatureInfo( baseInfo.map_feature_id );
			}
		}
		
		// 마피아 전에서는 투표권 제외
		if (mapFeatureInfo != null && mapFeatureInfo.mapfeature_type == (int)MapFeatureType.WonderfulMap)
		{
			List<Character> leaderSkillVoter = new List<Character>();
			List<Character> leaderSkillProtecter = new List<Character>();
			
			for (int index = 0; index < candidates.Count; ++index)
			{
				Character character = candidates[index];
				
				if (character == null || character.IsSkillAvailable() == false || LeaderSkillException(character) == false)
					continue;
				
				GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo( candidates[index].characterId );
				if (characterInfo != null && characterInfo.leader_skill_id == 2201)
				{
					// 투표권 스킬
					leaderSkillVoter.Add( candidates[index] );
				}
				else if (characterInfo != null && characterInfo.leader_skill_id == 2501)
				{
					// 보호권 스킬
					leaderSkillProtecter.Add( candidates[index] );
				}
			}
			
			// One maxScore is shared by both lists, so a 2501 character must strictly beat the
			// best 2201 score; with both at 40, the 2201 character is kept.
			float maxScore = -1;
			if (leaderSkillVoter != null && leaderSkillVoter.Count > 0)
			{
				for (int index = 0; index < leaderSkillVoter.Count; ++index)
				{
					float score = GetSkillScore(leaderSkillVoter[index]);
					
					if (maxScore < score)
					{
						maxScore = score;
						
						caster.Clear();
						
						caster.Add( leaderSkillVoter[index] );
					}
				}
				
			}
			
			if (leaderSkillProtecter != null && leaderSkillProtecter.Count > 0)
			{
				for (int index = 0; index < leaderSkillProtecter.Count; ++index)
				{
					float score = GetSkillScore(leaderSkillProtecter[index]);
					
					if (maxScore < score)
					{
						maxScore = score;
						
						caster.Clear();
						
						caster.Add( leaderSkillProtecter[index] );
					}
				}
				
			}
			
			// Each earlier tier returns when it finds someone, so caster is always empty when the
			// next tier starts.
			if (0 < caster.Count)
			{
				int randomIndex = Random.Range(0, caster.Count );
				return caster[randomIndex];
			}
		}
		
		// 파티원이 장거리공격 오브젝트에 맞을 수 있으면,
		if (longAttackObjects != null && longAttackObjects.Length > 0)
		{
			// Set when any object belongs to another side; if none does, the loop below skips
			// every candidate.
			bool LongAttackable = false;
			for (int index = 0; index < longAttackObjects.Length; index++)
			{
				if (longAttackObjects[index].side != team.side)
				{
					LongAttackable = true;
				}
			}
			
			float maxScore = -1;
			for (int index = 0; index < candidates.Count; ++index)
			{
				Character character = candidates[index];
				
				if (LongAttackable == false || character == null || character.IsSkillAvailable() == false || LeaderSkillException(character) == false)
					continue;
				
				float score = GetSkillScore(character);
				
				GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo( candidates[index].characterId );
				if (characterInfo != null && characterInfo.leader_skill_id == 2301)
				{
					if (maxScore < score)
					{
						maxScore = score;
						caster.Clear();
						caster.Add( character );
					}
					else if (maxScore == score)
					{
						caster.Add( character );
					}
				}
			}
			
			if (0 < caster.Count)
			{
				int randomIndex = Random.Range(0, caster.Count );
				return caster[randomIndex];
			}
		}
		
		// 버프 스킬
		float maxBuffScore = -1;
		List<Character> bufferList = new List<Character>();
		float maxEtcScore = -1;
		
		// 랜덤하게 고르되 AP 소모율이 적을 수록 확률을 높여준다.
		for (int index = 0; index < candidates.Count; ++index)
		{
			Character character = candidates[index];
			
			if (character == null || character.IsSkillAvailable() == false || LeaderSkillException(character) == false)
				continue;

			// bufferList ranks every eligible character, including the three IDs excluded from the
			// general pool, and is used only as the last fallback.
			float buffScore = GetSkillScore(character);

			if (maxBuffScore < buffScore)
			{
				maxBuffScore = buffScore;
				
				bufferList.Clear();

				bufferList.Add( character );
			}
			else if (maxBuffScore == buffScore)
			{
				bufferList.Add( character );
			}
			
			GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(candidates[index].characterId);
			if (characterInfo != null && characterInfo.leader_skill_id == 2201)
				continue;
			
			if (characterInfo != null && characterInfo.leader_skill_id == 2501)
				continue;
			
			if (characterInfo != null && characterInfo.leader_skill_id == 2301)
				continue;
			
			// 투표권&보호권&장거리회피 제외한 나머지 스킬
			float score = GetSkillScore(character);
			
			// maxEtcScore starts at -1, so a skill scoring -1 (an unhandled type) still enters
			// caster through the equality branch.
			if (maxEtcScore < score)
			{
				maxEtcScore = score;
				
				caster.Clear();
				
				caster.Add( character );
			}
			else if (maxEtcScore == score)
			{
				caster.Add( character );
			}
			
			CommonTools.Log("["+candidates[index].name+"] skill score : "+score);
		}
		
		CommonTools.Log("---------- FindLeaderSkillCaster ----------");
		
		// The general pool wins over bufferList whenever it holds anyone.
		if (0 < caster.Count)
		{
			int randomIndex = Random.Range(0, caster.Count );
			return caster[randomIndex];
		}

		if (0 < bufferList.Count)
		{
			int randomIndex = Random.Range(0, bufferList.Count );
			
			return bufferList[randomIndex];
		}

		return null;
	}
	
	/// <summary>
	/// Most branches multiply skill value, a fixed weight, probability and a count. Example:
	/// StasusUp with value 0.1, probability 0.5 and four comTeam characters gives 0.1*100*0.5*4 =
	/// 20. Team size always comes from comTeam, and any unhandled skill or buff type falls through
	/// to -1.
	/// </summary>
	protected float GetSkillScore(Character candidate)
	{
		
		int level = candidate.leader_skill_level;
		
		GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo( candidate.characterId );
		int leaderSkillID = charInfo.leader_skill_id;
		
		GameDB.LeaderSkillInfo lsInfo = GameDB.instance.GetLeaderSkillInfo(leaderSkillID);
		
		if ((LeaderSkillType)lsInfo.skill_type == LeaderSkillType.Action) // 액션력 회복
		{
			// Score1. 팀 인원
			
			int teamCount = BattleController.instance.comTeam.GetCharacterCount();
			
			// The weight here is 1 against 100 for StasusUp, so equal values score a hundredth as
			// much.
			return lsInfo.GetSkillValue(level)*1*lsInfo.GetProbability(level)*teamCount;
		}
		else if ((LeaderSkillType)lsInfo.skill_type == LeaderSkillType.StasusUp) // 공격력,방어력,스피드,회복률 증가
		{
			// Score1. 팀 인원
			
			int teamCount = BattleController.instance.comTeam.GetCharacterCount();
			
			return lsInfo.GetSkillValue(level)*100*lsInfo.GetProbability(level)*teamCount;
		}
		else if ((LeaderSkillType)lsInfo.skill_type == LeaderSkillType.Recovery) // 회복
		{
			int injuredCharCount = 0;
			
			// Score1. HP가 50% 이하인 유닛 수
			if (lsInfo.buff_type == 0)
			{
				// buff_type 0 scores by characters below half HP; any other buff_type uses team
				// size at weight 20.
				injuredCharCount = GetInjuredCharacterCount();
				
				return lsInfo.GetSkillValue(level)*100*lsInfo.GetProbability(level)*injuredCharCount;
			}
			// Score2. 팀 인원
			else
			{
				int teamCount = BattleController.instance.comTeam.GetCharacterCount();
				
				return lsInfo.GetSkillValue(level)*20*lsInfo.GetProbability(level)*teamCount;
			}
		}
		else if ((LeaderSkillType)lsInfo.skill_type == LeaderSkillType.Buff) // 일정 상태 유지
		{
			// 회복기
			if (lsInfo.buff_type == 0)
			{
				int debuffinjuredCount = GetDebuffCharacterCount( BuffType.HpRecovery );
				
				// Buff skills ignore the skill value and score only by how many own characters
				// carry the matching buff.
				return 500*lsInfo.GetProbability(level)*debuffinjuredCount;
			}
			// 파워
			else if (lsInfo.buff_type == 1)
			{
				int debuffPowerCount = GetDebuffCharacterCount( BuffType.Power );

				return 300*lsInfo.GetProbability(level)*debuffPowerCount;
			}
			// 방어
			else if (lsInfo.buff_type == 2)
			{
				int debuffDefenceCount = GetDebuffCharacterCount( BuffType.Defence );

				return 300*lsInfo.GetProbability(level)*debuffDefenceCount;
			}
			// 스피드
			else if (lsInfo.buff_type == 3)
			{
				int debuffSpeedCount = GetDebuffCharacterCount( BuffType.Speed );

				return 300*lsInfo.GetProbability(level)*debuffSpeedCount;
			}
			else if (lsInfo.buff_type == 4) // 기절
			{
				// Passing false counts any stun buff present, whatever its value.
				int debuffStunCount = GetDebuffCharacterCount( BuffType.Sturn, false );
				
				return 500*lsInfo.GetProbability(level)*debuffStunCount;
			}
			else if (lsInfo.buff_type == 5) // 버튼조작불가			
			{
				int debuffBlindCount = GetDebuffCharacterCount( BuffType.InActiveSkill, false );
				
				return 500*lsInfo.GetProbability(level)*debuffBlindCount;
			}
			else if (lsInfo.buff_type == -1) // N턴 버프, 디버프 취소			
			{
				// The parameterless overload counts characters for which HasDebuff is true.
				int debuffCount = GetDebuffCharacterCount();

				return 500*lsInfo.GetProbability(level)*debuffCount;
			}
		}
		else if ((LeaderSkillType)lsInfo.skill_type == LeaderSkillType.AddBuff) // 일정 상태 추가
		{
			// Score1. 팀 인원
			// 속도
			if (lsInfo.buff_type == 0)
			{
				int teamCount = BattleController.instance.comTeam.GetCharacterCount();
				
				// Mathf.Abs makes negative skill values score positively; value -0.2, probability
				// 1 and three characters give 0.2*100*1*3 = 60.
				return Mathf.Abs(lsInfo.GetSkillValue(level))*100*lsInfo.GetProbability(level)*teamCount;
			}
			// 파워
			else if (lsInfo.buff_type == 1)
			{
				int teamCount = BattleController.instance.comTeam.GetCharacterCount();
				
				return Mathf.Abs(lsInfo.GetSkillValue(level))*30*lsInfo.GetProbability(level)*teamCount;

			}
			// 방어
			else if (lsInfo.buff_type == 2)
			{
				int teamCount = BattleController.instance.comTeam.GetCharacterCount();
				
				return Mathf.Abs(lsInfo.GetSkillValue(level))*30*lsInfo.GetProbability(level)*teamCount;
			}
			// 스피드
			else if (lsInfo.buff_type == 3)
			{
				int teamCount = BattleController.instance.comTeam.GetCharacterCount();
				
				return Mathf.Abs(lsInfo.GetSkillValue(level))*30*lsInfo.GetProbability(level)*teamCount;
			}
			// 회복
			else if (lsInfo.buff_type == 4)
			{
				int teamCount = BattleController.instance.comTeam.GetCharacterCount();
				
				return Mathf.Abs(lsInfo.GetSkillValue(level))*100*lsInfo.GetProbability(level)*teamCount;
			}
			// 회피
			else if (lsInfo.buff_type == 5)
			{
				int teamCount = BattleController.instance.comTeam.GetCharacterCount();
				
				return Mathf.Abs(lsInfo.GetSkillValue(level))*50*lsInfo.GetProbability(level)*teamCount;
			}
		}
		else if ((LeaderSkillType)lsInfo.skill_type == LeaderSkillType.SideControl) // 좌우조작
		{
			// Counts own characters already in the End control state.
			int endCharacterCount = GetEndCharacterCount();
			
			return 500*lsInfo.GetProbability(level)*endCharacterCount;
		}
		else if ((LeaderSkillType)lsInfo.skill_type == LeaderSkillType.Dead) // 멘토
		{
			// Scales with how many of this team's characters are in deadCharacters.
			int deadCharacterCount = team.deadCharacters.Count;
			
			return lsInfo.GetSkillValue(level)*50*lsInfo.GetProbability(level)*deadCharacterCount;
		}
		else if ((LeaderSkillType)lsInfo.skill_type == LeaderSkillType.Recovery2) // 개별회복
		{
			// Depends only on the candidate's own HP, not on team size.
			float recoverableHP = GetRecoverableHP(candidate, lsInfo, level);
			
			return 100*recoverableHP;
		}
		else if ((LeaderSkillType)lsInfo.skill_type == LeaderSkillType.SpecialReward) // 후원 몬스터
		{
			int skillGradeScore = GetOverCharacterGrade(lsInfo, level);
			
			// A grade of 0 from a missing character entry makes this score 0.
			return 1500*skillGradeScore;
		}
		
		return -1;
	}
	
	// about skill 1 : 체력이 반 이하인 유닛 수
	private int GetInjuredCharacterCount()
	{
		int injuredCount = 0;
		
		List<Character> char_list = new List<Character>(team.characters.Values);
		
		foreach (Character character in char_list)
		{
			// Strictly below half, so a character at exactly half its max HP isn't counted.
			if (character.hp < character.maxHp/2)
			{
				injuredCount++;
			}
		}
		
		return injuredCount;
	}
	
	// about skill 2 : 지정된 디버프 수 (기본값 상태 이하만)
	private int GetDebuffCharacterCount(BuffType buffType, bool IsNegativeValue = true)
	{
		int debuffinjuredCount = 0;
		
		List<Character> char_list = new List<Character>(team.characters.Values);
		
		foreach (Character character in char_list)
		{
			Buff buff;
			// TryGetValue leaves buff null when the type is absent; with IsNegativeValue true only
			// buffs with a negative value are counted.
			character.buffList.TryGetValue( buffType, out buff);
			
			if (buff != null)
			{
				if (!IsNegativeValue || buff.value < 0)
				{
					debuffinjuredCount++;
				}
			}
		}
		
		return debuffinjuredCount;
	}
	
	private int GetDebuffCharacterCount()
	{
		int debuffinjuredCount = 0;
		
		List<Character> char_list = new List<Character>(team.characters.Values);
		
		foreach (Character character in char_list)
		{
			if ( character.HasDebuff() )
			{
				debuffinjuredCount++;
			}
		}
		
		return debuffinjuredCount;
	}
	
	private int GetEndCharacterCount()
	{
		int endCount = 0;
		
		List<Character> char_list = new List<Character>(team.characters.Values);
		
		foreach (Character character in char_list)
		{
			if (character.controlState == Actor.ControlState.End)
			{
				endCount++;
			}
		}
		
		return endCount;
	}
	
	private float GetRecoverableHP(Character candidate, GameDB.LeaderSkillInfo lsInfo, int skillLv)
	{
		// The heal is a percentage of current HP, capped by the missing HP: maxHp 1000, hp 400,
		// value 20 give min(600, 80) = 80, scored 8000.
		float leftHp = candidate.maxHp - candidate.hp;
		float recoverHp = candidate.hp*lsInfo.GetSkillValue(skillLv)/100;
		
		return Mathf.Min(leftHp, recoverHp);
	}
	
	
	// 수호신 체크
	private int GetOverCharacterGrade(GameDB.LeaderSkillInfo lsInfo, int skillLv)
	{
		// 1. 대상 수호신의 ID 획득
		int skillValue = Mathf.RoundToInt( lsInfo.GetSkillValue(skillLv) );
		
		// 2. 게임DB 에서 수호신 등급 획득.
		GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo(skillValue);
		if (charInfo == null)
			return 0;
		
		return charInfo.grade;
	}
	
	#endregion // Leader skill

}
