// Stands in for the FF SDK's Java singleton com.FFMobile.FFMobileManager, reached through
// GetInstance for the advertising ID.
using System;
using UnityEngine;

namespace AndroidPlugins
{
	[JavaClass("com.FFMobile.FFMobileManager")]
	public class FFMobilePlugin
	{
		static FFMobilePlugin _instance = new FFMobilePlugin();

		public static FFMobilePlugin GetInstance()
		{
			return _instance;
		}

		/// <summary>
		/// This machine has no advertising service: the ID is formed from the first 16 bytes of the
		/// SHA-256 of its unique identifier, so it stays the same on every start.
		/// </summary>
		public void GetGoogleAdvertiseID(GameActivity activity)
		{
			Guid id = new Guid(Convert.FromHexString(GameActivity.Hash(SystemInfo.deviceUniqueIdentifier).Substring(0, 32)));
			GameActivity.Send("FFMobileManager", "OnAdvertiseIDCallback", id.ToString());
		}
	}
}
