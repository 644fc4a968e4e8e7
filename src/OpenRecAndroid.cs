/*
 * Static bridge from Unity to a Java recording class on Android. Each public method passes a Java
 * method name and its arguments to one of the InvokeJava helpers, which open a new
 * AndroidJavaClass for that class, make one static call and dispose it. InitJC has to run before
 * the rest, because it hands the current activity to the Java side and sets isUnityVersion5.
 * WriteAudioSamples reads that flag to choose between a native plugin entry point and the Java
 * call for audio. Enum arguments are cast to int before the call, and a few methods log through
 * OpenRecDebug first.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class OpenRecAndroid : MonoBehaviour
{

    /// <summary>
    /// Set only by InitJC; until InitJC runs, WriteAudioSamples takes the Java path.
    /// </summary>
    private static bool isUnityVersion5 = false;

    /// <summary>
    /// Native entry point used for audio on engine major version 5 or later; it receives an
    /// unmanaged pointer and a byte count, not a managed array.
    /// </summary>
    [DllImport("OPENREC", EntryPoint = "OPENREC_WriteAudioSample_u5")]
    private static extern void OPENREC_WriteAudioSample_u5( System.IntPtr buffer, int len, long timestamp );

	public static void InitJC()
	{
		string version = Application.unityVersion;

		// The part before the first '.' is parsed, so "5.6.1" gives 5 and "2017.4" gives 2017; a
		// non-numeric major part throws FormatException.
		int versionNum = int.Parse(version.Split('.')[0]);
		
		// Worked: "5.6.1" gives 5 and sets the flag, "4.7.2" gives 4 and leaves it false, and
		// "2017.4" gives 2017 and sets it as well.
		if(versionNum >= 5 )
		{
			isUnityVersion5 = true;
		}
		
		// The activity is read from the Unity player's static currentActivity field; the using
		// blocks dispose both wrappers once initActivity has been called.
		using(AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
		
			using(AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				InvokeJavaParams("initActivity", obj_Activity);
			}
		}	
	}

    public static void SetMetaInfo(string metaInfo)
    {
        InvokeJavaParams("setMetaInfo", metaInfo);
    }

    public static void SetNiconicoInfo(string clientId, string clientSecret)
	{
		InvokeJavaParams("setNiconicoInfo", clientId, clientSecret);
	}

    public static void InitKey(string dev_key)
    {
        InvokeJavaParams("initKey", dev_key);
    }

    public static void ShowHomePage()
    {
        InvokeJavaParams("showHomePage");
    }

    public static void ShowVideoView()
    {
        InvokeJavaParams("showVideoView");
    }

    /// <summary>
    /// Calls the Java startRecording with no arguments; StartRecording below calls the same Java
    /// name with five, so the Java side picks the overload by argument list.
    /// </summary>
    public static void StartRecord()
    {
        OpenRecDebug.Log("Call startRecording");

		InvokeJavaParams("startRecording");
    }

    public static void PauseRecording()
    {
        OpenRecDebug.Log("Call pauseRecording");

		InvokeJavaParams("pauseRecording");
	}

    public static void ResumeRecording()
    {
        OpenRecDebug.Log("Call resumeRecording");

		InvokeJavaParams("resumeRecording");
	}

    public static void StopRecord()
    {
        OpenRecDebug.Log("Call stopRecording");

		InvokeJavaParams("stopRecording");
	}

	public static void SetOutPutVideoSize( int width, int height )
	{
		InvokeJavaParams("setOutPutVideoSize", width, height );
	}

    public static void BeginDraw()
    {
        OpenRecDebug.Log("Call startDraw");
		
		InvokeJavaParams("startDraw");
    }

    public static void EndDraw()
    {
        OpenRecDebug.Log("Call stopDraw");
		
		InvokeJavaParams("stopDraw");
    }

    /// <summary>
    /// Like every call in this class, each query builds and disposes its own Java class wrapper.
    /// </summary>
    public static bool IsRecording()
    {
        OpenRecDebug.Log("Call isRecording");

		return InvokeJavaReturnBool("isRecording");
    }

    public static bool IsPaused()
    {
        OpenRecDebug.Log("Call isPaused");
		
		return InvokeJavaReturnBool("isPaused");
    }

    public static void EnableDebug(bool enable)
    {
		InvokeJavaParams("enableDebug", enable );
    }

    public static void SetSampleRate(int rate)
    {
		InvokeJavaParams("setSampleRate", rate );
    }

    public static void WriteAudioSamples(byte[] b, long timestamp)
    {
        
        // Native path: the bytes are copied into an unmanaged block of exactly b.Length and passed
        // with the timestamp. The block is freed as soon as the call returns, so the native side
        // must be finished with the pointer by then.
        if (isUnityVersion5)
        {
            System.IntPtr unmanagedPtr;
            unmanagedPtr = new System.IntPtr();
            unmanagedPtr = Marshal.AllocHGlobal(b.Length);
            Marshal.Copy(b, 0, unmanagedPtr, b.Length);
            OPENREC_WriteAudioSample_u5(unmanagedPtr, b.Length, timestamp);

            Marshal.FreeHGlobal(unmanagedPtr);
        }
        else
        {        
            // Older engines pass the managed array and the long timestamp straight to the Java
            // writeAudioSamples.
            InvokeJavaParams("writeAudioSamples", b, timestamp);
        }
    }
    
    public static void SetGameViewRect( int originX, int originY, int width, int height )
    {
		InvokeJavaParams("setGameViewRect", originX, originY, width, height );
	}

    public static void SetNickname(string nickname)
    {
		InvokeJavaParams("setNickname", nickname );
	}

    public static void StartRecording(bool needRecordAudio, bool needFaceCamera, RECXCaptureViewPosition cameraViewPosition, bool needRecordStatus, RECXCaptureViewPosition statusViewPosition)
    {
        OpenRecDebug.Log("Call startRecording");
		
		// The two positions are cast to int so they reach Java as plain ints; SetCameraEnabled,
		// SetRecordStatusEnabled and SetCompositeMode use the same cast.
		InvokeJavaParams("startRecording", needRecordAudio, needFaceCamera, (int)cameraViewPosition, needRecordStatus, (int)statusViewPosition);
	}

    public static void ShowFaceCameraSetting()
    {
		InvokeJavaParams("showFaceCameraSetting");
	}

	public static void SetMetaTags(string metaTags)
	{
		InvokeJavaParams("setMetaTags", metaTags );
	}

    public static string GetVersion()
    {
        return InvokeJavaReturnString("getVersion");
    }
    
    public static int IsSupported()
    {
        return InvokeJavaReturnInt("isSupported");
    }
    
    public static void SetScore(long score)
    {
        InvokeJavaParams("setScore", score);
    }
    
    public static void SetLevel(int level)
    {
        InvokeJavaParams("setLevel", level);
    }
    
    public static void SetPlayerId(string playerId)
    {
        InvokeJavaParams("setPlayerId", playerId);
    }
    
    /// <summary>
    /// Both overloads call the Java name setMetadata; the one with numericValue adds a third, int
    /// argument.
    /// </summary>
    public static void SetMetadata(string displayKey, string displayValue)
    {
        InvokeJavaParams("setMetadata", displayKey, displayValue);
    }
    
    public static void SetMetadata(string displayKey, string displayValue, int numericValue)
    {
        InvokeJavaParams("setMetadata", displayKey, displayValue, numericValue);
    }
    
    public static void ShowVideoWithJsonFilter(string filter)
    {
        InvokeJavaParams("showVideoWithJsonFilter", filter);
    }
    
    public static void UploadForceRetry()
    {
        InvokeJavaParams("uploadForceRetry");
    }
    
    public static void DumpLog()
    {
        InvokeJavaParams("dumpLog");
    }

	public static void SetFrameRate( int frameRate )
	{
		InvokeJavaParams( "setFrameRate", frameRate );
	}

	public static int GetFrameRate()
	{
		return InvokeJavaReturnInt( "getFrameRate" );
	}
	
	public static void SetBitRate( int bitRate )
	{
		InvokeJavaParams( "setBitRate", bitRate );
	}
	
	public static int GetBitRate()
	{
		return InvokeJavaReturnInt( "getBitRate" );
	}

	public static void StartCapture()
	{
		InvokeJavaParams( "startCapture" );
	}

    public static void SetVoiceOverlayEnabled(bool enabled)
    {
        InvokeJavaParams( "setVoiceOverlayEnabled", enabled );
    }

    public static void SetCameraEnabled(bool needFaceCamera, RECXCaptureViewPosition cameraViewPosition)
    {
        InvokeJavaParams("setCameraEnabled", needFaceCamera, (int)cameraViewPosition);
    }

    public static void SetRecordStatusEnabled(bool needRecordStatus, RECXCaptureViewPosition statusViewPosition)
    {
        InvokeJavaParams("setRecordStatusEnabled", needRecordStatus, (int)statusViewPosition);
    }

    public static void SetSkipFirstFrameCount(int skip)
    {
        InvokeJavaParams("setSkipFirstFrameCount", skip);
    }

    public static int GetSkipFirstFrameCount()
    {
        return InvokeJavaReturnInt("getSkipFirstFrameCount");
    }

    public static void SetCompositeMode(RECXCompositeVideoMode compositeVideoMode)
    {
        InvokeJavaParams("setCompositeMode", (int)compositeVideoMode);
    }

    public static void SetFaceCameraVolume(float volume)
    {
        InvokeJavaParams("setFaceCameraVolume", volume);
    }

    public static void SetGameVolume(float volume)
    {
        InvokeJavaParams("setGameVolume", volume);
    }

    public static void SetSDKKey(string releaseKey, string debugKey)
    {
        InvokeJavaParams("setSDKKey", releaseKey, debugKey);
    }

    public static void SetDebug(bool mode)
    {
        InvokeJavaParams("setDebug", mode);
    }

    public static void SetGameEngineInfo(string gameid, string version)
    {
        InvokeJavaParams("setGameEngineInfo", gameid, version);
    }

    /// <summary>
    /// Unity builds the Java method signature from the runtime types of the boxed arguments, so a
    /// long stays a long and a float stays a float on the Java side; no return value is read.
    /// </summary>
    private static void InvokeJavaParams(string methodName, params object[] param)
    {
        using (AndroidJavaClass cls_openrec = new AndroidJavaClass("jp.co.cyberz.openrec.Openrec"))
        {
            cls_openrec.CallStatic(methodName, param);
        }
    }
    
    /// <summary>
    /// The three typed helpers differ only in the return type they request through
    /// CallStatic&lt;T&gt;; the value is stored before the wrapper is disposed.
    /// </summary>
    private static bool InvokeJavaReturnBool(string methodName, params object[] param)
    {
        bool returnValue;
        
        using(AndroidJavaClass cls_openrec = new AndroidJavaClass("jp.co.cyberz.openrec.Openrec"))
        {
            returnValue = cls_openrec.CallStatic<bool>(methodName, param);
        }
        
        return returnValue;
    }
    
    private static string InvokeJavaReturnString(string methodName, params object[] param)
    {
        string returnValue;
        
        using(AndroidJavaClass cls_openrec = new AndroidJavaClass("jp.co.cyberz.openrec.Openrec"))
        {
            returnValue = cls_openrec.CallStatic<string>(methodName, param);
        }
        
        return returnValue;
    }
    
    private static int InvokeJavaReturnInt(string methodName, params object[] param)
    {
        int returnValue;
        
        using(AndroidJavaClass cls_openrec = new AndroidJavaClass("jp.co.cyberz.openrec.Openrec"))
        {
            returnValue = cls_openrec.CallStatic<int>(methodName, param);
        }
        
        return returnValue;
    }
    
}
