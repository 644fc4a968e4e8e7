/*
 * Bridges the game to the native mobile layer. Awake initializes the manager singleton and
 * subscribes to its pause, resume and memory-warning events. Init requests device, alarm, provider
 * and advertising-ID data and registers for remote notifications. InitPurchase sets up the
 * purchase controller with product IDs and attaches the result handlers. Native results arrive as
 * dispatched events whose payloads fill the public pushID and providerName fields. A successful
 * purchase goes to the server for receipt verification, and OnVerifyIAB applies the verified
 * result to user currency, sale events, the open shop, consumption and analytics reports before
 * showing a popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class FFMobileInterface : MonoSingleton<FFMobileInterface>
{
	/// <summary>
	/// Filled with the device token by OnNotificationRegistered; it stays empty until remote
	/// registration reports back.
	/// </summary>
	public string pushID = string.Empty;
	/// <summary>
	/// Set from the string payload of the telephone-provider event; it becomes null if the payload
	/// is not a string.
	/// </summary>
	public string providerName = string.Empty;
	public string googleID = string.Empty;

	/// <summary>
	/// These subscriptions are made here rather than in Init, so pause, resume and memory-warning
	/// events are handled as soon as the component wakes, whether or not Init is ever called.
	/// </summary>
	void Awake() {	
		FFMobileManager.UniqueInstance.Initialize();		
		FFMobileManager.UniqueInstance.AddEventListener(FFMobileManager.METHOD_APPLICATION_PAUSE, OnPause);
		FFMobileManager.UniqueInstance.AddEventListener(FFMobileManager.METHOD_APPLICATION_RESUME, OnResume);
		FFMobileManager.UniqueInstance.AddEventListener(FFMobileManager.METHOD_APPLICATION_MEMORY_WARNING, OnMemoryWarning);
	}
	
	void Start() {
	}

	/// <summary>
	/// GetProvider only posts a request to the Android UI thread, so the reply comes back as a
	/// later event and the listener added right after it is still in time. The registration
	/// listener is added before RegisterForRemoteNotifications for the same reason.
	/// </summary>
	public void Init() {
		CommonTools.Log("Init FFMobileInterface");
        FFMobileManager.UniqueInstance.InitDevice();
		FFMobileManager.UniqueInstance.InitAlarm();
        FFMobileManager.UniqueInstance.GetProvider();
        FFMobileManager.UniqueInstance.AddEventListener( FFMobileManager.METHOD_APPLICATION_TELEPHONE_PROVIDER, OnProviderCallback );
        FFMobileManager.UniqueInstance.GetAndroidAdvertiseID();
		FFNotificationController.UniqueInstance.AddEventListener(FFNotificationController.METHOD_NOTIFICATION_REGISTERED, OnNotificationRegistered);
        FFNotificationController.UniqueInstance.RegisterForRemoteNotifications();
	}
	
	/// <summary>
	/// Must run before any purchase, so that buy, buy-failure and restore-failure results reach the
	/// handlers below.
	/// </summary>
	public void InitPurchase(List<string> itemIDs) {
		FFPurchaseController.UniqueInstance.Initialize(itemIDs);
		FFPurchaseController.UniqueInstance.AddEventListener(FFPurchaseController.METHOD_BUY_ITEM, OnBuyItem);
		FFPurchaseController.UniqueInstance.AddEventListener(FFPurchaseController.METHOD_BUY_FAILED, OnBuyFailed);
		FFPurchaseController.UniqueInstance.AddEventListener(FFPurchaseController.METHOD_RESTORE_FAILED, OnRestoreFailed);		
	}
	
//Handlers
	void OnPause() {
	}
	
	void OnResume() {
		// Each resume reports a new session start to the analytics plugin.
		FoxPlugin.sendStartSession();
	}

	void OnMemoryWarning() {
	}

	void OnGetBribevelID(string id) {
	}

	void OnGetIDFA(string id) {
	}

	void OnGetUUID(string id) {
	}

	void OnGetLoginID(string id) {
		
	}
    
    /// <summary>
    /// The payload is the provider string that FFMobileManager.OnProviderCallback dispatches from
    /// the native reply.
    /// </summary>
    void OnProviderCallback(FFEvent e) {		
		providerName = e.Data as string;	
		FFNotificationController.UniqueInstance.RemoveEventListener(FFMobileManager.METHOD_APPLICATION_TELEPHONE_PROVIDER, OnProviderCallback);
    }

	void OnGoogleIDCallback(FFEvent e) {
		googleID = e.Data as string;
		CommonTools.Log("Recieve Google ID : " + googleID);
		FFNotificationController.UniqueInstance.RemoveEventListener(FFMobileManager.METHOD_APPLICATION_GOOGLE_ACCOUNT, OnGoogleIDCallback);
	}
	
	/// <summary>
	/// The response code selects one of three outcomes. A user cancel returns to the shop and
	/// closes the native billing screen. Success locks input behind a network indicator and starts
	/// server verification. Any other code is only logged.
	/// </summary>
	void OnBuyItem(FFEvent e) {
		FFPurchaseResponse res = e.Data as FFPurchaseResponse;
		Debug.Log("OnBuyItem : " + res.response);
		Debug.Log("OnBuyItem : " + res.itemID);
		Debug.Log("OnBuyItem : " + res.receipt);
		// user  canceled. return to shop
		if( res.response == (int)InAppBillingErrorCode.USER_CANCELED )
		{
			PurchaseManager.instance._OnPurchase( res.response );
			FFMobileManager.CallActivityFunction("CloseIAB");
		}
		else if( res.response == (int)InAppBillingErrorCode.SUCCESS )
		{
			NetworkIndicator.Init();
			CommonTools.LockInputForNGUI();

			// Verification runs as a coroutine on this component, and OnVerifyIAB is the callback
			// that releases the indicator and input lock taken above.
			StartCoroutine( NetworkManager.instance.RequestIABVerify(
				res.receipt,
				res.signature,
				res.itemID,
				OnVerifyIAB, // callback
				false // isReconnect
				));
		}
		else
		{
			Debug.Log("OnBuyItem Error : " + res.error);
		}
	}

	/// <summary>
	/// The indicator and input lock are released first, so every return path, including an error,
	/// leaves the UI usable. A result is applied only when it has both keys, PURCHASE_STATE is 0
	/// and the product ID is not empty.
	/// </summary>
	public void OnVerifyIAB( Dictionary<string, object> result, string error )
	{
		NetworkIndicator.Close();
        CommonTools.UnlockInputForNGUI();

        if( !string.IsNullOrEmpty(error) ) 
			return;

        if ( result.ContainsKey( "PURCHASE_STATE" ) && result.ContainsKey( "PRODUCT_ID" ) )
		{
			string productID = System.Convert.ToString( result["PRODUCT_ID"] );
			int purchaseState = System.Convert.ToInt32( result["PURCHASE_STATE"] );
			if( purchaseState == 0 && productID != string.Empty )
			{
				// There are two crediting paths. A monthly-fixed-amount result replaces the
				// crystal total with the server's value. An ordinary purchase adds the granted
				// crystals to both the total and the paid count; for example, 100 held plus 50
				// bought gives 150, and the paid count rises by 50.
				if ( result.ContainsKey( "MONTHLY_FIXED_AMOUNT" ) )
				{
					// 월정량 구매 정보 갱신
					var monthlyFixedAmount = result["MONTHLY_FIXED_AMOUNT"] as Dictionary<string, object>;
					UserDB.instance.LoadMonthlyFixedAmountInfo( monthlyFixedAmount );

					// CRYSTAL
					if ( monthlyFixedAmount.ContainsKey( "CRYSTAL" ) )
					{
						int crystal = System.Convert.ToInt32( monthlyFixedAmount["CRYSTAL"] );
						UserDB.instance.crystal = crystal;	// 기존월정량 + 신규월정량의 합산 값이 내려옴
					}
				}
				else
				{
					int crystal = System.Convert.ToInt32( result["crystal"] );
					UserDB.instance.crystal += crystal;
					UserDB.instance.crystal_paid += crystal;

					// The VIP point total is overwritten with the server value, not added to.
					if( result.ContainsKey( "VIP_POINT" ) )
					{
						int iVipPoint = System.Convert.ToInt32( result[ "VIP_POINT" ] );
						UserDB.instance.vipPoint = iVipPoint;
					}

					// sale reward
					if ( result.ContainsKey( "SALE_EVENT_REWARD" ) )
					{
						// The reward list is only counted and logged here.
						var saleEventReward = result[ "SALE_EVENT_REWARD" ] as List<object>;
						CommonTools.Log( "[HR][PurchaseManager::OnEffectuateAndroid] SALE_EVENT_REWARD: " + saleEventReward.Count.ToString() );
					}
				}

				EventRewardMgr.LoadSaleEvent( result );
				EventRewardMgr.LoadPackageItemEvent( result );

				// Re-selecting the current category redraws an open shop, so it shows the updated
				// purchase state.
				ItemShopUI shop = FindObjectOfType<ItemShopUI>();
				if (shop != null)
					shop.SelectCategoryMenu(shop.getSelectedCategory());

				UserDB.instance.everIap = true;
				// The product is consumed only after the server-verified result has been applied
				// to the user.
				FFPurchaseController.UniqueInstance.Consume(productID);
				
				int adtag = 0;
				// When FIRST_IAP is present, an extra lifetime-value report is sent with that
				// value as the price. The report below, under a different tag, is sent for every
				// verified purchase whose product is found in GameDB.
				if(result.ContainsKey("FIRST_IAP") )
				{
					int first_iap = System.Convert.ToInt32( result["FIRST_IAP"] );
					adtag = 5572;
					
					FoxPlugin.addParameter("_price", first_iap.ToString());
					FoxPlugin.sendLtv(adtag);
				}
				
				adtag = 6963;	
				GameDB.ItemShopProductInfo itemShopProductInfo_2 = GameDB.instance.GetItemShopProductInfoFromProductname(productID);
				if(itemShopProductInfo_2 != null)
				{
					FoxPlugin.addParameter("_price", itemShopProductInfo_2.price.ToString());
					FoxPlugin.sendLtv(adtag);	
				}
				
				// Nothing is sent to the purchase-event SDKs when the product name is not in
				// GameDB. The event fixes the currency to JPY and the count to 1.
				GameDB.ItemShopProductInfo itemShopProductInfo = 
					GameDB.instance.GetItemShopProductInfoFromProductname(productID);
				if(itemShopProductInfo != null)
				{
					double price = itemShopProductInfo.price;
					ExternalSDKManager.UniqueInstance.sendIABEventTapjoy(productID, price);

					List<KeyValuePair<string, string>> dic= new List<KeyValuePair<string, string>>(); 
					dic.Add(new KeyValuePair<string,string>("PRODUCT_ID",productID));
					dic.Add(new KeyValuePair<string,string>("PRICE",price.ToString()));
					dic.Add(new KeyValuePair<string,string>("af_currency","JPY"));
					dic.Add(new KeyValuePair<string,string>("COUNT","1"));
					ExternalSDKManager.UniqueInstance.sendAppsFlyerEvent("af_purchase", dic);
				}

				// ITEM is optional; without it the item type stays CRYSTAL and the plain success
				// popup is shown. When GOT_ITEM_TYPE is present, it overrides the item type from
				// the item table.
				var itemObject = result.ContainsKey("ITEM") ? result["ITEM"] as Dictionary<string, object> : null;
				ITEMTYPE itemType = ITEMTYPE.CRYSTAL;

				GameDB.ItemInfo itemInfoDummy = null;
				if(itemObject != null)
				{
					var itemInfo = GameDB.instance.GetItemInfo(System.Convert.ToInt32(itemObject["ITEM_ID"]));
					itemType = ( itemObject == null || !itemObject.ContainsKey("GOT_ITEM_TYPE") ) ? (ITEMTYPE)itemInfo.item_type : (ITEMTYPE)System.Convert.ToInt32(itemObject["GOT_ITEM_TYPE"]);

					itemInfoDummy = itemInfo;
				}
				
                if (itemType == ITEMTYPE.RANDOM_PACKAGE)	// 랜덤뽑기권은 이것만출력한다.
					DropBoxOpenUI.OpenDropBoxUI_RandomPackage( itemObject, itemInfoDummy );
				else
					CommonTools.MessageBox( Localization.instance.Get( "PURCHASE_SUCCESS" ), UIPopupType.OK, null, null, null, false );
			}			
        }
	}
	
	/// <summary>
	/// Shows the failure reason from the purchase response in a native message dialog, which does
	/// nothing off Android.
	/// </summary>
	void OnBuyFailed(FFEvent e) {
		FFPurchaseResponse res = e.Data as FFPurchaseResponse;
        FFMobileManager.ShowMessageDialog("Fail", res.error);
	}
	
	void OnRestoreFailed(FFEvent e) {
		FFPurchaseResponse res = e.Data as FFPurchaseResponse;
        FFMobileManager.ShowMessageDialog("Fail", res.error);
	}
	
	/// <summary>
	/// Stores the token and then unsubscribes, so this listener keeps only the first registration
	/// result it receives.
	/// </summary>
	void OnNotificationRegistered(FFEvent e) {
		FFDeviceToken data = e.Data as FFDeviceToken;
		pushID = data.TokenString;
		CommonTools.Log("--> OnNotificationRegistered : " + pushID);
		FFNotificationController.UniqueInstance.RemoveEventListener(FFNotificationController.METHOD_NOTIFICATION_REGISTERED, OnNotificationRegistered);
	}
	
	public void OnCheckBuyCash(string message) {
	}

	public void OnCheckRedeem(string message) {
	}
}
