/*
 * Sorts the coupon events, adds a grid row for each one and wires its click. A click opens a
 * CouponInput dialog carrying that event's serial, type and description, with OnCouponResult
 * registered as its callback. OnCouponResult then shows a popup listing the rewards, with the
 * first reward drawn in a reward slot.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class CouponEventPanel : MonoBehaviour
{
	public CouponGridView gridList;

	public void UpdateCouponEventList(List<object> couponevent)
	{
		// Sorts the caller's list in place.
		couponevent.Sort(delegate(object couponL, object couponR)
		{
			Dictionary<string, object> left = couponL as Dictionary<string, object>;
			Dictionary<string, object> right = couponR as Dictionary<string, object>;

			long v = System.Convert.ToInt64(left["EVENT_SRL"]);
			long v1 = System.Convert.ToInt64(right["EVENT_SRL"]);

			// Comparing right to left gives descending order: EVENT_SRL 7 comes before 3.
			return v1.CompareTo(v);
		});

		foreach (object obj in couponevent)
		{
			CouponEventItem selItem = gridList.addGridItem (obj);
			UIEventListener.Get(selItem.gameObject).onClick += OnGridItemUIClick;
		}

		gridList.GetComponent<UIGrid>().Reposition();
	}



	void OnGridItemUIClick(GameObject sender)
	{
		CouponEventItem item = sender.GetComponent<CouponEventItem>();

		// The dialog is created under the panel's parent, not under the panel itself.
		GameObject obj = CommonTools.AddChild (this.gameObject.transform.parent.gameObject, 
		                                       Resources.Load("Prefabs/CouponEvent/CouponInput") as GameObject, true);

		CouponInput ci = obj.GetComponent<CouponInput>();
		ci.event_srl = item.event_srl;
		ci.event_type = item.event_type;
		ci.couponDesc.text = item.event_desc;
		ci.SetDeligate(this.OnCouponResult);		
	}


	public void OnCouponResult(int rewardtype, int rewardvalue
				               ,int rewardtype2, int rewardvalue2
				               ,int rewardtype3, int rewardvalue3
	                           ,int rewardcount1, int rewardcount2, int rewardcount3)
	{
		GameObject rewardslot = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Events/EnterRewardSlot"));
		EnterRewardSlot slot = rewardslot.GetComponent<EnterRewardSlot>();
		// Only the first reward and its count are drawn in the slot; the second and third appear
		// only as text.
		slot.UpdateRewardSlot((GiftType)rewardtype, rewardvalue, rewardcount1, false, 0, false, false, false);

		string resultString = Localization.instance.Get("COUPONEVENT_RESULT_DESC");
		resultString = resultString + "\n" + RewardHelp.GetRewardText((GiftType)rewardtype, (int)rewardvalue);
		
		// A type or value of -1 marks an absent reward; CouponInput uses -1 as the default for the
		// second and third rewards.
		if(rewardtype2 != -1 && rewardvalue2 != -1)
		{
			resultString = resultString + "\n" + RewardHelp.GetRewardText((GiftType)rewardtype2, (int)rewardvalue2);
		}
		
		if(rewardtype3 != -1 && rewardvalue3 != -1)
		{
			resultString = resultString + "\n" + RewardHelp.GetRewardText((GiftType)rewardtype3, (int)rewardvalue3);
		}
		
		UIPopup popup = CommonTools.MessageBox(resultString, UIPopupType.OK , null , null , rewardslot);
		popup.titleText = Localization.instance.Get("COUPONEVENT_RESULT_TITLE");
	}
}
