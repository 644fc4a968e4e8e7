/*
 * Fills a character display panel by looking up its child widgets by name under characterPanel. It
 * sets the animated sprite at scale 0.55, the class grade, level, name, class icon, the leader
 * icon and a strength label. The two overloads do the same work, one from an owned-character
 * record and one from raw id, level and strength grade.
 */
using UnityEngine;


public class CharacterSlotUI : MonoBehaviour
{
    public GameObject characterPanel;

    /// <summary>
    /// Name and grade come from the character's GameDB info. Level and strength come from the owned
    /// record.
    /// </summary>
    public void SetCharacter(UserDB.UserOwnedCharacter character)
    {
        var info = GameDB.instance.GetCharacterInfo(character.characterID);
        characterPanel.transform.FindChild("CharSprite").GetComponent<UIAnimationCharacter>().SetCharacter(character.characterID,character.strengthGrade,0.55f);
        characterPanel.transform.FindChild("ClassGrade").GetComponent<ClassGrade>().UpdateGrade(info.grade);
        characterPanel.transform.FindChild("LevelLabel").GetComponent<UILabel>().text = string.Format("Lv {0}", character.level);
        characterPanel.transform.FindChild("NameLabel").GetComponent<UILabel>().text = info.name;
        characterPanel.transform.FindChild("ClassIcon").GetComponent<UISprite>().spriteName = info.GetClassIcon(false);
        // The leader icon is switched on by both overloads and never switched off here.
        characterPanel.transform.FindChild("LeaderIcon").gameObject.SetActive(true);

        // Strength 2 shows "+2", and 0 or below leaves the label empty.
        if (character.strengthGrade > 0)
            characterPanel.transform.FindChild("StrengthLabel").GetComponent<UILabel>().text = "+"+character.strengthGrade.ToString();
        else
            characterPanel.transform.FindChild("StrengthLabel").GetComponent<UILabel>().text = string.Empty;
    }

    /// <summary>
    /// Builds the same display without an owned-character record, for example from values supplied
    /// elsewhere.
    /// </summary>
    public void SetCharacter(int characterId, int level, int strengthGrade)
    {
        var info = GameDB.instance.GetCharacterInfo(characterId);
        characterPanel.transform.FindChild("CharSprite").GetComponent<UIAnimationCharacter>().SetCharacter(characterId,strengthGrade,0.55f);
        characterPanel.transform.FindChild("ClassGrade").GetComponent<ClassGrade>().UpdateGrade(info.grade);
        characterPanel.transform.FindChild("LevelLabel").GetComponent<UILabel>().text = string.Format("Lv {0}", level);
        characterPanel.transform.FindChild("NameLabel").GetComponent<UILabel>().text = info.name;
        characterPanel.transform.FindChild("ClassIcon").GetComponent<UISprite>().spriteName = info.GetClassIcon(false);
        characterPanel.transform.FindChild("LeaderIcon").gameObject.SetActive(true);

        // Matches the first overload: "+N" only for positive grades, otherwise empty text.
        if (strengthGrade > 0)
            characterPanel.transform.FindChild("StrengthLabel").GetComponent<UILabel>().text = "+"+strengthGrade.ToString();
        else
            characterPanel.transform.FindChild("StrengthLabel").GetComponent<UILabel>().text = string.Empty;
    }
}
