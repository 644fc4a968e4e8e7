using UnityEngine;

using System;
using System.Collections.Generic;

using OpenRecJson;

/**
 * Unityメインスレッド上で全APIを呼んで頂く必要があります。
 * ※対応インターフェース
 * - C#：UnitySendMessage通知受け取り。
 */
public class OpenRecCaptureController:MonoBehaviour
{
    public const int BLACK_LIST_DEVICE = 0; // ブラックリスト
    public const int WHITE_LIST_DEVICE = 1; // ホワイトリスト
    public const int BOTH_NO = 2; // ブラックリスト／ホワイトリスト未登録

    private static OpenRecCaptureController _instance;

    //音声録音の状態管理
    private OpenRecAudioRecorderStatus _AudioRecorderStatus;

    public GameObject cameraObject;
    private GameObject my_camera;

    //音声再生データ録音オブジェクト
    private OpenRecAudioRecorder audioRecorder;

#region Native Event

    private EventHandler<EventArgs> _OnStartedEvent;
    public event EventHandler<EventArgs> OnStartedEvent
    {
        add
        {
            _OnStartedEvent += value;
        }
        remove
        {
            _OnStartedEvent -= value;
        }
    }
    private EventHandler<EventArgs> _OnStoppedEvent;
    public event EventHandler<EventArgs> OnStoppedEvent
    {
        add
        {
            _OnStoppedEvent += value;
        }
        remove
        {
            _OnStoppedEvent -= value;
        }
    }
    private EventHandler<EventArgs> _OnRecxUIShown;
    public event EventHandler<EventArgs> OnRecxUIShown
    {
        add
        {
            _OnRecxUIShown += value;
        }
        remove
        {
            _OnRecxUIShown -= value;
        }
    }
    private EventHandler<EventArgs> _OnRecxUIHidden;
    public event EventHandler<EventArgs> OnRecxUIHidden
    {
        add
        {
            _OnRecxUIHidden += value;
        }
        remove
        {
            _OnRecxUIHidden -= value;
        }
    }
    private EventHandler<EventArgs> _OnRecxFaceCameraSettingShown;
    public event EventHandler<EventArgs> OnRecxFaceCameraSettingShown
    {
        add
        {
            _OnRecxFaceCameraSettingShown += value;
        }
        remove
        {
            _OnRecxFaceCameraSettingShown -= value;
        }
    }
    private EventHandler<EventArgs> _OnRecxFaceCameraSettingHidden;
    public event EventHandler<EventArgs> OnRecxFaceCameraSettingHidden
    {
        add
        {
            _OnRecxFaceCameraSettingHidden += value;
        }
        remove
        {
            _OnRecxFaceCameraSettingHidden -= value;
        }
    }
    public EventHandler<EventArgs> _OnVideoWillUpload;
    public event EventHandler<EventArgs> OnVideoWillUpload
    {
        add
        {
            _OnVideoWillUpload += value;
        }
        remove
        {
            _OnVideoWillUpload -= value;
        }
    }
    public EventHandler<EventArgs> _OnVideoUploadProgress;
    public event EventHandler<EventArgs> OnVideoUploadProgress
    {
        add
        {
            _OnVideoUploadProgress += value;
        }
        remove
        {
            _OnVideoUploadProgress -= value;
        }
    }
    public EventHandler<EventArgs> _OnVideoFinishedUpload;
    public event EventHandler<EventArgs> OnVideoFinishedUpload
    {
        add
        {
            _OnVideoFinishedUpload += value;
        }
        remove
        {
            _OnVideoFinishedUpload -= value;
        }
    }
#endregion

    private static bool IsHaveUsed = false;
    private bool levelSwitched = false;
    public static bool inited = false;

    public static bool isAlreadyRetried = false;
    
