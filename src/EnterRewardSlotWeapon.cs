/*
 * Fills a weapon reward slot from GameDB weapon info: icon texture, grade, class icon and name,
 * then daily-quest and item-shop background styling. An unknown id hides the icon, class icon and
 * grade and returns early. A found id reactivates them, so a reused slot recovers.
 */
using UnityEngine;

public class EnterRewardSlotWeapon : MonoBehaviour
{
    // For ugui.
    public UITexture uiIcon;
    public ClassGrade classGrade;
    public UISprite classIcon;
    public UISprite bg;
    public UILabel weaponNameLabel;

    public void UpdateRewardSlot(int giftValue, bool isDailyQuest = false, int isItemShop = 0)
    {
        GameDB.WeaponInfo info = GameDB.instance.GetWeaponInfo(giftValue);
        if (info == null)
        {
            uiIcon.enabled = false;
            classIcon.gameObject.SetActive(false);
            classGrade.gameObject.SetActive(false);
            return;
        }

        uiIcon.enabled = true;
        classIcon.gameObject.SetActive(true);
        classGrade.gameObject.SetActive(true);

        uiIcon.mainTexture = AssetBundleManager.instance.LoadWeaponIconAsset(info.img_name) as Texture;

        classGrade.UpdateGrade(info.grade);
        if (classIcon != null)
        {
            // A class_type of -1 maps to sprite suffix 6; any other value is used as the suffix
            // directly.
            int classType = info.class_type != -1 ? info.class_type : 6;
            classIcon.spriteName = string.Format("Unit_CharacInfo_ClassIcon_{0}", classType);
        }

        // bg is hidden by default and reactivated only in shop mode 1. Mode 2 enables the
        // component and sets its sprite but does not reactivate its GameObject.
        if (null != bg)
            bg.gameObject.SetActive(false);

        if (null != weaponNameLabel)
            weaponNameLabel.text = info.name;

        // 오늘의 퀘스트창의 item 갱신 여기서 갱신해준다.
        if (isDailyQuest && uiIcon.transform.parent.FindChild("BG"))
        {
            var bgSlot = uiIcon.transform.parent.FindChild("BG").GetComponent<UISprite>();

            bgSlot.spriteName = "itembg_1";
            bgSlot.color = new Color32(154, 110, 85, 255);
            bgSlot.transform.localScale = new Vector3(237, 167, 1);

            // Unlike the item and money slots, depth 1 goes on this slot's own bg rather than on
            // the sibling BG sprite.
            if (null != bg)
                bg.depth = 1;
        }

        if (isItemShop == 1)
        {
            if (null != bg)
            {
                bg.enabled = true;
                bg.gameObject.SetActive(true);
            }

            uiIcon.MakePixelPerfect();
        }
        else if (isItemShop == 2)
        {
            if (null != bg)
            {
                bg.enabled = true;
                bg.spriteName = "itembg_0";
            }
        }
    }
}
