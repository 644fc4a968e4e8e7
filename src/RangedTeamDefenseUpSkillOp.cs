/*
 * Provides a team defense skill whose reduction applies only when the defended ally is within 500
 * units of the skill owner. OnShow turns a guard-area effect around the owner on or off. It is
 * shown only when the skill is shown and the owner has no InActiveSkill buff.
 */
using UnityEngine;

public class RangedTeamDefenseUpSkillOp : TeamDefenseBase
{
	private const float _range = 500f;
    private GameObject rangeEffect;
    
	protected override float _OnTeamdDefenseSuccess(Skill skill, Actor trigger, Actor attacker, Actor defender, AttackType attackType, SkillCastResult skillResult)
	{
		Vector3 diff = defender.centerPos - trigger.centerPos;
		float range = _range;
		// Compares squared distances, so no square root is needed; for example, an ally 300 away
		// gives 90000 < 250000 and the reduction applies.
		if( diff.sqrMagnitude < range * range ) {
			// The skill value is read as a percentage: 30 becomes 0.3, and results outside 0 to 1
			// are clamped.
			float ret = skillResult.skillValue / 100f;
			return Mathf.Clamp(ret, 0f, 1f);
		}

		return doNothingValue;
	}

    public override SkillOperation CloneIf()
    {
        return new RangedTeamDefenseUpSkillOp();
    }
    
	public override void OnShow(Skill skill, Actor owner, bool showSkill)
	{
	    bool enable = (showSkill && ! owner.buffList.ContainsKey(BuffType.InActiveSkill));
        EnableRangeEffect(owner, enable);
    }
    
    void EnableRangeEffect(Actor owner, bool enabled)
    {
        if (enabled) {
            // The effect is created once, on the first enable, and after that is only activated or
            // deactivated.
            if (rangeEffect == null) {
                rangeEffect = EffectManager.PlayFxEffect("FX_GuardArea", owner.transform, -owner.boundCenterOffset, false, 5f);
            }
            if (! rangeEffect.activeSelf) {
                rangeEffect.SetActive(true);
            }
        } else {
            if (rangeEffect != null && rangeEffect.activeSelf) {
                rangeEffect.SetActive(false);
            }
        }
    }
}
