using UnityEngine;
using System.Collections;
using System;
using Collections = System.Collections;

public class BribevelPlusManager : PPDelegate
{
	public enum Error
	{
		None,
		Failure,
		Purchase_InComplete,
	}
	
	public void ResetDevice()
	{
		CommonTools.Log("[BribevelPlus] ResetDevice");
		PPPlugController.initialize(gameObject.name);
		PPPlugController.resetDevice();
	}
	// ----------------------------------------------------------------------------
	public delegate void Callback(Error _error, Collections.IDictionary _msg);
	public enum Billing
	{
		None = 0,
		GooglePlay = 1,
		AppStore = 2,
	}
	public enum BillingProcess
	{
		None = 0,
		_1 = 1,
		_3 = 2,
	}

	public const Billing billing = Billing.GooglePlay;
	public const BillingProcess billingProcess = BillingProcess._3;
	public const bool isBillingProcess1 = false;
	
	[SerializeField] string _appId			= "0";
	[SerializeField] string _appKey			= "YOUR_APP_KEY";
	[SerializeField] string _appSecret		= "YOUR_APP_SECRET";
	
	Collections.Hashtable _properties
	{
		get
		{
			Collections.Hashtable _	= new Collections.Hashtable();
			_.Add("app_id",		_appId);
			_.Add("app_key",	_appKey);
			_.Add("app_secret",	_appSecret);
			return _;
		}
	}
	
	public static string billingName
	{
		get {
			return "google";
		}
	}
	
	public static BribevelPlusManager instance				{ get; protected internal set; }
	string _purchaseProperty							= string.Empty;
	string _defaultPurchaseProperty;
	string _storeProductId;
	public Callback OnDelayedPurchase;
	Callback _internalCallback							= null;
	
	void Awake()
	{
		if(instance!=null)
		{
			CommonTools.Log("BribevelPlusManager is a singleton!");
			Destroy(gameObject);
			return;
		}
		
		instance = this;
		DontDestroyableOnLoad.Join(gameObject);
	}
	
	// login
	public void Login(string _kakaoId, Callback _callback)
	{
		CommonTools.Log("[BribevelPlus::Login] start!!!!!");
		
		Collections.Hashtable _loginProps	= _loginProperties(_kakaoId);
		string _loginPropsStr				= Procurios.Public.JSON.JsonEncode(_loginProps);
		
		// bribevel.login() 전에 반드시 setProperties()를 호출한다.
		PPPlugController.initialize(gameObject.name);
		PPPlugController.setProperties(_loginPropsStr);
		PPPlugController.login();
		
		// build default purchase property which will be set to build-in billing engine at finishPurchase
		Collections.Hashtable _	= new Collections.Hashtable();
		_.Add("kakaoId", UserDB.instance.kakaoId);
		_.Add("gsn", 0L);
		_defaultPurchaseProperty = MiniJSON.Json.Serialize(_);
		_purchaseProperty = string.Empty;
		_setCallback(_callback);
	}
	
	public override void onLogin(string _msg)
	{
		CommonTools.Log("[BribevelPlus::Login] success!!!!! \n" + _msg);
		
		_RegisterNotificationServices();
		_runCallback(Error.None, _msg);
	}
	
	public override void onLoginFail(string _msg)
	{
		CommonTools.Log("[BribevelPlus::Login] fail!!!!! \n" + _msg);
		
		_runCallback(Error.Failure, _msg);
	}
	
