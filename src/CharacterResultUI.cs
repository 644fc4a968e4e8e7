/*
 * Shows the result screen for a character after training, composition (fusion) or strengthening. A
 * static Show method loads the prefab under the camera of the first UI root and fills the stats
 * from the user's character. It then picks a UIType with SetUIType and calls StartDramatic, which
 * runs the matching reveal coroutine. Each coroutine ends by enabling the close and info buttons
 * and calling ResultUI, and a background click can jump Training and Fusion straight to that end
 * state. Static fields carry the current instance, a close callback and a pending level-up reward
 * until the screen closes, and a grade 5 or higher fusion can be re-rolled for crystals and
 * revealed again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One instance per result screen; it sits on the prefab root and OnClose destroys it.
/// </summary>
public class CharacterResultUI : MonoBehaviour
{
    /// <summary>
    /// Selects which title, ribbon and background ResultUI shows and which reveal coroutine
    /// StartDramatic runs.
    /// </summary>
    public enum UIType
    {
        Training,
        StrengthSuccess,
        StrengthFail,
        Fusion
    }

    public ClassGrade gradeUI;
    public UIAnimationCharacter charAniSprite;
    public UILabel charNameLabel;

    public UISprite classIcon;
    public UISprite classIconBig;
    public UISprite skillIcon;

    public UILabel classLabel;
    public UILabel powerLabel;
    public UILabel speedLabel;
    public UILabel hpLabel;
    public UILabel defLabel;
    public UILabel massLabel;

    public UILabel skillCaption;
    public UILabel skillLabel1;
    public UILabel skillLabel2;

    /// <summary>
    /// Full-screen collider whose clicks go to OnBGClick, which is hooked up in Start.
    /// </summary>
    public BoxCollider bgBoxCollider;

    public GameObject expPanel;

    public GameObject closeBtn;
    public GameObject openCharacterInfoBtn;

    /// <summary>
    /// Grade badge; the fusion reveal scales it in from five times its size for grade 2 and up.
    /// </summary>
    public UISprite getGradeMark;

    /// <summary>
    /// Appears only after a fusion reveal of a grade 5 or higher character, and only until a
    /// re-roll has produced a grade 5 character; see isReFusion.
    /// </summary>
    public GameObject reOpenCharacterBtn;


    /// <summary>
    /// Set in Awake to the most recently created screen and cleared by Close, so the static Close
    /// acts only on that screen.
    /// </summary>
    static CharacterResultUI _instance;
    public static CharacterResultUI instance
    {
        get { return _instance; }
        set { _instance = value; }
    }

    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Unity calls this after the Show method that created the screen has returned, so the reveal
    /// coroutine is already running by then.
    /// </summary>
    void Start()
    {
        reOpenCharacterBtn.SetActive(false);
        UIEventListener.Get(bgBoxCollider.gameObject).onClick += OnBGClick;
        skipdramatic = false;
    }

    /// <summary>
    /// Static so it can be set independently of a screen instance; OnClose invokes it at most once
    /// and then clears it.
    /// </summary>
    static CloseDelegate _closeDelegate;
    /// <summary>
    /// Closes the current screen if there is one, and clears instance in every case, so a second
    /// call only sets null again.
    /// </summary>
    public static void Close()
    {
        if (instance)
        {
            instance.OnClose();
        }
        instance = null;
    }

    /// <summary>
    /// Runs the close callback before destroying the object, then resumes the common BGM that
    /// StartDramatic paused. Unity defers Destroy to the end of the frame, so code that runs after
    /// Close in the same call still sees a live object.
    /// </summary>
    public void OnClose()
    {
        if (_closeDelegate != null)
        {
            _closeDelegate();
            _closeDelegate = null;
        }

        BGMPlayer.PlayCommon();
        Destroy(gameObject);
    }

    public static void SetCloseDelegate(CloseDelegate del = null)
    {
        _closeDelegate = del;
    }

    /// <summary>
    /// Pending reward from a character level-up event, given as a GiftType number and an amount; -1
    /// means none. ShowTrainingUI sets these values and CloseResult resets them.
    /// </summary>
    static int levelupevent_type = -1;
    static int levelupevent_value = -1;
    /// <summary>
    /// Called directly and also as the popup callback, so it ignores the popup state. It clears the
    /// pending reward first so a later screen does not show it again, then closes, then runs the
    /// tutorial chapter check for this close timing.
    /// </summary>
    void CloseResult(UIPopupState state)
    {
        levelupevent_type = -1;
        levelupevent_value = -1;
        Close();
        
        FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.CloseCharacterResultUI);
    }
    /// <summary>
    /// With a pending reward it shows an OK popup that holds a reward slot and a localized text for
    /// the gift, titled with the character's max level. The screen closes only when that popup
    /// answers through CloseResult; without a reward it closes at once.
    /// </summary>
    public void OnCloseBtnClick()
    {
        if (levelupevent_type != -1 && levelupevent_value != -1)
        {
            GameObject rewardObj = Instantiate(Resources.Load("Prefabs/UI/Events/EnterRewardSlot")) as GameObject;
            rewardObj.GetComponent<EnterRewardSlot>().UpdateRewardSlot((GiftType)levelupevent_type, levelupevent_value, 1);

            var str = string.Format(Localization.instance.Get("CHAR_LEVELUP_EVENT"), RewardHelp.GetRewardText((GiftType)levelupevent_type, levelupevent_value));
            var popup = CommonTools.MessageBox(str, UIPopupType.OK, CloseResult, null, rewardObj);
            popup.titleText = string.Format(Localization.instance.Get("MAXLEVEL_CHAR_EVENT_TITLE"), UserDB.instance.GetUserOwnedCharacter(mCharacterSrl).characterInfo.max_level);
        } else
        {
            CloseResult(UIPopupState.SUBMIT);
        }
    }

    public void OnOpenCharacterInfoUIBtnClick()
    {
        // Looks the character up again by serial, so after a re-roll this opens the new character.
        CharacterInfoUI.Show(UserDB.instance.GetUserOwnedCharacter(mCharacterSrl));
    }

    /// <summary>
    /// Serial of the shown character. SetCharacterInfo(long) sets it, and the close popup, the info
    /// button, the end handlers and the re-roll all read it.
    /// </summary>
    long mCharacterSrl;

    /// <summary>
    /// Last screen created by any Show method; the strength coroutines and EndDramaticFusionUI call
    /// ResultUI through it.
    /// </summary>
    static CharacterResultUI thisUI;

    GameObject root;
    GameObject title;
    GameObject trainingobj;
    GameObject fusionobj;
    GameObject strengthsuccessobj;
    GameObject strengthfailobj;

    GameObject ribbon;
    GameObject strengthfailribbon;

    GameObject successBG;
    GameObject failBG;

    GameObject skillInfoObj;

    /// <summary>
    /// Must run before StartDramatic and ResultUI. It stores the type and caches, by path under the
    /// prefab, the title, ribbon, background and skill-info objects those methods use. All four
    /// title variants and the fail ribbon start hidden until ResultUI or the training coroutine
    /// shows the one that fits. Find returns null for a missing path, so .gameObject then throws.
    /// </summary>
    public void SetUIType(UIType type)
    {
        uiType = type;
        title = this.transform.Find("Title").gameObject;
        trainingobj = title.transform.Find("TrainingTitle").gameObject;
        fusionobj = title.transform.Find("FusionTitle").gameObject;
        strengthsuccessobj = title.transform.Find("StrengthSuccessTitle").gameObject;
        strengthfailobj = title.transform.Find("StrengthFailTitle").gameObject;

        ribbon = title.transform.Find("RibbonSprite").gameObject;
        strengthfailribbon = title.transform.Find("FailRibbonSprite").gameObject;

        successBG = this.transform.Find("BG/SuccessBG").gameObject;
        failBG = this.transform.Find("BG/FailBG").gameObject;

        skillInfoObj = this.transform.Find("Stats/SkillInfo").gameObject;
        trainingobj.SetActive(false);
        fusionobj.SetActive(false);
        strengthsuccessobj.SetActive(false);
        strengthfailobj.SetActive(false);
        strengthfailribbon.SetActive(false);
    }

    /// <summary>
    /// Final step of every reveal: shows the title and background for the type. A strength failure
    /// swaps the normal ribbon for the fail ribbon and fades in the fail background instead of the
    /// success one. Training shows no title here because its coroutine has already enabled
    /// trainingobj.
    /// </summary>
    public void ResultUI()
    {
        switch (uiType)
        {
            case UIType.Training:
                successBG.SetActive(true);
                successBG.GetComponent<TweenAlpha>().Play();
                break;
            case UIType.StrengthSuccess:
                strengthsuccessobj.SetActive(true);
                successBG.GetComponent<TweenAlpha>().Play();
                break;
            case UIType.StrengthFail:
                strengthfailobj.SetActive(true);
                ribbon.SetActive(false);
                strengthfailribbon.SetActive(true);
                successBG.SetActive(false);
                failBG.GetComponent<TweenAlpha>().Play();
                break;
            case UIType.Fusion:
                fusionobj.SetActive(true);
                successBG.SetActive(true);
                successBG.GetComponent<TweenAlpha>().Play();
                break;
        }
    }
        
    /// <summary>
    /// Pauses the music, which OnClose resumes, and runs the coroutine for the current uiType. Only
    /// Training reads arguments: the pre-training character copy, the gained exp as an int and the
    /// bonus flag as a bool, in that order. Those casts and index reads throw if an argument is
    /// missing or has another type.
    /// </summary>
    public void StartDramatic(params object[] p)
    {
        BGMPlayer.PauseMusic();
        if (uiType == UIType.Training)
        {
            var character = p[0] as UserDB.UserOwnedCharacter;
            var exp = (int)p[1];
            var bonus = (bool)p[2];
            StartCoroutine(StartDramaticTrainingUI(character, exp, bonus));
        }
        else if (uiType == UIType.Fusion)
        {
			// 랜덤 캐릭터 선별형성을 하는 시점에 튜토리얼 Clear 체크.
			if (ConditionalTutorialController.IsActive())
			{
				ConditionalTutorialController.inst.ClearCheck(TutorialData.ClearCheckTiming.StartDramaticEvolution);
			}
            StartCoroutine(StartDramaticFusionUI());
        }
        else if (uiType == UIType.StrengthSuccess)
        {
            StartCoroutine(StartDramaticStrengthSuccessUI());
        }
        else if (uiType == UIType.StrengthFail)
        {
            StartCoroutine(StartDramaticStrengthFailUI());
        }
    }

    /// <summary>
    /// Stores the level-up reward for OnCloseBtnClick and builds a separate character object whose
    /// exp is lowered by addedExp. This lets the animation start from the state before training
    /// while the stored character keeps its values. Example: exp 1500 after training with addedExp
    /// 300 starts the copy at 1200.
    /// </summary>
    public static CharacterResultUI ShowTrainingUI(long characterSrl, int addedExp, bool bonusExp, int lvevent_type, int lvevent_value)
    {
        levelupevent_type = lvevent_type;
        levelupevent_value = lvevent_value;

        CommonTools.Log("ShowTrainingUI");
        var ui_root = UIRoot.list[0];
        var cam = ui_root.GetComponentInChildren<Camera>();
        var testResource = Resources.Load("Prefabs/CharacterResultUI") as GameObject;
        thisUI = CommonTools.AddChild(cam.gameObject, testResource).GetComponent<CharacterResultUI>();

        var orgCharacter = UserDB.instance.GetUserOwnedCharacter(characterSrl);
        var character = new UserDB.UserOwnedCharacter(orgCharacter.characterSerial, orgCharacter.characterID, orgCharacter.strengthGrade, orgCharacter.exp, orgCharacter.added_skill_id, orgCharacter.added_skill_lv, false);
        character.exp -= addedExp;

        // The order matters: SetCharacterInfo records the serial, SetUIType caches the objects the
        // coroutine needs, and only then may StartDramatic begin.
        thisUI.SetCharacterInfo(characterSrl);
        thisUI.SetUIType(UIType.Training);
        thisUI.StartDramatic(character, addedExp, bonusExp);
        return thisUI;
    }

    /// <summary>
    /// Created the same way as the training screen, but it fills the skill panel with the
    /// character's own skill icon, name and description in place of the big class icon. It then
    /// runs the fusion reveal with no arguments.
    /// </summary>
    public static CharacterResultUI ShowCompositionUI(long characterSrl, int addedExp)
    {
        CommonTools.Log("ShowCompositionUI");
        var ui_root = UIRoot.list[0];
        var cam = ui_root.GetComponentInChildren<Camera>();
        var testResource = Resources.Load("Prefabs/CharacterResultUI") as GameObject;
        thisUI = CommonTools.AddChild(cam.gameObject, testResource).GetComponent<CharacterResultUI>();

        var orgCharacter = UserDB.instance.GetUserOwnedCharacter(characterSrl);
        var character = new UserDB.UserOwnedCharacter(orgCharacter);
        character.exp -= addedExp;

        thisUI.SetCharacterInfo(characterSrl);

        var evoSkill = GameDB.instance.GetSkillInfo(orgCharacter.characterInfo.character_skill_id);

        thisUI.skillIcon.gameObject.SetActive(true);
        thisUI.classIconBig.gameObject.SetActive(false);

        thisUI.skillIcon.spriteName = evoSkill.icon;
        thisUI.skillCaption.text = Localization.Localize("CHARACTER_SKILL");
        thisUI.skillLabel1.text = evoSkill.name;
        thisUI.skillLabel2.text = SkillHelper.MakeSkillDesc(0, evoSkill);

        thisUI.SetUIType(UIType.Fusion);
        thisUI.StartDramatic();
        return thisUI;
    }

    /// <summary>
    /// Keeps the character animation idle and fills the skill panel with the class name and
    /// description in place of a skill. The success flag picks the success or failure reveal.
    /// </summary>
    public static CharacterResultUI ShowStrengthUI(long characterSrl, int addedExp, bool success)
    {
        CommonTools.Log("ShowStrengthUI");
        var ui_root = UIRoot.list[0];
        var cam = ui_root.GetComponentInChildren<Camera>();
        var testResource = Resources.Load("Prefabs/CharacterResultUI") as GameObject;
        thisUI = CommonTools.AddChild(cam.gameObject, testResource).GetComponent<CharacterResultUI>();
        thisUI.charAniSprite.isAlwaysIdle = true;

        var orgCharacter = UserDB.instance.GetUserOwnedCharacter(characterSrl);
        var character = new UserDB.UserOwnedCharacter(orgCharacter);
        character.exp -= addedExp;

        thisUI.SetCharacterInfo(characterSrl);

        var classInfo = orgCharacter.GetClassInfo();
        thisUI.skillIcon.gameObject.SetActive(false);
        thisUI.classIconBig.gameObject.SetActive(true);

        thisUI.classIconBig.spriteName = orgCharacter.characterInfo.GetClassIcon(true);
        thisUI.skillCaption.text = Localization.Localize("CLASS_SPECIAL_ABILITY");
        thisUI.skillLabel1.text = classInfo.class_name;
        thisUI.skillLabel2.text = classInfo.class_desc;

        thisUI.SetUIType(success ? UIType.StrengthSuccess : UIType.StrengthFail);
        thisUI.StartDramatic();
        return thisUI;
    }

    /// <summary>
    /// Stores the serial even when the user owns no character with it; in that case the labels keep
    /// their previous contents.
    /// </summary>
    public void SetCharacterInfo(long characterSrl)
    {
        mCharacterSrl = characterSrl;
        var character = UserDB.instance.GetUserOwnedCharacter(mCharacterSrl);
        if (null == character)
        {
            return;
        }

        SetCharacterInfo(character);
    }

    /// <summary>
    /// Fills every label from the object it is given, so passing the training copy shows that
    /// copy's stats. The name gets NGUI colour markup: strengthGrade 3 appends " +3" in colour
    /// ffd223. The class label key is CLASS_BASE_NAME_ followed by the numeric class type.
    /// </summary>
    public void SetCharacterInfo(UserDB.UserOwnedCharacter character)
    {
        charAniSprite.SetCharacter(character.characterID, character.strengthGrade);
        gradeUI.UpdateGrade(character.grade);
        charNameLabel.text = character.characterInfo.name + string.Format(" [ffd223]+{0}[-]", character.strengthGrade);
        getGradeMark.spriteName = CharacterHelper.GetGradeMark(character.grade);
        getGradeMark.MakePixelPerfect();

        classLabel.text = Localization.instance.Get("CLASS_BASE_NAME_" + (int)character.characterInfo.classType);
        powerLabel.text = character.GetPowerStat().ToString();
        speedLabel.text = character.GetSpeedStat().ToString();
        hpLabel.text = character.GetHPStat().ToString();
        defLabel.text = character.GetDefenseStat().ToString();
        massLabel.text = character.GetMassStat().ToString();

        classIcon.spriteName = character.characterInfo.GetClassIcon(false);
    }

    bool skipdramatic = false;
    /// <summary>
    /// Only Training and Fusion can be skipped, and only once. skipdramatic is set before the
    /// coroutines stop, and each end handler also sets it, so clicks after the reveal finishes do
    /// nothing. StopAllCoroutines can halt a reveal partway, so the end handler has to set every
    /// panel, button and label itself.
    /// </summary>
    void OnBGClick(GameObject sender)
    {
        if (uiType == UIType.Training && !skipdramatic)
        {
            skipdramatic = true;
            StopAllCoroutines();
            EndDramaticTrainingUI();
        }
        else if (uiType == UIType.Fusion && !skipdramatic)
        {
            skipdramatic = true;
            StopAllCoroutines();
            EndDramaticFusionUI();
        }
    }

    /// <summary>
    /// Set by SetUIType; until then it holds Training, the enum's first member.
    /// </summary>
    UIType uiType;

    /// <summary>
    /// Moves the exp bar from the copy's old exp to the new value, one percent per frame, and
    /// raises the level at each wrap. It then hands off to EndDramaticTrainingUI, which is the
    /// first place the close and info buttons appear.
    /// </summary>
    IEnumerator StartDramaticTrainingUI(UserDB.UserOwnedCharacter character, int addExp, bool bonus)
    {
        var expBar = expPanel.transform.Find("ExpBar").GetComponent<UISlider>();
        var expLabel = expPanel.transform.Find("ExpBar/Label").GetComponent<UILabel>();
        var levelLabel = expPanel.transform.Find("LevelLabel").GetComponent<UILabel>();

        skillInfoObj.SetActive(false);
        expPanel.gameObject.SetActive(true);
        trainingobj.SetActive(true);
        expPanel.transform.Find("BonusExp").gameObject.SetActive(bonus);

        closeBtn.SetActive(false);
        openCharacterInfoBtn.SetActive(false);

        SetCharacterInfo(character);

        // beforeLv and afterLv are both read from character.level, once before and once after
        // adding the exp, so their difference is the number of level-ups the loop plays.
        int beforeLv = character.level;
        levelLabel.text = character.level.ToString();
        int beforeExpPercent = CharacterHelper.GetExpPercent(character.grade, character.level, character.exp);
        character.exp += addExp;
        int afterLv = character.level;
        int afterExpPercent = CharacterHelper.GetExpPercent(character.grade, character.level, character.exp);

        // The loop runs one step per percent: each level gained adds 101 steps (0 to 100) plus the
        // change in percent within the level, and the last step shows the final percent. Example:
        // level 3 at 40% to level 5 at 10% gives 2*101 + (10-40) = 172 steps. If the percent falls
        // and no level is gained, the count is negative and the loop is skipped.
        int loopCount = (afterLv - beforeLv) * 101 + (afterExpPercent - beforeExpPercent);
        for (int i = 0; i <= loopCount; ++i)
        {
            // Example: starting at 95%, step 6 gives 101 % 101 = 0, which counts as the next
            // level-up.
            int curExpPercent = (beforeExpPercent + i) % 101; // 0 - 100로 취급

            expLabel.text = curExpPercent.ToString() + "%";
            expBar.sliderValue = curExpPercent / 100f;

            // Every time the counter wraps to 0, the level label goes up by one and the stats are
            // refreshed for the new level, with a short pause so the level-up is visible. A 0 at
            // step 0 is only the starting value, not a wrap.
            if (beforeExpPercent + i != 0 && curExpPercent == 0)
            {
                ++beforeLv;
                // The copy takes the counted level so that SetCharacterInfo shows the stats for
                // that level.
                character.level = beforeLv;
                levelLabel.text = character.level.ToString();
                levelLabel.GetComponent<TweenScale>().Reset();
                levelLabel.GetComponent<TweenScale>().enabled = true;
                SetCharacterInfo(character);
                yield return new WaitForSeconds(0.2f);
            }
            // One frame per percent, so the 172-step example takes 172 frames plus 0.2 s for each
            // of its two level-ups.
            yield return null;
        }

        EndDramaticTrainingUI();
    }

    /// <summary>
    /// Shows the final state from the stored character, not the copy, so a skip lands on the same
    /// values the loop would reach. A background click can call it after the coroutine stops, so it
    /// finds the exp widgets again instead of relying on the coroutine's locals.
    /// </summary>
    void EndDramaticTrainingUI()
    {
        var newCharacter = UserDB.instance.GetUserOwnedCharacter(mCharacterSrl);
        SetCharacterInfo(newCharacter);
        var expBar = expPanel.transform.Find("ExpBar").GetComponent<UISlider>();
        var expLabel = expPanel.transform.Find("ExpBar/Label").GetComponent<UILabel>();
        var levelLabel = expPanel.transform.Find("LevelLabel").GetComponent<UILabel>();
        int expPer = CharacterHelper.GetExpPercent(newCharacter.grade, newCharacter.level, newCharacter.exp);
        expBar.sliderValue = expPer / 100f;
        expLabel.text = expPer.ToString() + "%";
        levelLabel.text = newCharacter.level.ToString();
        skipdramatic = true;

        closeBtn.SetActive(true);
        openCharacterInfoBtn.SetActive(true);
        ResultUI();
    }

    /// <summary>
    /// Timed reveal. Everything is hidden first, the magic circle appears after 0.8 s, the
    /// character after the open effect, then the extras for its grade, then the stat and title
    /// panels. Grade 5 and up adds the six-star effect and 5 s of waiting, grade 2 and up scales in
    /// the grade mark, and grade 3 and up plays the congratulate effect. Example: a grade 3 reveal
    /// waits 0.8+0.7+0.3+0.73+0.5+0.6+0.5+0.7 = 4.83 s before the buttons appear.
    /// </summary>
    IEnumerator StartDramaticFusionUI()
    {
        var character = UserDB.instance.GetUserOwnedCharacter(mCharacterSrl);

        var magicCircle = this.transform.Find("DramaticFusion/BG_MagicCircle").gameObject;
        var statPanel = this.transform.Find("Stats").gameObject;
        var titlePanel = this.transform.Find("Title").gameObject;
        magicCircle.SetActive(false);
        statPanel.SetActive(false);

        closeBtn.SetActive(false);
        openCharacterInfoBtn.SetActive(false);

        reOpenCharacterBtn.SetActive(false);

        // 잠시 숨김.
        charAniSprite.transform.parent.gameObject.SetActive(false);

        getGradeMark.gameObject.SetActive(false);
        titlePanel.SetActive(false);

        yield return new WaitForSeconds(0.8f);
        magicCircle.SetActive(true);
        yield return new WaitForSeconds(0.7f);
        SoundManager.Inst.Play("RANDOM_CHARACTER_SHOW_SPAWN");
		yield return new WaitForSeconds(0.3f);
        if (character.grade >= 5)
        {
	         var sixStartEffect = EffectManager.PlayFxEffect("SixStarEffect", this.transform, new Vector3(0, 0, -5), false, 5);
	         yield return new WaitForSeconds(1.0f);
			 SoundManager.Inst.Play("6summons_start");
	         yield return new WaitForSeconds(4.0f);
		        }
        var effect = EffectManager.PlayFxEffect("CharacterOpenEffect", this.transform, new Vector3(0, 0, -5), false, 5);
        SoundManager.Inst.Play("CHARACTER_OPEN_EFFECT_START_1");
        yield return new WaitForSeconds(0.73f);
        charAniSprite.transform.parent.gameObject.SetActive(true);
        SoundManager.Inst.Play("CHARACTER_OPEN_EFFECT_END_1");
        charAniSprite.transform.parent.GetComponent<TweenScale>().Play();
        yield return new WaitForSeconds(0.5f);
        if (character.grade >= 2)
        {
            TweenScale twScale = getGradeMark.GetComponent<TweenScale>();
            // from and to are set before the mark is activated, so it shrinks from five times its
            // resting scale down to that scale.
            twScale.from = getGradeMark.transform.localScale * 5;
            twScale.to = getGradeMark.transform.localScale;

            getGradeMark.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.6f);
        }
        if (character.grade >= 3)
        {
            var bgEffect = EffectManager.PlayFxEffect("Congratulate Effect Oneshot", this.transform, new Vector3(0, 0, -50), false, 5);
            if (bgEffect != null)
            {
                bgEffect.SetActive(true);
                // Moves the effect's Background child; this happens only when PlayFxEffect
                // returned an object.
                bgEffect.transform.Find("Background").localPosition = new Vector3(0, 8, 54.5f);
            }
            yield return new WaitForSeconds(0.5f);
        }
        statPanel.SetActive(true);
        statPanel.GetComponent<TweenPosition>().Play();
        titlePanel.SetActive(true);
        titlePanel.GetComponent<TweenPosition>().Play();
        yield return new WaitForSeconds(0.7f);

        skipdramatic = true;
        closeBtn.SetActive(true);
        openCharacterInfoBtn.SetActive(true);
        // The re-roll button is offered only for grade 5 and up, and only while isReFusion is
        // false.
        if (!isReFusion && character.grade >= 5)
        {
            reOpenCharacterBtn.SetActive(true);
        }

        ResultUI();

        // 캐릭터 조합 연출이 끝남.
        if (ConditionalTutorialController.IsActive())
        {
            ConditionalTutorialController.inst.ClearCheck(TutorialData.ClearCheckTiming.EndDramaticEvolution);
        }

        yield return null;
    }

    /// <summary>
    /// Skip path for the fusion reveal. It hides the same objects the coroutine hides, then shows
    /// the final layout at once with the same grade rules. It has no waits, sounds, six-star or
    /// open effect, and no tutorial check.
    /// </summary>
    void EndDramaticFusionUI()
    {
        var character = UserDB.instance.GetUserOwnedCharacter(mCharacterSrl);

        var magicCircle = this.transform.Find("DramaticFusion/BG_MagicCircle").gameObject;
        var statPanel = this.transform.Find("Stats").gameObject;
        var titlePanel = this.transform.Find("Title").gameObject;
        magicCircle.SetActive(false);
        statPanel.SetActive(false);

        closeBtn.SetActive(false);
        openCharacterInfoBtn.SetActive(false);

        reOpenCharacterBtn.SetActive(false);

        // 잠시 숨김.
        charAniSprite.transform.parent.gameObject.SetActive(false);

        getGradeMark.gameObject.SetActive(false);
        titlePanel.SetActive(false);

        magicCircle.SetActive(true);
        charAniSprite.transform.parent.gameObject.SetActive(true);
        charAniSprite.transform.parent.GetComponent<TweenScale>().Play();
        if (character.grade >= 2)
        {
            TweenScale twScale = getGradeMark.GetComponent<TweenScale>();
            twScale.from = getGradeMark.transform.localScale * 5;
            twScale.to = getGradeMark.transform.localScale;
            getGradeMark.gameObject.SetActive(true);
        }
        if (character.grade >= 3)
        {
            var effect = EffectManager.PlayFxEffect("Congratulate Effect Oneshot", this.transform, new Vector3(0, 0, -50), false, 5);
            if (effect != null)
            {
                effect.SetActive(true);
                effect.transform.Find("Background").localPosition = new Vector3(0, 8, 54.5f);
            }
        }
        statPanel.SetActive(true);
        statPanel.GetComponent<TweenPosition>().Play();
        titlePanel.SetActive(true);
        titlePanel.GetComponent<TweenPosition>().Play();

        skipdramatic = true;
        closeBtn.SetActive(true);
        openCharacterInfoBtn.SetActive(true);
        if (!isReFusion && character.grade >= 5)
        {
            reOpenCharacterBtn.SetActive(true);
        }
        thisUI.ResultUI();
    }

	/// <summary>
	/// Shows the character at its previous strength grade (strengthGrade - 1) during the 4.5 s
	/// effect, then swaps in the current grade with a sound. It then brings in the panels and plays
	/// the attack animation. twPos is disabled before the attack so the tween stops moving the
	/// sprite.
	/// </summary>
	IEnumerator StartDramaticStrengthSuccessUI()
    {
        var character = UserDB.instance.GetUserOwnedCharacter(mCharacterSrl);

        var magicCircle = this.transform.Find("DramaticFusion/BG_MagicCircle").gameObject;
        var statPanel = this.transform.Find("Stats").gameObject;
        var titlePanel = this.transform.Find("Title").gameObject;
        magicCircle.SetActive(true);
        statPanel.SetActive(false);

        closeBtn.SetActive(false);
        openCharacterInfoBtn.SetActive(false);

        charAniSprite.transform.parent.gameObject.SetActive(true);
        getGradeMark.gameObject.SetActive(false);
        titlePanel.SetActive(false);
        charAniSprite.SetCharacter(character.characterID, character.strengthGrade - 1);
        var twPos = charAniSprite.GetComponent<TweenPosition>();
        twPos.Play();

        charAniSprite.PlayReadyAnimation();

        yield return new WaitForSeconds(1.0f);
        var effect = EffectManager.PlayFxEffect("StrengthSuccessEffect", this.transform, new Vector3(0, -50, -5), false, 5);
        // Snaps the sprite back to the tween's start position while the effect plays.
        charAniSprite.transform.localPosition = twPos.from;

        yield return new WaitForSeconds(3.5f);
        SoundManager.Inst.Play("CHARACTER_STRENGTH_SUCCESS");
        charAniSprite.SetCharacter(character.characterID, character.strengthGrade);

        yield return new WaitForSeconds(0.5f);
        statPanel.SetActive(true);
        statPanel.GetComponent<TweenPosition>().Play();
        titlePanel.SetActive(true);
        titlePanel.GetComponent<TweenPosition>().Play();

        yield return new WaitForSeconds(0.2f);
        twPos.enabled = false;
        charAniSprite.PlayAnimationOnce("attack", true);

        yield return new WaitForSeconds(0.5f);
        skipdramatic = true;

        closeBtn.SetActive(true);
        openCharacterInfoBtn.SetActive(true);

        FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.EndDramaticStrength);

        thisUI.ResultUI();

        yield return null;
    }

    /// <summary>
    /// Same layout as the success path but with no grade swap: the skill info stays hidden, the
    /// fail effect runs for 3.8 s and the character plays the damage animation. Both strength paths
    /// end with the same EndDramaticStrength tutorial check.
    /// </summary>
    IEnumerator StartDramaticStrengthFailUI()
    {
        var magicCircle = this.transform.Find("DramaticFusion/BG_MagicCircle").gameObject;
        var statPanel = this.transform.Find("Stats").gameObject;
        var titlePanel = this.transform.Find("Title").gameObject;

        magicCircle.SetActive(true);
        statPanel.SetActive(false);

        closeBtn.SetActive(false);
        openCharacterInfoBtn.SetActive(false);

        charAniSprite.transform.parent.gameObject.SetActive(true);

        getGradeMark.gameObject.SetActive(false);
        titlePanel.SetActive(false);
        
        skillInfoObj.SetActive(false);
        charAniSprite.PlayReadyAnimation();
        var twPos = charAniSprite.GetComponent<TweenPosition>();
        twPos.Play();

        yield return new WaitForSeconds(1.0f);
        var effect = EffectManager.PlayFxEffect("StrengthFailEffect", this.transform, new Vector3(0, -50, -5), false, 5);
        charAniSprite.transform.localPosition = twPos.from;

        yield return new WaitForSeconds(3.8f);
        SoundManager.Inst.Play("CHARACTER_STRENGTH_FAIL");

        statPanel.SetActive(true);
        statPanel.GetComponent<TweenPosition>().Play();
        titlePanel.SetActive(true);
        titlePanel.GetComponent<TweenPosition>().Play();

        yield return new WaitForSeconds(0.2f);
        twPos.enabled = false;
        charAniSprite.PlayAnimationOnce("damage", false);

        yield return new WaitForSeconds(0.5f);
        skipdramatic = true;

        closeBtn.SetActive(true);
        openCharacterInfoBtn.SetActive(true);

        FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.EndDramaticStrength);

        thisUI.ResultUI();

        yield return null;
    }


    /// <summary>
    /// Reads the crystal price from the balance settings and asks for confirmation only if
    /// CheckMoney passes for that amount. The yes/no answer goes to OnReOpenCharacterPopupResult.
    /// </summary>
    public void OnReOpenCharacterBtnClick()
    {        
        int crystalCost = GameDB.instance.GetBalanceSettingValue("6randomcharacter_crystal");
        if (CommonTools.CheckMoney(MoneyType.Crystal, crystalCost))
        {
            CommonTools.CostMessageBox(
                string.Format(Localization.instance.Get("6STAR_REOPEN_MSG"), crystalCost),
                ITEMSALETYPE.CRYSTAL,
                crystalCost,
                UIPopupType.YN,
                OnReOpenCharacterPopupResult);
        }
    }

    /// <summary>
    /// Only SUBMIT sends the re-roll request; any other answer does nothing.
    /// </summary>
    public void OnReOpenCharacterPopupResult(UIPopupState state)
    {
        if (state == UIPopupState.SUBMIT)
        {
            StartCoroutine(NetworkManager.instance.RequestRefusion(mCharacterSrl, OnRequestRefusionResult));
        }
    }

    /// <summary>
    /// Input is unlocked before the error check, so it happens on both paths; on an error the
    /// method returns with nothing changed. On success the server's NEWCHAR replaces DEL_CHAR: the
    /// new character is added and party slots holding the old serial are pointed at the new one.
    /// The old character is then removed and COST is taken from crystal.
    /// </summary>
    void OnRequestRefusionResult(Dictionary<string, object> result, string error)
    {
        CommonTools.UnlockInputForNGUI();
        if (!string.IsNullOrEmpty(error))
        {
            return;
        }

        var newChar = result["NEWCHAR"] as Dictionary<string, object>;
        var userOwnedChar = new UserDB.UserOwnedCharacter(newChar);

        UserDB.instance.AddUserOwnedCharacter(userOwnedChar, true);

        var delChar = System.Convert.ToInt64(result["DEL_CHAR"]);
        var slotIndexList = UserDB.instance.GetSlotInfoByCharacterSrl(delChar);
        if (slotIndexList.Count > 0)
        {
            foreach (var slotInfo in slotIndexList)
            {
                // Entries with a negative slot or unit index are skipped.
                if (slotInfo.slotIdx > -1 && slotInfo.unitIdx > -1)
                {
                    UserDB.instance.SetCharacterSerialInParty(slotInfo.slotIdx, userOwnedChar.characterSerial, slotInfo.unitIdx);
                }
            }

            // The whole slot layout is sent once, after all the rewrites rather than once per
            // slot, and the request runs on NetworkCommonHandler instead of on this screen.
            NetworkCommonHandler.instance.StartCoroutine(NetworkManager.instance.RequestSetUserAllCharacterSlotInfo(
                UserDB.instance.OnSetUserCharacterSlotInfoResult));
        }

        // Slots were looked up by the old serial above, before this removal.
        UserDB.instance.RemoveUserOwnedCharacter(delChar);

        var cost = System.Convert.ToInt32(result["COST"]);
        UserDB.instance.crystal -= cost;

        // A re-roll that yields a grade 5 character sets isReFusion, which keeps the re-roll
        // button hidden in the replayed reveal.
        if (userOwnedChar.grade == 5)
            isReFusion = true;

        // Switches mCharacterSrl to the new serial, rebuilds the skill panel the same way
        // ShowCompositionUI does, and replays the fusion reveal.
        SetCharacterInfo(userOwnedChar.characterSerial);
        var evoSkill = GameDB.instance.GetSkillInfo(userOwnedChar.characterInfo.character_skill_id);

        skillIcon.gameObject.SetActive(true);
        classIconBig.gameObject.SetActive(false);

        skillIcon.spriteName = evoSkill.icon;
        skillCaption.text = Localization.Localize("CHARACTER_SKILL");
        skillLabel1.text = evoSkill.name;
        skillLabel2.text = SkillHelper.MakeSkillDesc(0, evoSkill);

        SetUIType(UIType.Fusion);
        StartDramatic();
    }
    /// <summary>
    /// Per screen, so a newly opened result screen offers the re-roll again.
    /// </summary>
    bool isReFusion = false;
}
