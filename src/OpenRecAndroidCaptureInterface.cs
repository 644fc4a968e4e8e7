/*
 * Static facade whose OPENREC_-prefixed methods forward, almost all one-to-one, to OpenRecAndroid.
 * InitInterface must be called first, since it runs InitJC, which registers the activity with the
 * Java side and chooses the audio write path. DisposeInterface and
 * OPENREC_applicationWillResignActive do nothing, OPENREC_getRecorderInstance returns a constant,
 * and OPENREC_WriteBytes rescales its timestamp; the rest pass their arguments through unchanged.
 * Some names differ across the bridge: OPENREC_showMyPage maps to ShowHomePage and
 * OPENREC_setDeveloperKey to InitKey.
 */
using UnityEngine;

public class OpenRecAndroidCaptureInterface
{

    // STATIC CONTROL INTERFACE -----------------------------------------------
	
	public static void InitInterface()
	{
		OpenRecAndroid.InitJC();
	}

    /// <summary>
    /// Makes no Java-side call, because the bridge keeps no open handles between calls: each call
    /// disposes its own wrapper.
    /// </summary>
    public static void DisposeInterface()
    {
		
	}
	
    public static void OPENREC_stopRecording()
    {
        OpenRecAndroid.StopRecord();
    }

    public static void OPENREC_Pause()
    {
        OpenRecAndroid.PauseRecording();
    }
	
    public static void OPENREC_Resume()
    {
        OpenRecAndroid.ResumeRecording();
    }

    public static bool OPENREC_IsRecording()
    {
        return OpenRecAndroid.IsRecording();
    }
	
    public static bool OPENREC_IsPaused()
    {
        return OpenRecAndroid.IsPaused();
    }

    /// <summary>
    /// Left empty, so nothing is sent to the Java side when the app is about to lose focus.
    /// </summary>
    public static void OPENREC_applicationWillResignActive()
    {
        // do nothing.
    }
    
    public static void OPENREC_setOutPutVideoSize( int width, int height )
    {
        OpenRecAndroid.SetOutPutVideoSize( width, height );
    }

    public static void OPENREC_setGameViewRect( int originX, int originY, int width, int height )
    {
        OpenRecAndroid.SetGameViewRect( originX, originY, width, height );
    }  
    
    /// <summary>
    /// Always -1; this bridge exposes no recorder instance handle.
    /// </summary>
    public static int OPENREC_getRecorderInstance()
    {
        return -1;
    }

    public static void OPENREC_showVideoView()
    {
        OpenRecAndroid.ShowVideoView();
    }

    public static void OPENREC_showMyPage()
    {
        OpenRecAndroid.ShowHomePage();
    }
    
    /// <summary>
    /// The timestamp arrives in seconds and is sent as whole microseconds. For example, 1.2345678 s
    /// × 1,000,000 = 1234567.8, which the cast to long truncates to 1234567.
    /// </summary>
    public static void OPENREC_WriteBytes(byte[] data, double timestamp)
    {
        OpenRecAndroid.WriteAudioSamples(data, (long)(timestamp * 1000000.0));
    }

    public static void OPENREC_setDeveloperKey(string key)
    {
        OpenRecAndroid.InitKey(key);
    }
    
    public static void OPENREC_setSampleRate(int rate)
    {
        OpenRecAndroid.SetSampleRate(rate);
    }
    
    public static void OPENREC_setMetaInfo(string metaInfo)
    {
        OpenRecAndroid.SetMetaInfo(metaInfo);
    }

    public static void OPENREC_setNiconicoInfo(string clientId, string clientSecret)
    {
        OpenRecAndroid.SetNiconicoInfo(clientId, clientSecret);
    }
    
    /// <summary>
    /// All five settings travel in a single call; OpenRecAndroid.StartRecording turns the enum
    /// positions into ints.
    /// </summary>
    public static void OPENREC_startRecording(bool needRecordAudio, bool needFaceCamera, RECXCaptureViewPosition cameraViewPosition, bool needRecordStatus, RECXCaptureViewPosition statusViewPosition)
    {
        OpenRecAndroid.StartRecording(needRecordAudio, needFaceCamera, cameraViewPosition, needRecordStatus, statusViewPosition);
    }
    
    public static void OPENREC_showFaceCameraSetting()
    {
        OpenRecAndroid.ShowFaceCameraSetting();
    }

    public static void OPENREC_setNickname(string nickname)
    {
        OpenRecAndroid.SetNickname(nickname);
    }
    
