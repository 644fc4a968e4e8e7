using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

public class RaidBossStone : BigBoss 
{
	private bool deadboss = false;
	private string nextChangeState = string.Empty;
	
	private int selectedAttackSkill = -1;

	GameObject shadowObj;
	GameObject jumpcameraPivot;
	GameObject stromeffect;
	GameObject shineeffect;
	GameObject blizzardEffect;
	GameObject blizzardEffectObj;
	
	string neckbone = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck";
	string mouthbone = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 Head/Dummy_StormPoint";
	string[] exhaustpoint = {
		"Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 L Thigh/Bip001 L Calf/Dummy_LightPoint05", // 왼쪽 발
		"Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Dummy_LightPoint04", // 허리 - 오른쪽
		"Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Dummy_LightPoint03", // 허리 - 왼쪽
		"Bip001/Bip001 Pelvis/Bip001 Spine/Dummy_LightPoint02", // 엉덩이
		"Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Dummy_LightPoint01" // 오른쪽 팔
	};
	
	float exhaustEndTime = 0;
	float exhaustTime = 0;

	private struct _ARROWTBL {
		public int startangle1; public int endangle1;
		public int startangle2; public int endangle2;
		public string sprname;
		public bool inverse;
		public _ARROWTBL(int startangle1, int endangle1, int startangle2, int endangle2, string sprname, bool inverse) {
			this.startangle1 = startangle1;
			this.endangle1 = endangle1;
			this.startangle2 = startangle2;
			this.endangle2 = endangle2;
			this.sprname = sprname;
			this.inverse = inverse;
		}
	};
	private _ARROWTBL[] arrowtbl = new _ARROWTBL[8];
	GameObject deadModel;
	Animation deadModelAnimation;
	AniEventListener deadanievent = null;
	
	const float cameraShakeTime = 2.5f;
	const float cameraShakeX = 120f;
	const int cameraShakeSpeed = 70;
	
