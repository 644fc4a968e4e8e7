/*
 * Shows a compact character badge with level text, strength grade, class icon, leader marker and
 * an animated portrait at 0.55 scale. The serial overload looks up the owned character and its
 * slot in UserDB and forwards to the id overload.
 */
using UnityEngine;

public class CharacterSimpleInfoPrefab2 : MonoBehaviour
{

    //------------------ 내부변수들 -------------------------
    public UIAnimationCharacter characterAni;
    
    public UISprite classIcon;
	
    public UILabel levelLabel;

    public UILabel strengthLabel;

	public UISprite leaderIcon;

    //------------------ 공개함수들 ------------------
    public void SetCharacter(int characterId, int strengthGrade, int level, bool isLeader = false)
    {
        var info = GameDB.instance.GetCharacterInfo(characterId);

        levelLabel.text = "Lv " + level.ToString();

        // A grade of 3 shows "+3", while zero or a negative grade shows a plain "0" with no plus
        // sign.
        if (strengthGrade > 0)
        {
            strengthLabel.text = string.Format("+{0}", strengthGrade);
        }
        else
        {
            strengthLabel.text = "0";
        }

		leaderIcon.gameObject.SetActive(isLeader);

        classIcon.spriteName = info.GetClassIcon(false);

        characterAni.SetCharacter(characterId, strengthGrade, 0.55f);
    }

    public void SetCharacter(long charSrl)
    {
        UserDB.UserOwnedCharacter userchar = UserDB.instance.GetUserOwnedCharacter(charSrl);
        int slotID = UserDB.instance.GetSlotIDByCharacterSrl(charSrl);
        
        // Only slot id 0 counts as the leader slot, so every other slot id hides the leader icon.
        SetCharacter(userchar.characterID, userchar.strengthGrade, userchar.level, (slotID==0));
    }
}
