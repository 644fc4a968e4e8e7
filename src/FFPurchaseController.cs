/*
 * Connects in-app purchasing between the game and a native Android activity. Initialize, BuyItem,
 * RestorePurchases and Consume send commands through FFMobileManager.CallActivityFunction, and the
 * replies reach the On... methods as '|'-separated strings. Purchases are accepted only after
 * OnPurchaseInitialized reports success, because that sets the flag BuyItem and RestorePurchases
 * check. Buy results are parsed into FFPurchaseResponse and dispatched as events, while inventory
 * records are sent to the server for verification. OnVerifyIAB then applies the verified reward to
 * UserDB, consumes the product and sends tracking events.
 */
using UnityEngine;
using System.Collections.Generic;

public class FFPurchaseController : FFEventDispatcher
{
	// Singleton instance
	private static FFPurchaseController instance;
		
	public const string METHOD_PURCHASE_INITIALIZED = "OnPurchaseInitialized";
	public const string METHOD_BUY_ITEM = "OnBuyItem";
	public const string METHOD_QUERY_INVENTORY = "OnQueryInventory";
	public const string METHOD_QUERY_INVENTORY_FINISHED = "OnQueryInventoryFinished";
	public const string METHOD_QUERY_INVENTORY_ADD = "OnQueryInventoryAdd";
	public const string METHOD_BUY_FAILED = "OnBuyFailed";
	public const string METHOD_RESTORE_FAILED = "OnRestoreFailed";

	/// <summary>
	/// Only OnPurchaseInitialized sets this to true, on a "0" status. Until then BuyItem fails with
	/// an event and RestorePurchases dispatches METHOD_RESTORE_FAILED.
	/// </summary>
	private bool m_bIsInAppPurchasesEnabled = false;

	//aos에서 결제 완료후 완료처리전에 꺼질 경우에 완료처리가 안되어 관련정보 백업후
	//다음 실행시 정보 복사하여 처리.
	private List<FFPurchaseResponse> restoreinappinfo = new List<FFPurchaseResponse>();

	
	public static FFPurchaseController UniqueInstance
	{
		get
		{	if (instance == null) 
			{
				// An instance already in the scene is used first; a new GameObject with the
				// component is created only when none is found.
				instance = (FFPurchaseController)GameObject.FindObjectOfType(typeof(FFPurchaseController));
				if (instance == null)
				{
					instance = new GameObject(typeof(FFPurchaseController).ToString(),  
						new System.Type[] { typeof(FFPurchaseController) }).GetComponent<FFPurchaseController>();
				}
			}
			return instance;
		}
	}
	
	
	//Ensures singleton.
	void Awake()
	{
		// A second copy destroys its own GameObject and returns, so UniqueInstance keeps returning
		// the first instance.
		if (instance!=null && instance!=this)
		{
			Destroy(base.gameObject);
			return;
		}
		
		instance = this;
		DontDestroyableOnLoad.Join(this.gameObject);
	}
	

	/// <summary>
	/// Nothing is sent when GooglePublicKey is null. Item IDs are joined with commas, so
	/// ["a","b","c"] becomes "a,b,c", and a null or empty list sends an empty string.
	/// </summary>
	public void Initialize(List<string> itemIDs)
	{
		if (FFMobileSettings.Instance.GooglePublicKey != null) 
		{
			string str = string.Empty;
			if( itemIDs != null && itemIDs.Count > 0)
			{
				for(int i = 0; i < itemIDs.Count; i++)
				{
					if( i != 0)
					{
						str += ",";
					}
					
					str += itemIDs[i];
				}
			}

			FFMobileManager.CallActivityFunction("InitPurchase", str, FFMobileSettings.Instance.GooglePublicKey, true);	
		}
	}

	void OnPurchaseInitialized(string data)
	{
		// Only the first field is read: "0" enables purchases, and any other status leaves them
		// disabled.
		string[] response = data.Split('|');
		if (response[0] == "0") 
		{
			m_bIsInAppPurchasesEnabled = true;
         }

	}
	
	public void BuyItem(string productID, string developerPayload = "")
	{
		CommonTools.Log("FFP BuyItem : " + productID);

		// Fails locally without calling native code; the failure is reported as a
		// METHOD_BUY_FAILED event that carries the product ID.
		if (!m_bIsInAppPurchasesEnabled)
		{
			SendTransactionFailEvent(productID, "In App Purchases Disabled");
			return;
		}

		FFMobileManager.CallActivityFunction("BuyItem", productID, developerPayload);
	}

