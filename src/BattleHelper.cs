/*
 * Static battle rules: damage by attack type, score from damage, lamp points from turn, score and
 * mission thresholds, and aim angles and hit tests for missiles. CalculateDamage first asks
 * SkillHelper for a bonus percent. It then builds a base damage from the attack type, adds the
 * bonus on top and writes the bonus into the caller's AttackInfo. The lamp functions keep no state
 * of their own. They read the GameDB, UserDB and BattleController singletons at call time, so
 * their results reflect whatever battle those objects currently hold.
 */
using UnityEngine;

public class BattleHelper
{
	public const float criticalProbability = 5f; // 크리티컬 확률 5%
	public const float healerSelfHealPercent = 20; // 힐러 자가회복량 20%	1번쨰 leader skill 적용부분과 반드시 일치해야 한다.
	/// <summary>
	/// GetArrowAngle clamps its input into the range between minThrowerPower and maxThrowerPower
	/// before turning it into an angle between minArcherAngle and maxArcherAngle.
	/// </summary>
	public const float maxThrowerPower = 320f; // 투척캐릭터의 최대 파워, 이보다 큰 속도는 같은 포물선을 그린다.
	public const float minThrowerPower = 100f; // 투척캐릭터의 최소 파워
	public const float maxArcherAngle = 25f; // 원거리캐릭터의 최대각
	public const float minArcherAngle = 10f; // 원거리캐릭터의 최소각

