/*
 * Fills a reward slot for an item looked up by id in GameDB, loading its icon texture through
 * AssetBundleManager and showing or hiding the name, grade, star and frame widgets from the item
 * data. One public entry point shows graded items with their name and grade text. The other
 * repurposes the grade label to show a count. Both end in _UpdateRewardSlot, which applies
 * daily-quest and shop styling. Neither entry point resets the positions or activation the other
 * changes, so a reused slot keeps them.
 */
using UnityEngine;

public class EnterRewardSlotItem : MonoBehaviour
{
    // For ugui.
    public UITexture uiIcon;

    public UILabel itemNameLabel;
    public UILabel itemGradeLabel;
    public UISprite starImage;
    public GameObject frame;

    /// <summary>
    /// An unknown id (GetItemInfo returns null) leaves the slot untouched and also skips
    /// _UpdateRewardSlot. The grade block runs only when all three optional widgets are assigned
    /// and the grade text is non-empty; otherwise each assigned widget is hidden.
    /// </summary>
    public void UpdateRewardSlot(int giftValue, bool isDailyQuest = false, int isItemShop = 0)
    {
        GameDB.ItemInfo info = GameDB.instance.GetItemInfo(giftValue);
        if (info == null)
            return;

        uiIcon.mainTexture = AssetBundleManager.instance.LoadWeaponIconAsset(info.icon) as Texture;

        if (null != itemGradeLabel && null != starImage && null != frame && info.item_grade_text != string.Empty)
        {
            if (starImage.gameObject.activeSelf == false)
                starImage.gameObject.SetActive(true);
            if (itemGradeLabel.gameObject.activeSelf == false)
                itemGradeLabel.gameObject.SetActive(true);
            if (frame.activeSelf == false)
                frame.SetActive(true);

            itemGradeLabel.text = info.item_grade_text;
            // The star's x is taken from the label position read while the pivot is Left, 13 units
            // to its left, before the pivot returns to Center; e.g. a label at x=40 puts the star
            // at x=27.
            itemGradeLabel.pivot = UIWidget.Pivot.Left;
            starImage.transform.localPosition = new Vector3(itemGradeLabel.transform.localPosition.x - 13.0f, starImage.transform.localPosition.y, starImage.transform.localPosition.z);
            itemGradeLabel.pivot = UIWidget.Pivot.Center;
        }
        else
        {
            if (null != itemGradeLabel)
                itemGradeLabel.gameObject.SetActive(false);
            if (null != starImage)
                starImage.gameObject.SetActive(false);
            if (null != frame)
                frame.SetActive(false);
        }

        if (null != itemNameLabel)
            itemNameLabel.text = info.name;

        _UpdateRewardSlot(isDailyQuest, isItemShop);
    }

    // 맥스 HP 물약 등을 위한.
    public void UpdateRewardSlot_CountableItem(int itemId, int itemCount, bool isDailyQuest = false, int isItemShop = 0)
    {
        GameDB.ItemInfo info = GameDB.instance.GetItemInfo(itemId);
        if (info == null)
            return;

        Vector3 v = uiIcon.transform.localPosition;
        v.y = 12f;
        uiIcon.transform.localPosition = v;
        uiIcon.mainTexture = AssetBundleManager.instance.LoadWeaponIconAsset(info.icon) as Texture;
        if (null != starImage)
            starImage.gameObject.SetActive(false);
        if (null != frame)
            frame.SetActive(false);

        if (null != itemNameLabel)
            itemNameLabel.gameObject.SetActive(false);

        if (null != itemGradeLabel)
        {
            v = itemGradeLabel.transform.localPosition;
            v.x = 0f;
            itemGradeLabel.transform.localPosition = v;
            itemGradeLabel.pivot = UIWidget.Pivot.Center;
            itemGradeLabel.text = string.Format("{0:n0}", itemCount);
            itemGradeLabel.gameObject.SetActive(true);
        }

        _UpdateRewardSlot(isDailyQuest, isItemShop);
    }

    /// <summary>
    /// isItemShop works as a mode: 1 resizes the icon to its texture's native size, 2 swaps the
    /// sibling BG sprite, and any other value does nothing here. The daily-quest restyle runs
    /// independently and first, so both can apply to one slot.
    /// </summary>
    private void _UpdateRewardSlot(bool isDailyQuest, int isItemShop)
    {
        // 오늘의 퀘스트창의 item 갱신 여기서 갱신해준다.
        if (isDailyQuest && uiIcon.transform.parent.FindChild("BG"))
        {
            var bgSlot = uiIcon.transform.parent.FindChild("BG").GetComponent<UISprite>();

            bgSlot.spriteName = "itembg_1";
            bgSlot.color = new Color32(154, 110, 85, 255);
            bgSlot.transform.localScale = new Vector3(237, 167, 1);
            bgSlot.depth = 1;
        }

        if (isItemShop == 1)
        {
            uiIcon.MakePixelPerfect();
        }
        else if (isItemShop == 2)
        {
            var BGSprite = uiIcon.transform.parent.FindChild("BG").GetComponent<UISprite>();
            BGSprite.spriteName = "itembg_0";
        }
    }
}