    private void resetStatus()
    {
        _AudioRecorderStatus.recording = false;
        _AudioRecorderStatus.bufferLength = 1;
        _AudioRecorderStatus.audioDataLength = 0; // 0 am audio in the current buffer 
        _AudioRecorderStatus.captureTime = 0;
        _AudioRecorderStatus.lastTime = 0;
    }

    public OpenRecAudioRecorder AudioRecorder{
        get{return audioRecorder;}
    }
    
    public static OpenRecCaptureController GetInstance()
    {
        return _instance;
    }

    private bool keySeted = false;
    private readonly object _locker = new object();
    
    /**
     * リトライ動画のアップロードを強制実行する
     */
    private void executeForceRetry()
    {
        lock(_locker)
        {
            if(!isAlreadyRetried && keySeted)
            {
                isAlreadyRetried = true;
                Debug.Log("OPENREC retry upload force.");
                OpenVideoCaptureInterface.OPENREC_uploadForceRetry();
            }
        }
    }

    void Awake(){

        //起動時にリトライの強制実行（カメラコントローラが二重に存在していても、一回のみ実行される）
        executeForceRetry();

        _AudioRecorderStatus = new OpenRecAudioRecorderStatus();

        if(IsHaveUsed == false){
            IsHaveUsed = true;
            DontDestroyOnLoad(gameObject);
        }

        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }else{
            this.resetStatus();
            this.audioRecorder = null;
            _instance = this;
        }

        if(_instance != null)
        {
            _instance.OnStartedEvent -= OnStarted;
            _instance.OnStartedEvent += OnStarted;
        }

        OpenVideoCaptureInterface.InitInterface();
        OpenVideoCaptureInterface.OPENREC_SetGameEngineInfo("Unity", Application.unityVersion);
    }

    void Start(){
        if(!inited){
            if (Application.platform == RuntimePlatform.Android) {
                this.AddDetector();
            }else if(Application.platform == RuntimePlatform.IPhonePlayer){
                AudioSettings.outputSampleRate = 44100;
            }
            inited = true;
            
        }
    }

    private void Update()
    {
        if (this.levelSwitched && Application.platform == RuntimePlatform.Android) {
            this.AddDetector();
        }
    }
    
    private void updateCamera(){

        if (Application.platform == RuntimePlatform.Android) {
            if (this.my_camera != null && Camera.main != null ){
                this.my_camera.transform.localRotation = Camera.main.transform.localRotation;
                this.my_camera.transform.localScale = Camera.main.transform.localScale;
                this.my_camera.transform.localPosition = Camera.main.transform.localPosition;
                this.my_camera.GetComponent<Camera>().fieldOfView = Camera.main.fieldOfView;
            }
        }
    }

    private void InitializeRenderCamera(string type)
    {
        if( type.Equals("Pre") || type.Equals("Post")){
            if (GameObject.Find("openrec"+type+"Camera") == null) {
                GameObject camPre = new GameObject();
                Camera camera_Pre = camPre.AddComponent<Camera>();
                camera_Pre.name = "openrec"+type+"Camera";
                camera_Pre.clearFlags = CameraClearFlags.Nothing;
                camera_Pre.cullingMask = 0;

                if(type.Equals("Pre")){
                    camera_Pre.depth = (System.Single.MinValue);
                    camera_Pre.gameObject.AddComponent<OpenRecPreRender>();
                }else{
                    camera_Pre.depth = (System.Single.MaxValue);
                    camera_Pre.gameObject.AddComponent<OpenRecPostRender>();
                }

                camPre.SetActive(true);
                DontDestroyOnLoad(camPre);

            }
        }
    }
    
    private void AddDetector()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
            
            OpenRecDebug.Log("call AddDetector scence name:"+Application.loadedLevelName);
            this.levelSwitched = false;
            this.InitializeRenderCamera("Pre");
            this.InitializeRenderCamera("Post");

            bool foundTarget = false;
            OpenRecAudioRecorder component = null;

            foreach ( object o in GameObject.FindObjectsOfType(typeof(GameObject)) ){
                GameObject go = (GameObject)o;
                AudioListener listener = go.GetComponent<AudioListener>();

                if (listener == null || !listener.enabled) {
                    continue;
                }

                foundTarget = true;

                if (this.audioRecorder != null) {
                    this.audioRecorder.enabled = false;
                    OpenRecDebug.Log("have audioRecorder");
                    if(Application.platform == RuntimePlatform.IPhonePlayer){
                        this.audioRecorder.OnDestroyEvent -= OnAudioRecoderDestroyed;
                        GameObject.DestroyImmediate(this.audioRecorder);
                        this.audioRecorder = null;
                    }
                }else{
                    OpenRecDebug.Log("give a new audioRecorder");
                }

                component = go.AddComponent<OpenRecAudioRecorder>();
                component.OnDestroyEvent -= OnAudioRecoderDestroyed;
                component.OnDestroyEvent += OnAudioRecoderDestroyed;
                go.SetActive(false);
                component.SetStatus(this._AudioRecorderStatus);
                this.audioRecorder = component;
                OpenRecDebug.Log("audioRecorder.gameobject.name:"+this.audioRecorder.name);
                go.SetActive(true);
                break;
            }

            if (!foundTarget) {
                OpenRecDebug.Log("addAudioListener");
                Camera[] cameraArray = Camera.allCameras;
                cameraArray[0].gameObject.AddComponent<AudioListener>();
                this.AddDetector();
            }

        }

    }
    
    
    void OnDestroy(){
        if(_instance != this)
        {
            return;
        }
        if(_instance != null)
        {
            _instance.OnStartedEvent -= OnStarted;
            _instance = null;
        }

        IsHaveUsed = false;
        this.levelSwitched = false;
        inited = false;
        

        if (this.audioRecorder != null) {
            this.audioRecorder.OnDestroyEvent -= OnAudioRecoderDestroyed;
        }
        OpenVideoCaptureInterface.DisposeInterface();
    }

    private void OnApplicationPause(bool paused)
    {

        /*
         *  録画中にゲーム端末がSleep モードに入った（アプリがスリープした）時の対応
         */

        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            if (paused && OpenVideoCaptureInterface.OPENREC_IsRecording()) {
                OpenVideoCaptureInterface.OPENREC_applicationWillResignActive();
            }
        }

    }

