/*
 * Shows the gift box. On start it loads the background and fades in, then starts a per-frame loop
 * that mirrors giftCount into a label and the claim-all button, and then requests the gift list.
 * The response fills giftListPanel and sets giftCount, which the loop picks up on the next frame.
 * Refresh clears the panel and repeats the request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GiftBox : MonoBehaviour
{
	public UITexture bg;
    public GiftListPanel giftListPanel;
    public UILabel uiGiftCount;
    public int giftCount = 0;
    public int giftWeaponCount = 0;
    public int giftCharacterCount = 0;
    /// <summary>
    /// Starts at -1 so the first loop pass differs from the initial giftCount of 0 and draws the
    /// label.
    /// </summary>
    int curGiftCount = -1;
    public GameObject getAllGiftItemsButton;
    public GameObject waitText;

    IEnumerator Start()
    {
		bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("mainmenu_0") as Texture;

		CommonTools.SceneFadeIn();

		// If not let UpdateGiftCount() go first, UI comes out as a blank even if it's loaded.
		StartCoroutine(UpdateGiftCount());

		yield return StartCoroutine(NetworkManager.instance.RequestOpenGiftBox(OnOpenGiftBoxResult));
        
        // A second check once the list has loaded; it can only hide the button, never show it.
        if (giftCount <= 0 && !CheckGetAllGift())
        {
           getAllGiftItemsButton.SetActive (false);
        }

        if (FETutorial.IsActive ()) {
            int tutorialId = UserDB.instance.GetCurrentTutorialID ();
            if (!FETutorial.inst.StartTutorial (tutorialId)) {
                FETutorial.inst.enabled = false;
            }
        }
    }

    void OnOpenGiftBoxResult(Dictionary<string, object> result, string error)
    {
        if (!string.IsNullOrEmpty(error))
        {
            return;
        }

        List<object> giftList = result["GIFT_LIST"] as List<object>;

        giftListPanel.UpdateGiftList(giftList);
        giftCount = giftList.Count;

        UserDB.instance.giftsCount = giftCount;
        UserDB.instance.newGift = (UserDB.instance.giftsCount <= 0) ? false : true;

        waitText.gameObject.SetActive(false);

    }

    /// <summary>
    /// Runs until the object is destroyed or its coroutines are stopped, and only acts on frames
    /// where giftCount changed. A change from 5 to 0 hides the button; "{0:n0}" adds group
    /// separators, so 1234 shows as 1,234 in an English culture.
    /// </summary>
    IEnumerator UpdateGiftCount()
    {
        while (true)
        {
            if (giftCount != curGiftCount)
            {
                curGiftCount = giftCount;
                uiGiftCount.text = string.Format("{0:n0}", curGiftCount);

                if (giftCount <= 0)
                {
                    getAllGiftItemsButton.SetActive(false);
                }
                else if (CheckGetAllGift())
                {
                    getAllGiftItemsButton.SetActive(true);
                }
                else
                {
                    getAllGiftItemsButton.SetActive(false);
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Returns true at the first gift that is not an ITEM, or that is an ITEM whose info exists and
    /// whose item_type is none of the four listed values. An item id with no info counts as not
    /// claimable.
    /// </summary>
    public bool CheckGetAllGift()
    {
        GiftBoxGridItem[] childrens = giftListPanel.gridView.GetComponentsInChildren<GiftBoxGridItem>();

        foreach (GiftBoxGridItem child in childrens)
        {
            if (child.giftType != (int)GiftType.ITEM)
            {
                return true;
            }
            else
            {
                GameDB.ItemInfo _itemInfo = GameDB.instance.GetItemInfo(child.giftValue);

                if ((_itemInfo != null) &&
                    (_itemInfo.item_type != 10) &&
                    (_itemInfo.item_type != 11) &&
                    (_itemInfo.item_type != 15) &&
                    (_itemInfo.item_type != 18))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void OnClose()
    {
		FETutorial.ChapterCheck( TutorialData.ClearCheckTiming.ClickButtonCancel );

        CommonTools.BackToLastLevel();
    }
    public void OnRefresh()
    {
        StartCoroutine(Refresh());
    }

    public IEnumerator Refresh()
    {
        giftListPanel.ClearGiftList();
        yield return StartCoroutine(NetworkManager.instance.RequestOpenGiftBox(OnOpenGiftBoxResult));

        if (giftCount <= 0 && !CheckGetAllGift())
        {
            getAllGiftItemsButton.SetActive (false);
        }
    }
}
