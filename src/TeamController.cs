using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs one side's turn as a state machine: wait for a character to be chosen and launched, let
/// the action play out, end it, and when no turn point or waiting character is left let the map
/// objects act and pass the turn. It also keeps the per-action combo and the counters the result
/// screen and missions read.
/// </summary>
public class TeamController : MonoBehaviour
{
	public enum ControlState
	{
		None,
		CharacterControlWait,
		CharacterAction,
		CharacterActionEnd,
		MapObjectControlWait,
	}

	public ControlState controlState { get; private set; }

	Team _team;
	protected Team team { get { if (_team == null) Init(); return _team; } }
	protected BattleCamera battleCamera { get { return BattleController.instance.battleCamera; } }

	public Character actingCharacter { get; protected set; }
	public Character selectedCharacter { get; protected set; }
	/// <summary>The last character each side chose; a kill is credited to it.</summary>
	public Character selectedUserteamCharacter { get; private set; }
	public Character selectedComteamCharacter { get; private set; }
	/// <summary>GameObject instance id of the character that acted last this turn; -1 at turn start.</summary>
	protected long prevActingCharacterInstanceId = -1;
	/// <summary>The strongest flick (the aim scale's upper end).</summary>
	public float maxThrowerPower = 320.0f;

	public bool isLeaderSkillUsedInTurn { get; set; }
	public bool destroyTotem { get; set; }

	#region Combo and damage counters
	int countCombo;
	public int countDamage { get; private set; }
	int[] countComboByType = new int[4];
	public int maxCountAssist { get; private set; }
	public int maxCountCrashEnemies { get; private set; }
	public int maxCountCrashMapObject { get; private set; }
	public int maxCountBlowAttack { get; private set; }
	public int maxCountComboTotal { get; private set; }
	/// <summary>Damage this side has taken, by attack type.</summary>
	public int[] attackTypeDamage = new int[(int)AttackType.AttackType_Count];
	#endregion

	IEnumerator stateRoutine;

	protected void Init()
	{
		_team = GetComponent<Team>();
	}

	public Team GetTeam()
	{
		return team;
	}

	public Team GetOppTeam()
	{
		return team.side == TeamSide.ComTeam ? BattleController.instance.userTeam : BattleController.instance.comTeam;
	}

	#region State machine
	/// <summary>Stops the running state and starts the new one.</summary>
	public void ChangeState(ControlState state)
	{
		if (stateRoutine != null)
			StopCoroutine(stateRoutine);
		stateRoutine = null;
		controlState = state;

		switch (state)
		{
			case ControlState.CharacterControlWait: stateRoutine = CharacterControlWaitState(); break;
			case ControlState.CharacterAction: stateRoutine = CharacterActionState(); break;
			case ControlState.CharacterActionEnd: stateRoutine = CharacterActionEndState(); break;
			case ControlState.MapObjectControlWait: stateRoutine = MapObjectControlWaitState(); break;
		}
		if (stateRoutine != null)
			StartCoroutine(stateRoutine);
	}

	public void StartControl()
	{
		isLeaderSkillUsedInTurn = false;
		prevActingCharacterInstanceId = -1;
		actingCharacter = null;
		ResetCombo();
		if (team.side == TeamSide.UserTeam)
			BattleController.instance.OnUserTurnStartControll();
		ChangeState(ControlState.CharacterControlWait);
	}

	public void EndControl()
	{
		ChangeState(ControlState.None);
		UnselectCharacter();
		actingCharacter = null;
		team.OnAllCharacterControlEnd();
	}

	/// <summary>Waits for a character to be launched; the subclasses say how it is chosen.</summary>
	protected virtual IEnumerator CharacterControlWaitState()
	{
		yield return null;
	}

	/// <summary>Waits until the acting character has finished and everything on the field is at rest.</summary>
	IEnumerator CharacterActionState()
	{
		AttachTrailEffectToCharacter(actingCharacter);
		yield return null;
		while (actingCharacter && actingCharacter.hp > 0 && actingCharacter.controlState != Actor.ControlState.End)
			yield return null;
		while (!BattleController.instance.userTeam.IsAllSleeping() || !BattleController.instance.comTeam.IsAllSleeping())
			yield return null;
		ChangeState(ControlState.CharacterActionEnd);
	}

