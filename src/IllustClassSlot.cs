using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class tab in the book: shows the owned/total count for its class and a new mark if any owned
/// character of that class is new.
/// </summary>
public class IllustClassSlot : MonoBehaviour
{
    public UISprite classIcon;
    
    public UILabel countLabel;
    public UISprite selectClass;

    public CharacterClass classType = CharacterClass.Knight;

    private IllustBookPanel illustBookPanel;
    
    public GameObject newMark = null;
    
    void Start()
    {
        countLabel.text = string.Empty;
        SelectClass(false);
    }

    // 초기화
    public void SetInfo(CharacterClass classType, IllustBookPanel parentPanel)
    {
        this.classType = classType;
        illustBookPanel = parentPanel;

        classIcon.spriteName = CharacterHelper.GetClassIcon(classType);

        List<int> sameClassCharIDList = GameDB.instance.GetCharacterSameClassGrade((int)classType);

        int totalCount = 0;
        if (sameClassCharIDList != null)
            totalCount = sameClassCharIDList.Count;

        int myIllustBookCount = UserDB.instance.GetClassIllustBookCount((int)classType);
        // The owned count is drawn in red using NGUI color markup, for example "[FF2D2D]3[-]/12".
        countLabel.text = string.Format("[FF2D2D]{0}[-]/{1}", myIllustBookCount, totalCount);

        // Without a new mark object the count is still shown; only the new check is skipped.
        if (newMark == null)
            return;
        newMark.SetActive(false);

        if (sameClassCharIDList == null)
            return;
        
        foreach (int characterID in sameClassCharIDList)
        {
            GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo(characterID);
            // Characters not flagged to appear never light the mark, even when owned and new.
            if(charInfo == null || (charInfo.appear == false))
                continue;

            UserDB.UserCharacterIllustBook illustBook = UserDB.instance.GetUserCharacterIllustBook(charInfo.characterID);
            if (illustBook == null)
                continue;
            else
            {
                if (illustBook.isNew)
                {
                    newMark.SetActive(true);
                    // One new character is enough to show the mark, so the search stops at the
                    // first.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 선택 처리
    /// </summary>
    /// <param name="flag">if set to <c>true</c> [flag].</param>
    public void SelectClass(bool flag)
    {
        selectClass.gameObject.SetActive(flag);
    }

    #region Events

    void OnSelectClassSlot()
    {
        illustBookPanel.SelectClassSlot(classType);
    }

    #endregion
}
