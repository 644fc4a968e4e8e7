/*
 * Shows two reward tracks of the illustration book event: one for books collected (purposeType 1)
 * and one for books at max level (purposeType 2). OnGetIllustBookEventResult fills the two lists
 * and counters from a server reply, or closes the event through IllustBookScene when IS_EVENT is
 * missing or not YES. Start then draws both grids from that state, so the reply must be applied
 * before Start runs. Grid item i is paired with list entry i and is marked complete once the
 * counter reaches that entry's achieveCount. Only the first unreached entry gets the arrow and has
 * the counter label moved to it, and the last entry's achieveCount is used as the track total.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IllustBookEventPanel : MonoBehaviour
{
    public UILabel uiCurGetCount;
    public UILabel uiTotalGetCount;
    public UILabel uiCurMaxLevelCount;
    public UILabel uiTotalMaxLevelCount;
    public UILabel uiRemainPeriod;
    public GameObject getRewardGrid;
    public GameObject maxLevelRewardGrid;
    public GameObject objGetCount;
    public GameObject objMaxLevelCount;

    private List<IllustBookEventInfo> _getIllustBookEventList = new List<IllustBookEventInfo>();
    private List<IllustBookEventInfo> _maxLevelIllustBookEventList = new List<IllustBookEventInfo>();

    private int getCount;
    private int maxLevelCount;
    private int remainDate;
    private IllustBookScene illustBookScene;

    /// <summary>
    /// Finds the scene object by name on first use and caches it for later calls.
    /// </summary>
    private IllustBookScene GetMissionScene()
    {
        if(illustBookScene == null)
        {
            illustBookScene = GameObject.Find("IllustBookScene").GetComponent<IllustBookScene>();
        }

        return illustBookScene;
    }

    void Start()
    {
        // 도감 획득 이벤트 업데이트
        UpdateGetIllustBook();
        // 도감 MAX 레벨 이벤트 업데이트
        UpdateMaxLevelIllustBook();

        // remainDate is set only when the event is running; otherwise it keeps its previous value,
        // which starts at 0.
        uiRemainPeriod.text = string.Format(Localization.instance.Get("RECOMMEND_EVENT_MSG03") , remainDate);
    }

    public void OnGetIllustBookEventResult(Dictionary<string, object> result, string error)
    {
        if (string.IsNullOrEmpty(error) == false)
            return;

        // Both lists are emptied first, so a repeated reply replaces the entries instead of adding
        // to them.
        _getIllustBookEventList.Clear();
        _maxLevelIllustBookEventList.Clear();

        if (result.ContainsKey("IS_EVENT"))
        {
            // The counters are read whenever IS_EVENT exists, even when the event is not running.
            getCount = Convert.ToInt32(result["GET_COUNT"]);
            maxLevelCount = Convert.ToInt32(result["MAX_LEVEL_COUNT"]);

            string is_event = result["IS_EVENT"].ToString();
            // 도감 이벤트가 진행 중인 경우
            if (is_event == "YES")
            {
                remainDate = Convert.ToInt32(result["REMAINDATE"]);

                if (result.ContainsKey("REWARD_LIST"))
                {
                    // Entries keep the server's order, and the last entry of each type is taken as
                    // that track's total, so the reply needs to list each type in ascending
                    // achieveCount.
                    List<object> rewardList = result["REWARD_LIST"] as List<object>;
                    foreach (object reward in rewardList)
                    {
                        Dictionary<string, object> info = reward as Dictionary<string, object>;

                        IllustBookEventInfo eventInfo = new IllustBookEventInfo();
                        eventInfo.SetInfo(info);
                        
                        // Entries with any other purpose type are dropped.
                        if (eventInfo.purposeType == 1)
                        {
                            _getIllustBookEventList.Add(eventInfo);
                        }
                        else if (eventInfo.purposeType == 2)
                        {
                            _maxLevelIllustBookEventList.Add(eventInfo);
                        }
                    }
                }
            }
            // 없으면 본 컨텐츠 사용안함
            else
            {
                GetMissionScene().CloseIllustBookEvent();
            }
        }
        else
        {
            GetMissionScene().CloseIllustBookEvent();
        }

    }

    private void UpdateGetIllustBook()
    {

        // Inactive children are included, so the grid must not hold more items than the list has
        // entries.
        RecommendUserGridItem[] uiGetIllustbookReward = getRewardGrid.GetComponentsInChildren<RecommendUserGridItem>(true);
        bool arrowBool = true;
        int index = 0;
        foreach (RecommendUserGridItem item in uiGetIllustbookReward)
        {
            // For example, with achieveCounts 10, 20 and 30 and getCount 15: item 10 is complete
            // with no arrow; item 20 is the first unreached one, so it gets the arrow and the
            // counter moves to it; item 30 is unreached and gets no arrow.
            if (getCount >= _getIllustBookEventList[index].achieveCount)
            {
                item.SetComplete(true);
            }
            else
            {
                item.SetComplete(false);
            }

            // 여태까지 나온 보상들을 체크하여 화살표만 찍히도록
            bool isFalseArrow = _getIllustBookEventList[index].achieveCount > getCount ? true : false;
            // arrowBool stays true only until the first unreached item, so at most one arrow is
            // shown.
            item.SetArrow(isFalseArrow ? arrowBool : false);
            if (isFalseArrow)
            {
                if(arrowBool)
                {
                    // The counter's x is the item's x plus the grid's x, which places it at that
                    // item in the parent's space; its y and z are kept.
                    objGetCount.transform.localPosition = new Vector3(item.gameObject.transform.localPosition.x + getRewardGrid.transform.localPosition.x, objGetCount.transform.localPosition.y, objGetCount.transform.localPosition.z);
                }
                    
            }

            if (isFalseArrow)
            {
                arrowBool = false;
            }

            string str = string.Format(Localization.instance.Get("RECOMMEND_EVENT_MSG02"), _getIllustBookEventList[index].achieveCount);
            item.UpdateItem(str, _getIllustBookEventList[index].rewardType, _getIllustBookEventList[index].rewardValue);

            index++;
        }

        UpdateGetCount();
    }

    private void UpdateMaxLevelIllustBook()
    {
        // Same steps as UpdateGetIllustBook, using the max-level list, counter and grid.
        RecommendUserGridItem[] uiMaxLevelBookReward = maxLevelRewardGrid.GetComponentsInChildren<RecommendUserGridItem>(true);
        bool arrowBool = true;
        int index = 0;
        foreach (RecommendUserGridItem item in uiMaxLevelBookReward)
        {
            if (maxLevelCount >= _maxLevelIllustBookEventList[index].achieveCount)
            {
                item.SetComplete(true);
            }
            else
            {
                item.SetComplete(false);
            }

            // 여태까지 나온 보상들을 체크하여 화살표만 찍히도록
            bool isFalseArrow = _maxLevelIllustBookEventList[index].achieveCount > maxLevelCount ? true : false;
            item.SetArrow(isFalseArrow ? arrowBool : false);
            if (isFalseArrow)
            {
                if (arrowBool)
                {
                    objMaxLevelCount.transform.localPosition = new Vector3(item.gameObject.transform.localPosition.x + maxLevelRewardGrid.transform.localPosition.x, objMaxLevelCount.transform.localPosition.y, objMaxLevelCount.transform.localPosition.z);
                }

            }
            if (isFalseArrow)
            {
                arrowBool = false;
            }

            string str = string.Format(Localization.instance.Get("RECOMMEND_EVENT_MSG02"), _maxLevelIllustBookEventList[index].achieveCount);
            item.UpdateItem(str, _maxLevelIllustBookEventList[index].rewardType, _maxLevelIllustBookEventList[index].rewardValue);

            index++;
        }

        UpdateMaxLevelCount();

    }

    private void UpdateGetCount()
    {
        int totalCount = 0;

        // An empty list leaves the total at 0, which hides the counter for any non-negative count.
        if (_getIllustBookEventList.Count > 0)
        {
            totalCount = _getIllustBookEventList[_getIllustBookEventList.Count - 1].achieveCount;
        }
        
        // Reaching the last goal hides the counter. For example, getCount 15 with a last goal of
        // 30 formats 15 into RECOMMEND_EVENT_MSG04 and shows / 30.
        if (getCount >= totalCount)
        {
            objGetCount.SetActive(false);
        }
        else
        {
            objGetCount.SetActive(true);
            uiCurGetCount.text = string.Format(Localization.instance.Get("RECOMMEND_EVENT_MSG04"), getCount);
            uiTotalGetCount.text = "/ " + totalCount.ToString();
        }


    }

    private void UpdateMaxLevelCount()
    {
        int totalCount = 0;

        if (_maxLevelIllustBookEventList.Count > 0)
        {
            totalCount = _maxLevelIllustBookEventList[_maxLevelIllustBookEventList.Count - 1].achieveCount;
        }
        
        // The max-level track follows the same rule: the counter hides once maxLevelCount reaches
        // the last goal.
        if (maxLevelCount >= totalCount)
        {
            objMaxLevelCount.SetActive(false);
        }
        else
        {
            objMaxLevelCount.SetActive(true);
            uiCurMaxLevelCount.text = string.Format(Localization.instance.Get("RECOMMEND_EVENT_MSG04"), maxLevelCount);
            uiTotalMaxLevelCount.text = "/ " + totalCount.ToString();
        }
        

    }
}
