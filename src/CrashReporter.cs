/// <summary>
/// 크래쉬 레포트를 처리합니다.
/// </summary>
using System;
using UnityEngine;

/// <summary>
/// Singleton that, once Awake has run, sends each exception logged outside the editor to
/// ErrorReport.
/// </summary>
public class CrashReporter : MonoSingleton<CrashReporter>
{
	static string postURL;
	public static string PostURL 
	{ 
		set
		{
			postURL = value;
		}
		
		get
		{
			return postURL;		
		}
	}
	/// <summary>
	/// Holds the last report that was built, so SomethingReallyBadHappened can log it again.
	/// </summary>
	static string debugText = string.Empty;


	void Awake()
	{
		Debug.Log("CrashReporter::Awake Thread ID : " + System.Threading.Thread.CurrentThread.GetHashCode().ToString());

		// Awake overwrites any PostURL set before it, so a different target has to be assigned
		// after Awake runs.
		postURL = "http://203.0.113.10:6377/api/error";		// 크래쉬 리포트 서버 (외부)

		// From here on, Unity log messages are routed to HandleLog.
		Application.RegisterLogCallback(HandleLog);
	}

	public static void HandleLog (string logString, string stackTrace, LogType type)
	{
		if(Application.isEditor)
			return;
		
		// Only exceptions are reported; errors, warnings and plain logs fall through the switch.
		switch(type)
		{
		case LogType.Exception:
			ErrorReport (logString, stackTrace);
			if(Application.isEditor)
			{
				SomethingReallyBadHappened();
			}
			break;
		}
	}

	/// <summary>
	/// Builds a text report with sections for platform, device, hardware, graphics, Unity version,
	/// scene, message and stack. It stores the report in debugText, logs it, and posts it as the
	/// error_message form field when PostURL is non-empty.
	/// </summary>
	static void ErrorReport (string logString, string stackTrace)
	{
		System.Text.StringBuilder sbDebug = new System.Text.StringBuilder();
		
		sbDebug.AppendLine("Platform : " + Application.platform );
		
		sbDebug.AppendLine("Device");
		sbDebug.AppendLine(string.Format("\tModel : {0}", SystemInfo.deviceModel));
		sbDebug.AppendLine(string.Format("\tName : {0}", SystemInfo.deviceName));
		sbDebug.AppendLine(string.Format("\tType : {0}", SystemInfo.deviceType));
		sbDebug.AppendLine(string.Format("\tIdentifier : {0}", SystemInfo.deviceUniqueIdentifier));
		sbDebug.AppendLine("\nH/W");
		sbDebug.AppendLine(string.Format("\tOS : {0}", SystemInfo.operatingSystem));
		sbDebug.AppendLine(string.Format("\tRAM : {0}", SystemInfo.systemMemorySize));
		sbDebug.AppendLine(string.Format("\tCPU : {0}", SystemInfo.processorType));
		sbDebug.AppendLine(string.Format("\tCPUx : {0}", SystemInfo.processorCount));
		
		sbDebug.AppendLine("\nGraphic");
		sbDebug.AppendLine(string.Format("\tResolution : {0}x{1}({2}dpi)", Screen.currentResolution.width, Screen.currentResolution.height, Screen.dpi));
		sbDebug.AppendLine(string.Format("\tName : {0}", SystemInfo.graphicsDeviceName));
		sbDebug.AppendLine(string.Format("\tVendor : {0}", SystemInfo.graphicsDeviceVendor));
		sbDebug.AppendLine(string.Format("\tRam : {0}", SystemInfo.graphicsMemorySize));
		sbDebug.AppendLine(string.Format("\tFill Rate : {0}", SystemInfo.graphicsPixelFillrate));
		sbDebug.AppendLine(string.Format("\tMax Texture Size : {0}", SystemInfo.maxTextureSize));
		
		sbDebug.AppendLine("\nGame");
		sbDebug.AppendLine(string.Format("\tUnity Version : {0}", Application.unityVersion));
		sbDebug.AppendLine(string.Format("\tScene : {0}", Application.loadedLevelName));
		sbDebug.AppendLine("\nLog");
		sbDebug.AppendLine(string.Format("{0}", logString));
		sbDebug.AppendLine("\nStack");
		sbDebug.AppendLine(string.Format("{0}", stackTrace));
		
		debugText = sbDebug.ToString();
		// The report is logged as LogType.Error, which HandleLog ignores, so logging it here does
		// not re-enter ErrorReport.
		Debug.LogError(debugText);

		// 에러 전송
		if(PostURL != null && PostURL != string.Empty)
		{
			WWWForm form = new WWWForm();
			form.AddField("error_message", debugText);
			NetAPI.Call(PostURL, form, null);
		}
	}

	static void SomethingReallyBadHappened ()
	{
		Debug.LogError(debugText);
		Application.Quit();
	}
}
