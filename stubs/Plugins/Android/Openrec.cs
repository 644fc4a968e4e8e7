// Stands in for the OpenRec video recording SDK's Java class jp.co.cyberz.openrec.Openrec. It records
// nothing: the device is reported not supported, so the game turns recording off; settings are kept.
using UnityEngine;

namespace AndroidPlugins
{
	[JavaClass("jp.co.cyberz.openrec.Openrec")]
	public static class Openrec
	{
		static int _frameRate;

		public static void initActivity(GameActivity activity) { }
		public static void setGameEngineInfo(string gameId, string version) { }
		public static void setSDKKey(string releaseKey, string debugKey) { }
		public static void setDebug(bool mode) { }
		public static void setSampleRate(int rate) { }
		public static void setMetaInfo(string metaInfo) { }
		public static void setMetaTags(string metaTags) { }
		public static void setNickname(string nickname) { }
		public static void setFrameRate(int frameRate) { _frameRate = frameRate; }
		public static int getFrameRate() { return _frameRate; }
		public static string getVersion() { return string.Empty; }
		public static int isSupported() { return (int)RECXSDKSupportedStatus.RECXSDKSupportedStatusNotSupported; }
		public static bool isRecording() { return false; }
		public static bool isPaused() { return false; }
	}
}
