/*
 * Computes character stats, unit and skill power, and team power from the game and user databases,
 * and turns grades and power values into display markup, colors and icon names. GetStat feeds
 * UnitPower, and SkillPower scores a five-entry skill array. The team-power methods add both per
 * character, plus a strength-grade term, then divide the total by ten with rounding. Team grade
 * bands come from balance settings keyed by grade index, which GetTeamGrade and
 * GetTeamAndSkillPowerString both scan. The only mutable state is a three-entry array of last-seen
 * team powers, seeded by TeamPowerEffectInit and updated by PlayTeamPowerUpEffect.
 */
#define __DETAIL_LOG__


using UnityEngine;
using System.Collections.Generic;

public class CharacterHelper
{
	private const int	constExpGrade = 2;
	private const int	constExpSterngthGrade = 2;
	private const int	constExpLevel = 3;

	/// <summary>
	/// Localized names indexed by eStatType value, in the order health, attack, defence, speed,
	/// weight; GetStatString reads from it. As a static initializer it resolves the strings once,
	/// when the type is first initialized.
	/// </summary>
	public static string[] statName = { Localization.instance.Get( "HELPERCLASS_HEALTH" ), Localization.instance.Get( "HELPERCLASS_ATTACK" ),
		Localization.instance.Get( "HELPERCLASS_DEFENCE" ), Localization.instance.Get( "HELPERCLASS_SPEED" ), Localization.instance.Get( "HELPERCLASS_WEIGHT" ) };

	/// <summary>
	/// Last team power recorded for each of three units, indexed by unit index. A zero entry means
	/// nothing has been recorded yet, so PlayTeamPowerUpEffect shows no effect for that unit.
	/// </summary>
	private static int[] teampower_before = new int[3];
	
	//스텟 계산
	public static int GetStat(eStatType stattype, int character_id, int strengthGrade, int level)
	{
		GameDB.CharacterInfo info = GameDB.instance.GetCharacterInfo(character_id);
        if (info == null)
		{
			info = null;
		}

		// Class bonuses are looked up by the character's class key prefix together with the
		// strength grade, so the same character gets different bonuses at different strength
		// grades.
		GameDB.CharacterClassInfo classInfo = GameDB.instance.GetCharacterClassInfo(info.class_key_prefix, strengthGrade);
		int stat = info.stats[(int)stattype];

		int type = (int)stattype;
		// Stat = base + growth × (level − 1)^1.3 + class bonus, truncated to int. Example: base
		// 100, growth 10, level 5, bonus 5 gives 10 × 4^1.3 ≈ 60.6, plus 5 is 65.6, which
		// truncates to 65, so the stat is 165. At level 1 only base and bonus remain.
		stat += (int)(info.growth_factor[type] * Mathf.Pow((float)level - 1, 1.3f) + classInfo.strength_bonus[type]);
		return stat;
	}

	// 스플레쉬 팡업에서 사용하는 경험치 퍼센트를 구하는 함수
	public static int GetExpPercent(int classGrade, int level, int exp)
	{
		// The experience values for this level and the next bound the current level, and the
		// percentage is the position of exp between them.
		int lastExp = CharacterExpForLevel(classGrade, level);
		int nextExp = CharacterExpForLevel(classGrade, level + 1);

		int ret = 0;
		int diff = nextExp - lastExp;
		if (diff > 0)
		{
			// Integer division truncates. Example: last 1000, next 1500, exp 1250 gives 250 × 100
			// / 500 = 50. When the next threshold is not above the current one, the result stays
			// 0.
			ret = Mathf.Clamp((exp - lastExp) * 100 / diff, 0, 100);
		}

		return ret;
	}

	// 캐릭터의 클래스 등급과 레벨에 따른 경험치를 반환하는 함수
	public static int CharacterExpForLevel(int classGrade, int level)
	{
		// Callers treat this value as the total experience at which the level is reached; they
		// compare it directly with accumulated exp.
		int result = GameDB.instance.GetCharacterExpForLevel(classGrade, level);
		return result;
	}

	/// <summary>
	/// Scans from maxLevel downward and returns the first level whose threshold exp meets. Level 1
	/// is never tested, so it is the fallback, and a maxLevel of 1 or less comes back unchanged.
	/// Example: thresholds 100 for level 2 and 300 for level 3, maxLevel 3, exp 150 gives 2.
	/// </summary>
	public static int CharacterLevelByExp(int grade, int exp, int maxLevel)
	{
		int level = 0;
		level = maxLevel;

		for (; level > 1; level--)
		{
			if (exp >= CharacterExpForLevel(grade, level))
			{
				return level;
			}
		}
		return level;
	}

