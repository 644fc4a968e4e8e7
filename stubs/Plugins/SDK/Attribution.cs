// Stands in for the install-attribution SDKs AppsFlyer, Partytrack and CyberAgent F.O.X (FoxPlugin).
// Records nothing and sends nothing off the machine; no conversion data is ever sent back.
using System.Collections.Generic;

public static class AppsFlyer
{
	public static void setAppsFlyerKey(string key) { }
	public static void setIsDebug(bool shouldEnable) { }
	public static void setAppID(string appID) { }
	public static void setGCMProjectNumber(string projectNumber) { }
	public static void loadConversionData(string callbackObject) { }
	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) { }
}

public static class Partytrack
{
	public static void start(int appId, string appKey) { }
	public static void sendEvent(int eventId) { }
	public static void sendPayment(string itemName, int itemNum, string currency, float itemPrice) { }
}

public static class FoxPlugin
{
	public static void sendConversion(string url) { }
	public static void sendStartSession() { }
	public static void addParameter(string name, string value) { }
	public static void sendLtv(int eventId) { }
}
