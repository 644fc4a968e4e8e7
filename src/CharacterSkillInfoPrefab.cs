/*
 * Fills one skill panel's NGUI widgets from a regular or leader skill record, in a plain info
 * layout, a level-up popup layout and a side-by-side change layout. Each fill method turns on the
 * widgets it uses and sets sprite names and label text. The level-up and change layouts also
 * restyle the name label. Empty hides the widgets and shows the lock children, and
 * SetSkillLevelUpInfo (regular skills) and the right side of SetSkillChangeInfo hide those
 * children again. DisplayStrengthEffect adds and removes a child effect object that is tracked in
 * one field.
 */
using UnityEngine;

public class CharacterSkillInfoPrefab : MonoBehaviour {

    public UILabel SkillNameLabel;
    public UILabel SKillLevelLabel;
    public UISprite SkillGradeSprite;
    public UISprite SkillIconSprite;
    public GameObject NewMark;
    public GameObject StrengthEffect;
    /// <summary>
    /// Holds the instance made by the latest DisplayStrengthEffect(true) call, and only that
    /// instance is destroyed by DisplayStrengthEffect(false).
    /// </summary>
    public GameObject objStrengthEffect;

    public UILabel SkillDesc;

    /// <summary>
    /// Indexed by skill_grade, so grades must be 0 to 5: 0 picks the E sprite and 5 picks the S
    /// sprite, and any other value throws IndexOutOfRangeException.
    /// </summary>
    private static readonly string[] skillGradeSpriteName = { "Unit_SkillClass5_E", "Unit_SkillClass4_D", "Unit_SkillClass3_C", "Unit_SkillClass2_B", "Unit_SkillClass1_A", "Unit_SkillClass0_S" };

    public void SetSkillInfo(GameDB.SkillInfo skillInfo, int level, bool showNewMark = false)
    {
        SkillGradeSprite.gameObject.SetActive(true);
        SkillGradeSprite.spriteName = skillGradeSpriteName[skillInfo.skill_grade];

        SkillNameLabel.gameObject.SetActive(true);
        SkillNameLabel.text = skillInfo.name;

        SKillLevelLabel.gameObject.SetActive(true);
        // Levels below 1 show as LV.1. Level 30 or above, or a skill that can't be strengthened,
        // shows MAX instead: for example, level 12 gives LV.12 and level 30 gives MAX.
        SKillLevelLabel.text = string.Format("LV.{0}", level >= 1 ? level : 1);
        if (level >= 30) {
            SKillLevelLabel.text = "MAX";
        }
        else if(!skillInfo.enable_skill_strength) {
            SKillLevelLabel.text = "MAX";
        }

        SkillDesc.gameObject.SetActive(true);
        SkillDesc.text = SkillHelper.MakeSkillDesc(level, skillInfo);

        // For a skill that can't be strengthened, the description is the level-30 text placed into
        // the localized CANT_STRENGTH2 format, whatever level was passed.
        if (!skillInfo.enable_skill_strength)
        {
            SkillDesc.text = string.Format(Localization.instance.Get("CANT_STRENGTH2"), SkillHelper.MakeSkillDesc(30, skillInfo));
        }

        SkillIconSprite.gameObject.SetActive(true);
        SkillIconSprite.spriteName = skillInfo.icon;
        NewMark.SetActive(showNewMark);
    }

    /// <summary>
    /// Same steps as the regular overload, except the level isn't clamped to 1 and SkillDesc only
    /// gets its text, without being reactivated.
    /// </summary>
    public void SetSkillInfo(GameDB.LeaderSkillInfo skillInfo, int level, bool showNewMark = false)
    {
        SkillGradeSprite.gameObject.SetActive(true);
        SkillGradeSprite.spriteName = skillGradeSpriteName[skillInfo.skill_grade];

        SkillNameLabel.gameObject.SetActive(true);
        SkillNameLabel.text = skillInfo.name;

        SKillLevelLabel.gameObject.SetActive(true);
        SKillLevelLabel.text = string.Format("LV.{0}", level);
        if (!skillInfo.enable_skill_strength)
        {
            SKillLevelLabel.text = "MAX";
        }
        else if (level >= 30)
        {
            SKillLevelLabel.text = "MAX";
        }

        SkillDesc.text = LeaderSkillHelper.MakeSkillDesc(level, skillInfo);

        if (!skillInfo.enable_skill_strength)
        {
            SkillDesc.text = string.Format(Localization.instance.Get("CANT_STRENGTH2"), LeaderSkillHelper.MakeSkillDesc(30, skillInfo));
        }

        SkillIconSprite.gameObject.SetActive(true);
        SkillIconSprite.spriteName = skillInfo.icon;
        NewMark.SetActive(showNewMark);
    }

    /// <summary>
    /// Shows a locked slot. The three FindChild lookups have no null check, so the prefab must have
    /// SkillLevelBG, LockBG and Lock children. NewMark is left as it is.
    /// </summary>
    public void Empty() {
        SkillGradeSprite.gameObject.SetActive(false);
        SkillNameLabel.gameObject.SetActive(false);
        SKillLevelLabel.gameObject.SetActive(false);
        SkillIconSprite.gameObject.SetActive(false);
        SkillDesc.gameObject.SetActive(false);

        transform.FindChild("SkillLevelBG").gameObject.SetActive(false);
        transform.FindChild("LockBG").gameObject.SetActive(true);
        transform.FindChild("Lock").gameObject.SetActive(true);
    }

