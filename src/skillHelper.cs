/*
 * Builds runtime Skill objects from GameDB skill rows, formats skill and weapon-set text for
 * display, and decides in battle whether a skill fires and what value it yields. A cast check runs
 * in stages: CheckSkillPreCondition tests disabling buffs and the trigger's role, the _V1 path
 * adds per-skill-type tests, and CheckSkillResult applies game mode, probability, HP, combo,
 * class, map, count and branch conditions, then picks the first matching branch. Callers such as
 * CalculatePlusDamageBySkill sum the values that CheckSkillResultIf_V1 returns. Every stage
 * reports to BattleLogger, and the result checks read shared state from BattleController.instance
 * and GameDB.instance.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class SkillHelper
{
    /// <summary>
    /// Indexed by skill grade: 0 gives the E-named sprite and 5 the S-named one; any index outside
    /// 0..5 throws IndexOutOfRangeException in GetSkillGradeSpriteName.
    /// </summary>
    static readonly string[] skillGradeSpriteName =
    {
        "Unit_SkillClass5_E",
        "Unit_SkillClass4_D",
        "Unit_SkillClass3_C",
        "Unit_SkillClass2_B",
        "Unit_SkillClass1_A",
        "Unit_SkillClass0_S",
    };

    /// <summary>
    /// Holds one SkillOperation instance per listed SkillType, and CreateSkill gives each new Skill
    /// whatever CloneIf returns for it; types not listed get no operation.
    /// </summary>
    static readonly Dictionary<SkillType, SkillOperation> _skillOpMap = new Dictionary<SkillType, SkillOperation>
    {
        { SkillType.Ver_1_End, new RangedTeamDefenseUpSkillOp() },
        { SkillType.CriticalHittable, new CriticalHittableSkill() },
        { SkillType.DamageIgnorable, new DamageIgnorableSkill() },
    };

    public static string GetSkillGradeSpriteName(int skillGrade)
    {
        return skillGradeSpriteName[skillGrade];
    }

    /// <summary>
    /// skill_lv feeds every level-dependent getter on SkillInfo (turn, HP window, probability,
    /// per-branch value), so the returned Skill is a snapshot of the row at that level.
    /// </summary>
    public static Skill CreateSkill(int skillID, int skill_lv = 0)
    {
        GameDB.SkillInfo skillInfo = GameDB.instance.GetSkillInfo(skillID);
        // A row id of 0 is the not-found case here, so an unknown skillID yields null rather than
        // a half-filled Skill.
        if (skillInfo.id == 0)
        {
            return null;
        }

        Skill skill = new Skill();

        skill.skill_id = skillInfo.id;
        skill.skill_type = (SkillType)skillInfo.skill_type;
        skill.skill_category = (SkillCategory)skillInfo.skill_category;
        skill.skill_level = skill_lv;

        skill.buff_type = (BuffType)skillInfo.buff_type;
        skill.buff_turn = skillInfo.GetTurn(skill_lv);

        skill.condition_class = (CharacterClass)skillInfo.condition_class;
        skill.condition_combo_type = (ComboType)skillInfo.condition_combo;
        skill.condition_hp_max = skillInfo.GetSkillConditionMaxHP(skill_lv);
        skill.condition_hp_min = skillInfo.GetSkillConditionMinHP(skill_lv);
        skill.condition_count_type = (SkillCountConditionType)skillInfo.condition_count_type;
        skill.condition_count_min = skillInfo.condition_count_min;
        skill.condition_count_max = skillInfo.condition_count_max;
        skill.condition_map_type = (MapType)skillInfo.condition_maptype;

        skill.probability = skillInfo.GetProbability(skill_lv);
        // One SkillBranchCondition per DB branch, in the same order; the index i also selects the
        // level-scaled value through GetSkillValue(i, skill_lv), and CheckSkillResult later
        // reports this same index as branchId.
        skill.branchCondition = new SkillBranchCondition[skillInfo.branch_condition.Length];
        for (int i = 0; i < skillInfo.branch_condition.Length; i++)
        {
            skill.branchCondition[i] = new SkillBranchCondition
            {
                attackType = (AttackType)skillInfo.branch_condition[i].attack_type,
                race = (CharacterRace)skillInfo.branch_condition[i].race,
                skill_value = skillInfo.GetSkillValue(i, skill_lv),
                specialConditionType = (SkillPassiveCondition)skillInfo.branch_condition[i].special_condition_type,
                specialConditionValue = skillInfo.branch_condition[i].special_condition_value,
            };
        }

        SkillOperation operation = null;
        if (_skillOpMap.TryGetValue(skill.skill_type, out operation))
        {
            skill.operation = operation.CloneIf();
        }
        else
        {
            skill.operation = null;
        }

        skill.condition_gamemode = (Skill.ConditionGameMode)skillInfo.condition_gamemode;
        skill.my_effect_name = skillInfo.my_effect;
        skill.target_effect_name = skillInfo.target_effect;

        return skill;
    }

    /// <summary>
    /// Sums flat bonuses from four skill types on the attacker, passing the attacker as both
    /// trigger and attacker so that Attack-category skills pass the role check. Example: a DamageUp
    /// skill yielding 10 plus a DamageUpByCollisionCount skill yielding 5 with collisionCount 3
    /// gives 10 + 15 = 25.
    /// </summary>
    public static float CalculatePlusDamageBySkill(Actor attacker, Actor defender, AttackType type)
    {
        float plusDamage = 0;
        List<Skill> skills;
        // Map-object bonuses are only considered when the defender is a map object; the other
        // three groups apply to every defender.
        if (defender.isMapObject)
        {
            skills = attacker.GetSkillsByType(SkillType.DamageUpMapObject);
            foreach (Skill skill in skills)
            {
                float value = 0;
                if (CheckSkillResultIf_V1(out value, skill, attacker, attacker, defender, type))
                {
                    plusDamage += value;
                }
            }
        }

        skills = attacker.GetSkillsByType(SkillType.DamageUp);
        foreach (Skill skill in skills)
        {
            float value = 0;
            if (CheckSkillResultIf_V1(out value, skill, attacker, attacker, defender, type))
            {
                plusDamage += value;
            }
        }

        skills = attacker.GetSkillsByType(SkillType.DamageUpByCollisionCount);
        foreach (Skill skill in skills)
        {
            float value = 0;
            if (CheckSkillResultIf_V1(out value, skill, attacker, attacker, defender, type))
            {
                // The value is per collision: a value of 4 with collisionCount 0 adds nothing.
                plusDamage += value * attacker.collisionCount;
            }
        }

        skills = attacker.GetSkillsByType(SkillType.DamageUpByOppCollisionCount);
        foreach (Skill skill in skills)
        {
            float value = 0;
            if (CheckSkillResultIf_V1(out value, skill, attacker, attacker, defender, type))
            {
                plusDamage += value * attacker.oppCollisionCount;
            }
        }
        return plusDamage;
    }
    /// <summary>
    /// 데미지 증가 스킬이나, 데미지 반사 스킬은 길이와 무관함. 여기서 skill_value = 원래 value + buff.value임.
    /// 스킬 설명은 아래와 같이 skill_value를 준다.
    /// </summary>
    /// <param name="skillInfo"></param>
    /// <returns></returns>
    public static string MakeSkillDesc(int skill_lv, GameDB.SkillInfo skillInfo)
    {
        // Levels below 1 are raised to 1 before any lookup, so a level of 0 or less shows the
        // level-1 numbers.
        if (skill_lv < 1)
        {
            skill_lv = 1;
        }
        string desc = skillInfo.desc;
        // F1 gives one decimal place, so 12.345 is shown as 12.3.
        desc = desc.Replace("[value]", string.Format("{0:F1}", skillInfo.GetFirstSkillValue(skill_lv)));

        // With a single branch, any [value2] placeholder is left in the text as is; the second
        // value is shown as an absolute number, so -15 appears as 15.0.
        if (skillInfo.branch_condition.Length > 1)
        {
            desc = desc.Replace("[value2]", string.Format("{0:F1}", Mathf.Abs(skillInfo.GetSkillValue(1, skill_lv))));
        }

        desc = desc.Replace("[probability]", skillInfo.GetProbability(skill_lv).ToString());
        desc = desc.Replace("[hp_max]", skillInfo.GetSkillConditionMaxHP(skill_lv).ToString());
        desc = desc.Replace("[hp_min]", skillInfo.GetSkillConditionMinHP(skill_lv).ToString());
        desc = desc.Replace("[turn]", skillInfo.GetTurn(skill_lv).ToString());
        // Reads branch 0, so the row needs at least one branch condition or this indexing throws.
        desc = desc.Replace("[condition_cast_value]", skillInfo.branch_condition[0].special_condition_value.ToString());

        return desc;
    }

    /// <summary>
    /// Takes the template text from the DB but fills it from values already stored on the Skill,
    /// which CreateSkill computed at the skill's own level, so no level is recomputed here.
    /// </summary>
    public static string MakeSkillDesc(Skill skill)
    {
        GameDB.SkillInfo skillInfo = GameDB.instance.GetSkillInfo(skill.skill_id);
        string desc = skillInfo.desc;

        // As in the other overload, this assumes the skill has at least one branch.
        desc = desc.Replace("[value]", string.Format("{0:F1}", skill.branchCondition[0].skill_value));
        if (skill.branchCondition.Length > 1)
        {
            desc = desc.Replace("[value2]", string.Format("{0:F1}", Mathf.Abs(skill.branchCondition[1].skill_value)));
        }

        desc = desc.Replace("[probability]", skill.probability.ToString());
        desc = desc.Replace("[hp_max]", skill.condition_hp_max.ToString());
        desc = desc.Replace("[hp_min]", skill.condition_hp_min.ToString());
        desc = desc.Replace("[turn]", skill.buff_turn.ToString());
        desc = desc.Replace("[condition_cast_value]", skill.branchCondition[0].specialConditionValue.ToString());

        return desc;
    }

    /// <summary>
    /// Joins the positive stats in fixed order health, attack, defence, weight, speed with ", "
    /// between them; zero or negative stats are omitted, and if none is positive the result is
    /// empty. Example: hp 100 and speed 5 give the localized health label + " +100, " + the speed
    /// label + " +5".
    /// </summary>
    public static string GetStatString(GameDB.WeaponSetInfo setInfo)
    {
        string resultString = string.Empty;

        if (setInfo.hp > 0)
            resultString = resultString + Localization.instance.Get("HELPERCLASS_HEALTH") + string.Format(" +{0}", setInfo.hp);

        if (setInfo.power > 0)
        {
            if (resultString.Length > 0) resultString += ", ";
            resultString = resultString + Localization.instance.Get("HELPERCLASS_ATTACK") + string.Format(" +{0}", setInfo.power);
        }
        if (setInfo.defense > 0)
        {
            if (resultString.Length > 0) resultString += ", ";
            resultString = resultString + Localization.instance.Get("HELPERCLASS_DEFENCE") + string.Format(" +{0}", setInfo.defense);
        }

        if (setInfo.mass > 0)
        {
            if (resultString.Length > 0) resultString += ", ";
            resultString = resultString + Localization.instance.Get("HELPERCLASS_WEIGHT") + string.Format(" +{0}", setInfo.mass);
        }

        if (setInfo.speed > 0)
        {
            if (resultString.Length > 0) resultString += ", ";
            resultString = resultString + Localization.instance.Get("HELPERCLASS_SPEED") + string.Format(" +{0}", setInfo.speed);
        }

        return resultString;
    }

    /// <summary>
    /// Same layout as GetStatString, but each shown value is base + per-level add × 10; a null
    /// setInfo gives an empty string.
    /// </summary>
    public static string GetWeaponSetStat(GameDB.WeaponSetInfo setInfo)
    {
        string resultString = string.Empty;
        // Fixed level used for every stat: hp 100 with hp_add 8 is shown as +180.
        int weaponLevel = 10;

        if (setInfo != null)
        {
            // Only the base value decides whether a stat is shown, so a stat with base 0 and a
            // positive add is left out.
            if (setInfo.hp > 0)
                resultString = resultString + Localization.instance.Get("HELPERCLASS_HEALTH") + string.Format(" +{0}", (setInfo.hp + (setInfo.hp_add * weaponLevel)));

            if (setInfo.power > 0)
            {
                if (resultString.Length > 0) resultString += ", ";
                resultString = resultString + Localization.instance.Get("HELPERCLASS_ATTACK") + string.Format(" +{0}", (setInfo.power + (setInfo.power_add * weaponLevel)));
            }
            if (setInfo.defense > 0)
            {
                if (resultString.Length > 0) resultString += ", ";
                resultString = resultString + Localization.instance.Get("HELPERCLASS_DEFENCE") + string.Format(" +{0}", (setInfo.defense + (setInfo.defense_add * weaponLevel)));
            }

            if (setInfo.mass > 0)
            {
                if (resultString.Length > 0) resultString += ", ";
                resultString = resultString + Localization.instance.Get("HELPERCLASS_WEIGHT") + string.Format(" +{0}", (setInfo.mass + (setInfo.mass_add * weaponLevel)));
            }

            if (setInfo.speed > 0)
            {
                if (resultString.Length > 0) resultString += ", ";
                resultString = resultString + Localization.instance.Get("HELPERCLASS_SPEED") + string.Format(" +{0}", (setInfo.speed + (setInfo.speed_add * weaponLevel)));
            }
        }

        return resultString;
    }

    /// <summary>
    /// On any failure value is set to 0 and false is returned; on success value is the chosen
    /// branch's value. Effects always play on success because playSkillEffect is passed as true.
    /// </summary>
    public static bool CheckSkillResultIf_V1(out float value, // OUTPUT
        Skill skill,
        Actor trigger,
        Actor attacker = null,
        Actor defender = null,
        AttackType attackType = AttackType.AttackType_All,
        ComboType comboType = ComboType.All,
        BuffType buffType = BuffType.All)
    {
        // The logger scope is disposed when this block ends, so the pre-condition and result log
        // calls inside are grouped under this skill and trigger.
        using (BattleLogger.BeginSkillResult(skill, trigger))
        {
            if (CheckSkillPreCondition_V1(skill, trigger, attacker, defender, attackType, comboType, buffType) == false)
            {
                value = 0;
                return false;
            }

            SkillCastResult result = CheckSkillResult(skill, trigger, attacker, defender, attackType, comboType, playSkillEffect: true);
            if (result.isSuccessful)
            {
                value = result.skillValue;
                return true;
            }
            else
            {
                value = 0;
                return false;
            }
        }
    }

    /// <summary>
    /// Runs three checks in order, stopping at the first false: generic buff and role checks, then
    /// per-type checks, then the class requirement.
    /// </summary>
    static bool CheckSkillPreCondition_V1(Skill skill,
                                               Actor trigger,
                                               Actor attacker = null,
                                               Actor defender = null,
                                               AttackType attackType = AttackType.AttackType_All,
                                               ComboType comboType = ComboType.All,
                                               BuffType buffType = BuffType.All)
    {
        if (!CheckSkillPreCondition(skill, trigger, attacker, defender))
        {
            return false;
        }

        if (!CheckSpecificPreCondition_V1(skill, trigger, attacker, defender, attackType, comboType, buffType))
        {
            return false;
        }

        bool conditionCheck = true;

        // 특정 캐릭터 클래스에게만 적용되는 스킬
        if (skill.condition_class != CharacterClass.All)
        {
            // Picks the actor opposite the trigger: the attacker when the trigger is not the
            // attacker, else the defender when the trigger is not the defender, else null. A null
            // pick fails any class requirement.
            var target = (trigger != attacker && attacker != null) ? attacker : ((trigger != defender && defender != null) ? defender : null);
            var character = ((target != null) ? target.AsCharacter : null);
            conditionCheck = (character != null && character.classType == skill.condition_class);
        }

        return BattleLogger.SkillCastable(conditionCheck);
    }

    static bool CheckSpecificPreCondition_V1(Skill skill,
                                             Actor trigger,
                                             Actor attacker,
                                             Actor defender,
                                             AttackType attackType = AttackType.AttackType_All,
                                             ComboType comboType = ComboType.All,
                                             BuffType buffType = BuffType.All)
    {
        // isEnemy and isSideEqual are both false when either attacker or defender is missing, so
        // any case using them fails without a full attacker and defender pair.
        bool isAttackerAndDefenderSet = attacker != null && defender != null;
        bool isSideEqual = isAttackerAndDefenderSet && (attacker.side == defender.side);
        bool isEnemy = isAttackerAndDefenderSet && (attacker.side != defender.side);
        bool isCharacterDefender = defender != null && defender.isCharacter;
        bool isSelfTarget = defender != null && defender == trigger;

        // A combo of All passed in matches any skill combo condition.
        bool isComboSuccessful = (comboType == ComboType.All || comboType == skill.condition_combo_type);

        switch (skill.skill_type)
        {
            case SkillType.DebuffAttack:
                // 상대에게 캐릭터일 경우 디버프를 거는 스킬
                return BattleLogger.SkillCastable(isEnemy &&
                    isCharacterDefender);
            case SkillType.DamageUp:
                // 내가 어택커일 때 데미지를 증가시키는 스킬
                return BattleLogger.SkillCastable(isEnemy);
            case SkillType.DamageUpByOppCollisionCount:
                return BattleLogger.SkillCastable(isEnemy);
            case SkillType.DamageUpByCollisionCount:
                return BattleLogger.SkillCastable(isEnemy);
            case SkillType.AssistAttack:
                return BattleLogger.SkillCastable(isEnemy);
            case SkillType.DefenceUp:
                return BattleLogger.SkillCastable(isSelfTarget);
            case SkillType.Counterattack:
                bool isMeleeAndCollision = attackType == AttackType.AttackType_Melee ||
                                           attackType == AttackType.AttackType_Collision;
                return BattleLogger.SkillCastable(isEnemy && isMeleeAndCollision);
            case SkillType.ProtectDebuff:
                // Passes when the skill guards every buff type or the one being applied; callers
                // that omit buffType pass All, which only matches a skill whose own buff_type is
                // All.
                return BattleLogger.SkillCastable(skill.buff_type == BuffType.All || skill.buff_type == buffType);
            case SkillType.AttachBuff:
                return BattleLogger.SkillCastable(true);
            case SkillType.DetachDebuff:
                return BattleLogger.SkillCastable(true);
            case SkillType.Revival:
                return BattleLogger.SkillCastable(isSelfTarget);
            case SkillType.BuffSkill:
                return BattleLogger.SkillCastable(isSideEqual && isCharacterDefender);
            case SkillType.DamageUpMapObject:
                return BattleLogger.SkillCastable(isEnemy);
            case SkillType.DoubleMove:
                // Only castable before the trigger has moved; this reads trigger directly, so
                // trigger must not be null here.
                return BattleLogger.SkillCastable(trigger.moveCount == 0);
            case SkillType.MissDefenseCollisionAttack:
                return BattleLogger.SkillCastable(true);
            case SkillType.StealHp:
                return BattleLogger.SkillCastable(isEnemy && attackType != AttackType.AttackType_Assist);
            case SkillType.LeaderSkillGauge:
                return BattleLogger.SkillCastable(isComboSuccessful);
            case SkillType.MissilePassZero:
                return BattleLogger.SkillCastable(true);
            case SkillType.ChangeDamageToBuff:
                return BattleLogger.SkillCastable(isSelfTarget);
            case SkillType.DetachAllDebuffMyTeam:
                return BattleLogger.SkillCastable(isSideEqual && isComboSuccessful && isCharacterDefender);
            case SkillType.DefensePercentDamage:
                return BattleLogger.SkillCastable(isSelfTarget);
            // Skill types not listed in this switch never pass the _V1 path.
            default:
                return BattleLogger.SkillCastable(false);
        }
    }


    /// <summary>
    /// return number가 0이면 조건에 맞지 않음. CheckSkillCondition에서 체크하므로, 여기에서 검사하진 않음.
    /// </summary>
    /// <param name="skill"></param>
    /// <param name="attacker"></param>
    /// <param name="defender"></param>
    /// <param name="attackType"></param>
    /// <returns></returns>
    public static SkillCastResult CheckSkillResultIf(Skill skill,
                                                     Actor trigger,
                                                     Actor attacker = null,
                                                     Actor defender = null,
                                                     AttackType attackType = AttackType.AttackType_All,
                                                     ComboType comboType = ComboType.All)
    {
        // Unlike CheckSkillResultIf_V1, this path skips the per-type checks and only runs the
        // generic pre-condition before the result stage.
        using (BattleLogger.BeginSkillResult(skill, trigger))
        {
            if (CheckSkillPreCondition(skill, trigger, attacker, defender) == false)
            {
                return SkillCastResult.Failure;
            }

            return CheckSkillResult(skill, trigger, attacker, defender, attackType, comboType, true);
        }
    }

    /// <summary>
    /// Applies its gates in order and returns Failure at the first one that fails: game mode,
    /// probability, HP window, combo, target class, map type, count window, then branch matching.
    /// Only the branch loop fills branchId and skillValue.
    /// </summary>
    public static SkillCastResult CheckSkillResult(Skill skill,
                                                   Actor trigger,
                                                   Actor attacker = null,
                                                   Actor defender = null,
                                                   AttackType attackType = AttackType.AttackType_All,
                                                   ComboType comboType = ComboType.All,
                                                   bool playSkillEffect = true)
    {
        SkillCastResult result = SkillCastResult.Failure;

        // BattleController.instance and its battleSetupInfo are dereferenced here, so this
        // requires an active battle controller.
        if (!skill.isGameModeAvailable(BattleController.instance.battleSetupInfo.gameMode))
        {
            BattleLogger.SkillFail();
            return result;
        }

        float probability = skill.probability;

        // This first pass over the branches only adjusts the probability; branch selection happens
        // in the second loop below.
        for (int i = 0; i < skill.branchCondition.Length; i++)
        {
            var branchCondition = skill.branchCondition[i];
            
            switch (branchCondition.specialConditionType)
            {
                case SkillPassiveCondition.MONTH:
                    {
                        switch (skill.skill_id)
                        {
                            case 2168: // 시작의 여신 이쉬타르
                                int month = TimeTool.ToServerTime(DateTime.Now).Month;
                                if (month != branchCondition.specialConditionValue)
                                {
                                    // Outside the configured month the chance drops to a tenth,
                                    // for example from 50 to 5, only for the skill id handled in
                                    // this case.
                                    probability *= 0.1f;
                                }
                                break;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        if (!CommonTools.ProbabilityTrueFalse(probability))
        {
            BattleLogger.SkillFail();
            return result;
        }

        // Integer percent of current HP, rounded down: hp 37 of maxHp 120 gives 3700 / 120 = 30.
        // The min and max bounds are inclusive, and maxHp must be nonzero.
        int currentHpPercent = (trigger.hp * 100) / trigger.maxHp;
        if (currentHpPercent > skill.condition_hp_max || currentHpPercent < skill.condition_hp_min)
        {
            BattleLogger.SkillFail();
            return result;
        }

        // The combo gate is skipped when either the skill or the caller uses All.
        if (skill.condition_combo_type != ComboType.All && comboType != ComboType.All && skill.condition_combo_type != comboType)
        {
            BattleLogger.SkillFail();
            return result;
        }

        // Same opposite-actor choice as in CheckSkillPreCondition_V1; the result also feeds the
        // race and Character attack-type checks in the branch loop.
        var targetActor = (trigger != attacker && attacker != null) ? attacker : ((trigger != defender && defender != null) ? defender : null);
        var characterTarget = (targetActor != null) ? targetActor.AsCharacter : null;

        if (skill.condition_class != CharacterClass.All)
        {
            if (characterTarget == null || characterTarget.classType != skill.condition_class)
            {
                BattleLogger.SkillFail();
                return result;
            }
        }

        // When there is no battle controller the map type counts as All, which lets any map
        // condition pass.
        MapType mapType = (BattleController.instance != null) ? BattleController.instance.mapType : MapType.All;
        if (skill.condition_map_type != MapType.All && mapType != MapType.All && skill.condition_map_type != mapType)
        {
            BattleLogger.SkillFail();
            return result;
        }

        if (skill.condition_count_type != SkillCountConditionType.None)
        {
            int count = 0;
            switch (skill.condition_count_type)
            {
                case SkillCountConditionType.Collision: count = trigger.collisionCount; break;
                case SkillCountConditionType.OppCollision: count = trigger.oppCollisionCount; break;
                case SkillCountConditionType.MyCollisionCharacter: count = trigger.myCollisionCharacterCount; break;
                case SkillCountConditionType.NonCollisionAttackCharacter: count = trigger.nonCollisionAttackCharacterCount; break;
            }

            // The count window is inclusive; a maximum of 0 means no limit. This exit returns a
            // failure without calling BattleLogger.SkillFail, unlike the other gates. The
            // SkillResult log below still runs.
            if (count < skill.condition_count_min || (skill.condition_count_max > 0 && count > skill.condition_count_max))
            {
                return result;
            }
        }

        // Branches are tried in order and the first one whose conditions hold wins; a failed
        // condition moves on to the next branch with continue.
        for (int i = 0; i < skill.branchCondition.Length; i++)
        {
            var branchCondition = skill.branchCondition[i];

            //이 스킬의 어택타입이 아니면 실패
            AttackType attackTypeRequirement = branchCondition.attackType;
            // The attack-type gate only applies when both the branch and the caller name a
            // specific type; a Character attack further needs the opposite actor to be a
            // Character.
            if (attackTypeRequirement != AttackType.AttackType_All && attackType != AttackType.AttackType_All)
            {
                if (attackTypeRequirement != attackType) continue;
                else
                {
                    if (attackType == AttackType.AttackType_Character)
                    {
                        var caster_characterTarget = characterTarget;
                        if (caster_characterTarget == null) continue;
                    }
                }
            }
            //공격받은 상대가 지정된 종족이 아니면 실패
            CharacterRace raceRequirement = branchCondition.race;

            // A race requirement cannot match without an opposite actor.
            if (raceRequirement != CharacterRace.All)
            {
                if (targetActor == null) continue;
                CharacterRace targetRace = targetActor.race;
                if (raceRequirement != targetRace) continue;
            }

            // Matches when any living member of the turn team has the configured original
            // character id; a match then reaches the shared assignment below, which sets the same
            // branch id and value.
            if (branchCondition.specialConditionType == SkillPassiveCondition.SPECIAL_CHAR_SRL)
            {
                //어택커의 우리편이 #### 일때만
                Team checkingTeam = BattleController.instance.GetTurnTeam();
                bool isMatched = false;
                if (checkingTeam != null)
                {
                    var checkingTeamValueList = new List<Character>(checkingTeam.characters.Values);
                    foreach (Character checkingCharacter in checkingTeamValueList)
                    {
                        GameDB.CharacterInfo checkingCharacterInfo = null;
                        checkingCharacterInfo = GameDB.instance.GetCharacterInfo(checkingCharacter.characterId);
                        // The lookup result is dereferenced without a check, so every team
                        // character id needs a GameDB entry.
                        if (branchCondition.specialConditionValue == checkingCharacterInfo.character_original_id && checkingCharacter.hp > 0)
                        {
                            result.branchId = i;
                            result.skillValue = branchCondition.skill_value;
                            isMatched = true;
                            break;
                        }
                    }
                }

                if (!isMatched)
                {
                    continue;
                }
            }
            else if (branchCondition.specialConditionType == SkillPassiveCondition.SPECIAL_RACE)
            {
                Team checkingTeam = BattleController.instance.GetTurnTeam();
                if (checkingTeam != null)
                {
                    bool isMatched = false;
                    float checkValue = 0;
                    var checkingTeamValueList = new List<Character>(checkingTeam.characters.Values);
                    foreach (Character checkingCharacter in checkingTeamValueList)
                    {
                        if (branchCondition.specialConditionValue == (int)checkingCharacter.race && checkingCharacter.hp > 0)
                        {
                            checkValue = checkValue + branchCondition.skill_value;
                            isMatched = true;
                        }
                    }
                    if (isMatched)
                    {
                        result.branchId = i;
                        result.skillValue = checkValue;
                        break;
                    }
                    else
                    {
                        continue;
                    }
                }
            }

            // Reached by branches with no special condition or whose special condition matched; it
            // takes the plain branch value and ends the search.
            result.branchId = i;
            result.skillValue = branchCondition.skill_value;
            break;
        }

        if (result.isSuccessful)
        {
            // Team-defence skills never play an effect here, but their lastUseTime is still
            // recorded on success.
            if (skill.skill_category != SkillCategory.TeamDefence)
            {
                if (playSkillEffect)
                {
                    trigger.PlaySkillEffect(skill);
                }
            }

            skill.lastUseTime = Time.realtimeSinceStartup;
        }

        // Logged for successes and failures from the branch stage; the earlier gates return before
        // reaching this line.
        BattleLogger.SkillResult(trigger, result);

        return result;
    }

	/// <summary>
	/// 스킬 결과와 그에 따른 스킬이펙트 발동 없이는 전략 스킬 시퀀스를 따로 처리할 수없기 때문에 분리.
	/// </summary>
	public static void PlaySkillEffect(SkillCastResult skillCastResult, Skill skill, Actor trigger)
	{
		// Mirrors the end of CheckSkillResult for callers that pass playSkillEffect false and play
		// the effect later; since CheckSkillResult already set lastUseTime on success, this sets
		// it again to the later time.
		if (skillCastResult.isSuccessful)
		{
			if (skill.skill_category != SkillCategory.TeamDefence)
			{
				trigger.PlaySkillEffect(skill);
			}

			skill.lastUseTime = Time.realtimeSinceStartup;
		}
	}

    /// <summary>
    /// Disabling buffs are checked only when trigger is not null, but the TeamDefence case still
    /// reads trigger.side. Each category then requires the trigger's role: Self needs neither
    /// attacker nor defender, Defence needs trigger == defender, Attack needs trigger == attacker.
    /// </summary>
    public static bool CheckSkillPreCondition(Skill skill, Actor trigger, Actor attacker = null, Actor defender = null)
    {
        if (trigger != null)
        {
            if (trigger.buffList.ContainsKey(BuffType.InActiveSkill))
            {
                return BattleLogger.SkillCastable(false);
            }

            if (trigger.buffList.ContainsKey(BuffType.Sturn))
            {
                return BattleLogger.SkillCastable(false);
            }
        }
        
        switch (skill.skill_category)
        {
            case SkillCategory.Self:
                return BattleLogger.SkillCastable(attacker == null && defender == null);
            case SkillCategory.Defence:
                return BattleLogger.SkillCastable(trigger == defender);
            case SkillCategory.Attack:
                return BattleLogger.SkillCastable(trigger == attacker);
            case SkillCategory.TeamDefence:
                // Requires both trigger and defender to be non-null.
                return BattleLogger.SkillCastable(trigger.side == defender.side);
            default:
                // Unknown categories go through SkillFail instead of SkillCastable, and its return
                // value becomes the result.
                return BattleLogger.SkillFail();
        }
    }

    /// <summary>
    /// True only when trigger and defender are both Characters on the same side and are different
    /// actors; the attacker argument is not read.
    /// </summary>
    public static bool isTeamDefensiable(Actor trigger, Actor attacker, Actor defender)
    {
        Character attackerChar = trigger.AsCharacter;
        Character defenderChar = defender.AsCharacter;

        return (attackerChar != null && defenderChar != null) && (attackerChar.side == defenderChar.side) && (trigger != defender);
    }

    /// <summary>
    /// Checks everything in one pass: disabling buffs, the class of the opposite actor, same-side
    /// rules, then per-type limits. Passing skills return a plain true without a SkillCastable log.
    /// </summary>
    private static bool __CheckSkillCondition__Legacy(Skill skill,
                                                      Actor trigger,
                                                      Actor attacker = null,
                                                      Actor defender = null,
                                                      AttackType attackType = AttackType.AttackType_All,
                                                      ComboType comboType = ComboType.All)
    {

        if (trigger.buffList.ContainsKey(BuffType.InActiveSkill))
        {
            return BattleLogger.SkillCastable(false);
        }

        if (trigger.buffList.ContainsKey(BuffType.Sturn))
        {
            return BattleLogger.SkillCastable(false);
        }

        // When the trigger is the attacker a defender is required, and a non-Character defender
        // fails the debuff, buff and team-cleanse types.
        if (trigger == attacker)
        {
            if (defender == null)
            {
                return BattleLogger.SkillCastable(false);
            }

            Character defenderCharacter = defender.AsCharacter;
            if (skill.condition_class != CharacterClass.All)
            {
                if (defenderCharacter == null || defenderCharacter.classType != skill.condition_class)
                {
                    return BattleLogger.SkillCastable(false);
                }
            }

            if (defenderCharacter == null)
            {
                if (skill.skill_type == SkillType.DebuffAttack
                    || skill.skill_type == SkillType.BuffSkill
                    || skill.skill_type == SkillType.DetachAllDebuffMyTeam)
                {
                    return BattleLogger.SkillCastable(false);
                }
            }
        }
        else if (trigger == defender && attacker != null)
        {
            Character attackerCharacter = attacker.AsCharacter;
            if (skill.condition_class != CharacterClass.All)
            {
                if (attackerCharacter == null || attackerCharacter.classType != skill.condition_class)
                {
                    return BattleLogger.SkillCastable(false);
                }
            }
        }

        // Buff and team-cleanse skills need attacker and defender on the same side; this reads
        // both sides, so both must be set.
        if (skill.skill_type == SkillType.BuffSkill || skill.skill_type == SkillType.DetachAllDebuffMyTeam)
        {
            if (attacker.side != defender.side)
            {
                return BattleLogger.SkillCastable(false);
            }
        }
        else if (attacker != null && defender != null && skill.skill_type != SkillType.MissDefenseCollisionAttack)
        {
            if (trigger == attacker && attacker.side == defender.side)
            {
                return BattleLogger.SkillCastable(false);
            }
            else if (trigger == defender && attacker.side == defender.side)
            {
                return BattleLogger.SkillCastable(false);
            }
        }

        switch (skill.skill_type)
        {
            case SkillType.DoubleMove:
                {
                    if (trigger.moveCount > 0)
                    {
                        return BattleLogger.SkillCastable(false);
                    }
                }
                break;

            case SkillType.Counterattack:
                {
                    if (attackType != AttackType.AttackType_Melee && attackType != AttackType.AttackType_Collision)
                    {
                        return BattleLogger.SkillCastable(false);
                    }
                }
                break;

            case SkillType.StealHp:
                {
                    //빌빌 공격시..선공 공격시만
                    if(attackType == AttackType.AttackType_Assist)
                    {
                        return BattleLogger.SkillCastable(false);
                    }
                }
                break;

            case SkillType.MissDefenseCollisionAttack:
                break;

            case SkillType.LeaderSkillGauge:
                {
                    if (comboType != ComboType.All && comboType != skill.condition_combo_type)
                    {
                        return BattleLogger.SkillCastable(false);
                    }
                }
                break;

            case SkillType.MissilePassZero:
                break;

            case SkillType.ChangeDamageToBuff:
                break;

            // A team cleanse only fires when the defender has at least one debuff.
            case SkillType.DetachAllDebuffMyTeam:
                {
                    if (!defender.HasDebuff()) {
                        return BattleLogger.SkillCastable(false);
                    }
                }
                break;
        }

        return true;
    }

    #region Helper Func.
    /// <summary>
    /// Slot 0 maps to 35, slot 1 to 45, slot 2 to 55; any other slot number gives 0.
    /// </summary>
    public static int GetStrengthGradeForOpenSkill(int slotNum)
    {
        int result = 0;
        switch (slotNum)
        {
            case 0:
                result = 35;
                break;
            case 1:
                result = 45;
                break;
            case 2:
                result = 55;
                break;
        }
        return result;
    }
    #endregion
}