    public static void OPENREC_setMetaTags(string metaTags)
    {
        OpenRecAndroid.SetMetaTags(metaTags);
    }
    
    public static string OPENREC_getVersion()
    {
        return OpenRecAndroid.GetVersion();
    }
    
    /// <summary>
    /// Returns the Java isSupported result unchanged as an int; the code here gives its values no
    /// meaning.
    /// </summary>
    public static int OPENREC_isSuportted()
    {
        return OpenRecAndroid.IsSupported();
    }
    
    public static void OPENREC_setScore(long score)
    {
        OpenRecAndroid.SetScore(score);
    }
    
    public static void OPENREC_setLevel(int level)
    {
        OpenRecAndroid.SetLevel(level);
    }
    
    public static void OPENREC_setPlayerId(string playerId)
    {
        OpenRecAndroid.SetPlayerId(playerId);
    }
    
    public static void OPENREC_setMetadata(string displayKey, string displayValue)
    {
        OpenRecAndroid.SetMetadata(displayKey, displayValue);
    }
    
    public static void OPENREC_setMetadata(string displayKey, string displayValue, int numericValue)
    {
        OpenRecAndroid.SetMetadata(displayKey, displayValue, numericValue);
    }
    
    public static void OPENREC_showVideoWithJsonFilter(string filter)
    {
        OpenRecAndroid.ShowVideoWithJsonFilter(filter);
    }
    
    public static void OPENREC_uploadForceRetry()
    {
        OpenRecAndroid.UploadForceRetry();
    }
    
    public static void OPENREC_dumpLog()
    {
        OpenRecAndroid.DumpLog();
    }

	/// <summary>
	/// Frame rate, bit rate and skip count pass through untouched, with no range check on the C#
	/// side.
	/// </summary>
	public static void OPENREC_setFrameRate( int frameRate)
	{
		OpenRecAndroid.SetFrameRate( frameRate );
	}

	public static int OPENREC_getFrameRate()
	{
		return OpenRecAndroid.GetFrameRate();
	}

	public static void OPENREC_setBitRate( int bitRate)
	{
		OpenRecAndroid.SetBitRate( bitRate );
	}
	
	public static int OPENREC_getBitRate()
	{
		return OpenRecAndroid.GetBitRate();
	}

	public static void OPENREC_startCapture()
	{
		OpenRecAndroid.StartCapture();
	}

    public static void OPENREC_setVoiceOverlayEnabled(bool enabled)
    {
        OpenRecAndroid.SetVoiceOverlayEnabled(enabled);
    }

    public static void OPENREC_setCameraEnabled(bool needFaceCamera, RECXCaptureViewPosition cameraViewPosition)
    {
        OpenRecAndroid.SetCameraEnabled(needFaceCamera, cameraViewPosition);
    }

    public static void OPENREC_setRecordStatusEnabled(bool needRecordStatus, RECXCaptureViewPosition statusViewPosition)
    {
        OpenRecAndroid.SetRecordStatusEnabled(needRecordStatus, statusViewPosition);
    }

    public static void OPENREC_setSkipFirstFrameCount(int skip)
    {
        OpenRecAndroid.SetSkipFirstFrameCount(skip);
    }

    public static int OPENREC_getSkipFirstFrameCount()
    {
        return OpenRecAndroid.GetSkipFirstFrameCount();
    }

    public static void OPENREC_SetCompositeMode(RECXCompositeVideoMode compositeVideoMode)
    {
        OpenRecAndroid.SetCompositeMode(compositeVideoMode);
    }

    public static void OPENREC_SetFaceCameraVolume(float volume)
    {
        OpenRecAndroid.SetFaceCameraVolume(volume);
    }

    public static void OPENREC_SetGameVolume(float volume)
    {
        OpenRecAndroid.SetGameVolume(volume);
    }

    /// <summary>
    /// Both keys go to Java in a single call; nothing here checks that either one is non-empty.
    /// </summary>
    public static void OPENREC_SetSDKKey(string releaseKey, string debugKey)
    {
        OpenRecAndroid.SetSDKKey(releaseKey, debugKey);
    }

    public static void OPENREC_SetDebug(bool mode)
    {
        OpenRecAndroid.SetDebug(mode);
    }

    public static void OPENREC_SetGameEngineInfo(string gameid, string version)
    {
        OpenRecAndroid.SetGameEngineInfo(gameid, version);
    }
}
