/*
 * Routes every recording and video-sharing call to a platform-specific native capture class,
 * deciding by Application.platform on each call. On Android most methods forward to the Android
 * capture class. On iPhone only the settings, metadata, capture, video-list, key and user-reset
 * methods forward to the iPhone capture class; the rest do nothing or return a fixed value. On any
 * other platform, setters do nothing and getters return fixed fallbacks. The class keeps no state
 * of its own, so each method checks the platform again and passes its arguments through unchanged.
 */
using UnityEngine;


public class OpenVideoCaptureInterface {

	/// <summary>
	/// Every member is static, and this constructor does nothing, so an instance adds nothing
	/// beyond the static calls.
	/// </summary>
	public OpenVideoCaptureInterface() {
	}

	/**
	Initializes an interface, call only once.
	*/
	public static void InitInterface() {
		// The iPhone branch is empty, so only Android runs initialization through this method;
		// other platforms fall through and nothing happens.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.InitInterface();
		}
	}

	/**
	Disposes the interface.
	*/
	public static void DisposeInterface() {
		// Uses the same platform split as InitInterface, so only the Android side is released
		// here.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.DisposeInterface();
		}
	}

	/**
	Called to start recording ..
	*/
	public static void OPENREC_startRecording(bool needRecordAudio,
	                                          bool needFaceCamera,
	                                          RECXCaptureViewPosition cameraViewPosition,
	                                          bool needRecordStatus,
	                                          RECXCaptureViewPosition statusViewPosition) {
		// The five arguments reach the Android class unchanged and in the same order. On iPhone
		// this does nothing; the iPhone class is reached instead through methods further down,
		// such as OPENREC_setCameraEnabled, OPENREC_setRecordStatusEnabled and
		// OPENREC_startCapture.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_startRecording(needRecordAudio,
			                                                      needFaceCamera,
			                                                      cameraViewPosition,
			                                                      needRecordStatus,
			                                                      statusViewPosition);
		}
	}

	/**
	Called to stop recording.
	*/
	public static void OPENREC_stopRecording() {
		// Stop, pause and resume act only on Android; on iPhone and other platforms they return
		// without any effect.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_stopRecording();
		}
	}

	/**
	Pauses recording.
	*/
	public static void OPENREC_Pause() {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_Pause();
		}
	}

	/**
	Resume recording.
	*/
	public static void OPENREC_Resume() {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_Resume();
		}
	}

	/**
	Get recording status.
	*/
	public static bool OPENREC_IsRecording() {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			// iPhone gets a fixed false without asking native code, even after
			// OPENREC_startCapture has been called there.
			return false;
		} else if(Application.platform == RuntimePlatform.Android) {
			// On Android the answer comes from the native side.
			return OpenRecAndroidCaptureInterface.OPENREC_IsRecording();
		}
		
		return true;
	}

	/**
	Get whether recording is paused or not.
	*/
	public static bool OPENREC_IsPaused() {
		// Same platform split as OPENREC_IsRecording: a fixed false on iPhone, the native answer
		// on Android.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			return false;
		} else if(Application.platform == RuntimePlatform.Android) {
			return OpenRecAndroidCaptureInterface.OPENREC_IsPaused();
		}
		
		return true;
	}


	/**
	This function is called in OnApplicationPause.
	*/
	public static void OPENREC_applicationWillResignActive() {
		// Only Android receives this notice; the iPhone branch is empty.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_applicationWillResignActive();
		}
	}

	/**
	Set output video size.
	*/
	public static void OPENREC_setOutPutVideoSize(int width, int height) {
		// Width and height are not range-checked here, so zero or negative values reach the
		// Android side as given.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_setOutPutVideoSize( width, height);
		}
	}

	/**
	Set game view frame.
	*/
	public static void OPENREC_setGameViewRect(int originX,
	                                           int originY,
	                                           int width,
	                                           int height) {
		// The rectangle is given as origin then size, in that order; for example, a 1280 by 720
		// view at the top corner would be passed as 0, 0, 1280, 720.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_setGameViewRect(originX, originY, width, height);
		}
	}

	/**
	Get recorder instance.
	*/
	public static int OPENREC_getRecorderInstance() {
		// iPhone and every other platform get 0, so a 0 result alone does not show whether Android
		// returned 0 or no native recorder was asked.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			return 0;
		} else if(Application.platform == RuntimePlatform.Android) {
			return OpenRecAndroidCaptureInterface.OPENREC_getRecorderInstance();
		}
		
		return 0;
	}

	/**
	Shows all videos last record.
	*/
	public static void OPENREC_showVideoView() {
		// Opening the recorded-video list, the user page and the face camera settings happens only
		// on Android; on iPhone these three calls do nothing.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_showVideoView();
		}
	}

	/**
	Shows the user's page.
	*/
	public static void OPENREC_showMyPage() {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_showMyPage();
		}
	}

	/**
	Show face camera setting.
	*/
	public static void OPENREC_showFaceCameraSetting() {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_showFaceCameraSetting();
		}
	}
	
	/**
	Writes external audio data. Not supported.
	*/
	public static void OPENREC_WriteBytes(byte[] data, int dataLen, int sampleRate, int numChannels) {
		// This overload has no effect on any platform: its only branch, for iPhone, is empty, and
		// Android is not checked.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
		}
	}
	
	/// <summary>
	/// This overload takes a timestamp in place of length, sample rate and channel count, and it is
	/// checked only for Android, with no iPhone branch.
	/// </summary>
	public static void OPENREC_WriteBytes(byte[] data, double timestamp) {
		if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_WriteBytes(data, timestamp);
		}
	}


	/**
	Sets client key.
	*/
	public static void OPENREC_setDeveloperKey(string key) {
		// The key goes to Android as given. On iPhone, keys reach native code only through
		// OPENREC_SetSDKKey.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_setDeveloperKey(key);
		}
	}

	/**
	Sets audio sample rate.
	*/
	public static void OPENREC_setSampleRate(int rate) {
		// No iPhone branch exists here, so the sample rate is ignored everywhere except Android.
		if (Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_setSampleRate(rate);
		}
	}

	/**
	Sets meta info.
	metaInfo: JSON{"title": "title","description","desc","category": "game","nicovideoId":0}
	*/
	public static void OPENREC_setMetaInfo(string metaInfo) {
		// The JSON text is neither parsed nor validated here; it reaches Android exactly as
		// passed.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_setMetaInfo(metaInfo);
		}
	}

	/**
	Sets niconico info.
	Support only Android.
	*/
	public static void OPENREC_setNiconicoInfo(string clientId, string clientSecret) {
		// Both strings go to Android as plain text; the iPhone branch is empty.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_setNiconicoInfo(clientId, clientSecret);
		}
	}

	/**
	Sets meta tags.
	metaTag: JSON{"sm":["#A","#B"],"nm":["#c","#D"],"fb":["#E","#F"],"others":["#G","#H"]}
	*/
	public static void OPENREC_setMetaTags(string metaTags) {
		// As with meta info, the tag JSON is passed through without parsing, and only on Android.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_setMetaTags(metaTags);
		}
	}


	/// <summary>
	/// ニコニコ生放送用ニックネームをセットする
	/// </summary>
	public static void OPENREC_setNickname(string nickname) {
		// The nickname reaches native code only on Android.
		if ( Application.platform == RuntimePlatform.IPhonePlayer ) {
		} else if ( Application.platform == RuntimePlatform.Android ) {
			OpenRecAndroidCaptureInterface.OPENREC_setNickname(nickname);
		}
	}


	/**
	Not supported.
	*/
	public static void OPENREC_getSupportedDevicesList() {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {

		} else if(Application.platform == RuntimePlatform.Android) {
		}
	}

	/**
	Checks whether the device is supported or not.
	*/
	public static RECXSDKSupportedStatus OPENREC_isSupportTheDevice() {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			// iPhone gets a fixed not-supported status without asking native code.
			return RECXSDKSupportedStatus.RECXSDKSupportedStatusNotSupported;
		} else if(Application.platform == RuntimePlatform.Android) {
			// The Android result is a plain int cast straight to the enum, so the native numbering
			// must match the enum's declared values. A number with no matching member becomes an
			// undefined enum value, not an error.
			int status = OpenRecAndroidCaptureInterface.OPENREC_isSuportted();
			return (RECXSDKSupportedStatus)status;
		}

		// Other platforms, the editor included, also report not supported.
		return RECXSDKSupportedStatus.RECXSDKSupportedStatusNotSupported;
	}

	/**
	Retrieves SDK version.
	*/
	public static string OPENREC_SDKVersion() {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			// An empty string is the fallback on iPhone and on every platform without an Android
			// native side.
			return string.Empty;
		} else if(Application.platform == RuntimePlatform.Android) {
			return OpenRecAndroidCaptureInterface.OPENREC_getVersion();
		}

		return string.Empty;
	}

	/**
	Sets player's score.
	*/
	public static void OPENREC_setScore(long score) {
		// Score, level and player id are forwarded on both iPhone and Android, unchanged.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			OpenRecIPhoneCaptureInterface.OPENREC_setScore(score);
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_setScore(score);
		}
	}

	/**
	Sets player's level.
	*/
	public static void OPENREC_setLevel(int level) {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			OpenRecIPhoneCaptureInterface.OPENREC_setLevel(level);
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_setLevel(level);
		}
	}

	/**
	Sets player's id in game.
	*/
	public static void OPENREC_setPlayerId(string playerId) {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			OpenRecIPhoneCaptureInterface.OPENREC_setPlayerId(playerId);
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_setPlayerId(playerId);
		}
	}


	/**
	Dumps log.
	*/
	public static void OPENREC_DumpLog() {
		// Log dumping is reached only on Android; the iPhone branch is empty.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {

		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_dumpLog();
		}
	}

	/**
	Sets count for frame will be skipped etc.
	*/
	public static void OPENREC_setSkipFirstFrameCount(int skip) {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			// Both platforms receive the skip count as given; it is not checked for a negative
			// value here.
			OpenRecIPhoneCaptureInterface.OPENREC_setSkipFirstFrameCount(skip);
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_setSkipFirstFrameCount(skip);
		}
	}

	/// <summary>
	/// This is the two-string overload. The three-argument overload below adds a numeric value.
	/// </summary>
	public static void OPENREC_setMetadata(string displayKey, string displayValue) {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			OpenRecIPhoneCaptureInterface.OPENREC_setMetadata(displayKey, displayValue);
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_setMetadata(displayKey, displayValue);
		}
	}
	
	public static void OPENREC_setMetadata(string displayKey, string displayValue,int numericValue) {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			// iPhone uses a separately named native method for the numeric form, while Android
			// reuses the same overloaded name with three arguments.
			OpenRecIPhoneCaptureInterface.OPENREC_setMetadataWithNumericValue(displayKey, displayValue,numericValue);
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_setMetadata(displayKey, displayValue,numericValue);
		}
	}

	/**
	get skip frame count.
	*/
	public static int OPENREC_getSkipFirstFrameCount() {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			// iPhone and Android read the count from native code; other platforms get 0.
			return OpenRecIPhoneCaptureInterface.OPENREC_getSkipFirstFrameCount();
		} else if(Application.platform == RuntimePlatform.Android) {
			return OpenRecAndroidCaptureInterface.OPENREC_getSkipFirstFrameCount();
		}

		return 0;
	}

	/**
	Sets json filter (example: {"filter" : {"platform" : ["ios","android"]}})
	*/
	public static void OPENREC_showVideoWithJsonFilter(string filter) {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			// The iPhone method name has no "Json" in it, but it receives the same filter string
			// unchanged.
			OpenRecIPhoneCaptureInterface.OPENREC_showVideoWithFilter(filter);
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_showVideoWithJsonFilter(filter);
		}
	}

	/**
	Forces to retry upload.
	*/
	public static void OPENREC_uploadForceRetry() {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			// The retry request goes to whichever of the two native sides matches the platform.
			OpenRecIPhoneCaptureInterface.OPENREC_uploadForceRetry();
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_uploadForceRetry();
		}
	}
	
	/**
	Sets the framerate when recording.
	*/
	public static void OPENREC_setFrameRate(int frameRate) {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			// The frame rate is passed through without range checks to either native side.
			OpenRecIPhoneCaptureInterface.OPENREC_setFrameRate(frameRate);
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_setFrameRate(frameRate);
		}
	}
	
	/**
	Gets the framerate when recording.
	Default: 30
	*/
	public static int OPENREC_getFrameRate() {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			// iPhone and Android answer from native code; only other platforms fall back to the
			// constant 30.
			return OpenRecIPhoneCaptureInterface.OPENREC_getFrameRate();
		} else if(Application.platform == RuntimePlatform.Android) {
			return OpenRecAndroidCaptureInterface.OPENREC_getFrameRate();
		}

		return 30;
	}
	
	/**
	Sets the bit rate when recording.
	*/
	public static void OPENREC_setBitRate(int bitRate) {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			OpenRecIPhoneCaptureInterface.OPENREC_setBitRate(bitRate);
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_setBitRate(bitRate);
		}
	}
	
	/**
	Gets the bit rate when recording.
	Default: 25000
	*/
	public static int OPENREC_getBitRate() {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			// iPhone and Android answer from native code; only other platforms fall back to the
			// constant 25000.
			return OpenRecIPhoneCaptureInterface.OPENREC_getBitRate();
		} else if(Application.platform == RuntimePlatform.Android) {
			return OpenRecAndroidCaptureInterface.OPENREC_getBitRate();
		}

		return 25000;
	}
	
	/**
	Start capture video.
	*/
	public static void OPENREC_startCapture() {
		// This takes no arguments and is forwarded on both platforms, whereas
		// OPENREC_startRecording carries camera and status options but reaches Android only.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			OpenRecIPhoneCaptureInterface.OPENREC_startCapture();
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_startCapture();
		}
	}
	
	public static void OPENREC_setVoiceOverlayEnabled(bool enabled) {
		// The flag goes to whichever native side matches the platform.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			OpenRecIPhoneCaptureInterface.OPENREC_setVoiceOverlayEnabled(enabled);
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_setVoiceOverlayEnabled(enabled);
		}
	}

	/**
	Sets whether the camera will be captured or not and where to place it.
	RECXCaptureViewPositionUnknown/RECXCaptureViewPositionTopLeft/RECXCaptureViewPositionTopRight/
	RECXCaptureViewPositionBottomLeft/RECXCaptureViewPositionBottomRight
	*/
	public static void OPENREC_setCameraEnabled(bool needFaceCamera, RECXCaptureViewPosition cameraViewPosition) {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			// The flag and position go to the native side unchanged, so an Unknown position is
			// forwarded as is.
			OpenRecIPhoneCaptureInterface.OPENREC_setCameraEnabled(needFaceCamera, cameraViewPosition);
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_setCameraEnabled(needFaceCamera, cameraViewPosition);
		}
	}
	
	/**
	Sets whether the recording status of the camera will be captured or not and where to place it.
	RECXCaptureViewPositionUnknown/RECXCaptureViewPositionTopLeft/RECXCaptureViewPositionTopRight/
	RECXCaptureViewPositionBottomLeft/RECXCaptureViewPositionBottomRight
	*/
	public static void OPENREC_setRecordStatusEnabled(bool needRecordStatus, RECXCaptureViewPosition statusViewPosition) {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			// Same forwarding as OPENREC_setCameraEnabled, but for the recording status overlay.
			OpenRecIPhoneCaptureInterface.OPENREC_setRecordStatusEnabled(needRecordStatus, statusViewPosition);
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_setRecordStatusEnabled(needRecordStatus, statusViewPosition);
		}
	}
	
	/**
	Sets the composite mode for the video.
	RECXCompositeVideoModePortrait/RECXCompositeVideoModeLandscape
	*/
	public static void OPENREC_SetCompositeMode(RECXCompositeVideoMode compositeVideoMode) {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			// The mode enum is passed straight to the matching native side.
			OpenRecIPhoneCaptureInterface.OPENREC_SetCompositeMode(compositeVideoMode);
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_SetCompositeMode(compositeVideoMode);
		}
	}
	
	/**
	Sets volume for face camera audio.
	*/
	public static void OPENREC_SetFaceCameraVolume(float volume) {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			// The volume is not clamped here, so any float, including a negative one or one above
			// 1, reaches native code.
			OpenRecIPhoneCaptureInterface.OPENREC_SetFaceCameraVolume(volume);
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_SetFaceCameraVolume(volume);
		}
	}
	
	/**
	Sets volume for game audio.
	*/
	public static void OPENREC_SetGameVolume(float volume) {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			// The game volume is passed to native code unclamped, like the face camera volume.
			OpenRecIPhoneCaptureInterface.OPENREC_SetGameVolume(volume);
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_SetGameVolume(volume);
		}
	}
	
	/**
	Sets the SDK keys.
	*/
	public static void OPENREC_SetSDKKey(string releaseKey, string debugKey) {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			// Both keys are sent together; which one takes effect is decided by native code, not
			// here.
			OpenRecIPhoneCaptureInterface.OPENREC_SetSDKKey(releaseKey, debugKey);
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_SetSDKKey(releaseKey, debugKey);
		}
	}
	
	/**
	Changes debug mode.
	*/
	public static void OPENREC_SetDebug(bool mode) {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			// The debug flag goes to whichever native side matches the platform.
			OpenRecIPhoneCaptureInterface.OPENREC_SetDebug(mode);
		} else if(Application.platform == RuntimePlatform.Android) {
			OpenRecAndroidCaptureInterface.OPENREC_SetDebug(mode);
		}
	}
	
	/**
	Sets engine info.
	*/
	public static void OPENREC_SetGameEngineInfo(string gameid, string version) {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
		} else if(Application.platform == RuntimePlatform.Android) {
			// Only Android receives the game id and version; the iPhone branch is empty.
			OpenRecAndroidCaptureInterface.OPENREC_SetGameEngineInfo(gameid, version);
		}
	}

	public static void OPENREC_resetUser() {
		// The user reset reaches native code only on iPhone.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			OpenRecIPhoneCaptureInterface.OPENREC_ResetUser ();
		} else if(Application.platform == RuntimePlatform.Android) {
		}
	}

}
