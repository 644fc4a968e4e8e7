/*
 * Plays a leader-skill meteor sequence, then deals fixed damage to opposing characters sampled by
 * a helper. Eight effects land at random points inside the middle 80 percent of the screen, each
 * with a camera shake and a pause of 0.1 to 0.3 seconds. Afterwards targetParam[1] sets the
 * sampling probability and targetParam[0] the flat damage. A final one-second wait ends the
 * coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleUltimateSkillFixedDamage : BattleUltimateSkillLeaderSkill
{
	protected override IEnumerator DoSkill(Vector3 goDir, float throwPower)
	{
		SoundManager.Inst.Play(BattleController.instance.soundClips.leaderskillMeteo);

		Rect screenRect = BattleController.instance.battleCamera.camera.pixelRect;
		for (int index = 0; index < 8; ++index)
		{
			float randomX = UnityEngine.Random.Range(screenRect.xMin + screenRect.width * 0.1f, screenRect.xMax - screenRect.width * 0.1f);
			float randomY = UnityEngine.Random.Range(screenRect.yMin + screenRect.height * 0.1f, screenRect.yMax - screenRect.height * 0.1f);

			Vector3 position = BattleController.instance.battleCamera.camera.ScreenToWorldPoint(new Vector3(randomX, randomY, 0.0f));
			// Z is zeroed before the effect is played 500 units further along x.
			position.z = 0.0f;

			BattleController.instance.battleEffect.PlayEffectLeaderSkillAttack1(position + new Vector3(500.0f, 0f, 0f));

			BattleController.instance.battleCamera.PlayCriticalShake();

			float randomDelay = UnityEngine.Random.Range(0.1f, 0.3f);
			yield return new WaitForSeconds(randomDelay);
		}

		float probability = skillInfo.targetParam[1];
		List<Character> targetCharacters = LeaderSkill._SampleCharactersMoreThanZero(GetOppTeam().characters, probability);

		int damage = skillInfo.targetParam[0];
		for (int index = 0; index < targetCharacters.Count; ++index)
		{
			AttackInfo attackInfo = new AttackInfo();
			targetCharacters[index].Damage(owner, AttackType.AttackType_FixedDamage, damage, attackInfo);
		}

		yield return new WaitForSeconds(1.0f);
	}
}
