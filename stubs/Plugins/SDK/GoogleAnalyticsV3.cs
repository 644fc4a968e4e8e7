// Stands in for Google Analytics for Unity v3 (the GoogleAnalyticsV3 tracker component). The game
// adds it and sets it field by field; hits are recorded nowhere and sent nowhere off the machine.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public string androidTrackingCode;
	public string IOSTrackingCode;
	public string otherTrackingCode;
	public string productName;
	public string bundleIdentifier;
	public string bundleVersion;
	public bool UncaughtExceptionReporting;
	public bool sendLaunchEvent;
	public int sessionTimeout;
	public int dispatchPeriod;

	public void StartSession() { }
	public void StopSession() { }
	public void SetUserIDOverride(string userId) { }
	public void LogScreen(string title) { }
	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) { }
	public void LogException(string exceptionDescription, bool isFatal) { }
	public void DispatchHits() { }
	public void Dispose() { }
}
