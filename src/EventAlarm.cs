/*
 * Decides in Start whether a menu's event notification icon is shown. It first scans the event
 * reward data to see whether package products are bought out or sold out and whether sale events
 * have products. Then, if the parent's MenuLock is missing or unlocked, it checks the list that
 * matches eventType. The free character case instead compares an availability time with now and
 * can show the icon later through a coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class EventAlarm : MonoBehaviour
{
    /// <summary>
    /// None and FeverTime fall to the default case in Start, which leaves the icon hidden.
    /// </summary>
    public enum EventType
    {
        None,
        RandomCharacter,
        ShopPromotion,
        FeverTime,
        FreeCharacter,
        RecommnedFriend
    }
    public EventType eventType;
    public GameObject eventIcon;

    /// <summary>
    /// 팝업이 떠있을 경우 알림 항목을 비활성화 하기 위해 바로 위 부모 컴포넌트(Parents[0])에
    /// 활성화여부를 결정하는 컴포넌트(MenuLock.cs)를 붙여준다.
    /// </summary>
    private bool isMenuEnabled
    {
        get
        {
            // Reads only the direct parent; a missing MenuLock counts as enabled.
            var menuLockComponent = this.transform.parent.GetComponent<MenuLock>();
            return menuLockComponent == null || !menuLockComponent.IsLock();
        }
    }

	// Use this for initialization
	void Start ()
    {
        bool bActiveAlarm = false;

        #region 상품정보 이벤트용
        // Set when any package product's buy count has reached its max_buy_count for the same
        // event, or when any sold-out product is shown on the client. One such product is enough
        // to drop the package part of the shop promotion alarm.
        bool bProduct = false;  // 아이템상점에 판매중인 상품들
        
        if (EventRewardMgr.packageItemEventInfo.Count > 0)
        {
            foreach (EventRewardMgr.PackageItemEventInfo info in EventRewardMgr.packageItemEventInfo)
            {
                // product_id and max_buy_count are parallel arrays indexed by i.
                for (int i = 0; i < info.packageEventInfos.product_id.Length; i++)
                {
                    foreach (EventRewardMgr.PackageItemEventInfo.UserPackageItemInfo userInfo in info.userPackageInfos)
                    {
                        if (userInfo.event_srl == info.packageEventInfos.event_srl
                            && userInfo.product_id == info.packageEventInfos.product_id[i]
                            && userInfo.buy_count >= info.packageEventInfos.max_buy_count[i])
                        {
                            bProduct = true;
                            break;
                        }
                    }
                }
            }
        }

        if (EventRewardMgr.packageItemEventSoldOutList != null)
        {
            for (int i = 0; i < EventRewardMgr.packageItemEventSoldOutList.Count; i ++)
            {
                GameDB.ItemShopProductInfo productInfo = GameDB.instance.GetItemShopProductInfo(EventRewardMgr.packageItemEventSoldOutList[i]);
                if (productInfo != null && productInfo.is_show_client)
                {
                    bProduct = true;
                    break;
                }
            }
        }
        #endregion

        #region 할인 이벤트용
        // Ends true only when every sale event has an empty product list, because the first event
        // with products resets it and stops the scan. For example, events with 0, 0 and 2 products
        // give false; an empty event list leaves it false.
        bool nosaleProduct = false;

        if (EventRewardMgr.saleEventList.Count > 0)
        {
            foreach (EventRewardMgr.SaleEventInfo info in EventRewardMgr.saleEventList)
            {
                if (info.saleEventProductInfo.Count < 1)
                {
                    nosaleProduct = true;
                }
                else
                {
                    nosaleProduct = false;
                    break;
                }
            }
        }
        #endregion

        if (isMenuEnabled)
        {
            switch (eventType)
            {
                case EventType.RandomCharacter:
                    if (EventRewardMgr.randomCharacterEventList.Count > 0)
                    {
                        bActiveAlarm = true;
                    }
                    break;
                case EventType.ShopPromotion:
                    // Shown when some sale event has products, or when package events exist and
                    // none of their products is bought out or sold out.
                    if ((EventRewardMgr.saleEventList.Count > 0 && !nosaleProduct) || (EventRewardMgr.packageItemEventInfo.Count > 0 && !bProduct))
                    {
                        bActiveAlarm = true;
                    }
                    break;
                case EventType.FreeCharacter:
                    _ApplyAlarmTime(UserDB.instance.freeCharacter.minAvaiableTime);
                    // Returns early so that _ApplyAlarmTime alone controls the icon.
                    return;
                case EventType.RecommnedFriend:
                    if (UserDB.instance.GetRecommendEvent().Count > 0)
                    {
                        bActiveAlarm = true;
                    }
                    break;
                default:
                    break;
            }
        }

        // Also runs when the menu is locked, which hides the icon.
        eventIcon.SetActive(bActiveAlarm);
	}

    private void _ApplyAlarmTime(DateTime time)
    {
        // Seconds until time. Zero or less shows the icon now; more than 300 hides it with nothing
        // here to show it again; anything in between hides it until the coroutine shows it. For
        // example, 120 seconds ahead starts a 120-second wait.
        float sec = (float)(time - DateTime.Now).TotalSeconds;

        // 일정 시간이 남았으므로 시간에 맞춰 활성화/비활성화를 수행한다.
        if (sec < float.Epsilon)
        {
            eventIcon.SetActive(true);
            return;
        }

        bool tooFar = sec > 300f;
        if (tooFar)
        {
            eventIcon.SetActive(false);
            return;
        }

        StartCoroutine(_LazyAlarm(sec));
    }

    private IEnumerator _LazyAlarm(float time)
    {

        eventIcon.SetActive(false);
        yield return new WaitForSeconds(time);
        // The lock is checked again after the wait, so a popup opened in the meantime keeps the
        // icon hidden.
        if (isMenuEnabled)
        {
            eventIcon.SetActive(true);
        }
    }
}
