/*
 * Runs the Rafflesia boss's turn cycle. Start sets up three flashing materials and the animation
 * state machine. At turn end the boss previews its next move by calling the `_Preview` variant of
 * a name taken from Bossinfo. Action later calls the real name, which stores the action id and
 * plays an attack state. An animation event then fires the attack, which reads the id back.
 * ActionFinish ends the boss's turn. `enablePrev` carries over from preview to attack to choose
 * between the plain idle pose and the ready pose.
 */
using UnityEngine;
using System.Collections;
using System;

public class BossRafflesia : BigBoss
{

	/// <summary>
	/// Set true by a preview that telegraphs an attack and false once that attack fires. ReturnIdle
	/// reads it to choose idle (parts 2 shown) or startidle2/idle2 (parts 3 shown).
	/// </summary>
	private bool enablePrev = false;
    /// <summary>
    /// Holds a state name queued by the "ChangeState" action, so the switch happens in the next
    /// Update instead of inside the state callback that asked for it.
    /// </summary>
    private string nextChangeState = string.Empty;

	void Awake () {
		base.Awake();
	}


	// Use this for initialization
	void Start () {
		base.Start();

		// Order matters: index 0 is eye, 1 is alpha and 2 is body. SetDamage flashes 0 for
		// boss_parts_3 hits and 1 and 2 for other hits.
		Material newMaterial = transform.Find("boss_model/eye").GetComponentInChildren<SkinnedMeshRenderer>().material;
		Material wingMaterial = transform.Find("boss_model/alpha").GetComponentInChildren<SkinnedMeshRenderer>().material;
		Material headMaterial = transform.Find("boss_model/body").GetComponentInChildren<SkinnedMeshRenderer>().material;
		newMaterial.shader = Shader.Find(newMaterial.shader.name);
		wingMaterial.shader = Shader.Find(wingMaterial.shader.name);
		headMaterial.shader = Shader.Find(headMaterial.shader.name);

		_materiallist.Add(newMaterial);
		_materiallist.Add(wingMaterial);
		_materiallist.Add(headMaterial);

		// Three effects, one per material added above, so `_damagefxlist[i]` flashes
		// `_materiallist[i]`.
		for (int i = 0; i < 3; i++) {
			Damagefx fx = new Damagefx();
			fx.Init(_materiallist[i]);
			_damagefxlist.Add(fx);
		}
		// Each state names an entry action and parameter. In the sixth and seventh arguments it
		// names a follow-up action, and OnActionState dispatches all of these names. startidle2
		// plays ready and then queues idle2. The attack and damage states go through ReturnIdle,
		// dead through ActionFinish, and dramatic through EndDramatic.
		fsm.AddState("idle", "ChangeAnimation", "idle", string.Empty, string.Empty, string.Empty, string.Empty);
		fsm.AddState("startidle2", "ChangeAnimation", "ready", string.Empty, string.Empty, "ChangeState", "idle2");
		fsm.AddState("idle2", "SetAnimation", "idle02", string.Empty, string.Empty, string.Empty, string.Empty);
		fsm.AddState("attack01", "ChangeAnimation", "attack_01", string.Empty, string.Empty, "ReturnIdle", string.Empty);
		fsm.AddState("attack02", "ChangeAnimation", "attack_02", string.Empty, string.Empty, "ReturnIdle", string.Empty);
        fsm.AddState("damage", "SetAnimation", "damage", string.Empty, string.Empty, "ReturnIdle", string.Empty);
        fsm.AddState("damage02", "SetAnimation", "damage02", string.Empty, string.Empty, "ReturnIdle", string.Empty);
        fsm.AddState("dead", "ChangeAnimation", "dead", string.Empty, string.Empty, "ActionFinish", string.Empty);
        fsm.AddState("dramatic", "SetAnimation", "dramatic", string.Empty, string.Empty, "EndDramatic", string.Empty);

        fsm.ChangeState("idle");
        // Hidden until ReturnIdle shows it for the ready pose that follows a preview.
        transform.Find("boss_parts_3").gameObject.SetActive(false);

        ResetShader();
    }

