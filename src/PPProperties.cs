/// <summary>
/// The PocketPlus Properties File; Settings on this properties file can be overridden by each platform (iOS & Android) and also by code invokes.
/// </summary>
public class PPProperties
{
		/****************************************
		 * Must; Replace the values below with your app information.
		 ****************************************/
		
		// The App Id which was issued upon registration
		public const string APP_ID = "app_id";
		
		// The App Key which was issued upon registration
		public const string APP_KEY = "app_key";
	
		// The App Secret which was issued upon registration
		public const string APP_SECRET = "app_secret";
		
		/****************************************
		 * CRITICAL - WARNING; Please carefully read the value explanation below before change
		 ****************************************/
		
		// The Display Sdk Version; This needs to be matched with the display sdk version, if not, an error will be raised.
		public const string DISPLAY_SDK_VERSION = "display_sdk_version";
	
		/****************************************
		 * The properties optional to override
		 ****************************************/
	
		// The Http Request Timeout (Sec); (iOS, Android)
		public const string REQUEST_TIMEOUT = "request_timeout";
	
		// The External Platform Id; The external platform id with which the user is authenticated, like FBID, YJ-ID for [display.js#setInitialSession] OAuth UI call
		public const string EXTERNAL_PLATFORM_SESSION_ID = "external_platform_session_id";
	
		// The External Platform Code; The external platform code from which setting the initial session, like FBID, YJ-ID for [display.js#setInitialSession] OAuth UI call
		public const string EXTERNAL_PLATFORM_CODE = "external_platform_code";
		
		// The Extra Session Info; The extra session information for the automatic login upon user's agreement for [display.js#setInitialSession] OAuth UI call
		public const string EXTRA_SESSION_INFO = "extra_session_info";
	
		// The Log Level; Log Priority Level (Assert = 7, Error = 6, Warn = 5, Info = 4, Debug = 3, Verbose = 2, None = 0); (iOS, Android)
		public const string LOG_LEVEL = "log_level";
	
		// The Target Server to connect to; "dev", "beta", "live"; (iOS, Android)
		public const string TARGET_SERVER = "target_server";
		
		// The Flag indicated if age verification is required or not before issuing login session; If true, FPPAgeVerify.Verify(":callbackName[, message]) must be invoked at display.js#loginSession and partner.js in order to use this feature; "true" or "false". (iOS, Android)
		public const string REQUIRE_AGE_VERIFICATION = "require_age_verification";
	
		// Android Application Screen Orientation for OAuth UI: (Possible Values -> LANDSCAPE-0, LANDSCAPE-90, LANDSCAPE-180, LANDSCAPE-270, REVERSE클비ORTRAIT); (Android Only)
		public const string ANDROID_SCREEN_ORIENTATION = "android_screen_orientation";
	
		// Android Community Board Orientation: (Possible Values -> LANDSCAPE-0, LANDSCAPE-90, LANDSCAPE-180, LANDSCAPE-270); (Android Only)
		public const string ANDROID_CSBOARD_ORIENTATION = "android_csboard_orientation";
	
		// Android GCM Sender Id, for getting the GCM Registration ID (regId); Leave empty not to get the GCM Registration ID (regId); (Android Only)
		public const string ANDROID_GCM_SENDER_ID = "android_gcm_sender_id";
	
		// Android Market Target Country, USE ONLY for the beta server target; Possible Values are 'JP', 'US'; (Android Only)
		public const string ANDROID_TARGET_COUNTRY = "android_target_country";
		
		// Android Market Target e.g. GooglePlay, SamsungApps; Possible Values are 'GooglePlay', 'SamsungApps'; (Android Only)
		public const string ANDROID_TARGET_MARKET = "android_target_market";
		
		// Android TStore Marketing Support, whether to activate TStore Marketing or not
		public const string ANDROID_TSTORE_APPLICATION_ID = "android_tstore_application_id";
		
		//	Android Olleh Marketing Application Id; This must be matched with 'com.olleh.appsobs.AID' in manifest meta-data 'AndroidManifest.xml'; (Android Only)
		public const string ANDROID_OLLEH_APPLICATION_ID = "android_olleh_application_id";
	
		// Android Oz Application Id; (Android Only)
		public const string ANDROID_OZ_APPLICATION_ID = "android_oz_application_id";
	
		// Enables to check Crack Tools from Google Play Developer Retrieve Api; "true" or "false"; (Android Only)
		public const string ANDROID_CHECK_CRACK_TOOLS = "android_check_crack_tools";
	
		// Enables to try to finish unfinished purchase after login; err30000 or network error would not introduce unconsumed purchase; "true" or "false"; (Android Only)
		public const string ANDROID_USE_RETRY_UNFINISHED_PURCHASE_ONLOGIN = "android_use_retry_unfinished_purchase_onlogin";
		
		// Enables to Disable the Google Play Refferrer Receiver Check; "false" (Default), "true" (Must be added if the app does not have a receiver for install referrers); (Android Only) 
		public const string ANDROID_DISABLE_REFERRER_RECEIVER_CHECK = "android_disable_referrer_receiver_check";
	
		// iOS Supported Orientations for OAuth UI; Possible Values -> 'PORTRAIT,LANDSCAPE-RIGHT,LANDSCAPE-LEFT', 'LANDSCAPE-RIGHT' (iOS Only)
		public const string IOS_SUPPORTED_ORIENTATIONS = "ios_supported_orientations";
	
		// iOS In-App Purchase 2.0 Support; "true" or "false"; default "true"; (iOS Only)
		public const string IOS_USE_PP_IN_APP_PURCHASE = "ios_use_pp_in_app_purchase";
	
		// iOS In-App Purchase Version to be used; "v1" (StoreKit 1) or "v2" (StoreKit 2 StoreObserver lib); e.g. Set true, if not using StoreObserver for iOS Lib, else set 'false'; (iOS Only)
		public const string IOS_IN_APP_PURCHASE_VERSION = "ios_in_app_purchase_version";
		
	}
