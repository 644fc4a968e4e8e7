/*
 * Animates a 0–100 skill gauge and drives the controls that fire a team skill in battle.
 * UpdateLeaderSkillGague slides the nested SkillGauge up or down toward value/100.
 * OnLeaderSkillGaugeAnimationEnd reads the settled slider back into the integer gauge field. It
 * shows the use controls and marks the dock usable only when the gauge is full and
 * ShowLeaderSkillButton has enabled the icon. The tap handlers and the use button all check that
 * field and go through UseLeaderSkill to the team controller.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// LeaderSkill gauge and related UI processing
/// </summary>
public class LeaderSkillUI : MonoBehaviour
{
    /// <summary>
    /// Integer scale of the gauge; values are divided by it to get a slider fraction, e.g. 40
    /// becomes 0.4.
    /// </summary>
    public const int gaugeMax = 100;
    public SkillGauge skillGauge;
    public GameObject labelUseSkill;
    public GameObject fullLight;
    public GameObject useButton;
    public Dock dock;

    /// <summary>
    /// Pairs the real fill (gaugeBlue) with a taller glow bar (gaugeLight) animated in step, plus a
    /// strip (barLight) sitting on the fill surface. Init must run before SlideUp, SlideDown or
    /// UpdateBarLight, since they use the sizes it caches.
    /// </summary>
    [System.Serializable]
    public class SkillGauge
    {
        [SerializeField]
        private UISliderAnimation gaugeBlue;
        [SerializeField]
        private UISliderAnimation gaugeLight;
        [SerializeField]
        private Transform barLight;

        private float gaugeWidth;
        private float gaugeHeight;
        private float lightHeight;
        private float lightStartSlider;
        private float lightSpeed;
        /// <summary>
        /// Rising speed only; SlideDown uses 0.05, so drops play ten times faster.
        /// </summary>
        private float gaugeSpeed = 0.005f;

        public float sliderValue
        {
            get { return gaugeBlue.sliderValue; }
        }

        public bool IsPlaying
        {
            get { return gaugeBlue.IsPlaying(); }
        }

        public void Init()
        {
            gaugeWidth = gaugeBlue.transform.localScale.x;
            gaugeHeight = gaugeBlue.transform.localScale.y;
            lightHeight = gaugeLight.transform.localScale.y;
            // Glow slider value at which the glow's edge matches an empty blue bar, taking both
            // bars as centred; e.g. gauge height 100 and glow height 140 give (140-100)/2/140 ≈
            // 0.143.
            lightStartSlider = (lightHeight - gaugeHeight) / 2 / lightHeight;
            // Scaled by the height ratio so the glow edge moves at the blue fill's rate, plus a
            // small constant; with the numbers above, 0.005*100/140+0.0005 ≈ 0.0041.
            lightSpeed = (gaugeSpeed * gaugeHeight / lightHeight) + 0.0005f;

            gaugeBlue.Play(0, 0, 0, true);
            gaugeLight.Play(0, 0, 0, true);

            UpdateBarLight();
        }

        /// <summary>
        /// Treats the gauge as a circle of diameter gaugeWidth: y is the fill level from the centre
        /// and x the chord at that height. For width 100 and slider 0.75, y = 25 and x =
        /// 2*sqrt(2500-625) ≈ 86.6; at 0 or 1 the strip has zero width.
        /// </summary>
        private void UpdateBarLight()
        {
            float y = (gaugeWidth * gaugeBlue.sliderValue) - (gaugeWidth / 2);
            float x = Mathf.Sqrt(Mathf.Pow(gaugeWidth / 2, 2) - Mathf.Pow(y, 2)) * 2;

            barLight.localPosition = new Vector3(0, y - 2, 0);
            barLight.localScale = new Vector3(x, 4, 1);
        }

        public void SlideUp(float end)
        {
            end = Mathf.Clamp01(end);

            barLight.gameObject.SetActive(false);

            gaugeBlue.speed = gaugeSpeed;
            gaugeBlue.PlayFromCurrent(end, 0, true);

            gaugeLight.gameObject.SetActive(true);

            gaugeLight.speed = lightSpeed;
            // The glow starts from the blue bar's current level, converted to glow units. A target
            // of 1 maps straight to 1 so the glow fills completely. Otherwise, with the numbers
            // above, end 0.5 gives e ≈ 0.143+0.357 = 0.5.
            float s = lightStartSlider + (gaugeHeight * gaugeBlue.sliderValue / lightHeight);
            float e = end == 1 ? 1 : lightStartSlider + (gaugeHeight * end / lightHeight);
            gaugeLight.Play(s, e, 0, true);
        }

        /// <summary>
        /// The end value is not clamped here. The strip and glow stay hidden until
        /// OnSlideAnimationEnd shows the strip again.
        /// </summary>
        public void SlideDown(float start, float end)
        {
            gaugeBlue.speed = 0.05f;
            gaugeBlue.Play(start, end, 0, false);

            gaugeLight.gameObject.SetActive(false);
            barLight.gameObject.SetActive(false);
        }

        public void OnSlideAnimationEnd()
        {
            UpdateBarLight();

            barLight.gameObject.SetActive(true);
            gaugeLight.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A release within one second of the matching press counts as a tap. The MinValue start makes
    /// a release with no press look like a long hold, so it is ignored.
    /// </summary>
    DateTime leaderSkillPressTime = DateTime.MinValue;
    DateTime friendSkillPressTime = DateTime.MinValue;

    void Awake()
    {
        maxGauge = transform.FindChild("MaxGaugeButton").GetComponent<UIImageButton>();
        maxGauge.gameObject.SetActive(false);
    }

    void Start()
    {
        skillGauge.Init();
        SetActiveSkillUseButton(false);
    }

    public void UpdateLeaderSkillGague(int value)
    {
        gameObject.SetActive(true);

        // Compares against the last settled value, not the animating slider. For example, gauge 30
        // and value 80 gives SlideUp(0.8). An equal value plays a zero-length slide down.
        if (value > gauge)
        {
            skillGauge.SlideUp((float)value / (float)gaugeMax);
        }
        else
        {
            skillGauge.SlideDown((float)gauge / (float)gaugeMax, (float)value / (float)gaugeMax);
        }
    }

    private UIImageButton maxGauge;
    int gauge;

    public void UseLeaderSkill(Character caster)
    {
        TeamController teamCtrl = BattleController.instance.userTeam.teamController;
        // When the skill is unavailable, a message appears only if the reason is that it was
        // already used this turn. Any other reason returns silently.
        if (!teamCtrl.isLeaderSkillAvailable)
        {
            if (teamCtrl.isLeaderSkillUsedInTurn == true)
                CommonTools.MessageBox(Localization.instance.Get("ONLYONE_LEADERSKILL"), UIPopupType.OK, null, null, null, false);

            return;
        }

        teamCtrl.UseLeaderSkill(caster, false);
    }

    public void OnMaxButtonClick(GameObject sender)
    {
        BattleController.instance.userTeam.AddLeaderSkillGague(999, true);
    }

    void OnLeaderSkillGaugeAnimationEnd()
    {
        skillGauge.OnSlideAnimationEnd();

        // Truncation means a slider of 0.999 gives 99, so the gauge counts as full only at exactly
        // 1.
        gauge = (int)(skillGauge.sliderValue * gaugeMax);

        if (gauge == gaugeMax && showLeaderskillIcon)
        {
            SetActiveSkillUseButton(true);
            // The controls appear at once, but the dock is marked usable only after a 0.3-second
            // wait.
            StartCoroutine(ActivateSkill());
        }
        else
        {
            SetActiveSkillUseButton(false);
            dock.SetSkillUsable(false);
        }
    }

    IEnumerator ActivateSkill()
    {
        yield return StartCoroutine(CommonTools.WaitForSecondNonTimescale(0.3f));
        dock.SetSkillUsable(true);
    }

    void OnShiningEnd()
    {
    }

    void OnLeaderSkillInfoPress()
    {
        leaderSkillPressTime = DateTime.Now;
    }

    void OnLeaderSkillInfoRelease()
    {
        if ((DateTime.Now - leaderSkillPressTime).TotalSeconds > 1)
        {

        }
        else
        {
            Character leaderCharacter = BattleController.instance.userTeam.leaderCharacter;
            // A tap fires the leader's skill only when the leader exists, their team is waiting
            // for control with at least one waiting character, and the gauge is full.
            if (leaderCharacter != null
                && leaderCharacter.teamController.controlState == TeamController.ControlState.CharacterControlWait
                && leaderCharacter.teamController.GetWaitCharacterNum() > 0
                && gauge >= gaugeMax)
            {
                UseLeaderSkill(leaderCharacter);
            }
        }
    }

    void OnFriendSkillInfoPress()
    {
        friendSkillPressTime = DateTime.Now;
    }

    void OnFriendSkillInfoRelease()
    {
        if ((DateTime.Now - friendSkillPressTime).TotalSeconds > 1)
        {

        }
        else
        {
            Character friendCharacter = BattleController.instance.userTeam.friendCharacter;
            // Same checks as the leader tap, but the friend character is passed through the same
            // UseLeaderSkill path.
            if (friendCharacter != null
                && friendCharacter.teamController.controlState == TeamController.ControlState.CharacterControlWait
                && friendCharacter.teamController.GetWaitCharacterNum() > 0
                && gauge >= gaugeMax)
            {
                UseLeaderSkill(friendCharacter);
            }
        }
    }

    bool showLeaderskillIcon = false;
    public void ShowLeaderSkillButton(bool show)
    {
        showLeaderskillIcon = show;
        // While the gauge is animating, the new flag takes effect when the animation's end handler
        // runs.
        if (!skillGauge.IsPlaying) OnLeaderSkillGaugeAnimationEnd();
    }


    void SetActiveSkillUseButton(bool isActive)
    {
        labelUseSkill.SetActive(isActive);
        fullLight.SetActive(isActive);
        useButton.SetActive(isActive);
    }

    void OnClickSkillUseButton()
    {
        UserTeamController teamCtrl = BattleController.instance.userTeam.teamController as UserTeamController;

        // Besides the tap checks, this also requires AI to be off. The caster is the dock's
        // selected character, and nothing happens when none is selected.
        if (!teamCtrl.isAiEnabled
            && teamCtrl.controlState == TeamController.ControlState.CharacterControlWait
            && teamCtrl.GetWaitCharacterNum() > 0
            && gauge >= gaugeMax
            )
        {
            Character caster = dock.GetSelectedDockIconChacter();
            if (caster == null)
                return;

            UseLeaderSkill(caster);
        }
    }
}
