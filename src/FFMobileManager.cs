/*
 * Wraps calls into the Android activity and turns native replies into dispatched events. Outgoing
 * requests go through CallActivityFunction, which returns at once on other platforms and otherwise
 * posts the named activity method, with its arguments, to the Android UI thread. Handlers such as
 * OnProviderCallback, OnGoogleIDCallback and OnXigncodeCookie take native replies and re-dispatch
 * them under the METHOD_ constants for listeners. Advertising-ID and device-info replies are
 * written straight into UserDB instead. The instance is found or created lazily and kept across
 * scene loads.
 */
using UnityEngine;

public class FFMobileManager : FFEventDispatcher
{
	/// <summary>
	/// Each event name is the same string as the name of the handler method in this class that
	/// dispatches it.
	/// </summary>
	public const string METHOD_APPLICATION_PAUSE = "OnPause";
	public const string METHOD_APPLICATION_RESUME = "OnResume";
	public const string METHOD_APPLICATION_MEMORY_WARNING = "OnMemoryWarning";
	public const string METHOD_APPLICATION_TELEPHONE_PROVIDER = "OnProviderCallback";
	public const string METHOD_APPLICATION_GOOGLE_ACCOUNT = "OnGoogleIDCallback";
	public const string METHOD_APPLICATION_XIGNCODE = "OnXigncodeCookie";

	/// <summary>
	/// The same character OnGetAndroidNewInfo splits its payload on.
	/// </summary>
	public const string DATA_SEPARATOR = "|";
	public const string END_OF_LINE = "endofline";
	
	bool _bIsInitialized = false;

//Unique Instance
	private static FFMobileManager instance = null;
	/// <summary>
	/// Reuses a component already in the scene if there is one; otherwise it creates a new
	/// GameObject carrying the component and keeps it across loads. The lookup runs only while the
	/// cached field is null.
	/// </summary>
	public static FFMobileManager UniqueInstance {
		get{
			if(instance == null){
				instance = GameObject.FindObjectOfType(typeof(FFMobileManager)) as FFMobileManager;
				if(instance == null) {
					instance = new GameObject(typeof(FFMobileManager).ToString(), typeof(FFMobileManager)).GetComponent<FFMobileManager>();
					Util.AddDontDestroyOnLoadObject(instance.gameObject);
				}
			}	
			
			return instance;
		}
	}

	public static void SendLog( string log )
	{
	}
	
	void Awake () 
	{
		// Renames the object, so it always carries the type name, however it was created.
		this.gameObject.name = typeof(FFMobileManager).ToString();
		DontDestroyableOnLoad.Join(this.gameObject);
	}
	
	void Start () 
	{
	}
	
	/// <summary>
	/// Only sets the flag; a second call has no further effect.
	/// </summary>
	public void Initialize()
	{		
		if(!_bIsInitialized)
		{	
			_bIsInitialized = true;
		}
	}
	
	public static void RedirectToAppStoreRatingPage()
	{
		CheckState();	
	}
	
	public static void DismissCurrentAlert()
	{
		CheckState();
	}
	
	public static void ShowRateDialog(string title, string message)
    {
		ShowRateDialog(title, message , "Rate", "Later", "Declined", string.Empty );
    }
       
    /// <summary>
    /// An empty url is passed through to the native popup unchanged.
    /// </summary>
    public static void ShowRateDialog(string title, string message, string rate, string remind, string declined, string url="")
    {
		CheckState();

		CallActivityFunction("ShowRatePopup", title ,message, rate, remind, declined, url);
    }

	public static void ShowDialog( string title, string message )
	{
		ShowDialog( title, message, "Yes", "No" );
	}
	
	public static void ShowDialog( string title, string message, string yes, string no )
	{
		CheckState();
		CallActivityFunction("ShowDialog", title ,message, yes, no);
	}
	
	public static void ShowMessageDialog( string title, string message )
	{
		ShowMessageDialog( title, message, "OK" );
	}
	
	public static void ShowMessageDialog( string title, string message, string ok )
	{
		CheckState();
		CallActivityFunction("ShowMessage", title ,message, ok);
	}

	public void EnableImmersiveMode()
	{
		CallActivityFunction("EnableImmersiveMode");
	}

	public void EnableWakeupMode( bool bEnable )
	{
		CallActivityFunction("EnableWakeupMode", bEnable);
	}
//Handlers
	void OnPause()
	{
		Dispatch(METHOD_APPLICATION_PAUSE);
	}
	
	void OnResume()
	{
		Dispatch(METHOD_APPLICATION_RESUME);
	}

	void OnMemoryWarning()
	{
		Dispatch(METHOD_APPLICATION_MEMORY_WARNING);
	}

	void OnDeviceToken(string tokenString) {
	}
	
	/// <summary>
	/// Sends GetDeviceID only when a current activity is found; otherwise it only logs. The device
	/// ID is not returned here.
	/// </summary>
	public void InitDevice() 
	{
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
		if(playerClass != null) {
			AndroidJavaObject mainActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
			if(mainActivity != null) {
				CallActivityFunction("GetDeviceID");
			} else {
				CommonTools.Log("InitDevice mainActivity null");				
			}
		} else {
			CommonTools.Log("InitDevice jc null");							
		}
	}

	public void InitAlarm()
	{
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
		if(playerClass != null) {
			AndroidJavaObject mainActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
			if(mainActivity != null) {
				// Unlike most requests, this one passes the activity object itself as the
				// argument.
				CallActivityFunction("InitAlarm", mainActivity);
			} else {
				CommonTools.Log("InitInitAlarm mainActivity null");				
			}
		} else {
			CommonTools.Log("InitInitAlarm jc null");							
		}
	}
		
	public void GetMacAddressUUID() 
	{
		return;
	}
	
