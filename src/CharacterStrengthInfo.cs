/*
 * Builds a popup listing every strength step of a character's class. It sets the class name,
 * description and large icon from localization keys built on the class type number. It then
 * rebuilds one CharacterStrengthInfoItem row per step in a grid and scrolls the parent SpringPanel
 * towards the current step.
 */
using UnityEngine;


public class CharacterStrengthInfo : MonoBehaviour
{
    public UISprite classicon;
    public UILabel classname;
    public UILabel classdesc;
    public UIGrid uiGrid;
    public GameObject strengthInfoItem;


    /// <summary>
    /// Re-calling Init with another character replaces the previous rows.
    /// </summary>
    public void Init(int characterID, int strengthGrade)
    {
        GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(characterID);
        classname.text = Localization.instance.Get("CLASS_BASE_NAME_" + (int)characterInfo.classType);
        classdesc.text = Localization.instance.Get("CHARACTER_STRENGTH_INFO_DESC_" + (int)characterInfo.classType);
        classicon.spriteName = "Unit_CharacInfo_ClassIcon_" + (int)characterInfo.classType + "_Big";
        // Old rows are cleared before rebuilding. Destroy is deferred to the end of the frame, so
        // they are detached from the grid first and Reposition does not count them.
        if (uiGrid.transform.GetComponentInChildren<CharacterStrengthInfoItem>())
        {
            CharacterStrengthInfoItem[] strengthInfoItems = uiGrid.transform.GetComponentsInChildren<CharacterStrengthInfoItem>();
            foreach (CharacterStrengthInfoItem strengthInfoItem in strengthInfoItems)
            {
                strengthInfoItem.transform.parent = null;
                Destroy(strengthInfoItem.gameObject);
            }
        }
        // Rows for grades 0 through MaxStrength are created, so a maximum of 10 yields 11 rows.
        int strengthCount = UserDB.instance.MaxStrength(characterInfo.grade);
        for (int i = 0; i < strengthCount + 1; i++)
        {
            CharacterStrengthInfoItem item = CommonTools.AddChild(uiGrid.gameObject, strengthInfoItem, false).GetComponent<CharacterStrengthInfoItem>();
            item.name += i;
            // Each row receives the current grade so it can mark itself selected, and its own step
            // index i.
            item.SetInfo(characterInfo.class_key_prefix, strengthGrade, i);
        }
        uiGrid.Reposition();
        // Scrolling is only set when the grid's parent has a SpringPanel, and each step is 40
        // units. With max 10 and current 12, the target y is 40*(10-8)=80. With max 10 and current
        // 5, it is 40*(5-8)=-120. With max 20 and current 5, it is 40*5=200.
        if (uiGrid.transform.parent.GetComponent<SpringPanel>())
        {
            if (strengthCount < strengthGrade)
            {
                uiGrid.transform.parent.GetComponent<SpringPanel>().target.y = 40 * (strengthCount - 8);
            }
            else if (strengthCount <= strengthGrade + 8)
            {
                uiGrid.transform.parent.GetComponent<SpringPanel>().target.y = 40 * (strengthGrade - 8);
            }
            else
            {
                uiGrid.transform.parent.GetComponent<SpringPanel>().target.y = 40 * strengthGrade;
            }
        }
    }

    /// <summary>
    /// Destroys the whole popup object, rows included.
    /// </summary>
    void OnCloseClick()
    {
        Destroy(this.gameObject);
    }
}
