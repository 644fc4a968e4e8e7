/*
 * Runs a popup that confirms raising one skill's level by one, then plays the result. Show loads
 * the prefab under the first UIRoot's camera, stores the slot details and calls SetInfo. SetInfo
 * fills the left (current) and right (next level) columns, the cost and the carried silver. OnOk
 * checks that the level-up is allowed and affordable, then sends the request. The network callback
 * subtracts the silver, writes the new level into the owned character and starts LevelUpDramatic,
 * which shows the old level with the effect for two seconds and then calls SetInfo with the new
 * level, ready for another level-up.
 */
using System;
using System.Linq.Expressions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterSkillLevelUpConfirmUI : MonoBehaviour {
    public CharacterSkillInfoPrefab SkillInfoTemplate;
    public GameObject SkillInfoPos;
    /// <summary>
    /// Panel made in Awake from SkillInfoTemplate. SetInfo and LevelUpDramatic use it, so neither
    /// can run before Awake.
    /// </summary>
    CharacterSkillInfoPrefab SkillInfoSet;

    public Transform Left;
    public Transform Right;

    public UILabel CostLabel;

    public GameObject OkButton;
    public GameObject CancelButton;

    public GameObject DescLabel;
    public GameObject DescLabelPlus;

    public CharacterSkillListItem parent;

    /// <summary>
    /// Only the record that matches the overload is set: the leader SetInfo fills leaderSkillInfo
    /// and the other overload fills skillInfo. OnOk and Dramatic_LevelUp pick one of them by
    /// skillslotType, so that type must match the overload used.
    /// </summary>
    GameDB.LeaderSkillInfo leaderSkillInfo;
    GameDB.SkillInfo skillInfo;
    /// <summary>
    /// beforeLevel is the level shown on the left and the level used for the cost. SetInfo always
    /// sets level to beforeLevel + 1.
    /// </summary>
    private int beforeLevel;
    private int level;

    private SkillSlotType skillslotType;
    private int slotIndex;
    /// <summary>
    /// Passed to parent.IsPossibleLevelUpSkill in OnOk.
    /// </summary>
    private int strengthGrade;


    /// <summary>
    /// Shows UserDB silver. Its parent object is hidden at max level.
    /// </summary>
    public UILabel carryGold;

    public static void Show(int strengthGrade, GameDB.SkillInfo skillInfo, int level, SkillSlotType type, int slotIndex, CharacterSkillListItem parent, ConfirmDelegate onConfirm)
    {
        UIRoot root = UIRoot.list[0];
        Camera back = root.GetComponentInChildren<Camera>();

        GameObject popup = CommonTools.AddChild(back.gameObject, Resources.Load("Prefabs/CharacterSkillLevelUpConfirmUI") as GameObject, true);
        CharacterSkillLevelUpConfirmUI self = popup.GetComponent<CharacterSkillLevelUpConfirmUI>();

        if (self.DescLabelPlus != null && self.DescLabel != null)
        {
            // DescLabelPlus is shown and DescLabel raised to y -121 only when the skill gains
            // nothing per level in value, probability or HP range and turn_add is below 1.
            // Otherwise DescLabel sits at -136. SetInfo, called at the end, sets both labels'
            // active state again.
            if (skillInfo.value_add == 0 && skillInfo.probability_add == 0 && skillInfo.condition_hp_min_add == 0 && skillInfo.condition_hp_max_add == 0 && skillInfo.turn_add < 1)
            {
                self.DescLabelPlus.SetActive(true);
                self.DescLabel.transform.localPosition = new Vector3(0f, -121f, -1);
            }
            else
            {
                self.DescLabelPlus.SetActive(false);
                self.DescLabel.transform.localPosition = new Vector3(0f, -136f, -1);
            }
        }
        self.parent = parent;
        self.strengthGrade = strengthGrade;
        self.skillslotType = type;
        self.slotIndex = slotIndex;
        self.SetInfo(skillInfo, level);
    }

    public static void Show(int strengthGrade, GameDB.LeaderSkillInfo skillInfo, int level, SkillSlotType type, int slotIndex, CharacterSkillListItem parent, ConfirmDelegate onConfirm)
    {
        UIRoot root = UIRoot.list[0];
        Camera back = root.GetComponentInChildren<Camera>();

        GameObject popup = CommonTools.AddChild(back.gameObject, Resources.Load("Prefabs/CharacterSkillLevelUpConfirmUI") as GameObject, true);
        CharacterSkillLevelUpConfirmUI self = popup.GetComponent<CharacterSkillLevelUpConfirmUI>();

        if (self.DescLabelPlus != null && self.DescLabel != null)
        {
            // The leader check leaves out the HP condition fields and tests only value,
            // probability and turn.
            if (skillInfo.value_add == 0 && skillInfo.probability_add == 0 && skillInfo.turn_add < 1)
            {
                self.DescLabelPlus.SetActive(true);
                self.DescLabel.transform.localPosition = new Vector3(0f, -121f, -1);
            }
            else
            {
                self.DescLabelPlus.SetActive(false);
                self.DescLabel.transform.localPosition = new Vector3(0f, -136f, -1);
            }
        }
        self.parent = parent;
        self.strengthGrade = strengthGrade;
        self.skillslotType = type;
        self.slotIndex = slotIndex;
        self.SetInfo(skillInfo, level);
    }

    void Awake() {
        SkillInfoSet = CommonTools.AddChild(SkillInfoPos, SkillInfoTemplate.gameObject, false).GetComponent<CharacterSkillInfoPrefab>();
    }

    /// <summary>
    /// OK and Cancel are hidden while the effect plays, so neither can be pressed during the two
    /// seconds. The buttons come back before the final SetInfo so that, when the new level is 30,
    /// SetInfo's max branch can hide OK again. For example, going from 29 to 30 shows LV.29 to
    /// LV.30 with the effect, then the max-level message.
    /// </summary>
    public IEnumerator LevelUpDramatic(GameDB.LeaderSkillInfo skillInfo, int beforeLevel, int level) {
        SkillInfoSet.DisplayStrengthEffect(true);
        OkButton.SetActive(false);
        CancelButton.SetActive(false);
        SetInfo(skillInfo, beforeLevel);
        yield return new WaitForSeconds(2f);
        SkillInfoSet.DisplayStrengthEffect(false);
        OkButton.SetActive(true);
        CancelButton.SetActive(true);
        SetInfo(skillInfo, level);

        // Only the leader overload reports the tutorial step for the end of the strengthening
        // effect.
        if (FETutorial.IsActive()) {
            FETutorial.inst.ClearCheck(TutorialData.ClearCheckTiming.EndDramaticSkillStrength);
        }
        yield return null;
    }

    public IEnumerator LevelUpDramatic(GameDB.SkillInfo skillInfo, int beforeLevel, int level) {
        SkillInfoSet.DisplayStrengthEffect(true);
        OkButton.SetActive(false);
        CancelButton.SetActive(false);
        SetInfo(skillInfo, beforeLevel);
        yield return new WaitForSeconds(2f);
        SkillInfoSet.DisplayStrengthEffect(false);
        OkButton.SetActive(true);
        CancelButton.SetActive(true);
        SetInfo(skillInfo, level);
        yield return null;
    }

    public void SetInfo(GameDB.LeaderSkillInfo skillInfo, int currentLevel)
    {
        leaderSkillInfo = skillInfo;
        // Example: currentLevel 12 sets level to 13 and beforeLevel to 12, shows LV.12 on the left
        // and LV.13 on the right, and asks GameDB for the cost at the skill's grade and level 12.
        this.level = currentLevel + 1;
        this.beforeLevel = currentLevel;

        SkillInfoSet.SetSkillLevelUpInfo(skillInfo, currentLevel);

        Left.FindChild("SkillDescLabel").GetComponent<UILabel>().text = LeaderSkillHelper.MakeSkillDesc(currentLevel, skillInfo);
        Left.FindChild("SkillLevel").GetComponent<UILabel>().text = "LV." + currentLevel.ToString();
        // beforeLevel was just set to currentLevel, so this tests the shown level: below 30 shows
        // the next level and its cost, and 30 or above shows the max message.
        if (beforeLevel < 30)
        {
            Right.FindChild("SkillDescLabel").GetComponent<UILabel>().text = LeaderSkillHelper.MakeSkillDesc(currentLevel + 1, skillInfo);
            Right.FindChild("SkillLevel").GetComponent<UILabel>().text = "LV." + (currentLevel + 1).ToString();
            int cost = GameDB.instance.GetSkillStrengthCost(skillInfo.skill_grade, currentLevel);
            CostLabel.text = cost.ToString();

            DescLabel.SetActive(false);
            DescLabelPlus.SetActive(false);
            carryGold.transform.parent.gameObject.SetActive(true);
            carryGold.text = UserDB.instance.silver.ToString();
        }
        else
        {
            // At max level, OK and the right level label are hidden and Cancel moves to x 0,
            // keeping its y and z.
            DescLabel.SetActive(false);
            OkButton.SetActive(false);

            Right.FindChild("SkillLevel").gameObject.SetActive(false);
            Right.FindChild("SkillDescLabel").GetComponent<UILabel>().text = Localization.instance.Get("SKILL_MAX_LEVEL_MSG");
            CancelButton.transform.localPosition = new Vector3(0f, CancelButton.transform.localPosition.y, CancelButton.transform.localPosition.z);//now CancelButton is center
            carryGold.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same flow as the leader overload, but it uses SkillHelper and fills skillInfo.
    /// </summary>
    public void SetInfo(GameDB.SkillInfo skillInfo, int currentLevel)
    {
        this.skillInfo = skillInfo;
        this.level = currentLevel + 1;
        this.beforeLevel = currentLevel;

        SkillInfoSet.SetSkillLevelUpInfo(skillInfo, currentLevel);

        Left.FindChild("SkillDescLabel").GetComponent<UILabel>().text = SkillHelper.MakeSkillDesc(currentLevel, skillInfo);
        Left.FindChild("SkillLevel").GetComponent<UILabel>().text = "LV." + currentLevel.ToString();
        if (beforeLevel < 30)
        {
            Right.FindChild("SkillDescLabel").GetComponent<UILabel>().text = SkillHelper.MakeSkillDesc(currentLevel + 1, skillInfo);
            Right.FindChild("SkillLevel").GetComponent<UILabel>().text = "LV." + (currentLevel + 1).ToString();
            int cost = GameDB.instance.GetSkillStrengthCost(skillInfo.skill_grade, currentLevel);
            CostLabel.text = cost.ToString();

            DescLabel.SetActive(false);
            DescLabelPlus.SetActive(false);
            carryGold.transform.parent.gameObject.SetActive(true);
            carryGold.text = UserDB.instance.silver.ToString();
        }
        else
        {
            DescLabel.SetActive(false);
            OkButton.SetActive(false);

            Right.FindChild("SkillLevel").gameObject.SetActive(false);
            Right.FindChild("SkillDescLabel").GetComponent<UILabel>().text = Localization.instance.Get("SKILL_MAX_LEVEL_MSG");
            CancelButton.transform.localPosition = new Vector3(0f, CancelButton.transform.localPosition.y,CancelButton.transform.localPosition.z);//now CancelButton is center
            carryGold.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Destroying the popup also stops any coroutine it started, including a pending level-up
    /// request or a running effect.
    /// </summary>
    void OnCancel() {
        if (FETutorial.IsActive()) {
            FETutorial.inst.ClearCheck(TutorialData.ClearCheckTiming.CloseSkillStrengthPopup);
        }
        Destroy(gameObject);
    }

    void OnOk() {
        if (FETutorial.IsActive()) {
            FETutorial.inst.ClearCheck(TutorialData.ClearCheckTiming.ClickBtnOk);
        }

        // Checked again when OK is pressed: if the parent no longer allows the level-up, its list
        // is refreshed and a message is shown instead of sending a request.
        if (parent.IsPossibleLevelUpSkill(strengthGrade) == false)
        {
            parent.Refresh();
            CommonTools.MessageBox(Localization.instance.Get("SKILL_CANNOT_LEVEL_UP"));
            return;
        }

        // The cost uses beforeLevel, the level currently on the left. A negative cost from GameDB
        // is treated as invalid skill data.
        int beforeLevelUpCost = 0;
        if (skillslotType == SkillSlotType.LeaderSkill)
        {
            beforeLevelUpCost = GameDB.instance.GetSkillStrengthCost(leaderSkillInfo.skill_grade, beforeLevel);
        }
        else
        {
            beforeLevelUpCost = GameDB.instance.GetSkillStrengthCost(skillInfo.skill_grade, beforeLevel);
        }
        if (beforeLevelUpCost < 0)
        {
            CommonTools.MessageBox(Localization.instance.Get("SKILL_INVALID_INFO_MSG"));
            return;
        }
        // The request is sent only when CommonTools.CheckMoney approves the silver amount. The two
        // flags are true for a leader slot or a character skill slot respectively; for other slot
        // types both are false, and slotIndex identifies the slot.
        if (CommonTools.CheckMoney(MoneyType.Silver, beforeLevelUpCost))
        {
            StartCoroutine(NetworkManager.instance.RequestSkillLevelUp(CharacterSKillMgrUI.instance.characterSrl, skillslotType == SkillSlotType.LeaderSkill, skillslotType == SkillSlotType.CharacterSkill, slotIndex, OnLevelUpSkillNetworkResult));
        }
    }

    void OnLevelUpSkillNetworkResult(Dictionary<string, object> result, string error)
    {
        // On error nothing local changes: silver, levels and the popup stay as they were.
        if (!string.IsNullOrEmpty(error))
        {
            return;
        }

        long characterSrl = CharacterSKillMgrUI.instance.characterSrl;
        UserDB.UserOwnedCharacter userCharacter = UserDB.instance.GetUserOwnedCharacter(characterSrl);

        // Local silver is reduced by the cost the server reports, not by the cost computed in
        // OnOk.
        int useSilver = Convert.ToInt32(result["SILVER_COST"]);
        UserDB.instance.silver -= useSilver;
        
        int updatedSkillLevel = Convert.ToInt32(result["UPDATED_SKILL_LEVEL"]);
        // The new level is written to each slot field whose key appears in the result. For an
        // added slot, the stored slotIndex picks the array entry, not the key's value.
        if (result.ContainsKey("LEADER_SKILL_LV"))
        {
            userCharacter.leader_skill_lv = updatedSkillLevel;
        }
        if (result.ContainsKey("CHARACTER_SKILL_LV"))
        {
            userCharacter.character_skill_lv = updatedSkillLevel;
        }
        if (result.ContainsKey("ADDED_SKILL_SLOT_INDEX"))
        {
            userCharacter.added_skill_lv[slotIndex] = updatedSkillLevel;
        }

        // 데일리 미션 조건 체크
        if (result.ContainsKey("DAILY_QUEST"))
        {
            Dictionary<string, object> dailyQuestResult = result["DAILY_QUEST"] as Dictionary<string, object>;
            NetworkCommonHandler.instance.OnDailyQuestComplete(dailyQuestResult);
        }
        // 연출
        Dramatic_LevelUp();

        parent.Refresh();
    }

    private void Dramatic_LevelUp()
    {
        if (skillslotType == SkillSlotType.LeaderSkill)
        {
            StartCoroutine(LevelUpDramatic(leaderSkillInfo, beforeLevel, level));
        }
        else
        {
            StartCoroutine(LevelUpDramatic(skillInfo, beforeLevel, level));
        }
        // The effect is placed 10 below the popup's local z: for example, z -5 gives -15.
        CharacterHelper.PlayTeamPowerUpEffect(((transform.localPosition.z) - 10f));
    }
}
