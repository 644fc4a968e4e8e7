/*
 * Declares the native recording SDK's C entry points for iOS as static extern methods. The
 * "__Internal" library name resolves them against the app's own executable, so no separate library
 * file is loaded. Callers use these functions directly to set keys, metadata and output options,
 * to start, pause or stop recording, to open the SDK's screens and to push audio data. The class
 * keeps no state of its own.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class OpenRecIPhoneCaptureInterface
{
    #region Function
    /// <summary>
    /// The bool arguments use default P/Invoke marshalling, a 4-byte integer. The enum arguments
    /// pass the enum's underlying integer value, so the native signature must match both.
    /// </summary>
    [DllImport ("__Internal")]
    public static extern void OPENREC_startRecording (bool needRecordAudio, bool needFaceCamera, RECXCaptureViewPosition cameraViewPosition, bool needRecordStatus, RECXCaptureViewPosition statusViewPosition);
    [DllImport ("__Internal")]
    public static extern void OPENREC_stopRecording ();
    [DllImport ("__Internal")]
    public static extern void OPENREC_Pause ();
    [DllImport ("__Internal")]
    public static extern void OPENREC_Resume ();
    [DllImport ("__Internal")]
    public static extern bool OPENREC_IsRecording ();
    [DllImport ("__Internal")]
    public static extern bool OPENREC_IsPaused ();
    [DllImport ("__Internal")]
    public static extern void OPENREC_applicationWillResignActive();
    [DllImport ("__Internal")]
    public static extern void OPENREC_setOutPutVideoSize(int width, int height);
    [DllImport ("__Internal")]
    public static extern void OPENREC_setGameViewRect(int originX, int originY, int width, int height);
    [DllImport ("__Internal")]
    public static extern int OPENREC_getRecorderInstance();

    [DllImport ("__Internal")]
    public static extern void OPENREC_showVideoView ();
    [DllImport ("__Internal")]
    public static extern void OPENREC_showMyPage ();
    [DllImport ("__Internal")]
    public static extern void OPENREC_showFaceCameraSetting ();

    /// <summary>
    /// A managed array carries no length across the boundary, so dataLen tells the native side how
    /// many bytes to read and should not exceed data.Length. The sample rate and channel count
    /// travel with each call.
    /// </summary>
    [DllImport ("__Internal")]
    public static extern void OPENREC_WriteBytes ( byte[] data, int dataLen, int sampleRate, int numChannels );
    [DllImport ("__Internal")]
    public static extern void OPENREC_setDeveloperKey(string key);

    [DllImport ("__Internal")]
    public static extern void OPENREC_setMetaInfo(string metaInfo);

    [DllImport ("__Internal")]
    public static extern void OPENREC_setNiconicoInfo(string clientId, string clientSecret);

    [DllImport ("__Internal")]
    public static extern void OPENREC_setMetaTags(string metaTags);
    [DllImport ("__Internal")]
    public static extern void OPENREC_setNickname(string nickname);

    [DllImport ("__Internal")]
    public static extern void OPENREC_getSupportedDevicesList();

    [DllImport ("__Internal")]
    public static extern RECXSDKSupportedStatus OPENREC_isSupportTheDevice();
    /// <summary>
    /// For a string return, the marshaller copies the native characters into a managed string and
    /// then frees the returned pointer. The native side must therefore hand back memory allocated
    /// for that release.
    /// </summary>
    [DllImport ("__Internal")]
    public static extern string OPENREC_SDKVersion();
    /// <summary>
    /// A C# long is 64 bits, so the native parameter must also be a 64-bit integer.
    /// </summary>
    [DllImport ("__Internal")]
    public static extern void OPENREC_setScore (long score);
    [DllImport ("__Internal")]
    public static extern void OPENREC_setLevel (int level);
    [DllImport ("__Internal")]
    public static extern void OPENREC_setPlayerId (string playerId);
    [DllImport ("__Internal")]
    public static extern void OPENREC_setMetadata (string displayKey, string displayValue);
    [DllImport ("__Internal")]
    public static extern void OPENREC_setMetadataWithNumericValue (string displayKey, string displayValue, int numericValue);
    
    [DllImport ("__Internal")]
    public static extern void OPENREC_showVideoWithFilter(string filter);
    [DllImport ("__Internal")]
    public static extern void OPENREC_uploadForceRetry();
    
    [DllImport ("__Internal")]
    public static extern void OPENREC_startCapture ();
    
    [DllImport ("__Internal")]
    public static extern void OPENREC_setSkipFirstFrameCount(int skip);

    [DllImport ("__Internal")]
    public static extern int OPENREC_getSkipFirstFrameCount();

    [DllImport ("__Internal")]
    public static extern void OPENREC_setFrameRate (int frameRate);

    [DllImport ("__Internal")]
    public static extern int OPENREC_getFrameRate ();

    [DllImport ("__Internal")]
    public static extern void OPENREC_setBitRate (int bitRate);

    [DllImport ("__Internal")]
    public static extern int OPENREC_getBitRate ();

    [DllImport ("__Internal")]
    public static extern void OPENREC_setVoiceOverlayEnabled (bool enabled);
    [DllImport ("__Internal")]
    public static extern void OPENREC_setCameraEnabled ( bool needFaceCamera, RECXCaptureViewPosition cameraViewPosition );
    [DllImport ("__Internal")]
    public static extern void OPENREC_setRecordStatusEnabled ( bool needRecordStatus, RECXCaptureViewPosition statusViewPosition );
    [DllImport ("__Internal")]
    public static extern void OPENREC_SetCompositeMode (RECXCompositeVideoMode compositeVideoMode);
    [DllImport ("__Internal")]
    public static extern void OPENREC_SetFaceCameraVolume (float volume);
    [DllImport ("__Internal")]
    public static extern void OPENREC_SetGameVolume (float volume);

    [DllImport ("__Internal")]
    public static extern void OPENREC_SetSDKKey(string releaseKey, string debugKey);

    [DllImport ("__Internal")]
    public static extern void OPENREC_SetDebug (bool mode);

    [DllImport ("__Internal")]
    public static extern void OPENREC_ResetUser();
    #endregion

    #region Method
    /// <summary>
    /// Has an empty body, as has DisposeInterface; the extern methods in this class need no managed
    /// setup before they are called.
    /// </summary>
    public static void InitInterface ()
    {
    }
    public static void DisposeInterface ()
    {
    }
    #endregion
}