    public override void OnTurnStart()
    {
        // Cleared at turn start and set again only by ActionFinish.
        action_finish = false;
    }
	public override void OnTurnEnd()
    {
		//OnTurnEnd일떄 변경해야 합니다.
        if (nextAI != AiPattern.AI_Pattern_None)
        {
            // A pattern queued by SetDamage takes effect only here. bossTurn restarts at 0 so the
            // new pattern begins at its first entry, old telegraphs are cleared, and
            // OnChangePattern plays the camera beat.
            currentAI = nextAI;
            nextAI = AiPattern.AI_Pattern_None;
            bossTurn = 0;
            ClearAllAttackPoint();
            OnChangePattern();
        }

  		//다음 모션정보합니다.
		int idx = bossTurn % 4;
		if( currentAI == AiPattern.AI_Pattern_1)
		{
			// An entry "RangeAttack" runs RangeAttack_Preview now. Action has not yet incremented
			// bossTurn, so its next call runs RangeAttack from the same entry, and the telegraph
			// matches the attack that follows.
			string actionPrev = Bossinfo.function_1[idx] + "_Preview";
			string actionParams = Bossinfo.function_value_1[idx];

			InvokeFunction( actionPrev, actionParams);
			// Attacks fired through the dummy use this entry's power.
			dummyCharacter.SetPower( Bossinfo.power_1[idx]);
		}
		else
		{
			string actionPrev = Bossinfo.function_2[idx] + "_Preview";
			string actionParams = Bossinfo.function_value_2[idx];

            InvokeFunction( actionPrev, actionParams);
			dummyCharacter.SetPower( Bossinfo.power_2[idx]);
		}
	
	}

    public override void OnChangePattern()
    {
        StartCoroutine(DramaticAngry());
    }

    /// <summary>
    /// Locks input, holds the camera on the boss for 0.8 s, returns it to the first character for
    /// 0.8 s, then unlocks.
    /// </summary>
    IEnumerator DramaticAngry()
    {
        BattleController.instance.UserControllLock(true);
        BattleController.instance.battleCamera.ChaseTransform(this.transform,true);
        yield return new WaitForSeconds(0.8f);
        BattleController.instance.CameraChaseFirstCharacter();
        yield return new WaitForSeconds(0.8f);
        BattleController.instance.UserControllLock(false);
    }

	public override void Action()
    {
		//다음 모션정보합니다.
		int idx = bossTurn % 4;
		if( currentAI == AiPattern.AI_Pattern_1)
		{
			string actionName = Bossinfo.function_1[idx];
			string actionParams = Bossinfo.function_value_1[idx];

			InvokeFunction( actionName, actionParams);
		}
		else
		{
			string actionName = Bossinfo.function_2[idx];
			string actionParams = Bossinfo.function_value_2[idx];
            InvokeFunction(actionName, actionParams);
		}
		// The increment happens after the invoke, so the next preview moves to the following
		// entry; after entry 3 comes entry 0.
		bossTurn++;
	}

	private void AfterAction()
    {

	}