	protected Collections.Hashtable _loginProperties(string _kakaoId)
	{
		PPTargetServer _targetServer		= PPTargetServer.QA;

#if UNITY_IPHONE
		_targetServer						= PPTargetServer.REAL;
#else

#if REAL_SERVER || CCUDLC_VALIDATION
		_targetServer						= PPTargetServer.REAL;
#endif

#endif

		if(null!=_kakaoId)
		{
			Collections.Hashtable _ = new Collections.Hashtable();
			
			_.Add("app_id",						System.Convert.ToInt64(_appId)	);
			_.Add("app_key",					_appKey							);
			_.Add("app_secret",					_appSecret						);
			
			_.Add("display_sdk_version",		false							);
			_.Add("target_server",				_targetServer					);
			_.Add("log_level",					PPLogLevel.ERROR				);
			_.Add("android_screen_orientation",	PPAndroidScreenOrientation.LANDSCAPE);
			
			_.Add("android_gcm_sender_id",		"YOUR_GCM_SENDER_ID"			);
			
			_.Add("android_target_market",		PPAndroidTargetMarket.GOOGLEPLAY);
			
			//카카오 시 추가
			_.Add("external_platform_code", 		PPPlatformCode.KAKAO );
			_.Add("external_platform_session_id",	_kakaoId );
			
			return _;
		}
		else
		{
			Collections.Hashtable	_		= new Collections.Hashtable();
			_.Add("app_id",						System.Convert.ToInt64(_appId)	);
			_.Add("app_key",					_appKey							);
			_.Add("app_secret",					_appSecret						);
			
			_.Add("display_sdk_version",		false							);
			_.Add("target_server",				_targetServer					);
			_.Add("log_level",					PPLogLevel.DEBUG				);
			_.Add("android_screen_orientation",	PPAndroidScreenOrientation.LANDSCAPE);
			
			_.Add("android_gcm_sender_id",		"YOUR_GCM_SENDER_ID"			);
			
			_.Add("android_target_market",		PPAndroidTargetMarket.GOOGLEPLAY);

			return _;
		}

	}
	
	protected void _RegisterNotificationServices()
	{
	}
	
	// open promotion banner
	public bool OpenPromotionBanner(string _key, Callback _callback)
	{
		_setCallback(_callback);
		
		return PPPlugController.openPromotionBanner(_key);
	}
	
	public override void onViewClose(string _msg)
	{
		// open promotion banner 에서 라운드 버튼 클릭시 _msg={"pluginset":{"void":""}}
		// 만약 이때 무료 참여 보상이라는 문구가 뜨지 않는다면, 서버에서 promotion Key의 target_server  값과 앱에서 /ips/pmangxxxx.xml 의 targetServer 가 같지 않은 것이다
		
		_runCallback(Error.None, _msg);
	}
	
	// open customer center
	public bool OpenCustomerCenter()
	{
		return PPPlugController.openCustomerCenter();
	}
	
	// purchase
	public bool Purchase(string _itemIdInAppStore, Callback _callback)
	{
		CommonTools.Log("[BribevelPlus::Purchase] start!!!!!");
		
		_storeProductId			= _itemIdInAppStore;
		PPPlugController.purchase(_itemIdInAppStore);
		return _setCallback(_callback);
	}

	public bool PurchaseV1(string _itemIdInAppStore, string _purchaseProperty, Callback _callback)
	{
		return false;
	}
	
	public void FinishPurchase(string _transactionId)
	{
		PPPlugController.finishPurchase(_transactionId);
	}
	
	public override void onPurchase(string _msg)
	{
		CommonTools.Log("[BribevelPlus::Purchase] success!!!!! \n" + _msg);
		
		Collections.IDictionary _json	= MiniJSON.Json.Deserialize(_msg) as Collections.IDictionary;
		Collections.IDictionary _value	= _json["value"] as Collections.IDictionary;
				
		bool _isInAppStoreCalled	= string.IsNullOrEmpty(_storeProductId)
									|| _storeProductId!=(_value["store_product_id"] as string);
		CommonTools.Log("[BribevelPlus::Purchase] isInAppStoreCalled : " + _isInAppStoreCalled + " _storeProductId: " + _storeProductId);
		
		// called billingFinishPurchase during purchase
		if(_isInAppStoreCalled && null!=OnDelayedPurchase)
		{
			OnDelayedPurchase(Error.None, _json);
		}
		else // ordinary purchase continue
		{
			_runCallback(Error.None, _json);
			_invalidatePurchaseInfo();
		}
	}
	
	public override void onPurchaseFail(string _msg)
	{
		CommonTools.Log("[BribevelPlus::Purchase] fail!!!!! \n" + _msg);
		_runCallback(Error.Failure, _msg);
		_invalidatePurchaseInfo();
	}
	
