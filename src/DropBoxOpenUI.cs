/*
 * Shows the rewards of opened drop boxes as DropBoxOpenItem children and reveals them in turn.
 * InitDropBoxUI creates the children and picks their rows from the list size; OpenBox starts
 * showReward, which opens items in order and stops at each new character until OnCloseHighlight
 * resumes it. A background click stops the sequence and opens the rest at once through
 * endShowReward. At the end a close or next button appears: next opens the following panel in the
 * shared list, and close clears UserDB drop box info and tells the battle result UI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class DropBoxOpenUI : MonoBehaviour
{       
    public BoxCollider bgBoxCollider;           // click to dump openDropBp message or disable the click messages attached
    public GameObject closeBtn;
    public GameObject nextBtn;
    public GameObject row0;
    public GameObject row1;
    public GameObject row2center;

    public GameObject commentObj;
    public UILabel titleLabel;
    bool isNext = false;
    private string commentText;

    /// <summary>
    /// When true, the background collider stays enabled after a click, and AllItemsOpened clears
    /// its UIButtonMessage function name.
    /// </summary>
    bool bKeepBgCollider;

    OpenCharacterHilight characterHighlight;
    [SerializeField] GameObject closeHighlight;
    [SerializeField] UITweener highlightBgTween;
    [SerializeField] GameObject highlightCloseBtn;
    /// <summary>
    /// Set when an item is shown without the highlight, so a late end-of-highlight callback does
    /// not bring up closeHighlight.
    /// </summary>
    bool skipdramatic;
    GameObject prefabChild;

    List<DropBoxOpenItem> items = new List<DropBoxOpenItem>();
    List<GameObject> uiList = new List<GameObject>();

    GameObject battleResultUI;

    /// <summary>
    /// This panel's index in uiList; OnNextDropBoxResult opens the panel at num + 1.
    /// </summary>
    int num = 0;

    /// <summary>
    /// Shared by showReward and OnCloseHighlight; it marks the next item to reveal.
    /// </summary>
    int currentIndex;

    GameDB.ItemInfo itemInfo;

    
    void Start()
    {
        prefabChild = Resources.Load("Prefabs/PvE/DropBoxOpenItem") as GameObject;

        _CheckCharacterHilight();
        characterHighlight.gameObject.SetActive(false);
        characterHighlight.endDramaticCallback = onEndHilight;
        closeHighlight.SetActive(false);
        skipdramatic = false;
        closeBtn.SetActive(false);
        nextBtn.SetActive(false);
    }
    
    /// <summary>
    /// The static helpers call this right after instantiating, before Start runs, so the highlight
    /// is created here too and AddChild loads the prefab when it is missing.
    /// </summary>
    public void InitDropBoxUI(GameObject _battleResultUI, List<DropBoxItem.DropBoxInfo> infoList, GameDB.ItemInfo _itemInfo = null, bool onlyCenter = false)
    {
        _CheckCharacterHilight();

        battleResultUI = _battleResultUI;
        itemInfo = _itemInfo;

        items.Clear();
        // Row split example: 7 entries put indices 0 to 2 in row0 and 3 to 6 in row1; 4 or fewer,
        // or onlyCenter, put all in row2center. Counts above 11 match no branch and add no
        // children.
        for (int i = 0; i < infoList.Count; ++i)
        {
            // Null entries are skipped, but the rest keep their original index for naming and row
            // choice.
            if (infoList[i] == null)
                continue;

            if (infoList.Count <= 4 || onlyCenter)
                AddChild(infoList[i], i, row2center);
            else if (infoList.Count == 5)
            {
                if (i <= 1)
                    AddChild(infoList[i], i, row0);
                else
                    AddChild(infoList[i], i, row1);
            }
            else if (infoList.Count == 6 || infoList.Count == 7)
            {
                if (i <= 2)
                    AddChild(infoList[i], i, row0);
                else
                    AddChild(infoList[i], i, row1);
            }
            else if (infoList.Count == 8 || infoList.Count == 9)
            {
                if (i <= 3)
                    AddChild(infoList[i], i, row0);
                else
                    AddChild(infoList[i], i, row1);
            }
            else if (infoList.Count == 10 || infoList.Count == 11)
            {
                if (i <= 4)
                    AddChild(infoList[i], i, row0);
                else
                    AddChild(infoList[i], i, row1);
            }
        }
    }

    void AddChild(DropBoxItem.DropBoxInfo info, int i, GameObject parent)
    {
        if (prefabChild == null)
        {
            prefabChild = Resources.Load("Prefabs/PvE/DropBoxOpenItem") as GameObject;
        }

        GameObject child = NGUITools.AddChild(parent, prefabChild);                  
        // The index is zero-padded, so i = 3 gives "DropBoxOpenItem00003".
        child.name = "DropBoxOpenItem" + string.Format("{0:00000}", i);
        DropBoxOpenItem item = child.GetComponent<DropBoxOpenItem>();
        Transform trBox = child.transform.Find("BoxImage");
        Transform trSelf = child.transform;

        item.info = info;
        trSelf.localScale = new Vector3(1.2f, 1.2f, 1.2f);

        // Clicks stay off until the item is revealed; showReward and endShowReward enable the
        // collider again.
        item.GetComponent<Collider>().enabled = false;
        if (trBox != null && trBox.GetComponent<UISprite>() != null)
        {
            // Type 1 uses the gold sprite. Type 3 builds its sprite from itemInfo.icon, so
            // itemInfo must be set. Type 4 starts hidden until the reveal code activates it.
            if (info.boxType == 1)
            {
                trBox.GetComponent<UISprite>().spriteName = "dropitem_gold_result";
                trBox.GetComponent<UISprite>().MakePixelPerfect();
            }
            else if (info.boxType == 3)
            {
                trBox.GetComponent<UISprite>().spriteName = itemInfo.icon + "_open";
                trBox.GetComponent<UISprite>().MakePixelPerfect();
            }
            else if (info.boxType == 4)
            {
                trBox.gameObject.SetActive(false);
                item.gameObject.SetActive(false);
            }
        }
        
        items.Add(item);
    }

    public void OpenBox(List<GameObject> _list, int _num)
    {
        uiList = _list;
        num = _num;

        if (this.gameObject.activeSelf == false)
            this.gameObject.SetActive(true);

        UIGrid[] layout = this.transform.GetComponentsInChildren<UIGrid>();
        if (layout != null)
        {
            for (int i = 0; i < layout.Length; ++i)
            {
                layout[i].repositionNow = true;
                DropBoxOpenItem[] _items = layout[i].GetComponentsInChildren<DropBoxOpenItem>();
                // Each grid is shifted left by 76 per extra item; 3 items give x = -152.
                if (_items != null)
                    layout[i].transform.localPosition = new Vector3((_items.Length - 1) * -76f, layout[i].transform.localPosition.y, layout[i].transform.localPosition.z);
                
            }
        }

        StartCoroutine(showReward());

        // StartCoroutine runs showReward up to its first yield before this line, so that first
        // step uses the currentIndex already held (0 on a new panel).
        currentIndex = 0;
    }

    /// <summary>
    /// Example: with 4 items the offset is -76 * 2 = -152, so idx 1 gives cellWidth - 152. With 8
    /// items indexMid is 4, and idx 5 gives reposition1 = 1 and a result of cellWidth - 1.
    /// </summary>
    float GetPackageRewardPosX(int idx)
    {
        int indexMid = items.Count / 2;
        float reposition;
        if (items.Count < 6)
        {
            reposition = -76f * (items.Count - 1 - 1);
            return idx * row2center.GetComponent<UIGrid>().cellWidth + reposition;
        }
        else
        {
            if (idx < indexMid)
            {
                reposition = -76f * (indexMid - 1 - 1);
                return idx * row0.GetComponent<UIGrid>().cellWidth + reposition;
            }
            else
            {
                float reposition1 = indexMid - idx + (1 + 1);
                return -1 * ((indexMid - idx) * row1.GetComponent<UIGrid>().cellWidth + reposition1);
            }
        }
    }

    IEnumerator showReward()
    {        
        if (items == null)
            yield break;

        while (currentIndex < items.Count)
        {
            // A package entry plays its opening, then activates the next items.Count - 1 entries
            // with their effect hidden. This assumes the package sits first with every reward
            // after it, as OpenDropBoxUI_RandomPackage builds; the package is then hidden and the
            // index moves to the first reward.
            if(items[currentIndex].info.boxType == 3)
            {
                items[currentIndex].effect.ShowOpening();
                yield return new WaitForSeconds(0.5f);
                for(int i = 0; i<items.Count-1; i++)
                {
                    DropBoxOpenItem packageReward = items[currentIndex + 1 + i];                    
                    packageReward.gameObject.SetActive(true);
                    packageReward.effect.visible = false;
                }
                yield return new WaitForSeconds(0.5f);

                items[currentIndex].gameObject.SetActive(false);
                currentIndex++;
            }

            UIGrid[] layout = this.transform.GetComponentsInChildren<UIGrid>();
            if (layout != null)
            {
                for (int i = 0; i < layout.Length; ++i)
                {
                    layout[i].repositionNow = true;
                    DropBoxOpenItem[] _items = layout[i].GetComponentsInChildren<DropBoxOpenItem>();
                    if (_items != null)
                        layout[i].transform.localPosition = new Vector3((_items.Length - 1) * -76f, layout[i].transform.localPosition.y, layout[i].transform.localPosition.z);
                }
            }
            
            // A newly obtained character, or a new type 4 entry, stops the sequence on the
            // highlight; the coroutine ends and OnCloseHighlight moves on to the next index and
            // restarts it.
            bool isNewGet = items[currentIndex].info != null && items[currentIndex].info.newGet && (items[currentIndex].info.CharSRL > 0 || items[currentIndex].info.boxType == 4);
            if (isNewGet)
            {
                yield return new WaitForSeconds(0.2f);
                characterHighlight.gameObject.SetActive(true);
                if (items[currentIndex].info.CharSRL > 0)
                    characterHighlight.StartDramatic(items[currentIndex].info.CharSRL, true);
                else
                    characterHighlight.StartDramaticNewCharacter(items[currentIndex].info.rewardValue);
                highlightBgTween.Reset();
                highlightBgTween.Play(true);
                skipdramatic = false;
                yield return new WaitForSeconds(0.5f);

                items[currentIndex].SetBoxOpened();
                items[currentIndex].UpdateRewardSlot((GiftType)items[currentIndex].info.rewardType, items[currentIndex].info.rewardValue, items[currentIndex].info.rewardNum, items[currentIndex].info.CharSRL);
                items[currentIndex].GetComponent<Collider>().enabled = true;
                yield break;
            }
            else
            {
                items[currentIndex].effect.visible = true;
                if (!items[currentIndex].isOpened)
                {
                    items[currentIndex].effect.ShowOpening();
                }
                yield return new WaitForSeconds(0.3f);

                // Non-character rewards are filled in before the click is enabled; character
                // rewards are filled in one second later, below.
                if (items[currentIndex].info.rewardType != (int)GiftType.CHARACTER)
                {
                    items[currentIndex].UpdateRewardSlot((GiftType)items[currentIndex].info.rewardType, items[currentIndex].info.rewardValue, items[currentIndex].info.rewardNum, items[currentIndex].info.CharSRL);
                    items[currentIndex].SetBoxOpened();
                    yield return new WaitForSeconds(0.2f);
                }

                items[currentIndex].GetComponent<Collider>().enabled = true;
                
                // This item skips the highlight, so the highlight's end callback must not show
                // closeHighlight.
                skipdramatic = true;
                characterHighlight.gameObject.SetActive(false);
                closeHighlight.SetActive(false);

                StartCoroutine(CloseEachEffectOpening(items[currentIndex]));

                if (items[currentIndex].info.rewardType == (int)GiftType.CHARACTER)
                {
                    items[currentIndex].SetBoxOpened();
                    yield return new WaitForSeconds(1.0f);
                    items[currentIndex].UpdateRewardSlot((GiftType)items[currentIndex].info.rewardType, items[currentIndex].info.rewardValue, items[currentIndex].info.rewardNum, items[currentIndex].info.CharSRL);
                }

                currentIndex++;
            }
        }
        
        // Only a panel that was given setButton(true) shows Next; the others show Close and finish
        // the opening.
        closeBtn.SetActive(!isNext);
        nextBtn.SetActive(isNext);

        if (!isNext)
            AllItemsOpened();
    }

    /// <summary>
    /// Reveals everything at once. Packages are hidden, type 4 entries are shown, the grids are
    /// re-centered, and any unopened item plays its opening. Character rewards have their
    /// CharacterSlot child hidden.
    /// </summary>
    void endShowReward()
    {        
        for (int i = 0; i < items.Count; ++i)
        {
            if (items[i].info.boxType == 3)
            {
                items[i].gameObject.SetActive(false);
            }
            else
            {
                if(items[i].info.boxType == 4)
                {
                    items[i].gameObject.SetActive(true);
                }

                UIGrid[] layout = this.transform.GetComponentsInChildren<UIGrid>();
                if (layout != null)
                {
                    for (int j = 0; j < layout.Length; ++j)
                    {
                        layout[j].repositionNow = true;
                        DropBoxOpenItem[] _items = layout[j].GetComponentsInChildren<DropBoxOpenItem>();
                        if (_items != null)
                            layout[j].transform.localPosition = new Vector3((_items.Length - 1) * -76f, layout[j].transform.localPosition.y, layout[j].transform.localPosition.z);
                    }
                }

                if (!items[i].isOpened)
                {
                    items[i].effect.visible = true;
                    items[i].effect.ShowOpening();
                }
                items[i].SetBoxOpened();
                items[i].UpdateRewardSlot((GiftType)items[i].info.rewardType, items[i].info.rewardValue, items[i].info.rewardNum, items[i].info.CharSRL);
                if (items[i].info.rewardType == (int)GiftType.CHARACTER && items[i].transform.FindChild("CharacterSlot"))
                    items[i].transform.FindChild("CharacterSlot").gameObject.SetActive(false);
                items[i].GetComponent<Collider>().enabled = true;

                StartCoroutine(CloseEachEffectOpening(items[i]));
            }
        }

        closeBtn.SetActive(!isNext);
        nextBtn.SetActive(isNext);

        if (!isNext)
            AllItemsOpened();
    }

    /// <summary>
    /// Ends any running highlight and stops every coroutine on this panel, including showReward and
    /// pending effect closes. endShowReward then restarts the effect closes for the revealed items.
    /// </summary>
    void OnBgClick()
    {
        if (characterHighlight.gameObject.activeSelf)
        {
            characterHighlight.EndDramatic();
            characterHighlight.gameObject.SetActive(false);
        }

        StopAllCoroutines();

        endShowReward();

        if (!bKeepBgCollider)
            bgBoxCollider.GetComponent<Collider>().enabled = false;
    }

    public void setButton(bool _isNext)
    {
        isNext = _isNext;
    }

    /// <summary>
    /// uiList must hold a panel at num + 1; it is opened with the same list, and this panel is
    /// destroyed.
    /// </summary>
    void OnNextDropBoxResult()
    {
        uiList[num + 1].GetComponent<DropBoxOpenUI>().OpenBox(uiList, num + 1);
        UnityEngine.Object.Destroy(this.gameObject);
    }

    /// <summary>
    /// Clears the shared drop box info so these rewards are not shown again, then lets the battle
    /// result UI go on with its own close.
    /// </summary>
    void OnCloseDropBoxResult()
    {
        if (UserDB.instance.dropBoxInfo != null)
            UserDB.instance.dropBoxInfo.Clear();

        if (this.gameObject.activeSelf)
            this.gameObject.SetActive(false);

        if (battleResultUI != null && battleResultUI.GetComponent<BattleResultUI>() != null)
            battleResultUI.GetComponent<BattleResultUI>().implOnCloseResult();

        UnityEngine.Object.Destroy(this.gameObject);
    }

    void onEndHilight()
    {
        // Called when the highlight ends; the close control appears only while the sequence is
        // paused on a highlight.
        if (!skipdramatic)
            closeHighlight.SetActive(true);
    }

    void OnCloseHighlight()
    {
        closeHighlight.SetActive(false);
        characterHighlight.gameObject.SetActive(false);

        // An out-of-range index just hides the highlight; otherwise the current item's effect is
        // closed and the reveal resumes from the next item.
        if (currentIndex < 0 || items.Count <= currentIndex)
            return;

        characterHighlight.EndDramatic();
        items[currentIndex].effect.CloseOpening();
        currentIndex++;
        StartCoroutine(showReward());
    }

    void _CheckCharacterHilight()
    {
        if (characterHighlight != null)
            return;

        // The highlight is created once, under the parent of the background collider at z -200,
        // and given a UIPanel if the prefab lacks one. The close button, pushed 200 further toward
        // the camera, and the background tween are moved under it.
        GameObject closetNguiPanel = bgBoxCollider.transform.parent.gameObject;
        GameObject prefab = OpenCharacterHilight.prefab;

        GameObject go = CommonTools.AddChild(closetNguiPanel, prefab, false);
        if (go.GetComponent<UIPanel>() == null)
        {
            go.AddComponent<UIPanel>();
        }
        Transform goTr = go.transform;
        goTr.localPosition = new Vector3(0, 0, -200);

        characterHighlight = go.GetComponent<OpenCharacterHilight>();

        highlightCloseBtn.transform.parent = goTr;
        highlightCloseBtn.transform.localPosition = new Vector3(highlightCloseBtn.transform.localPosition.x, 
                                                                highlightCloseBtn.transform.localPosition.y,
                                                                highlightCloseBtn.transform.localPosition.z - 200);
        highlightBgTween.transform.parent = goTr;
    }

    // 드랍박스
    public static void OpenDropBoxUI(List<DropBoxItem.DropBoxInfo> infoList, GameDB.ItemInfo itemInfo, string comment = null, bool centerArrange = false, bool keepBgCollider = false)
    {        
        // Builds a standalone panel under the first UIRoot's camera at z -210, with no battle
        // result UI and no panel list. itemInfo must not be null because its name is read.
        // commentText and bKeepBgCollider are set after OpenBox; this still takes effect because
        // showReward yields at least once whenever there is an item to show.
        GameObject prefab = Resources.Load("Prefabs/PvE/DropBoxOpenUI") as GameObject;
        if (prefab != null)
        {
            UIRoot rootUI = UIRoot.list[0];
            // CommomTools.AddChild()의 인자로 넘기면 parent의 layer에 맞춰 setting되므로 카메라를 써야한다.
            Camera cam = rootUI.GetComponentInChildren<Camera>();
            Transform camTransform = cam.transform;
            GameObject uiRoot = CommonTools.AddChild(camTransform.gameObject, prefab, true);

            if (uiRoot != null)
            {
                uiRoot.transform.localPosition = new Vector3(0, 0, -210);
                DropBoxOpenUI dropBoxOpenUI = uiRoot.GetComponent<DropBoxOpenUI>();
                dropBoxOpenUI.InitDropBoxUI(null, infoList, itemInfo, centerArrange);
                dropBoxOpenUI.OpenBox(null, 0);

                if (!String.IsNullOrEmpty(itemInfo.name))
                {
                    dropBoxOpenUI.titleLabel.GetComponent<UILocalize>().enable = false;
                    dropBoxOpenUI.titleLabel.text = itemInfo.name;
                }
                dropBoxOpenUI.commentText = comment;
                dropBoxOpenUI.bKeepBgCollider = keepBgCollider;
            }
        }
    }

    // 랜덤패키지 아이템
    public static bool OpenDropBoxUI_RandomPackage(Dictionary<string, object> result, GameDB.ItemInfo itemInfo)
    {     
        // The result must carry a list of dictionaries with TYPE, VALUE, COUNT and NEW_GET keys.
        if (!result.ContainsKey("RANDOM_PACKAGE_ITEMS"))
        {
            CommonTools.LogError("OpenDropBoxUI_RandomPackage, NO RANDOM_PACKAGE_ITEMS");
            return false;
        }

        List<DropBoxItem.DropBoxInfo> infoList = new List<DropBoxItem.DropBoxInfo>();
        // wrapping random package item
        {
            // The package itself always comes first, so showReward opens it before the rewards
            // that follow.
            DropBoxItem.DropBoxInfo info = new DropBoxItem.DropBoxInfo();
            info.boxType = (int)DropBoxItem.DropBoxInfo.eBoxType.Package;
            info.rewardType = itemInfo.item_type;
            info.rewardValue = itemInfo.item_id;
            infoList.Add(info);
        }

        List<object> listObj = result["RANDOM_PACKAGE_ITEMS"] as List<object>;
        for (int i = 0; i < listObj.Count; ++i)
        {
            Dictionary<string, object> dicObj = listObj[i] as Dictionary<string, object>;
            DropBoxItem.DropBoxInfo info = new DropBoxItem.DropBoxInfo();

            info.boxType = (int)DropBoxItem.DropBoxInfo.eBoxType.PackageReward;
            info.rewardType = System.Convert.ToInt32(dicObj["TYPE"]);
            info.rewardValue = System.Convert.ToInt32(dicObj["VALUE"]);
            info.rewardNum = System.Convert.ToInt32(dicObj["COUNT"]);
            infoList.Add(info);

            // NEW_GET is honored only for character rewards.
            if (info.rewardType == (int)GiftType.CHARACTER && System.Convert.ToBoolean(dicObj["NEW_GET"]))
                info.newGet = true;
        }

        // Up to 5 entries, the package included, are centered in one row; more use two rows. Both
        // keep the background collider and raise the newGift flag.
        if (infoList.Count <= 5)
        {
            UserDB.instance.newGift = true;
            OpenDropBoxUI(infoList, itemInfo, Localization.instance.Get("RANDOM_PACKAGE_DROPBOX_COMMENT"), true, true);
            return true;
        }
        else if (infoList.Count > 5)
        {
            UserDB.instance.newGift = true;
            OpenDropBoxUI(infoList, itemInfo, Localization.instance.Get("RANDOM_PACKAGE_DROPBOX_COMMENT"), false, true);
            return true;
        }

        CommonTools.LogError("OpenDropBoxUI_RandomPackage, RANDOM_PACKAGE_ITEMS, invalid rewards count");
        return false;
    }

    private void AllItemsOpened()
    {
        StartCoroutine("CloseEffectOpening");

        if (!String.IsNullOrEmpty(commentText))
        {
            commentObj.SetActive(true);
            commentObj.transform.GetComponentInChildren<UILabel>().text = commentText;
            Transform inner = commentObj.transform.FindChild("inner");
            Bounds commentBounds = NGUIMath.CalculateRelativeWidgetBounds(inner);
            // Centers the comment by moving its inner block left by half its width; a width of 300
            // gives x = -150.
            float width = commentBounds.size.x / 2f;

            Vector3 pos = inner.localPosition;
            inner.localPosition = new Vector3(-width, pos.y, pos.z);
        }

        if (bKeepBgCollider)
            bgBoxCollider.GetComponent<UIButtonMessage>().functionName = null;
    }

    IEnumerator CloseEffectOpening()
    {
        // Waits one second so the openings finish playing before all item effects are closed
        // together.
        yield return new WaitForSeconds(1.0f);
        for (int i = 0; i < items.Count; ++i)
            items[i].effect.CloseOpening();
    }
    IEnumerator CloseEachEffectOpening(DropBoxOpenItem item)
    {
        yield return new WaitForSeconds(1.0f);
        item.effect.CloseOpening(); 
    }
}