    public override void SetDamage(int damage, string partsname)
    {

        // Clamps at zero. For example, 50 hp minus 80 damage leaves 0.
        currentHp = (currentHp - damage) > 0 ? (currentHp - damage ) : 0;

        // Gives a percentage of max hp. For example, 300 of 1000 gives 30.
        float hpRatio = ((float)currentHp / (float)Bossinfo.hp) * 100.0f;


        //패턴변경

        if (hpRatio >= Bossinfo.pattern_change_hp)
        {
            if (currentAI != AiPattern.AI_Pattern_1)
            {
                if (nextAI == AiPattern.AI_Pattern_None)
                {
                    nextAI = AiPattern.AI_Pattern_1;
                }
            }
        }
        else
        {
            if (currentAI != AiPattern.AI_Pattern_2)
            {
                if (nextAI == AiPattern.AI_Pattern_None)
                {
                    nextAI = AiPattern.AI_Pattern_2;
                }
            }
        }

		// The reaction depends on the pose. In idle, alpha and body flash and damage plays. In
		// idle2, the hit part chooses the flash and damage02 plays. Any other state gets neither a
		// flash nor an animation.
		if (fsm.currentstate == "idle")
		{
			_damagefxlist[1].SetStart();
			_damagefxlist[2].SetStart();
			fsm.ChangeState ("damage");
		}
		else if (fsm.currentstate == "idle2")
		{
			if (partsname == "boss_parts_1" || partsname == "boss_parts_2")
			{
				_damagefxlist[1].SetStart();
				_damagefxlist[2].SetStart();
			}
			else if (partsname == "boss_parts_3")
			{
				_damagefxlist[0].SetStart();
			}
					
			fsm.ChangeState ("damage02");
		}

		BattleController.instance.SendMessage ("OnActorDamaged", this);

        // Die switches to dead, so this check keeps later lethal hits from running Die again.
        if (currentHp <= 0 && fsm.currentstate != "dead")
        {
            Die();
        }
    }

    public void Die()
    {
        ClearAllAttackPoint();
        fsm.ChangeState("dead");
        BattleController.instance.SendMessage("NotifyActorDie", this);
        BattleController.instance.CheckGameEnd();
    }

    void Update()
    {
        // A click during the intro skips it: the backdrop is hidden, the boss returns to idle and
        // the game starts. The early return skips the rest of this frame.
        if (Input.GetMouseButtonDown(0) && bossdramatic)
        {
            BattleController.instance.battleCamera.blackBG.SetActive(false);
            bossdramatic = false;
            fsm.ChangeState("idle");
            BattleController.instance.StartGame();
            return;
        }

        // Applies a state queued through OnActionState's "ChangeState" once, then clears it.
        if (nextChangeState != string.Empty)
        {
            fsm.ChangeState(nextChangeState);
            nextChangeState = string.Empty;
        }

		// Advances every hit flash by the frame time.
		foreach (Damagefx fx in _damagefxlist)
		{
			fx.Update (Time.deltaTime);
		}
    }


    //현재 함수 이름과 파라미터를 받아서 해당 함수 호출하는 함수
    private void InvokeFunction(string functionString, string paramString)
    {
        // An empty name does nothing. With no params, MonoBehaviour.Invoke calls the method by
        // name with zero delay. With params, reflection finds a public method of that name and
        // passes the string as its only argument. A missing method leaves `method` null, so the
        // call throws and the catch logs the name and params.
        if (!string.IsNullOrEmpty(functionString))
        {
            try
            {
                if (string.IsNullOrEmpty(paramString))
                {
                    Invoke(functionString, 0);
                }
                else
                {
                    System.Reflection.MethodInfo method = this.GetType().GetMethod(functionString);
                    method.Invoke(this, new object[] { paramString });
                }
            }
            catch
            {
                CommonTools.LogError("함수 호출 실패 : functionName/paramString = " + functionString + "/" + paramString);
            }
        }

    }

