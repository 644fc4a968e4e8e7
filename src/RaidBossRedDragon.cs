/*
 * Drives a raid boss for a turn-based battle: it picks a skill each turn, plays it through a state
 * machine and animation events, takes scaled damage and moves through three AI phases. After a
 * turn ends, or when the game starts, CalcNextAttack rolls a weighted skill from the pattern table
 * and invokes its prefunction, a Pre_* method that enters a wind-up state. Action then starts
 * DoAction, which shows the skill name and invokes skill.function to enter the attack state. The
 * clip's "attack" event reaches ActionAttack, which invokes skill.attackfunction; that Attack_*
 * method usually starts a Do* coroutine that applies the effect and calls ActionFinish.
 * selectedAttackSkill links all these stages, and nextChangeState carries deferred state changes
 * from events into Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RaidBossRedDragon : BigBoss {
	/// <summary>
	/// Shake duration, amplitude and speed passed to every PlayShake call in this class.
	/// </summary>
	private const float cameraShakeTime = 2.5f;
	private const float cameraShakeX = 120;
	private const int cameraShakeSpeed = 70;

	/// <summary>
	/// Set by Die so that later hits at zero HP do not run the death sequence again.
	/// </summary>
	private bool deadboss;

	/// <summary>
	/// Ground shadow whose scale Update derives from the height of the root bone.
	/// </summary>
	private GameObject shadowObj;

	/// <summary>
	/// A pending FSM state, set by animation events or OnActionState and applied and cleared on the
	/// next Update. While it holds "idle", SetDamage does not switch to the damage state.
	/// </summary>
	private string nextChangeState = string.Empty;

	/// <summary>
	/// One entry of the weighted skill roll, covering the half-open range [low, high) of a 0–99
	/// roll.
	/// </summary>
	private struct RaidbossSkill {
		public int			low;
		public int			high;
		public	int			skill_id;
	}

	//앞선 했던 공격
	private int selectedAttackSkill = -1;

	#region 애니매이션 컨트롤
	/// <summary>
	/// Mouth-smoke effect created by On_Mouthsmoke, kept at the mouth bone each Update, and
	/// destroyed and nulled by Off_Mouthsmoke.
	/// </summary>
	GameObject	smokeeffect;
	/// <summary>
	/// Bone paths under the boss model, used to place effects with PlayEffectAtBone and
	/// GetBonePosition.
	/// </summary>
	readonly string	eyebone = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 Head/Bip001 Bip001 Xtra_EyePoint";
	readonly string	mouthbone = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 Head/Bip001 Bip001 Xtra_MouthPoint";
	readonly string	footbone = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand/Bip001 Bip001 Xtra_FootPoint";

	/// <summary>
	/// Flame particles, kept stopped from Start and toggled by the "on_fire" and "off_fire"
	/// animation events.
	/// </summary>
	ParticleSystem fireeffect;
	ParticleSystem fireeffect2;
	#endregion

	#region 공용함수
	/// <summary>
	/// Forwards to the base Awake so the base class initialization still runs when Unity calls this
	/// class's Awake.
	/// </summary>
	private void Awake() 
	{
		base.Awake();
	}
	#endregion	

	#region MonoBehaviour
	/// <summary>
	/// Builds the damage-flash materials and the FSM states, silences the flame particles, finds
	/// the shadow and starts the intro music. The FSM is put into "appear1" before ResetShader and
	/// the rest of the setup run.
	/// </summary>
	void Start() 
	{
		base.Start();

	#region 무시 좀 해주세요
		BattleController.instance.battleCamera.maxZoomOut = 2000;
	#endregion

		{
		#region 보스의 머테리얼들을 손상 대상으로 설정.
			// Renderer.material gives this renderer its own material instance, so the damage tints
			// affect only this boss.
			Material m1 = transform.Find("boss_model/Head").GetComponentInChildren<SkinnedMeshRenderer>().material;
			Material m2 = transform.Find("boss_model/Body").GetComponentInChildren<SkinnedMeshRenderer>().material;
			Material m3 = transform.Find("boss_model/Wing").GetComponentInChildren<SkinnedMeshRenderer>().material;

			// Each material's shader is assigned again from a lookup by its current name.
			m1.shader = Shader.Find(m1.shader.name);
			m2.shader = Shader.Find(m2.shader.name);
			m3.shader = Shader.Find(m3.shader.name);
			
			_materiallist.Add(m1);
			_materiallist.Add(m2);
			_materiallist.Add(m3);

			// Only the head and body materials, indices 0 and 1, get a Damagefx; the wing material
			// is listed but gets no flash. SetDamage relies on this order: boss_parts_1 flashes
			// index 0, and parts 2 and 3 flash index 1.
			for (int idx = 0; idx < 2; ++idx)
			{
				Damagefx dmgfx = new Damagefx();
				dmgfx.Init(_materiallist[idx]);
				_damagefxlist.Add(dmgfx);
			}
		#endregion

			// The double cast keeps the division fractional, so 250 HP of 1000 gives 25 and
			// selects "idle2". This choice is made once, so the idle state does not change later
			// even when HP drops.
			var currentHPRatio = (int)((currentHp/(double)UserDB.instance.bossRaidInfo.boss_max_hp) * 100);
			string idleName = (currentHPRatio <= 30) ? "idle2" : "idle";

		#region FSM 초기화
			// Each state names the OnActionState function and parameter used to play its clip. The
			// later slots hold further OnActionState function names, such as "Off_Mouthsmoke",
			// "EndDramatic" and "ActionFinish". Every preattack state plays the plain "idle" clip
			// rather than idleName.
			fsm.AddState("appear1", "SetAnimation", "appear1", string.Empty, string.Empty, string.Empty, string.Empty);
			fsm.AddState("appear2", "ChangeAnimation", "appear2", string.Empty, string.Empty, "EndDramatic", string.Empty);
			fsm.AddState("idle", "ChangeAnimation", idleName, string.Empty, string.Empty, string.Empty, string.Empty);
			fsm.AddState("preattack1_start", "ChangeAnimation", "idle", string.Empty, string.Empty, string.Empty, string.Empty);
			fsm.AddState("attack1", "ChangeAnimation", "attack1", string.Empty, string.Empty, string.Empty, string.Empty);
			fsm.AddState("preattack2_start", "ChangeAnimation", "idle", string.Empty, string.Empty, string.Empty, string.Empty);
			fsm.AddState("attack2", "ChangeAnimation", "attack2", "Off_Mouthsmoke", string.Empty, string.Empty, string.Empty);
			fsm.AddState("preattack3_start", "ChangeAnimation", "idle", string.Empty, string.Empty, string.Empty, string.Empty);
			fsm.AddState("attack3", "ChangeAnimation", "attack3", string.Empty, string.Empty, string.Empty, string.Empty);
			fsm.AddState("preattack4_start", "ChangeAnimation", "idle", string.Empty, string.Empty, string.Empty, string.Empty);
			fsm.AddState("attack4", "ChangeAnimation", "attack4", string.Empty, string.Empty, string.Empty, string.Empty);
			fsm.AddState("preattack5_start", "ChangeAnimation", "idle", string.Empty, string.Empty, string.Empty, string.Empty);
			fsm.AddState("attack5", "ChangeAnimation", "attack5", string.Empty, string.Empty, string.Empty, string.Empty);
			fsm.AddState("damage", "ChangeAnimation", "damage", string.Empty, string.Empty, string.Empty, string.Empty);
			fsm.AddState("dead", "ChangeAnimation", "dead", string.Empty, string.Empty, "ActionFinish", string.Empty);
			fsm.ChangeState("appear1", false);
		#endregion
		}

		ResetShader();

		#region 전투 초기화 
			// Finds the flame particle system under the neck bone of the model.
			Transform boss_modelTr = base.gameObject.transform.Find("boss_model");
			var headTr = boss_modelTr.transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Boss_Flame_Particle");
			GameObject fireObj = headTr.gameObject;
			fireeffect = fireObj.GetComponent<ParticleSystem>();
			fireeffect2 = fireObj.GetComponentInChildren<ParticleSystem>();
			// Emission is turned off and the particles stopped, so no flame shows until an
			// "on_fire" event.
			fireeffect.enableEmission = false;
			fireeffect2.enableEmission = false;
			fireeffect.Stop(true);
			fireeffect2.Stop(true);

			// The dummy character, which stands in for the boss when actions are fired and as the
			// knockback origin, takes its power from the first power_1 entry.
			dummyCharacter.SetPower(Bossinfo.power_1[0]);
		#endregion

			shadowObj = gameObject.transform.Find("shadow_plane").gameObject;

		#region 등장 브금
			BGMPlayer.PlayBGM("bgm_raidboss_intro");
		#endregion
	}
	#endregion	

	#region BigBoss 함수들
	/// <summary>
	/// Clears the flag that ActionFinish sets, so the battle can see that this turn's action has
	/// not ended yet.
	/// </summary>
	public override void OnTurnStart() {
		action_finish = false;
	}
	
	//턴이 끝난 시점에서 체크
	public override void OnTurnEnd() {
	#region 체력상 특정 패턴이 나오면 체인지할것!
		// Phases advance by turn count only when no damage-driven change is pending. bossTurn is
		// raised in Action, so pattern 1 switches after two actions and pattern 2 after three.
		if(nextAI == AiPattern.AI_Pattern_None) {
			if(this.currentAI == AiPattern.AI_Pattern_1 && this.bossTurn == 2) {
				nextAI = AiPattern.AI_Pattern_2;
			}
			//2패턴일때만
			else if(this.currentAI == AiPattern.AI_Pattern_2 && this.bossTurn == 3) {
				nextAI = AiPattern.AI_Pattern_3;
			}
		}
	#endregion

		//현재 턴이 패턴을 완료했으면 다음패턴으로 체인지해줌 
		if(nextAI != AiPattern.AI_Pattern_None) {
			// Applies the pending phase and resets bossTurn. For example, after two actions in
			// pattern 1, the next skill is rolled from the "burning" table for turn 1.
			this.currentAI = nextAI;
			this.nextAI = AiPattern.AI_Pattern_None;
			this.bossTurn = 0;
			OnChangePattern();
		}

		//적에 대한 스킬 갯수증가
		CalcNextAttack();
	}
	
	
	//패턴이 바뀌면 현제 패턴에 맞도록 보스 공격 방식을 준다
	public override void OnChangePattern() {
	}

	
	//실제로 공격을 한다. 스킬이 발동된다면 이곳에.
	public IEnumerator DoAction() {                            	
		// Waits 1.8 s after the name banner before invoking skill.function. That function normally
		// enters the attack state, whose clip later fires the "attack" event.
		GameDB.RaidBossSkill skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);
	
	#region 화면에 보여줘라
		PlaySkillNameEffect(skill.name, skill.description);

		yield return new WaitForSeconds(1.8f);	
	#endregion
	
		InvokeFunction(skill.function, string.Empty);
		BattleController.instance.battleCamera.PlayCameraOnlyZoomOut(0.8f, 0.3f);
	}

	/// <summary>
	/// bossTurn rises even when no skill is selected, so turn-based phase changes still move
	/// forward.
	/// </summary>
	public override void Action() {
		if(selectedAttackSkill != -1) {
			StartCoroutine(DoAction());
		}

	#region 공격정보수정
		++bossTurn;					
	#endregion
	}
	
	private void AfterAction()
	{

	}

	//보스 담당의 스킬이 아닌경우엔 내부에서 함수 불러서 처리.
	public override void SetDamage(int damage, string partsname) {
		// The ratio is parsed with the invariant culture, so "0.5" reads the same on any locale.
		// With it, a hit of 200 removes 100 HP and adds 100 to totalRaidDamage.
		string bossDamageRatio = GameDB.instance.GetBalanceSettingStrValue("bossraid_damage_ratio");
		float ratio = System.Convert.ToSingle(bossDamageRatio, System.Globalization.CultureInfo.InvariantCulture);
		int realDamage = (int)(damage * ratio);

		UserDB.instance.totalRaidDamage += realDamage;

	#region 보스체력은 여전히 1000으로 되어 있음
		currentHp -= realDamage;
		// HP is clamped at 0, which is the value the death check below tests for.
		currentHp = (currentHp > 0) ? currentHp : 0;
	#endregion

	#region 보스 패턴 전이
		// Thresholds are checked against the raw total before this hit is added. For example,
		// 49,000 + 2,000 crosses 50,000 and queues pattern 2, while 49,000 + 60,000 also passes
		// 100,000 and queues pattern 3. The change is only queued here; OnTurnEnd applies it.
		if(currentAI == AiPattern.AI_Pattern_1) {
			//2페이즈
			if(UserDB.instance.totalRawRaidDamage < 50000 && (UserDB.instance.totalRawRaidDamage + damage) >= 50000 && (UserDB.instance.totalRawRaidDamage + damage) < 100000) {
				nextAI = AiPattern.AI_Pattern_2;
			}
			//3페이즈
			else if(UserDB.instance.totalRawRaidDamage < 50000 && (UserDB.instance.totalRawRaidDamage + damage) >= 100000) {
				nextAI = AiPattern.AI_Pattern_3;
			}
		}
		//2페이즈에선 3으로 변경
		else if(currentAI == AiPattern.AI_Pattern_2 && (UserDB.instance.totalRawRaidDamage < 100000) && (UserDB.instance.totalRawRaidDamage + damage) >= 100000) {
			nextAI = AiPattern.AI_Pattern_3;
		}
	#endregion

		// Must come after the threshold checks above, which compare the total from before this
		// hit.
		UserDB.instance.totalRawRaidDamage += damage;

		// 벌칙용 패
		if(partsname == "boss_parts_1") {
			_damagefxlist[0].SetStart();
		}
		else if(partsname == "boss_parts_2" || partsname == "boss_parts_3") {
			_damagefxlist[1].SetStart();
		}

		// Reported before the death or damage state is chosen.
		BattleController.instance.SendMessage("OnActorDamaged", this);

		// The first hit that reaches zero HP calls Die. A live boss plays the damage clip unless
		// an idle return is already pending.
		if(currentHp == 0 && deadboss == false) {
			Die();
		}
		else if(currentHp > 0 && nextChangeState != "idle") {
			fsm.ChangeState("damage", false);
		}
	}

	#region 보스 전투 관련 콜백 함수들
	/// <summary>
	/// Enters the "dead" state, reports the death and asks the battle to check for the end of the
	/// game; deadboss is set last.
	/// </summary>
	public void Die() {
		fsm.ChangeState("dead", false);
		BattleController.instance.SendMessage("NotifyActorDie", this);
		BattleController.instance.CheckGameEnd();
		deadboss = true;
	}
	#endregion
	#endregion	

	#region 애니메아션 컨트롤
	/// <summary>
	/// A tap during the dramatic intro skips it: the black backdrop is hidden, the boss goes idle
	/// and the battle starts.
	/// </summary>
	void Update() {
		if(Input.GetMouseButtonDown(0) == true && bossdramatic == true) {
			BattleController.instance.battleCamera.blackBG.SetActive(false);
			bossdramatic = false;
			fsm.ChangeState("idle", false);
			BattleController.instance.StartGame();
			return;
		}
		
		// The deferred state is applied once and then cleared, so the change is made on the frame
		// after the event that asked for it.
		if(nextChangeState != string.Empty) {
			CommonTools.Log(string.Format("nextChangeState : {0}", nextChangeState));
			fsm.ChangeState(nextChangeState, false);
			nextChangeState = string.Empty;
		}

		foreach(Damagefx dmgfx in _damagefxlist) {
			dmgfx.Update(Time.deltaTime);
		}

		//벌칙용 연기
		if(smokeeffect != null) {
			Vector3 pos = GetBonePosition(mouthbone);
			smokeeffect.transform.position = pos;
		}

		// Shadow growth uses the root bone's height above 200, floored at 0. A bone at y 4300
		// gives 4100/8200·0.8 = 0.4, so the scale is 1.4 and the shadow becomes 7000×5600. The
		// value is not clamped, so heights above 8200 give a scale beyond 1.8.
		if(shadowObj != null) {
			float maxHeight = 8200f;//하늘로 솟구치는 높이의 맥스 수치를 예상하여 입력
			Vector3 bonepos = GetBonePosition("Bip001");//보스의 mesh로부터 읽어옴
			float currentheight = (bonepos.y - 200f < 0) ? 0 : bonepos.y - 200f;
			float upscale = 1f + ((currentheight / maxHeight) * 0.8f);
			Vector3 newscale = new Vector3(5000f, 4000f, 1f) * upscale;

			shadowObj.transform.localScale = newscale;
		}
	}
	#endregion    

	#region 스킬

	#region 일반 함수
	/// <summary>
	/// An empty name does nothing. With no parameter, MonoBehaviour.Invoke calls the method by name
	/// with zero delay, which reaches private methods. With a parameter, reflection's
	/// GetMethod(name) is used, which by default finds only public methods. Exceptions thrown here
	/// are logged with the name and parameter.
	/// </summary>
	private void InvokeFunction(string functionString, string paramString) {
		if(!string.IsNullOrEmpty(functionString)) {
			try {
				if(string.IsNullOrEmpty(paramString)) {
					Invoke(functionString, 0);
				} else {
					System.Reflection.MethodInfo methodInfo = GetType().GetMethod(functionString);
					object[] obj = new object[1] {
							paramString
						};
					methodInfo.Invoke(this, obj);
				}
			} catch {
				CommonTools.LogError("함수 호출 실패 : functionName/paramString = " + functionString + "/" + paramString);
			}
		}
	}
	#endregion

	#region the function you interprete for each boss
	/// <summary>
	/// Zooms and chases the camera, then restarts "appear1" after half a second.
	/// </summary>
	public override IEnumerator DramaticIntroAction() {
		BattleController.instance.battleCamera.PlayCameraZoom(1f, 0.3f);
		ChaseCamera();
		yield return new WaitForSeconds(0.5f);
			
		fsm.ChangeState("appear1", false);
	}
	
	/// <summary>
	/// Ends the boss's turn. Every Do* coroutine except DoFire calls this, as does RaidBoss_wait;
	/// the fire breath ends through the "attack_end" event while in "attack2". Team control is
	/// notified only while the game is running, and the camera goes back to its saved size.
	/// </summary>
	private void ActionFinish() {
	#region 공격턴이 끝났음을 통보
		if(BattleController.instance.isEndGame == false) {
			BattleController.instance.comTeam.teamController.ChangeState(TeamController.ControlState.CharacterActionEnd);
		}

		action_finish = true;
	#endregion	

		BattleController.instance.battleCamera.PlaySavedCameraSizeZoom(0.3f);
	}
	
	/// <summary>
	/// Runs on the attack clip's "attack" event and invokes the selected skill's attackfunction.
	/// </summary>
	private void ActionAttack() {
		GameDB.RaidBossSkill skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);
	#region 보스 스킬일 경우........
		InvokeFunction(skill.attackfunction, string.Empty);
	#endregion
	}

	/// <summary>
	/// The roll is 0–99 because the integer Random.Range excludes its maximum. Probabilities
	/// accumulate into ranges, stopping at the first -1 or after 11 entries. For example, 50, 30
	/// and 20 give [0,50), [50,80) and [80,100), and a roll of 65 picks the second skill. If the
	/// weights sum to less than 100 and the roll lands past them, selectedAttackSkill keeps its
	/// previous value.
	/// </summary>
	private void CalcNextAttack() {
		int random = Random.Range(0, 100); // 랜덤 추가.  

		List<RaidbossSkill> list = new List<RaidbossSkill>();// 확률
		string status = string.Empty;

		// 확률에서 뽑기
		if(currentAI == AiPattern.AI_Pattern_1) status = "normal";
		else if(currentAI == AiPattern.AI_Pattern_2) status = "burning";
		else if(currentAI == AiPattern.AI_Pattern_3) status = "crazy";

		GameDB.RaidBossPattern raidBossPattern = GameDB.instance.GetRaidBossPattern(bossId, status, bossTurn + 1); // 턴 증가되기 전에 처리되니까 '+ 1'해서 다음 것 가져옴.

		int tempHigh = 0;

		for(int idx = 0; idx < 11; ++idx) {
			if(raidBossPattern.skill_id[idx] == -1) {
				break;
			}

			var rbs = new RaidbossSkill();
			rbs.low = tempHigh;
			tempHigh += raidBossPattern.skill_probability[idx];
			rbs.high = tempHigh;
			rbs.skill_id = raidBossPattern.skill_id[idx];
			list.Add(rbs);
		}

		foreach(RaidbossSkill piMob in list) {
			if(random >= piMob.low && random < piMob.high) {
				selectedAttackSkill = piMob.skill_id;
				break;
			}
		}

		// 공격처리
		GameDB.RaidBossSkill skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);
		// The prefunction is a Pre_* method that puts the boss into its wind-up state before
		// Action runs.
		InvokeFunction(skill.prefunction, string.Empty);
	}

	// 화염 브레스
	private void Pre_RaidBoss_fire_breath() {
		// Besides the wind-up state, On_Mouthsmoke starts the mouth smoke and picks the area
		// attack points that DoFire will use.
		fsm.ChangeState("preattack2_start", false);
		OnActionState("On_Mouthsmoke", string.Empty);
	}

	private void RaidBoss_fire_breath() {
		fsm.ChangeState("attack2", false);
	}

	private void Attack_RaidBoss_fire_breath() {
		// StartCoroutine runs DoFire up to its first yield, so every point is fired at before
		// ClearAllAttackPoint empties the list.
		StartCoroutine(DoFire());
		ClearAllAttackPoint();// 화염 공격 종료
	}

	/// <summary>
	/// Shout, meteor, goblin spawn and earthquake share the preattack4/attack4 states and clip;
	/// only their Attack_* methods differ.
	/// </summary>
	private void Pre_RaidBoss_shout() {
		fsm.ChangeState("preattack4_start", false);
	}

	private void RaidBoss_shout() {
		fsm.ChangeState("attack4", false);
	}

	private void Attack_RaidBoss_shout() {
		PlayEffectAtBone("DragonRoarEffect", mouthbone, true, true);
		StartCoroutine(DoDebufSpeedDefence());
	}

	private void Pre_RaidBoss_meteo() {
		fsm.ChangeState("preattack4_start", false);
	}

	private void RaidBoss_meteo() {
		fsm.ChangeState("attack4", false);
	}

	private void Attack_RaidBoss_meteo() {
		PlayEffectAtBone("DragonRoarEffect", mouthbone, true, true);
		// A single shake plays at the roar; DoMeteor then adds one shake per impact.
		BattleController.instance.battleCamera.PlayShake(cameraShakeTime, cameraShakeX, cameraShakeSpeed, true);

		// 효과.
		PlayEffectAtBone("D_AreaAttackEffect", footbone, false);

		StartCoroutine(DoMeteor());
	}

	private void Pre_RaidBoss_spawn_gblin() {
		fsm.ChangeState("preattack4_start", false);
	}

	private void RaidBoss_spawn_gblin() {
		fsm.ChangeState("attack4", false);
	}

	private void Attack_RaidBoss_spawn_gblin() {
		BattleController.instance.battleCamera.PlayShake(cameraShakeTime, cameraShakeX, cameraShakeSpeed, true);
		StartCoroutine(DoSpawn());
	}

	#region 날개
	private void Pre_RaidBoss_dragon_wing() {
		fsm.ChangeState("preattack1_start", false);
	}

	private void RaidBoss_dragon_wing() {
		fsm.ChangeState("attack1", false);
	}

	/// <summary>
	/// The landing dust and shake play before DoShift hits the targets and pushes them back.
	/// </summary>
	private void Attack_RaidBoss_dragon_wing() {
		EffectLand();
		StartCoroutine(DoShift());
	}
	#endregion 

	private void Pre_RaidBoss_through_seeing() {
		fsm.ChangeState("preattack5_start", false);
	}

	private void RaidBoss_through_seeing() {
		fsm.ChangeState("attack5", false);
	}

	private void Attack_RaidBoss_through_seeing() {
		PlayEffectAtBone("D_Light", eyebone, true, true);
		StartCoroutine(DoDebuf());
	}
	
	private void Pre_RaidBoss_earthquake() {
		fsm.ChangeState("preattack4_start", false);
	}

	private void RaidBoss_earthquake() {
		fsm.ChangeState("attack4", false);
	}

	/// <summary>
	/// The roar, shake and ground effect play first; DoEarthQuake starts 0.4 s later.
	/// </summary>
	public IEnumerator DoAttack_RaidBoss_earthquake() {
		// 효과.
		PlayEffectAtBone("DragonRoarEffect", mouthbone, true, true);
		BattleController.instance.battleCamera.PlayShake(cameraShakeTime, cameraShakeX, cameraShakeSpeed, true);
		PlayEffectAtBone("D_AreaAttackEffect", footbone, false);

		yield return new WaitForSeconds(0.4f);
		StartCoroutine(DoEarthQuake());
	}

	private void Attack_RaidBoss_earthquake() {
		StartCoroutine(DoAttack_RaidBoss_earthquake());
	}

	private void Pre_RaidBoss_wait() {
		fsm.ChangeState("idle", false);
	}

	/// <summary>
	/// Ends the turn at once, with no attack clip or animation event.
	/// </summary>
	private void RaidBoss_wait() {
		ActionFinish();
	}


	#region 본인스킬
	//운석 후두둑 타격기
	public IEnumerator DoMeteor() 
	{
		// Drops 16 impacts at random screen points inside a 10% margin on each side. Each impact
		// is pushed 1000 units in front of the 3D camera's z, doubled in size and paired with a
		// shake, with 0.1–0.3 s between impacts.
		GameDB.RaidBossSkill skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);

		SoundManager.Inst.Play(BattleController.instance.soundClips.leaderskillMeteo);
		Rect screenRect = BattleController.instance.battleCamera.camera.pixelRect;
		for(int i=0; i<16; ++i)
		{
			float randomX = Random.Range(screenRect.xMin + screenRect.width*0.1f, screenRect.xMax - screenRect.width*0.1f);
			float randomY = Random.Range(screenRect.yMin + screenRect.height*0.1f, screenRect.yMax - screenRect.height*0.1f);
			Vector3 position = BattleController.instance.battleCamera.camera.ScreenToWorldPoint(new Vector3(randomX, randomY, 0f));
			GameObject effect = BattleController.instance.battleEffect.PlayEffectLeaderSkillAttack1(position);

			Vector3 pos = BattleController.instance.battleCamera3D.transform.position;
			float newposZ = pos.z;
			effect.transform.position = new Vector3(effect.transform.position.x, effect.transform.position.y, newposZ + 1000);
			effect.transform.localScale *= 2;

			BattleController.instance.battleCamera.PlayShake(cameraShakeTime, cameraShakeX, cameraShakeSpeed, true);
			float randomDelay = Random.Range(0.1f, 0.3f);
			yield return new WaitForSeconds(randomDelay);
		}

		// 딜적용
		List<Character> oppCharacters = new List<Character>(BattleController.instance.userTeam.characters.Values);
		foreach(Character character in oppCharacters) {
			if(Random.Range(0, 100) <= skill.target) {
				int damage = skill.parameter[0];
			#region AttackInfo는 버려줌
				AttackInfo attackInfo = new AttackInfo();
			#endregion
				character.Damage(null, AttackType.AttackType_FixedDamage, damage, attackInfo);
			}
		}

		yield return new WaitForSeconds(3.5f);
		ActionFinish();
	}
	
	//데미지 없이 방어력 디버프
	public IEnumerator DoDebufSpeedDefence() {
		GameDB.RaidBossSkill skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);

	#region 한타임 쉬고 함.
	#region 페이드 효과를 여기에.
		// Fades to white and back over half a second before the debuffs land.
		CameraFade.StartAlphaFade( Color.white,false,1f, true); 
		yield return new WaitForSeconds(0.5f); 
		CameraFade.StartAlphaFade( Color.white, true, 1f, false); 
	#endregion
	#endregion

		List<Character> oppCharacters = new List<Character>(BattleController.instance.userTeam.characters.Values);
		foreach(Character character in oppCharacters) {
			if(Random.Range(0, 100) <= skill.target) {
				// Each character that is hit gets both a Defence and a Speed buff, using the same
				// amount parameter[0], lasting skill.turn turns and owned by the com team.
				character.AttachBuff(new Buff(BuffType.Defence, skill.parameter[0], skill.turn, TeamSide.ComTeam), true);
				character.AttachBuff(new Buff(BuffType.Speed, skill.parameter[0], skill.turn, TeamSide.ComTeam), true);
			}
		}

		yield return new WaitForSeconds(1f);
		ActionFinish();
	}

	public IEnumerator DoDebuf() {
		GameDB.RaidBossSkill skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);

	#region 몇 타임 쉬고 함.
	#region 페이드 효과를 여기에.
		CameraFade.StartAlphaFade( Color.white,false,1f, true); 
		yield return new WaitForSeconds(0.5f); 
		CameraFade.StartAlphaFade( Color.white, true, 1f, false); 
	#endregion
	#endregion

		List<Character> oppCharacters = new List<Character>(BattleController.instance.userTeam.characters.Values);
		foreach(Character character in oppCharacters) {
			if(Random.Range(0, 100) <= skill.target) {
				// A hit character is always stunned and takes the parameter[0] damage only when it
				// is positive; a character that is not hit shows a miss.
				character.AttachBuff(new Buff(BuffType.Sturn, 0, skill.turn, TeamSide.ComTeam), true);

				if(skill.parameter[0] > 0) {
				#region AttackInfo는 버려줌
					AttackInfo attackInfo = new AttackInfo();
				#endregion
					character.Damage(null, AttackType.AttackType_MapObjectMissile, skill.parameter[0], attackInfo);
				}
			} else {
				character.DisplayMiss();
			}
		}

		yield return new WaitForSeconds(1f);
		ActionFinish();
	}

	public IEnumerator DoEarthQuake() {
		GameDB.RaidBossSkill skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);

		// The integer Random.Range gives 8 or 9 blasts, each at a random spawn slot with z set to
		// -20.
		int earthquakenum = Random.Range(8, 10);
		for(int i=0; i<earthquakenum; ++i) {
			SpawnSlotManager slot = BattleController.instance.spawnSlotManager;	
		#region 일단 완전 랜덤으로 하나 찾아본다
			Vector3 prechoosepos = slot.GetRandomSpawnSlot();
		#endregion
			GameObject effectprefab = Resources.Load(@"Prefabs/AreaAttack/AreaAttackEffect_FireLV3") as GameObject;
			GameObject effectobject = EffectManager.PlayFxEffect(effectprefab, this.transform, new Vector3(0, 0, 0), true, 5.0f, FxEffectPriority.Normal);
			effectobject.transform.position = new Vector3(prechoosepos.x, prechoosepos.y, -20.0f);

			float time = Random.Range(0.2f, 0.3f);
			yield return new WaitForSeconds(time);
		}

		// 딜적용
	#region 한타임 쉬고 함.
	#region 페이드 효과를 여기에.
		CameraFade.StartAlphaFade( Color.white,false,1f, true); 
		yield return new WaitForSeconds(0.5f); 
		CameraFade.StartAlphaFade( Color.white, true, 1f, false); 
	#endregion
	#endregion
		List<Character> oppCharacters = new List<Character>(BattleController.instance.userTeam.characters.Values);
		foreach(Character character in oppCharacters) {
			// The stun roll is per character, but the percentage damage below reaches every
			// character whatever the roll. For example, 1200 HP at 25 loses 300, with integer
			// division rounding down.
			if(Random.Range(0, 100) <= skill.target) {
				character.AttachBuff(new Buff(BuffType.Sturn, 0, skill.turn, TeamSide.ComTeam), true);
			}
			if(skill.parameter[0] > 0) {
				int currenthp = character.hp;
				int damage = currenthp * skill.parameter[0] / 100;
			#region AttackInfo는 버려줌
				AttackInfo attackInfo = new AttackInfo();
			#endregion
				character.Damage(null, AttackType.AttackType_MapObjectMissile, damage, attackInfo);
			}
		}

		yield return new WaitForSeconds(1f);
		ActionFinish();
	}

	public IEnumerator DoSpawn() {
	#region 영역 스킬 받아온다
		GameDB.RaidBossSkill skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);
	#endregion
		// parameter
		int aiCharacterId = skill.parameter[0];
		int spawnmin = skill.parameter[1];
		int spawnmax = skill.parameter[2];
		int maxenemynum = skill.parameter[3];

		List<Character> charaterlist = new List<Character>(BattleController.instance.comTeam.characters.Values); 
		int n = Random.Range(spawnmin, spawnmax);
		// For example, 3 enemies present, a roll of 4 and a cap of 5 give n = 2. With the team
		// already at or over the cap, n ≤ 0 and nothing spawns.
		if(charaterlist.Count + n > maxenemynum) {
			n = maxenemynum - charaterlist.Count;
		}

		if(n > 0) {
			List<Vector3> slotpos = new List<Vector3>(BattleController.instance.spawnSlotManager.GetSpawnSlot()); //포지션정보를 받아온다
			for(int i=0; i<n; ++i) {
				GameDB.GameAICharacter aicInfo = GameDB.instance.GetAICharacter(aiCharacterId);
				GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(aicInfo.characterID);
				GameObject prefab = AssetBundleManager.instance.LoadCharacterAsset(characterInfo.GetCharacterPrefabName(aicInfo.strengthGrade));
				Character characterObj = (Instantiate(prefab) as GameObject).AddComponent<Character>();
				characterObj.Initialize(aicInfo);
				int r = Random.Range(0, slotpos.Count);
				Vector3 prechoosepos = slotpos[r];

				// Tries up to 5 random slots to find a placement without collision. When all tries
				// fail the instantiated character is destroyed and not added to the team.
				int tcount = 5;	//5번의 시도를 거치면 빠져나감, 없을경우 스폰안시킴;
				while(tcount > 0) {
					SphereCollider col = characterObj.GetComponent<SphereCollider>();
					// A zero vector from the collision check is treated as failure. On success the
					// character is placed so that its collider centre sits on the returned point,
					// and the slot is removed so it is not used again.
					Vector3 retvec = BattleController.instance.comTeam.CheckCollisionAllObjects(-1, prechoosepos, col.bounds.size.x / 2 * 1.2f);
					if(retvec == Vector3.zero) {
						--tcount;
						r = Random.Range(0, slotpos.Count);
						prechoosepos = slotpos[r];
					}
					else {
						characterObj.transform.position = retvec - col.center;
						slotpos.RemoveAt(r);
						break;
					}
				}

				if(tcount > 0) {
					characterObj.transform.localScale *= aicInfo.scale;
					BattleController.instance.battleCamera.ChaseTransform(characterObj.transform);

					EffectManager.PlayFxEffect("FX_Raidboss_Summon", characterObj.transform,new Vector3(0, 0, 0), true, 5.0f, FxEffectPriority.Normal);

					// The summon effect plays for 1 s before the character joins the com team.
					yield return new WaitForSeconds(1f);
					BattleController.instance.comTeam.AddCharacter(characterObj);
				}
				else {
					Destroy(characterObj.gameObject);
				}
			}
		}
		yield return new WaitForSeconds(1f);
		ActionFinish();
	}

	public IEnumerator DoFire() {
		GameDB.RaidBossSkill skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);
		// Fires the action from parameter[0] once per area attack point. For each shot the dummy
		// is moved to the point and the point's position is passed as the direction; the dummy's
		// position is restored afterwards.
		CharacterActionBase characterAction = GetAction(skill.parameter[0]);

		Vector3 backup = dummyCharacter.transform.position;

		foreach(GameObject o in _areaAttackPoint) {
			Vector2 dir = (Vector2)(o.transform.position);
			dummyCharacter.transform.position = o.transform.position;
			characterAction.DoAction(dummyCharacter, null, dir);
		}

		dummyCharacter.transform.position = backup;

		yield return new WaitForSeconds(2f);
	}
	
	public IEnumerator DoShift() {
		GameDB.RaidBossSkill skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);

		List<Character> oppCharacters = new List<Character>(BattleController.instance.userTeam.characters.Values);
		foreach(Character character in oppCharacters) {
			if(Random.Range(0, 100) <= skill.target) {
			#region AttackInfo는 버려줌
				AttackInfo attackInfo = new AttackInfo();
			#endregion
				character.Damage(null, AttackType.AttackType_Collision, skill.parameter[0], attackInfo);

				// Knockback points from the dummy character to the target, with strength
				// parameter[1].
				Vector3 dirVector = character.transform.position - dummyCharacter.transform.position;
				float shiftpower = skill.parameter[1];
				character.MoveByForceSilence(new Vector2(dirVector.x, dirVector.y), shiftpower);
			}
		}

		yield return new WaitForSeconds(1f);
		ActionFinish();
	}
	#endregion 

	private void EffectLand() {
		BattleController.instance.battleCamera.PlayShake(cameraShakeTime, cameraShakeX, cameraShakeSpeed, true);
		
		// 효과.
		Vector3 shadow_vec = transform.Find("shadow_plane").position;
		shadow_vec = new Vector3(shadow_vec.x + 100f, shadow_vec.y, 0f);

		GameObject objLanding = EffectManager.PlayFxEffect("FX_Raidboss_DustLanding", this.transform, new Vector3(0, 0, 0), true, 5.0f, FxEffectPriority.Normal);
		objLanding.transform.position = shadow_vec;

		CommonTools.ChangeLayersRecursively(objLanding.transform, "3DObject");
	}
	#endregion	
	
	#endregion
	#region 전투에서 처리될 함수가 불들어옴.
	public override void OnPlayGame() {
		CalcNextAttack();//언제쯤이던 보스는 스킬 세팅된 값이 필요하니까 여기서.
	}

	//패턴 정해진 idle ani 외 컨트롤이 필요한 action 을 컨트롤한다
	public override void DoAnimationEvent(string param) {
		// Dispatches animation-clip events by name. The swing dusts are spawned at the shadow's
		// local position under the boss.
		if(param == "swing_effect") {
			Vector3 shadow = transform.Find("shadow_plane").localPosition;
			EffectManager.PlayFxEffect("FX_Raidboss_DustFront", this.transform, shadow, true, 5.0f, FxEffectPriority.Normal);

		} else if(param == "swing_effect2") {
			Vector3 shadow = transform.Find("shadow_plane").localPosition;
			EffectManager.PlayFxEffect("FX_Raidboss_DustLanding", this.transform, shadow, true, 5.0f, FxEffectPriority.Normal);
		} else if(param == "eye_spark") {
			PlayEffectAtBone("FX_LeaderSkillDeBuffCasting", eyebone, true, true);

		} else if(param == "on_fire") {
			if(fireeffect != null) {
				fireeffect.enableEmission = true;
				fireeffect2.enableEmission = true;
				fireeffect.Play();
				fireeffect2.Play();
			}
		} else if(param == "off_fire") {
			if(fireeffect != null) {
				fireeffect.enableEmission = false;
				fireeffect2.enableEmission = false;
				fireeffect.Stop();
				fireeffect2.Stop();
			}
		}
		else if(param == "attack") {
			ActionAttack();

		} else if(param == "attack_end") {
			// Only the fire breath, whose attack state is "attack2", ends its turn here, because
			// DoFire never calls ActionFinish. Every attack then returns to idle through the
			// deferred state.
			if(fsm.currentstate == "attack2") {
				ActionFinish();
			}
			nextChangeState = "idle";
			
		} else if(param == "dead_down") {
		} else if(param == "end_damage") {
			fsm.ChangeState("idle", false);

		} else if(param == "end") {
			// The FSM is told that the current clip has ended.
			fsm.OnEndAniEvent();

		} else if(param == "appear_land") {
			EffectLand();
		} else if(param == "end_appear1") {
			// Chains the first appearance clip into the second.
			fsm.ChangeState("appear2", false);
		} else if(param == "Dramatic_Roar") {
			PlayEffectAtBone("DragonRoarEffect", mouthbone, true, true);
		}
	}

	//패턴 정해진 idle ani 외 컨트롤이 필요한 action 을 컨트롤한다
	public override void DoAnimationSound(string param) {
		// The event parameter is passed straight to the sound manager.
		SoundManager.Inst.Play(param);
	}

	/// <summary>
	/// Runs the function names stored in FSM states or passed by skill methods.
	/// </summary>
	public override void OnActionState(string func, string funcparam) {		
		if(func == "On_Mouthsmoke") {
			// 화염 이펙트.
			if(smokeeffect == null) {
				smokeeffect = PlayEffectAtBone("D_FireReadyEffect", mouthbone, true, false);
			}

			GameDB.RaidBossSkill skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);
			// Uses the same action id, parameter[0], that DoFire fires, so the points chosen here
			// match the shots.
			GameDB.ActionImplInfo actionImplInfo = BigBoss._GetBossActionImplInfo(skill.parameter[0]);
			GameDB.CharacterActionInfo characterActionInfo = actionImplInfo.@base;
			SelectAreaAttackPoint(characterActionInfo.shoot_range_angle, characterActionInfo.shoot_range, characterActionInfo.shoot_range_min, characterActionInfo.shoot_num, characterActionInfo.range);
		}
		else if(func == "Off_Mouthsmoke") {
			if(smokeeffect != null) {
				Destroy(smokeeffect);
				smokeeffect = null;
			}
		} else if(func == "ChangeAnimation") {
			CommonTools.Log(string.Format("ChangeAnimation : {0}", funcparam));
			// Plays the clip with a blend time of 0.
			ChangeAnimation(funcparam, 0f);

		} else if(func == "SetAnimation") {
			SetAnimation(funcparam);
		} else if(func == "ReturnIdle") {
		} else if(func == "ChangeState") {
			// Deferred until the next Update, like the "attack_end" event.
			nextChangeState = funcparam;

		} else if(func == "ActionFinish") {
			ActionFinish();
		} else if(func == "EndDramatic") {
			// The flag ends false in this branch. The boss then goes idle and the boss banner
			// shows with Bossinfo.
			bossdramatic = true;
			if(bossdramatic == true) {
				bossdramatic = false;
				fsm.ChangeState("idle", false);
				BattleController.instance.ShowBossComming(Bossinfo);
			}
		}
	}
	#endregion	
}
