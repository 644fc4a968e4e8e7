/*
 * Fills a small character card from a character id, strength grade and level, even for a character
 * the player does not own. It builds a temporary UserOwnedCharacter with serial -1, sets its
 * level, then reads the name and each stat from it into the labels. The portrait is drawn at 0.55
 * scale.
 */
using UnityEngine;

public class CharacterSimpleInfoPrefab : MonoBehaviour
{

    //------------------ 내부변수들 -------------------------
    public UIAnimationCharacter characterAni;

    public UILabel defLabel;

    public UILabel hpLabel;

    public UILabel massLabel;

    public UILabel powerLabel;

    public UILabel speedLabel;

    public UILabel nameLabel;


    //------------------ 공개함수들 ------------------
    public void SetCharacter(int characterId, int strengthGrade, int level)
    {
        characterAni.SetCharacter(characterId, strengthGrade, 0.55f);

        UserDB.UserOwnedCharacter tempUserChar = new UserDB.UserOwnedCharacter(-1, characterId, strengthGrade, 0, null, null);

        nameLabel.text = tempUserChar.characterInfo.name;
        // The level is set after construction and before any stat getter runs, so every stat below
        // reflects the requested level.
        tempUserChar.level = level;
        defLabel.text = tempUserChar.GetDefenseStat(-1).ToString();
        hpLabel.text = tempUserChar.GetHPStat(-1).ToString();
        massLabel.text = tempUserChar.GetMassStat(-1).ToString();
        powerLabel.text = tempUserChar.GetPowerStat(-1).ToString();
        speedLabel.text = tempUserChar.GetSpeedStat(-1).ToString();
    }
}
