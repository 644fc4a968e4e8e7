/*
 * Manages the rows of the gift box list inside a scrollable grid. It creates rows from gift
 * records, deletes them by object or by serial, and scrolls to a given gift. It expects a
 * UIDraggablePanel on its parent and a UIGrid on itself, and it links each new row to the shared
 * GiftBox before filling the row.
 */
using UnityEngine;

public class GiftBoxGridView : MonoBehaviour
{
    public GiftBox giftBox;
    public GameObject gridItemPrefab;

    /// <summary>
    /// giftBox is assigned before SetGift because SetGift raises its counters.
    /// </summary>
    public GiftBoxGridItem addGridItem(object giftItem)
    {
        GameObject go = CommonTools.AddChild(this.gameObject, gridItemPrefab, false);
        var item = go.GetComponent<GiftBoxGridItem>();
        item.giftBox = this.giftBox;
        item.SetGift(giftItem);
        return item;
    }

    /// <summary>
    /// Resets the scroll position first, then destroys every row.
    /// </summary>
    public void Clear()
    {
        this.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();

        var items = GetComponentsInChildren<GiftBoxGridItem>();
        foreach (var item in items)
        {
            NGUITools.Destroy(item.gameObject);
        }
    }

    /// <summary>
    /// When saveFocusGiftSrl is true, stores under GiftBoxFocusGiftSrl the serial of the row just
    /// before the deleted one; deleting the first row stores nothing. The grid is then repositioned
    /// and the panel pulled back inside its bounds.
    /// </summary>
    public void DeleteGiftItem(GameObject item, bool saveFocusGiftSrl = false)
    {
        if (saveFocusGiftSrl)
        {
            Transform targetGift = null;
            for (int i = 0; i < this.transform.childCount; i++)
            {
                var gift = this.transform.GetChild(i);
                if (gift.gameObject == item) break;
                targetGift = gift;
            }
            if (targetGift != null)
            {
                MemPlayerPrefs.instance.SetInt64("GiftBoxFocusGiftSrl", targetGift.GetComponent<GiftBoxGridItem>().giftSrl);
            }
        }

        NGUITools.Destroy(item);
        this.gameObject.GetComponent<UIGrid>().Reposition();
        this.transform.parent.GetComponent<UIDraggablePanel>().RestrictWithinBounds(false);
    }

    /// <summary>
    /// Removes every row with a matching serial, duplicates included, without repositioning the
    /// grid.
    /// </summary>
    public void DeleteGiftItem(long srl)
    {
        var items = GetComponentsInChildren<GiftBoxGridItem>();
        foreach (var item in items)
        {
            if (item.giftSrl == srl)
            {
                NGUITools.Destroy(item.gameObject);
            }
        }
    }

    /// <summary>
    /// Returns true when any row has giftType 6.
    /// </summary>
    public bool IsExistGiftTypeCharacter()
    {
        var items = GetComponentsInChildren<GiftBoxGridItem>();
        foreach (var item in items)
        {
            if (item.giftType == 6)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Scrolls so the row with giftSrl sits at the horizontal centre of the clip range. An unknown
    /// serial does nothing.
    /// </summary>
    public void FocusGiftBox(long giftSrl)
    {
        // find target gift item
        int index = 0;
        Transform targetGift = null;
        int i;
        Transform t;
        for (i = 0; i < this.transform.childCount; i++)
        {
            t = this.transform.GetChild(i);
            if (t.GetComponent<GiftBoxGridItem>().giftSrl == giftSrl)
            {
                index = i;
                targetGift = t;
                break;
            }
        }
        if (targetGift == null)
            return;


        UIDraggablePanel scrollPanel = this.transform.parent.GetComponent<UIDraggablePanel>();
        UIGrid scrollGrid = this.GetComponent<UIGrid>();
        // calculate target pos
        index = index / scrollGrid.maxPerLine - 1;
        if (index >= 0)
        {
            float moveHorizontalDistance = index * scrollGrid.cellWidth;
            scrollPanel.MoveRelative(new Vector3(-moveHorizontalDistance, 0f, 0f));

            Vector4 cr = scrollPanel.panel.clipRange;
            Transform cachedTrans = scrollPanel.panel.cachedTransform;

            // Calculate the panel's center in world coordinates
            Vector3 panelCenter = cachedTrans.localPosition;
            panelCenter.x += cr.x;
            panelCenter.y += cr.y;
            panelCenter = cachedTrans.parent.TransformPoint(panelCenter);

            // Determine the distance between the target gift and the panel's center
            Vector3 targetGiftLocalPos = cachedTrans.InverseTransformPoint(targetGift.position);
            Vector3 panelCenterLocalPos = cachedTrans.InverseTransformPoint(panelCenter);

            // The second move corrects the remaining horizontal offset between the row and the
            // centre of the clip range.
            scrollPanel.MoveRelative(new Vector3(-(targetGiftLocalPos.x - panelCenterLocalPos.x), 0f, 0f));
        }
        // Always clamps the panel, so any overshoot from either move is undone.
        scrollPanel.RestrictWithinBounds(false);
    }
}
