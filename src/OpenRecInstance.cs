using UnityEngine;

public class OpenRecInstance : MonoBehaviour
{
	public enum RecordStatus { RECORD_NONE, RECORD_MANUAL, RECORD_AUTO };
	private static OpenRecCaptureController controller = null;
	public delegate void onStartRecording();
	public delegate void onStopRecording();
	public delegate void onStopRecordingYN();

	private onStartRecording _onStartDelegate;
	private onStopRecording _onStopDelegate;
	private onStopRecordingYN _onStopDelegateYN;
	
	private static OpenRecInstance _instance = null;
	public RecordStatus recordstatus { get; private set; }
	public bool hasfinshedvideo { get; private set; }
	public bool enableRecord { get; private set; }

	public static OpenRecInstance instance {
		get {
			if(_instance == null)
			{
				var go = new GameObject();
				_instance = go.AddComponent<OpenRecInstance>();
				go.name = "@OpenRecInstance";
                DontDestroyableOnLoad.Join(_instance);
			}
			return _instance;
		}
	}
	
	public static void Destory()
	{
		if(_instance != null)
		{
			_instance.CloseRec();
			GameObject.DestroyImmediate(_instance.gameObject);
			_instance = null;
		}
	}
	
	void OnLevelWasLoaded()
	{
		if(OpenRecCaptureController.GetInstance()!=null && controller!=null)
		{
			controller.SwitchCamera();
			CommonTools.Log("OnLevelWasLoaded --> SwitchCamera");
		}
	}
	
    void Awake ()
    {
        enableRecord = false;
    }

	void Start ()
	{
	    
	}

	public bool IsEnableRecord()
	{
		if(!enableRecord || UserDB.instance.recordControlType == RecordContolType.None)
		{
			return false;
		}
		return true;
	}

	public void ResetOpenrec()
	{
		if (controller != null && IsRecording ())
		{
			StopRecording(null);
		}
	}
	
	public void InitRec()
	{
		CommonTools.Log("Check InitRec");
		int enable_value = 0;
#if UNITY_IPHONE || UNITY_ANDROID
		enable_value = GameDB.instance.GetBalanceSettingValue("openrec_enable_android");
#endif
		if(enable_value==0)
		{
			enableRecord = false;
			CommonTools.Log("openrec_enable : disable");
			return;
		}
		
		int fps = 30;
		int fps_value = 0;
#if UNITY_IPHONE || UNITY_ANDROID
		fps_value = GameDB.instance.GetBalanceSettingValue("openrec_framerate_android");
#endif
		if(fps_value>0)
		{
		    fps = fps_value;
		}
		
		if(OpenRecCaptureController.GetInstance()!=null)
		{
			CommonTools.Log("Check OpenRecCaptureController");
			controller = OpenRecCaptureController.GetInstance();
			controller.SetSDKKey("YOUR_OPENREC_SDK_KEY", "YOUR_OPENREC_DEBUG_SDK_KEY");
			controller.SetFrameRate(fps);
			controller.SetDebug(false);
			controller.SetMetaInfo("動画のタイトルを入力してください。");
			controller.SetMetaTags("FingerKnights");
			controller.OnStartedEvent += OnStarted;
			controller.OnStoppedEvent += OnStopped;
			controller.OnRecxUIShown += OnRecxShown;
			controller.OnRecxUIHidden += OnRecxHidden;
			controller.OnRecxFaceCameraSettingHidden += OnRecxFaceCameraSettingHidden;
			controller.OnVideoWillUpload += OnVideoWillUpload;
			controller.OnVideoUploadProgress += OnVideoUploadProgress;
			controller.OnVideoFinishedUpload += OnVideoFinishedUpload;
			
			controller.GetSupportedDevicesList();
			RECXSDKSupportedStatus supported = controller.IsSupportTheDevice();
			enableRecord = (supported != RECXSDKSupportedStatus.RECXSDKSupportedStatusSupported) ? false : true;
			CommonTools.Log("Recording Support : " + supported);
		}
		
		hasfinshedvideo = false;
		recordstatus = RecordStatus.RECORD_NONE;		
	}
	