    public void SetSkillLevelUpInfo(GameDB.SkillInfo skillInfo, int level)
    {
        // Reverses Empty's lock state. Each lookup is null-checked, so prefabs without these
        // children still work here.
        if (transform.FindChild("LockBG")) {
            transform.FindChild("LockBG").gameObject.SetActive(false);
        }

        if (transform.FindChild("Lock")) {
            transform.FindChild("Lock").gameObject.SetActive(false);
        }

        if (transform.FindChild("SkillLevelBG")) {
            transform.FindChild("SkillLevelBG").gameObject.SetActive(true);
        }

        SkillGradeSprite.gameObject.SetActive(true);
        SkillGradeSprite.spriteName = skillGradeSpriteName[skillInfo.skill_grade];

        SkillNameLabel.gameObject.SetActive(true);
        SkillNameLabel.text = skillInfo.name;
        // The name label gets a fixed brown color, a scale of 26 and a left offset for the popup
        // layout. These stay until set again, because SetSkillInfo does not reset them.
        SkillNameLabel.color = new Color32(70, 45, 35, 255);
        SkillNameLabel.transform.localScale = new Vector3(26, 26, 1);
        SkillNameLabel.transform.localPosition = new Vector3(-50, 0, -2);

        SKillLevelLabel.gameObject.SetActive(true);
        SKillLevelLabel.text = string.Format("LV.{0}", level >= 1 ? level : 1);
        // Unlike SetSkillInfo, a level of 30 or more still shows LV.n here. Only a skill that
        // can't be strengthened shows MAX.
        if (!skillInfo.enable_skill_strength)
        {
            SKillLevelLabel.text = "MAX";
        }

        SkillDesc.gameObject.SetActive(false);

        SkillIconSprite.gameObject.SetActive(true);
        SkillIconSprite.spriteName = skillInfo.icon;
    }

    /// <summary>
    /// Leader variant: it does not touch the lock children, and it shows the raw level with no
    /// clamp and no MAX text.
    /// </summary>
    public void SetSkillLevelUpInfo(GameDB.LeaderSkillInfo skillInfo, int level)
    {
        SkillGradeSprite.gameObject.SetActive(true);
        SkillGradeSprite.spriteName = skillGradeSpriteName[skillInfo.skill_grade];

        SkillNameLabel.gameObject.SetActive(true);
        SkillNameLabel.text = skillInfo.name;
        SkillNameLabel.color = new Color32(70, 45, 35, 255);
        SkillNameLabel.transform.localScale = new Vector3(26, 26, 1);
        SkillNameLabel.transform.localPosition = new Vector3(-50, 0, -2);

        SKillLevelLabel.gameObject.SetActive(true);
        SKillLevelLabel.text = string.Format("LV.{0}", level);

        SkillDesc.gameObject.SetActive(false);

        SkillIconSprite.gameObject.SetActive(true);
        SkillIconSprite.spriteName = skillInfo.icon;
    }

    public void SetSkillChangeInfo(GameDB.SkillInfo skillInfo, int level, bool isRight)
    {
        SkillGradeSprite.gameObject.SetActive(true);
        SkillGradeSprite.spriteName = skillGradeSpriteName[skillInfo.skill_grade];

        SkillNameLabel.gameObject.SetActive(true);
        // Centers the name for the change layout before it is moved to (-120, -70).
        SkillNameLabel.pivot = UIWidget.Pivot.Center;
        SkillNameLabel.text = skillInfo.name;
        SkillNameLabel.color = new Color32(70, 45, 35, 255);
        SkillNameLabel.transform.localScale = new Vector3(26, 26, 1);
        SkillNameLabel.transform.localPosition = new Vector3(-120, -70, -2);

        if (isRight)
        {
            if (transform.FindChild("LockBG"))
            {
                transform.FindChild("LockBG").gameObject.SetActive(false);
            }

            if (transform.FindChild("Lock"))
            {
                transform.FindChild("Lock").gameObject.SetActive(false);
            }

            if (transform.FindChild("SkillLevelBG"))
            {
                transform.FindChild("SkillLevelBG").gameObject.SetActive(true);
            }

            // This runs after the brown color above, so the right-hand skill ends up with a red
            // name while the left keeps brown. Only the right side clears the lock children.
            SkillNameLabel.color = new Color32(155, 40, 55, 255);
        }


        SKillLevelLabel.gameObject.SetActive(true);
        SKillLevelLabel.text = string.Format("LV.{0}", level >= 1 ? level : 1);
        if (!skillInfo.enable_skill_strength)
        {
            SKillLevelLabel.text = "MAX";
        }

        SkillDesc.gameObject.SetActive(false);

        SkillIconSprite.gameObject.SetActive(true);
        SkillIconSprite.spriteName = skillInfo.icon;
    }

    /// <summary>
    /// true instantiates StrengthEffect as a child and keeps it in objStrengthEffect; false
    /// destroys that kept object. A second true before a false overwrites the field, so only the
    /// newest effect is then destroyed.
    /// </summary>
    public void DisplayStrengthEffect(bool flag) {
        if (flag) {
            objStrengthEffect = CommonTools.AddChild(gameObject, StrengthEffect, true);
        }
        else {
            Destroy(objStrengthEffect);
        }
    }
}