	// 해당 인덱스의 슬롯의 조각 사진에 설정된 파워를 더한 팀파워 확인
	public static int GetMyTeamAndSkillPower(int unit_index = -1)
	{
		int teamPower = 0;

		// Any negative index selects the active unit, not only the default of −1.
		if (unit_index < 0)
			unit_index = UserDB.instance.activeUnit;

		List<UserDB.UserOwnedCharacter> characters = new List<UserDB.UserOwnedCharacter>();
		characters = UserDB.instance.GetSlotCharacters(unit_index);
		teamPower = GetTeamAndSkillPower(characters);

		return teamPower;


	}

	// 팀파워와 팀등급을 파라미터로 넘겨서 실제 표시할 글씨를 반환
	public static string GetTeamAndSkillPowerString(int teamPower)
	{
		// Color tags per team grade index 0 to 13. Index 0 is the lowest grade and 13 the highest.
		string[] teamGradeTextColor = new string[14] { "[FFFFFF]", "[FFFFFF]", "[73f055]", "[73f055]", "[73f055]", "[73f055]", "[5fa5ff]", "[5fa5ff]", "[5fa5ff]", "[5fa5ff]", "[be5fff]", "[be5fff]", "[be5fff]", "[ffc341]" };
		string	color = "[FFFFFF]";

		// Scans from the highest grade down, so the first threshold the power meets is the highest
		// grade reached. If no threshold is met, the default white tag stays.
		for (int i = teamGradeTextColor.Length-1; i >= 0; i--)
		{
			int pointStandard = GameDB.instance.GetBalanceSettingValue("teamgrade_" + i + "_teampower");
			if (teamPower >= pointStandard)
			{
				color = teamGradeTextColor[i];
				break;
			}
		}

		return color + teamPower + "[-]";
	}

	// 캐릭터 9명을 파라미터로 넘기면 팀파워를 돌려주는 함수
	public static int GetTeamAndSkillPower(List<UserDB.UserOwnedCharacter> characters)
	{
		int teamPower = 0;

		foreach (UserDB.UserOwnedCharacter characterInfo in characters)
		{
			if (characterInfo != null)
			{
				// Slot 0 holds the leader skill and slot 1 the character's own skill; slots 2 to 4
				// hold the added skills. SkillPower relies on this layout to treat slot 0 as a
				// leader skill.
				int[] skill_id = new int[5];
				int[] skill_lv = new int[5];
				skill_id[0] = characterInfo.characterInfo.leader_skill_id;
				skill_id[1] = characterInfo.characterInfo.character_skill_id;
				skill_id[2] = characterInfo.added_skill_id[0];
				skill_id[3] = characterInfo.added_skill_id[1];
				skill_id[4] = characterInfo.added_skill_id[2];

				skill_lv[0] = characterInfo.leader_skill_lv;
				skill_lv[1] = characterInfo.character_skill_lv;
				skill_lv[2] = characterInfo.added_skill_lv[0];
				skill_lv[3] = characterInfo.added_skill_lv[1];
				skill_lv[4] = characterInfo.added_skill_lv[2];

				// Each character adds unit power, skill power and strengthGrade^1.5 × 20,
				// truncated to int on its own. Example: unit 3000, skills 400, strength grade 4
				// (4^1.5 = 8, giving 160) adds 3560.
				teamPower += (int)(CharacterHelper.UnitPower(
					characterInfo.characterID,
					characterInfo.strengthGrade,
					characterInfo.level,
					characterInfo.weaponSlot) + CharacterHelper.SkillPower(skill_id, skill_lv) + Mathf.Pow(characterInfo.strengthGrade, 1.5f) * 20);
			}
		}

		// Divides the summed power by ten and rounds half up for non-negative totals: 3560 becomes
		// 356 and 3565 becomes 357. Null list entries contribute nothing.
		return (int)(teamPower / 10f + 0.5f);
	}