	// 구매 시도 후에 안드로이드로부터 받는 메세지
	public void OnBuyItem(string array)
	{
		// The indicator is closed and NGUI input unlocked before parsing, so the UI is released
		// whether the purchase succeeded or not.
		NetworkIndicator.Close();
		CommonTools.UnlockInputForNGUI();

		string[] splitData = array.Split('|');
		
		FFPurchaseResponse r = new FFPurchaseResponse();
		r.response = System.Convert.ToInt32(splitData[0]);
		r.message = splitData[1];
		
		// Status 0 expects six fields, status|message|receipt|signature|itemID|purchaseState. Any
		// other status expects at least two, and the message is copied into error.
		if (r.response == 0)
		{
			r.receipt = splitData[2];
			r.signature = splitData[3];
			r.itemID = splitData[4];
			r.purchaseState = splitData[5];
		}
		else
		{
			r.error = splitData[1];
		}
		
		Dispatch(METHOD_BUY_ITEM, r);
	}

	public void OnPurchaseFailed(string errormsg)
	{
		NetworkIndicator.Close();
		CommonTools.UnlockInputForNGUI();
	}

	/// <summary>
	/// Asks the native side to consume the product, then sends two purchase tracking events that
	/// carry the product ID.
	/// </summary>
	public void Consume(string productID)
	{
		FFMobileManager.CallActivityFunction("Consume", productID);

		//TapJoy 결제 추적.
		MonoSingleton< ExternalSDKManager >.UniqueInstance.sendTapjoyEvent( "Itemshop", "Buy InApp", productID, "google", 1L );
		MonoSingleton< ExternalSDKManager >.UniqueInstance.sendAppsFlyerEvent( "af_purchase", "af_param_1", productID );
	}
	
	public void OnConsume (string array)
	{
	}
	
	public void OnQueryInventoryAdd(string array)
	{

		string[] splitData = array.Split('|');
			
		// Only records with exactly four fields, receipt|signature|itemID|purchaseState, are
		// buffered; anything else is logged and dropped.
		if( splitData.Length == 4)
		{
			FFPurchaseResponse r = new FFPurchaseResponse();

			r.receipt = splitData[0];
			r.signature = splitData[1];
			r.itemID = splitData[2];
			r.purchaseState = splitData[3];
			
			restoreinappinfo.Add(r);
		}
		else
		{
			CommonTools.Log("Wrong Receipt : " + array);
		}
	}
	// Invenotry 
	public void OnQueryInventoryFinished(string array)
	{
		// Verifies every record buffered by OnQueryInventoryAdd, each in its own coroutine, then
		// clears the buffer so a later query starts empty.
		for(int i = 0; i < restoreinappinfo.Count; i++)
		{
			StartCoroutine(NetworkManager.instance.RequestIABVerify(restoreinappinfo[i].receipt, restoreinappinfo[i].signature, restoreinappinfo[i].itemID, OnVerifyIAB, true));
		}
		restoreinappinfo.Clear();
	}

	public void OnQueryInventory(string array)
	{
		CommonTools.Log("OnQueryInventory : " + array);
		
		string[] splitData = array.Split('|');
		
		// Each record takes four fields, and integer division skips a partial trailing group, so 9
		// fields give 2 records. Only records whose purchaseState is "0" are sent for
		// verification; the rest are only logged.
		for(int i = 0; i < (splitData.Length/4); i++)
		{
			int offset = i * 4;
			if (splitData[offset+3] == "0") //purchaseState
			{
				FFPurchaseResponse r = new FFPurchaseResponse();
				r.receipt = splitData[offset];
				r.signature = splitData[offset+1];
				r.itemID = splitData[offset+2];
				r.purchaseState = splitData[offset+3];
	
				StartCoroutine( NetworkManager.instance.RequestIABVerify(r.receipt, r.signature, r.itemID, OnVerifyIAB, true) );
			}
			else
			{
				CommonTools.Log("잘못된 데이터라 Consume : " + splitData[offset+2]);
			}			
		}
	}