#region CallbackFunction

    /**
     * コネクションが確立した
     */
    private void OnStarted(object sender, EventArgs args){
        if(this.audioRecorder != null){
            OpenRecDebug.Log("OnStarted audioRecorder name:"+this.audioRecorder.name);
            this.audioRecorder.StartRecording();
        }
    }
    void OnLevelWasLoaded (int level){
        this.levelSwitched = true;
    }
    private void OnAudioRecoderDestroyed(object sender,EventArgs args){

        (sender as OpenRecAudioRecorder).CopyStatus(this._AudioRecorderStatus);
    }

#endregion
    
#region Opus API

    public int OutputSampleRate
    {
        get{return this.audioRecorder.OutputSampleRate;}
        set{ this.audioRecorder.OutputSampleRate = value;}
    }

    public bool EnableAudioSettings
    {
        get{return this.audioRecorder.EnableAudioSettings;}
        set{ this.audioRecorder.EnableAudioSettings = value;}
    }

    public int FrameRate
    {
        get{return OpenVideoCaptureInterface.OPENREC_getFrameRate();}
        set{ OpenVideoCaptureInterface.OPENREC_setFrameRate(value);}
    }
    
    public int BitRate
    {
        get{ return OpenVideoCaptureInterface.OPENREC_getBitRate();}
        set{ OpenVideoCaptureInterface.OPENREC_setBitRate(value);}
    }
    
    public int SkipFirstFrameCount
    {
        get{ return OpenVideoCaptureInterface.OPENREC_getSkipFirstFrameCount();}
        set{ OpenVideoCaptureInterface.OPENREC_setSkipFirstFrameCount(value);}
    }
