/*
 * Tests the capture controller singleton by configuring it in Start: SDK keys, metadata, event
 * handlers and a device support query. OnGUI then draws start/stop and SDK screen buttons, and
 * only when a controller exists. Closing the face camera settings screen maps the chosen setting
 * to voice overlay and camera flags and then starts capture. OnDestroy removes the handlers again.
 */
using UnityEngine;


public class OpenRecTest : MonoBehaviour
{
    private GameObject sp = null;
    private Light myLight = null;
    private float spectrum = 0;
    private GameObject music = null;
    private GameObject[] spectrumObjects = null;
    private Vector3 oldPos;

    private OpenRecCaptureController controller;
    private RECXSDKSupportedStatus supportedStatus;
    

    void Awake()
    {

    }
	
	void Start ()
	{
		
	    // GetInstance can return null. In that case controller stays null, OnGUI draws nothing and
	    // OnDestroy skips unsubscribing.
	    if(OpenRecCaptureController.GetInstance()!=null)
	    {
	        //get the controller
	        controller = OpenRecCaptureController.GetInstance();

	        //set meta data
			controller.SetSDKKey("xxxxxxxxxxxxxx", "xxxxxxxxxxxxxx");

			controller.SetMetaInfo("[AngryBots ] [hello world!]");
			controller.SetNickname("Nickname_test");
			controller.SetMetaTags("Angrybots landscape level1 bigboss");

			//register events
			controller.OnStartedEvent += OnStarted;
			controller.OnStoppedEvent += OnStopped;
			controller.OnRecxFaceCameraSettingHidden += OnRecxFaceCameraSettingHidden;

			controller.GetSupportedDevicesList();


			// OnGUI shows its buttons only when this status differs from the enum's default, the
			// member with value zero.
			supportedStatus = controller.IsSupportTheDevice();

	}

	}
	
	void OnRecxFaceCameraSettingHidden (object sender, System.EventArgs e)
	{
		RecxFaceCameraSettingHiddenEventArgs args = (RecxFaceCameraSettingHiddenEventArgs) e;
		// Each setting type chooses one pair of voice overlay and face camera flags, always with
		// the camera at the left top. An unlisted type leaves the earlier flags in place.
		switch (args.recordFaceCameraSettingType)
		{
		case RECXFaceCameraSettingType.RECXFaceCameraSettingTypeVideo:
			controller.SetVoiceOverlayEnabled(false);
			controller.SetCameraEnabled(false, RECXCaptureViewPosition.RECXCaptureViewPositionLeftTop);
			break;
		case  RECXFaceCameraSettingType.RECXFaceCameraSettingTypeVideoCamera:
			controller.SetVoiceOverlayEnabled(false);
			controller.SetCameraEnabled(true, RECXCaptureViewPosition.RECXCaptureViewPositionLeftTop);
			break;
		case RECXFaceCameraSettingType.RECXFaceCameraSettingTypeVideoVoice:
			controller.SetVoiceOverlayEnabled(true);
			controller.SetCameraEnabled(false, RECXCaptureViewPosition.RECXCaptureViewPositionLeftTop);
			break;


		default:
			break;
		}
		// Runs after every case, default included, so capture starts whenever this settings screen
		// closes.
		controller.StartCapture ();

	}
	
	void Update ()
	{
	}

	void OnDestroy()
	{
		
	    // controller can be null here when no instance existed at Start, in which case there is
	    // nothing to unregister.
	    if (controller == null)
	        return;
	    // Event delegates hold a reference to this component; without removing them, the
	    // controller would keep calling handlers on a destroyed object.
	    controller.OnStartedEvent-=OnStarted;
		controller.OnStoppedEvent-=OnStopped;
		controller.OnRecxFaceCameraSettingHidden -= OnRecxFaceCameraSettingHidden;
	}

	void OnStarted (object sender, System.EventArgs args) 
	{
    }
 
    void OnStopped (object sender, System.EventArgs args) 
    {
    }

	/// <summary>
	/// Unity may call OnGUI several times per frame, but GUI.Button returns true only while
	/// handling the click itself, so each action runs once per click.
	/// </summary>
	void OnGUI()
	{
		if (controller==null)
			return;

		if(supportedStatus!=default(RECXSDKSupportedStatus))
		{
		    if(controller.IsRecording()==true)
		    {
		        GUI.Label(new Rect(200,100,200,80),"recording...");
    
		        if(GUI.Button(new Rect(220,10,200,60),"stop"))
		        {
					controller.StopRecording();
		        }
		    }
		    else
		    {
		        // Flags are set before StartCapture so that the capture starts with them.
		        if(GUI.Button(new Rect(10,10,200,60),"start"))
		        {
		              controller.SetVoiceOverlayEnabled(false);
		     		  controller.SetCameraEnabled(true, RECXCaptureViewPosition.RECXCaptureViewPositionLeftTop);
		     		  controller.SetRecordStatusEnabled(true,RECXCaptureViewPosition.RECXCaptureViewPositionRightTop);	  
					  controller.StartCapture();
				}
		    		
		        if(GUI.Button(new Rect(10,120,200,60),"ShowFaceCameraSetting"))
		            controller.ShowFaceCameraSetting();

		        if(GUI.Button(new Rect(430,10,200,60),"show UI"))
		            controller.ShowVideoView();

		        if(GUI.Button(new Rect(430,120,200,60),"Home page"))
		            controller.ShowMyPage();
		    }
		    
		    
		}
	}
	
}
