/*
 * Shows a pre-battle versus splash between the player's team and an infinity-tower opponent, then
 * hands control to the battle. Show creates the prefab under the UI camera, and _Show fills the
 * user and opponent panels and picks an intro coroutine from the "GAME_MODE" value. Outside PvP,
 * the intro waits for OnGo: it plays the matching effect, asks the server to enter, and
 * _OnGoReponse stores the opponent data in MemPlayerPrefs, calls onEnd(true) and runs _AsyncOut.
 * In PvP, the intro chains straight into _AsyncPVPEffect and _AsyncOut, which reports onEnd(true)
 * itself. Every timed step is written as a frame number at 60 fps, counted from the start of its
 * coroutine through FrameDelay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InfinityTowerAdventurerUi : MonoBehaviour
{
    /// <summary>
    /// Editor context-menu entry that replays the matching effect; it hides matchingEffectRoot
    /// first, just as the effect coroutine does on entry.
    /// </summary>
    [ContextMenu("Test Effect")]
    void _TestEffect()
    {
        CommonTools.SafeSetActive(matchingEffectRoot, false);
        StartCoroutine(_AsyncEffect());
    }

    [ContextMenu("Test Intro")]
    void _TestIntro()
    {
        StartCoroutine(_AsyncIntro());
    }

    /// <summary>
    /// One side's pre-match panel: leader slot, level and name, leader skill, team power and
    /// manager labels, plus one tween that fades the whole panel at the start of the matching
    /// effect.
    /// </summary>
    [Serializable]
    public class TeamInfo
    {
        [SerializeField]
        UnitDisplaySlot leader;
        [SerializeField]
        UILabel leaderLevel;
        [SerializeField]
        UILabel leaderName;
        [SerializeField]
        SkillInfoItem leaderSkill;

        [SerializeField]
        UILabel teamPower;
        [SerializeField]
        UILabel managerLevel;
        [SerializeField]
        UILabel managerName;

        [SerializeField]
        UITweener fadeOut;

        internal void UpdateLeader(UserDB.UserOwnedCharacter character)
        {
            leader.SetCharacter(character, UnitDisplaySlot.Option.Init);
            // For example, a level of 12 is shown as "Lv.12".
            leaderLevel.text = string.Format("Lv.{0}", character.level);
            leaderName.text = character.characterInfo.name;

            // The skill is looked up by the character's leader_skill_id, but it is shown at the
            // level stored on the owned character.
            GameDB.LeaderSkillInfo leaderSkillInfo = GameDB.instance.GetLeaderSkillInfo(character.characterInfo.leader_skill_id);
            leaderSkill.SetSkillInfo(leaderSkillInfo, character.leader_skill_lv);
        }

        internal void UpdateUser(string name, int level, int aTeamPower)
        {
            managerName.text = name;
            managerLevel.text = level.ToString();
            teamPower.text = CharacterHelper.GetTeamAndSkillPowerString(aTeamPower);
        }

        internal void FadeOut()
        {
            // Reset rewinds the tween before it plays, so a second call plays the fade again from
            // its start.
            fadeOut.Reset();
            fadeOut.Play(true);
        }
    }

    /// <summary>
    /// The large-illustration panel shown during the matching effect; the effect coroutines play
    /// its fadeInS and statsFadeInS lists through _PlayTweens.
    /// </summary>
    [Serializable]
    public class MatchingTeamInfo
    {
        [SerializeField]
        UITexture illust;

        [SerializeField]
        UILabel teamPower;
        [SerializeField]
        UILabel managerLevel;
        [SerializeField]
        UILabel managerName;

        [SerializeField]
        internal List<UITweener> fadeInS;
        [SerializeField]
        internal List<UITweener> statsFadeInS;

        internal void UpdateLeader(UserDB.UserOwnedCharacter character)
        {
            GameDB.CharacterInfo characterInfo = character.characterInfo;
            // If the loaded asset is not a Texture, the as-cast gives null and the scale
            // assignment below throws NullReferenceException.
            var illustTexture = AssetBundleManager.instance.LoadCharacterIllustAsset(characterInfo.illust_large) as Texture;
            illust.mainTexture = illustTexture;
            illust.color = characterInfo.GetIllustRGB();
            // Scales the widget to the texture's pixel size, so a 512x1024 texture gives a scale
            // of (512, 1024, 1).
            illust.transform.localScale = new Vector3(illustTexture.width, illustTexture.height, 1.0f);
        }

        internal void UpdateUser(string name, int level, int aTeamPower)
        {
            managerName.text = name;
            managerLevel.text = level.ToString();
            teamPower.text = CharacterHelper.GetTeamAndSkillPowerString(aTeamPower);
        }

        /// <summary>
        /// This is the object _AsyncOut slides sideways and also leaves out of its panel fade.
        /// </summary>
        internal GameObject illustRoot
        {
            get
            {
                return illust.transform.gameObject;
            }
        }
    }

    /// <summary>
    /// The objects that both intro coroutines switch on and off and tween; each coroutine hides
    /// vsRoot, postVsRoot, title, frame and messageRoot first, so a replay starts from the same
    /// state.
    /// </summary>
    [Serializable]
    public class Intro
    {
        [SerializeField]
        internal GameObject blackBg;

        [SerializeField]
        internal GameObject vsRoot;
        [SerializeField]
        internal GameObject vs;
        [SerializeField]
        internal GameObject vs_additive0;
        [SerializeField]
        internal GameObject vs_additive1;
        [SerializeField]
        internal GameObject title;
        [SerializeField]
        internal GameObject frame;
        [SerializeField]
        internal GameObject postVsRoot;
        [SerializeField]
        internal GameObject buttonRoot;

        [SerializeField]
        internal GameObject messageRoot;

        [SerializeField]
        internal UITweener comTeamTween;
        [SerializeField]
        internal UITweener userTeamTween;
    }
    
    /// <summary>
    /// Turns frame numbers into waits measured from Begin, not from the previous yield, so lateness
    /// does not add up. Example: Begin at 2.0 s, and Next(34) is called at 2.5 s; the target is
    /// 34/60 ≈ 0.567 s, elapsed time is 0.5 s, so it waits about 0.067 s.
    /// </summary>
    internal struct FrameDelay
    {
        internal const float framesPerSec = 60.0f;

        internal float beginTime;

        internal void Begin()
        {
            beginTime = Time.timeSinceLevelLoad;
        }

        internal WaitForSeconds Next(int targetFrame)
        {
            float currTime = Time.timeSinceLevelLoad - beginTime;
            float targetTime = targetFrame / framesPerSec;
            float diff = targetTime - currTime;
            Debug.Log(targetFrame + ":" + diff);
            // When the target time has already passed, null is returned, and a Unity coroutine
            // that yields null resumes on the next frame.
            if (diff < float.Epsilon)
                return null;

            return new WaitForSeconds(diff);
        }
    }

    /// <summary>
    /// Receives true after a successful server response or at the end of the PvP exit, and false on
    /// cancel or on a server error.
    /// </summary>
    private System.Action<bool> onEnd;
    /// <summary>
    /// Stays -1 until _Show runs; the response handler saves it under "selectedBaseID".
    /// </summary>
    int infinityTowerLevel = -1;
    /// <summary>
    /// Kept so the response handler can name the opponent in AdventurerBattleInfo.
    /// </summary>
    string oppNick = String.Empty;

    [SerializeField]
    Intro intro;

    /// <summary>
    /// Loads the prefab from Resources, adds it as a child of the UI camera's object, and fills it
    /// through _Show before returning the component.
    /// </summary>
    public static InfinityTowerAdventurerUi Show(int level, AdventurerInfo adventurerInfo, System.Action<bool> endCallback)
    {
        GameObject cameraGo = UICamera.mainCamera.gameObject;

        GameObject go = Resources.Load("Prefabs/AdventurerUi") as GameObject;
        var instGo = CommonTools.AddChild(cameraGo, go, true);
        if (go == null)
        {
            CommonTools.LogError("No prefabs");
            return null;
        }

        InfinityTowerAdventurerUi ui = instGo.GetComponent<InfinityTowerAdventurerUi>();
        ui._Show(level, adventurerInfo, endCallback);
        return ui;
    }

    void _Show(int level, AdventurerInfo adventurerInfo, System.Action<bool> endCallback)
    {
        // Keeps the splash alive across scene loads, because _AsyncOut loads the battle scene and
        // then goes on waiting and fading before it calls Destroy.
        DontDestroyOnLoad(gameObject);

        BGMPlayer.StopMusic();
        // Both effect roots stay hidden until the matching effect shows them.
        CommonTools.SafeSetActive(this.matchingEffectRoot, false);
        CommonTools.SafeSetActive(this.highlightRoot, false);

        this.onEnd = endCallback;
        this.infinityTowerLevel = level;
        // The active unit index chooses which team supplies both the power figure and the leader.
        int activeUnit = UserDB.instance.activeUnit;

        this.messageLabel.text = Localization.LocalizeFormat("INFINITY_TOWER_ADVENTURER_UI_MSG", level);
        
        var teamPower = CharacterHelper.GetMyTeamAndSkillPower(activeUnit);
        var userDB = UserDB.instance;
        // The same leader character fills the small panel and the matching illustration panel.
        var leaderCharacter = userDB.GetFirstCharacterInSlots(activeUnit);
        userTeamInfo.UpdateLeader(leaderCharacter);
        userTeamInfo.UpdateUser(userDB.nick, userDB.level, teamPower);

        userTeamInfoMatching.UpdateLeader(leaderCharacter);
        userTeamInfoMatching.UpdateUser(userDB.nick, userDB.level, teamPower);

        enemyTeamInfo.UpdateLeader(adventurerInfo.leaderCharacter);
        enemyTeamInfo.UpdateUser(adventurerInfo.name, adventurerInfo.level, adventurerInfo.teamPower);

        enemyTeamInfoMatching.UpdateLeader(adventurerInfo.leaderCharacter);
        enemyTeamInfoMatching.UpdateUser(adventurerInfo.name, adventurerInfo.level, adventurerInfo.teamPower);

        this.oppNick = adventurerInfo.name;

        // Only a value equal to the PvP enum name runs the PvP intro; any other value, including
        // the empty default, runs the intro that waits for OnGo.
        var sceneState = MemPlayerPrefs.instance.GetString("GAME_MODE", string.Empty);
        if (sceneState == BattleSetupInfo.GameMode.PvP.ToString())
        { 
            StartCoroutine(_AsyncPVPIntro());
        } 
        else
        { 
            StartCoroutine(_AsyncIntro());
        }
    }

    /// <summary>
    /// Button handler that runs the matching effect and then the server request.
    /// </summary>
    public void OnGo(GameObject fierer)
    {
        StartCoroutine(_AsyncGo());
    }

    IEnumerator _AsyncGo()
    {
        // Yielding the nested coroutine holds the request back until the effect's last wait, at
        // frame 91, has finished.
        yield return StartCoroutine(_AsyncEffect());

        // The request coroutine hands its result dictionary and error string to _OnGoReponse.
        StartCoroutine(NetworkManager.instance.RequestInfinityTowerEnterAdventurer(_OnGoReponse));
    }

    /// <summary>
    /// Converts a frame span to seconds at the same 60 fps that FrameDelay uses, so a tween ends on
    /// the frame the next step waits for; (21, 34) gives 13/60 ≈ 0.217 s.
    /// </summary>
    static float _duration(int begin, int end)
    {
        return (end - begin) / 60.0f;
    }

    /// <summary>
    /// Black background fades in, the VS mark pops in at frame 21 and settles at 39 with a flash,
    /// the title fades in at 84, and the VS shrinks away at 154; message, button and team tweens
    /// follow from frame 174 onward.
    /// </summary>
    IEnumerator _AsyncIntro()
    {
        FrameDelay fd = new FrameDelay();

        fd.Begin();

        CommonTools.SafeSetActive(intro.vsRoot, false);
        CommonTools.SafeSetActive(intro.postVsRoot, false);
        CommonTools.SafeSetActive(intro.title, false);
        CommonTools.SafeSetActive(intro.frame, false);
        CommonTools.SafeSetActive(intro.messageRoot, false);

        CommonTools.SafeSetActive(intro.blackBg, true);
        {
            // The background goes from alpha 0 to 1 over 8 frames, about 0.133 s.
            TweenAlpha tween = TweenAlpha.Begin(intro.blackBg, _duration(1, 9), 0.0f, 1.0f);
            tween.method = UITweener.Method.EaseOut;
        }

        yield return fd.Next(21);

        SoundManager.Inst.Play("TOWER_SFX_01");

        CommonTools.SafeSetActive(intro.vsRoot, true);
        TweenScale.Begin(intro.vsRoot, _duration(21, 34), new Vector3(0.8f, 0.8f, 1.0f));

        CommonTools.SafeSetActive(intro.vs, true);
        TweenAlpha.Begin(intro.vs, _duration(21, 39), 0.0f, 1.0f);

        CommonTools.SafeSetActive(intro.vs_additive0, true);
        TweenAlpha.Begin(intro.vs_additive0, _duration(21, 39), 0.0f, 1.0f);
        CommonTools.SafeSetActive(intro.vs_additive1, false);
        
        yield return fd.Next(34);

        TweenScale.Begin(intro.vsRoot, _duration(34, 39), Vector3.one);

        yield return fd.Next(39);

        CommonTools.SafeSetActive(intro.vs_additive1, true);
        TweenAlpha.Begin(intro.vs_additive1, _duration(39, 65), 1.0f, 0.0f);

        TweenAlpha.Begin(intro.vs_additive0, _duration(39, 65), 1.0f, 0.0f);
        float scale = 1.5f;
        // The glow layer grows to 1.5 times 246 by 130, that is 369 by 195, while it fades out
        // over 26 frames.
        TweenScale.Begin(intro.vs_additive0, _duration(39, 65), new Vector3(scale * 246, scale * 130, 1.0f));

        yield return fd.Next(84);

        CommonTools.SafeSetActive(intro.title, true);
        {
            TweenAlpha tween = TweenAlpha.Begin(intro.title, _duration(84, 119), 0.0f, 1.0f);
            tween.method = UITweener.Method.EaseIn;
        }

        yield return fd.Next(154);

        TweenAlpha.Begin(intro.vs, _duration(154, 160), 1.0f, 0.0f);
        TweenScale.Begin(intro.vs, _duration(154, 160), new Vector3(0.1f, 0.1f, 1.0f));

        TweenAlpha.Begin(intro.blackBg, _duration(154, 160), 1.0f, 0.0f);

        CommonTools.SafeSetActive(intro.frame, true);
        CommonTools.SafeSetActive(intro.postVsRoot, true);

        yield return fd.Next(174);

        BGMPlayer.PlayAssetBundleMusic("BGM_TOWER_BRIDGE_LOOP");
        SoundManager.Inst.Play("TOWER_SFX_02");

        // Saved because the intro overrides the team tween's duration to 0.3 s and sets it back at
        // frame 210.
        float originalDuration = intro.comTeamTween.duration;

        CommonTools.SafeSetActive(intro.messageRoot, true);
        TweenAlpha.Begin(intro.messageRoot, _duration(174, 188), 0.0f, 1.0f);
        intro.comTeamTween.duration = 0.3f;
        // Plays the opponent panel's tween backward at the shortened 0.3 s duration.
        intro.comTeamTween.Play(false);
        intro.comTeamTween.Reset();

        {
            TweenPosition tween = TweenPosition.Begin(intro.buttonRoot, _duration(174, 188), new Vector3(0.0f, -280.0f, 0.0f));
            tween.method = UITweener.Method.EaseOut;
        }

        yield return fd.Next(180);
        intro.userTeamTween.duration = 0.3f;
        intro.userTeamTween.Play(false);
        intro.userTeamTween.Reset();

        // Fires 30 frames after the user tween started, so both shortened 0.3 s reversals, about
        // 18 frames each, have had time to finish.
        yield return fd.Next(210);

        intro.comTeamTween.Play(true);
        intro.comTeamTween.enabled = false;
        intro.comTeamTween.duration = originalDuration;

        intro.userTeamTween.Play(true);
        intro.userTeamTween.enabled = false;
        intro.comTeamTween.duration = originalDuration;

        // Hiding vsRoot leaves the post-VS layout in place while the player chooses OnGo or
        // OnCancel.
        CommonTools.SafeSetActive(intro.vsRoot, false);
    }

    /// <summary>
    /// A shorter intro with no black background: the frame fades in over frames 1–66, and the VS
    /// alpha rises to 0.7843 by frame 14 and to 1 by frame 19. It does not wait for input; it goes
    /// straight into the PvP matching effect.
    /// </summary>
    IEnumerator _AsyncPVPIntro()
    {
        FrameDelay fd = new FrameDelay();

        fd.Begin();

        CommonTools.SafeSetActive(intro.vsRoot, false);
        CommonTools.SafeSetActive(intro.postVsRoot, false);
        CommonTools.SafeSetActive(intro.title, false);
        CommonTools.SafeSetActive(intro.frame, false);
        CommonTools.SafeSetActive(intro.messageRoot, false);

        yield return fd.Next(1);

        SoundManager.Inst.Play("TOWER_SFX_01");

        CommonTools.SafeSetActive(intro.frame, true);
        TweenAlpha.Begin(intro.frame, _duration(1, 66), 0.0f, 1.0f);

        CommonTools.SafeSetActive(intro.vsRoot, true);
        TweenScale.Begin(intro.vsRoot, _duration(1, 14), new Vector3(0.8f, 0.8f, 1.0f));

        CommonTools.SafeSetActive(intro.vs, true);
        TweenAlpha.Begin(intro.vs, _duration(1, 14), 0.0f, 0.7843f);

        CommonTools.SafeSetActive(intro.vs_additive0, true);
        TweenAlpha.Begin(intro.vs_additive0, _duration(1, 14), 0.0f, 0.7843f);
        CommonTools.SafeSetActive(intro.vs_additive1, false);

        yield return fd.Next(14);

        TweenScale.Begin(intro.vsRoot, _duration(14, 19), Vector3.one);
        TweenAlpha.Begin(intro.vs, _duration(14, 19), 0.7843f, 1.0f);
        TweenAlpha.Begin(intro.vs_additive0, _duration(14, 19), 0.7843f, 1.0f);

        yield return fd.Next(19);

        CommonTools.SafeSetActive(intro.vs_additive1, true);
        TweenAlpha.Begin(intro.vs_additive1, _duration(19, 45), 1.0f, 0.0f);

        TweenAlpha.Begin(intro.vs_additive0, _duration(19, 45), 1.0f, 0.0f);
        float scale = 1.5f;
        TweenScale.Begin(intro.vs_additive0, _duration(19, 45), new Vector3(scale * 246, scale * 130, 1.0f));

        yield return fd.Next(60);

        TweenAlpha.Begin(intro.vs, _duration(60, 66), 1.0f, 0.0f);
        TweenScale.Begin(intro.vs, _duration(60, 66), new Vector3(0.1f, 0.1f, 1.0f));

        CommonTools.SafeSetActive(intro.postVsRoot, true);

        // Started without yielding, so this coroutine ends at once while the effect goes on by
        // itself.
        StartCoroutine(_AsyncPVPEffect());
    }

    /// <summary>
    /// Frame 8 fades the user panel, frame 10 the remaining widgets and the opponent panel, frame
    /// 34 brings in the opponent illustration with a sound, frame 42 the user illustration, frame
    /// 51 stats and highlight, and frame 59 shows the highlight root.
    /// </summary>
    IEnumerator _AsyncEffect()
    {
        FrameDelay fd;

        fd = new FrameDelay();

        fd.Begin();

        CommonTools.SafeSetActive(matchingEffectRoot, false);
        CommonTools.SafeSetActive(highlightRoot, false);

        yield return fd.Next(8);
        {
            userTeamInfo.FadeOut();
        }

        yield return fd.Next(10);
        {
            etcFadeOUt.Reset();
            etcFadeOUt.Play(true);

            // 0.17 s is roughly 10 frames at 60 fps, matching the gap before the next step.
            TweenAlpha tween = TweenAlpha.Begin(intro.messageRoot, 0.17f, 1.0f, 0.0f);
            tween.method = UITweener.Method.EaseOut;

            enemyTeamInfo.FadeOut();
        }

        yield return fd.Next(34);
        SoundManager.Inst.Play("TOWER_SFX_03");

        CommonTools.SafeSetActive(matchingEffectRoot, true);
        _PlayTweens(enemyTeamInfoMatching.fadeInS, true);

        yield return fd.Next(42);
        _PlayTweens(userTeamInfoMatching.fadeInS, true);

        yield return fd.Next(51);
        _PlayTweens(enemyTeamInfoMatching.statsFadeInS, true);
        _PlayTweens(userTeamInfoMatching.statsFadeInS, true);

        _PlayTweens(highlightIn, true);

        yield return fd.Next(59);
        CommonTools.SafeSetActive(highlightRoot, true);
        _PlayTweens(highlightOut, true);

        // Nothing runs after this wait; it only stretches the coroutine to frame 91, so a caller
        // yielding on it starts the request after that.
        yield return fd.Next(91);
    }

    /// <summary>
    /// Matches the fade-in part of _AsyncEffect shifted 26 frames earlier (34→8, 42→16, 51→25,
    /// 59→33, 91→65) and then runs the exit.
    /// </summary>
    IEnumerator _AsyncPVPEffect()
    {
        FrameDelay fd;

        fd = new FrameDelay();

        fd.Begin();

        CommonTools.SafeSetActive(matchingEffectRoot, false);
        CommonTools.SafeSetActive(highlightRoot, false);

        yield return fd.Next(8);

        SoundManager.Inst.Play("TOWER_SFX_03");

        CommonTools.SafeSetActive(matchingEffectRoot, true);
        _PlayTweens(enemyTeamInfoMatching.fadeInS, true);

        yield return fd.Next(16);
        _PlayTweens(userTeamInfoMatching.fadeInS, true);

        yield return fd.Next(25);
        _PlayTweens(enemyTeamInfoMatching.statsFadeInS, true);
        _PlayTweens(userTeamInfoMatching.statsFadeInS, true);
        _PlayTweens(highlightIn, true);

        yield return fd.Next(33);
        CommonTools.SafeSetActive(highlightRoot, true);
        _PlayTweens(highlightOut, true);

        yield return fd.Next(65);
        StartCoroutine(_AsyncOut());
    }

    /// <summary>
    /// Moves the background to z = -5, slides the two illustrations apart one after the other,
    /// loads the battle scene outside PvP, waits 0.7 s, fades the panels, reports the PvP end, and
    /// destroys the splash.
    /// </summary>
    IEnumerator _AsyncOut()
    {
        transform.parent = null;

        var bgPos = bgXform.localPosition;
        // Only depth changes; x and y keep their current values.
        bgXform.localPosition = new Vector3(bgPos.x, bgPos.y, -5.0f);

        // The user illustration moves to x = 500 and then the opponent to x = -500; the two 0.17 s
        // waits add up to 0.34 s before the mode check.
        TweenPosition.Begin(userTeamInfoMatching.illustRoot, 0.17f, new Vector3(500.0f, 0.0f, 0.0f));
        yield return new WaitForSeconds(0.17f);

        TweenPosition.Begin(enemyTeamInfoMatching.illustRoot, 0.17f, new Vector3(-500.0f, 0.0f, 0.0f));
        yield return new WaitForSeconds(0.17f);

        var sceneState = MemPlayerPrefs.instance.GetString("GAME_MODE", string.Empty);
        // Outside PvP the battle scene is loaded here in InfinityTower_PvP mode, and onEnd has
        // already been called by the response handler; in PvP nothing loads and onEnd is called
        // further down.
        if (sceneState != BattleSetupInfo.GameMode.PvP.ToString())
        {
            CommonTools.LoadBattleScene(BattleSetupInfo.GameMode.InfinityTower_PvP, false);
        }
        
        yield return new WaitForSeconds(0.7f);

        float duration = 0.3f;

        // Without includeInactive, only active child panels are returned; each one fades from its
        // current alpha to 0 over 0.3 s.
        var panels = GetComponentsInChildren<UIPanel>();
        var userTeamIllustRoot = userTeamInfoMatching.illustRoot;
        var enemyTeamIllustRoot = enemyTeamInfoMatching.illustRoot;

        for (int i = 0; i < panels.Length; ++i)
        {
            var panel = panels[i];
            var panelGo = panel.gameObject;
            // The illustration panels are skipped so they keep their alpha, and panels already at
            // about zero alpha are skipped as well.
            if (panelGo == userTeamIllustRoot || panelGo == enemyTeamIllustRoot)
            {
                continue;
            }

            var panelAlpha = panel.alpha;
            if (panelAlpha <= float.Epsilon)
            {
                continue;
            }

            TweenAlpha.Begin(panel.gameObject, duration, panelAlpha, 0.0f);
        }

        if (sceneState == BattleSetupInfo.GameMode.PvP.ToString() && this.onEnd != null)
        {
            this.onEnd(true);
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// On a server error this closes the splash the same way as a cancel and calls onEnd with
    /// false.
    /// </summary>
    void _OnGoReponse(Dictionary<string, object> result, string error)
    {
        // On error nothing is stored and OnCancel reports false; the response dictionary is read
        // only on success.
        if (!String.IsNullOrEmpty(error))
        {
            OnCancel(null);
            return;
        }

        //===== 상대방 정보 저장 =====

        AdventurerBattleInfo advInfo = new AdventurerBattleInfo();

        // Each entry is parsed into an owned character keyed by its serial; a repeated serial
        // makes Dictionary.Add throw ArgumentException.
        var serverInfos = result["CHARACTERS"] as List<object>;
        foreach (object o in serverInfos)
        {
            UserDB.UserOwnedCharacter oc = new UserDB.UserOwnedCharacter(o as Dictionary<string, object>);
            advInfo.characterS.Add(oc.characterSerial, oc);
        }

        var slotObjects = result["SLOTINFO"] as List<object>;
        for (int i = 0; i < slotObjects.Count; i++)
        {
            // The values arrive boxed as long; they must be unboxed to long before narrowing,
            // since unboxing a boxed long straight to int throws InvalidCastException.
            int slotSerial = (int)(long)slotObjects[i];
            advInfo.slots.Add(slotSerial);
        }
        advInfo.name = this.oppNick;

        // Everything is stored before onEnd runs, so the callback and the battle scene loaded by
        // _AsyncOut can read the level, the opponent characters and the full battle info.
        MemPlayerPrefs.instance.SetInt("selectedBaseID", infinityTowerLevel);
        MemPlayerPrefs.instance.SetObject("PvPOppUserCharacterInfo", advInfo.characterS);
        MemPlayerPrefs.instance.SetObject("INFINITY_TOWER_ADVENTURE_BATTLE", advInfo);

        if (this.onEnd != null)
        {
            this.onEnd(true);
        }

        StartCoroutine(_AsyncOut());
    }

    /// <summary>
    /// Deactivating the GameObject also stops its running coroutines; the object is hidden, not
    /// destroyed.
    /// </summary>
    public void OnCancel(GameObject fierer)
    {
        gameObject.SetActive(false);

        if (this.onEnd != null)
        {
            this.onEnd(false);
        }
    }

    /// <summary>
    /// Same as the two-argument overload, but it also sets each tween's duration to time before
    /// playing.
    /// </summary>
    static void _PlayTweens(List<UITweener> tweens, bool forward, float time)
    {
        for (int i = 0; i < tweens.Count; ++i)
        {
            UITweener tween = tweens[i];
            // 반대 방향이라면 뒤집어줌
            bool tweenDirFromtoTo = tween.direction == AnimationOrTween.Direction.Forward;
            if (tweenDirFromtoTo != forward)
            {
                tween.Toggle();
            }
            tween.Reset();
            tween.duration = time;
            tween.Play(forward);
        }
    }

    /// <summary>
    /// A tween whose stored direction differs from the requested one is toggled first, then Reset
    /// rewinds it so it plays from the start of that direction.
    /// </summary>
    static void _PlayTweens(List<UITweener> tweens, bool forward)
    {
        for (int i = 0; i < tweens.Count; ++i)
        {
            UITweener tween = tweens[i];
            // 반대 방향이라면 뒤집어줌
            bool tweenDirFromtoTo = tween.direction == AnimationOrTween.Direction.Forward;
            if (tweenDirFromtoTo != forward)
            {
                tween.Toggle();
            }
            tween.Reset();
            tween.Play(forward);
        }
    }


    [SerializeField]
    TeamInfo userTeamInfo;
    [SerializeField]
    TeamInfo enemyTeamInfo;
    [SerializeField]
    UILabel messageLabel;
    /// <summary>
    /// Fades the widgets outside the two team panels at frame 10 of the matching effect.
    /// </summary>
    [SerializeField]
    UITweener etcFadeOUt;

    [SerializeField]
    GameObject matchingEffectRoot;

    [SerializeField]
    MatchingTeamInfo userTeamInfoMatching;

    [SerializeField]
    MatchingTeamInfo enemyTeamInfoMatching;

    [SerializeField]
    GameObject highlightRoot;
    /// <summary>
    /// highlightIn plays at frame 51 (25 in PvP), and highlightOut plays when highlightRoot appears
    /// at frame 59 (33 in PvP).
    /// </summary>
    [SerializeField]
    List<UITweener> highlightIn;
    [SerializeField]
    List<UITweener> highlightOut;

    /// <summary>
    /// Pushed to z = -5 at the start of _AsyncOut.
    /// </summary>
    [SerializeField]
    Transform bgXform;

    /// <summary>
    /// Opponent summary shown by _Show; SetInfo fills it from one server dictionary.
    /// </summary>
    public class AdventurerInfo
    {
        public long gsn;
        public string name;
        public int level;
        public int teamPower;

        public UserDB.UserOwnedCharacter leaderCharacter = null;

        public virtual void SetInfo(object friendItem)
        {
            // A null or non-dictionary argument leaves userSummary null, and the first lookup then
            // throws.
            Dictionary<string, object> userSummary = friendItem as Dictionary<string, object>;

            gsn = Convert.ToInt64(userSummary["GSN"]);
            name = userSummary["NAME"].ToString();
            // The level is worked out from the EXP value through GameDB rather than read directly.
            level = GameDB.instance.GetUserLevelByExp(Convert.ToInt32(userSummary["EXP"]));
            // TEAM_POWER must be boxed as long; unboxing it as anything else throws
            // InvalidCastException.
            teamPower = (int)(long)userSummary["TEAM_POWER"];

            // Cleared first so a reused object does not keep a previous leader; a LEADER_INFO
            // value that is not a dictionary leaves it null.
            leaderCharacter = null;
            Dictionary<string, object> leaderInfo = userSummary["LEADER_INFO"] as Dictionary<string, object>;
            if (leaderInfo != null)
            {
                leaderCharacter = new UserDB.UserOwnedCharacter(leaderInfo);
            }
        }
    }

    /// <summary>
    /// The opponent team passed to the battle, filled by the response handler: slot serials in
    /// server order, and characters keyed by their serial.
    /// </summary>
    public class AdventurerBattleInfo
    {
        public string name;
        public List<long> slots = new List<long>();
        public Dictionary<long, UserDB.UserOwnedCharacter> characterS = new Dictionary<long, UserDB.UserOwnedCharacter>();
    }
}