	//기다리기 준비
    public void DoWait_Preview(string param)
    {
    }
	//기다리기
	public void DoWait(string param)
	{
		// Waiting ends the boss action at once.
		ActionFinish ();
	}
	//범위 공격 준비
    public void RangeAttack_Preview(string param)
    {
        // Starts a fresh set of telegraph lines.
        _areaAttackPoint.Clear();

        // The param is an action id. An id of 0 or less draws nothing but still sets enablePrev
        // and returns to idle.
        int id = Convert.ToInt32(param);
        if (id > 0)
        {
            GameDB.ActionImplInfo impl = BigBoss._GetBossActionImplInfo(id);
            GameDB.CharacterActionInfo action = impl.@base;

            GameObject linePrefab = Resources.Load("Prefabs/EffectsFx/Boss_Trajectory_Line") as GameObject;
            GameObject missilePrefab = Resources.Load("Prefabs/Missile/" + impl.effect.effect_prefab) as GameObject;

            // Scales each line so its sprite height matches the missile radius. For example, a
            // collider radius of 10 at scale x 2 gives 20; with a sprite bound of 40, lineScale is
            // 0.5.
            float missileRadius = missilePrefab.GetComponent<SphereCollider>().radius * missilePrefab.transform.localScale.x;
            float lineScale = missileRadius / linePrefab.transform.Find("01").GetComponent<tk2dSprite>().GetBounds().max.y;

            for (int index = 0; index < action.fire_count; index++)
            {
                GameObject line = CommonTools.AddChild(this.gameObject, linePrefab);
                // Each line is rotated to its shot's angle and placed 300 units from the dummy
                // along the rotated direction. Its local z is then zeroed.
                Quaternion rotateValue = BattleHelper.GetRangeAttackAngle(index, action.fire_count, action.fire_angle);
                line.transform.localScale = new Vector3(line.transform.localScale.x, lineScale, line.transform.localScale.z);
                Vector3 v = new Vector3(attackDir.x, attackDir.y, 0);
                line.transform.position = dummyCharacter.gameObject.transform.position + rotateValue * v * 300f;
                line.transform.rotation = rotateValue;
                line.transform.localPosition = new Vector3(line.transform.localPosition.x, line.transform.localPosition.y, 0);
                _areaAttackPoint.Add(line);
            }
        }

        // Marks a telegraph as active so ReturnIdle picks the ready pose.
        enablePrev = true;
		OnActionState ("ReturnIdle", null);
    }


	//범위 공격
	public void RangeAttack(string param)
    {
		// Stores the id so ActionRangeAttack can read it after the attack01 animation event.
		MemPlayerPrefs.instance.SetString ("attack01", param);
		fsm.ChangeState ("attack01");
    }


	public void ActionRangeAttack(string param)
	{
		// The incoming param is replaced by the stored id, which is deleted after this one read.
		param = MemPlayerPrefs.instance.GetString ("attack01");
		MemPlayerPrefs.instance.DeleteKey ("attack01");

		int id = Convert.ToInt32(param);
		if (id > 0)
		{
			CharacterActionBase action = GetAction(id);
			// The shot direction is fixed to +x.
			Vector2 attackDir = Vector2.zero;
			attackDir.x = 1f;
			action.DoAction(dummyCharacter, null, attackDir);
			ClearAllAttackPoint();
		}

		enablePrev = false;
	}

    private void ShootLaser()
    {
        StartCoroutine(DramaticShootLaser());
    }

    public IEnumerator DramaticShootLaser()
    {

        // The string passed here is ignored because the stored id replaces it.
        ActionRangeAttack("attack_01");
        // Waits 1.7 s after firing before ending the action.
        yield return new WaitForSeconds(1.7f);

        ActionFinish();
    }

    public void AreaAttack_Preview(string param)
    {
        BGMPlayer.PlayOneShot("DRAGON_ROAR");

        int id = Convert.ToInt32(param);
        if (id > 0)
        {
            GameDB.ActionImplInfo impl = BigBoss._GetBossActionImplInfo(id);
            GameDB.CharacterActionInfo action = impl.@base;
            // Passes the action's angle, range limits, shot count and range to
            // SelectAreaAttackPoint.
            SelectAreaAttackPoint(action.shoot_range_angle, action.shoot_range, action.shoot_range_min, action.shoot_num, action.range );
        }

		enablePrev = true;
		OnActionState ("ReturnIdle", null);
    }