	void Awake()
	{
		base.Awake();
		arrowtbl[0] = new _ARROWTBL(0, 5, 316, 360, "Trajectory_LineOut1", false);
		arrowtbl[1] = new _ARROWTBL(0+45-39, 90-45, 0+45-39, 90-45, "Trajectory_LineOut1", true);
		arrowtbl[2] = new _ARROWTBL(46, 95, 46, 95, "Trajectory_LineOut", true);
		arrowtbl[3] = new _ARROWTBL(0+45+24, 90+45, 0+45+24, 90+45, "Trajectory_LineOut", false);
		arrowtbl[4] = new _ARROWTBL(136, 185, 136, 185, "Trajectory_LineOut1", false);
		arrowtbl[5] = new _ARROWTBL(186, 225, 186, 225, "Trajectory_LineOut1", true);
		arrowtbl[6] = new _ARROWTBL(226, 265, 226, 265, "Trajectory_LineOut", true);
		arrowtbl[7] = new _ARROWTBL(266, 315, 266, 315, "Trajectory_LineOut", false);
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start() 
	{
		base.Start();
		// battle camera
		BattleController.instance.battleCamera.maxZoomOut = 2000f;
		
		///////////////////////////////////////////////////////////////////////////////////////////////
		// goolem1 dead
		#if true
		deadModel = transform.Find("boss_model_dead").gameObject;
		if (bossSpawnSlot)
			deadModel.transform.rotation = Quaternion.Euler(bossSpawnSlot.rotation);
		deadModelAnimation = deadModel.GetComponentInChildren<Animation>();
		deadanievent = transform.Find("boss_model_dead").GetComponentInChildren<AniEventListener>();
		deadanievent.Init(this);
		deadModel.SetActive( false);
		#endif
		
		Material capturedmat = transform.Find("boss_model/Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/stonegolem002").GetComponentInChildren<SkinnedMeshRenderer>().material;
		capturedmat.shader = Shader.Find(capturedmat.shader.name);
		_materiallist.Add(capturedmat);
		
		for (int i = 0; i < 1; ++i) {
            Damagefx df = new Damagefx();
            df.Init(_materiallist[i]);
            _damagefxlist.Add(df);
        }
		
		//////////////////////////////////////////////////////////////////////////////////////////////
		// FSM
		fsm.AddState("appear", "SetAnimation", "appear", string.Empty, string.Empty, string.Empty, string.Empty);		
		fsm.AddState("appear2", "ChangeAnimation", "appear2", string.Empty, string.Empty, "EndDramatic", string.Empty);
		fsm.AddState("idle", "ChangeAnimation", "idle", string.Empty, string.Empty, string.Empty, string.Empty);

		///////////////////////////////////////////////////////////////////////////////////////////////
		// 광역 석화
		fsm.AddState("preattack1_start", "ChangeAnimation", "idle", string.Empty, string.Empty, string.Empty, string.Empty);
		fsm.AddState("attack1", "ChangeAnimation", "roar2", string.Empty, string.Empty, string.Empty, string.Empty);
		///////////////////////////////////////////////////////////////////////////////////////////////
		// 골렘 소환
		fsm.AddState("preattack2_start", "ChangeAnimation", "idle", string.Empty, string.Empty, string.Empty, string.Empty);
		fsm.AddState("attack2", "ChangeAnimation", "roar", string.Empty, string.Empty, string.Empty, string.Empty);
		///////////////////////////////////////////////////////////////////////////////////////////////
		// 균열
		fsm.AddState("preattack3_start", "ChangeAnimation", "idle", string.Empty, string.Empty, string.Empty, string.Empty);
		fsm.AddState("attack3", "ChangeAnimation", "power", string.Empty, string.Empty, string.Empty, string.Empty);
		///////////////////////////////////////////////////////////////////////////////////////////////
		// 눈덩이 투척
		fsm.AddState("preattack4_start", "ChangeAnimation", "idle", string.Empty, string.Empty, string.Empty, string.Empty);
		fsm.AddState("attack4", "ChangeAnimation", "snow", string.Empty, string.Empty, string.Empty, string.Empty);
		///////////////////////////////////////////////////////////////////////////////////////////////
		// 강타
		fsm.AddState("preattack5_start", "ChangeAnimation", "idle", string.Empty, string.Empty, string.Empty, string.Empty);
		fsm.AddState("attack5", "ChangeAnimation", "jumpattack", string.Empty, string.Empty, string.Empty, string.Empty);
		///////////////////////////////////////////////////////////////////////////////////////////////
		// 폭풍
		fsm.AddState("preattack6_start", "ChangeAnimation", "idle", string.Empty, string.Empty, string.Empty, string.Empty);
		fsm.AddState("attack6", "ChangeAnimation", "storm", string.Empty, string.Empty, string.Empty, string.Empty);
		///////////////////////////////////////////////////////////////////////////////////////////////
		// 눈사태
		fsm.AddState("preattack7_start", "ChangeAnimation", "idle", string.Empty, string.Empty, string.Empty, string.Empty);
		fsm.AddState("attack7", "ChangeAnimation", "stamp", string.Empty, string.Empty, string.Empty, string.Empty);
		///////////////////////////////////////////////////////////////////////////////////////////////
		fsm.AddState("damage", "ChangeAnimation", "damage", string.Empty, string.Empty, string.Empty, string.Empty);
		fsm.AddState("dead", "ActionDead", string.Empty, string.Empty, string.Empty, "ActionFinish", string.Empty);
		
		fsm.ChangeState("appear", false);
		
		ResetShader();
		
		dummyCharacter.SetPower( Bossinfo.power_1[0] );
		
		shadowObj = gameObject.transform.Find("shadow_plane").gameObject;
		BGMPlayer.PlayBGM("bgm_raidboss_intro");
		
		jumpcameraPivot = new GameObject();

		blizzardEffectObj = transform.Find("S_ChargeEffect/offset/Rore").gameObject;
		blizzardEffectObj.SetActive(false);
	}
	
	public override void OnTurnStart()
	{
		action_finish = false;
	}
	
	public override void  OnTurnEnd()
	{
		if (nextAI == BigBoss.AiPattern.AI_Pattern_None) {
			if (currentAI == AiPattern.AI_Pattern_1) {
				if (this.bossTurn == 2) {
					nextAI = AiPattern.AI_Pattern_2;
				}
			}
			else if (currentAI == AiPattern.AI_Pattern_2) {
				if (this.bossTurn == 3) {
					nextAI = AiPattern.AI_Pattern_3;
				}
			}
		}
		
		if (nextAI != AiPattern.AI_Pattern_None)
		{
			currentAI = nextAI;
			nextAI = AiPattern.AI_Pattern_None;
			bossTurn = 0;
			ClearAllAttackPoint(  );
			OnChangePattern();
		}

		CalcNextAttack();
	}

	public override void OnChangePattern() {
	}
	
	public IEnumerator DoAction()
	{
		GameDB.RaidBossSkill skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);
		PlaySkillNameEffect(skill.name, skill.description);
		yield return new WaitForSeconds(1.8f);

		InvokeFunction(skill.function, string.Empty);
		BattleController.instance.battleCamera.PlayCameraOnlyZoomOut(0.8f, 0.3f);
	}
	
	public override void Action() {
		if (selectedAttackSkill != -1) {
			StartCoroutine(DoAction());
		}
		
		bossTurn++;
	}
	
