// Stands in for the Tapjoy Unity SDK 11.x (TapjoyUnity.Tapjoy, TJPlacement and the Android binding).
// Tracking records nothing and sends nothing off the machine; no placement has content.
namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public static void TrackEvent(string name, long value) { }
		public static void TrackEvent(string category, string name, long value) { }
		public static void TrackEvent(string category, string name, string parameter1, string parameter2, string valueName, long value) { }
		public static void SetUserID(string userId) { }
		public static void SetUserLevel(int userLevel) { }
		public static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId) { }
	}

	public class TJPlacement
	{
		public static TJPlacement CreatePlacement(string placementName)
		{
			return new TJPlacement();
		}

		/// <summary>
		/// No content server is reached, so the request ends without content.
		/// </summary>
		public void RequestContent() { }
	}
}

namespace TapjoyUnity.Internal
{
	public static class ApiBindingAndroid
	{
		public static void Install() { }
	}
}
