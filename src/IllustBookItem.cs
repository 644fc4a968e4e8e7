/*
 * Shows one character card in the illustration book. SetInfo looks the character up in GameDB and
 * applies its grade, class icon and illustration. It then reads the user's illustration-book entry
 * from UserDB to switch between the empty placeholder and the owned view, and to show the
 * max-level and new badges. Awake has to run before SetInfo, because the badge is placed relative
 * to the y that Awake records. A click opens CharacterInfoUI with the id, strength and level
 * cached by the last SetInfo.
 */
using UnityEngine;

public class IllustBookItem : MonoBehaviour
{
    public UITexture illust;
	public ClassGrade classGrade;
    public UISprite classIcon;
    public UISprite maxLevel;
    public GameObject newMark;
    public CharacterSlotGradeUI slotGradeUi;

    public GameObject hero_empty = null;
    public GameObject hero_item = null;

    /// <summary>
    /// Cached by SetInfo so that OnClickIlustBook can open the info popup later without another
    /// lookup.
    /// </summary>
    int characterID;
    int character_maxLevel;
    int character_maxStrength;

    /// <summary>
    /// Local y of the max-level badge as laid out in the prefab. Each SetInfo offsets from this
    /// fixed origin, so repeated calls do not drift.
    /// </summary>
    float maxLevelypos;

    private void Awake()
    {
        maxLevelypos = maxLevel.transform.localPosition.y;
    }

    public void SetInfo(int characterID, CharacterClass classType)
    {
        GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo(characterID);
        slotGradeUi.Apply(charInfo.grade);
        
        character_maxLevel = charInfo.max_level;
        
        // The strength cap comes from UserDB and depends only on the character's grade.
        character_maxStrength = UserDB.instance.MaxStrength(charInfo.grade);


        if (charInfo == null)
            return;

        this.characterID = characterID;
        SetCharacterIllust(charInfo.illust, new Color32(0x80, 0x80, 0x80, 0xff));

        classGrade.UpdateGrade(charInfo.grade);
        classIcon.spriteName = CharacterHelper.GetClassIcon(classType);
   
        // A null entry means the user has no record for this character, and the card is drawn in
        // its unowned state.
        UserDB.UserCharacterIllustBook illustBook = UserDB.instance.GetUserCharacterIllustBook(characterID);
        if (illustBook == null)
        {
            maxLevel.gameObject.SetActive(false);
            notGet(true, charInfo);
        }
        else
        {
            notGet(false,charInfo);
            if (illustBook.isMaxLevel)
            {
                maxLevel.gameObject.SetActive(true);
                
                // Example: a new, max-level entry puts the badge at maxLevelypos - 34, clear of
                // the new mark. A max-level entry that is not new puts it back at maxLevelypos.
                float ypos = illustBook.isNew ? 34 : 0;
                maxLevel.transform.localPosition = new Vector3(maxLevel.transform.localPosition.x,
                                                               maxLevelypos - ypos,
                                                               maxLevel.transform.localPosition.z);
            }
            else
                maxLevel.gameObject.SetActive(false);
            
            if (illustBook.isNew)
                newMark.SetActive(true);
            else
                newMark.SetActive(false);
        }
    }

    void SetCharacterIllust(string illustName, Color32 color)
    {
        // A null illustration name hides the texture instead of loading an asset.
        if (illustName != null)
        {
            illust.enabled = true;
            illust.mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset( illustName ) as Texture;
            
            illust.color = color;
        }
        else
        {
            illust.enabled = false;
        }
    }

    /// <summary>
    /// Shows the empty placeholder and hides the item view. It also disables this object's
    /// UIButtonMessage, so clicks on an unowned card stop sending their message.
    /// </summary>
    void DisableCharacterIllust()
    {
        if (hero_empty != null)
            hero_empty.SetActive(true);

        if (hero_item != null)
            hero_item.SetActive(false);

        UIButtonMessage button = GetComponent<UIButtonMessage>();
        if (button != null)
            button.enabled = false;
    }

    #region Events

    void OnClickIlustBook()
    {
        CharacterInfoUI.Show(characterID, character_maxStrength, character_maxLevel, false);
    }

    /// <summary>
    /// With isNotGet true the card shows the empty look. With false it restores hero_item, hides
    /// hero_empty and reloads the illustration. It also resets the grade alpha and sets the class
    /// icon to opaque white.
    /// </summary>
    void notGet(bool isNotGet, GameDB.CharacterInfo charInfo)
    {

        if (isNotGet)
        {
            DisableCharacterIllust();
        }
        else
        {
            if (hero_item != null && !hero_item.activeSelf)
                hero_item.SetActive(true);

            if (hero_empty != null && hero_empty.activeSelf)
                hero_empty.SetActive(false);

            SetCharacterIllust(charInfo.illust, new Color32(0x80, 0x80, 0x80, 0xff));

            // Inside this branch isNotGet is false, so the grade is drawn in its owned state.
            classGrade.ChangeAlpha(isNotGet);
            
			
			classIcon.color = new Color32(0xff, 0xff, 0xff, 0xff);
        }
    }

    #endregion
}
