/*
 * Runs the crystal-to-silver exchange popup. Show replaces any open instance with a new prefab
 * under the first UIRoot camera, Awake registers it and Start fills the labels. OnOk checks price
 * and remaining exchange count, then requests the exchange; OnExchangeResult writes the server's
 * totals into UserDB, adds a history row and refreshes the labels.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Quaternion = UnityEngine.Quaternion;
using Random = UnityEngine.Random;

public class SilverShopUI : MonoBehaviour
{
	private static SilverShopUI _instance;
	public static SilverShopUI instance { get { return _instance; } set { _instance = value; } }

	// Unity Editor 설정
	public UILabel todayCount;
	public UILabel currentCrystal;
	public UILabel currentSilver;
	public SilverShopGridView shopView;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		UpdateSilverInfo();
		UIPopupTracker.OnAddPopup(gameObject);
	}

	public static void Show()
	{
		if (instance != null)
		{
			Close();
		}

		UIRoot root = UIRoot.list[0];
		Camera camera = root.GetComponentInChildren<Camera>();
		Transform trans = camera.transform;
		CommonTools.AddChild(trans.gameObject, (GameObject)Resources.Load("Prefabs/UI/@ItemShop/SilverShopUI"), true);
	}

	public static void Close()
	{
		// Requires an open instance; with none, instance is null and this throws.
		instance.OnClose();
		instance = null;
	}

	public void OnClose()
	{
		UIPopupTracker.OnExitPopup(gameObject);
		Destroy(this.gameObject);
	}

	public void OnOk()
	{
		// The price tier rises every three exchanges and caps at 10: 7 exchanges give step 2 and
		// key buy_silver_crystal_3, while 30 or more give buy_silver_crystal_10.
		int exchangeStep = UserDB.instance.exchangeSilverCount / 3;
		int nextExchange = (exchangeStep+1) <= 10 ? (exchangeStep + 1):10 ;
		if(UserDB.instance.crystal < GameDB.instance.GetBalanceSettingValue("buy_silver_crystal_" + nextExchange))
		{
			CommonTools.MessageBox(Localization.instance.Get("GAMEERR_007"), UIPopupType.OK, null, null);
			return;
		}

		// The VIP level's reward_buy_silver is the exchange limit; at or past it the player is
		// offered the VIP benefit page instead.
		if(UserDB.instance.exchangeSilverCount < UserDB.instance.vipLevelInfo.reward_buy_silver)
		{
			StartCoroutine(NetworkManager.instance.RequestexchangeCrystalToSilver(OnExchangeResult));
		}
		else
		{
			UIPopup popup = CommonTools.MessageBox(Localization.instance.Get("SILVER_SHOP_OVER"), UIPopupType.YN, OnVipBuildingPopup);
			popup.ChangeButtonName(UIPopupState.SUBMIT, Localization.Localize("INQUIRE_VIP"));
		}
	}

	void OnVipBuildingPopup(UIPopupState state)
	{
		if (state == UIPopupState.SUBMIT)
		{
			ItemShopUI.Show(ITEMSHOPCATEGORY.VIP_BENEFIT);
			this.OnClose();
		}
	}

	public void OnExchangeResult(Dictionary<string,object> result , string error)
	{
		// On a server error nothing in UserDB or the view changes.
		if(!string.IsNullOrEmpty(error))
		{
			return;
		}
		int afterCrystal = Convert.ToInt32(result["CRYSTAL"]);
		// Deltas are taken before UserDB is overwritten: crystal 500 to 450 records 50 spent,
		// silver 1000 to 6000 records 5000 gained.
		int changeCrystal = UserDB.instance.crystal - afterCrystal;
		UserDB.instance.crystal = afterCrystal;

		int afterSilver = Convert.ToInt32(result["SILVER"]);
		int changeSilver = afterSilver - UserDB.instance.silver;
		UserDB.instance.silver = afterSilver;

		UserDB.instance.exchangeSilverCount = Convert.ToInt32(result["EXCHANGE_SILVER"]);

		int luckyPoint = Convert.ToInt32(result["LUCKY_POINT"]);
		shopView.addItem(changeCrystal , changeSilver , luckyPoint);

		UpdateSilverInfo();

	}

    void UpdateSilverInfo()
    {
        todayCount.text = string.Format(Localization.instance.Get("SILVER_SHOP_EXCHANGE"), UserDB.instance.vipLevelInfo.reward_buy_silver - UserDB.instance.exchangeSilverCount, UserDB.instance.vipLevelInfo.reward_buy_silver);
        int exchangeStep = UserDB.instance.exchangeSilverCount / 3;
        // Same tier formula as OnOk, so the shown price matches the one checked.
        int nextExchange = (exchangeStep + 1) <= 10 ? (exchangeStep + 1) : 10;
        currentCrystal.text = GameDB.instance.GetBalanceSettingValue("buy_silver_crystal_" + nextExchange).ToString();
        currentSilver.text = GameDB.instance.GetBalanceSettingValue("buy_silver").ToString();
    }
}
