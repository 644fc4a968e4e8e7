/*
 * Shows a character reward slot. The character looked up by id supplies a grey-tinted
 * illustration, a grade and a class icon, and a label shows the quantity as xN. SetCharacterIllust
 * is public and can also be called alone to swap the texture and tint.
 */
using UnityEngine;

public class EnterRewardSlotSoulStone : MonoBehaviour
{
    // For ugui.
    public UITexture uiIcon;
    public UISprite classIcon;
    public UILabel characterNumLabel;
    public ClassGrade classGrade;

    public void UpdateRewardSlot(int giftValue, int num, int isItemShop = 0)
    {
        GameDB.CharacterInfo info = GameDB.instance.GetCharacterInfo(giftValue);
        // An unknown id skips all visuals but still sets the count label.
        if (info != null)
        {
            SetCharacterIllust(info.illust, new Color32(128, 128, 128, 255));

            classGrade.UpdateGrade(info.grade);
            if (classIcon != null)
            {
                // CharacterClass.All maps to sprite suffix 6; every other class uses its enum
                // value.
                int classType = info.classType != CharacterClass.All ? (int)info.classType : 6;
                classIcon.spriteName = string.Format("Unit_CharacInfo_ClassIcon_{0}", classType);
            }
        }

        if (null != characterNumLabel)
        {
            characterNumLabel.text = "x" + num.ToString();

            // 일단 이벤트 씬에서만.
            if (Application.loadedLevelName == "EventScene")
                characterNumLabel.transform.localPosition = new Vector3(37f, -20f, -6f);
        }
    }

    public void SetCharacterIllust(string illustName, Color32 color)
    {
        // A null name disables the texture widget instead of loading anything.
        if (illustName == null)
        {
            uiIcon.enabled = false;
            return;
        }

        uiIcon.enabled = true;
        uiIcon.mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset(illustName) as Texture;
        uiIcon.color = color;
    }
}