	/// <summary>
	/// Returns true for only two class and attack pairs: BlackWizard with Missile, and Wizard with
	/// Area; any non-character actor returns false.
	/// </summary>
	public static bool isMagicAttack(Actor attacker, AttackType attackType)
	{
		if (attacker.isCharacter)
		{
			// The cast relies on isCharacter meaning the actor really is a Character; otherwise
			// character is null and reading classType throws.
			Character character = attacker as Character;	// 캐릭터로 다운캐스팅.
			// 검은 마법사의 미사일 공격이거나 흰 마법사의 범위 마법이면 마법 계열이다.
			if ((character.classType == CharacterClass.BlackWizard && attackType == AttackType.AttackType_Missile) ||
				(character.classType == CharacterClass.Wizard && attackType == AttackType.AttackType_Area))
			{
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// param means something different for each type: for Bomb it is a percent of the defender's
	/// max HP, for Melee, CounterAttack and Assist it is the critical multiplier, and for archer
	/// Missile it is compared against 700.
	/// </summary>
	public static int CalculateDamage(Actor attacker, Actor defender, AttackType type, ref AttackInfo attackInfo, float param = 1f)
	{
		int resultDamage = 0;	// 공격자 입장에서의 다메지.
		// 스킬유니트,리더스킬, 버프에 의해 추가되는 추가 다메지 
		// 추가 피해 값이 포함된 All피해 관련된 리더 스킬의 추가 피해 계산 로직을 추가 하면서 예외로 넘기던 범위 피해를 계산에 포해시킨다.
		// 예) (추가 피해 값이 포함된 Attack%피해 + AllAttack%피해) * (추가 피해 값이 포함된 Defence%피해) = 데미지
		float plusDamageRatio = SkillHelper.CalculatePlusDamageBySkill( attacker , defender , type);
		
		float criticalAttack = 1; // 크리티컬 공격 여부 1을 곱하면 크리티컬 아님, 1.5를 곱하면 크리티컬임.
		int tmpEnemyDefence = 0;		// 상대방 셀프의 방어력 임시 저장용 변수
 
		tmpEnemyDefence = defender.defence; 
		if (defender.buffList.ContainsKey(BuffType.Sturn) == true)  // 상대가 스턴 상태일 경우 방어력에 보너스
		{
			// Integer truncation applies: a defence of 205 becomes 266.
			tmpEnemyDefence = (int)(tmpEnemyDefence * 1.3f);
		}

		switch (type)
		{
			case AttackType.AttackType_FixedDamage:		// 절대 피해(맵 오브젝트)
			case AttackType.AttackType_PercentDamage:	// 비율 피해(맵 오브젝트)
			{
				// These types only log an error, so resultDamage stays 0 and the bonus step below
				// still yields 0.
				CommonTools.LogError(type + " can not be used in CalculateDamage's attack");
			}
			break;
			case AttackType.AttackType_Collision :	// 부딪힘(오브젝트), 100 ~ 150 공격력이 적용되어있던 충돌대미지에 벽 파괴속도가 들어감에 따라 대미지를 변경.
			{
				// Example: speed 60 and mass 1000 give 0.1, so a defender with 5000 max HP takes
				// 500; between allies the factor becomes 0.3, giving 1500, which is then replaced
				// by a random value from 800 to 999.
				float moveDamage = (attacker.lastVelocity.magnitude * attacker.rigidbody.mass) / 600000;		// 이동 velocity의 decibel만큼 dmg를 받는다.
				
				if(attacker.side == defender.side)	// 아군 부딪혔어?
				{ 
					moveDamage *= 3;	// 3배 대미지
				}
				resultDamage = (int)(defender.maxHp * moveDamage);

				// Unity's integer Random.Range excludes its max, so the floor gives 100 to 149 and
				// the ceiling gives 800 to 999.
				if(resultDamage < 100)
				{
					resultDamage = Random.Range(100, 150);
				}

				else if(resultDamage > 800)
				{
					resultDamage = Random.Range(800, 1000);
				}
			} break;
			case AttackType.AttackType_MapObjectMelee:	// 워리어가, 맵오브젝트 타격
			{
				// Example: power 1000 gives anything from 800 to 1200 before truncation.
				resultDamage = (int)(attacker.power * Random.Range(0.8f, 1.2f));
			} break;
			case AttackType.AttackType_Bomb:	// 폭탄 마법, 최대 체력의 x%만큼 데미지 타격
			{
				// Example: param 10 on 30000 max HP gives 3000, which is capped to 2000.
				resultDamage = Mathf.Min(2000, (int)(defender.maxHp * param * 0.01f));
			} break;
			default :
			{
				#region DEFALUT DAMAGE CALCULATE

				int tmpPower = attacker.power;	// 파워의 최종 계산은 한 지점에서 하기 위해 tmp 변수 사용.
				// Example: power 600 against defence 700 gives max(200, -100) = 200, then 160 to
				// 240 after the random spread; power 300 gets the 120 floor, because 100 is lower.
				int minDefenceDamage = (int)Mathf.Max(120, tmpPower / 3f);	// 방어력 무시하는 미니멈 대미지 buff Add 시 이곳 수정 요망.
				resultDamage = (int)(Mathf.Max(minDefenceDamage, tmpPower - tmpEnemyDefence) * Random.Range(0.8f, 1.2f));

				// The inner switch either replaces the base damage (map object missiles and time
				// bombs) or sets the multiplier applied at the end.
				switch (type)
				{
                    case AttackType.AttackType_MapObjectMissile:
                    case AttackType.AttackType_TimeBomb:
                    {
                        MapObject pMapObject = null;
	                    // Only a map-object attacker that has a HUD looks up a parent MapObject;
	                    // every other attacker takes the 30 to 49 branch.
	                    if (attacker.isMapObject && attacker.actorHUD != null)
	                    {
		                    pMapObject = attacker.actorHUD.GetComponentInParent<MapObject>();
	                    }
					    
                        if (pMapObject != null && pMapObject.towerType == TowerType.Switch)
                        {
	                        // These formulas replace the minimum-damage floor: only the surplus of
	                        // power over defence is added, never a negative amount.
	                        resultDamage = (int)(Random.Range(200, 500) + Mathf.Max(0, tmpPower - tmpEnemyDefence) * Random.Range(0.8f, 1.2f));
                        }
                        else
                        {
	                        resultDamage = (int)(Random.Range(30, 50) + Mathf.Max(0, tmpPower - tmpEnemyDefence) * Random.Range(0.8f, 1.2f));
                        }
                    }
                    break;
					case AttackType.AttackType_Melee:
					case AttackType.AttackType_CounterAttack:
					case AttackType.AttackType_Assist:
					{
						// A default param of 1 leaves the damage unchanged.
						criticalAttack = (float)param / 1f;
					} break;
					case AttackType.AttackType_Missile:
					{
						// This checks the tag, not isCharacter, before casting to Character.
						if(attacker.tag == "Character" && ((Character)attacker).classType == CharacterClass.Archer)
						{
							if (param < 700f)
							{
								// Random.Range(1,100) yields 1 to 99, so 70 of the 99 values zero
								// the damage and the rest keep 10 percent; a param of 700 or more
								// keeps the full damage.
								if (Random.Range(1,100) >= 30)
								{
									criticalAttack = 0;
								}
                                else
                                {
                                    criticalAttack = 0.1f;
                                }
							}
						}						
					} break;
				}

                // Every default-branch type passes through here; types that never set
                // criticalAttack keep the multiplier of 1.
                resultDamage = (int)(resultDamage * criticalAttack);
				#endregion
			} break;
		}
		
		
		// plusDamageRatio is a percent and applies to every branch: 1000 damage with 25 gives
		// 1250, and a negative ratio lowers the damage.
		resultDamage +=  (int)(resultDamage * plusDamageRatio/100);
		attackInfo.plusDamageRatio = plusDamageRatio;
		return resultDamage;
	}

	public static int CalculateDamage(SpecialZone spZone, Actor defender, AttackType type)
	{
		// damageRatio is a percent of max HP: 10000 HP at 5 gives 500, then 400 to 600 after the
		// random spread.
		return (int)((float)( defender.maxHp * (spZone.damageRatio )/ 100 ) * Random.Range( 0.8f , 1.2f));
	}
	
	public static int ScoreByDamage(int damage)
	{
		// Truncates: 301 damage scores 150.
		return (int)(damage * 0.5f);
	}

	public static int ScoreByComboDamage(int combo, int damage)
	{
		// 콤보 데미지 계산
		return (int)((float)damage * (float)combo * 0.5f);
	}

	/// <summary>
	/// Scoring uses currentTurn minus limitTurn: 2 at or above point_turn_2, 1 from point_turn_1 up
	/// to point_turn_2, otherwise 0; with thresholds 3 and 5, turns 10 and 6 give 4, which scores
	/// 1.
	/// </summary>
	public static int LampPointByTurn(int baseId, int limitTurn, int currentTurn)
	{
		int lampPoint = 0;
		GameDB.GamePvEBase pvEBase = GameDB.instance.GetPvEBaseInfo(baseId);
		int usedTurn = currentTurn - limitTurn;
		if (pvEBase.point_turn_2 <= usedTurn) lampPoint = 2;
		else if (pvEBase.point_turn_1 <= usedTurn && usedTurn < pvEBase.point_turn_2) lampPoint = 1;
		return lampPoint;
	}
	
	public static int LampPointByScore(int baseid, int score)
	{
		int lampPoint = 0;
		GameDB.GamePvEBase pvEBase = GameDB.instance.GetPvEBaseInfo(baseid);
		// Checked from the top tier down: with thresholds 1000, 2000, 3000 and 4000, a score of
		// 2500 gives 2, and anything below point_score_1 gives 0.
		if (pvEBase.point_score_4 <= score) lampPoint = 4;
		else if (pvEBase.point_score_3 <= score && score < pvEBase.point_score_4) lampPoint = 3;
		else if (pvEBase.point_score_2 <= score && score < pvEBase.point_score_3) lampPoint = 2;
		else if (pvEBase.point_score_1 <= score && score < pvEBase.point_score_2) lampPoint = 1;
		return lampPoint;
	}

	/// <summary>
	/// Returns the score threshold of the next lamp: lamp 0 maps to point_score_1, and lamp 3 or
	/// higher maps to point_score_4; a negative lamp returns 0.
	/// </summary>
	public static int GetMaxScoreByLamp(int baseid, int lamp)
	{
		GameDB.GamePvEBase pvEBase = GameDB.instance.GetPvEBaseInfo(baseid);
		
		int maxScore = 0;
		if(lamp == 0)
			maxScore = pvEBase.point_score_1;
		else if(lamp == 1)
			maxScore = pvEBase.point_score_2;
		else if(lamp == 2)
			maxScore = pvEBase.point_score_3;
		else if(lamp >= 3)
			maxScore = pvEBase.point_score_4;

		return maxScore;
	}
	
	public static int LampPointByMissionEventDungeon(long eventsrl, bool clear = true)
	{
		UserDB.EventDungeonInfo eventDungeon = UserDB.instance.GetEventDungeon(eventsrl);

		// An unknown event serial gives 0 lamps.
		if(eventDungeon == null)
			return 0;
		
		int missionType = eventDungeon.mission_type;
		int missionParam = eventDungeon.mission_param;
		int missionValue = eventDungeon.mission_value;
		int lampPoint = 0;

		switch((Mission)missionType)
		{
			// Most cases award nothing unless clear is true; the COMBO case ignores clear.
			case Mission.MISSION_TURN:
				if (BattleController.instance.curTurn <= missionValue)
				{
					if(clear)
					{
						GameDB.GamePvEBase pvEBase = GameDB.instance.GetPvEBaseInfo(eventDungeon.base_id);
						// This case returns the base table's point_mission_1, which may be more
						// than 1, while every other case returns 0 or 1.
						lampPoint = pvEBase.point_mission_1;
					}
				}
				break;
				
			case Mission.MISSION_COMBO:
				// These counters are read from the user team's controller; a ComboType not listed
				// below leaves the result at 0.
				int maxCountAssist = BattleController.instance.userTeam.teamController.maxCountAssist;
				int maxCountCrashEnemies = BattleController.instance.userTeam.teamController.maxCountCrashEnemies;
				int maxCountCrashMapObject = BattleController.instance.userTeam.teamController.maxCountCrashMapObject;
				int maxCountBlowAttack = BattleController.instance.userTeam.teamController.maxCountBlowAttack;
				int maxCountComboTotal = BattleController.instance.userTeam.teamController.maxCountComboTotal;
				
				switch ((ComboType)missionParam)
				{
					case ComboType.All:
						if (missionValue <= maxCountComboTotal) lampPoint = 1;
						break;
					case ComboType.Trap:
						if (missionValue <= maxCountCrashMapObject) lampPoint = 1;
						break;
					case ComboType.Assist:
						if (missionValue <= maxCountAssist) lampPoint = 1;
						break;
					case ComboType.Blow:
						if (missionValue <= maxCountBlowAttack) lampPoint = 1;
						break;
					case ComboType.CrashEnemies:
						if (missionValue <= maxCountCrashEnemies) lampPoint = 1;
						break;
				}
				break;
				
			case Mission.MISSION_RACE:
				if(clear)
				{
					bool mission = true;
					var slotCharacters = UserDB.instance.GetSlotCharacters();
					foreach(UserDB.UserOwnedCharacter userOwnedCharacter in slotCharacters)
					{
						// Every slot character must match; because mission starts as true, an
						// empty slot list passes.
						mission = mission && userOwnedCharacter.characterInfo.race == (CharacterRace)missionValue;
					}
					
					lampPoint = mission ? 1 : 0;
				}
				break;
				
			case Mission.MISSION_CLASS:
				if(clear)
				{
					bool mission = true;
					var slotCharacters = UserDB.instance.GetSlotCharacters();
					foreach(UserDB.UserOwnedCharacter userOwnedCharacter in slotCharacters)
					{
						mission = mission && userOwnedCharacter.characterInfo.classType == (CharacterClass)missionValue;
					}
					
					lampPoint = mission ? 1 : 0;
				}
				break;
				
			case Mission.MISSION_ALIVE_PLAER:
				// missionValue is compared with the user team's character count.
				int allyHP = BattleController.instance.userTeam.GetCharacterCount();
				if (missionValue <= allyHP)
				{
					if(clear)
					{
						lampPoint = 1;
					}
				}
				break;
				
			case Mission.MISSION_NO_REVIVAL:
				// Returns 1 only when clear is true and no resurrection has been used.
				lampPoint = BattleController.instance.resurrectionNum != 0 || !clear ? 0 : 1;
				break;
				
			case Mission.MISSION_DAMAGE_PLAYER:
				// A missionParam of -1 checks the enemy team's teamTotalDamage; any other value
				// indexes the user team's attackTypeDamage.
				if(missionParam == -1)
				{
					if (BattleController.instance.comTeam.teamTotalDamage <= missionValue)
					{
						if(clear)
						{
							lampPoint = 1;
						}
					}
				}
				else
				{
					if (BattleController.instance.userTeam.teamController.attackTypeDamage[missionParam] <= missionValue)
					{
						if(clear)
						{
							lampPoint = 1;
						}
					}
				}
				break;
				
			case Mission.MISSION_DAMAGE_ENEMY:
				// missionParam is used directly as an index into the enemy team's
				// attackTypeDamage.
				if (BattleController.instance.comTeam.teamController.attackTypeDamage[missionParam] >= missionValue)
				{
					if(clear)
					{
						lampPoint = 1;
					}
				}
				break;
				
		}
		
		return lampPoint;
	}
	
	/// <summary>
	/// Follows the same rules as LampPointByMissionEventDungeon, but the mission row comes from
	/// GameDB through the PvE base's mission_id.
	/// </summary>
	public static int LampPointByMission(int baseid, bool clear = true)
	{
		int lampPoint = 0;
		GameDB.GamePvEBase pvEBase = GameDB.instance.GetPvEBaseInfo(baseid);
		GameDB.MissionInfo mission = GameDB.instance.GetMissionInfo( pvEBase.mission_id );

		switch((Mission)mission.mission_type)
		{
		case Mission.MISSION_TURN:
			if (BattleController.instance.curTurn <= mission.mission_value)
			{
				if(clear)
				{
					lampPoint = pvEBase.point_mission_1;
				}
			}
			break;

		case Mission.MISSION_COMBO:

			int maxCountAssist = BattleController.instance.userTeam.teamController.maxCountAssist;
			int maxCountCrashEnemies = BattleController.instance.userTeam.teamController.maxCountCrashEnemies;
			int maxCountCrashMapObject = BattleController.instance.userTeam.teamController.maxCountCrashMapObject;
			int maxCountBlowAttack = BattleController.instance.userTeam.teamController.maxCountBlowAttack;
			int maxCountComboTotal = BattleController.instance.userTeam.teamController.maxCountComboTotal;

			switch ((ComboType)mission.mission_param)
			{
			case ComboType.All:
				if (mission.mission_value <= maxCountComboTotal) lampPoint = 1;
				break;
			case ComboType.Trap:
				if (mission.mission_value <= maxCountCrashMapObject) lampPoint = 1;
				break;
			case ComboType.Assist:
				if (mission.mission_value <= maxCountAssist) lampPoint = 1;
				break;
			case ComboType.Blow:
				if (mission.mission_value <= maxCountBlowAttack) lampPoint = 1;
				break;
			case ComboType.CrashEnemies:
				if (mission.mission_value <= maxCountCrashEnemies) lampPoint = 1;
				break;	
			}
			break;

		case Mission.MISSION_RACE:
			if(clear)
			{
				bool missionRace = true;
				var slotCharacters = UserDB.instance.GetSlotCharacters();
				foreach(UserDB.UserOwnedCharacter userOwnedCharacter in slotCharacters)
				{
					missionRace = missionRace && userOwnedCharacter.characterInfo.race == (CharacterRace)mission.mission_value;
				}

				lampPoint = missionRace ? 1 : 0;
			}
			break;

		case Mission.MISSION_CLASS:
			if(clear)
			{
				bool missionClass = true;
				var slotCharacters = UserDB.instance.GetSlotCharacters();
				foreach(UserDB.UserOwnedCharacter userOwnedCharacter in slotCharacters)
				{
					missionClass = missionClass && userOwnedCharacter.characterInfo.classType == (CharacterClass)mission.mission_value;
				}

				lampPoint = missionClass ? 1 : 0;
			}
			break;

		case Mission.MISSION_ALIVE_PLAER:
			int allyHP = BattleController.instance.userTeam.GetCharacterCount();
			if (mission.mission_value <= allyHP)
			{
				if(clear)
				{
					lampPoint = 1;
				}
			}
			break;

		case Mission.MISSION_NO_REVIVAL:
			lampPoint = BattleController.instance.resurrectionNum != 0 || !clear ? 0 : 1;
			break;

		case Mission.MISSION_DAMAGE_PLAYER:
			if(mission.mission_param == -1)
			{
				if (BattleController.instance.comTeam.teamTotalDamage <= mission.mission_value)
				{
					if(clear)
					{
						lampPoint = 1;
					}
				}
			}
			else
			{
				if (BattleController.instance.userTeam.teamController.attackTypeDamage[mission.mission_param] <= mission.mission_value)
				{
					if(clear)
					{
						lampPoint = 1;
					}
				}
			}
			break;

		case Mission.MISSION_DAMAGE_ENEMY:
			if (BattleController.instance.comTeam.teamController.attackTypeDamage[mission.mission_param] >= mission.mission_value)
			{
				if(clear)
				{
					lampPoint = 1;
				}
			}
			break;
		}

		return lampPoint;
	}
	
	public static float GetArrowAngle(float dirVectorMagnitude)
	{
		// 궁수의 범위를 결정한다.
		float clampMagnitude = Mathf.Clamp(dirVectorMagnitude, minThrowerPower, maxThrowerPower);
		// Inputs outside the power range are clamped first: 50 is treated as 100 and 500 as 320.
		float angle = CommonTools.RangeScale(clampMagnitude, minThrowerPower, maxThrowerPower, minArcherAngle, maxArcherAngle);

		return angle;
	}
	
	
	public static Quaternion GetRangeAttackAngle(int arrow_number, int fire_count, float fire_angle)
	{
		// Rotates about the Z axis, so the spread lies in the XY plane.
		return Quaternion.AngleAxis(GetRangeAttackAngleDegree(arrow_number, fire_count, fire_angle), Vector3.forward);
	}
	
	public static float GetRangeAttackAngleDegree(int arrow_number, int fire_count, float fire_angle)
	{
		// The spread is centred on zero: 3 shots at 10 degrees give -10, 0 and 10, and 4 shots
		// give -15, -5, 5 and 15.
		return fire_angle * (arrow_number - (float)(fire_count - 1) * 0.5f);
	}
	
	public static bool IsMissileCollision(TeamSide missile_teamside, Actor actor )
	{
		// A null actor or one on the missile's own side never collides; other characters always
		// do.
		if(actor != null && actor.side != missile_teamside)
		{
			if(actor.isCharacter) // 캐릭터
			{
				return true;
			}
			if(actor.isMapObject) // 오브젝트
			{
				MapObject mapObject = actor.GetComponent<MapObject>();
				// A map object counts only when it is not unbeatable; any other kind of actor
				// returns false.
				if(mapObject.IsUnbeatable() == false)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	
	public static bool CanPiercingArrow(Character character)
	{
		bool returnVal = false;
		// A missing character row or skill row gives false instead of throwing.
		GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(character.characterId);
		
		if (characterInfo == null)
		{
			return false;
		}
		
		GameDB.SkillInfo skillInfo = GameDB.instance.GetSkillInfo( characterInfo.character_skill_id );
		
		if (skillInfo == null)
		{
			return false;
		}
		
		// Only the skill_type value 27 returns true.
		returnVal = skillInfo.skill_type == 27 ? true : false;
		return returnVal;
	}
	
}