    public void AreaAttack(string param)
    {

		// Stores the id for ActionAreaAttack, which runs from the bomb sequence after the attack02
		// animation event.
		MemPlayerPrefs.instance.SetString ("attack02", param);
		fsm.ChangeState ("attack02");
    }

    public void ActionAreaAttack(string param)
    {
		param = MemPlayerPrefs.instance.GetString ("attack02");
		MemPlayerPrefs.instance.DeleteKey ("attack02");

		int id = Convert.ToInt32(param);
		if (id > 0)
		{
			CharacterActionBase action = GetAction(id);
			// Moves the dummy onto each telegraph point and fires there, then restores its
			// position. For example, three points give three DoAction calls, each starting at its
			// own point.
			Vector3 oldPosition = dummyCharacter.transform.position;

			for (int index = 0; index < _areaAttackPoint.Count; index++)
			{
				Vector2 pos = _areaAttackPoint[index].transform.position;
				dummyCharacter.transform.position = pos;
				action.DoAction(dummyCharacter, null, pos);
			}
			dummyCharacter.transform.position = oldPosition;
			ClearAllAttackPoint();
		}
		enablePrev = false;
    }

    private void ThrowBomb()
    {
        StartCoroutine(ActionThrowBomb());
    }

    /// <summary>
    /// The bomb visuals finish before the damage is applied. A 1.2 s pause then comes before the
    /// turn ends.
    /// </summary>
    private IEnumerator ActionThrowBomb()
    {        
        yield return StartCoroutine(DramaticThrowBomb());
        ActionAreaAttack("attack02");

        yield return new WaitForSeconds(1.2f);
        ActionFinish();
    }

    /// <summary>
    /// Zooms in, then for each point spawns a seed bomb with its collider and Missile turned off.
    /// The bomb tweens to the point over 0.3 s and fades from 0.25 s, and a TweenEndDestroy
    /// component is added to it. Each 0.2 s step ends with a destroy effect at the point, so four
    /// points take about 0.8 s.
    /// </summary>
    private IEnumerator DramaticThrowBomb()
    {
        GameObject prefab = null;
        GameObject go = null;

        BattleController.instance.battleCamera.PlayCameraZoom(3.0f, 0.3f);

        for (int index = 0; index < _areaAttackPoint.Count; index++)
        {
            prefab = Resources.Load("Prefabs/Missile/Missile_SeedBomb") as GameObject;
            go = CommonTools.AddChild(this.gameObject, prefab, true);
            go.collider.enabled = false;
            go.GetComponent<Missile>().enabled = false;
            TweenPosition.Begin(go, 0.3f, _areaAttackPoint[index].transform.localPosition);
            tk2dTweenAlpha twAlpha = tk2dTweenAlpha.Begin(go, 0.2f, 0.0f);
            twAlpha.delay = 0.25f;
            go.AddComponent<TweenEndDestroy>();
            yield return new WaitForSeconds(0.2f);
            EffectManager.PlayFxEffect("DestroyEffect", this.transform, _areaAttackPoint[index].transform.localPosition, true, 5.0f, FxEffectPriority.Normal);
        }
    }
    /// <summary>
    /// The intro waits 0.5 s. If a click has not already cleared bossdramatic, it aims four points
    /// 3000 units to the dummy's right with a slight random slope and plays bombs at them. For
    /// example, the slope (1, 0.2) normalizes to about (0.981, 0.196), an offset of roughly (2942,
    /// 588). It then waits 1.5 s and zooms back.
    /// </summary>
    public override IEnumerator DramaticIntroAction()
    {
        bossdramatic = true;
        ChaseCamera();
        yield return new WaitForSeconds(0.5f);

        if (bossdramatic)
        {
            for (int index = 0; index < 4; index++)
            {
                GameObject go = new GameObject();
                Vector3 dir = new Vector3(1, UnityEngine.Random.Range(-0.2f, 0.2f), 0);
                go.transform.position = dummyCharacter.gameObject.transform.position + dir.normalized * 3000f;
                _areaAttackPoint.Add(go);
            }

            fsm.ChangeState("dramatic");
            yield return StartCoroutine(DramaticThrowBomb());
        }

        yield return new WaitForSeconds(1.5f);
        BattleController.instance.battleCamera.PlayCameraZoom(0.4f, 0.3f);
    }