	public void CloseRec()
	{
		if(controller == null)
		{
			return;
		}
		controller.OnStartedEvent -= OnStarted;
		controller.OnStoppedEvent -= OnStopped;
		controller.OnRecxUIShown -= OnRecxShown;
		controller.OnRecxUIHidden -= OnRecxHidden;
		controller.OnRecxFaceCameraSettingHidden -= OnRecxFaceCameraSettingHidden;
		controller.OnVideoWillUpload -= OnVideoWillUpload;
		controller.OnVideoUploadProgress -= OnVideoUploadProgress;
		controller.OnVideoFinishedUpload -= OnVideoFinishedUpload;
	}
	
	public void SetNickName(string nick)
	{
		if(controller!=null)
		{
		    controller.SetNickname(nick);
		}
	}

	private void OnRecxFaceCameraSettingHidden(object sender, System.EventArgs e)
	{
		if(!IsEnableRecord())
		{
			return;
		}
	}

	private void OnStarted(object sender, System.EventArgs args) 
	{
		if(!IsEnableRecord())
		{
			return;
		}
		CommonTools.Log("Started Recording..");
		if(_onStartDelegate != null)
		{
			_onStartDelegate();
			_onStartDelegate = null;
		}
		hasfinshedvideo = true;
		progressOpenrec = false;
	}
	
	private void OnStopped(object sender, System.EventArgs args) 
	{
		if(!IsEnableRecord())
		{
			return;
		}
		if(controller.IsRecording())
		{
			CommonTools.Log("Not Stopped Recording..");
		}
		else
		{
			CommonTools.Log("Stopped Recording..");
		}
		if(_onStopDelegate != null)
		{
			_onStopDelegate();
			_onStopDelegate = null;
		}
		hasfinshedvideo = false;
		progressOpenrec = false;

		recordstatus = RecordStatus.RECORD_NONE;
	}

	public void OnRecxShown(object sender, System.EventArgs args) 
	{
		if(!IsEnableRecord())
		{
			return;
		}
		if( UserDB.instance.musicEnable )
		{
			BGMPlayer.instance.audio.volume = 0f;
		}
		Debug.Log("OPENREC UI shown");	
    }
 
    public void OnRecxHidden(object sender, System.EventArgs args) 
    {
		if(!IsEnableRecord())
		{
			return;
		}
		if( UserDB.instance.musicEnable )
		{
			BGMPlayer.instance.audio.volume = UserDB.instance.musicVol;
		}
		Debug.Log("OPENREC UI hidden");
    }
    
	private bool progressOpenrec = false;
	public void StartRecording(onStartRecording _del)
	{
		if(!IsEnableRecord())
		{
			return;
		}
		if(progressOpenrec)
		{
			return;
		}
		progressOpenrec = true;
		
		bool cameraViewEnable = (UserDB.instance.recordControlType == RecordContolType.Record_Me);
		
		if(!controller.IsRecording() && recordstatus != RecordStatus.RECORD_MANUAL)
		{
			_onStartDelegate = _del;
			controller.StartRecording(
		          true,
		          cameraViewEnable,
		         RECXCaptureViewPosition.RECXCaptureViewPositionLeftCenter,
		         true,
		         RECXCaptureViewPosition.RECXCaptureViewPositionRightTop);

			recordstatus = RecordStatus.RECORD_MANUAL;
		}
		else
		{
			progressOpenrec = false;
			CommonTools.Log("Already Started Record.. Skip Start !!");
		}
	}

	public void AutoStartRecording()
	{
		if(!IsEnableRecord())
		{
			return;
		}
		if(!controller.IsRecording() && recordstatus == RecordStatus.RECORD_NONE)
		{
			bool cameraViewEnable = (UserDB.instance.recordControlType == RecordContolType.Record_Me);
			controller.StartRecording(
			          true,
			          cameraViewEnable, RECXCaptureViewPosition.RECXCaptureViewPositionLeftCenter,
			          true,
			          RECXCaptureViewPosition.RECXCaptureViewPositionRightTop);
			
			recordstatus = RecordStatus.RECORD_AUTO;
		}
		else
		{
			CommonTools.Log("Already Started Record.. Skip Auto Start !!");
		}
	}