	/// <summary>
	/// The active unit index must be 0, 1 or 2 to fit teampower_before. The stored power is updated
	/// on every call, so the next call animates from this value.
	/// </summary>
	public static void PlayTeamPowerUpEffect(float z = -10f) {
		int power = GetMyTeamAndSkillPower();
        int active_unit = UserDB.instance.activeUnit;

        // The effect runs only when a previous power was recorded. The first call for a unit just
        // records the value.
        if (CharacterHelper.teampower_before[active_unit] > 0)
        {
            TeamPowerUpEffect.Show(CharacterHelper.teampower_before[active_unit], power, UICamera.mainCamera.transform, z);
        }
        CharacterHelper.teampower_before[active_unit] = power;
	}

	/// <summary>
	/// Seeding all three entries lets the first power change on any unit show an effect, instead of
	/// only being recorded.
	/// </summary>
	public static void TeamPowerEffectInit() {
		teampower_before[0] = GetMyTeamAndSkillPower(0);
		teampower_before[1] = GetMyTeamAndSkillPower(1);
		teampower_before[2] = GetMyTeamAndSkillPower(2);
	}

	public static string GetTeamGrade(int teamPower)
	{
		// Labels run opposite to the index: index i shows 14 − i. The highest band, 13, displays
		// "1", and band 0 displays "14".
		string[] teamGardeText = new string[14] { "14", "13", "12", "11", "10", "9", "8", "7", "6", "5", "4", "3", "2", "1" };

		for (int i = teamGardeText.Length-1; i >= 0; i--)
		{
            int pointStandard = GameDB.instance.GetBalanceSettingValue("teamgrade_" + i + "_teampower");
			if (teamPower >= pointStandard)
			{
				return GetTeamGradeColor(i) + teamGardeText[i] + "[-]";
			}
		}

        // Reached only when no threshold is met. It falls back to band 0's label, and
        // GetTeamGradeColor gives white for index 0.
        return GetTeamGradeColor(0) + teamGardeText[0] + "[-]";
	}

	// 팀 등급값으로 텍스트 컬러를 정한다.
	public static string GetTeamGradeColor(int teamGrade)
	{
		string[] teamGradeTextColor = new string[14] { "[FFFFFF]", "[FFFFFF]", "[73f055]", "[73f055]", "[73f055]", "[73f055]", "[5fa5ff]", "[5fa5ff]", "[5fa5ff]", "[5fa5ff]", "[be5fff]", "[be5fff]", "[be5fff]", "[ffc341]" };

		// Index 0 and any out-of-range grade both produce white. Index 0 is white in the table as
		// well.
		if (teamGrade > 0 && teamGrade < teamGradeTextColor.Length)
		{
			return teamGradeTextColor[teamGrade];
		}
		else
		{
			return "[FFFFFF]";
		}
	}

	/// <summary>
	/// Uses the same per-character formula as GetTeamAndSkillPower. It reads slot serials and
	/// resolves each through GetUserOwnedCharacter, skipping serials that resolve to null. Only
	/// exactly −1 selects the active unit.
	/// </summary>
	public static int MyTeamPower(int unitIndex = -1)
	{
		int	teamPover = 0;

		if ( unitIndex == -1 )
		{
			unitIndex = UserDB.instance.activeUnit;
		}
		List<long> charIdArr = UserDB.instance.GetCharacterSlotInfo( unitIndex );
		foreach (long chraSrl in charIdArr)
		{
			UserDB.UserOwnedCharacter	chra = UserDB.instance.GetUserOwnedCharacter( chraSrl );
			if ( chra != null )
			{
				int[] skill_id = new int[5];
				int[] skill_lv = new int[5];
				skill_id[0] = chra.characterInfo.leader_skill_id;
				skill_id[1] = chra.characterInfo.character_skill_id;
				skill_id[2] = chra.added_skill_id[0];
				skill_id[3] = chra.added_skill_id[1];
				skill_id[4] = chra.added_skill_id[2];

				skill_lv[0] = chra.leader_skill_lv;
				skill_lv[1] = chra.character_skill_lv;
				skill_lv[2] = chra.added_skill_lv[0];
				skill_lv[3] = chra.added_skill_lv[1];
				skill_lv[4] = chra.added_skill_lv[2];

				teamPover += (int)(CharacterHelper.UnitPower( chra.characterID, chra.strengthGrade, chra.level, chra.weaponSlot ) + CharacterHelper.SkillPower( skill_id, skill_lv ) + Mathf.Pow( chra.strengthGrade, 1.5f ) * 20);
			}
		}

		return (int)(teamPover / 10f + 0.5f);
	}

