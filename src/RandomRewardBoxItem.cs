/*
 * Shows one reward box on the random-reward result screen and plays its opening. SetInfo locks
 * NGUI input, hides the reward and fills in the visual and label for the gift type. The panel's
 * ArrangeBox then plays this box's position tween, whose finish message OnArrangeBoxFinished
 * starts DisplayEffect. DisplayEffect stops the spinning background, fades in the reward with
 * sound and effects, and unlocks input. The box with index 0 then asks the panel to show its
 * result buttons, and the rewardType and rewardValue stored by SetInfo let ShowInfo open a weapon
 * or character detail view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RandomRewardBoxItem : MonoBehaviour
{
    public UILabel uiName;
    public UISprite uiClassIcon;
    public UISprite uiSilverCoin;
    public MainMenuUnitSlot unitSlot;
    public WeaponSlotUI weaponSlotUI;
    public EnterRewardSlotSoulStone soulStone;
    public UISprite uiSummonStone;
    public UISprite uiCrystal;
    public UISprite uiGuildPoint;

    public GameObject uiBoxButton;
    public GameObject objReward;
    public TweenScale rewardScale;
    public TweenPosition twPosion;
    public TweenAlpha twAlphaReward;
    public TweenPosition twPosReward;
    public int boxIndex;

    RandomRewardPanel randomRewardPanel;

    int rewardType;
    int rewardValue;

    public GameObject objGetItemNotice;

    GameObject uiMagicCircle;
    GameObject uiLight;
    GameObject uiQuestionMark;

    GameObject boxOpenPrefab;
    GameObject boxShufflePrefab;

    GameObject boxShuffleEffectobj;

    /// <summary>
    /// Stops all four tweens so none plays as soon as the prefab is instantiated;
    /// RandomRewardPanel.ArrangeBox turns twPosion back on when the boxes should move.
    /// </summary>
    void DisableTweeen()
    {
        rewardScale.enabled = false;
        twPosion.enabled = false;
        twAlphaReward.enabled = false;
        twPosReward.enabled = false;
    }

    void Awake()
    {
        // The notice starts invisible; DisplayEffect fades it in by playing its TweenAlpha.
        objGetItemNotice.GetComponent<UIPanel>().alpha = 0;

        // Children are found by name, so the box prefab must have MagicCircle, Light and
        // QuestionMark under uiBoxButton, or reading .gameObject throws.
        uiMagicCircle = uiBoxButton.transform.FindChild("MagicCircle").gameObject;
        uiLight = uiBoxButton.transform.FindChild("Light").gameObject;
        uiQuestionMark = uiBoxButton.transform.FindChild("QuestionMark").gameObject;

        // Loaded once per box and instantiated under the box by BoxOpenEffect at reveal time.
        boxOpenPrefab = AssetBundleManager.instance.LoadEffectPrefabAsset("RewardFX") as GameObject;
    }

    /// <summary>
    /// Called by RandomRewardGridView right after instantiation; boxIndex is the reward's position
    /// in the list, and only index 0 later shows the panel's buttons.
    /// </summary>
    public void SetInfo(RandomRewardMgr.RandomRewardBox rewardBox, int boxIndex)
    {
        // Input stays locked until DisplayEffect for this box unlocks it after the reveal.
        CommonTools.LockInputForNGUI();

        twAlphaReward.alpha = 0;
        this.boxIndex = boxIndex;

        DisableTweeen();

        // The panel is looked up exactly three transforms above this box, so the prefab hierarchy
        // under RandomRewardPanel has to keep that depth.
        randomRewardPanel = transform.parent.parent.parent.GetComponent<RandomRewardPanel>();

        // DisplayItem hides every reward visual and then shows only the one for this type; a type
        // matched by no branch here also leaves the name label untouched.
        DisplayItem((GiftType)rewardBox.rewardType);

        if (rewardBox.rewardType == (int)GiftType.CHARACTER)
        {
            unitSlot.Init(rewardBox.rewardValue);
            unitSlot.ShowName(false);
            unitSlot.ShowLevel(false);

            var characterInfo = GameDB.instance.GetCharacterInfo(rewardBox.rewardValue);
            if (characterInfo != null)
            {
                uiName.text = characterInfo.name;

                uiClassIcon.gameObject.SetActive(true);
                uiClassIcon.spriteName = characterInfo.GetClassIcon();
            }
        }
        else if (rewardBox.rewardType == (int)GiftType.WEAPON)
        {
            weaponSlotUI.UpdateSlotUI(rewardBox.rewardValue);

            var weaponInfo = GameDB.instance.GetWeaponInfo(rewardBox.rewardValue);
            if (weaponInfo != null)
            {
                // Multiplies the current icon scale, so each call enlarges it by another factor of
                // 1.5.
                weaponSlotUI.uiIcon.transform.localScale *= 1.5f;

                uiName.text = weaponInfo.name;

                uiClassIcon.gameObject.SetActive(true);
                uiClassIcon.spriteName = WeaponHelper.GetClassIcon(weaponInfo.class_type);
                // Only weapons move the class icon; the character branch keeps the prefab's
                // position.
                uiClassIcon.transform.localPosition = new Vector3(-42, 160, -5);
            }
        }
        else if (rewardBox.rewardType == (int)GiftType.SILVER)
        {
            // The label is a localized prefix followed by the amount, for example the prefix plus
            // "500" for a reward value of 500.
            uiName.text = Localization.instance.Get("RANDOMREWARDBI_MSG01") + rewardBox.rewardValue.ToString();
            uiClassIcon.gameObject.SetActive(false);
        }
        else if (rewardBox.rewardType == (int)GiftType.SOULSTONE)
        {
            // For soul stones rewardValue is a character id, used again below for the name, and
            // rewardCount is the quantity.
            soulStone.UpdateRewardSlot(rewardBox.rewardValue, rewardBox.rewardCount);
            uiClassIcon.gameObject.SetActive(false);
            var character = GameDB.instance.GetCharacterInfo(rewardBox.rewardValue);
            if (character != null)
            {
                uiName.text = string.Format(Localization.instance.Get("SOULSTONE_ITEM_DESC"), character.name);
            }
        }
        else if (rewardBox.rewardType == (int)GiftType.SUMMON_STONE)
        {
            uiName.text = Localization.instance.Get("SUMMONSTONE_MSG02") + rewardBox.rewardValue.ToString();
            uiClassIcon.gameObject.SetActive(false);
        }
        else if (rewardBox.rewardType == (int)GiftType.CRYSTAL)
        {
            uiName.text = Localization.instance.Get("SUMMONSTONE_MSG03") + rewardBox.rewardValue.ToString();
            uiClassIcon.gameObject.SetActive(false);
        }
        else if (rewardBox.rewardType == (int)GiftType.GUILD_POINT)
        {
            uiName.text = Localization.instance.Get("GUILD_POINT") + rewardBox.rewardValue.ToString();
            uiClassIcon.gameObject.SetActive(false);
        }
        // Kept for ShowInfo, which runs after the box is set up.
        this.rewardType = rewardBox.rewardType;
        this.rewardValue = rewardBox.rewardValue;
        // The reward stays hidden until DisplayEffect turns it on at the reveal.
        objReward.SetActive(false);
    }

    /// <summary>
    /// Runs 0.8 seconds after the position tween ends, reveals the reward, then waits another 0.5
    /// seconds before input is released, 1.3 seconds in all.
    /// </summary>
    IEnumerator DisplayEffect()
    {
        // Resets to the tween's start scale so the reward grows from 'from' when rewardScale plays
        // below.
        rewardScale.transform.localScale = rewardScale.from;

        yield return new WaitForSeconds(0.8f);

        // The Spin that ArrangeBox enabled is turned off before the background object is hidden.
        uiBoxButton.transform.FindChild("Background").gameObject.GetComponent<Spin>().enabled = false;
        uiBoxButton.transform.FindChild("Background").gameObject.SetActive(false);

        objReward.SetActive(true);
        RewardFade(true);

        BoxOpenEffect();

        AudioClip clip = Resources.Load("SoundClip/GAME_RESULT_REWARD") as AudioClip;
        SoundManager.Inst.Play(clip);

        rewardScale.Play(true);

        SoundManager.Inst.Play("CHARACTER_OPEN_EFFECT_END_1");

        objGetItemNotice.GetComponent<TweenAlpha>().Play(true);

        uiLight.SetActive(false);
        uiQuestionMark.SetActive(false);

        yield return new WaitForSeconds(0.5f);

        // Releases the lock taken in SetInfo.
        CommonTools.UnlockInputForNGUI();

        // Only the first box calls DisplayButton, so the buttons are set up once rather than once
        // per box.
        if(boxIndex == 0)
        {
            randomRewardPanel.DisplayButton();
        }
    }

    /// <summary>
    /// Invoked by name through twPosion.callWhenFinished, which ArrangeBox sets to this method.
    /// </summary>
    void OnArrangeBoxFinished()
    {
        StartCoroutine(DisplayEffect());
    }

    void DisplayItem(GiftType type)
    {
        // The silver coin is hidden by disabling its sprite, while the other visuals are turned
        // off with SetActive.
        uiSilverCoin.enabled = false;
        unitSlot.gameObject.SetActive(false);
        weaponSlotUI.gameObject.SetActive(false);
        soulStone.gameObject.SetActive(false);
        uiSummonStone.gameObject.SetActive(false);
        uiCrystal.gameObject.SetActive(false);
        uiGuildPoint.gameObject.SetActive(false);

        if (type == GiftType.CHARACTER)
        {
            unitSlot.gameObject.SetActive(true);
        }
        else if (type == GiftType.WEAPON)
        {
            weaponSlotUI.gameObject.SetActive(true);
        }
        else if (type == GiftType.SILVER)
        {
            uiSilverCoin.enabled = true;
        }
        else if (type == GiftType.SOULSTONE)
        {
            soulStone.gameObject.SetActive(true);
        }
        else if (type == GiftType.SUMMON_STONE)
        {
            uiSummonStone.gameObject.SetActive(true);
        }
        else if (type == GiftType.CRYSTAL)
        {
            uiCrystal.gameObject.SetActive(true);
        }
        else if (type == GiftType.GUILD_POINT)
        {
            uiGuildPoint.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Places a detail view under the camera of the first UIRoot for weapon or character rewards;
    /// other types open nothing.
    /// </summary>
    void ShowInfo()
    {
        var uiRoot = UIRoot.list[0];
        var cameraFound = uiRoot.GetComponentInChildren<Camera>();

        if (rewardType == (int)GiftType.WEAPON)
        {
            var weaponDetailTypePanel = CommonTools.AddChild(cameraFound.gameObject,
                                        Resources.Load("Prefabs/UI/Weapon/WeaponDetailInfoPanel") as GameObject);
            if (weaponDetailTypePanel != null)
            {
                // Keeps the prefab's x and y and fixes only z at -60.
                weaponDetailTypePanel.transform.localPosition = new Vector3(weaponDetailTypePanel.transform.localPosition.x,
                                                                            weaponDetailTypePanel.transform.localPosition.y,
                                                                            -60);
                weaponDetailTypePanel.GetComponent<WeaponDetailInfoPanel>().UpdateInfo(rewardValue, 0);
                weaponDetailTypePanel.GetComponent<UIPanel>().Refresh();
            }
        }
        else if (rewardType == (int)GiftType.CHARACTER)
        {
            var characterInfo = CharacterInfoUI.Show(rewardValue);
            // The character view keeps its x and y and gets z set to -120.
            characterInfo.transform.localPosition = new Vector3(characterInfo.transform.localPosition.x,
                                                                characterInfo.transform.localPosition.y,
                                                                -120);
        }
    }

    /// <summary>
    /// Plays the NGUI alpha tween in the given direction and then resets it; when the character
    /// slot is shown, its tk2d alpha tween is driven the same way so the character sprite fades
    /// with the rest.
    /// </summary>
    void RewardFade(bool isFadeIn)
    {
        twAlphaReward.Play(isFadeIn);
        twAlphaReward.Reset();

        if(unitSlot.gameObject.activeSelf)
        {
            var tweenAlpha = unitSlot.GetComponentInChildren<tk2dTweenAlpha>();
            tweenAlpha.Play(isFadeIn);
            tweenAlpha.Reset();            
        }
    }

    /// <summary>
    /// Sets the reward panel's alpha directly, and for a visible character slot copies the same
    /// alpha onto the tk2d sprite while keeping its colour.
    /// </summary>
    void RewardAlpha(float alphaValue)
    {
        objReward.GetComponent<UIPanel>().alpha = alphaValue;

        if(unitSlot.gameObject.activeSelf)
        {
            var anim = this.GetComponentInChildren<tk2dAnimatedSprite>();
            anim.color = new Color(anim.color.r, anim.color.g, anim.color.b, alphaValue);
        }
    }

    /// <summary>
    /// Spawns the open effect under the box and hides the magic circle as the box opens.
    /// </summary>
    void BoxOpenEffect()
    {
        CommonTools.AddChild(uiBoxButton.gameObject, boxOpenPrefab);
        uiMagicCircle.SetActive(false);
    }

    /// <summary>
    /// Spawns the shuffle effect only while no earlier one exists. The effect is detached from the
    /// box with its z set to -1 so it stays where it appeared, and it is destroyed after one
    /// second.
    /// </summary>
    void BoxShuffleEffect()
    {
        if (null == boxShuffleEffectobj)
        {
            boxShuffleEffectobj = CommonTools.AddChild(uiBoxButton.gameObject, boxShufflePrefab);
            Vector3 boxPos;
            Vector3 boxBeforePos = boxShuffleEffectobj.transform.position;
            boxPos = new Vector3(boxBeforePos.x, boxShuffleEffectobj.transform.position.y, -1.0f);
            boxShuffleEffectobj.transform.position = boxPos;
            boxShuffleEffectobj.transform.parent = null;
            Destroy(boxShuffleEffectobj, 1);
        }
    }
}