	public void StopRecording(onStopRecording _del)
	{
		if(!IsEnableRecord())
		{
			return;
		}
		if(progressOpenrec)
		{
			return;
		}
		progressOpenrec = true;
			
		if(controller.IsRecording() && recordstatus == RecordStatus.RECORD_MANUAL)
		{
			_onStopDelegate = _del;
			controller.StopRecording();
			CommonTools.Log("StopRecording..");
		}
		else
		{
			progressOpenrec = false;
		}
	}

	public void AutoStopRecording(onStopRecording _del = null)
	{
		if(!IsEnableRecord())
		{
			return;
		}
		
		if(controller.IsRecording() && recordstatus == RecordStatus.RECORD_AUTO)
		{
			_onStopDelegate = _del;
			controller.StopRecording();
			CommonTools.Log("AutoStopRecording..");
		}
	}

	public void ShowVideoView()
	{
		if(!enableRecord)
		{
			return;
		}

		if(!controller.IsRecording())
		{
			controller.ShowVideoView();
			CommonTools.Log("ShowVideoView..");
		}
		else
		{
			CommonTools.Log("Now Recording..");
		}
	}

	public void ShowMyPage()
	{
		if(!enableRecord)
		{
			return;
		}

        if(!controller.IsRecording())
		{
			controller.ShowMyPage();
			CommonTools.Log("ShowMyPage..");
		}
	}

	public void ShowFaceCameraSetting()
	{
		if(!enableRecord)
		{
			return;
		}

		if(!controller.IsRecording())
		{
			controller.ShowFaceCameraSetting();
			CommonTools.Log("ShowFaceCameraSetting..");
		}
	}
	
	public bool IsRecording()
	{
		if(!enableRecord)
		{
			return false;
		}
		return controller && controller.IsRecording();
	}

    public void ShowPopupUpload(onStopRecordingYN _del)
    {
        _onStopDelegateYN = _del;
        CommonTools.MessageBoxBig(Localization.instance.Get("UPLOAD_RECORDING"), UIPopupType.YN, UIWidget.Pivot.Center, OnUploadRecording);
    }

    private void OnUploadRecording(UIPopupState state)
    {
        if( state == UIPopupState.SUBMIT )
        {
            instance.ShowVideoView();
        }
        if(_onStopDelegateYN != null)
        {
	        _onStopDelegateYN();
	    }
    }

    public void OnVideoWillUpload (object sender, System.EventArgs e)
    {
		VideoWillUploadEventArgs args = (VideoWillUploadEventArgs) e;
		string videoID = args.videoID;
		RECXVideoType videoType = args.videoType;
		CommonTools.Log("OnVideoWillUpload videoID:" + videoID + " videoType:" + videoType);
		startupload = true;
     }
 
    public void OnVideoUploadProgress (object sender, System.EventArgs e)
    {
		VideoUploadProgressEventArgs args = (VideoUploadProgressEventArgs) e;
		string videoID = args.videoID;
		RECXVideoType videoType = args.videoType;
		float progress = args.progress;
		CommonTools.Log("OnVideoUploadProgress videoID:" + videoID + " videoType:" + videoType + " progress:" + progress);
	}

    public void OnVideoFinishedUpload (object sender, System.EventArgs e)
    {
		VideoFinishedUploadEventArgs args = (VideoFinishedUploadEventArgs) e;
		string videoID = args.videoID;
		RECXVideoType videoType = args.videoType;
		bool success = args.success;
		if(success && startupload)
		{
			StartCoroutine(NetworkManager.instance.RequestUploadVideoResult(videoID, (int)videoType, null));
		}
		CommonTools.Log("OnVideoFinishedUpload videoID:" + videoID + " videoType:" + videoType + " success:" + success);
		startupload = false;
	
	}
    
	private bool startupload = false;
}
