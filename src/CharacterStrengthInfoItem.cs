/*
 * Fills one strength-step row from the class info for that step, tints even rows, and marks the
 * row matching the character's current grade as selected.
 */
using UnityEngine;

public class CharacterStrengthInfoItem : MonoBehaviour
{

    public UILabel namecom;
    public UILabel gradecom;
    public UILabel desccom;
    public UISprite BG;
    public GameObject selected;

    public void SetInfo(string classKeyPrefix, int currentStrengthGrade, int strengthGrade)
    {
        // The selected marker is reset first, because prefab rows may carry it active.
        if (selected)
        {
            selected.SetActive(false);
        }
        // Only even steps get this tint; odd steps keep the prefab colour, giving alternating
        // rows.
        if (strengthGrade % 2 == 0)
        {
            BG.color = new Color32(208, 182, 152, 255);

        }
        GameDB.CharacterClassInfo charClassInfo = GameDB.instance.GetCharacterClassInfo(classKeyPrefix, strengthGrade);
        namecom.text = charClassInfo.class_name;
        gradecom.text = "(+" + strengthGrade + ")";
        desccom.text = charClassInfo.class_desc;
        // At most one row per list matches, since the step indices are distinct.
        if (currentStrengthGrade == strengthGrade && selected)
        {
            selected.SetActive(true);
        }
    }
}
