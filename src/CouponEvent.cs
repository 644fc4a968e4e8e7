/*
 * On start, loads the menu background and fills the panel with the coupon event list from UserDB;
 * OnClose returns to the previous level.
 */
using UnityEngine;
using MiniJSON;

public class CouponEvent : MonoBehaviour {
	public CouponEventPanel couponeventpanel;
	public UITexture bg;

	void Start()
	{
		Texture tex =  AssetBundleManager.instance.LoadBackgroundImage("mainmenu_0") as Texture;
		bg.mainTexture = tex; 

		couponeventpanel.UpdateCouponEventList( UserDB.instance.GetCouponEvent() );
	}

	void OnClose()
	{
		CommonTools.BackToLastLevel();
	}
}
