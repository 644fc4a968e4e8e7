/// <summary>
/// Platform, store, server, logging and orientation settings, plus integer constants for view kinds
/// and response codes.
/// </summary>
public enum PPAndroidScreenOrientation
{
	LANDSCAPE = 0,
	PORTRAIT,
	SENSOR_LANDSCAPE
}

public enum PPAndroidTargetCountry
{
	KOR = 0,
	JPN,
	CHN,
	GLOBAL
}

public enum PPAndroidTargetMarket
{
	GOOGLEPLAY = 0,
	TSTORE,
	OLLEHMARKET,
	OZSTORE,
	NSTORE
}

internal static class PPConst
{
	public const int PP_VIEW_KIND_DASHBOARD_LEADERBOARD_ACHIEVEMENT = 0;
	public const int PP_VIEW_KIND_PROMOTION_BANNER = 1;
	public const int PP_VIEW_KIND_INSPECTION_BANNER = 2;
	public const int PP_VIEW_KIND_CUSTOMER_CENTER = 3;

	/// <summary>
	/// Success is 0 and the failure codes rise in steps of 100, from timeout at 100 to unknown at
	/// 600.
	/// </summary>
	public const int PP_RESPONSE_CODE_SUCCESS = 0;
	public const int PP_RESPONSE_CODE_TIMEOUT = 100;
	public const int PP_RESPONSE_CODE_HTTP_STATUS_FAIL = 200;
	public const int PP_RESPONSE_CODE_LOGIC_FAIL = 300;
	public const int PP_RESPONSE_CODE_MARKET_FAIL = 400;
	public const int PP_RESPONSE_CODE_USER_CANCEL = 500;
	public const int PP_RESPONSE_CODE_UNKNOWN = 600;
}

public enum PPLogLevel
{
	DEBUG = 0,
	ERROR
}

public enum PPPlatformCode
{
	KAKAO = 0,
	T_GAME_CENTER,
	DAUM
}

public enum PPTargetServer
{
	DEV = 0,
	QA,
	REAL,
	TQ
}

/// <summary>
/// Each member's value equals its version number, 2 or 3.
/// </summary>
public enum PPiOSPurchaseVersion
{
	V2 = 2,
	V3 = 3
}

/// <summary>
/// Each orientation is a single bit, and ALL = 15 is 1 | 2 | 4 | 8, which is every orientation
/// combined.
/// </summary>
public enum PPiOSSupportedOrientation
{
	PP_IOS_SUPPORTED_ORIENTATION_PORTRAIT = 1,
	PP_IOS_SUPPORTED_ORIENTATION_PORTRAITUPSIDEDOWN = 2,
	PP_IOS_SUPPORTED_ORIENTATION_LANDSCAPELEFT = 4,
	PP_IOS_SUPPORTED_ORIENTATION_LANDSCAPERIGHT = 8,
	PP_IOS_SUPPORTED_ORIENTATION_ALL = 15
}