	/// <summary>
	/// Converts the serials with ListHelper.ToIntList and delegates to the int overload.
	/// </summary>
	public static int AITeamPower(System.Collections.Generic.List<long> aiCharacterSrls, int giantBossId = -1)
	{
		return AITeamPower(ListHelper.ToIntList(aiCharacterSrls), giantBossId);
	}

	/// <summary>
	/// Sums AI character power with the same per-character formula as the player methods, adds a
	/// giant boss's raw hp when one is found, and then divides by ten with rounding.
	/// </summary>
	public static int AITeamPower(System.Collections.Generic.List<int> aiCharacterSrls, int giantBossId = -1)
	{		
		int	teamPover = 0;

		foreach ( int chraSrl in aiCharacterSrls )
		{
            GameDB.GameAICharacter chra = new GameDB.GameAICharacter();

            // In event dungeon mode, the boss entry is built from character info plus the event
            // dungeon record instead of the AI table. The branch is chosen by value, so every
            // entry equal to the first serial takes it.
            if (BattleController.instance != null && 
		    BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.EventDungeon && chraSrl == aiCharacterSrls[0])
		    {
			    GameDB.CharacterInfo	info = GameDB.instance.GetCharacterInfo( chraSrl );
			    chra.aiCharacterId = (int)0;
			    chra.characterID = info.characterID;
			    chra.skill_id[0] = info.add_character_skill_id[0];
			    chra.skill_id[1] = info.add_character_skill_id[1];
			    chra.skill_id[2] = (int)0;
		
			    // The event dungeon record is located through the serial stored under the
			    // "eventDungeonSRL" preference. Its boss level, strength grade, scale, hp and
			    // skill levels override the defaults.
			    long srl =  MemPlayerPrefs.instance.GetInt64("eventDungeonSRL");
			    UserDB.EventDungeonInfo dungeonInfo = UserDB.instance.GetEventDungeon(srl);	
			    chra.skill_lv[0] = dungeonInfo.bossmonster_skill_level;
			    chra.skill_lv[1] = dungeonInfo.bossmonster_skill_level;
			    chra.skill_lv[2] = (int)0;

			    chra.level = dungeonInfo.bossmonster_level;
			    chra.strengthGrade = dungeonInfo.bossmonster_strength_grade;
			    chra.scale = dungeonInfo.bossmonster_scale;
			    chra.hp = dungeonInfo.bossmonster_hp;
		    }
		    else
		    {
			    chra = GameDB.instance.GetAICharacter(chraSrl);
		    }
			
			if (chra != null)
			{
				// AI characters carry three skills, placed in slots 1 to 3. The leader slot 0 and
				// slot 4 stay 0, so SkillPower's loop skips slot 4.
				int[] skill_id = new int[5];
				int[] skill_lv = new int[5];
				skill_id[0] = 0;
				skill_id[1] = chra.skill_id[0];
				skill_id[2] = chra.skill_id[1];
				skill_id[3] = chra.skill_id[2];
				skill_id[4] = (int)0;

				skill_lv[0] = 0;
				skill_lv[1] = chra.skill_lv[0];
				skill_lv[2] = chra.skill_lv[1];
				skill_lv[3] = chra.skill_lv[2];
				skill_lv[4] = (int)0;


				// No weapon slot is passed, and the AI hp replaces the computed hp inside
				// UnitPower whenever it is positive.
				teamPover += (int)(CharacterHelper.UnitPower( chra.characterID, chra.strengthGrade, chra.level, null, chra.hp ) + CharacterHelper.SkillPower( skill_id, skill_lv ) + Mathf.Pow( chra.strengthGrade, 1.5f ) * 20);
			}
		}
		
		// The default giantBossId of −1 is still looked up, and hp is added only if the lookup
		// returns a record. The hp is added before the division by ten.
		GameDB.BigBossInfo giaintBoss = GameDB.instance.GetGiantBossInfo(giantBossId);
		if( giaintBoss != null )
		{
			teamPover += giaintBoss.hp;
		}

		return (int)(teamPover / 10f + 0.5f);
	}