	public void OnVerifyIAB(Dictionary<string, object> result, string error)
	{
		NetworkIndicator.Close();
		CommonTools.UnlockInputForNGUI();

		// On a server error the method returns once the UI is released, and nothing is granted or
		// consumed.
		if (!string.IsNullOrEmpty(error))
		{
			return;
		}

		if (result.ContainsKey("PURCHASE_STATE") && result.ContainsKey("PRODUCT_ID"))
		{
			string productid 	= System.Convert.ToString(result["PRODUCT_ID"]);
			int purchasestate 	= System.Convert.ToInt32(result["PURCHASE_STATE"]);
			// Rewards are applied only for state 0 with a non-empty product ID.
			if(purchasestate == 0 && productid != string.Empty)
			{
				// With MONTHLY_FIXED_AMOUNT, the server's CRYSTAL value replaces the local total.
				// Otherwise the crystal amount is added: 100 held plus 50 bought gives 150, and
				// crystal_paid also rises by 50.
				if( result.ContainsKey("MONTHLY_FIXED_AMOUNT") )
				{
					Dictionary<string, object> dic = result["MONTHLY_FIXED_AMOUNT"] as Dictionary<string, object>;
					UserDB.instance.LoadMonthlyFixedAmountInfo( dic ); 
					
					if( dic.ContainsKey("CRYSTAL") )
					{
						int crystal = System.Convert.ToInt32(dic["CRYSTAL"]);
						UserDB.instance.crystal = crystal;
					}
				}
				else
				{					
					int crystal = System.Convert.ToInt32(result["crystal"]);

					UserDB.instance.crystal += crystal; 
					UserDB.instance.crystal_paid += crystal;
					
					if( result.ContainsKey("VIP_POINT") )
					{
						int vipPoint = System.Convert.ToInt32(result["VIP_POINT"]);
						UserDB.instance.vipPoint = vipPoint;
					}
					
					if( result.ContainsKey("SALE_EVENT_REWARD") )
					{					
						List<object> list = result["SALE_EVENT_REWARD"] as List<object>;
						CommonTools.Log("[HR][PurchaseManager::OnEffectuateAndroid] SALE_EVENT_REWARD: " + (list).Count);
					}
				}

				// Consume runs only after the reward is applied. The tracking that follows adds a
				// first-purchase event when FIRST_IAP is present.
				Consume(productid);
				
				//Fox추적 
				int keyValue = 0;
				if( result.ContainsKey("FIRST_IAP") )
				{
					int eventPrice = System.Convert.ToInt32(result["FIRST_IAP"]);
					
					keyValue = 5572;
					
					FoxPlugin.addParameter( "_price", eventPrice.ToString() );
					FoxPlugin.sendLtv( keyValue );
				}
				
				keyValue = 6963;
				
				GameDB.ItemShopProductInfo productInfo = GameDB.instance.GetItemShopProductInfoFromProductname(productid);
				
				FoxPlugin.addParameter( "_price", productInfo.price.ToString() );
				FoxPlugin.sendLtv( keyValue );
				
				GameDB.ItemShopProductInfo IAPV2info = GameDB.instance.GetItemShopProductInfoFromProductname( productid );
				if( IAPV2info != null )
				{
					double price = IAPV2info.price;

					MonoSingleton< ExternalSDKManager >.UniqueInstance.sendIABEventTapjoy( productid, price );

					List<KeyValuePair<string,string>> trackingTPDataList = new List<KeyValuePair<string, string>>();

					trackingTPDataList.Add( new KeyValuePair<string, string>( "PRODUCT_ID", productid ) );
					trackingTPDataList.Add( new KeyValuePair<string, string>( "PRICE", price.ToString() ) );
					trackingTPDataList.Add( new KeyValuePair<string, string>( "af_currency", "JPY" ) );
					trackingTPDataList.Add( new KeyValuePair<string, string>( "COUNT", "1" ) );
					MonoSingleton< ExternalSDKManager >.UniqueInstance.sendAppsFlyerEvent( "af_purchase", trackingTPDataList  );
				}

				CommonTools.Log("Consume OK: " + productid);
			}
		}										
	}
	
	public void OnRestoreTransactionFailed(string array)
	{
	}
	
	public void RestorePurchases()
	{
		if (!m_bIsInAppPurchasesEnabled)
		{
			Dispatch(METHOD_RESTORE_FAILED);
			return;
		}
		
		FFMobileManager.CallActivityFunction("QueryInventory");
	}

	/// <summary>
	/// Builds a response with only itemID and error set; the other fields keep their defaults.
	/// </summary>
	private void SendTransactionFailEvent(string itemID, string error)
	{
		FFPurchaseResponse r = new FFPurchaseResponse();
		r.itemID = itemID;
		r.error = error;
		
		Dispatch(METHOD_BUY_FAILED, r);
	}

	
	public void CopyToClipboard(string msg)
	{
	}
}
