/*
 * Plays one animated character in the auto battle. On Awake it builds its damage and skill HUDs.
 * SetCharacter or SetMercenary then loads its animation, effects, icons, sounds and HP bar from
 * game data, and it animates the action, hit, heal and death events from the base class. It also
 * owns the character's buffs, keyed by type so each type holds at most one entry. AttachBuff and
 * DetachBuff keep that dictionary, the stun effect and the per-type effects in step, and OnTurnEnd
 * ticks durations down. The nested NormalBufferFx shows a single effect for Power, Defence and
 * Speed buffs and picks which one stays as buffs come and go.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


[RequireComponent(typeof(tk2dAnimatedSprite))]
public class AutoBattleCharacter : AutoBattleActor
{
	/// <summary>
	/// Holds the one visible buff effect. It is a struct stored in a field and its methods are
	/// called through that field, so they change the stored value; copying it to a local first
	/// would lose those changes.
	/// </summary>
	private struct NormalBufferFx
	{
		internal Transform effectXform;
		
		internal bool isLeaderSkill;
		internal BuffType buffType;
		internal int leaderSkillDuration;
		
		internal void Reset()
		{
			effectXform = null;
			isLeaderSkill = false;
			buffType = BuffType.All; //Invailed
		}
		
		/// <summary>
		/// A leader-skill effect is never replaced by a plain buff effect. Any other existing
		/// effect is destroyed before the new one spawns.
		/// </summary>
		internal void OnPlayBuff(AutoBattleCharacter character, Buff buff, bool aIsLeaderSkill)
		{
			if (effectXform != null)
			{
				if (isLeaderSkill && aIsLeaderSkill == false)
				{
					return;	
				}
				
				effectXform.parent = null;
				Object.Destroy(effectXform.gameObject);
			}
			
			Reset();
			
			string buffEffectName = buff.GetBuffEffectName();
			GameObject effect = EffectManager.PlayFxEffect(buffEffectName, character.transform, Vector3.zero, false, 5.0f, FxEffectPriority.Normal);
			
			if (effect == null)
			{
				return;	
			}
			
			this.effectXform = effect.transform;
			this.isLeaderSkill = aIsLeaderSkill;
			this.buffType = buff.type;
			// isLeaderSkill was assigned just above, so only leader-skill effects keep a duration.
			this.leaderSkillDuration = isLeaderSkill == false? 0 : buff.turn_duration;
			
			Vector3 scale = this.effectXform.localScale;
			Vector3 charScale = character.aniSprite.scale;
			// Absolute values keep a mirrored character, such as one on the user team with
			// negative x, from flipping the effect.
			charScale.Set(Mathf.Abs(charScale.x), Mathf.Abs(charScale.y), Mathf.Abs(charScale.z));
			scale.Scale(charScale);
			this.effectXform.localScale = scale;
			
			if (isLeaderSkill)
			{
				_EnabledLeaderEffect(true);	
			}
		}
		
		internal void OnStopBuff(AutoBattleCharacter character, Buff buff)
		{
			// Reacts only when the removed buff is the type being shown. DetachBuff removes the
			// entry before calling this, so the later lookup no longer finds it and the longest
			// remaining buff takes over.
			if (effectXform == null || buff.type != buffType)
			{
				return;	
			}
			
			_UpdateSkillEffect(character);
		}
		
		internal void OnTurnEnd(AutoBattleCharacter character)
		{
			if (isLeaderSkill)
			{
				leaderSkillDuration = Mathf.Max(leaderSkillDuration - 1, 0);	
			}
			
			_UpdateSkillEffect(character);
		}
		
		private void _UpdateSkillEffect(AutoBattleCharacter character)
		{
			if (_RetainSkillEffectIf(character))
			{
				return;	
			}
			
			_AttachLongestBuff(character);
		}
		
		/// <summary>
		/// Returns true to keep the current effect while leader-skill turns remain. Once those run
		/// out, it still keeps the effect while the shown type has turns left in buffList,
		/// switching the leader part off.
		/// </summary>
		private bool _RetainSkillEffectIf(AutoBattleCharacter character)
		{
			bool wasLeaderSkill = false;
			
			if (isLeaderSkill)
			{
				if (leaderSkillDuration > 0)
				{
					return true;
				}
				
				leaderSkillDuration = 0;
				isLeaderSkill = false;
				
				wasLeaderSkill = true;
			}
			
			Buff buff = null;
			
			if (character.buffList.TryGetValue(buffType, out buff))
			{
				if (buff.turn_duration > 0)
				{
					if (wasLeaderSkill)
					{
						_EnabledLeaderEffect(false);
					}
					
					return true;
				}	
			}
			
			return false;
		}
		
		private void _AttachLongestBuff(AutoBattleCharacter character)
		{
			if (effectXform != null)
			{
				effectXform.parent = null;
				Object.Destroy(effectXform.gameObject);
				
				Reset();
			}
			
			// The strict comparison means a tie keeps the earlier type. With Power 2 and Speed 3
			// left, Speed is shown; with Power 3 and Speed 3, Power is shown.
			BuffType[] buffTypes = new BuffType[3] { BuffType.Power, BuffType.Defence, BuffType.Speed, };
			
			Dictionary<BuffType, Buff> buffDict = character.buffList;
			Buff buff = null;
			
			Buff longestBuff = null;
			int longestDuration = 0;
			
			for (int i=0; i<buffTypes.Length; i++)
			{
				if (buffDict.TryGetValue(buffTypes[i], out buff))
				{
					if (buff.turn_duration > longestDuration)
					{
						longestBuff = buff;
						longestDuration = longestBuff.turn_duration;
					}
				}
			}
			
			if (longestBuff != null)
			{
				OnPlayBuff(character, longestBuff, false);	
			}
		}
		
		private void _EnabledLeaderEffect(bool active)
		{
			// The leader decoration is an optional child of the effect prefab; effects without it
			// are left untouched.
			Transform leaderXform = effectXform.Find("Offset/LeaderSkill");
			
			if (leaderXform == null)
			{
				return;	
			}
			
			CommonTools.SafeSetActive(leaderXform.gameObject, active);
		}
	}
	
	public tk2dAnimatedSprite aniSprite;
	public UserDB.UserOwnedCharacter characterInfo {get;internal set;}
	public Vector3 centerPos
	{
		get
		{
			return transform.position - boundCenterOffset;
		}
	}
	public Vector3 boundCenterOffset {get;protected set;}
	public AutoBattleCharacterUI ui;
	public BattleSkillUI skillHud {get;protected set;}
	
	private const string _STURN_EFFECT_NAME = "Ice";
	
	private GameObject gradeEffect;
	private GameObject strengthEffect;
	private GameObject skillEffect;
	
	protected DamageUIController damageUI;
	protected tk2dSprite classIcon;
	protected tk2dSprite leaderIcon;
	
	private Dictionary<BuffType, Buff> _buffList = new Dictionary<BuffType, Buff>();
	private NormalBufferFx nomalBuffFx;
	
	/// <summary>
	/// Measures the offset from the pivot to the collider bounds, so centerPos keeps returning the
	/// collider centre as the character moves. Without a collider, centerPos equals the
	/// displacement since Awake.
	/// </summary>
	private void Awake()
	{
		aniSprite = GetComponent<tk2dAnimatedSprite>();
		aniSprite.animationCompleteDelegate = AnimationCompleteDelegate;
		
		if (collider != null)
		{
			boundCenterOffset = transform.position - collider.bounds.center;
		}
		else
		{
			boundCenterOffset = transform.position;	
		}
		
		Camera uiCamera = GameObject.Find("UI Root (2D)/Camera").GetComponent<Camera>();
		Camera battleCamera = GameObject.Find("BattleCamera").GetComponent<Camera>();
		
		GameObject g = CommonTools.AddChild(HUDRoot.go, Resources.Load("Prefabs/UI/DamageUI") as GameObject, false);
		damageUI = g.GetComponent<DamageUIController>();
		damageUI.Init(uiCamera, battleCamera, transform);
		
		GameObject uiSkillHud = CommonTools.AddChild(g, Resources.Load("Prefabs/UI/Battle/BattleSkillHud") as GameObject, false);
		uiSkillHud.transform.localPosition += new Vector3(0f, 120f, 0f);
		skillHud = uiSkillHud.GetComponent<BattleSkillUI>();
	}
	
	public void SetCharacter(int slotIndex, UserDB.UserOwnedCharacter characterInfo)
	{
		// Slot values start at 1, so index 0 becomes _0.
		slot = (AutoBattleActor.Slot)(1 + slotIndex);
		
		this.characterInfo = characterInfo;

		_SetCharacter(characterInfo.characterID, characterInfo.strengthGrade, characterInfo.level, 0);		
	}
	
	public void SetMercenary(GameDB.PVPMercenary mercenaryInfo)
	{
		slot = AutoBattleActor.Slot.MERCENERY_0;
		
		this.characterInfo = null;
		
		_SetCharacter(mercenaryInfo.character_id, mercenaryInfo.character_strength_grade, mercenaryInfo.character_level, 0);	
	}
	
	/// <summary>
	/// side must already be set, because the class icon, bar colours and facing all read it. The
	/// loaded asset's animation and colour are copied onto this object's own sprite.
	/// </summary>
	private void _SetCharacter(int characterId, int strengthGrade, int level, int aihp)
	{
		GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo(characterId);
		string modelResName = charInfo.GetCharacterPrefabName(strengthGrade);
		GameObject go = AssetBundleManager.instance.LoadCharacterAsset(modelResName);
		
		tk2dAnimatedSprite sprite = go.GetComponent<tk2dAnimatedSprite>();
		aniSprite.anim = sprite.anim;
		aniSprite.color = sprite.color;
		aniSprite.Play ("idle");
		
		// 돌강 이펙트
		strengthEffect = GameDB.CharacterInfo.AddStrengthEffect(gameObject, strengthGrade, true, CharacterAliance.None);
		gradeEffect = GameDB.CharacterInfo.AddGradeEffect(gameObject, charInfo.grade, true);
		
		_SetCharacterIcons(side, charInfo.classType);
		
		Vector3 fromScale = sprite.scale;
		Vector3 toScale = new Vector3(1.0f / fromScale.x, 1.0f / fromScale.y, 1.0f / fromScale.z);
		// The bar starts at a maximum of 1, so it is full. The inverse of the asset sprite's scale
		// is passed in, and the HUD height is multiplied by it.
		_InitHpBar(side, 1, go.collider, toScale);	
		
		// User-team characters get a negative x scale, mirroring them relative to the enemy side.
		if (side == TeamSide.UserTeam)
		{
			Vector3 scale = aniSprite.scale;
			scale.x = -Mathf.Abs(scale.x);
			aniSprite.scale = scale;
		}
		else
		{
			Vector3 scale = aniSprite.scale;
			scale.x = Mathf.Abs(scale.x);
			aniSprite.scale = scale;
		}
		
		// Classes not listed here keep whatever sounds and effect were set before.
		switch (charInfo.classType)
		{
		case CharacterClass.Knight:
		case CharacterClass.Heavyarmor:
			actionSound = "ATK_" + charInfo.collision_attack_sound;
			actionEffect = string.Empty;
			onHitSound = "DMG_" + charInfo.collision_attack_sound;
			break;
		
		case CharacterClass.Archer:
			actionEffect = string.Empty;
			actionSound = "ATK_ARROW";
			
			onHitSound = string.Empty;
			break;
		
		case CharacterClass.Wizard:
			actionEffect = "Prefabs/AreaAttack/AreaAttackEffect_FireLV1";
			actionSound = "DMG_FIRE";
			
			onHitSound = string.Empty;
			break;
		
		case CharacterClass.BlackWizard:
			actionEffect = string.Empty;
			
			actionSound = "ATK_MISSILE_BLACKWIZARD";
			onHitSound = string.Empty;
			break;
		
		case CharacterClass.Healer:
			actionEffect = string.Empty;
			actionSound = string.Empty;
			
			onHitSound = string.Empty;
			break;
		}
		
		if (charInfo != null)
		{
			// speciall ICE sturn
			
			bool isIceStrurn = _HACK_CHECK_ICE_STURN(charInfo.character_skill_id) || _HACK_CHECK_ICE_STURN(charInfo.add_character_skill_id);
			
			// Any id from 2010 to 2012 in either skill slot swaps in the ice area effect and
			// sound, overriding the class choice.
			if (isIceStrurn) 
			{
				actionEffect = "Prefabs/AreaAttack/AreaAttackEffect_IceLV1";
				actionSound = "ATK_WIZARD_ICE_M";
			}
		}
	}
	
	/// <summary>
	/// An inclusive range check: 2011 returns true and 2013 returns false. The params keyword lets
	/// callers pass a single id.
	/// </summary>
	private static bool _HACK_CHECK_ICE_STURN(params int[] skillIdS)
	{
		for (int i=0; i<skillIdS.Length; i++)
		{
			if (2010 <= skillIdS[i] && skillIdS[i] <= 2012)
			{
				return true;
			}
		}
		
		return false;
	}
	
	private void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip)
	{
		
	}
	
	protected void _SetCharacterIcons(TeamSide side, CharacterClass @class)
	{
		if (classIcon == null)
		{
			GameObject classIconUI = Object.Instantiate(Resources.Load("Prefabs/Etc/BattleCharacterIcon")) as GameObject;
			classIconUI.transform.parent = hud.transform;
			classIconUI.transform.localPosition = hud.classIconPosition;
			classIconUI.transform.localScale = Vector3.one;
			// Parenting to hud first places the icon at hud.classIconPosition. Reparenting to the
			// HP bar keeps that world position, and from then on the icon follows the bar.
			classIconUI.transform.parent = hud.hpBarTransform;
			
			classIcon = classIconUI.transform.FindChild("ClassIcon").GetComponent<tk2dSprite>();
			classIconUI.transform.FindChild("LeaderIcon").GetComponent<tk2dSprite>();
		}
		
		classIcon.spriteId = _GetClassIconSpriteID(side, @class);
	}
	
	private int _GetClassIconSpriteID(TeamSide side, CharacterClass @class)
	{
		// Enemy icons use the same name with an "_e" suffix, so class value 2 becomes
		// "Unit_CharacInfo_ClassIcon_2_e".
		if (side == TeamSide.ComTeam)
		{
			return this.classIcon.GetSpriteIdByName("Unit_CharacInfo_ClassIcon_" + (int)@class + "_e");
		}
		
		return this.classIcon.GetSpriteIdByName("Unit_CharacInfo_ClassIcon_" + (int)@class);
	}
	
	public override void FireBeginAction(int actionCount)
	{
		base.FireBeginAction(actionCount);
		
		if (actionCount > 0)
		{
			aniSprite.Play("attack");
		}
		else
		{
			aniSprite.Play("idle");
		}
	}
	
	public override void FireEndAction()
	{
		base.FireEndAction();
		
		// A coroutine switches back to the idle clip 0.2 seconds later.
		StartCoroutine(lazyIdle());
	}
	
	IEnumerator lazyIdle()
	{
		yield return new WaitForSeconds(0.2f);
		aniSprite.Play("idle");
	}
	
	public override void ApplyDamage(AutoBattleActor caster, int damage, int finalHp)
	{
		base.ApplyDamage(caster, damage, finalHp);
		
		// Hit reactions play only when the character survives; at zero hp the base class has
		// already run FireDead.
		if (hp != 0)
		{
			aniSprite.Play("damage");
			
			if (ui != null)
			{
				ui.OnDamage();
			}
			AutoBattleScene.instance.PlayEffectDamage(transform);
		}
	}
	
	public override void ApplyHeal(AutoBattleActor caster, int heal, int finalHp)
	{
		base.ApplyHeal(caster, heal, finalHp);
		
		AutoBattleScene.instance.PlayHealEffect(transform);
	}
	
	public override void FireDead()
	{
		base.FireDead();
		
		if (ui != null)
		{
			ui.OnDead();
		}
		
		AutoBattleScene.instance.OnCharacterDie(this);
		
		if (gradeEffect != null)
		{
			Object.Destroy(gradeEffect);
		}
		
		if (strengthEffect != null)
		{
			Object.Destroy(strengthEffect);	
		}
		
		if (skillEffect != null)
		{
			Object.Destroy(skillEffect);	
		}
		
		// Removing the stun resumes the paused sprite before the dead clip starts. The body then
		// fades to alpha 0 over 5.
		_OnStopSurn();
		
		aniSprite.Play("dead");
		
		tk2dTweenAlpha.Begin(gameObject, 5, 0);
		
		AutoBattleScene.instance.PlayCharacterDeathEffect(transform);
	}
	
	private Transform _sturnEffect
	{
		get
		{
			return transform.FindChild(_STURN_EFFECT_NAME);
		}
	}
	
	public void PlaySkillEffect(Skill skill)
	{
		// 이펙트
		GameDB.SkillInfo skillInfo = GameDB.instance.GetSkillInfo(skill.skill_id);
		
		// The string "0" in game data means no effect. A new effect replaces the previous
		// skillEffect: it spawns at the collider centre, is parented, and is then given the same
		// offset locally so it follows the character.
		if (skillInfo.my_effect != null && skillInfo.my_effect != "0")
		{
			if (skillEffect != null) 
			{
				Destroy(skillEffect);
			}
			
			Vector3 localOffset = this.centerPos - transform.position;
			
			skillEffect = EffectManager.PlayFxEffect(skillInfo.my_effect, this.centerPos, true);
			if (null != skillEffect)
			{
				skillEffect.transform.parent = this.transform;
				skillEffect.transform.localPosition = localOffset;
			}
		}
		
		if (skillHud != null)
		{
			// Only ids of 100 or more, or 4 or 1, show a line in the skill HUD, here for 3
			// seconds.
			if (skill.skill_id >= 100 || skill.skill_id == 4 || skill.skill_id == 1)
			{
				//스킬 셀리프 넣기
				skillHud.Add(skill.skill_id, side, 3f);		
			}
	    }
	}
	
	public void PlaySkillEffect_(AutoBattleCharacter target, int skillId, int skillLv)
	{
		GameDB.SkillInfo skillInfo = GameDB.instance.GetSkillInfo(skillId);
		
		// The caster's effect goes into its own skillEffect and the target's into the target's, so
		// each character keeps at most one skill effect.
		_AttachEffect(skillInfo.my_effect);
		
		if (target != null)
		{
			target._AttachEffect(skillInfo.target_effect);	
		}
		
		if (skillInfo.skill_type == (int)SkillType.AttachBuff)
		{
			// Buff-type skills build a buff from the skill's value and turn count at this level,
			// tagged with the caster's side, and attach it to the target with its effect played.
			target.AttachBuff(new Buff((BuffType)skillInfo.buff_type, (int)skillInfo.GetSkillValue(0, skillLv),  skillInfo.GetTurn(skillLv), side), true, false);
		}

		if (skillHud != null)
		{
			if (skillId >= 100 || skillId == 4 || skillId == 1)
			{
				//스킬 셀리프 넣기
				skillHud.Add(skillId, side, 1.04f);
			}
	    }
	}
	
	public void _AttachEffect(string effectName)
	{
		if (string.IsNullOrEmpty(effectName) || effectName == "0")
		{
			return;	
		}
		
		if (skillEffect != null) 
		{
			Destroy(skillEffect);
		}
		
		Vector3 localOffset = this.centerPos - transform.position;
		
		skillEffect = EffectManager.PlayFxEffect(effectName, this.centerPos, true);
		if (null != skillEffect)
		{
			skillEffect.transform.parent = this.transform;
			skillEffect.transform.localPosition = localOffset;
		}
	}

	public bool OnTurnEnd()
	{
		// Expired types are collected and removed after the loop, because a Dictionary cannot be
		// changed while it is enumerated. The method returns true when any buff ended this turn.
		List<BuffType> removedBuff = new List<BuffType>();
		
		foreach (KeyValuePair<BuffType, Buff> pair in buffList)
		{
			pair.Value.turn_duration--;
			
			if (pair.Value.turn_duration <= 0)
			{
				removedBuff.Add(pair.Key);
			}
		}
		
		foreach (BuffType type in removedBuff)
		{
			DetachBuff(type);
		}
		
		nomalBuffFx.OnTurnEnd(this);
		
		return removedBuff.Count != 0;
	}

	public Dictionary<BuffType, Buff> buffList {get {return _buffList;}}

	public void AttachBuff(Buff orgBuff, bool playEffect = true, bool isLeaderSkill = false)
	{
		// Works on a clone, so the caller's Buff is not shared or changed by later turn counting.
		// A character with no hp left takes no buffs.
		Buff buff = orgBuff.Clone() as Buff;

		if (this.hp <= 0) {
			return;
		}
		
		int touchedValue = 0;
		
		// A buff and a debuff of the same type cancel out: the existing one is removed, a clear
		// sound and effect play, and the new one is not added.
		if (buffList.ContainsKey(buff.type))
		{
			//버프 디버프가 같지 않으면 지운다.
			if (buffList[buff.type].IsDebuff() != buff.IsDebuff())
			{
				SoundManager.Inst.Play(BattleController.instance.soundClips.normalState);
				BattleController.instance.battleEffect.PlayEffectDebuffClear(transform.localPosition);
				DetachBuff(buff.type);
				return;
			}
			
			// 값 비교
			
			touchedValue = buffList[buff.type].value;
			// A weaker value is ignored, while an equal or stronger one replaces the old entry.
			// For example, with Power 20 in place, a new Power 15 is dropped and a new Power 20
			// replaces it with the new duration.
			if (touchedValue > buff.value) {
				return;
			}
			//버프 지우기
			DetachBuff(buff.type);
		}

		switch (buff.type)
		{
		case BuffType.Power:
		case BuffType.Defence:
		case BuffType.Speed:
			
			if (playEffect)
			{
				nomalBuffFx.OnPlayBuff(this, buff, isLeaderSkill);
			}
			
			break;
			
		case BuffType.InActiveSkill:
			break;
			
		case BuffType.Sturn:
			_OnPlaySturn();
			break;
			
		case BuffType.HpRecovery:
			break;
		}
		
		// Buffs with no turns play their effect but are never stored. The earlier DetachBuff
		// ensures the key is absent, so Add does not throw.
		if (buff.turn_duration > 0)
		{
			Buff a = buff.Clone() as Buff;
			buffList.Add(buff.type, a);
		}
		
		// Invoke looks up RefreshBuffIcon by name on this component after 0.5 seconds, so the
		// string must match that method's name.
		Invoke("RefreshBuffIcon", 0.5f);
	}
	
	public void DetachBuff(BuffType type)
	{
		if (!buffList.ContainsKey(type))
		{
			return;	
		}
		
		// The entry is removed before the effect update, so NormalBufferFx sees the type as gone.
		Buff buff = buffList[type];
		buffList.Remove(type);
		
		switch (type)
		{
		case BuffType.Power:
		case BuffType.Defence:
		case BuffType.Speed:
			nomalBuffFx.OnStopBuff(this, buff);
			break;
		case BuffType.InActiveSkill:
			break;
		case BuffType.Sturn:
			_OnStopSurn();
			break;
		case BuffType.HpRecovery:
			string effectName = string.Empty;
			
			// A negative value is poison and a positive one is healing; each kind finds its
			// lingering effect child by name.
			if (buff.value < 0)
			{
				effectName = "KeepPoisonEffect";
			}
			else
			{
				effectName = "KeepHealEffect";
			}
			
			Transform effectXform = transform.FindChild(effectName);	
			
			if (effectXform != null)
			{
				// Detaching first makes later FindChild calls miss the object right away, since
				// Destroy only takes effect at the end of the frame.
				effectXform.parent = null;
				Destroy(effectXform.gameObject);
			}
			break;
		case BuffType.Infection:
			//감염
			string nameSoul = "FX_SoulDebuff";
			Transform effectXformSoul = transform.FindChild(nameSoul);	
			
			if (effectXformSoul != null)
			{
				effectXformSoul.parent = null;
				Destroy(effectXformSoul.gameObject);
			}
			break;
		}
		
		Invoke("RefreshBuffIcon", 0.5f);
	}

	private void _OnPlaySturn()
	{
		// At most one stun effect exists at a time. It is found by child name, which is why the
		// new instance is renamed.
		if (_sturnEffect != null) 
		{
			return;
		}
		
		GameObject go = Object.Instantiate(Resources.Load("Prefabs/Etc/" + _STURN_EFFECT_NAME)) as GameObject;
		go.name = _STURN_EFFECT_NAME;
		
		Transform xform = go.transform;
		xform.position = new Vector3(centerPos.x, centerPos.y, 0f);
		xform.parent = transform;
		
		// The fixed local offset overrides the world position set above. The sprite stays paused
		// until _OnStopSurn resumes it.
		xform.localPosition = new Vector3(0.0f, 140.0f, -1.0f);
		xform.localScale = aniSprite.scale;
		aniSprite.Pause();
	}
	
	private void _OnStopSurn()
	{
		Transform xform = _sturnEffect;
		
		if (xform != null)
		{
			xform.parent = null;
			// The effect is destroyed after 0.1 seconds but detached now, so a stun applied in the
			// meantime creates a fresh effect.
			Destroy(xform.gameObject, 0.1f);
			aniSprite.Resume();
		}
	}

}