	private void AfterAction()
	{
		
	}
	
	// override from IHitAble
	public override void SetDamage(int damage, string partsname) {
		string ratioStr = GameDB.instance.GetBalanceSettingStrValue("bossraid_damage_ratio");
		float ratio = Convert.ToSingle(ratioStr, System.Globalization.CultureInfo.InvariantCulture);
		int adjustDamage = (int)(damage * ratio);


		UserDB.instance.totalRaidDamage += adjustDamage;
		currentHp = (currentHp - adjustDamage > 0) ? currentHp - adjustDamage : 0;

		if (currentAI == AiPattern.AI_Pattern_1) {
			// 1 between 50,000 and 100,000
			// 2 over 100,000
			if (UserDB.instance.totalRawRaidDamage < 50000 &&
				UserDB.instance.totalRawRaidDamage + damage >= 50000 &&
				UserDB.instance.totalRawRaidDamage + damage < 100000) {
				nextAI = AiPattern.AI_Pattern_2;
			}
			else if (UserDB.instance.totalRawRaidDamage < 50000 &&
				UserDB.instance.totalRawRaidDamage + damage >= 100000) {
				nextAI = AiPattern.AI_Pattern_3;
			}
		}
		else if (currentAI == AiPattern.AI_Pattern_2) {
			if (UserDB.instance.totalRawRaidDamage < 100000 &&
				UserDB.instance.totalRawRaidDamage + damage >= 100000) {
				nextAI = AiPattern.AI_Pattern_3;
			}
		}
		UserDB.instance.totalRawRaidDamage += damage;

		///////////////////////////////////////////////////////////////////////////////////
		// 데미지 이펙트
		if (partsname == "boss_parts_1" || partsname == "boss_parts_2" || partsname == "boss_parts_3" || partsname == "boss_parts_4")
		{
			_damagefxlist[0].SetStart();
		}
		///////////////////////////////////////////////////////////////////////////////////
		
		((BattleController)BattleController.instance).SendMessage( "OnActorDamaged", this );
		
		if (currentHp == 0 && !deadboss)
			Die();
		else if (currentHp > 0)
		{
			if (nextChangeState != "idle")
				fsm.ChangeState("damage", false);
		}
	}
	
	public void Die() {
		fsm.ChangeState("dead", false);
		((BattleController)BattleController.instance).SendMessage( "NotifyActorDie", this );
		
		BattleController.instance.CheckGameEnd();
		
		deadboss = true;
	}
    			
	void Update()
	{
		if (Input.GetMouseButtonDown(0) && bossdramatic == true)
		{
			BattleController.instance.battleCamera.blackBG.SetActive(false);
			
			bossdramatic = false;
			fsm.ChangeState("idle", false);
			BattleController.instance.StartGame();
			return;
		}

		if (fsm.currentstate == "idle")
		{
			if (exhaustEndTime < exhaustTime)
			{
				exhaustEndTime = UnityEngine.Random.Range(0.3f, 1.5f);
				int randomExhaust = UnityEngine.Random.Range(0, exhaustpoint.Length);
				PlayEffectAtBone("S_SandEffect", exhaustpoint[randomExhaust], true, true, 2f);
				exhaustTime = 0;
			}
			exhaustTime += Time.deltaTime;
		}
		if (nextChangeState != string.Empty) {
			CommonTools.Log(string.Format("nextChangeState : {0}", nextChangeState));
			fsm.ChangeState(nextChangeState, false);
			nextChangeState = string.Empty;
		}
		
		#if true
		foreach (Damagefx df in _damagefxlist) {
            df.Update(Time.deltaTime);
        }
		#endif
		
		// 바닥 그림자 조절
		if (shadowObj != null)
		{
			float maxdistance = 8200f;
			
			Vector3 vpos = GetBonePosition("Bip001");
			
			float copydistance = vpos.y - 200f < 0 ? 0 : vpos.y - 200f;
			
			float scalefactor = 1f + (copydistance / maxdistance) * 0.8f;
			
			Vector3 vscale = new Vector3(3000f, 2000f, 1f) * scalefactor;
			shadowObj.transform.localScale = vscale;
			
			shadowObj.transform.position = new Vector3(vpos.x, shadowObj.transform.position.y, shadowObj.transform.position.z);
		}
		
		// 브레스 이펙트 따라오게 하기
		if (blizzardEffect != null)
		{
			Vector3 vpos = GetBonePosition(mouthbone);
			blizzardEffect.transform.position = new Vector3(vpos.x, vpos.y, vpos.z);
		}
	}