#endregion

    public void StartRecording(bool needRecordAudio, bool needFaceCamera,
                               RECXCaptureViewPosition cameraViewPosition, bool needRecordStatus,
                               RECXCaptureViewPosition statusViewPosition)
    {
        if (Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.OSXEditor) {
            // In Unity Editor, doesn't do anything.
            return;
        }
        else  {
            OpenVideoCaptureInterface.OPENREC_startRecording(needRecordAudio,
                                                             needFaceCamera,
                                                             cameraViewPosition,
                                                             needRecordStatus,
                                                             statusViewPosition);
        }
    }

    public void StopRecording()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.OSXEditor) {
            // In Unity Editor, doesn't do anything.
            return;
        }
        else if (Application.platform == RuntimePlatform.Android) {
            if (this.audioRecorder != null) {
                OpenVideoCaptureInterface.OPENREC_stopRecording();
                this.audioRecorder.StopRecording ();
                this.resetStatus();
            }
        } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            OpenVideoCaptureInterface.OPENREC_stopRecording();
        }
    }

    /**
     * 録画状態を返却
     */
    public bool IsRecording(){
        if (Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.OSXEditor) {
            // In Unity Editor, doesn't do anything.
            return false;
        }
        else if(OpenVideoCaptureInterface.OPENREC_IsRecording()){
            return true;
        }
        return false;
    }
    
    /**
     * 録画停止状態を返却
     */
    public bool IsRecordingPaused(){
        if (Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.OSXEditor) {
            // In Unity Editor, doesn't do anything.
            return false;
        }else if (OpenVideoCaptureInterface.OPENREC_IsPaused())
        {
            return true;
        }
        return false;
    }

    /**
     * 録画を一時停止状態にさせる。一時記事に録画していた内容は破棄される。
     *
     * 一時停止状態で、OPENREC_stopRecording()の呼び出しは不可能。
     * 先にOPENREC_Resume()を呼び出してください。
     */
    public void Pause(){
        if (Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.OSXEditor) {
            // In Unity Editor, doesn't do anything.
            return;
        }
        OpenVideoCaptureInterface.OPENREC_Pause();
    }

    /**
     * 一時停止状態を解除する。
     */
    public void Resum() {
        if (Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.OSXEditor) {
            // In Unity Editor, doesn't do anything.
            return;
        }
        OpenVideoCaptureInterface.OPENREC_Resume();
    }

    public void SetOutPutVideoSize(int width, int height){
        OpenVideoCaptureInterface.OPENREC_setOutPutVideoSize(width, height);
    }

    public void SetGameViewRect(int originX, int originY, int width, int height){
        OpenVideoCaptureInterface.OPENREC_setGameViewRect(originX, originY, width, height);
    }

    /**
     * 録画された動画の編集と取コミュのための画面を表示する。
     */
    public void ShowVideoView(){
        if (Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.OSXEditor) {
            // In Unity Editor, doesn't do anything.
            return;
        }
        OpenVideoCaptureInterface.OPENREC_showVideoView();
    }

    /**
     * マイページを表示する。
     */
    public void ShowMyPage(){
        OpenVideoCaptureInterface.OPENREC_showMyPage();
    }

    /**
     * カメラ設定画面を表示する
     */
    public void ShowFaceCameraSetting(){
        OpenVideoCaptureInterface.OPENREC_showFaceCameraSetting();
    }
    
    /**
     * デベロッパーキーをセットする。
     *
     * 注意1：SDKを使用するアプリ全てに必要。全てのOpenRec対応アプリにセットして下さい。
     * 注意2：デベロッパーはポータルDBに登録してある親アカウントのデベロッパーキーで、ゲームポータルのアカウントとは違います。
     */
    public void SetDeveloperKey(string key)
    {
        if (this.keySeted) {
            return;
        }
        OpenVideoCaptureInterface.OPENREC_setDeveloperKey(key);
        this.keySeted = true;
        executeForceRetry();
    }

    /**
     * 動画のメタ情報をセットする。
     *
     * 注意：デベロッパーキーがセットされている場合のみ必須。
     */
    public void SetMetaInfo(string metaInfo)
    {
        OpenVideoCaptureInterface.OPENREC_setMetaInfo(metaInfo);
    }

    /**
     * ニコニコのメタ情報をセットする。
     * デベロッパーアカウントの場合のみ必須。
     */
    public void SetNiconicoInfo(string clientId, string clientSecret)
    {
        OpenVideoCaptureInterface.OPENREC_setNiconicoInfo(clientId, clientSecret);
    }

    /**
     * 動画のメタタグ情報をセットをする。
     *
     * #gameportal #gamepedia # ゲーム
     */
    public void SetMetaTags(string metaTags)
    {
        OpenVideoCaptureInterface.OPENREC_setMetaTags(metaTags);
    }
    
    /**
     * 動画に焼き込まれるユーザの名前を設定する。
     *
     * 注意：セットしたい場合のみ使用。
     */
    public void SetNickname(string nickname)
    {
        OpenVideoCaptureInterface.OPENREC_setNickname(nickname);
    }
    
    /**
     * レックス機能が、この端末でサポートされているかどうかを判断する
     */
    public RECXSDKSupportedStatus IsSupportTheDevice()
    {
        return OpenVideoCaptureInterface.OPENREC_isSupportTheDevice();
    }
    
    /**
     * 完全サポート機種リストの要求をする
     */
    public void GetSupportedDevicesList(){
        OpenVideoCaptureInterface.OPENREC_getSupportedDevicesList();
    }

    /**
     * SDKバージョンを取得する
     */
    public String SDKVersion(){
        return OpenVideoCaptureInterface.OPENREC_SDKVersion();
    }

    /**
     * スコアを設定する
     */
    public void SetScore(long score){
        OpenVideoCaptureInterface.OPENREC_setScore(score);
    }
    
    /**
     * レベルを設定する
     */
    public void SetLevel(int level){
        OpenVideoCaptureInterface.OPENREC_setLevel(level);
    }

    /**
	 * プレーヤーのIDを設定する
	 */
    public void SetPlayerId(string playerId){
        OpenVideoCaptureInterface.OPENREC_setPlayerId(playerId);
    }
    
    /**
	 * 状態表示としての displayKey と displayValue をセットする。
	 * デベロッパーが任意で動画再生ポータルに表示する状態を設定することができる。
	 */
    public void SetMetadata(string displayKey, string displayValue){
        OpenVideoCaptureInterface.OPENREC_setMetadata(displayKey, displayValue);
    }
    
    /**
	 * 状態表示としての displayKey と displayValue をセットする。
	 * デベロッパーが任意で動画再生ポータルに表示する状態を設定することができる。
	 * displayValue では表示されないリアルタイム再生等の動画特典情報をサーバに送信するために numericValue を指定できる。
	 */
    public void SetMetadata(string displayKey, string displayValue, int numericValue){
        OpenVideoCaptureInterface.OPENREC_setMetadata(displayKey, displayValue, numericValue);
    }

    /**
     * Filter設定したオブジェクトを渡すこともできる。
     */
    public void ShowVideoWithFilter(Dictionary<string, object> filter)
    {
        OpenVideoCaptureInterface.OPENREC_showVideoWithJsonFilter(Json.Serialize(filter));
    }
    
    /**
     * ログを送信する。
     * Debugモードの場合のみ送信される。
     */
    public void DumpLog(){
        OpenVideoCaptureInterface.OPENREC_DumpLog();
    }
    
    /**
     * 1秒毎のフレーム数を設定する
     */
    public void SetFrameRate(int frameRate){
        OpenVideoCaptureInterface.OPENREC_setFrameRate(frameRate);
    }
    
    public int GetFrameRate(){
        return OpenVideoCaptureInterface.OPENREC_getFrameRate();
    }

    public void SetBitRate(int bitRate){
        OpenVideoCaptureInterface.OPENREC_setBitRate(bitRate);
    }
    
    public int GetBitRate(){
        return OpenVideoCaptureInterface.OPENREC_getBitRate();
    }
    
    /**
     * 録画開始、SetVoiceOverlayEnabled、SetCameraEnabled、SetRecordStatusEnabled、
     * そして SkipFirstFrameCount で指定された回数分録画をスキップ した後に録画が始まる。
     */
    public void StartCapture(){
        OpenVideoCaptureInterface.OPENREC_startCapture();
    }
    
    public void StopCapture(){
        this.StopRecording();
    }

    /**
     * 効果音とボイスのオーバーレイの有効化。
     */
    public void SetVoiceOverlayEnabled(bool enabled){
        OpenVideoCaptureInterface.OPENREC_setVoiceOverlayEnabled(enabled);
    }
    
    /**
     * 顔出しカメラの有効化と表示位置設定。
     */
    public void SetCameraEnabled(bool needFaceCamera, RECXCaptureViewPosition cameraViewPosition){
        OpenVideoCaptureInterface.OPENREC_setCameraEnabled(needFaceCamera, cameraViewPosition);
    }
    
    /**
     * 状態データの有効化と表示位置設定。
     */
    public void SetRecordStatusEnabled(bool needRecordStatus, RECXCaptureViewPosition statusViewPosition){
        OpenVideoCaptureInterface.OPENREC_setRecordStatusEnabled(needRecordStatus, statusViewPosition);
    }
    
    /**
     * 最初の数フレームをスキップする回数を設定する。
     */
    public void SetSkipFirstFrameCount(int skip){
        OpenVideoCaptureInterface.OPENREC_setSkipFirstFrameCount(skip);
    }
    
    public int GetSkipFirstFrameCount(){
        return OpenVideoCaptureInterface.OPENREC_getSkipFirstFrameCount();
    }
    
    /**
     * 動画録画合成モードを選択する
     */
    public void SetCompositeMode(RECXCompositeVideoMode compositeVideoMode){
        OpenVideoCaptureInterface.OPENREC_SetCompositeMode(compositeVideoMode);
    }
    
    /**
     * 顔出し動画の音量を調整する(0.0f ~ 1.0f)
     */
    public void SetFaceCameraVolume(float volume){
        OpenVideoCaptureInterface.OPENREC_SetFaceCameraVolume(volume);
    }
    
    /**
     * ゲームの音量を調整する(0.0f ~ 1.0f)
     */
    public void SetGameVolume(float volume){
        OpenVideoCaptureInterface.OPENREC_SetGameVolume(volume);
    }
    
    /**
     * ※必須情報
     * @param releaseKey レリースキー
     * @param debugKey デバッグキー
     */
    public void SetSDKKey(string releaseKey, string debugKey){
        OpenVideoCaptureInterface.OPENREC_SetSDKKey(releaseKey, debugKey);
    }
    
    /**
     * Debugログ設定
     * @param mode : ログ出力モード（true:ログありモード、false:ログなしモード）
     */
    public void SetDebug(bool mode = true){
        OpenVideoCaptureInterface.OPENREC_SetDebug(mode);
    }
    
    /**
     * Unityのバージョンを登録する
     * @param gameid : ゲームのID
     * @param version : Unityのバージョン
     */
    public void SetGameEngineInfo(string gameid, string version){
        OpenVideoCaptureInterface.OPENREC_SetGameEngineInfo(gameid, version);
    }

    public void ResetUser(){
        OpenVideoCaptureInterface.OPENREC_resetUser();
    }

    public void SwitchCamera()
    {
      if (Application.platform == RuntimePlatform.Android) {
          this.AddDetector();
      }
    }

    public void RecxRecordingStarted()
    {
#if UNITY_EDITOR
        return;
#endif
        if (_OnStartedEvent != null)
            _OnStartedEvent(this, new EventArgs());
    }
    public void RecxRecordingStopped()
    {
#if UNITY_EDITOR
        return;
#endif
        if (_OnStoppedEvent != null)
            _OnStoppedEvent(this, new EventArgs());
    }
    public void recxShown()
    {
        if (_OnRecxUIShown != null)
            _OnRecxUIShown(this, new EventArgs());
    }
    public void recxHidden()
    {
        if (_OnRecxUIHidden != null)
            _OnRecxUIHidden(this, new EventArgs());
    }
    public void recxFaceCameraSettingShown()
    {
        if (_OnRecxFaceCameraSettingShown != null)
            _OnRecxFaceCameraSettingShown(this, new EventArgs());
    }
    public void recxFaceCameraSettingHidden(string recordFaceCameraType)
    {
        int facecameraType = Convert.ToInt32(recordFaceCameraType);
        RecxFaceCameraSettingHiddenEventArgs args = new RecxFaceCameraSettingHiddenEventArgs();
        args.recordFaceCameraSettingType = (RECXFaceCameraSettingType)facecameraType;
        
        if (_OnRecxFaceCameraSettingHidden != null)
            _OnRecxFaceCameraSettingHidden(this, args);
    }

    // videoIDAndVideoType = "#{video_id};#{video_type}
    public void videoWillUpload(string videoIDAndVideoType)
    {
        string[] components = videoIDAndVideoType.Split(';');
        if (components.Length != 2) {
            return;
        }
        
        foreach (var component in components) {
            if (component.Trim() == string.Empty) {
                return;
            }
        }
                
        string videoID = components[0];
        int videoType = Convert.ToInt32(components[1]);
        
        VideoWillUploadEventArgs args = new VideoWillUploadEventArgs();
        args.videoID = videoID;
        args.videoType = (RECXVideoType)videoType;
        
        if (_OnVideoWillUpload != null) {
            _OnVideoWillUpload(this, args);
        }
    }

    // videoIDAndVideoTypeAndProgress = "#{video_id};#{video_type};#{progress}
    public void videoUploadProgressed(string videoIDAndVideoTypeAndProgress)
    {
        string[] components = videoIDAndVideoTypeAndProgress.Split(';');
        if (components.Length != 3) {
            return;
        }
        
        foreach (var component in components) {
            if (component.Trim() == string.Empty) {
                return;
            }
        }
        
        string videoID = components[0];
        int videoType = Convert.ToInt32(components[1]);
        float progress = float.Parse(components[2]);
        
        VideoUploadProgressEventArgs args = new VideoUploadProgressEventArgs();
        args.videoID = videoID;
        args.videoType = (RECXVideoType)videoType;
        args.progress = progress;
        
        if (_OnVideoUploadProgress != null) {
            _OnVideoUploadProgress(this, args);
        }
    }

    // videoIDAndVideoTypeAndSuccess = "#{video_id};#{video_type};#{success}
    public void videoFinishedUploading(string videoIDAndVideoTypeAndSuccess)
    {
        string[] components = videoIDAndVideoTypeAndSuccess.Split(';');
        if (components.Length != 3) {
            return;
        }
        
        foreach (var component in components) {
            if (component.Trim() == string.Empty) {
                return;
            }
        }
        
        string videoID = components[0];
        int videoType = Convert.ToInt32(components[1]);
        bool success = Convert.ToInt32(components[2]) <= 0 ? false : true;
        
        VideoFinishedUploadEventArgs args = new VideoFinishedUploadEventArgs();
        args.videoID = videoID;
        args.videoType = (RECXVideoType)videoType;
        args.success = success;
        
        if (_OnVideoFinishedUpload != null) {
            _OnVideoFinishedUpload(this, args);
        }
    }
}
