/*
 * Plays a leader-skill lightning sequence, then removes a percent of current HP from sampled
 * opposing characters. An optional cast effect with a 1.5 second pause and an optional self-buff
 * come first. Then come eight screen effects with shakes and short random pauses, a one-second
 * wait, the damage and a final one-second wait. Each target's matching defence skills reduce its
 * damage before it is dealt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleUltimateSkillPercentDamage : BattleUltimateSkillLeaderSkill
{
	protected override IEnumerator DoSkill(Vector3 goDir, float throwPower)
	{
		SoundManager.Inst.Play(BattleController.instance.soundClips.leaderskillLightning);

		// Cast
		string myBuffEffectName = skillInfo.stringParam[0];
		// The cast pause only happens when the effect asset loads.
		if (CommonTools.IsStringValue(myBuffEffectName))
		{
			var myEffect = AssetBundleManager.instance.LoadEffectPrefabAsset(myBuffEffectName) as GameObject;
			if (myEffect != null)
			{
				EffectManager.PlayFxEffect(myEffect, owner.transform, new Vector3(0f, 0f, 0f), true, 5.0f, FxEffectPriority.Normal);
				yield return new WaitForSeconds(1.5f);
			}
		}
		BuffType myBuffType = (BuffType)skillInfo.targetParam[5];
		// BuffType.All in targetParam[5] means no self-buff; otherwise targetParam[6] gives its
		// value.
		if (myBuffType != BuffType.All)
		{
			int buffValue = skillInfo.targetParam[6];
			Buff buff = new Buff(myBuffType, buffValue, 1, owner.side, null, myBuffEffectName);
			owner.AttachBuff(buff, true, false);
		}

        GameObject effectPrefab = null;
        if(CommonTools.IsStringValue(skillInfo.screenEffect)) {
            effectPrefab = AssetBundleManager.instance.LoadEffectPrefabAsset(skillInfo.screenEffect) as GameObject;
        }

		Rect screenRect = BattleController.instance.battleCamera.camera.pixelRect;
		for (int index = 0; index < 8; ++index)
		{
			float randomX = UnityEngine.Random.Range(screenRect.xMin + screenRect.width * 0.1f, screenRect.xMax - screenRect.width * 0.1f);
			// Points stay within the middle 80 percent of the screen on each axis.
			float randomY = UnityEngine.Random.Range(screenRect.yMin + screenRect.height * 0.1f, screenRect.yMax - screenRect.height * 0.1f);

			Vector3 position = BattleController.instance.battleCamera.camera.ScreenToWorldPoint(new Vector3(randomX, randomY, 0.0f));
			position.z = 0.0f;

            BattleController.instance.battleEffect.PlayEffectLeaderSkillAttack2(position, effectPrefab);

			BattleController.instance.battleCamera.PlayCriticalShake();

			float randomDelay = UnityEngine.Random.Range(0.1f, 0.3f);
			yield return new WaitForSeconds(randomDelay);
		}

		yield return new WaitForSeconds(1.0f);
		float probability = skillInfo.targetParam[1];
		List<Character> targetCharacters = LeaderSkill._SampleCharactersMoreThanZero(GetOppTeam().characters, probability);
		for (int index = 0; index < targetCharacters.Count; ++index)
		{
			ApplyPercentDamage(targetCharacters[index]);
		}

		yield return new WaitForSeconds(1.0f);
	}

	private void ApplyPercentDamage(Character target)
	{
		// Uses current HP, not max HP: 30 percent of 800 HP is 240.
		int damage = target.hp * skillInfo.targetParam[0] / 100;
		AttackInfo attackInfo = new AttackInfo();

		// resistDamage
		float totalResist = 0.0f;
		List<Skill> resistDamageSkills = target.GetSkillsByType(SkillType.DefensePercentDamage);
		foreach (Skill skill in resistDamageSkills)
		{
			float resistValue = 0.0f;
			if (SkillHelper.CheckSkillResultIf_V1(out resistValue, skill, target, null, target, AttackType.AttackType_All, ComboType.All))
			{
				// Each skill's resist is capped to 0..1 and the sum is capped again, so two 60
				// percent resists block all damage.
				totalResist += Mathf.Clamp(resistValue / 100.0f, 0.0f, 1.0f);
			}
		}
		totalResist = Mathf.Clamp(totalResist, 0.0f, 1.0f);
		// Example: 240 damage with 0.25 total resist deals 180.
		damage = (int)(damage * (1.0f - totalResist));
	
		target.Damage(owner, AttackType.AttackType_PercentDamage, damage, attackInfo);
	}
}