	/// <summary>
	/// Same per-character formula and rounding as MyTeamPower, but it reads the separate guild
	/// dungeon slot list.
	/// </summary>
	public static int MyGuildDungeonTeamPower()
	{
		int teamPover = 0;

		List<long> charIdArr = UserDB.instance.guildDungeonCharacterSlot;
		foreach (long chraSrl in charIdArr)
		{
			UserDB.UserOwnedCharacter chra = UserDB.instance.GetUserOwnedCharacter(chraSrl);
			if (chra != null)
			{
				int[] skill_id = new int[5];
				int[] skill_lv = new int[5];
				skill_id[0] = chra.characterInfo.leader_skill_id;
				skill_id[1] = chra.characterInfo.character_skill_id;
				skill_id[2] = chra.added_skill_id[0];
				skill_id[3] = chra.added_skill_id[1];
				skill_id[4] = chra.added_skill_id[2];

				skill_lv[0] = chra.leader_skill_lv;
				skill_lv[1] = chra.character_skill_lv;
				skill_lv[2] = chra.added_skill_lv[0];
				skill_lv[3] = chra.added_skill_lv[1];
				skill_lv[4] = chra.added_skill_lv[2];

				teamPover += (int)(CharacterHelper.UnitPower(chra.characterID, chra.strengthGrade, chra.level, chra.weaponSlot) + CharacterHelper.SkillPower(skill_id, skill_lv) + Mathf.Pow(chra.strengthGrade, 1.5f) * 20);
			}
		}
		return (int)(teamPover / 10f + 0.5f);
	}


	// 전투력 공식
	public static int UnitPower(int characterID, int strengthGrade, int level, UserDB.WeaponSlot weaponSlot=null, int aiHP = 0)
	{
		int	hp = GetStat( eStatType.HP, characterID, strengthGrade, level );
		int	power = GetStat( eStatType.Power, characterID, strengthGrade, level );
		int	defence = GetStat( eStatType.Defence, characterID, strengthGrade, level );
		int speed = GetStat( eStatType.Speed, characterID, strengthGrade, level );

		// A positive aiHP replaces the computed health before any weapon bonus is applied.
		if ( aiHP > 0 )
		{
			hp = aiHP;
		}

		if ( weaponSlot != null )
		{
			hp 		+= StatInfoItem.GetEquipedWeaponStat( eStatType.HP, weaponSlot, characterID );
			power 	+= StatInfoItem.GetEquipedWeaponStat( eStatType.Power, weaponSlot, characterID ); 
			defence += StatInfoItem.GetEquipedWeaponStat( eStatType.Defence, weaponSlot, characterID );
			speed 	+= StatInfoItem.GetEquipedWeaponStat( eStatType.Speed, weaponSlot, characterID );		
		}

		// Power = hp × (attack + defence) × 0.00015, truncated. Example: hp 1000, attack 350,
		// defence 200 gives 550000 × 0.00015 = 82.5, which becomes 82.
		return (int)(hp * (power + defence) * 0.00015f);
	}

	// 스킬레벨 배열로 파워계산
	public static int SkillPower(int[] skill_ids, int[] skill_levels)
	{
		int power = 0;

		if (skill_ids != null && skill_levels != null)
		{
			GameDB.SkillInfo	info;
			// The leader skill at index 0 is looked up in the leader skill table, and every other
			// index is looked up in the regular skill table.
			GameDB.LeaderSkillInfo leaderInfo = GameDB.instance.GetLeaderSkillInfo(skill_ids[0]);	// 리더스킬은 별도로
			if (leaderInfo != null)
			{
				// The cast applies to the Pow result alone, so grade^1.3 is truncated before it is
				// multiplied. Example: grade 3 gives 3^1.3 ≈ 4.17, which becomes 4; at level 5
				// that is 4 × 5 × 20 = 400.
				power = (int)Mathf.Pow(leaderInfo.skill_grade, 1.3f) * skill_levels[0] * 20;
			}
			
			// Ids of zero or below are skipped. skill_levels must be at least as long as
			// skill_ids.
			for (int i = 1; i < skill_ids.Length; i++)
			{
				if (skill_ids[i] > 0)
				{
					info = GameDB.instance.GetSkillInfo(skill_ids[i]);
					power += (int)Mathf.Pow(info.skill_grade, 1.3f) * skill_levels[i] * 20;
				}
			}
		}
		return power;
	}

	// 색깔
	public static Color TeamPowerColor( int power )
	{
        // Each bound is exclusive, so exactly 20000 falls in the third band and 80000 in the last.
        if (power < 10000)
        {
            return new Color(0.8f, 0.8f, 0.8f);
		}
        else if (power < 20000)
        {
            return new Color(1, 1, 1);
		}
		else if (power < 50000)
		{
			return new Color( 0.8f, 0.6f, 1f );
		}
        else if (power < 80000)
        {
            return new Color(0.8f, 1, 0.6f);
		}
        else
        {
            return new Color(1f, 0.8f, 0f);
		}
	}

