/*
 * Holds the app's store and push identifiers as a ScriptableObject asset. On first use, Instance
 * loads the asset named FFMobileSettings from Resources. If no asset is found, it falls back to a
 * new in-memory instance whose fields keep their placeholder strings, so callers never receive
 * null.
 */
using UnityEngine;

public class FFMobileSettings : ScriptableObject {
	
	const string settingsAssetName = "FFMobileSettings";
	const string settingsPath = "FFMobileInterface/FFMobileSettings/Resources";
	const string settingsAssetExtension = ".asset";
	
	private static FFMobileSettings _instance;

	public string AppleID = "YOUR_APPLE_APP_ID";
	public string GoogleID = "YOUR_GOOGLE_APP_ID";
	public string GooglePublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	public string GoogleSenderID = "YOUR_GCM_SENDER_ID";
		
	public static FFMobileSettings Instance {
		get {
			if (_instance == null)
			{
				_instance = Resources.Load(settingsAssetName) as FFMobileSettings;
				
				if (_instance == null)
				{
					_instance = ScriptableObject.CreateInstance<FFMobileSettings> ();
				}
			}
			return _instance;
		}
	}
}