	public void GetProvider()
	{
		CallActivityFunction("GetTelephoneProvider");
	}
	
	void OnProviderCallback(string provider) {
		CommonTools.LogWarning("OnProviderCallback OnProviderCallback");
		Dispatch(METHOD_APPLICATION_TELEPHONE_PROVIDER, provider);
	}	
	
    public void GetGoogleID( )
    {
        CallActivityFunction("GetGoogleID");
    }

	public void GetXignCookie(string seed)
	{
		CallActivityFunction("GetXignCookie", seed);
	}

	public void OnHackDetected(string str)
	{
		CommonTools.MessageBox( "Hack Detected !!!!", UIPopupType.OK, null, null, null, false );	
	}
	
	public void OnXigncodeCookie(string cookie)
	{
		Dispatch(METHOD_APPLICATION_XIGNCODE, cookie);
	}
    
    void OnGoogleIDCallback(string googleID)
    {
		Dispatch(METHOD_APPLICATION_GOOGLE_ACCOUNT, googleID);
    }

	public static void CheckState()
	{
	}
	
	/// <summary>
	/// Returns without doing anything on non-Android platforms, so callers need no platform checks.
	/// The activity method runs later on the Android UI thread, so an exception thrown there is not
	/// caught by this try. Only failures in locating the activity or posting the runnable are
	/// logged as warnings.
	/// </summary>
	public static void CallActivityFunction(string methodName, params object[] args)
	{
		if( Application.platform != RuntimePlatform.Android )
			return;
	
		try
		{
			AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
	        AndroidJavaObject mainActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
	        mainActivity.Call("runOnUiThread", new AndroidJavaRunnable(()=>
				{
					mainActivity.Call(methodName, args);
				})	        
	        );
				
		}
		catch(System.Exception e)
		{	
			Debug.LogWarning(e.Message);

		}
	}
	
	/// <summary>
	/// Works like CallActivityFunction, but it calls the method on the native FFMobileManager
	/// instance from GetInstance rather than on the activity.
	/// </summary>
	public static void CallActivityFunctionChina(string methodName, params object[] args)
	{
		if( Application.platform != RuntimePlatform.Android )
			return;
		
		try
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.FFMobile.FFMobileManager"); 
	        AndroidJavaObject getInstance = jc.CallStatic<AndroidJavaObject>("GetInstance");
			
			AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
	        AndroidJavaObject mainActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
	        mainActivity.Call("runOnUiThread", new AndroidJavaRunnable(()=>{
				getInstance.Call(methodName, args);
				}));
		}
		catch(System.Exception e)
		{
			Debug.LogWarning(e.Message);
		}
	}
    
    public static void CallPartyTrackEvent( int nEventID )
    {
        CallActivityFunction("CallPartyEvent",nEventID);
    }
	
	string getMacAddress()
	{
		string result = string.Empty;
		using(AndroidJavaObject mainActivity = (new AndroidJavaClass("com.unity3d.player.UnityPlayer")).GetStatic<AndroidJavaObject>("currentActivity"))
		{
			using(AndroidJavaObject wifiManager = mainActivity.Call<AndroidJavaObject>("getSystemService", mainActivity.GetStatic<string>("WIFI_SERVICE"))) 
			{
				result = wifiManager.Call<AndroidJavaObject>("getConnectionInfo").Call<string>("getMacAddress");
				if(!string.IsNullOrEmpty(result)) 
					return result;	
			}
		}
		return result;
	}
	
	/// <summary>
	/// Posts GetGoogleAdvertiseID, with the activity as argument, to the native singleton on the UI
	/// thread. The ID comes back through OnAdvertiseIDCallback, which stores it in UserDB, where
	/// GetAdvertisingID reads it.
	/// </summary>
	public void GetAndroidAdvertiseID()
	{		
		CommonTools.LogWarning("Start ReqAdvertiseID");
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
		AndroidJavaObject mainActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");		
	
		using(AndroidJavaClass jc = new AndroidJavaClass("com.FFMobile.FFMobileManager")) 
		{
			if(jc != null){
				AndroidJavaObject getInstance = jc.CallStatic<AndroidJavaObject>("GetInstance");
				if(getInstance == null ) {
					CommonTools.LogWarning( "AndroidJavaObject getInstanceis null" );	
				}
				
				mainActivity.Call("runOnUiThread", new AndroidJavaRunnable(()=>{
					getInstance.Call("GetGoogleAdvertiseID", mainActivity);
					}));
			}
		}
	}

	void OnAdvertiseIDCallback(string advertisingID)
	{
		CommonTools.LogWarning("Result id : " + advertisingID);
		UserDB.instance.adid = advertisingID;
	}

	public string GetAdvertisingID() {
		return UserDB.instance.adid;
	}
	public static void setLoginID(string id )
	{
	}
	
	/// <summary>
	/// Expects "version|deviceId". For example, "29|abc" sets androidVersion to 29 and
	/// androidNewDeviceid to "abc", while "29" or "29|" sets only the version. Split always yields
	/// at least one element, and a non-numeric first field makes Convert.ToInt32 throw.
	/// </summary>
	void OnGetAndroidNewInfo( string array )
	{
		CommonTools.Log("OnGetAndroidNewInfo : " + array);
		string[] data = array.Split( new char[]{'|'});
		if ( data.Length > 0 )
		{
			UserDB.instance.androidVersion = System.Convert.ToInt32( data[0] );
			if( data.Length > 1 )
			{
				if( data[1] != string.Empty )
				{
					UserDB.instance.androidNewDeviceid  = data[1];
					CommonTools.Log(  string.Format( "Android Version : {0}, New DeviceID : {1}", UserDB.instance.androidVersion.ToString(), UserDB.instance.androidNewDeviceid ) );
				}
			}
		}
	}
}
