/*
 * Drives a record/stop toggle button through OpenRecInstance.instance, using recordingstate to
 * ignore repeated taps while a start or stop is still in progress. OnRecord starts or stops
 * recording only when the SDK's IsRecording result agrees with recordingstate. The completion
 * callbacks then advance the state and swap the sprites through RefreshBtn. After a stop, the
 * upload popup's callback puts the button in RECORD_WAIT, and OpenRecTimer returns it to
 * RECORD_STOPPED 1.5 seconds later, so taps in that window match neither branch and are ignored.
 */
using UnityEngine;
using System.Collections;
public class ManualRecordBtn : MonoBehaviour
{
    private UIImageButton imageButton;
    private UISprite bgSprite;

    enum RecordState
    {
        RECORD_STARTED = 1,
        RECORD_STOPPED,
        RECORD_WAIT
    };
    /// <summary>
    /// Starts as stopped so a new button offers recording; Start corrects it if a recording is
    /// already running.
    /// </summary>
    private RecordState recordingstate = RecordState.RECORD_STOPPED;

    void Awake()
    {
        imageButton = GetComponent<UIImageButton>();
    }

    void Start()
    {
        // When recording is disabled, Start leaves the sprites as they were set in the scene.
        if (OpenRecInstance.instance.enableRecord)
        {
            if (OpenRecInstance.instance.IsRecording())
            {
                recordingstate = RecordState.RECORD_STARTED;
                RefreshBtn(true);
            }

            else
            {
                RefreshBtn(false);
            }
        }
    }

    //UI情報更新
    public void RefreshBtn(bool recording)
    {
        // Checked because Awake may not have found a UIImageButton on this object; without one the
        // call changes nothing.
        if (imageButton)
        {
            if (!recording)
            {
                imageButton.target.spriteName = "btn_rec_up";
                imageButton.normalSprite = "btn_rec_up";
                imageButton.hoverSprite = "btn_rec_down";
                imageButton.pressedSprite = "btn_rec_down";
            }
            else
            {
                imageButton.target.spriteName = "btn_stop_up";
                imageButton.normalSprite = "btn_stop_up";
                imageButton.hoverSprite = "btn_stop_down";
                imageButton.pressedSprite = "btn_stop_down";
            }
        }
    }

    void OnRecord()
    {
        if (OpenRecInstance.instance.enableRecord)
        {
            // Both checks must agree: in RECORD_WAIT, or while the state lags behind the SDK,
            // neither branch matches and the tap does nothing.
            if (OpenRecInstance.instance.IsRecording() && recordingstate == RecordState.RECORD_STARTED)
            {
                OpenRecInstance.instance.StopRecording(OnStopedRecording);
            }

            else if (!OpenRecInstance.instance.IsRecording() && recordingstate == RecordState.RECORD_STOPPED)
            {
                OpenRecInstance.instance.StartRecording(OnStartRecording);
            }
        }
        else
        {
            RefreshBtn(false);
        }
    }

    void OnStartRecording()
    {
        recordingstate = RecordState.RECORD_STARTED;
        RefreshBtn(true);
        CommonTools.Log("OnStartRecording !!");
    }

    void OnStopedRecording()
    {
        // The state is not changed here; it moves only once the upload popup calls StoppedDelegate
        // back.
        OpenRecInstance.instance.ShowPopupUpload(StoppedDelegate);
    }

    void StoppedDelegate()
    {
        recordingstate = RecordState.RECORD_WAIT;
        RefreshBtn(false);
        CommonTools.Log("OnStopedRecording !!");
        StartCoroutine(OpenRecTimer());
    }

    IEnumerator OpenRecTimer()
    {
        // Until this delay ends the state stays RECORD_WAIT, which blocks a new start from
        // OnRecord.
        yield return new WaitForSeconds(1.5f);

        recordingstate = RecordState.RECORD_STOPPED;

        yield return null;

    }
}