    /// <summary>
    /// Animation events drive the attacks. attack01 fires the laser and bomb_01 starts the bomb
    /// sequence. The other bomb events only play sound, dead_down plays smoke, and end hands
    /// control to the state machine.
    /// </summary>
    public override void DoAnimationEvent(string param)
    {
        if (param == "attack01")
        {
            ShootLaser();
        }
        else if (param == "bomb_01") {
            ThrowBomb();
            BGMPlayer.PlayOneShot("ATK_MISSILE_BIGSTONE");
        }
        else if (param == "bomb_02") {
            BGMPlayer.PlayOneShot("ATK_MISSILE_BIGSTONE");
        }
        else if (param == "bomb_03") {
            BGMPlayer.PlayOneShot("ATK_MISSILE_BIGSTONE");
        }
        else if (param == "bomb_04") {
            BGMPlayer.PlayOneShot("ATK_MISSILE_BIGSTONE");
        }
        else if (param == "dead_0") {
            BGMPlayer.PlayOneShot("DRAGON_ATTACK");
        }
        else if (param == "dead_down") {
            OnRafflesiaDown();
        }
        else if (param == "end") {
            fsm.OnEndAniEvent();
        }
    }

    /// <summary>
    /// Runs the action names stored in the state table.
    /// </summary>
    public override void OnActionState(string func, string funcparam)
    {
        if (func == "ChangeAnimation")
        {
            ChangeAnimation(funcparam);
        }
        else if (func == "SetAnimation")
        {
            SetAnimation(funcparam);
        }
        else if (func == "ReturnIdle")
        {
			// After a preview the boss takes the ready pose and swaps parts 2 for parts 3.
			// SetDamage flashes the eye for hits on parts 3. Otherwise it returns to idle with
			// parts 2 shown.
			if (!enablePrev)
			{
				fsm.ChangeState ("idle");
				transform.Find("boss_parts_2").gameObject.SetActive(true);
				transform.Find("boss_parts_3").gameObject.SetActive(false);
			}
			else if (enablePrev)
			{
				fsm.ChangeState ("startidle2");
				transform.Find("boss_parts_2").gameObject.SetActive(false);
				transform.Find("boss_parts_3").gameObject.SetActive(true);
			}
        }
        else if (func == "ChangeState")
        {
            nextChangeState = funcparam;
        }
        else if (func == "ActionFinish")
        {
            ActionFinish();
        }
        else if (func == "EndDramatic")
        {
			// Acts only if a click has not already ended the intro. It then returns to idle and
			// shows the boss arrival.
			if (bossdramatic)
			{
				bossdramatic = false;
				fsm.ChangeState("idle");
				BattleController.instance.ShowBossComming(Bossinfo);
			}
        }
    }

    private void ActionFinish()
    {
        // After the game has ended, the team controller is not notified, but action_finish is
        // still set.
        if (!BattleController.instance.isEndGame)
        {
            BattleController.instance.comTeam.teamController.ChangeState(TeamController.ControlState.CharacterActionEnd);
        }
        action_finish = true;
    }

    private void OnRafflesiaDown()
    {
        // The smoke spawns at the shadow plane's local position.
        Vector3 position = transform.Find("shadow_plane").localPosition;
        BGMPlayer.PlayOneShot("EFFECT_DESTROY_02");
        EffectManager.PlayFxEffect("BossDownSmokeEffect", this.transform, position, true, 5.0f, FxEffectPriority.Normal);
    }
          
    public override void DoAnimationSound(string param)
    {

    }
}