	/// <summary>
	/// Closes the action: the combo is booked, every team character ends its action, and the turn
	/// goes on while turn points and waiting characters are left.
	/// </summary>
	protected virtual IEnumerator CharacterActionEndState()
	{
		if (actingCharacter)
		{
			actingCharacter.EnableActionableMark(false);
			DetachTrailEffectFromCharacter(actingCharacter);
		}
		ActionEndTeamCharacters();
		EndCombo();
		BattleController.instance.SendMessage("OnCharacterActionEnd", team.side);
		actingCharacter = null;
		yield return null;

		BattleController.instance.CheckGameEnd();
		if (controlState != ControlState.CharacterActionEnd)
			yield break;
		if (BattleController.instance.isEndGame)
		{
			// The end of the game waits for this side to leave the action states.
			ChangeState(ControlState.None);
			yield break;
		}

		if (team.CurTurnPoint > 0 && (GetWaitCharacterNum() > 0 || NeedBossAction()))
			ChangeState(ControlState.CharacterControlWait);
		else
			ChangeState(ControlState.MapObjectControlWait);
	}

	/// <summary>The side's map objects act, then the turn passes to the other side.</summary>
	IEnumerator MapObjectControlWaitState()
	{
		UnselectCharacter();
		List<MapObject> mapObjects = new List<MapObject>(team.mapObjects.Values);
		foreach (MapObject mapObject in mapObjects)
		{
			if (mapObject && mapObject.hp > 0)
				mapObject.DoAction();
		}
		foreach (MapObject mapObject in mapObjects)
		{
			while (mapObject && mapObject.hp > 0 && mapObject.controlState == Actor.ControlState.Act)
				yield return null;
		}
		while (!BattleController.instance.userTeam.IsAllSleeping() || !BattleController.instance.comTeam.IsAllSleeping())
			yield return null;

		if (controlState == ControlState.MapObjectControlWait)
			BattleController.instance.ChangeTurn();
	}

	public virtual void ActionEndTeamCharacters()
	{
		List<Character> characters = new List<Character>(team.characters.Values);
		foreach (Character character in characters)
		{
			if (character)
				character.ActionEndState();
		}
	}

	bool NeedBossAction()
	{
		foreach (var pair in team.bosses)
		{
			if (pair.Value.action_finish == false)
				return true;
		}
		return false;
	}

	/// <summary>Characters of this side that can still be launched this turn.</summary>
	public int GetWaitCharacterNum()
	{
		int count = 0;
		foreach (var pair in team.characters)
		{
			if (pair.Value.controlState == Actor.ControlState.Wait && pair.Value.turnPoint <= team.CurTurnPoint)
				count++;
		}
		return count;
	}
	#endregion

	#region Selection
	public void SelectedCharacter(Character character)
	{
		if (selectedCharacter != null && selectedCharacter != character)
			selectedCharacter.ShowCharacterSelectCursor(false);
		selectedCharacter = character;
		if (character == null)
			return;
		if (team.side == TeamSide.UserTeam)
			selectedUserteamCharacter = character;
		else
			selectedComteamCharacter = character;
		BattleController.instance.battleEffect.actionCharacterCircle.Attach(character);
	}

	/// <summary>The AI's pick: remembered as the acting and selected character of this side.</summary>
	public void SelectedAICharacter(Character character)
	{
		SelectedCharacter(character);
		actingCharacter = character;
		prevActingCharacterInstanceId = character.gameObject.GetInstanceID();
		selectedCharacter = null;
	}

	public void UnselectCharacter()
	{
		if (selectedCharacter != null)
			selectedCharacter.ShowCharacterSelectCursor(false);
		selectedCharacter = null;
	}

	/// <summary>A character that replaced the acting one (a transformation) takes over its action.</summary>
	public void SetActingCharacter(Character character)
	{
		actingCharacter = character;
		if (character != null)
			prevActingCharacterInstanceId = character.gameObject.GetInstanceID();
	}

	/// <summary>The trail that covers a fast-moving character follows the acting one.</summary>
	void AttachTrailEffectToCharacter(Character character)
	{
		GameObject trail = BattleController.instance.battleEffect.characterTrailEffect;
		if (trail == null || character == null)
			return;
		trail.transform.parent = character.transform;
		trail.transform.localPosition = Vector3.zero;
		trail.SetActive(true);
	}

