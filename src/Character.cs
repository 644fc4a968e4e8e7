using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fighter on the battle field: its identity and stats from GameDB/UserDB, its flick move (a
/// velocity on its Rigidbody that drag slows down), its go/collision/stop actions, its buffs and
/// the AI's choice of move.
/// </summary>
public class Character : Actor
{
	public enum CharacterGoState
	{
		Go,
		Cancel,
		ArcherMove,
	}

	/// <summary>
	/// One candidate move of the AI: launch along dir with throwerPower; actionValue ranks it.
	/// </summary>
	public class EvaluatedAction
	{
		public float actionValue;
		public Vector3 dir;
		public float throwerPower;
		public CharacterGoState goState;
	}

	/// <summary>Travel distance per point of thrower power at speed 100.</summary>
	const float MoveDistPerPower = 3.0f;
	/// <summary>Drag used when the prefab's Rigidbody has none.</summary>
	const float DefaultDrag = 2.0f;
	/// <summary>Below this speed a moving character counts as stopped (Team.IsAllSleeping uses the same).</summary>
	const float StopSpeed = 1.0f;
	const float MissileWait = 5.0f;

	#region Identity
	// Scene-placed characters carry their ids in the scene; -1 marks a neutral prop.
	public int characterId = -1;
	public int aiCharacterSrl = -1;
	public int originalCharacterId { get; set; }
	public long characterSrl { get; set; }
	public string characterName { get; private set; }
	public CharacterClass classType { get; private set; }
	public int strengthGrade { get; private set; }
	public int level { get; private set; }
	public int exp { get; private set; }
	public int leader_skill_level { get; private set; }
	public int teamIndex { get; set; }
	public int turnPoint { get; private set; }
	public DropBoxItem.DropBoxInfo characterDropBoxInfo { get; private set; }
	#endregion

	public TeamController teamController { get { return team == null ? null : team.teamController; } }
	public GameObject actionableMark { get; private set; }
	public Vector3 lastposition { get; private set; }

	CharacterActionBase goAction;
	CharacterActionBase collisionAction;
	CharacterActionBase stopAction;
	Vector3 goDirection;
	float hDirection = 1.0f;

	#region Initialize
	/// <summary>
	/// Sets identity, stats, actions and skills. userCharacter, when given, adds its weapons to
	/// the stats and its skills to the skill list.
	/// </summary>
	public void InitializeCharacterBasicInfo(int characterId, long characterSrl, TeamSide side, int strengthGrade, int level, int exp,
		int characterSkillLevel, int aiCharacterSrl, bool isRental, int leaderSkillLevel, UserDB.UserOwnedCharacter userCharacter = null)
	{
		GameDB.CharacterInfo info = GameDB.instance.GetCharacterInfo(characterId);

		this.characterId = characterId;
		this.originalCharacterId = characterId;
		this.characterSrl = characterSrl;
		this.aiCharacterSrl = aiCharacterSrl;
		this.strengthGrade = strengthGrade;
		this.level = level;
		this.exp = exp;
		this.leader_skill_level = leaderSkillLevel;

		characterName = info.name;
		classType = info.classType;
		race = info.race;
		turnPoint = info.turnpoint;
		collisionAttackSoundName = info.collision_attack_sound;

		for (int i = 0; i < (int)eStatType.Num; i++)
		{
			statsOriginal[i] = CharacterHelper.GetStat((eStatType)i, characterId, strengthGrade, level);
		}
		if (userCharacter != null)
		{
			statsOriginal[(int)eStatType.HP] = userCharacter.GetHPStat();
			statsOriginal[(int)eStatType.Power] = userCharacter.GetPowerStat();
			statsOriginal[(int)eStatType.Defence] = userCharacter.GetDefenseStat();
			statsOriginal[(int)eStatType.Mass] = userCharacter.GetMassStat();
			statsOriginal[(int)eStatType.Speed] = userCharacter.GetSpeedStat();
		}
		statsOriginal.magicDefenceRatio = info.stats.magicDefenceRatio;
		UpdateBuffedStats();

		maxHp = statsOriginal[(int)eStatType.HP];
		hp = maxHp;

		if (cachedRigidBody != null)
		{
			// Same mapping as the StatUp ultimate skill: stat / 10, at least 10.
			cachedRigidBody.mass = Mathf.Max(statsOriginal[(int)eStatType.Mass] / 10.0f, 10.0f);
			if (cachedRigidBody.drag <= 0)
				cachedRigidBody.drag = DefaultDrag;
		}

		GameDB.CharacterClassInfo classInfo = GameDB.instance.GetCharacterClassInfo(info.class_key_prefix, strengthGrade);
		_characterClassSkillList.Clear();
		if (classInfo != null)
		{
			goAction = CreateAction(classInfo.go_action_id, CharacterActionType.GoAction);
			collisionAction = CreateAction(classInfo.collision_action_id, CharacterActionType.CollisionAction);
			stopAction = CreateAction(classInfo.stop_action_id, CharacterActionType.FinishAction);
			for (int i = 0; i < classInfo.skill_id.Count; i++)
				AddSkill(_characterClassSkillList, classInfo.skill_id[i], classInfo.skill_level[i]);
		}

		if (userCharacter != null)
		{
			CreateSkillList(userCharacter, 0);
		}
		else
		{
			skillList.Clear();
			AddSkill(skillList, info.character_skill_id, characterSkillLevel);
			skillList.AddRange(_characterClassSkillList);
		}

		comboBonusEffect = new ComboBonusEffect(this);
		// No ultimate skill comes with the unit data: the none skill, owned by this character.
		ultimateSkill.Init(this, null);
		SetCharacterHDirection(side == TeamSide.ComTeam ? -1.0f : 1.0f);
	}

	public void Initialize(UserDB.UserOwnedCharacter userCharacter, TeamSide side)
	{
		InitializeCharacterBasicInfo(userCharacter.characterID, userCharacter.characterSerial, side, userCharacter.strengthGrade, userCharacter.level,
			userCharacter.exp, userCharacter.character_skill_lv, -1, false, userCharacter.leader_skill_lv, userCharacter);
	}

	public void Initialize(GameDB.GameAICharacter aiCharacter)
	{
		InitializeCharacterBasicInfo(aiCharacter.characterID, 0, TeamSide.ComTeam, aiCharacter.strengthGrade, aiCharacter.level, 0,
			aiCharacter.skill_level, aiCharacter.aiCharacterId, false, aiCharacter.skill_level);

		// The AI table adds its own skills; a fixed hp replaces the computed one.
		for (int i = 0; i < aiCharacter.skill_id.Length; i++)
		{
			AddSkill(skillList, aiCharacter.skill_id[i], aiCharacter.skill_lv[i]);
		}
		if (aiCharacter.hp > 0)
		{
			statsOriginal[(int)eStatType.HP] = aiCharacter.hp;
			UpdateBuffedStats();
			maxHp = aiCharacter.hp;
			hp = maxHp;
		}
	}

	/// <summary>
	/// The event dungeon boss: its hp comes from the event record, the rest as for any AI unit.
	/// </summary>
	public void Initialize(GameDB.GameAICharacter aiCharacter, UserDB.EventDungeonInfo eventDungeonInfo)
	{
		Initialize(aiCharacter);
		statsOriginal[(int)eStatType.HP] = eventDungeonInfo.bossmonster_hp;
		UpdateBuffedStats();
		maxHp = eventDungeonInfo.bossmonster_hp;
		hp = maxHp;
	}

	/// <summary>
	/// Rebuilds the passive skills of a user's character; plusLevel raises every skill level (combo bonus).
	/// </summary>
	public void CreateSkillList(UserDB.UserOwnedCharacter userCharacter, int plusLevel)
	{
		GameDB.CharacterInfo info = GameDB.instance.GetCharacterInfo(userCharacter.characterID);

		skillList.Clear();
		_addedSkillList.Clear();
		_characterSkillList.Clear();

		AddSkill(skillList, info.character_skill_id, userCharacter.character_skill_lv + plusLevel);
		for (int i = 0; i < userCharacter.added_skill_id.Length; i++)
		{
			if (userCharacter.added_skill_lv[i] > 0)
				AddSkill(_addedSkillList, userCharacter.added_skill_id[i], userCharacter.added_skill_lv[i] + plusLevel);
		}
		List<UserDB.SkillData> weaponSkills = userCharacter.GetWeaponSkillList();
		if (weaponSkills != null)
		{
			foreach (UserDB.SkillData data in weaponSkills)
				AddSkill(_characterSkillList, data.id, data.level + plusLevel);
		}
		skillList.AddRange(_addedSkillList);
		skillList.AddRange(_characterSkillList);
		skillList.AddRange(_characterClassSkillList);
	}

	static void AddSkill(List<Skill> list, int skillId, int skillLevel)
	{
		if (skillId <= 0 || GameDB.instance.GetSkillInfo(skillId) == null)
			return;
		Skill skill = SkillHelper.CreateSkill(skillId, skillLevel);
		if (skill != null)
			list.Add(skill);
	}

	/// <summary>
	/// Builds the action named by the table's action_type (the CharacterAction* class name).
	/// </summary>
	static CharacterActionBase CreateAction(int actionId, CharacterActionType actionType)
	{
		if (actionId <= 0)
			return null;
		GameDB.ActionImplInfo impl = GameDB.instance.GetActionImplInfo(actionId, -1);
		if (impl.@base == null)
			return null;

		CharacterActionBase action = null;
		switch (impl.@base.action_type)
		{
			case "CharacterActionMeleeAttack": action = new CharacterActionMeleeAttack(); break;
			case "CharacterActionCollisionAttack": action = new CharacterActionCollisionAttack(); break;
			case "CharacterActionRangeAttack": action = new CharacterActionRangeAttack(); break;
			case "CharacterActionAreaAttack": action = new CharacterActionAreaAttack(); break;
			case "CharacterActionEffect": action = new CharacterActionEffect(); break;
			default: return null;
		}
		action.actionType = actionType;
		action.SetActionInfo(impl);
		return action;
	}

	public void SetDropBoxInfo(DropBoxItem.DropBoxInfo info)
	{
		characterDropBoxInfo = info;
	}

	/// <summary>Shows this character in the battle's character info panel.</summary>
	public void UpdateCharacterInfo()
	{
		BattleController.instance.characterinfoUIPanel.SetInfo(this);
	}
	#endregion

	#region Stats and buffs
	/// <summary>
	/// Buffed stats are the original ones with the Power/Defence/Speed buffs applied as percent.
	/// </summary>
	void UpdateBuffedStats()
	{
		for (int i = 0; i < (int)eStatType.Num; i++)
		{
			statsBuffed[i] = statsOriginal[i];
		}
		statsBuffed.magicDefenceRatio = statsOriginal.magicDefenceRatio;
		ApplyBuffPercent(BuffType.Power, eStatType.Power);
		ApplyBuffPercent(BuffType.Defence, eStatType.Defence);
		ApplyBuffPercent(BuffType.Speed, eStatType.Speed);
	}

	void ApplyBuffPercent(BuffType buffType, eStatType statType)
	{
		Buff buff;
		if (buffList.TryGetValue(buffType, out buff))
		{
			statsBuffed[(int)statType] = Mathf.Max(0, statsOriginal[(int)statType] * (100 + buff.value) / 100);
		}
	}

	/// <summary>
	/// An opposite buff of the same type cancels both; a weaker one is ignored; a buff of zero turns
	/// plays its effect only.
	/// </summary>
	public override void AttachBuff(Buff orgBuff, bool playEffect = true, bool isLeaderSkill = false)
	{
		if (hp <= 0)
			return;

		Buff buff = orgBuff.Clone() as Buff;
		Buff old;
		if (buffList.TryGetValue(buff.type, out old))
		{
			if (old.IsDebuff() != buff.IsDebuff())
			{
				BattleController.instance.battleEffect.PlayEffectDebuffClear(transform.localPosition);
				DetachBuff(buff.type);
				return;
			}
			if (old.value > buff.value)
				return;
			DetachBuff(buff.type);
		}

		if (playEffect)
			BattleController.instance.battleEffect.PlayEffectBuff(buff, this);

		if (buff.type == BuffType.Sturn)
		{
			if (aniSprite)
				aniSprite.Pause();
			controlState = ControlState.End;
		}

		if (buff.turn_duration > 0)
		{
			buffList.Add(buff.type, buff);
			if (buff.type == BuffType.MaxHp)
			{
				maxHp = statsOriginal[(int)eStatType.HP] * (100 + buff.value) / 100;
				hp = Mathf.Min(hp, maxHp);
			}
		}
		UpdateBuffedStats();
	}

	public override void DetachBuff(BuffType type)
	{
		Buff buff;
		if (!buffList.TryGetValue(type, out buff))
			return;

		buffList.Remove(type);
		if (type == BuffType.Sturn && aniSprite)
			aniSprite.Resume();
		else if (type == BuffType.MaxHp)
		{
			maxHp = statsOriginal[(int)eStatType.HP];
			hp = Mathf.Min(hp, maxHp);
		}
		UpdateBuffedStats();
	}

	public override void ClearAllDebuff()
	{
		List<BuffType> debuffs = new List<BuffType>();
		foreach (var pair in buffList)
		{
			if (pair.Value.IsDebuff())
				debuffs.Add(pair.Key);
		}
		foreach (BuffType type in debuffs)
			DetachBuff(type);
	}

	/// <summary>BuffType.All clears every debuff.</summary>
	public void ClearDebuff(BuffType type)
	{
		if (type == BuffType.All)
		{
			if (HasDebuff())
			{
				ClearAllDebuff();
				BattleController.instance.battleEffect.PlayEffectDebuffClear(transform.localPosition);
			}
			return;
		}
		Buff buff;
		if (buffList.TryGetValue(type, out buff) && buff.IsDebuff())
		{
			DetachBuff(type);
			BattleController.instance.battleEffect.PlayEffectDebuffClear(transform.localPosition);
		}
	}

	/// <summary>
	/// Applies a buff at once: a heal is given now, any other buff lasts to the end of this turn.
	/// </summary>
	public void ActiveBuffs(Buff buff, bool isLeaderSkill = false)
	{
		if (CommonTools.IsStringValue(buff.effect_my_Name))
			EffectManager.PlayFxEffect(buff.effect_my_Name, transform, Vector3.zero, true, 5.0f);

		if (buff.type == BuffType.HpRecovery)
		{
			RecoveryHp(buff.value, buff.value < 0, true);
			return;
		}
		Buff active = buff.Clone() as Buff;
		active.turn_duration = Mathf.Max(1, active.turn_duration);
		AttachBuff(active, true, isLeaderSkill);
	}

	/// <summary>
	/// "start": the turn's heal or poison; "end": every buff loses a turn and expired ones go.
	/// </summary>
	public void FlushBuff(string startorend)
	{
		if (startorend == "start")
		{
			Buff recovery;
			if (buffList.TryGetValue(BuffType.HpRecovery, out recovery))
				RecoveryHp(recovery.value, recovery.value < 0, true);
		}
		else if (startorend == "end")
		{
			List<BuffType> expired = new List<BuffType>();
			foreach (var pair in buffList)
			{
				pair.Value.turn_duration--;
				if (pair.Value.turn_duration <= 0)
					expired.Add(pair.Key);
			}
			foreach (BuffType type in expired)
				DetachBuff(type);
		}
	}

	public override void RecoveryHp(int deltaHp, bool isPoison = false, bool isEffect = true)
	{
		if (hp <= 0)
			return;
		hp = Mathf.Clamp(hp + deltaHp, 0, maxHp);
		base.RecoveryHp(deltaHp, isPoison, isEffect);
		// As in Damage, the death runs later in the frame, outside the caller's loop over the team.
		if (hp <= 0)
			Invoke("Die", 0.0f);
	}

	/// <summary>The leader skill can be used unless stunned or blocked.</summary>
	public bool IsSkillAvailable()
	{
		return !buffList.ContainsKey(BuffType.Sturn) && !buffList.ContainsKey(BuffType.InActiveSkill);
	}
	#endregion

	#region Turn and control state
	public override void OnTurnStart()
	{
		base.OnTurnStart();
		if (buffList.ContainsKey(BuffType.Sturn))
			controlState = ControlState.End;
	}

	public override void OnTurnEnd()
	{
		base.OnTurnEnd();
		ultimateSkill.TurnEnd();
	}

	protected override void SetControlState(ControlState cs)
	{
		base.SetControlState(cs);
		EnableActionableMark(cs == ControlState.Wait);
	}

	/// <summary>
	/// Called on every character of the team when the acting character's action ends.
	/// </summary>
	public virtual void ActionEndState()
	{
		ultimateSkill.ActionEnd();
		collisionCount = 0;
		oppCollisionCount = 0;
		myCollisionCharacterCount = 0;
		nonCollisionAttackCharacterCount = 0;
		missileCount = 0;
	}

	protected override void OnDie()
	{
		base.OnDie();
		lastposition = transform.localPosition;
		controlState = ControlState.End;
		// The body stays for its dead clip but nothing collides with it any more.
		if (collider != null)
			collider.enabled = false;
		if (cachedRigidBody != null)
			cachedRigidBody.velocity = Vector3.zero;
		BattleController.instance.StartCoroutine(BattleController.instance.battleEffect.PlayEffectDeathCharacter(this));
	}
	#endregion

	/// <summary>Attack and damage clips fall back to idle; the dead clip hides the body.</summary>
	public override void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip)
	{
		if (clip.name == "dead")
			gameObject.SetActive(false);
		else if (clip.name == "attack" || clip.name == "damage")
			PlayAnimation("idle");
	}

	/// <summary>
	/// A tap on the character (BattleCamera's picking): in info mode it shows its info, on the
	/// user's turn it becomes the character to launch.
	/// </summary>
	void OnSelectCharacter()
	{
		if (BattleController.instance.isCharacterInfoShowMode)
		{
			UpdateCharacterInfo();
			return;
		}
		UserTeamController controller = teamController as UserTeamController;
		if (controller == null || BattleController.instance.curAttackSide != side || hp <= 0)
			return;
		if (controller.controlState != TeamController.ControlState.CharacterControlWait || controlState != ControlState.Wait)
			return;
		controller.SelectedCharacter(this);
		controller.SelectDockIcon(this);
	}

	#region Marks
	public void ShowCharacterSelectCursor(bool show)
	{
		if (selectCursor != null)
			selectCursor.enabled = show;
	}

	/// <summary>The mark over a character that can still act this turn.</summary>
	public void EnableActionableMark(bool enable)
	{
		if (actionableMark == null)
		{
			if (!enable || actorHUD == null)
				return;
			BattleEffect effect = BattleController.instance.battleEffect;
			GameObject prefab = side == TeamSide.ComTeam ? effect.effectActionableUnitEnemy : effect.effectActionableUnit;
			if (prefab == null)
				return;
			actionableMark = CommonTools.AddChild(actorHUD.gameObject, prefab, false);
			actionableMark.transform.localPosition = actorHUD.actionableMarkPosition;
		}
		actionableMark.SetActive(enable);
	}
	#endregion

	#region Direction
	/// <summary>Faces right for a positive x, left for a negative one; zero keeps the facing.</summary>
	public void SetCharacterHDirection(float x)
	{
		if (x == 0)
			return;
		hDirection = x > 0 ? 1.0f : -1.0f;
		if (aniSprite)
		{
			Vector3 scale = aniSprite.scale;
			scale.x = Mathf.Abs(scale.x) * hDirection;
			aniSprite.scale = scale;
		}
	}

	public float GetHDirection()
	{
		return hDirection;
	}
	#endregion

	#region Move
	public CharacterActionBase GetGoAction()
	{
		return goAction;
	}

	/// <summary>How far a launch with this power slides before drag stops it (v0 / drag).</summary>
	public float ExpectedDistByMove(float throwerPower)
	{
		return throwerPower * MoveDistPerPower * Mathf.Max(speed, 1) / 100.0f;
	}

	float GetDrag()
	{
		return (cachedRigidBody != null && cachedRigidBody.drag > 0) ? cachedRigidBody.drag : DefaultDrag;
	}

	void SetMoveVelocity(Vector3 dir, float throwerPower)
	{
		if (cachedRigidBody == null)
			return;
		Vector3 velocity = dir.normalized * ExpectedDistByMove(throwerPower) * GetDrag();
		velocity.z = 0;
		cachedRigidBody.velocity = velocity;
	}

	/// <summary>
	/// The flick: the go action fires (an archer's Go only fires), then the character slides and
	/// its stop action runs where it comes to rest.
	/// </summary>
	public void MoveByForce(Vector3 dir, float throwerPower, CharacterGoState goState)
	{
		if (goState == CharacterGoState.Cancel)
			return;

		UpdateBuffedStats();
		goDirection = dir.normalized;
		SetCharacterHDirection(goDirection.x);
		controlState = ControlState.Move;
		moveCount++;
		ResetCollisionSpring();
		BattleController.instance.battleEffect.PlayEffectMoveStart(bottomPos);

		if (ultimateSkill.ActionStart())
		{
			StartCoroutine(UltimateMove(goDirection, throwerPower, goState));
			return;
		}
		StartCoroutine(MoveAction(goDirection, throwerPower, goState));
	}

	IEnumerator UltimateMove(Vector3 dir, float throwerPower, CharacterGoState goState)
	{
		yield return StartCoroutine(ultimateSkill.PreProcess(dir, throwerPower));
		yield return StartCoroutine(MoveAction(dir, throwerPower, goState));
	}

	IEnumerator MoveAction(Vector3 dir, float throwerPower, CharacterGoState goState)
	{
		bool archerShot = classType == CharacterClass.Archer && goState == CharacterGoState.Go;
		if (goAction != null && goState != CharacterGoState.ArcherMove && !ultimateSkill.ReplaceAction(goAction, dir))
		{
			goAction.DoAction(this, null, dir);
		}
		if (!archerShot)
		{
			SetMoveVelocity(dir, throwerPower);
		}

		// A frame passes so the physics step picks the velocity up before the speed is checked.
		yield return null;
		while (cachedRigidBody != null && cachedRigidBody.velocity.magnitude > StopSpeed && hp > 0)
		{
			yield return null;
		}

		if (hp > 0)
		{
			lastposition = transform.localPosition;
			if (stopAction != null && !ultimateSkill.ReplaceAction(stopAction, dir))
				stopAction.DoAction(this, FindNearestEnemy(stopAction.range), dir);
			// Missiles still in flight end the action when they land, or after MissileWait seconds.
			float waited = 0;
			while (FindObjectsOfType<Missile>().Length > 0 && waited < MissileWait)
			{
				waited += Time.deltaTime;
				yield return null;
			}
		}
		controlState = ControlState.End;
	}

	/// <summary>The nearest living enemy within range of this body, for an action at rest.</summary>
	Actor FindNearestEnemy(float range)
	{
		TeamController controller = teamController;
		if (controller == null)
			return null;
		Actor nearest = null;
		float nearestDist = range;
		foreach (var pair in controller.GetOppTeam().characters)
		{
			float dist = (pair.Value.centerPos - centerPos).magnitude;
			if (pair.Value.hp > 0 && dist <= nearestDist)
			{
				nearest = pair.Value;
				nearestDist = dist;
			}
		}
		return nearest;
	}

	/// <summary>A push by a storm or a boss: the character slides, no action.</summary>
	public void MoveByForceSilence(Vector2 dir, float force)
	{
		SetMoveVelocity(new Vector3(dir.x, dir.y, 0), force);
	}

	/// <summary>A free spot near pos for this body, or Vector3.zero when there is none.</summary>
	public Vector3 GetSafePosition(Vector3 pos)
	{
		SphereCollider sphere = GetComponent<SphereCollider>();
		float radius = sphere != null ? sphere.bounds.size.x / 2 : 0;
		return team.CheckCollisionAllObjects(GetInstanceID(), pos, radius);
	}

	public void CameraChase(Transform target, bool autoStop)
	{
		BattleController.instance.battleCamera.ChaseTransform(target, autoStop);
	}
	#endregion

	#region Collision
	protected override void OnCollisionAttackSide(Actor target)
	{
		base.OnCollisionAttackSide(target);
		if (hp <= 0 || target.hp <= 0)
			return;

		TeamController controller = teamController;
		if (controller != null && controller.actingCharacter == this)
		{
			if (target.side == side)
			{
				myCollisionCharacterCount++;
				ultimateSkill.CollisionWithMyTeam(target);
			}
			else if (collisionAction != null)
			{
				if (!ultimateSkill.ReplaceAction(collisionAction, goDirection))
					collisionAction.DoAction(this, target, goDirection);
			}
			else
			{
				Attack(target, AttackType.AttackType_Collision, new AttackInfo());
			}
		}
		else if (target.side != side && IsFasterThan(target))
		{
			// A team mate knocked into an enemy: an assist.
			Attack(target, AttackType.AttackType_Collision, new AttackInfo());
		}
	}

	protected override void OnCollisionDefenceSide(Actor target)
	{
		base.OnCollisionDefenceSide(target);
		if (hp <= 0 || target.hp <= 0)
			return;

		// An enemy knocked into its own team mate crashes into it.
		if (target.side == side && IsFasterThan(target))
			Attack(target, AttackType.AttackType_Collision, new AttackInfo());
	}

	bool IsFasterThan(Actor target)
	{
		return lastVelocity.sqrMagnitude > StopSpeed * StopSpeed && lastVelocity.sqrMagnitude > target.lastVelocity.sqrMagnitude;
	}
	#endregion

	#region AI
	/// <summary>
	/// Picks the best enemy to launch at: a reachable one, the weaker and nearer the better, the
	/// enemy leader first.
	/// </summary>
	public EvaluatedAction EvaluateAction()
	{
		EvaluatedAction best = new EvaluatedAction();
		best.actionValue = -1;
		best.dir = new Vector3(-GetHDirection(), 0, 0);
		best.throwerPower = 100;
		best.goState = CharacterGoState.Go;

		TeamController controller = teamController;
		if (controller == null)
			return best;
		Team oppTeam = controller.GetOppTeam();
		float maxPower = controller.maxThrowerPower;

		List<Actor> targets = new List<Actor>();
		foreach (var pair in oppTeam.characters)
			targets.Add(pair.Value);
		foreach (var pair in oppTeam.mapObjects)
		{
			if (!pair.Value.IsUnbeatable() && pair.Value.hp > 0)
				targets.Add(pair.Value);
		}
		foreach (var pair in oppTeam.bosses)
			targets.AddRange(pair.Value.bosspartslist.ToArray());

		foreach (Actor target in targets)
		{
			Vector3 toTarget = target.centerPos - centerPos;
			toTarget.z = 0;
			float dist = toTarget.magnitude;
			if (dist <= 0)
				continue;

			EvaluatedAction action = new EvaluatedAction();
			action.dir = toTarget / dist;
			action.goState = CharacterGoState.Go;

			float reach;
			if (classType == CharacterClass.Archer && goAction != null)
			{
				reach = goAction.range;
				action.throwerPower = maxPower;
				if (dist > reach)
				{
					action.goState = CharacterGoState.ArcherMove;
					reach = ExpectedDistByMove(maxPower);
				}
			}
			else
			{
				// Enough power to pass through the target, no more than the maximum.
				float perPower = ExpectedDistByMove(1);
				action.throwerPower = Mathf.Clamp((dist * 1.2f) / perPower, 100, maxPower);
				reach = ExpectedDistByMove(action.throwerPower);
			}

			float hpRatio = target.maxHp > 0 ? (float)target.hp / target.maxHp : 1;
			action.actionValue = (reach >= dist ? 1000 : 0) + (1 - hpRatio) * 500 - dist * 0.1f + Random.Range(0, 50);
			if (target == oppTeam.leaderCharacter || target == oppTeam.mainMapObject)
				action.actionValue += 300;

			if (action.actionValue > best.actionValue)
				best = action;
		}
		return best;
	}
	#endregion
}