	void InvokeFunction(string functionString, string paramString) {
		if (!string.IsNullOrEmpty(functionString)) {
			try {
				if (string.IsNullOrEmpty(paramString)) {
					Invoke(functionString, 0f);
				}
				else {
					MethodInfo mi = GetType().GetMethod(functionString);
					mi.Invoke(this, new object[] { paramString });
				}
			}
			catch {
				CommonTools.LogError("함수 호출 실패 : functionName/paramString = " + functionString + "/" + paramString);
			}
		}
	}
	
	public override IEnumerator DramaticIntroAction()
	{
		BattleController.instance.battleCamera.PlayCameraZoom(1f, 0.3f); 
		ChaseCamera();
		
		yield return new WaitForSeconds (0.5f);
		fsm.ChangeState("appear", false);
	}
	
	private void ActionFinish()
	{
		if (!action_finish)
		{
			if (!BattleController.instance.isEndGame)	// 게임 승패가 갈렸으면 턴 넘기지 않는다.
			{
				BattleController.instance.comTeam.teamController.ChangeState(TeamController.ControlState.CharacterActionEnd);
			}
			action_finish = true;
			BattleController.instance.battleCamera.PlaySavedCameraSizeZoom( 0.3f );
		}
	}

	void ActionAttack() {
		GameDB.RaidBossSkill skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);

