/*
 * Dialog that takes a coupon key and sends it to the server. The request is chosen by event_type:
 * Normal, Overlap or Invitation, matching the CouponType values; any other type sends nothing.
 * Normal and Overlap replies are unpacked into nine integers for resultDelegate, and the dialog
 * then closes. An Invitation reply shows a gift message, and the dialog closes on OK. On an error
 * the dialog stays open.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class CouponInput : MonoBehaviour
{
	public UILabel couponKey;

	public UILabel couponDesc;

	public enum CouponType
	{
		Normal = 6,
		Overlap = 9,
		Invitation = 11,
	}
	
	public long event_srl { private get; set; }
	public int event_type { private get; set; }

	public delegate void OnResultDelegate(int t1, int v1, int t2, int v2, int t3, int v3, int c1, int c2, int c3);
	public OnResultDelegate resultDelegate { get; set; }

	void Awake ()
	{
		
	}
	
	void Start ()
	{
	}

	void OnCloseInput()
	{
		Destroy(this.gameObject);
	}

	void OnEnterCoupon()
	{
		// Every '|' character is removed from the typed text before it is sent.
		string key = couponKey.text.Replace("|", string.Empty);

		if( event_type == (int)CouponType.Normal)
		{
			StartCoroutine(NetworkManager.instance.RequestCouponEvent(key , event_srl, OnCouponEventResult));
		}
		else if( event_type == (int)CouponType.Overlap)
		{
			StartCoroutine(NetworkManager.instance.RequestOverlapCouponEvent(key , event_srl, OnCouponEventResult));
		}
		else if (event_type == (int)CouponType.Invitation)
		{
			StartCoroutine(NetworkManager.instance.RequestInvitationCouponEvent(key , event_srl, OnInvitationCouponEventResult));
		}
	}

	void OnCouponEventResult(Dictionary<string, object> result, string error) {
		if (!string.IsNullOrEmpty(error)) {
			return;
		}

		// -1 marks a second or third reward as absent; counts default to 1.
		int T2 = -1;
		int T3 = -1;
		int V2 = -1;
		int V3 = -1;


		int C1 = 1;
		int C2 = 1;		
		int C3 = 1;		
		
		if(result.ContainsKey("NEW_GIFT_BOX"))
		{
			int new_gift_box = System.Convert.ToInt32(result["NEW_GIFT_BOX"]);
			// The newGift flag is set when NEW_GIFT_BOX is nonzero and cleared when it is zero or
			// missing.
			UserDB.instance.newGift = (new_gift_box == 0 ? false : true);
		}
		else
			UserDB.instance.newGift = false;

		// Unlike the later rewards, the first reward's keys are read without a ContainsKey check.
		int T1 = System.Convert.ToInt32(result["REWARDTYPE1"]);
		int V1 = System.Convert.ToInt32(result["REWARDVALUE1"]);

		if (result.ContainsKey("REWARDTYPE2")) {
			T2 = System.Convert.ToInt32(result["REWARDTYPE2"]);
		}
		
		if (result.ContainsKey("REWARDTYPE3")) {
			T3 = System.Convert.ToInt32(result["REWARDTYPE3"]);
		}
		
		if (result.ContainsKey("REWARDVALUE2")) {
			V2 = System.Convert.ToInt32(result["REWARDVALUE2"]);
		}
		
		if (result.ContainsKey("REWARDVALUE3")) {
			V3 = System.Convert.ToInt32(result["REWARDVALUE3"]);
		}

		
		// A count that is missing, empty or 0 becomes 1. Example: "0" gives 1, and "" leaves the
		// default 1.
		if (result.ContainsKey("REWARDCOUNT1") && !string.IsNullOrEmpty(System.Convert.ToString(result["REWARDCOUNT1"])))
		{
			C1 = System.Convert.ToInt32(result["REWARDCOUNT1"]);
			if(C1 == 0) C1 = 1;
		}
		
		if (result.ContainsKey("REWARDCOUNT2") && !string.IsNullOrEmpty(System.Convert.ToString(result["REWARDCOUNT2"])))
		{
			C2 = System.Convert.ToInt32(result["REWARDCOUNT2"]);
			if(C2 == 0) C2 = 1;
		}
		
		if (result.ContainsKey("REWARDCOUNT3") && !string.IsNullOrEmpty(System.Convert.ToString(result["REWARDCOUNT3"])))
		{
			C3 = System.Convert.ToInt32(result["REWARDCOUNT3"]);
			if(C3 == 0) C3 = 1;
		}
		

		if (resultDelegate != null)
		{
			resultDelegate((int)T1, (int)V1, (int)T2, (int)V2, (int)T3, (int)V3, (int)C1, (int)C2 , (int)C3);
		}

		Destroy(this.gameObject);
	}

	/// <summary>
	/// Calling it with no argument clears the delegate.
	/// </summary>
	public void SetDeligate(OnResultDelegate resultdel = null)
	{ resultDelegate = resultdel;}

	void OnInvitationCouponEventResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error)) {
			return;
		}

		if(result.ContainsKey("NEW_GIFT_BOX"))
		{
			int new_gift_box = System.Convert.ToInt32(result["NEW_GIFT_BOX"]);
			UserDB.instance.newGift = (new_gift_box == 0 ? false : true);
		}
		else
			UserDB.instance.newGift = false;


		// Invitation rewards are not listed; the popup only tells the user where the reward went.
		CommonTools.MessageBox(Localization.instance.Get ("REWARD_TO_GIFT_MSG") , UIPopupType.OK, OnPopupCouponResult);

	}
	void OnPopupCouponResult(UIPopupState state) {
		if (state == UIPopupState.SUBMIT)
		{
			Destroy(this.gameObject);
		}
	}

}
