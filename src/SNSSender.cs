using UnityEngine;
using System.Runtime.InteropServices;

public static class SNSSender
{
    public static void SendLine(string msg)
    {
		//reactive 0623 LINE 오픈URL 작업
		#if UNITY_EDITOR
		#elif UNITY_ANDROID
		AndroidJavaClass ajc = new AndroidJavaClass("com.es.SNSPlugin");
		ajc.CallStatic<int>("sendLine", msg);
		#elif UNITY_IPHONE
		iOS_SendLine(msg);
		#endif
    }
    public static void SendTwitter(string msg)
    {
		//reactive 0623 twitter 오픈URL 작업
		#if UNITY_EDITOR
		#elif UNITY_ANDROID	
		AndroidJavaClass ajc = new AndroidJavaClass("com.es.SNSPlugin");
		ajc.CallStatic<int>("sendTwitter", msg);
        #elif UNITY_IPHONE
		iOS_SendTwitter(msg);
		#endif
    }
    public static void SendSMS(string msg)
    {
#if UNITY_EDITOR
#elif UNITY_ANDROID
		AndroidJavaClass ajc = new AndroidJavaClass("com.es.SNSPlugin");
		ajc.CallStatic<int>("sendSMS", msg);
#elif UNITY_IPHONE
#endif
    }
    public static void SendEmail(string subject, string msg)
    {
#if UNITY_EDITOR
#elif UNITY_ANDROID
		AndroidJavaClass ajc = new AndroidJavaClass("com.es.SNSPlugin");
		ajc.CallStatic<int>("sendMail", subject, msg);
#elif UNITY_IPHONE
#endif
    }
    public static void OpenTwitterEx(string msg)
    {
#if UNITY_EDITOR
#elif UNITY_ANDROID
		AndroidJavaClass ajc = new AndroidJavaClass("com.es.SNSPlugin");
		ajc.CallStatic<int>("sendTwitterEx", msg);
#elif UNITY_IPHONE
#endif
    }
    //==================================
		#if UNITY_IPHONE
		#if UNITY_IPHONE_LUDiOS4_5
		//PrivateTweetProcess
		[DllImport("__Internal", EntryPoint="iOS_SendLine")]
		private static extern void iOS_SendLine(string msg);
		[DllImport("__Internal", EntryPoint="iOS_SendTwitter")]
		private static extern void iOS_SendTwitter(string msg);
		#else
		private static void iOS_SendLine(string msg){}
		private static void iOS_SendTwitter(string msg){}
		#endif
		
		#else
		private static void iOS_SendLine(string msg){}
		private static void iOS_SendTwitter(string msg){}

		#endif
}
