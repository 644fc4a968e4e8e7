/*
 * Builds and culls a scrolling list of mercenary items under an NGUI draggable panel. Items are
 * made as children from a prefab. Each frame, Update hides children far from the panel's visible
 * area and shows them again when they return. Clear and Destroy reset the scroll position after
 * removing items.
 */
using UnityEngine;
using System;

// 길드매니저에서 사용하는 용병리스트
public class GuildArrangeMercenaryGridView : MonoBehaviour {
    public GameObject gridItemPrefab;


    public GuildArrangeMercenaryItem addGridItem(UserDB.UserOwnedCharacter info)
    {
        GameObject itemObj = CommonTools.AddChild(this.gameObject, gridItemPrefab, true);
        GuildArrangeMercenaryItem gridComp = itemObj.GetComponent<GuildArrangeMercenaryItem>();

        gridComp.SetInfo(info);

        return gridComp;
    }
    public void Clear()
    {
        this.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
        // Passing true includes inactive children, so items hidden by the culling in Update are
        // destroyed too.
        GuildArrangeMercenaryItem[] grids = this.gameObject.GetComponentsInChildren<GuildArrangeMercenaryItem>(true);

        foreach(GuildArrangeMercenaryItem item in grids)
        {
            NGUITools.Destroy( item.gameObject);
        }
    }

    public void Destroy(GuildArrangeMercenaryItem item)
    {
        NGUITools.Destroy(item.gameObject);
        this.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
    }
    void Update()
    {
        float parentPosY = this.transform.parent.transform.localPosition.y;
        // The limit is twice the clip range's w value. Example: w of 400 gives 800; a child at y
        // -900 under a parent at y 200 is 700 away and stays active.
        int clipWidth = (int)this.transform.parent.GetComponent<UIPanel>().clipRange.w * 2;
        GameObject obj = null;
        for (int i = 0; i < this.transform.childCount; i++)
        {
            obj = this.transform.GetChild(i).gameObject;
                float absPosY = (System.Math.Abs( obj.transform.localPosition.y + parentPosY ));
            if (absPosY <= clipWidth)
            {
                obj.SetActive(true);
            }
            else
            {
                obj.SetActive(false);
            }
        }
    }
}
