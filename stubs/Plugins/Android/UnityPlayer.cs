// Stands in for the Android side of the game: com.unity3d.player.UnityPlayer and the game's activity
// with the functions FFMobileManager.CallActivityFunction, LjsdkManager and the clipboard code call
// on it. Answers go back to the object and method the game listens on, through UnitySendMessage.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace AndroidPlugins
{
	[JavaClass("com.unity3d.player.UnityPlayer")]
	public static class UnityPlayer
	{
		public static GameActivity currentActivity = new GameActivity();
	}

	/// <summary>
	/// The running activity. Device values are this machine's; alarms, notifications and screen
	/// modes are kept as plain state; billing goes to Billing.
	/// </summary>
	[JavaClass("com.unity3d.player.UnityPlayerActivity")]
	public class GameActivity
	{
		const string MobileManager = "FFMobileManager";
		const string NotificationController = "FFNotificationController";

		public bool immersiveMode;
		public bool wakeupMode;
		/// <summary>Local alarms by type: seconds after it was set, and message.</summary>
		public Dictionary<int, (int sec, string message)> alarms = new Dictionary<int, (int sec, string message)>();
		public List<string> notifications = new List<string>();
		ClipboardManager _clipboard = new ClipboardManager();

		public void runOnUiThread(AndroidJavaRunnable runnable)
		{
			runnable();
		}

		public object getSystemService(string name)
		{
			return name == "clipboard" ? _clipboard : null;
		}

		/// <summary>
		/// Answers "apiLevel|deviceId": this machine's OS major version and its unique identifier.
		/// </summary>
		public void GetDeviceID()
		{
			Send(MobileManager, "OnGetAndroidNewInfo", Environment.OSVersion.Version.Major + "|" + SystemInfo.deviceUniqueIdentifier);
		}

		/// <summary>
		/// This machine has no telephone network, so the provider name is empty.
		/// </summary>
		public void GetTelephoneProvider()
		{
			Send(MobileManager, "OnProviderCallback", string.Empty);
		}

		/// <summary>
		/// No Google account is signed in on this machine, so the ID is empty.
		/// </summary>
		public void GetGoogleID()
		{
			Send(MobileManager, "OnGoogleIDCallback", string.Empty);
		}

		/// <summary>
		/// The cookie is the SHA-256 of the seed, in lower-case hex. No anti-cheat runs here.
		/// </summary>
		public void GetXignCookie(string seed)
		{
			Send(MobileManager, "OnXigncodeCookie", Hash(seed));
		}

		/// <summary>
		/// No push service is reached: the token is computed from the sender ID and this machine's
		/// identifier, so it stays the same on every start.
		/// </summary>
		public void RegisterGCM(string senderId)
		{
			Send(NotificationController, "OnNotificationRegistered", Hash(senderId + ":" + SystemInfo.deviceUniqueIdentifier));
		}

		public void InitAlarm(GameActivity activity) { }
		public void SetAlarm(int type, int sec, string msg) { alarms[type] = (sec, msg); }
		public void CancelAlarm(int type) { alarms.Remove(type); }
		public void CancelAllAlarms() { alarms.Clear(); }
		public void AddNotification(int sec, string message) { notifications.Add(message); }
		public void CancelNotifications() { notifications.Clear(); }
		public void ShowToastNotification(string message, string option) { Debug.Log("[Toast] " + message); }
		public void EnableImmersiveMode() { immersiveMode = true; }
		public void EnableWakeupMode(bool enable) { wakeupMode = enable; }
		public void CallPartyEvent(int eventId) { }

		/// <summary>
		/// The game listens for no button answer; the dialog is shown in the log.
		/// </summary>
		public void ShowDialog(string title, string message, string yes, string no)
		{
			Debug.Log("[Dialog] " + title + ": " + message + " [" + yes + "] [" + no + "]");
		}

		public void ShowMessage(string title, string message, string ok)
		{
			Debug.Log("[Dialog] " + title + ": " + message + " [" + ok + "]");
		}

		public void ShowRatePopup(string title, string message, string rate, string remind, string declined, string url)
		{
			Debug.Log("[Dialog] " + title + ": " + message + " [" + rate + "] [" + remind + "] [" + declined + "]");
		}

		public void InitPurchase(string productIds, string publicKey, bool queryInventory) { Billing.InitPurchase(queryInventory); }
		public void QueryInventory() { Billing.QueryInventory(); }
		public void BuyItem(string productId, string developerPayload) { Billing.BuyItem(productId, developerPayload); }
		public void Consume(string productId) { Billing.Consume(productId); }
		public void CloseIAB() { }

		/// <summary>
		/// The Ljsdk channel login: nobody is signed in, so it answers that the login failed.
		/// </summary>
		public void Login(string param)
		{
			Send("LjsdkManager", "onLoginFailed", "not signed in");
		}

		public void releaseResource() { }

		internal static void Send(string gameObjectName, string method, string message)
		{
			AndroidJavaHost.UnitySendMessage(gameObjectName, method, message);
		}

		internal static string Hash(string text)
		{
			byte[] digest = SHA256.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
			return Convert.ToHexString(digest).ToLowerInvariant();
		}
	}
}
