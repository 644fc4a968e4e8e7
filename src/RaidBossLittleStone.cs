/*
 * Runs a raid boss in a turn-based battle: Start builds its materials, effects and an FSM of
 * animation states, and each turn a skill is chosen by a weighted roll over a pattern table from
 * GameDB. A chosen skill runs as a chain of methods named by the skill record and called by
 * reflection. CalcNextAttack calls the prefunction (Pre_*), which enters a preattack state and may
 * place markers. Action later starts DoAction, which calls the function (RaidBoss_*) to enter the
 * attack state, and that animation's "attack" event calls the attackfunction (Attack_*), which
 * starts the effect coroutine. The coroutine ends the turn through ActionFinish, or for the
 * blizzard through the storm's finish callback. Every stage reads selectedAttackSkill, SetDamage
 * queues pattern escalation that OnTurnEnd applies, and Update applies the state change held in
 * nextChangeState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Random = UnityEngine.Random;

public class RaidBossLittleStone : BigBoss
{
    /// <summary>
    /// Camera shake used by the snowball, jump and avalanche attacks; the jump coroutine also waits
    /// cameraShakeTime before ending the turn, so the turn ends after the shake.
    /// </summary>
    private const float cameraShakeTime = 2.5f;
    private const float cameraShakeX = 120f;
    private const int cameraShakeSpeed = 70;

    /// <summary>
    /// Set by Die so that a later hit at zero HP does not run Die again.
    /// </summary>
    private bool deadboss;
    private GameObject shadowObj;
    /// <summary>
    /// Separate model with its own animation; ActionDead hides boss_model and shows this one.
    /// </summary>
    private GameObject deadModel;
    private Animation deadModelAnimation;
    private AniEventListener deadanievent;
    /// <summary>
    /// Fixed once in Start from the HP ratio; while true, Update spawns sand effects at random
    /// bones whenever the FSM is idle.
    /// </summary>
    private bool exhaust;
    /// <summary>
    /// Random interval between sand effects, compared with exhaustTime, which counts up from the
    /// last effect; both start at 0, so the first effect fires on the second idle frame.
    /// </summary>
    private float exhaustEndTime;
    private float exhaustTime;
    /// <summary>
    /// Parentless object created in Start; the jump attack moves it and makes the camera chase it.
    /// </summary>
    private GameObject jumpcameraPivot;
    /// <summary>
    /// A state change that Update applies on its next frame and then clears. It is set by the
    /// "attack_end" event and the "ChangeState" action. While it holds "idle", SetDamage does not
    /// switch to the damage state.
    /// </summary>
    private string nextChangeState = string.Empty;
    private string neckbone = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck";

    /// <summary>
    /// Bone paths used as spawn points for sand effects; index 2 also anchors the blind attack's
    /// shine and light.
    /// </summary>
    private string[] exhaustpoint = new string[5]
    {
        "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 L Thigh/Bip001 L Calf/Dummy_LightPoint05",
        "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Dummy_LightPoint04",
        "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Dummy_LightPoint03",
        "Bip001/Bip001 Pelvis/Bip001 Spine/Dummy_LightPoint02",
        "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Dummy_LightPoint01"
    };


    /// <summary>
    /// Skill id read by every attack stage; it stays -1 until CalcNextAttack matches a range, and
    /// Action skips the skill while it is -1.
    /// </summary>
    private int selectedAttackSkill = -1;
    /// <summary>
    /// Created by the "preblind" animation event and destroyed by DoBlindAttack once the white fade
    /// covers the screen.
    /// </summary>
    private GameObject shineeffect;
    /// <summary>
    /// Non-null while a storm is running; DoBlizzard creates a storm only when this is null, and
    /// StormFinishDelegate clears it.
    /// </summary>
    private GameObject stromeffect;
    /// <summary>
    /// Both blizzard objects start switched off and are toggled by the start_blizzard and
    /// stop_blizzard animation events.
    /// </summary>
    private GameObject blizzardEffectObj;
    private ParticleEmitter blizzardEffect;

    private void Awake()
    {
        base.Awake();
    }

    private void Start()
    {
        base.Start();

        // Raises the battle camera's zoom-out limit for this boss.
        BattleController.instance.battleCamera.maxZoomOut = 2000;

        deadModel = transform.Find("boss_model_dead").gameObject;
        // Turns the dead model to the spawn slot's rotation so that the model swap on death keeps
        // the boss facing the same way.
        if ((bool)bossSpawnSlot)
        {
            deadModel.transform.rotation = Quaternion.Euler(bossSpawnSlot.rotation);
        }


        deadModelAnimation = deadModel.GetComponentInChildren<Animation>();

        // The dead model has its own event listener; Init hands it this boss.
        deadanievent = transform.Find("boss_model_dead")
            .GetComponentInChildren<AniEventListener>();
        deadanievent.Init(this);
        deadModel.SetActive(false);

        // Takes the material instances of the two body meshes. Each shader is reassigned to
        // whatever Shader.Find returns for its own name.
        var material =
            transform.Find("boss_model/Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/stonegolem002")
                .GetComponentInChildren<SkinnedMeshRenderer>().material;
        var material2 =
            transform.Find("boss_model/Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Cylinder002")
                .GetComponentInChildren<MeshRenderer>().material;
        material2.shader = Shader.Find(material2.shader.name);

        material.shader = Shader.Find(material.shader.name);

        // List order matters: index 0 is the Cylinder002 material and index 1 the stonegolem002
        // material. SetDamage flashes index 0 for boss_parts_1 and index 1 for parts 2 and 3. The
        // loop reads indexes 0 and 1, so it relies on these being the first two entries.
        _materiallist.Add(material2);
        _materiallist.Add(material);
        for (var index = 0; index < 2; ++index)
        {
            var damagefx = new Damagefx();
            damagefx.Init(_materiallist[index]);
            _damagefxlist.Add(damagefx);
        }

        // Percent of max HP, truncated to an int. For example, 300 of 1000 gives 30, so exhaust is
        // on; 301 gives 30.1, which truncates to 30 and still counts.
        var num = (int) (currentHp / (double) UserDB.instance.bossRaidInfo.boss_max_hp * 100.0);
        exhaust = num <= 30;



        // The second and third arguments come back to OnActionState as func and funcparam. The
        // fifth names EndDramatic on appear2 and ActionFinish on dead, and OnActionState handles
        // both of those names.
        fsm.AddState("appear",
            "SetAnimation", "appear",
            string.Empty, string.Empty, string.Empty, string.Empty);
        fsm.AddState("appear2",
            "ChangeAnimation", "appear2",
            string.Empty, string.Empty, "EndDramatic", string.Empty);
        fsm.AddState("idle",
            "ChangeAnimation", "idle",
            string.Empty, string.Empty, string.Empty, string.Empty);


        // Each attack has a preattackN_start state that only plays idle, entered by its Pre_*
        // method, and an attackN state entered by its RaidBoss_* method; attack3 and attack6 share
        // the storm animation.
        fsm.AddState("preattack1_start",
            "ChangeAnimation", "idle",
            string.Empty, string.Empty, string.Empty, string.Empty);
        fsm.AddState("attack1",
            "ChangeAnimation", "roar2",
            string.Empty, string.Empty, string.Empty, string.Empty);

        fsm.AddState("preattack2_start",
            "ChangeAnimation", "idle",
            string.Empty, string.Empty, string.Empty, string.Empty);
        fsm.AddState("attack2",
            "ChangeAnimation", "roar",
            string.Empty, string.Empty, string.Empty, string.Empty);

        fsm.AddState("preattack3_start",
            "ChangeAnimation", "idle",
            string.Empty, string.Empty, string.Empty, string.Empty);
        fsm.AddState("attack3",
            "ChangeAnimation", "storm",
            string.Empty, string.Empty, string.Empty, string.Empty);

        fsm.AddState("preattack4_start",
            "ChangeAnimation", "idle",
            string.Empty, string.Empty, string.Empty, string.Empty);
        fsm.AddState("attack4",
            "ChangeAnimation", "snow",
            string.Empty, string.Empty, string.Empty, string.Empty);

        fsm.AddState("preattack5_start",
            "ChangeAnimation", "idle",
            string.Empty, string.Empty, string.Empty, string.Empty);
        fsm.AddState("attack5",
            "ChangeAnimation", "jumpattack",
            string.Empty, string.Empty, string.Empty, string.Empty);

        fsm.AddState("preattack6_start",
            "ChangeAnimation", "idle",
            string.Empty, string.Empty, string.Empty, string.Empty);
        fsm.AddState("attack6",
            "ChangeAnimation", "storm",
            string.Empty, string.Empty, string.Empty, string.Empty);

        fsm.AddState("preattack7_start",
            "ChangeAnimation", "idle",
            string.Empty, string.Empty, string.Empty, string.Empty);
        fsm.AddState("attack7",
            "ChangeAnimation", "stamp",
            string.Empty, string.Empty, string.Empty, string.Empty);

        fsm.AddState("damage",
            "ChangeAnimation", "damage",
            string.Empty, string.Empty, string.Empty, string.Empty);

        fsm.AddState("dead",
            "ActionDead", string.Empty,
            string.Empty, string.Empty, "ActionFinish", string.Empty);

        fsm.ChangeState("appear");

        ResetShader();

        dummyCharacter.SetPower(Bossinfo.power_1[0]);

        shadowObj = gameObject.transform.Find("shadow_plane").gameObject;


        BGMPlayer.PlayBGM("bgm_raidboss_intro");

        // Left unparented, so its localPosition is a world position.
        jumpcameraPivot = new GameObject();

        blizzardEffectObj = transform.Find("S_ChargeEffect/S_ChargeEffect_01").gameObject;
        blizzardEffectObj.SetActive(false);
        var go = transform.Find("S_ChargeEffect/S_ChargeEffect_02").gameObject;
        blizzardEffect = go.GetComponent<ParticleEmitter>();
        blizzardEffect.emit = false;

        var maxone = gameObject.GetComponent<ParticleEmitter>();
    }

    public override void OnTurnStart()
    {
        // Re-arms ActionFinish so that it can end exactly one action this turn.
        action_finish = false;
    }

    public override void OnTurnEnd()
    {
        // Escalation by turn count runs only if SetDamage queued nothing. Pattern 1 moves on once
        // bossTurn reaches 2 at turn end, and pattern 2 once it reaches 3. bossTurn rises once per
        // Action, so two actions in pattern 1 trigger the change.
        if (nextAI == AiPattern.AI_Pattern_None)
        {
            if (currentAI == AiPattern.AI_Pattern_1 && bossTurn == 2)
                nextAI = AiPattern.AI_Pattern_2;
            if (currentAI == AiPattern.AI_Pattern_2 && bossTurn == 3)
                nextAI = AiPattern.AI_Pattern_3;
        }

        // A pattern change restarts the turn count and drops leftover area markers before the next
        // skill is chosen.
        if (nextAI != AiPattern.AI_Pattern_None)
        {
            currentAI = nextAI;
            nextAI = AiPattern.AI_Pattern_None;
            bossTurn = 0;
            ClearAllAttackPoint();
            OnChangePattern();
        }

        // Chooses the next skill at the end of the turn so that its Pre_* telegraph shows during
        // the player's turn.
        CalcNextAttack();
    }

    public override void OnChangePattern()
    {
    }

    public IEnumerator DoAction()
    {
        var skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);
        PlaySkillNameEffect(skill.name, skill.description);

        // Gives the skill name display 1.8 seconds before the attack state starts.
        yield return new WaitForSeconds(1.8f);

        InvokeFunction(skill.function, string.Empty);

        BattleController.instance.battleCamera.PlayCameraOnlyZoomOut(0.8f, 0.3f);
    }

    public override void Action()
    {
        if (selectedAttackSkill != -1)
        {
            StartCoroutine(DoAction());
        }


        // Counts the turn even when no skill was selected.
        bossTurn++;
    }

    private void AfterAction()
    {
    }

    public override void SetDamage(int damage, string partsname)
    {
        // HP is clamped at zero rather than going negative.
        currentHp = currentHp - damage > 0L ? currentHp - damage : 0L;

        // Escalation rests on the running raw damage total, tested before this hit is added. In
        // pattern 1, going from below 50000 to 50000–99999 queues pattern 2, and going from below
        // 50000 to 100000 or more queues pattern 3. For example, 45000 plus 8000 gives 53000,
        // which queues pattern 2. In pattern 2, crossing 100000 queues pattern 3. Nothing changes
        // until OnTurnEnd.
        if (currentAI == AiPattern.AI_Pattern_1)
        {
            if (UserDB.instance.totalRawRaidDamage < 50000 &&
                UserDB.instance.totalRawRaidDamage + damage >= 50000 &&
                UserDB.instance.totalRawRaidDamage + damage < 100000)
                nextAI = AiPattern.AI_Pattern_2;
            else if (UserDB.instance.totalRawRaidDamage < 50000 && UserDB.instance.totalRawRaidDamage + damage >= 100000)
                nextAI = AiPattern.AI_Pattern_3;
        }
        else if (currentAI == AiPattern.AI_Pattern_2 &&
                 UserDB.instance.totalRawRaidDamage < 100000 && UserDB.instance.totalRawRaidDamage + damage >= 100000)
            nextAI = AiPattern.AI_Pattern_3;

        UserDB.instance.totalRawRaidDamage += damage;

        if (partsname == "boss_parts_1")
        {
            _damagefxlist[0].SetStart();
        }
        else if (partsname == "boss_parts_2" || partsname == "boss_parts_3")
        {
            _damagefxlist[1].SetStart();
       }
        
        BattleController.instance.SendMessage("OnActorDamaged", this);


        // A hit that brings HP to zero kills the boss instead of playing the damage animation.
        if (currentHp == 0 && deadboss == false)
        {
            Die();
        }
        else if (currentHp > 0 && nextChangeState != "idle")
        {
            fsm.ChangeState("damage");
        }

        
    }

    public void Die()
    {
        fsm.ChangeState("dead");

        BattleController.instance.SendMessage("NotifyActorDie", this);
        BattleController.instance.CheckGameEnd();

        // Set only after the battle controller has been told of the death and has checked for game
        // end.
        deadboss = true;
    }

    private void Update()
    {
        // Clicking during the intro skips it: the black background goes, the boss idles and the
        // battle starts. The return skips the rest of this frame.
        if (Input.GetMouseButtonDown(0) && bossdramatic)
        {
            BattleController.instance.battleCamera.blackBG.SetActive(false);

            bossdramatic = false;
            fsm.ChangeState("idle");
            BattleController.instance.StartGame();
            return;
        }

        if (exhaust && fsm.currentstate == "idle")
        {
            // Each time the counter passes the random interval, one sand effect plays at a random
            // bone and a new 0.3–1.5 second interval is rolled.
            if (exhaustEndTime < exhaustTime)
            {
                exhaustEndTime = Random.Range(0.3f, 1.5f);
                var index = Random.Range(0, exhaustpoint.Length);

                PlayEffectAtBone("S_SandEffect", exhaustpoint[index]);
                exhaustTime = 0.0f;
            }

            exhaustTime += Time.deltaTime;
        }


        // Changes requested from animation events and state actions are applied here, one frame
        // later.
        if (nextChangeState != string.Empty)
        {
            CommonTools.Log(string.Format("nextChangeState : {0}", nextChangeState));
            fsm.ChangeState(nextChangeState);
            nextChangeState = string.Empty;
        }


        using (var enumerator = _damagefxlist.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                var current = enumerator.Current;
                current.Update(Time.deltaTime);
            }
        }


        // Scales the shadow with the pelvis height above 200. The factor is 1 + (y − 200) / 8200 ×
        // 0.8. For example, y = 4300 gives 1.4, or a scale of 4200 × 2800. The shadow follows the
        // bone on x only.
        if (shadowObj != null)
        {
            var num1 = 8200f;
            var bonePosition = GetBonePosition("Bip001");
            var num2 = bonePosition.y - 200.0 >= 0.0 ? bonePosition.y - 200f : 0.0f;
            var num3 = (float) (1.0 + num2 / (double) num1 * 0.800000011920929);
            var vector3 = new Vector3(3000f, 2000f, 1f) * num3;
            shadowObj.transform.localScale = vector3;
            shadowObj.transform.position = new Vector3(bonePosition.x, shadowObj.transform.position.y,
                shadowObj.transform.position.z);
        }
    }

    /// <summary>
    /// With no parameter, MonoBehaviour.Invoke finds the method by name on this component, private
    /// ones included, which is how the Pre_*, RaidBoss_* and Attack_* methods are reached. With a
    /// parameter, GetMethod finds only public methods; when it finds none, the call throws, and the
    /// catch logs the names.
    /// </summary>
    private void InvokeFunction(string functionString, string paramString)
    {
        if (string.IsNullOrEmpty(functionString)) return;

        try
        {
            if (string.IsNullOrEmpty(paramString))
            {
                Invoke(functionString, 0f);
            }

            else
            {
                var method = GetType().GetMethod(functionString);
                method.Invoke(this, new object[] {paramString});
            }
        }
        catch
        {
            CommonTools.LogError("함수 호출 실패 : functionName/paramString = " + functionString + "/" +
                                 paramString);
        }
    }

    /// <summary>
    /// Zooms in and follows the boss, then after half a second starts the appear state, whose
    /// events lead to appear2 and then to EndDramatic.
    /// </summary>
    public override IEnumerator DramaticIntroAction()
    {
        BattleController.instance.battleCamera.PlayCameraZoom(1f, 0.3f);

        ChaseCamera();

        yield return new WaitForSeconds(0.5f);

        fsm.ChangeState("appear");
    }

    private void ActionFinish()
    {
        // Only the first call in a turn has effect. The team controller is told the action ended
        // only while the game is still running, but the zoom is restored either way.
        if (action_finish == false)
        {
            if (BattleController.instance.isEndGame == false)
                BattleController.instance.comTeam.teamController.ChangeState(TeamController.ControlState
                    .CharacterActionEnd);
            action_finish = true;

            BattleController.instance.battleCamera.PlaySavedCameraSizeZoom(0.3f);
        }
    }

    /// <summary>
    /// Reached from the "attack" animation event, so the skill's effect is timed to the animation.
    /// </summary>
    private void ActionAttack()
    {
        var skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);
        InvokeFunction(skill.attackfunction, string.Empty);
    }

    private void CalcNextAttack()
    {
        // The roll is 0..99. Example: probabilities 40/30/30 give the ranges [0,40), [40,70) and [70,100).
        var randomvalue = Random.Range(0, 100);

        var attackRange = new List<RaidbossSkill>();
        var patternname = string.Empty;

        if (currentAI == AiPattern.AI_Pattern_1)
            patternname = "normal";
        else if (currentAI == AiPattern.AI_Pattern_2)
            patternname = "burning";
        else if (currentAI == AiPattern.AI_Pattern_3)
            patternname = "crazy";

        // The pattern is looked up for the turn about to be played, bossTurn + 1, under the name
        // for the current AI.
        var pattern = GameDB.instance.GetRaidBossPattern(bossId, patternname, bossTurn + 1);

        var low = 0;

        // The table holds up to 11 skills, and the first id of -1 ends it. Each skill gets a
        // half-open range stacked on the previous one, so the ranges follow each other without
        // gaps.
        for (var i = 0; i < 11; i++)
        {
            if (pattern.skill_id[i] == -1) break;

            var range = new RaidbossSkill();
            range.low = low;
            low += pattern.skill_probability[i];
            range.high = low;
            range.skill_id = pattern.skill_id[i];

            attackRange.Add(range);
        }

        // A roll at or above the sum of probabilities matches no range and leaves
        // selectedAttackSkill as it was.
        foreach (var skillpattern in attackRange)
        {
            if (skillpattern.low <= randomvalue && skillpattern.high > randomvalue)
            {
                selectedAttackSkill = skillpattern.skill_id;
                break;
            }
        }


        // Calls the Pre_* method at once, so the wind-up state and any markers appear as soon as
        // the skill is picked.
        var skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);
        InvokeFunction(skill.prefunction, string.Empty);
    }

    public override void OnPlayGame()
    {
        // First selection when the battle starts; later ones come from OnTurnEnd.
        CalcNextAttack();
    }

    public override void DoAnimationEvent(string param)
    {
    
        if (param == "preblind")
        {
            Pre_Attack_RaidBoss_G_blind();
        }
        else if (param == "start_blizzard")
        {
            blizzardEffectObj.SetActive(true);
            blizzardEffect.emit = true;
        }
        else if (param == "stop_blizzard")
        {
            blizzardEffectObj.SetActive(false);
            blizzardEffect.emit = false;
        }
        else if (param == "attack")
        {
            ActionAttack();
        }
        else if (param == "attack_end")
        {
            // Deferred through Update instead of changed here.
            nextChangeState = "idle";
        }
        else if (param == "dead_down")
        {
        }
        else if (param == "end_damage")
        {
            fsm.ChangeState("idle");
        }
        else if (param == "end")
        {
            // Passes the end of a clip to the FSM, which can then call the state's end function,
            // such as EndDramatic or ActionFinish.
            fsm.OnEndAniEvent();
        }
        else if (param == "appear_land")
        {
            EffectLand();
        }
        else if (param == "end_appear1")
        {
            // The appear clip chains into appear2 through this event.
            fsm.ChangeState("appear2");
        }
        else if (param == "Dramatic_Roar")
        {
            PlayEffectAtBone("S_RoarEffect", neckbone);
        }
    }

    public override void DoAnimationSound(string param)
    {
        SoundManager.Inst.Play(param);
    }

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
            bossdramatic = true;

            // bossdramatic is set just above, so this branch always runs: the boss idles and the
            // boss-coming display is shown.
            if (bossdramatic)
            {
                bossdramatic = false;
                fsm.ChangeState("idle");
                BattleController.instance.ShowBossComming(Bossinfo);
            }
        }

        else if (func == "ActionDead")
        {
            // Swaps the live model for the dead one and plays its "dead" clip.
            var boss = transform.Find("boss_model").gameObject;
            boss.SetActive(false);
            deadModel.SetActive(true);
            deadModelAnimation.Play("dead");
        }
    }

    #region R_Boss_G_Blind

    private void Pre_RaidBoss_G_blind()
    {
        fsm.ChangeState("preattack1_start");
    }

    /// <summary>
    /// Called through DoAction after the skill name has shown.
    /// </summary>
    private void RaidBoss_G_blind()
    {
        fsm.ChangeState("attack1");
    }

    private void Attack_RaidBoss_G_blind()
    {
        PlayEffectAtBone("D_Light", exhaustpoint[2]);

        StartCoroutine(DoBlindAttack());
    }

    private void Pre_Attack_RaidBoss_G_blind()
    {
        shineeffect = PlayEffectAtBone("S_ShineEffect", exhaustpoint[2], true, false);
    }

    /// <summary>
    /// Skill fields: turn is the buff duration, target the hit chance and parameter[0] the power
    /// value. The roll is 0–99 and passes when it is at most target, so a target of 30 hits on 31
    /// of 100 rolls. The white fade hides the shine's removal.
    /// </summary>
    public IEnumerator DoBlindAttack()
    {
        var skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);
        var turn = skill.turn;
        var probabilty = skill.target;
        var param = skill.parameter[0];


        CameraFade.StartAlphaFade(Color.white, false, 1.0f);

        yield return new WaitForSeconds(0.5f);

        Destroy(shineeffect);

        CameraFade.StartAlphaFade(Color.white, true, 1.0f, false);

        // Copies the team's values into a list before applying buffs.
        var oppCharacters = new List<Character>((IEnumerable<Character>)BattleController.instance.userTeam.characters.Values);
        foreach (var character in oppCharacters)
        {
            if (Random.Range(0, 100) <= probabilty)
            {
                character.AttachBuff(new Buff(BuffType.Power, param, turn, TeamSide.ComTeam), true);
            }
        }

        yield return new WaitForSeconds(1f);

        ActionFinish();
    }

    #endregion

    #region R_Boss_G_Golem

    private void Pre_RaidBoss_G_spawn_golem()
    {
        fsm.ChangeState("preattack2_start");
    }


    private void RaidBoss_G_golem()
    {
        fsm.ChangeState("attack2");
    }

    private void Attack_RaidBoss_G_golem()
    {
        BattleController.instance.battleCamera.PlayShake(1.25f, 80f, 40, false);
        PlayEffectAtBone("S_RoarEffect", neckbone);

        StartCoroutine(DoSummonGolem());
    }

    /// <summary>
    /// Parameters: 0 is the AI character id, 1 and 2 bound the spawn roll, and 3 caps the enemy
    /// team size.
    /// </summary>
    public IEnumerator DoSummonGolem()
    {
        var skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);
        var aiCharacterId = skill.parameter[0];
        var spawnmin = skill.parameter[1];
        var spawnmax = skill.parameter[2];
        var maxenemynum = skill.parameter[3];

        var charaterlist = new List<Character>((IEnumerable<Character>)BattleController.instance.comTeam.characters.Values);

        var spawnnum = Random.Range(spawnmin, spawnmax);

        // Trims the spawn count to fit the cap. For example, 3 enemies, a roll of 4 and a cap of 5
        // leave 2 spawns.
        if (charaterlist.Count + spawnnum > maxenemynum)
        {
            spawnnum = maxenemynum - charaterlist.Count;
        }

        if (spawnnum > 0)
        {
            var slotpos = new List<Vector3>((IEnumerable<Vector3>)BattleController.instance.spawnSlotManager.GetSpawnSlot());

            for (var i = 0; i < spawnnum; i++)
            {
        
                var aiCharacterInfo = GameDB.instance.GetAICharacter(aiCharacterId);
                var characterInfo = GameDB.instance.GetCharacterInfo(aiCharacterInfo.characterID);
                var prefab = AssetBundleManager.instance.LoadCharacterAsset(characterInfo.GetCharacterPrefabName(aiCharacterInfo.strengthGrade));
                var gameObj1 = Instantiate(prefab) as GameObject;
                var characterObj = gameObj1.AddComponent<Character>();
                characterObj.Initialize(aiCharacterInfo);

                var r = Random.Range(0, slotpos.Count);

                var prechoosepos = slotpos[r];

                // Tries up to five random slots. A zero vector from the collision check rejects
                // the slot. Any other result places the character there, less its collider center,
                // and removes the slot so that it is not reused. The test radius is half the
                // collider width times 1.2.
                var tcount = 5;
                while (tcount > 0)
                {
                    var col = characterObj.GetComponent<SphereCollider>();
                    var retvec = BattleController.instance.comTeam.CheckCollisionAllObjects(
                        -1, prechoosepos, col.bounds.size.x / 2.0f * 1.2f);

                    if (retvec == Vector3.zero)
                    {
                        tcount--;
                        r = Random.Range(0, slotpos.Count);
                        prechoosepos = slotpos[r];
                    }
                    else
                    {
                        characterObj.transform.position = retvec - col.center;
                        slotpos.RemoveAt(r);
                        break;
                    }
                }

                // tcount is still above zero only when a slot was found; otherwise the new object
                // is destroyed. Each golem is shown for a second under the camera with a summon
                // effect before it joins the team.
                if (tcount > 0)
                {
                    characterObj.transform.localScale *= aiCharacterInfo.scale;

                    BattleController.instance.battleCamera.ChaseTransform(characterObj.transform);

                    EffectManager.PlayFxEffect("SummonsEffect", characterObj.transform, new Vector3(0, 0, 0), true);

                    yield return new WaitForSeconds(1f);

                    BattleController.instance.comTeam.AddCharacter(characterObj);
                }
                else
                {
                    Destroy(gameObj1);
                }
            }
        }

        yield return new WaitForSeconds(1f);

        ActionFinish();
    }

    #endregion

    #region R_Boss_G_GroundCrash

    private void Pre_RaidBoss_G_ground()
    {
        fsm.ChangeState("preattack3_start");

        // Clears the marker list before adding new ones; that list is shared with the snowball
        // attack and with ClearAllAttackPoint.
        _areaAttackPoint.Clear();

        var skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);
        var actionparam = Convert.ToInt32(skill.parameter[0]);
        if (actionparam > 0)
        {
            var actioninfo = _GetBossActionImplInfo(actionparam);
            var action = actioninfo.@base;


            var prefab = Resources.Load("Prefabs/EffectsFx/RaidBoss_Trajectory_Line") as GameObject;
            var missile = Resources.Load("Prefabs/Missile/" + actioninfo.effect.effect_prefab) as GameObject;

            var missileRadius = missile.GetComponent<SphereCollider>().radius * missile.transform.localScale.x;

            var b = prefab.transform.Find("01").GetComponent<tk2dSprite>().GetBounds().max;
            var propf = missileRadius / b.y;

            for (var index = 0; index < action.fire_count; ++index)
            {
                var go = CommonTools.AddChild(gameObject, prefab);
                var quaternion = BattleHelper.GetRangeAttackAngle(index, action.fire_count, action.fire_angle);

                var localScale = go.transform.localScale;
                go.transform.localScale = new Vector3(localScale.x, propf, localScale.z);

                var vector3 = new Vector3(attackDir.x, attackDir.y, 0);
                go.transform.position = dummyCharacter.gameObject.transform.position + quaternion * vector3 * 300;
                go.transform.rotation = quaternion;
                go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, 0);

                _areaAttackPoint.Add(go);
            }
        }
    }

    private void RaidBoss_G_ground()
    {
        fsm.ChangeState("attack3");
    }

    private void Attack_RaidBoss_G_ground()
    {
        StartCoroutine(DoBreakLand());
    }

    public IEnumerator DoBreakLand()
    {
        var skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);


        var actionparam = skill.parameter[0];
        if (actionparam > 0)
        {
            var action = GetAction(actionparam);

            var dir = Vector2.zero;
            dir.x = 1;
            action.DoAction(dummyCharacter, null, dir);

            ClearAllAttackPoint();
        }


        yield return new WaitForSeconds(1f);
        ActionFinish();
    }

    #endregion

    #region R_Boss_G_Snow

    /// <summary>
    /// Picks the target points from the action's shooting range values; DoThrowSnow fires at them
    /// later.
    /// </summary>
    private void Pre_RaidBoss_G_snowball()
    {
        fsm.ChangeState("preattack4_start");

        var skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);
        var actioninfo = _GetBossActionImplInfo(skill.parameter[0]);
        var action = actioninfo.@base;

        SelectAreaAttackPoint(action.shoot_range_angle, action.shoot_range, action.shoot_range_min, action.shoot_num,
            action.range);
    }


    private void RaidBoss_G_snowball()
    {
        fsm.ChangeState("attack4");
    }

    private void Attack_RaidBoss_G_snowball()
    {
        BattleController.instance.battleCamera.PlayShake(cameraShakeTime, cameraShakeX, cameraShakeSpeed);
        StartCoroutine(DoThrowSnow());
    }

    public IEnumerator DoThrowSnow()
    {
        yield return new WaitForSeconds(1f);

        var skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);
        var action = GetAction(skill.parameter[0]);
        var backup = dummyCharacter.transform.position;
        foreach (var areaattackpoint in _areaAttackPoint)
        {
            // The cast drops z, so the direction is the marker's x and y position.
            var dir = (Vector2) areaattackpoint.transform.position;
            dummyCharacter.transform.position = areaattackpoint.transform.position;

            action.DoAction(dummyCharacter, null, dir);

            var oppCharacters = new List<Character>((IEnumerable<Character>) BattleController.instance.userTeam.characters.Values);
            foreach (var character in oppCharacters)
            {
                if (Random.Range(0, 100) <= skill.target)
                {
                    var distVector = character.centerPos - dummyCharacter.transform.position;
                    var radius = character.GetComponent<SphereCollider>().radius;
                    if (Mathf.Abs(distVector.magnitude) - radius < action.range)
                    {
                        character.AttachBuff(new Buff(BuffType.Sturn, 0, skill.turn, TeamSide.ComTeam),
                            true);
                    }
                }
            }
        }

        dummyCharacter.transform.position = backup;

        yield return new WaitForSeconds(1f);

        // The turn ends before the markers are cleared.
        ActionFinish();

        ClearAllAttackPoint();
    }

    #endregion

    #region R_Boss_G_Jump

    private void Pre_RaidBoss_G_jump()
    {
        fsm.ChangeState("preattack5_start");
    }

    /// <summary>
    /// The camera pivot is set to the boss position offset by 2300 on x and 1000 on y, and the
    /// camera follows it during the jump.
    /// </summary>
    private void RaidBoss_G_jump()
    {
        fsm.ChangeState("attack5");

        jumpcameraPivot.transform.localPosition = transform.Find("boss_model").gameObject.transform.position;

        jumpcameraPivot.transform.localPosition = new Vector3(jumpcameraPivot.transform.localPosition.x + 2300,
            jumpcameraPivot.transform.localPosition.y + 1000, jumpcameraPivot.transform.localPosition.z);

        BattleController.instance.battleCamera.ChaseTransform(jumpcameraPivot.transform, false);
    }

    private void Attack_RaidBoss_G_jump()
    {
        EffectLand();

        BattleController.instance.battleCamera.PlayShake(cameraShakeTime, cameraShakeX, cameraShakeSpeed);
        StartCoroutine(DoJumpAttack());
    }

    /// <summary>
    /// Each player character that passes the target roll takes parameter[0] damage and is pushed
    /// along the spawn slot's x attack direction with strength parameter[1].
    /// </summary>
    public IEnumerator DoJumpAttack()
    {
        var skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);


        var oppCharacters = new List<Character>((IEnumerable<Character>)BattleController.instance.userTeam.characters.Values);
        foreach (var character in oppCharacters)
        {
            if (Random.Range(0, 100) <= skill.target)
            {
                character.Damage(null, AttackType.AttackType_Collision, skill.parameter[0], new AttackInfo());

                var shiftpower = skill.parameter[1];
                character.MoveByForceSilence(new Vector2(bossSpawnSlot.attackDir.x, 0), shiftpower);
            }
        }


        yield return new WaitForSeconds(cameraShakeTime);

        ActionFinish();
    }

    #endregion

    #region R_Boss_G_blizzard

    private void Pre_RaidBoss_G_blizzard()
    {
        fsm.ChangeState("preattack6_start");
    }

    private void RaidBoss_G_blizzard()
    {
        fsm.ChangeState("attack6");
    }

    private void Attack_RaidBoss_G_blizzard()
    {
        StartCoroutine(DoBlizzard());
    }

    /// <summary>
    /// Fades white and starts a storm object. This coroutine does not end the turn; the storm's
    /// finish callback does, through StormFinishDelegate.
    /// </summary>
    public IEnumerator DoBlizzard()
    {
        CameraFade.StartAlphaFade(Color.white, false, 1.0f);

        yield return new WaitForSeconds(0.5f);

        CameraFade.StartAlphaFade(Color.white, true, 1.0f, false);

        if (stromeffect == null)
        {
            stromeffect = Instantiate(Resources.Load("Prefabs/Common/StormEffectPrefab_small")) as GameObject;

            var strome = stromeffect.GetComponent<StormObj>();
            strome.Initialize(selectedAttackSkill);
            strome.stormFinishDelegate = StormFinishDelegate;
            BattleController.instance.battleCamera.ChaseTransform(stromeffect.transform, false);
        }

        yield return new WaitForSeconds(1f);
    }

    #endregion

    #region R_Boss_G_snowslide

    private void Pre_RaidBoss_G_snowslide()
    {
        fsm.ChangeState("preattack7_start");
    }

    private void RaidBoss_G_snowslide()
    {
        fsm.ChangeState("attack7");
    }

    private void Attack_RaidBoss_G_snowslide()
    {
        EffectLand();

        StartCoroutine(DoAvalanche());
    }

    /// <summary>
    /// Drops 16 snowball effects at random points inside the middle 80% of the camera's pixel rect,
    /// each with a shake and a 0.1–0.3 second gap, about 1.6 to 4.8 seconds in all. Damage of
    /// parameter[0] follows for each character that passes the target roll.
    /// </summary>
    public IEnumerator DoAvalanche()
    {
        var skill = GameDB.instance.GetRaidBossSkill(selectedAttackSkill);
        SoundManager.Inst.Play(BattleController.instance.soundClips.leaderskillMeteo);

        var screenRect = BattleController.instance.battleCamera.camera.pixelRect;

        for (int i = 0; i < 16; i++)
        {
            float randomX = Random.Range(screenRect.xMin + screenRect.width * 0.1f, screenRect.xMax - screenRect.width * 0.1f);
            float randomY = Random.Range(screenRect.yMin + screenRect.height * 0.1f, screenRect.yMax - screenRect.height * 0.1f);
            var position = BattleController.instance.battleCamera.camera.ScreenToWorldPoint(new Vector3(randomX, randomY));
            
            EffectManager.PlayFxEffect("S_SnowballEffect_S", position, true);
            BattleController.instance.battleCamera.PlayShake(cameraShakeTime, cameraShakeX, cameraShakeSpeed);

            float randomDelay = Random.Range(0.1f, 0.3f);
            yield return new WaitForSeconds(randomDelay);
        }
        


        var oppCharacters = new List<Character>((IEnumerable<Character>)BattleController.instance.userTeam.characters.Values);
        foreach (var character in oppCharacters)
        {
            if (Random.Range(0, 100) <= skill.target)
            {
                var damage = skill.parameter[0];
                character.Damage(null, AttackType.AttackType_MapObjectMissile, damage, new AttackInfo());
            }
        }

        yield return new WaitForSeconds(1f);

        ActionFinish();
    }

    #endregion


    #region R_Boss_wait

    private void Pre_RaidBoss_wait()
    {
        fsm.ChangeState("idle");
    }

    /// <summary>
    /// The wait skill has no attack animation, so its function ends the turn at once.
    /// </summary>
    private void RaidBoss_wait()
    {
        ActionFinish();
    }

    #endregion


    /// <summary>
    /// Plays a short shake and a smoke effect at the shadow plane, 10 units beyond the 3D camera on
    /// z. The effect is moved to the 3DObject layer.
    /// </summary>
    private void EffectLand()
    {
        var shakeTime = 1.5f;
        var shakeX = 100f;
        var shakeSpeed = cameraShakeSpeed;

        BattleController.instance.battleCamera.PlayShake(shakeTime, shakeX, shakeSpeed);

        var z = BattleController.instance.battleCamera3D.transform.position.z;
        var position = transform.Find("shadow_plane").position;
        position.z = z + 10;

        var fxobj = EffectManager.PlayFxEffect("BossDownSmokeEffect", transform, new Vector3(0, 0, 0));
        fxobj.transform.position = position;

        CommonTools.ChangeLayersRecursively(fxobj.transform, "3DObject");
    }

    /// <summary>
    /// Callback from the storm object: removes it, so that a later blizzard can create a new one,
    /// and ends the turn.
    /// </summary>
    private void StormFinishDelegate()
    {
        Destroy(stromeffect);
        stromeffect = null;
        ActionFinish();
    }

    /// <summary>
    /// One weighted entry from CalcNextAttack; a roll r matches when low &lt;= r &lt; high.
    /// </summary>
    private struct RaidbossSkill
    {
        public int low;
        public int high;
        public int skill_id;
    }
}
