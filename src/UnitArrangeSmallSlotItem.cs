/*
 * Compact version of the arrangement slot that shows the lock state and an owned character's
 * grade, class icon, level, strength and animated sprite, with no illustration, name, or alarms.
 * SetSlotIdx sets IsLock and must run before SetCharacter, which does nothing on a locked slot.
 */
using System;

using UnityEngine;

public class UnitArrangeSmallSlotItem : MonoBehaviour
{
    public GameObject characterInfoPanel;
    public GameObject lockPanel;
    public ClassGrade gradeUI;
    public UIAnimationCharacter charAniSprite;
    public UILabel levelLabel;
    public UILabel strengthLabel;
    public UILabel lockReleaseLabel;
    public UISprite classIcon;

    public int slotIdx { get; private set; }

    public bool IsLock { get; private set; }
    public long characterSrl { get; private set; }
    public int strengthGrade { get; private set; }
    public int level { get; private set; }
    public int grade { get; private set; }

    public CharacterClass classType { get; private set; }

    void Awake()
    {
        characterInfoPanel.SetActive(false);
    }

    /// <summary>
    /// Same rule as the full slot: an index at or above maxTeamCharacter is locked, and the lock
    /// label shows the unlock level.
    /// </summary>
    public void SetSlotIdx(int idx)
    {
        slotIdx = idx;

        // 활성화 된 슬롯체크
        GameDB.UserLevelTable table = GameDB.instance.GetUserLevelTable(UserDB.instance.level);
        int maxTeamCharacter = table.maxTeamCharacter;

        // 레벨이 높아졌는데 저장은 안하는 경우가 있음
        if (maxTeamCharacter <= slotIdx)
        {
            IsLock = true;
            lockPanel.SetActive(true);
            lockReleaseLabel.text = GameDB.instance.GetUnlockLevel(slotIdx).ToString();
        }
        else
        {
            IsLock = false;
        }

    }

    /// <summary>
    /// On a locked slot characterSrl keeps its old value. A negative serial only hides the info
    /// panel, since this slot has no empty panel.
    /// </summary>
    public void SetCharacter(long charSrl)
    {
        if (IsLock) return;

        characterSrl = charSrl;

        if (charSrl < 0)
        {
            characterInfoPanel.SetActive(false);
        }
        else
        {
            characterInfoPanel.SetActive(true);

            UserDB.UserOwnedCharacter userChar = UserDB.instance.GetUserOwnedCharacter(charSrl);

            // 캐릭터 상태는 항상 업데이트한다 (변경될 수 있기 때문)
            strengthGrade = userChar.strengthGrade;
            classType = userChar.characterInfo.classType;

            level = userChar.level;
            grade = userChar.grade;

            gradeUI.UpdateGrade(grade);

            classIcon.spriteName = userChar.characterInfo.GetClassIcon(false);
            levelLabel.text = String.Format("Lv {0}", userChar.level);

            // Grade 5 shows "+5"; 0 or below shows "0". There is no deco background to toggle
            // here.
            if (strengthGrade > 0)
                strengthLabel.text = String.Format("+{0}", strengthGrade);
            else
                strengthLabel.text = "0";

            charAniSprite.SetCharacter(userChar.characterID, userChar.strengthGrade, 0.55f);
        }
    }
}