	public void DetachTrailEffectFromCharacter(Character character)
	{
		GameObject trail = BattleController.instance.battleEffect.characterTrailEffect;
		if (trail == null || character == null || trail.transform.parent != character.transform)
			return;
		trail.transform.parent = null;
		trail.SetActive(false);
	}
	#endregion

	#region Leader skill
	public bool isLeaderSkillAvailable
	{
		get { return !isLeaderSkillUsedInTurn && team.leaderSkillGauge >= Team.leaderSkillGagueMax; }
	}

	/// <summary>
	/// Casts the caster's leader skill: the gauge is spent now, and the skill counts as used in
	/// this turn once its show ends.
	/// </summary>
	public void UseLeaderSkill(Character caster, bool isForce = false)
	{
		if (caster == null || (!isForce && !isLeaderSkillAvailable))
			return;

		GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo(caster.characterId);
		GameDB.LeaderSkillInfo lsInfo = charInfo == null ? null : GameDB.instance.GetLeaderSkillInfo(charInfo.leader_skill_id);
		if (lsInfo == null)
			return;

		team.ResetLeaderSkillGague();
		int skillLv = caster.leader_skill_level;
		System.Action callback = () => { isLeaderSkillUsedInTurn = true; };

		IEnumerator skill = null;
		switch ((LeaderSkill.Type)lsInfo.skill_type)
		{
			case LeaderSkill.Type.FixedDamageAttack: skill = LeaderSkill.FixedDamageAttack.DoSkill(caster, lsInfo, skillLv, callback); break;
			case LeaderSkill.Type.PercentDamageAttack: skill = LeaderSkill.PercentDamageAttack.DoSkill(caster, lsInfo, skillLv, callback); break;
			case LeaderSkill.Type.AttachMyTeamBuff: skill = LeaderSkill.AttachMyTeamBuff.DoSkill(caster, lsInfo, skillLv, callback); break;
			case LeaderSkill.Type.DettachMyTeamDebuff: skill = LeaderSkill.DettachMyTeamDebuff.DoSkill(caster, lsInfo, skillLv, callback); break;
			case LeaderSkill.Type.AttachOppTemDebuff: skill = LeaderSkill.AttachOppTemDebuff.DoSkill(caster, lsInfo, skillLv, callback); break;
			case LeaderSkill.Type.ActivateMyTeam: skill = LeaderSkill.ActivateMyTeam.DoSkill(caster, lsInfo, skillLv, callback); break;
			case LeaderSkill.Type.Revival: skill = LeaderSkill.Revival.DoSkill(caster, lsInfo, skillLv, callback); break;
			case LeaderSkill.Type.AttachSelfBuff: skill = LeaderSkill.AttachSelfBuff.DoSkill(caster, lsInfo, skillLv, callback); break;
			case LeaderSkill.Type.Transformation: skill = LeaderSkill.Transformation.DoSkill(caster, lsInfo, skillLv, callback); break;
			case LeaderSkill.Type.FocusAttack: skill = LeaderSkill.FocusAttack.DoSkill(caster, lsInfo, skillLv, callback); break;
		}
		if (skill == null)
		{
			callback();
			return;
		}
		BattleController.instance.StartCoroutine(skill);
	}

	/// <summary>
	/// False when the caster's leader skill would do nothing now: nobody to revive, nobody to
	/// reactivate, or the caster already transformed.
	/// </summary>
	protected bool LeaderSkillException(Character caster)
	{
		GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo(caster.characterId);
		GameDB.LeaderSkillInfo lsInfo = charInfo == null ? null : GameDB.instance.GetLeaderSkillInfo(charInfo.leader_skill_id);
		if (lsInfo == null)
			return false;

		switch ((LeaderSkill.Type)lsInfo.skill_type)
		{
			case LeaderSkill.Type.Revival:
				return team.deadCharacters.Count > 0;
			case LeaderSkill.Type.ActivateMyTeam:
				foreach (var pair in team.characters)
				{
					if (pair.Value.controlState == Actor.ControlState.End)
						return true;
				}
				return false;
			case LeaderSkill.Type.Transformation:
				return caster.characterId == caster.originalCharacterId;
		}
		return true;
	}
	#endregion

