// Stands in for the InMobi ads SDK for Android (InMobiAndroid and its enums). No ad is loaded or
// shown, nothing is recorded or sent off the machine, and no ad event is sent back.
using System.Collections.Generic;

public enum IMErrorCode
{
}

public enum InMobiAdPosition
{
	BottomCenter,
}

public enum InMobiAdSize
{
	Banner_to_728x90,
}

public static class InMobiAndroid
{
	public static void init(string appId, Dictionary<string, string> parameters) { }
	public static void loadInterstitial(string adId) { }
	public static void showInterstitial() { }
	public static void tagEvent(string eventName, Dictionary<string, string> parameters) { }
	public static void createBanner(InMobiAdPosition position, string adId, InMobiAdSize size, int refreshInterval) { }
	public static void destroyBanner() { }
}