	public override void onIncompletePurchase(string _msg)
	{
		CommonTools.Log("[BribevelPlus::Purchase] incomplete!!!!! \n" + _msg);
		_runCallback(Error.Purchase_InComplete, _msg);
		_invalidatePurchaseInfo();
	}
	
	public override void onQueryPurchaseProperties(string _msg)
	{
		CommonTools.Log("[BribevelPlus::Purchase] OnQueryPurchase \n");
		CommonTools.Log("    msg: " + _msg + "\n");
		CommonTools.Log("    gameAuth: " + _purchaseProperty + "\n");

		if (string.IsNullOrEmpty(_purchaseProperty))
		{
			_purchaseProperty = _defaultPurchaseProperty;
		}
		
		Collections.IDictionary _dicResponse = MiniJSON.Json.Deserialize(_msg) as Collections.IDictionary;
		int _statusCode = Convert.ToInt32(_dicResponse["response_code"]);
		if (0 != _statusCode)
		{
			CommonTools.LogError("[BribevelPlusManager] onQueryPurchaseProperties' msg is wrong");
			CommonTools.LogError(_msg);
			return ;
		}
		Collections.IDictionary _dictionary	= _dicResponse["value"] as Collections.IDictionary;
		string _transactionId = _dictionary["transaction_id"] as string;
		PPPlugController.setPurchaseProperties(_transactionId, _purchaseProperty);
		_purchaseProperty	= string.Empty;
	}
	
	void _invalidatePurchaseInfo()
	{
		// invalidate store product id
		_purchaseProperty		
		= _storeProductId		= string.Empty;
	}
	
	// promotion crosspromoted list 가져오기
	public void ListCorssPromoted(Callback _callback)
	{
		string 				_request	= string.Format("/cross_promotion/1/target/{0}/list",_appId);	// 해당앱에서 promotion 목록을 요청
		Request(_request, toJson(_properties), "GET",true, string.Empty, _callback);
	}
	
	// promotion crosspromoted 참여시 보상 지급하기
	public void AchieveCrossPromoted(int _promotionId, int _appId)
	{
		string request	= string.Format("/cross_promotion/1/{0}/mark/target/{1}", _promotionId, _appId);
		Collections.Hashtable _properties	= this._properties;
		_properties.Add("promotion_id", _promotionId.ToString());
		_properties.Add("target_app_id", _appId.ToString());

		Request(request, toJson(_properties), "POST", true, string.Empty, null);
	}
	
	
	// sdk의 ppPlugSession의 request method 이용
	public void Request(string _path, string _param, string _method, bool _needAccessToken, string _extraInfo, Callback _callback)
	{
		PPPlugController.request(_path, _param, _method, _needAccessToken, _extraInfo);
		
		if(_callback != null)
		{
			_setCallback(_callback);
		}
	}
	
	public override void onRequest(string _msg)
	{
		_runCallback(Error.None , _msg);
	}
	
	public override void onRequestFail(string _msg)
	{
		_runCallback(Error.Failure, _msg);
	}
	
	
	protected string toJson(Collections.IDictionary _object)
	{
		return MiniJSON.Json.Serialize(_object);
	}
	
	protected Collections.IDictionary toObject(string _json)
	{
		return MiniJSON.Json.Deserialize(_json) as Collections.IDictionary;
	}
	
	// Set Callback of Function
	protected bool _setCallback(Callback _callback)
	{
		if(_internalCallback != null)
		{
			CommonTools.LogError("Callback is already set");
			return false;
		}
		
		_internalCallback = _callback;
			
		return true;
	}
	
	// Run Callback of Function
	protected void _runCallback(Error _error, string _msg)
	{
		if(_internalCallback == null) return;
		
		_runCallback(_error, MiniJSON.Json.Deserialize(_msg) as Collections.IDictionary);
	}
	
	protected void _runCallback(Error _error, Collections.IDictionary _msg)
	{
		if(_internalCallback == null) return;
		
		Callback _callback	= _internalCallback;
		_internalCallback	= null;
		_callback(_error, _msg);
	}
}
