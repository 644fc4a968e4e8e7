/*
 * Temporary copy of a character that takes no damage and removes itself after its action.
 * CreateMirrorCharacter instantiates the source's prefab, initialises the copy from the source's
 * id, grade and level, and scales its attack and move speed by percentages. It then places the
 * copy, adds it to the source's team and swaps its material. When the copy's action ends, removal
 * waits one frame before the copy leaves the team and is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MirrorCharacter : Character {
	public override void ActionEndState() {
		StartCoroutine(LazyDestroy());
	}

	private IEnumerator LazyDestroy() {
		yield return null; //적팀의 거울 공격을 위해 마지막에 없앰

		// The copy is taken off the team before its GameObject is destroyed.
		teamController.GetTeam().RemoveCharacter(this, false);
		Destroy(gameObject);
	}

	public static MirrorCharacter CreateMirrorCharacter(Character from, Material mirrorMat, Vector3 pos, int powerPercent, int speedPercent) {
		GameDB.CharacterInfo info = GameDB.instance.GetCharacterInfo(from.characterId);
		GameObject isoObj = AssetBundleManager.instance.LoadCharacterAsset(info.GetCharacterPrefabName(from.strengthGrade));
		GameObject isoCeramicObj = Instantiate(isoObj) as GameObject;
		MirrorCharacter mirChar = isoCeramicObj.AddComponent<MirrorCharacter>();

		//초기화
		mirChar.InitializeCharacterBasicInfo(from.characterId, from.characterSrl, from.side, from.strengthGrade, from.level, from.exp, 0, 0, false, from.leader_skill_level, null);
		mirChar.ultimateSkill = new BattleUltimateSkillNone();

		// Integer maths multiplies before dividing, so attack 150 at 60% gives 9000/100 = 90; any
		// fraction is truncated.
		mirChar.statsOriginal[Battle.GP_OFFSET_ATTACK] = mirChar.statsOriginal[Battle.GP_OFFSET_ATTACK] * powerPercent / 100;
		mirChar.statsOriginal[Battle.GP_OFFSET_MOVE_SPEED] = mirChar.statsOriginal[Battle.GP_OFFSET_MOVE_SPEED] * speedPercent / 100;

		//pos, scale
		mirChar.transform.position = pos;
		// The copy takes the source's scale but not its rotation.
		mirChar.transform.localScale = from.transform.localScale;

		//team에 등록
		from.teamController.GetTeam().AddCharacter(mirChar);

		//skin change
		mirChar.renderer.sharedMaterial = mirrorMat;
		// Both the shared and the instance material are set to the mirror material, and
		// FixMaterial is switched on for the tk2d sprite.
		mirChar.renderer.material = mirrorMat;
		mirChar.GetComponent<tk2dSprite>().FixMaterial = true;

		return mirChar;
	}

	public override int Damage(Actor attacker, AttackType attackType, int damage, AttackInfo attackInfo, bool critical = false) {
		return 0; //체력 닳지 않는다
	}

}