	#region Combo
	/// <summary>
	/// isComboActive 1 counts a combo for this side and fills its gauge; 2 fills the other side's
	/// gauge; 0 is plain damage taken.
	/// </summary>
	public void AddComboAndLeaderSkill(ComboType comboType, int isComboActive, int leaderSkillGauge, Actor attacker, Actor defender)
	{
		if (isComboActive == 1)
		{
			countCombo++;
			if (comboType != ComboType.All)
				countComboByType[(int)comboType]++;
			team.AddLeaderSkillGague(leaderSkillGauge);
			_OnAddComoboIcon(comboType, leaderSkillGauge, attacker, defender);
		}
		else if (isComboActive == 2)
		{
			GetOppTeam().AddLeaderSkillGague(leaderSkillGauge);
		}
	}

	public int GetCountCombo()
	{
		return countCombo;
	}

	public void AddCountDamage(int damage)
	{
		countDamage += damage;
	}

	public void AccDamageByAttackType(AttackType attackType, int damage)
	{
		if (attackType >= 0 && attackType < AttackType.AttackType_Count)
			attackTypeDamage[(int)attackType] += damage;
	}

	/// <summary>Books the finished action's combo into the team's score and the best counts.</summary>
	void EndCombo()
	{
		if (countCombo > 0 || countDamage > 0)
		{
			team.AddScore(countCombo, countDamage);
			team.UpdateMaxCombo(countCombo);
			team.UpdateMaxDamage(countDamage);
			team.UpdateMaxCrash(countComboByType[(int)ComboType.CrashEnemies]);
		}
		maxCountComboTotal = Mathf.Max(maxCountComboTotal, countCombo);
		maxCountCrashMapObject = Mathf.Max(maxCountCrashMapObject, countComboByType[(int)ComboType.Trap]);
		maxCountAssist = Mathf.Max(maxCountAssist, countComboByType[(int)ComboType.Assist]);
		maxCountBlowAttack = Mathf.Max(maxCountBlowAttack, countComboByType[(int)ComboType.Blow]);
		maxCountCrashEnemies = Mathf.Max(maxCountCrashEnemies, countComboByType[(int)ComboType.CrashEnemies]);
		_OnEndComboIcon();
		ResetCombo();
	}

	void ResetCombo()
	{
		countCombo = 0;
		countDamage = 0;
		for (int i = 0; i < countComboByType.Length; i++)
			countComboByType[i] = 0;
	}

	protected virtual void _OnAddComoboIcon(ComboType comboType, int addLeaderSkillGauge, Actor attacker, Actor defender)
	{}

	protected virtual void _OnEndComboIcon()
	{}
	#endregion

	#region Map feature
	/// <summary>
	/// At game start: a buff map buffs this side's characters, a tornado map sets its tornadoes
	/// moving.
	/// </summary>
	public IEnumerator DoStartFeature()
	{
		yield return null;
		GameDB.MapFeatureInfo info = null;
		if (BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvE)
		{
			GameDB.GamePvEBase baseInfo = GameDB.instance.GetPvEBaseInfo(BattleController.instance.baseID);
			if (baseInfo != null)
				info = GameDB.instance.GetMapFeatureInfo(baseInfo.map_feature_id);
		}
		if (info == null)
			yield break;

		if (info.mapfeature_type == (int)MapFeature.MAP_BUFF)
			AttachFeatureBuff(info);
		else if (info.mapfeature_type == (int)MapFeature.MAP_TORNADO)
		{
			foreach (TornadoObj tornado in FindObjectsOfType<TornadoObj>())
				tornado.setRandMoveTornado(info);
		}
	}

	/// <summary>The PvP event buff, renewed on this side's every turn start.</summary>
	public IEnumerator DoStartBuffEvent()
	{
		yield return null;
		if (UserDB.instance.pvpMapFeatureInfo != null)
			AttachFeatureBuff(UserDB.instance.pvpMapFeatureInfo);
	}

	void AttachFeatureBuff(GameDB.MapFeatureInfo info)
	{
		foreach (var pair in team.characters)
			pair.Value.AttachBuff(new Buff((BuffType)info.buff_type, info.buff_value, info.turn, team.side));
	}
	#endregion
}