		InvokeFunction(skill.attackfunction, string.Empty);
	}

	void CalcNextAttack() {
		int r = UnityEngine.Random.Range(0, 100);
		
		List<RaidbossSkill> raidbossSkillProbabilities = new List<RaidbossSkill>();
		
		string mode = string.Empty;
		
		if (currentAI == AiPattern.AI_Pattern_1) {
			mode = "normal";
		}
		else if (currentAI == AiPattern.AI_Pattern_2) {
			mode = "burning";
		}
		else if (currentAI == AiPattern.AI_Pattern_3) {
			mode = "crazy";
		}
		GameDB.RaidBossPattern raidbossPattern = GameDB.instance.GetRaidBossPattern(bossId, mode, bossTurn + 1);

		int acc = 0;
		
		for (int i = 0; i < 11; ++i) {
			if (raidbossPattern.skill_id[i] == -1)
				break;
			
			RaidbossSkill probability = new RaidbossSkill();
			probability.low = acc;
			acc += raidbossPattern.skill_probability[i];
			probability.high = acc;
			probability.skill_id = raidbossPattern.skill_id[i];
			
			raidbossSkillProbabilities.Add(probability);
		}

		foreach (RaidbossSkill probability in raidbossSkillProbabilities) {
			if (probability.low <= r && probability.high > r) {
				selectedAttackSkill = probability.skill_id;
				break;
			}
		}

		GameDB.RaidBossSkill skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);

		InvokeFunction(skill.prefunction, string.Empty);
	}

	public override void OnPlayGame()
	{
		CalcNextAttack();
	}
	
	public override void DoAnimationEvent(string param) {
		if (param == "preblind") {
			Pre_Attack_RaidBoss_G_blind();
		}
		else if (param == "start_blizzard") {
			blizzardEffect = PlayEffectAtBone("FX_RaidbossCasting", mouthbone, true, false, 2f);
		}
		else if (param == "stop_blizzard") {
			Destroy(blizzardEffect);
			blizzardEffect = null;
		}
		else if (param == "attack") {
			ActionAttack();
		}
		else if (param == "attack_end") {
			nextChangeState = "idle";
		}
		else if (param == "dead_down") {
		}
		else if (param == "end_damage") {
			fsm.ChangeState("idle", false);
		}
		else if (param == "end") {
			fsm.OnEndAniEvent();
		}
		else if (param == "appear_land") {
			EffectLand();
		}
		else if (param == "end_appear1") {
			fsm.ChangeState("appear2", false);
		}
		else if (param == "Dramatic_Roar") {
			PlayEffectAtBone("S_RoarEffect", neckbone, true, true, 2f);
		}
	}

	/// <summary>
	/// Dos the animation sound.
	/// </summary>
	/// <param name='param'>
	/// // sound key
	/// </param>
	public override void DoAnimationSound(string param) {
		SoundManager.Inst.Play(param);
	}
	
	public override void OnActionState(string func, string funcparam) {
		if (func == "ChangeAnimation") {
			ChangeAnimation(funcparam);
		}
		else if (func == "SetAnimation") {
			SetAnimation(funcparam);
		}
		else if (func == "ReturnIdle") {
			return;
		}
		else if (func == "ChangeState") {
			nextChangeState = funcparam;
		}
		else if (func == "ActionFinish") {
			ActionFinish();
		}
		else if (func == "EndDramatic")	{
			bossdramatic = true;
			if (bossdramatic == true) {
				bossdramatic = false;
				fsm.ChangeState("idle", false);
				BattleController.instance.ShowBossComming(this.Bossinfo);
			}
			
		}
		else if (func == "ActionDead") {
			//////////////////////////////////////////////////////////////////////////////////////////////
			// goolem1
			GameObject goolem1 = transform.Find("boss_model").gameObject;
			goolem1.SetActive(false);
			
			//////////////////////////////////////////////////////////////////////////////////////////////
			// goolem1 dead
			#if true
			deadModel.SetActive(true);
			deadModelAnimation.Play("dead");
			#endif
		}
	}

	void Pre_RaidBoss_G_blind() {
		fsm.ChangeState("preattack1_start", false);
	}

	void RaidBoss_G_blind() {
		fsm.ChangeState("attack1", false);
	}

	void Attack_RaidBoss_G_blind() {
		PlayEffectAtBone("D_Light", exhaustpoint[2], true, true, 2f);
		StartCoroutine(DoBlindAttack());
	}

	void Pre_Attack_RaidBoss_G_blind() {
		shineeffect = PlayEffectAtBone("S_ShineEffect", exhaustpoint[2], true, false, 2f);
		Vector3 bonePos = (Vector3)transform.Find("shadow_plane").position;
		GameObject stoneEffect = EffectManager.PlayFxEffect("FX_Raidboss_IceArea", transform, new Vector3(0f, 0f, 0f), true, 5f, FxEffectPriority.Normal);
		stoneEffect.transform.position = bonePos;
		stoneEffect.transform.localPosition = new Vector3(stoneEffect.transform.localPosition.x, stoneEffect.transform.localPosition.y, 800f);
	}

	public IEnumerator DoBlindAttack() {
		GameDB.RaidBossSkill skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);
		int turn = skill.turn;
		int probabilty = skill.target;
		int param = skill.parameter[0];

		CameraFade.StartAlphaFade(Color.white, false, 1f, true);
		yield return new WaitForSeconds(0.5f);
		Destroy(shineeffect);
		CameraFade.StartAlphaFade(Color.white, true, 1f, false);

		List<Character> oppCharacters = new List<Character>(BattleController.instance.userTeam.characters.Values);
		foreach (Character character in oppCharacters) {
			
			if (UnityEngine.Random.Range(0, 100) <= probabilty) {
				Buff karybdisBuff = new Buff(BuffType.Power, param, turn, TeamSide.ComTeam, null, null);
				character.AttachBuff(karybdisBuff, true, true);
			}
		}
		
		yield return new WaitForSeconds (1f);
		ActionFinish();
	}

	void Pre_RaidBoss_G_spawn_golem() {
		fsm.ChangeState("preattack2_start", false);
	}

	void RaidBoss_G_golem() {
		fsm.ChangeState("attack2", false);
	}

	void Attack_RaidBoss_G_golem() {
		BattleController.instance.battleCamera.PlayShake(1.25f, 80f, 40, true);
		PlayEffectAtBone("S_RoarEffect", neckbone, true, true, 2f);
		StartCoroutine(DoSummonGolem());
	}

	public IEnumerator DoSummonGolem() {
		GameDB.RaidBossSkill skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);

		int aiCharacterId = skill.parameter[0];
		int spawnmin = skill.parameter[1];
		int spawnmax = skill.parameter[2];
		int maxenemynum = skill.parameter[3];
			
		List<Character> charaterlist = new List<Character>(BattleController.instance.comTeam.characters.Values);
			
		int numspawn = UnityEngine.Random.Range(spawnmin, spawnmax);
		if (charaterlist.Count + numspawn > maxenemynum) {
			numspawn = maxenemynum - charaterlist.Count;
		}
		
		if (numspawn > 0) {
			List<Vector3> slotpos = new List<Vector3>();
			slotpos.AddRange(BattleController.instance.spawnSlotManager.GetSpawnSlot());
			
			for (int k = 0; k < numspawn; ++k) {
				GameDB.GameAICharacter aiCharacterInfo = GameDB.instance.GetAICharacter(aiCharacterId);
				GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(aiCharacterInfo.characterID);
				
				String prefabname = characterInfo.GetCharacterPrefabName(aiCharacterInfo.strengthGrade);
				GameObject prefab = AssetBundleManager.instance.LoadCharacterAsset(prefabname);

				Character characterObj = ((GameObject)Instantiate(prefab)).AddComponent<Character>();
				characterObj.Initialize(aiCharacterInfo);
				
				int rindex = UnityEngine.Random.Range(0, slotpos.Count);
				Vector3 prechoosepos = slotpos[rindex];
				
				int tcount = 5; // 5회 skip시킨다.
				while (tcount > 0) {
					SphereCollider col = characterObj.GetComponent<SphereCollider>();
					Vector3 retvec = BattleController.instance.comTeam.CheckCollisionAllObjects(-1, prechoosepos, col.bounds.size.x / 2 * 1.2f);
					if (retvec == Vector3.zero) {
						--tcount;
						rindex = UnityEngine.Random.Range(0, slotpos.Count);
						prechoosepos = slotpos[rindex];
					}
					else {
						characterObj.transform.position = retvec - col.center;
						slotpos.RemoveAt(rindex);
						break;
					}
				}
				if (tcount > 0) {
					characterObj.transform.localScale *= aiCharacterInfo.scale;
					BattleController.instance.battleCamera.ChaseTransform(characterObj.transform, true);
					EffectManager.PlayFxEffect("FX_Raidboss_Summon", characterObj.transform, new Vector3(0f, 0f, 0f), true, 5f, FxEffectPriority.Normal);
					yield return new WaitForSeconds(1f);
					BattleController.instance.comTeam.AddCharacter(characterObj);
				}
				else {
					Destroy(characterObj.gameObject);
				}
			}
		}
		yield return new WaitForSeconds (1f);
		ActionFinish();
	}

	void Pre_RaidBoss_G_ground() {
		fsm.ChangeState("preattack3_start", false);

		_areaAttackPoint.Clear();

		GameDB.RaidBossSkill skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);
		int actionparam = Convert.ToInt32(skill.parameter[0]);
		if (actionparam > 0)
		{
			GameDB.ActionImplInfo actionImplInfo = _GetBossActionImplInfo(actionparam);
			GameDB.CharacterActionInfo charaterActionInfo = actionImplInfo.@base;

			GameObject seqPref = (GameObject)Resources.Load("Prefabs/EffectsFx/RaidBoss_Trajectory_Line");

			GameObject attackAreaObject = (GameObject)Resources.Load("Prefabs/Missile/" + actionImplInfo.effect.effect_prefab);
			float radius = attackAreaObject.GetComponent<SphereCollider>().radius * attackAreaObject.transform.localScale.x;

			float height = seqPref.transform.Find("01").GetComponent<tk2dSprite>().GetBounds().max.y;
			float scale = radius / (height);

			for (int i = 0; i < charaterActionInfo.fire_count; ++i) {
				GameObject sequence = CommonTools.AddChild(this.gameObject, seqPref, false);

				var angle = BattleHelper.GetRangeAttackAngle(i, charaterActionInfo.fire_count, charaterActionInfo.fire_angle);
				var angledegree = BattleHelper.GetRangeAttackAngleDegree(i, charaterActionInfo.fire_count, charaterActionInfo.fire_angle);

				for (int j = 0; j < 8; ++j) {
					if ((arrowtbl[j].startangle1 <= angledegree && arrowtbl[j].endangle1 >= angledegree) || (arrowtbl[j].startangle2 <= angledegree && arrowtbl[j].endangle2 >= angledegree)) {										
						tk2dSprite spr = sequence.transform.Find("02").GetComponent<tk2dSprite>();
						spr.spriteId = spr.GetSpriteIdByName(arrowtbl[j].sprname);
						
						tk2dTweenScale tws = (tk2dTweenScale)spr.GetComponent<tk2dTweenScale>();
						tws.to = new Vector3(tws.to.x * (arrowtbl[j].inverse ? -1 : 1), tws.to.y, tws.to.z);
						tws.from = new Vector3(tws.from.x * (arrowtbl[j].inverse ? -1 : 1), tws.from.y, tws.from.z);

						sequence.name = "RaidBoss_Trajectory_Line" + i;
						break;
					}
				}
					
				var localscale = sequence.transform.localScale;
				sequence.transform.localScale = new Vector3(localscale.x, scale, localscale.z);

				Vector3 dir = new Vector3(attackDir.x, attackDir.y, 0);
				
				sequence.layer = LayerMask.NameToLayer("Default");
				sequence.transform.position = dummyCharacter.gameObject.transform.position + angle * dir * 300;
				sequence.transform.rotation = angle;
				
				sequence.transform.localPosition = new Vector3(sequence.transform.localPosition.x, sequence.transform.localPosition.y, 1000f);

				_areaAttackPoint.Add(sequence);
			}
		}
	}

	void RaidBoss_G_ground() {
		fsm.ChangeState("attack3", false);
	}

	void Attack_RaidBoss_G_ground() {
		StartCoroutine(DoBreakLand());
	}

	public IEnumerator DoBreakLand() { 
		EffectLandToHandBone();	
		GameDB.RaidBossSkill skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);
		int actionparam = skill.parameter[0];
		if (actionparam > 0)
		{
			CharacterActionBase characterAction = GetAction(actionparam);
			Vector2 dir = Vector2.zero;
			dir.x = 1f;
			characterAction.DoAction(dummyCharacter, null, dir);
			ClearAllAttackPoint();
		}
		yield return new WaitForSeconds (1f);
		ActionFinish();
	}

	void Pre_RaidBoss_G_snowball() {
		fsm.ChangeState("preattack4_start", false);

		GameDB.RaidBossSkill skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);
		GameDB.ActionImplInfo actionImplInfo = _GetBossActionImplInfo(skill.parameter[0]);

		GameDB.CharacterActionInfo charaterActionInfo = actionImplInfo.@base;
		SelectAreaAttackPoint(charaterActionInfo.shoot_range_angle, charaterActionInfo.shoot_range, charaterActionInfo.shoot_range_min, charaterActionInfo.shoot_num, charaterActionInfo.range);
	}

	void RaidBoss_G_snowball() {
		fsm.ChangeState("attack4", false);
	}

	void Attack_RaidBoss_G_snowball() {
		BattleController.instance.battleCamera.PlayShake(cameraShakeTime, cameraShakeX, cameraShakeSpeed, true);
		StartCoroutine(DoThrowSnow());
	}

	public IEnumerator DoThrowSnow() {
		EffectLandToHandBone();
		yield return new WaitForSeconds(1f);
		GameDB.RaidBossSkill skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);
		CharacterActionBase characterAction = GetAction(skill.parameter[0]);

		Vector3 backup = dummyCharacter.transform.position;
		foreach (GameObject o in _areaAttackPoint) {
			Vector2 dir = o.transform.position;
			dummyCharacter.transform.position = o.transform.position;
			characterAction.DoAction(dummyCharacter, null, dir);
			
			
			List<Character> oppCharacters = new List<Character>(BattleController.instance.userTeam.characters.Values);
			foreach (Character character in oppCharacters) {
				
				if (UnityEngine.Random.Range(0, 100) <= skill.target) {
					// 디버프 걸기
					Vector3 distVector = character.centerPos - dummyCharacter.transform.position;
					float characterRadius = character.GetComponent<SphereCollider>().radius;
					if (Mathf.Abs(distVector.magnitude) - characterRadius < characterAction.range) {
						Buff stoneBuff = new Buff(BuffType.Sturn, 0, skill.turn, TeamSide.ComTeam, null, null);
						character.AttachBuff(stoneBuff, true, true);
					}
				}
			}
		}
		dummyCharacter.transform.position = backup;
		yield return new WaitForSeconds (1f);
		ActionFinish();
		ClearAllAttackPoint();
	}

	void Pre_RaidBoss_G_jump() {
		fsm.ChangeState("preattack5_start", false);
	}

	void RaidBoss_G_jump() {
		fsm.ChangeState("attack5", false);

		jumpcameraPivot.transform.localPosition = transform.Find("boss_model").gameObject.transform.position;
		jumpcameraPivot.transform.localPosition = new Vector3(jumpcameraPivot.transform.localPosition.x + 2300f, jumpcameraPivot.transform.localPosition.y + 1000f, jumpcameraPivot.transform.localPosition.z);
		BattleController.instance.battleCamera.ChaseTransform(jumpcameraPivot.transform, false);
	}

	void Attack_RaidBoss_G_jump() {
		EffectLand();
		StartCoroutine(DoJumpAttack());
	}

	public IEnumerator DoJumpAttack() {
		GameDB.RaidBossSkill skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);

		List<Character> oppCharacters = new List<Character>(BattleController.instance.userTeam.characters.Values);
		foreach (Character character in oppCharacters) {
			if (UnityEngine.Random.Range(0, 100) <= skill.target) {
				AttackInfo attackInfo = new AttackInfo();
				character.Damage(null, AttackType.AttackType_Collision, skill.parameter[0], attackInfo);

				float shiftpower = skill.parameter[1];
				character.MoveByForceSilence(new Vector2(bossSpawnSlot.attackDir.x, 0), shiftpower);
			}
		}

		yield return new WaitForSeconds(cameraShakeTime);
		ActionFinish();
	}

	void Pre_RaidBoss_G_blizzard() {
		fsm.ChangeState("preattack6_start", false);
	}

	void RaidBoss_G_blizzard() {
		fsm.ChangeState("attack6", false);
	}

	void Attack_RaidBoss_G_blizzard() {
		StartCoroutine(DoBlizzard());
	}

	public IEnumerator DoBlizzard() {
		CameraFade.StartAlphaFade(Color.white, false, 1f, true);
		yield return new WaitForSeconds(0.5f);
		CameraFade.StartAlphaFade(Color.white, true, 1f, false);

		if (stromeffect == null) {
			stromeffect = (GameObject)Instantiate(Resources.Load("Prefabs/Common/StormEffectPrefab"));
			StormObj strome = stromeffect.GetComponent<StormObj>();
			strome.Initialize(selectedAttackSkill);
			strome.stormFinishDelegate = StormFinishDelegate;

			BattleController.instance.battleCamera.ChaseTransform(stromeffect.transform, false);
		}
		yield return new WaitForSeconds(1f);
	}

	void Pre_RaidBoss_G_snowslide() {
		fsm.ChangeState("preattack7_start", false);
	}

	void RaidBoss_G_snowslide() {
		fsm.ChangeState("attack7", false);
	}

	void Attack_RaidBoss_G_snowslide() {
		EffectLand();

		StartCoroutine(DoAvalanche());
	}

	public IEnumerator DoAvalanche() {
		GameDB.RaidBossSkill skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);
		SoundManager.Inst.Play(BattleController.instance.soundClips.leaderskillMeteo);
		Rect screenRect = BattleController.instance.battleCamera.camera.pixelRect;
		for (int i = 0; i < 16; ++i) {
			float randomX = UnityEngine.Random.Range(screenRect.xMin + screenRect.width * 0.1f, screenRect.xMax - screenRect.width * 0.1f);
			float randomY = UnityEngine.Random.Range(screenRect.yMin + screenRect.height * 0.1f, screenRect.yMax - screenRect.height * 0.1f);

			Vector3 position = BattleController.instance.battleCamera.camera.ScreenToWorldPoint(new Vector3(randomX, randomY, 0));
			position.z += 1000;

			EffectManager.PlayFxEffect("FX_Raidboss_SnowBomb", position, true, false);

			BattleController.instance.battleCamera.PlayShake(cameraShakeTime, cameraShakeX, cameraShakeSpeed, true);
			float randomDelay = UnityEngine.Random.Range(0.1f, 0.3f);
			yield return new WaitForSeconds(randomDelay);
		}

		List<Character> oppCharacters = new List<Character>(BattleController.instance.userTeam.characters.Values);
		foreach (Character character in oppCharacters) {
			if (UnityEngine.Random.Range(0, 100) <= skill.target) {
				int damage = skill.parameter[0];

				AttackInfo attackInfo = new AttackInfo();
				character.Damage(null, AttackType.AttackType_MapObjectMissile, damage, attackInfo);
			}
		}
		yield return new WaitForSeconds (1f);
		ActionFinish();
	}

	void Pre_RaidBoss_wait() {
		fsm.ChangeState("idle", false);
	}

	void RaidBoss_wait() {
		ActionFinish();
	}

	void EffectLand() {
		float shaketime = 1.5f;
		float shakedamper = 200f;
		int speed = cameraShakeSpeed;
		BattleController.instance.battleCamera.PlayShake(shaketime, shakedamper, speed, true);

		float basez = BattleController.instance.battleCamera3D.transform.position.z;

		Vector3 bonePos = (Vector3)transform.Find("shadow_plane").position;
		bonePos.z = basez + 1000;

		GameObject stoneEffect = EffectManager.PlayFxEffect("FX_Raidboss_SnowCreash", transform, new Vector3(0f, 0f, 0f), true, 5f, FxEffectPriority.Normal);
		stoneEffect.transform.position = bonePos;
		
		CommonTools.ChangeLayersRecursively( stoneEffect.transform, "3DObject" );
	}

	void StormFinishDelegate() {
		Destroy(stromeffect);

		stromeffect = null;

		ActionFinish();
	}

	void EffectLandToHandBone() {
		float shaketime = 1.5f;
		float shakedamper = 100f;
		int speed = cameraShakeSpeed;
		BattleController.instance.battleCamera.PlayShake(shaketime, shakedamper, speed, true);
		
		float basez = BattleController.instance.battleCamera3D.transform.position.z;
		string handbonepath = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand";
		Vector3 bonePos = GetBonePosition(handbonepath);
		bonePos.z = basez + 1000;
		
		GameObject stoneEffect = EffectManager.PlayFxEffect("FX_Raidboss_SnowCreash", transform, new Vector3(0f, 0f, 0f), true, 5f, FxEffectPriority.Normal);
		stoneEffect.transform.position = bonePos;
		
		CommonTools.ChangeLayersRecursively( stoneEffect.transform, "3DObject" );
	}
	private struct RaidbossSkill {
		public int low;
		public int high;
		public int skill_id;
	}
}