	public static string GetStatString( eStatType statType )
	{
		// Values at or beyond eStatType.Num return an empty string instead of indexing statName.
		if ( statType >= eStatType.Num )
			return string.Empty;
		
		return statName[(int)statType];
	}
	
	// 캐릭터 클래스등급에 따른 등급 아이콘 반환(연습
	// isbig => 상세 정보에서 사용하는 캐릭터 유닛에서 사용하는 아이콘이면 도큐명칭뒤에 빅을 붙인다. 아닌 경우엔 붙이지 않고 기본시트명 반환
	public static string GetGradeMark( int classGrade, bool isBig = false )
	{
		// 상세정보에서 사용하는 유닛이면 도큐네임에 _Big이 붙는다.
		string docuName = "Icon_GetGrade_";
		if ( isBig == true) docuName += "Big_";

		// Class grades 0 and 1 both map to suffix 0, grades 2 to 5 map to grade − 1, and any other
		// grade maps to 0. Example: grade 3 with isBig gives "Icon_GetGrade_Big_2".
		switch ( classGrade )
		{
		case 0:
			return docuName += 0.ToString();
		case 1:
			return docuName += 0.ToString();
		case 2:
			return docuName += 1.ToString();
		case 3:
			return docuName += 2.ToString();
		case 4:
			return docuName += 3.ToString();
		case 5:
			return docuName += 4.ToString();
		default:
			return docuName += 0.ToString();
		}
	}

	/// <summary>
	/// The six known classes map to icon indices 0 to 5, with "_Big" appended for the large
	/// variant. Any other class returns an empty string.
	/// </summary>
	public static string GetClassIcon( CharacterClass classType, bool bigIcon = false )
	{
		string name = string.Empty;
		
		if ( bigIcon == true )
			name = "_Big";

		switch ( classType )
		{
		case CharacterClass.Knight:
			return "Unit_CharacInfo_ClassIcon_0" + name;
		case CharacterClass.Archer:
			return "Unit_CharacInfo_ClassIcon_1" + name;
		case CharacterClass.Heavyarmor:
			return "Unit_CharacInfo_ClassIcon_2" + name;
		case CharacterClass.Wizard:
			return "Unit_CharacInfo_ClassIcon_3" + name;
		case CharacterClass.BlackWizard:
			return "Unit_CharacInfo_ClassIcon_4" + name;
		case CharacterClass.Healer:
			return "Unit_CharacInfo_ClassIcon_5" + name;
		default:
			return string.Empty;
		}
	}

	public static CharacterSlotGrade GetSlotGrade( UserDB.UserOwnedCharacter character )
	{
		return GetSlotGrade( character.characterInfo.grade, character.strengthGrade );
	}

	/// <summary>
	/// The result depends only on classGrade. Every public overload ends in the same class-grade
	/// mapping.
	/// </summary>
	public static CharacterSlotGrade GetSlotGrade( int classGrade, int strengthGrade)
	{
		return _GetSlotGradeByClassGrade(classGrade);
	}
    public static CharacterSlotGrade GetSlotGrade(int classGrade)
    {
        return _GetSlotGradeByClassGrade(classGrade);
    }

	private static CharacterSlotGrade _GetSlotGradeByClassGrade( int classGrade )
	{
		// Casts the class grade directly to the enum value, so grade n becomes slot grade value n.
		return (CharacterSlotGrade)(0 + classGrade);
	}

	/// <summary>
	/// Maps strength grades in bands of ten: 0–9 gives _0, 10–19 gives _1, and so on. 50 and above
	/// all give _5. Example: 25 gives _2.
	/// </summary>
	private static CharacterSlotGrade _GetSlotGradeByStrengthGrade(int strengthGrade)
	{
		//강화등급으로 판별
		if (strengthGrade < 10)
			return CharacterSlotGrade._0;

		if (strengthGrade < 20)
			return CharacterSlotGrade._1;

		if (strengthGrade < 30)
			return CharacterSlotGrade._2;

		if (strengthGrade < 40)
			return CharacterSlotGrade._3;

		if (strengthGrade < 50)
			return CharacterSlotGrade._4;

		if (strengthGrade < 60)
			return CharacterSlotGrade._5;

		return CharacterSlotGrade._5;


	}


}
