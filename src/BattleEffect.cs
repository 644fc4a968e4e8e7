/*
 * Holds the prefab references and tuning values for battle visual effects, and spawns them through
 * EffectManager either at positions or attached to characters. Init must run before any other
 * method: it builds the buff-key lookup table, plays the damage, critical, move-start and
 * selection effects once far off screen, and creates the selection circle, dash dust and trail
 * objects. Buff effects are chosen by a key made from the buff type name plus the sign of its
 * value. Effects played on a specific actor are parented under it so they follow its movement. The
 * death effect runs as a coroutine that also updates drop-box counts and spawns the drop box.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class BattleEffect
{	
	// 데미지 표시 Effect
	public GameObject		effectDamage;
	
	// 크리티컬 스킬 데미지 표시 Effect
	public GameObject		effectCriDamage;
	
	// 캐릭터 사망 Effect
	public GameObject		effectDeathCharacter;
	
	// 캐릭터 사망 Effect
	public GameObject		effectDeathCharacter2;
	/// <summary>
	/// Delay in seconds that PlayEffectDeathCharacter waits before it spawns anything.
	/// </summary>
	public float			deathEffectStart = 1.0f;
	/// <summary>
	/// The x part is multiplied by the target's facing direction, so with hDir = -1 the effect
	/// lands 20 units to the right of bottomPos instead of 20 to the left.
	/// </summary>
	readonly Vector2		deathEffectOffset = new Vector2(-20.0f, 0.0f);

	// 막타가 있는 캐릭터 캐릭터가 이동을 시작할 때 Effect
	public GameObject		effectMoveStart;
	public float			characterBackward = 0.5f;

	// 캐릭터 선택 Effect
	public GameObject		effectAutoSelecting;
	
	public GameObject		effectBuffPoison;
	public GameObject		effectBuffPowerDown;
	public GameObject		effectBuffDefenseDown;
	public GameObject		effectBuffSpeedDown;
	public GameObject		effectBuffRecovery;
	public GameObject		effectBuffPowerUp;
	public GameObject		effectBuffDefenseUp;
	public GameObject		effectBuffSpeedUp;
	public GameObject		effectBuffSturn;
	public GameObject 		effectBuffInactiveSkill;
	
	public GameObject		effectLeaderSkillAttack1;
	
	public GameObject		effectLeaderSkillAttack2;
	
	public GameObject		effectDebuffClear;
	
	public GameObject		effectDoubleMove;
	
	public GameObject		effectRevival;
	
	public GameObject		effectLeaderTransformation;

	public GameObject		effectKeepHealState;
	public GameObject		effectKeepPoisonState;
	public GameObject		effectKeepInfectionState;

	// 액션가능 유닛 이펙트
	public GameObject		effectActionableUnit;
	public GameObject		effectActionableUnitEnemy;
	public GameObject		effectActionEndUnit;

	public GameObject		fx_DashDust;
	public GameObject		characterTrailEffect;	// 이동간 캐릭터가 사라지는 현상을 커버하기 위한 Effect

    // 캐릭터 공격할 때 날라가는 Effect Scale Factor
    public float areaAttackScaleFactor = 1.0f;

    public float areaAttackDamageDelay = 0.5f;
	
	/// <summary>
	/// Created in Init and null until Init has run.
	/// </summary>
	public ActionCharacterCircle actionCharacterCircle { get; private set; }
	
	public float deathAlphaTime;
	
	/// <summary>
	/// Filled only by Init; keys are a buff type name plus "+" or "-", except "Sturn" and
	/// "InActiveSkill", which have no suffix. Dictionary.Add throws on a duplicate key, so a second
	/// Init call on the same instance fails here.
	/// </summary>
	private Dictionary<string, GameObject> dicBuffEffects = new Dictionary<string, GameObject>();
	
	public void Init()
	{
		// Dictionary 초기화
		dicBuffEffects.Add("HpRecovery-", effectBuffPoison);
		dicBuffEffects.Add("HpRecovery+", effectBuffRecovery);
		dicBuffEffects.Add("Power+", effectBuffPowerUp);
		dicBuffEffects.Add("Power-", effectBuffPowerDown);
		dicBuffEffects.Add("Defence+", effectBuffDefenseUp);
		dicBuffEffects.Add("Defence-", effectBuffDefenseDown);
		dicBuffEffects.Add("Speed+", effectBuffSpeedUp);
		dicBuffEffects.Add("Speed-", effectBuffSpeedDown);
		dicBuffEffects.Add("Sturn", effectBuffSturn);
		dicBuffEffects.Add("InActiveSkill", effectBuffInactiveSkill);

		// Fx Effect 생성
		Vector3 destPos = new Vector3(-10000.0f, -10000.0f, 0.0f);
		
		// Each of these four effects is played once at destPos, far outside the battle area,
		// before any real hit, move or selection uses it.
		EffectManager.Inst.PlayFxEffect(effectDamage, destPos, true, false ,5);
		EffectManager.Inst.PlayFxEffect(effectCriDamage, destPos, true, false ,5);
		EffectManager.Inst.PlayFxEffect(effectMoveStart, destPos, true, false, 5);
		EffectManager.Inst.PlayFxEffect(effectAutoSelecting, destPos, true, false, 5);
		
		// ActionCharacterCircle 생성
		actionCharacterCircle = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Etc/ActionCharacterCircle"))).GetComponent<ActionCharacterCircle>();
		
		// CharacterTrailEffect Prefab 초기화
		this.fx_DashDust = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/EffectsFx/FX_DashDust"));
		this.fx_DashDust.SetActive(false);

		this.characterTrailEffect = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Etc/CharacterTrailEffect"));
		this.characterTrailEffect.SetActive(false);

		// Overwrites the inspector value; if the resource is missing, the as-cast gives null and
		// the death coroutine falls back to effectDeathCharacter.
		this.effectDeathCharacter2 = Resources.Load("Prefabs/EffectsFx/DeathEffect2") as GameObject;
	}
	
	/// <summary>
	/// Looks up the exact key as built in Init and returns null for an unknown key. A known key
	/// also returns null if its inspector field was left empty.
	/// </summary>
	public GameObject GetGuffEffectPrefab(string name)
	{
		if( dicBuffEffects.ContainsKey(name) )
		{
			return dicBuffEffects[name];
		}
		
		return null;
	}
	
	// 데미지 효과
	public GameObject PlayEffectDamage(Actor target)
	{
		GameObject obj = null;
		// The fixed z of -10 puts the effect at a set depth whatever the actor's own z is.
		Vector3 targetPos = new Vector3(target.centerPos.x, target.centerPos.y, -10.0f);
		
		if( effectDamage != null )
		{
			obj = EffectManager.Inst.PlayFxEffect(effectDamage, targetPos, true, false ,5);
		}
		else
		{
			// Used only when no prefab is assigned: EffectManager plays a named effect instead.
			obj = EffectManager.Inst.PlayEffect("DamageEffectPrefab", targetPos, null);
		}
		
		if( obj != null )
		{
			// Parenting under the target keeps the effect moving with the actor.
			obj.transform.parent = target.transform;
		}
		
		return obj;
	}
	
	// 스킬 크리티컬의 데미지 효과
	public GameObject PlayEffectCriDamage(Actor target)
	{
		// Same flow as PlayEffectDamage. When effectCriDamage is unassigned, it falls back to the
		// same plain damage effect name.
		GameObject obj = null;
		Vector3 targetPos = new Vector3(target.centerPos.x, target.centerPos.y, -10.0f);
		
		if( effectCriDamage != null )
		{
			obj = EffectManager.Inst.PlayFxEffect(effectCriDamage, targetPos, true, false ,5);
		}
		else
		{
			obj = EffectManager.Inst.PlayEffect("DamageEffectPrefab", targetPos, null);
		}
		
		if( obj != null )
		{
			obj.transform.parent = target.transform;
		}
		
		return obj;
	}

	/// <summary>
	/// This is an IEnumerator on a plain class, so a MonoBehaviour must start it with
	/// StartCoroutine. The whole method runs after the deathEffectStart delay.
	/// </summary>
	public IEnumerator PlayEffectDeathCharacter(Character target)
	{
		yield return new WaitForSeconds(deathEffectStart);

		// 사망 Effect
		GameObject deathEffect = null;
		float hDir = target.GetHDirection();
		Vector3 deathEffectOffsetPos = target.bottomPos;
		// Example: hDir = 1 and bottomPos (100, 50) give deathPos (80, 50, -4).
		Vector3 deathPos = new Vector3(deathEffectOffsetPos.x + deathEffectOffset.x*hDir, target.bottomPos.y + deathEffectOffset.y, -4.0f);
		
		// 드롭박스 처리
		bool isDrop = false;
		// Searched by name on each death. If the object is absent, the drop counts below still
		// change but no box is spawned.
		GameObject dropBoxMgrObj = GameObject.Find("DropBoxMgr");
		DropBoxMgr dropboxMgr = null;
		
		if(target.characterDropBoxInfo != null)
		{
			//결과창 보상 드랍박스 카운트 처리		
			UserDB.instance.dropBoxInfo.Remove(target.characterDropBoxInfo);
			
			if(target.characterDropBoxInfo.boxType == 1)
				UserDB.instance.resultDropBoxGold++;
			else if(target.characterDropBoxInfo.boxType == 2) 
				UserDB.instance.resultDropBoxSilver++;

			isDrop = true;
			if(dropBoxMgrObj != null) 
				dropboxMgr = dropBoxMgrObj.GetComponent<DropBoxMgr>();
		}

		// 이팩트 재생 부분
		if(isDrop && effectDeathCharacter2 != null) 
		{
			// A death that drops a box uses the second death effect when it loaded; every other
			// death uses effectDeathCharacter.
			deathEffect = EffectManager.Inst.PlayFxEffect(this.effectDeathCharacter2, deathPos, true, false ,5);
		} 
		else 
		{
			deathEffect = EffectManager.Inst.PlayFxEffect(this.effectDeathCharacter, deathPos, true, false ,5);
		}

		// 이팩트 재생 성공 여부 체크
		if(deathEffect != null)
		{
			deathEffect.transform.parent = target.transform;
		}
		
		// 드롭박스 액션 처리부분
		
		// 이팩트 재생과 드롭박스 조건이 맞을 때
		if(deathEffect != null && target.characterDropBoxInfo != null && isDrop != false && dropboxMgr != null)
		{
			// The box spawns at the effect's world position, taken after it was parented to the
			// target.
			dropboxMgr.makeDropBox(target, target.characterDropBoxInfo, deathEffect.transform.position);
		}
		
		// 이팩트 재생은 실패하지만 드롭박스 처리는 필요할 때
		else if(target.characterDropBoxInfo != null)
		{	
			// isDrop is already true whenever characterDropBoxInfo is set, so only the manager
			// lookup decides here; without an effect, the box spawns at the target's own position.
			if(isDrop && dropboxMgr != null)
			{
				dropboxMgr.makeDropBox(target, target.characterDropBoxInfo, target.transform.position);
			}
		}
	}

	/// <summary>
	/// direction is true only when the current character direction equals exactly 1.0, and it is
	/// passed as EffectManager's fourth argument.
	/// </summary>
	public void PlayEffectMoveStart(Vector3 pos)
	{
		// 방향 체크
		bool direction = (BattleController.instance.GetCurrentCharactorDirection == 1.0f);
		
		// Effect 재생
		if( effectMoveStart != null )
		{
			EffectManager.Inst.PlayFxEffect(effectMoveStart, pos, true, direction, 5);
		}
		else
		{
			EffectManager.Inst.PlayEffect("MoveStart2EffectPrefab", pos, null);
		}
	}
	
	#region Character Select Effect
	/// <summary>
	/// The single kept selection marker for Type1_Control. Each new Type1 selection destroys the
	/// previous one, so at most one exists at a time.
	/// </summary>
	GameObject characterSelectEffect;
	/// <summary>
	/// //////////////////////////// 캐릭터 선택 Effect //////////////////////////////
	/// </summary>
	/// <param name="pos">Position.</param>
	public void PlayEffectAutoSelecting(Vector3 pos)
	{
		// In Type1_Control the marker stays until it is replaced or StopEffectAutoSelecting runs.
		// In other control types, each marker is destroyed after 2 seconds and is not stored.
		if (UserDB.instance.characterControlType == CharacterContolType.Type1_Control)
		{	
			if (characterSelectEffect) GameObject.Destroy(characterSelectEffect);
			characterSelectEffect = EffectManager.Inst.PlayFxEffect(this.effectAutoSelecting, pos, false, false, 5);
		}
		else
		{
			if( effectAutoSelecting != null )
			{
				GameObject obj = EffectManager.Inst.PlayFxEffect(this.effectAutoSelecting, pos, false, false, 5);
				GameObject.Destroy (obj, 2.0f);
			}
		}
	}

	/// <summary>
	/// Clearing the reference after Destroy means the next Type1 selection has nothing left to
	/// destroy. The method also works when no marker exists.
	/// </summary>
	public void StopEffectAutoSelecting()
	{
		if (characterSelectEffect) GameObject.Destroy(characterSelectEffect);
		characterSelectEffect = null;
	}
	
	/// <summary>
	/// Same rules as the Vector3 overload, but the marker is attached to parent at local offset (0,
	/// 5, -10) through the static EffectManager call. That call gets 5.0 for the kept marker and
	/// 2.0 otherwise, and only the Type1 result is stored.
	/// </summary>
	public void PlayEffectAutoSelecting(Transform parent)
	{
		if (UserDB.instance.characterControlType == CharacterContolType.Type1_Control)
		{	
			if (characterSelectEffect) GameObject.Destroy(characterSelectEffect);
			characterSelectEffect = EffectManager.PlayFxEffect(effectAutoSelecting, parent, new Vector3(0.0f, 5.0f, -10.0f), false, 5.0f, FxEffectPriority.Normal);
		}
		else
		{
			if( this.effectAutoSelecting != null )
			{
				EffectManager.PlayFxEffect(this.effectAutoSelecting, parent, new Vector3(0, 5.0f, -10.0f), true, 2.0f, FxEffectPriority.Normal);
			}
		}
	}
	#endregion
	
	public void PlayEffectBuff(Buff buff, Actor target)
	{
		GameObject obj = null;
		// Builds the lookup key. For example, Speed with value 0 gives "Speed+", because only
		// values below zero get "-".
		string name = buff.type.ToString();
		
		if( buff.type != BuffType.InActiveSkill && buff.type != BuffType.Sturn )
		{
			name += buff.value < 0 ? "-" : "+";
		}
		
		// A missing key or an unassigned prefab skips the visual, but the state animation below
		// still runs.
		if( dicBuffEffects.ContainsKey(name) )
		{
			if( dicBuffEffects[name] != null )
			{
				obj = EffectManager.Inst.PlayFxEffect(dicBuffEffects[name], target.centerPos, false, false, 5);
				
				if( obj != null )
				{
					tk2dAnimatedSprite aniSprite = target.aniSprite;
					
					// 캐릭터에 붙이는 이유는 액션시 캐릭터가 위치를 변경해도 이펙트가 같이 움직이는게 좀더 사실적으로 나타나기 때문
					Transform trans = obj.transform;
					trans.parent = target.transform;
					
					// Multiplies the effect's scale by the absolute sprite scale, so a mirrored
					// sprite still gets a positive, size-matched effect. Example: effect (1,1,1)
					// with sprite (-2,2,1) becomes (2,2,1).
					Vector3 localScale = trans.localScale;
					Vector3 targetScale = aniSprite.scale;
					targetScale.Set(Mathf.Abs(targetScale.x), Mathf.Abs(targetScale.y), Mathf.Abs(targetScale.z));
					localScale.Scale(targetScale);
					trans.localScale = localScale;
				}
			}
		}
		
		// Runs on every call, whether or not an effect was spawned.
		buff.PlayStateAnimation(target);
	}
	
	/// <summary>
	/// Uses the same key and scaling as the Actor overload, but plays no state animation
	/// afterwards.
	/// </summary>
	public void PlayEffectBuff(Buff buff, AutoBattleCharacter target)
	{
		GameObject obj = null;
		string name = buff.type.ToString();
		
		if (buff.type != BuffType.InActiveSkill && buff.type != BuffType.Sturn)
		{
			name += buff.value < 0 ? "-" : "+";
		}
		
		if (dicBuffEffects.ContainsKey(name) && dicBuffEffects[name] != null)
		{
			obj = EffectManager.Inst.PlayFxEffect(dicBuffEffects[name], target.centerPos, false, false, 5);
			
			if (obj != null)
			{
				Transform trans = obj.transform;
				trans.parent = target.transform;

				Vector3 localScale = trans.localScale;
				Vector3 targetScale = target.aniSprite.scale;
				targetScale.Set(Mathf.Abs(targetScale.x), Mathf.Abs(targetScale.y), Mathf.Abs(targetScale.z));
				localScale.Scale(targetScale);
				trans.localScale = localScale;
			}
		}
	}

	public void PlayEffectBuff(string buffname, Actor target)
	{
		if( dicBuffEffects.ContainsKey(buffname) && dicBuffEffects[buffname] != null)
		{
			// If a direct child already has the prefab's name, the method returns, so each target
			// keeps at most one copy. The rename on the next lines is what lets this check match
			// later calls.
			if (target.transform.FindChild(dicBuffEffects[buffname].name) != null)
				return;

			GameObject obj = EffectManager.Inst.PlayFxEffect(dicBuffEffects[buffname], target.centerPos, true, false);

			if(obj != null)
			{
				obj.name = dicBuffEffects[buffname].name;
				obj.transform.parent = target.transform;
				// Applies the same absolute-scale rule as the Buff overloads.
				obj.transform.localScale = new Vector3(obj.transform.localScale.x*Mathf.Abs(target.aniSprite.scale.x), obj.transform.localScale.y*Mathf.Abs(target.aniSprite.scale.y), obj.transform.localScale.z*Mathf.Abs(target.aniSprite.scale.z));
			}
		}
	}
	
	// 리더 스킬 공격시 캐릭터 주변에 나오는 Effect
	public GameObject PlayEffectLeaderSkillAttack1(Vector3 pos)
	{
		return EffectManager.Inst.PlayFxEffect(effectLeaderSkillAttack1, pos, true, false ,5);
	}
	
	// 리더 스킬 공격시 캐릭터 주변에 나오는 Effect
	public GameObject PlayEffectLeaderSkillAttack2(Vector3 pos, GameObject otherEffect)
	{
		// A supplied effect replaces the default. Unity's bool conversion also treats a destroyed
		// object as absent.
		if (otherEffect)
		{
			return EffectManager.Inst.PlayFxEffect(otherEffect, pos, true, false, 5);
		}
			
		return EffectManager.Inst.PlayFxEffect(effectLeaderSkillAttack2, pos, true, false ,5);
	}

	/// <summary>
	/// 디버프 제거 시 이펙트
	/// </summary>
	/// <param name="pos"></param>
	public void PlayEffectDebuffClear(Vector3 pos)
	{
		EffectManager.Inst.PlayFxEffect(effectDebuffClear, pos, true, false, 5);
	}

	public void PlayEffectLeaderTransformation(Vector3 pos)
	{
		EffectManager.Inst.PlayFxEffect(effectLeaderTransformation, pos, true, false, 5);
	}

	/// <summary>
	/// 부활 이펙트
	/// </summary>
	/// <param name="localpos"></param>
	public void PlayEffectRevival(Vector3 localpos)
	{
		// The position is passed to EffectManager unchanged.
		EffectManager.Inst.PlayFxEffect(effectRevival, localpos, true, false, 5);
	}
	/// <summary>
	/// 부활 이펙트 (월드에서)
	/// </summary>
	/// <param name="parent"></param>
	public void PlayEffectRevival(Transform parent)
	{
		// This overload passes a Transform to EffectManager instead of a position.
		EffectManager.Inst.PlayFxEffect(effectRevival, parent, true, false);
	}

	/// <summary>
	/// 리더스킬 발동 시 이펙트
	/// </summary>
	/// <param name="pos"></param>
	public void PlayEffectDoubleMove(Vector3 pos)
	{
		EffectManager.Inst.PlayFxEffect(effectDoubleMove, pos, true, false, 5);
	}
}
