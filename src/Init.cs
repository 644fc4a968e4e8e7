/*
 * Runs the title scene from launch to login. Awake sets the frame rate, finds the patch panel
 * widgets and hides every panel. Start resets the global singletons, plays the optional localized
 * splash, and then chains coroutines that read connectinfo.txt, inspectionBanner.txt and
 * version.txt from the asset bundle base URL. When the version check passes, StartPatchSystem
 * downloads the listed bundles and loads GameDB and the string table, then asks for the provision
 * agreement once per install. AccountCertifier then picks the auto-login or the live login panel,
 * and the login handlers end in OnLogin, whose server reply, through ProcessLogin and
 * OnTutorialResult, picks the next scene.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;
using MiniJSON;

public class Init : MonoBehaviour
{
// * Variables
    // *========================================================== Common
    public GameObject titlePanel = null;
    /// <summary>
    /// Instantiated by OnTutorialResult when the server's TUTORIAL value is anything other than 0,
    /// 1 or 2.
    /// </summary>
    public GameObject loginPrefab = null;
    /// <summary>
    /// Text input read by OnLoginByUserNameClick and by the default branch of OnLogin; Certify
    /// fills it from the PRELOGINED_CHARACTERNAME preference.
    /// </summary>
    public UIInput characterName = null;

    /// <summary>
    /// Hidden in Awake and shown again by WaitForUserInput, Certify or the Kakao callback;
    /// OnResetAssetBundle and CheckAgreeProvision hide it.
    /// </summary>
    public UIPanel loginPanel = null;
    /// <summary>
    /// Its child widgets are looked up by path in Awake and cached in the four labels and slider
    /// below.
    /// </summary>
    public UIPanel patchPanel = null;
    UILabel messageLabel = null;
    UILabel patchProgressLabel = null;
    UILabel dataWarningLabel = null;
    UISlider patchProgressBar = null;
    
    /// <summary>
    /// Only this panel's child buttons are toggled here, by _CheckLoginButtons; the panel itself is
    /// deactivated in Awake and never reactivated in this class.
    /// </summary>
    public GameObject testLoginPanel = null;
    /// <summary>
    /// Shown by Certify for accounts that are not yet certified; WaitForUserInput shows
    /// liveAutoLoginPanel instead, so only one of the two is active at a time.
    /// </summary>
    public GameObject liveLoginPanel = null;
    public GameObject liveAutoLoginPanel = null;

    bool isTestLogin = false;
    public GameObject objAgreeProvisionPanel;       // * 개인정보동의 팝업 object

    /// <summary>
    /// Shown by LazyLogin while the login request runs; the failure paths in OnGetGsnResult,
    /// InspectionBannerCheckResult and OnTutorialResult hide it again.
    /// </summary>
    public GameObject loginWait;
    public GameObject loginWaitText;
    /// <summary>
    /// Its functionName is switched between OnLoginClick and OnLoginByDefaultClick, so the login
    /// button calls a method by name; those two methods must keep their names.
    /// </summary>
    public UIButtonMessage loginButtonMsg;

    /// <summary>
    /// totalPatchCount holds the number of bundles listed for download. patchedCount counts
    /// finished downloads and is reset only by OnResetAssetBundle.
    /// </summary>
    int totalPatchCount = 0;
    int patchedCount = 0;

    /// <summary>
    /// LoginBribevelPlus stores the continuation it is given in loginHandler, so that
    /// OnRetryLoginBribevelPlus and OnClosePromotionBannder can resume the same flow later.
    /// </summary>
    public delegate void LoginTypeHandler();
    LoginTypeHandler loginHandler;

    // ===========================================================<<
    AccountCertificationType defaultAccountCertType;                // 00~07 기본 로그인 방식
    /// <summary>
    /// Set by _ApplyLaunchEnv. It stays null when no localized prefab exists, and then the splash
    /// and the title logo are both skipped.
    /// </summary>
    LocalizedInitBase localizedInit;                                // * 로컬라이징 요소를 가지고 있는 컴포넌트
    /// <summary>
    /// Created inactive by _ApplyLaunchEnv and activated only after StartPatchSystem finishes
    /// loading.
    /// </summary>
    GameObject titleLogo;


    // *========================================================== 점검 배너
    GameObject innerImage;
    /// <summary>
    /// Keeps the downloaded banner texture so that PassPopup can build a new image object when it
    /// shows the banner popup again.
    /// </summary>
    Texture innerTexture;
    /// <summary>
    /// These values are matched against the integer "type" field of inspectionBanner.txt: 0 NONE, 1
    /// QUIT, 2 PASS. Any other number matches neither branch, and the flow goes on to the version
    /// check.
    /// </summary>
    enum InspectionBannerType
    {
        NONE = 0,
        QUIT,
        PASS,
    }
    /// <summary>
    /// Defaults stay in place when the banner file has no "text" or "image" field.
    /// </summary>
    InspectionBannerType inspectionBannerType = InspectionBannerType.NONE;
    string InspectionBannerText = string.Empty;
    string InspectionBannerImageURL = string.Empty;
    // ===========================================================<<

// * Local/Static methods
// *========================================================== Inspector
    [SerializeField]
    LaunchConfig launchConfig;
// ===========================================================<<


// * Methods
    //! * Common
    public void Awake()
    {
        // * 시스템 설정
        int framerate = PlayerPrefsWrapper.GetInt("FRAME_RATE",0);
        // A stored value of 0 means none was saved yet, so 45 is written on first run and later
        // launches reuse the stored value.
        if( framerate == 0 )
        {
            int newFrameRate = 45;
            PlayerPrefsWrapper.SetInt("FRAME_RATE", newFrameRate);
            framerate = newFrameRate;
        }
        Application.targetFrameRate = framerate;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // * 패치 패널
        messageLabel = patchPanel.transform.FindChild("MessageLabel").GetComponent<UILabel>();
        patchProgressLabel = patchPanel.transform.FindChild("ProgressBar/LabelGauge").GetComponent<UILabel>();
        dataWarningLabel = patchPanel.transform.FindChild("DataWarningMessageLabel").GetComponent<UILabel>();
        patchProgressBar = patchPanel.transform.FindChild("ProgressBar").GetComponent<UISlider>();

        // Every panel starts hidden; later steps of the flow each turn on the one they need.
        titlePanel.SetActive(false);
        loginPanel.gameObject.SetActive(false);
        patchPanel.gameObject.SetActive(false);
        testLoginPanel.SetActive(false);
        liveLoginPanel.SetActive(false);
        liveAutoLoginPanel.SetActive(false);

        isTestLogin = Debug.isDebugBuild;

        // This type decides what OnLoginByDefaultClick runs for an uncertified account (DeviceId
        // here) and is also passed to the agreement panel.
        defaultAccountCertType = AccountCertificationType.DeviceId;

        // Awake runs before Start, so LaunchEnv is loaded before _ApplyLaunchEnv reads
        // LaunchEnv.profile.
        LaunchEnv.Load(this.launchConfig);
    }

    IEnumerator Start()
    {
        // Applies the profile's server and bundle URLs first; CheckConnectionInfo may replace them
        // with values for this client version.
        _ApplyLaunchEnv();

        BGMPlayer.StopMusic();

        // The old singletons are torn down before GameApp and SceneMgr are recreated, so state
        // from an earlier run of this scene does not carry over.
        UserDB.Destory();
        GameDB.Destory();

        GameApp.Destory();

        CommonTools.ClearLastLevel();
        MemPlayerPrefs.instance.DeleteAll();
        NetworkManager.instance.ClearCookie();

        GameApp.Create();
        SceneMgr.instance.Create();

        if (null != this.localizedInit)
        {
            CommonTools.SafeSetActive(localizedInit.gameObject, true);
            // Waits for the localized splash to finish before loading config and showing the
            // title.
            yield return StartCoroutine(this.localizedInit.PlaySplash());
        }

        UserDB.instance.LoadGameConfig();
        
        BGMPlayer.PlayMusic();
        titlePanel.SetActive(true);
        // The title stays up for 1.7 seconds before the SDK manager is created and the network
        // checks begin.
        yield return new WaitForSeconds(1.7f);
        // ExternalSDKManager has to exist before _CheckLoginButtons asks it which plugins are
        // loaded.
        MonoSingleton<ExternalSDKManager>.UniqueInstance.Create();

        yield return StartCoroutine(this.CheckConnectionInfo());
    }

    IEnumerator CheckConnectionInfo()
    {
        // The file is a JSON object keyed by client version, for example {"1.2.0": {"serverUrl":
        // "...", "assetBundleUrl": "..."}}. Only the entry matching LaunchEnv.bundleInfo.version
        // is used, and each of its two fields is optional.
        using (var www = new WWW(AssetBundleManager.instance.baseUrl + "connectinfo.txt"))
        {
            yield return www;

            if(string.IsNullOrEmpty(www.error))
            {
                Dictionary<string, object> result = Json.Deserialize(www.text) as Dictionary<string, object>;
                string version = LaunchEnv.bundleInfo.version;

                // With no entry for this version, the URLs set by _ApplyLaunchEnv stay in effect.
                if(result.ContainsKey(version))
                {
                    Dictionary<string, object> conInfo = result[version] as Dictionary<string, object>;

                    if(conInfo.ContainsKey("serverUrl"))
                    {
                        string serverurl = (string)conInfo["serverUrl"];
                        NetworkManager.instance.ServerAddress = serverurl;
                    }

                    if(conInfo.ContainsKey("assetBundleUrl"))
                    {
                        string assetBundleUrl = (string)conInfo["assetBundleUrl"];
                        AssetBundleManager.instance.SetUrl(assetBundleUrl, LaunchEnv.profileName);
                    }
                }
            }
            else
            {
                // A failed download is only logged; the banner check still runs.
                CommonTools.Log(www.error);
            }
        }

        // Runs after connectinfo.txt whether or not that file could be read.
        yield return StartCoroutine(StartInspectionBannerCheck());
    }

    // * 인스펙션배너 체크
    IEnumerator StartInspectionBannerCheck()
    {
        // A download error, or a JSON body without "type", falls through to StartVersionCheck.
        using (var www = new WWW(AssetBundleManager.instance.baseUrl + "inspectionBanner.txt"))
        {
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                System.Collections.IDictionary result = Json.Deserialize(www.text) as System.Collections.IDictionary;

                if (result != null && result.Contains("type"))
                {
                    // Convert.ToInt32 accepts the number types the JSON parser yields, and the
                    // result is cast straight to the enum.
                    inspectionBannerType = (InspectionBannerType) System.Convert.ToInt32(result["type"]);

                    if (result.Contains("text"))
                    {
                        InspectionBannerText = System.Convert.ToString(result["text"]);
                    }

                    if (result.Contains("image"))
                    {
                        InspectionBannerImageURL = result["image"].ToString();
                    }

                    // The image path is relative to the asset bundle base URL.
                    if (InspectionBannerImageURL != string.Empty)
                    {
                        WWW imageWWW = new WWW(AssetBundleManager.instance.baseUrl + InspectionBannerImageURL);
                        yield return imageWWW;

                        // When the image download fails, innerImage is not created here and
                        // innerTexture stays as it was.
                        if (!string.IsNullOrEmpty(imageWWW.error))
                        {
                            yield return null;
                        }
                        else if (imageWWW.texture)
                        {
                            innerImage = Instantiate(Resources.Load("Prefabs/Etc/InspectionBannerImage")) as GameObject;
                            innerImage.GetComponent<UITexture>().mainTexture = imageWWW.texture;
                            innerTexture = imageWWW.texture;
                            // Resets the material's texture scale to one so that the whole banner
                            // texture is shown.
                            innerImage.GetComponent<UITexture>().material.mainTextureScale = Vector2.one;
                        }
                    }

                    // * 종료
                    if (inspectionBannerType == InspectionBannerType.QUIT)
                    {
                        // Input is unlocked so that the popup can be answered.
                        CommonTools.UnlockInputForNGUI();
                        // QUIT shows an OK popup whose button goes to CommonTools.OnExitPopup; the
                        // yield break below means the version check never runs.
                        UIPopup popup = CommonTools.MessageBox(InspectionBannerText,
                                                 UIPopupType.OK,
                                                 CommonTools.OnExitPopup,
                                                 null,
                                                 innerImage,
                                                 true);
                        // Puts the banner popup at z -400; the quit confirmation in
                        // OnExitOrPassPopup uses -500 so that it sits at a different depth from
                        // the banner.
                        popup.transform.localPosition = new Vector3(popup.transform.localPosition.x, popup.transform.localPosition.y, -400);

                        yield break;
                    }

                    // * 패스 게임 시작

                    if (inspectionBannerType == InspectionBannerType.PASS)
                    {
                        CommonTools.UnlockInputForNGUI();
                        // PASS asks yes or no; OnExitOrPassPopup treats yes as a request to quit
                        // and any other answer as continuing the game.
                        UIPopup popup = CommonTools.MessageBox(InspectionBannerText,
                                                 UIPopupType.YN,
                                                OnExitOrPassPopup,
                                                null,
                                                innerImage,
                                                 true);
                        popup.transform.localPosition = new Vector3(popup.transform.localPosition.x, popup.transform.localPosition.y, -400);

                        yield break;
                    }
                }
            }
        }

        // Reached when the banner file is missing or has no type, or when its type is NONE or an
        // unknown value.
        yield return StartCoroutine(StartVersionCheck());
    }

    /// <summary>
    /// Callback of the quit confirmation. CANCEL shows the PASS banner again, building a new image
    /// object from the stored texture; any other answer exits through OnExitPopup.
    /// </summary>
    void PassPopup(UIPopupState state)
    {
        if (state == UIPopupState.CANCEL)
        {
            if (innerTexture != null)
            {
                innerImage = Instantiate(Resources.Load("Prefabs/Etc/InspectionBannerImage")) as GameObject;

                innerImage.GetComponent<UITexture>().mainTexture = innerTexture;
                innerImage.GetComponent<UITexture>().material.mainTextureScale = Vector2.one;
            }

            UIPopup popup = CommonTools.MessageBox(InspectionBannerText,
                                     UIPopupType.YN,
                                    OnExitOrPassPopup,
                                    null,
                                    innerImage,
                                     true);
            popup.transform.localPosition = new Vector3(popup.transform.localPosition.x, popup.transform.localPosition.y, -400);
        }
        else
        {
            CommonTools.OnExitPopup(UIPopupState.SUBMIT);
        }
    }

    /// <summary>
    /// Banner answer SUBMIT opens a quit confirmation handled by PassPopup; any other answer
    /// resumes startup at StartVersionCheck.
    /// </summary>
    void OnExitOrPassPopup(UIPopupState state)
    {
        if (state == UIPopupState.SUBMIT)
        {
            UIPopup popup = CommonTools.MessageBox(Localization.instance.Get("COMMONTOOLS_QUITGAME"),
                                     UIPopupType.YN,
                                      PassPopup);
            popup.transform.localPosition = new Vector3(popup.transform.localPosition.x, popup.transform.localPosition.y, -500);
        }
        else
        {
            StartCoroutine(StartVersionCheck());
        }
    }

    /// <summary>
    /// Single entry into patching, used by the version check, by the skipped optional update and by
    /// the asset bundle reset.
    /// </summary>
    void OnFinishVersionCheck()
    {
        StartCoroutine(StartPatchSystem());
    }

    /// <summary>
    /// Asks before wiping cached bundles; the answer is handled in OnResetAssetBundle.
    /// </summary>
    void ReloadAssetbundle()
    {
        CommonTools.MessageBox(Localization.instance.Get("ASSETBUNDLE_RESET_POPUP"),
                                UIPopupType.YN,
                                OnResetAssetBundle);
    }

    /// <summary>
    /// SUBMIT clears the bundle cache and every PlayerPrefsWrapper key, so the agreement flag,
    /// frame rate and saved name all go too. It also resets the load state of patchedCount, GameDB
    /// and EffectManager, then runs patching again.
    /// </summary>
    void OnResetAssetBundle(UIPopupState state)
    {
        if (state == UIPopupState.SUBMIT)
        {
            AssetBundleManager.instance.CleanCache();
            PlayerPrefsWrapper.DeleteAll();
            loginPanel.gameObject.SetActive(false);
            patchedCount = 0;
            GameDB.instance.ResetLoad();
            EffectManager.Inst.ResetLoad();
            OnFinishVersionCheck();
        }
    }

    // *========================================================== * Patch
    IEnumerator StartPatchSystem()
    {
        // A local copy of the bundle list, so the loop below does not walk AssetBundleManager's
        // own dictionary while downloads run.
        Dictionary<string, AssetBundleContainer> needToDownload = new Dictionary<string, AssetBundleContainer>();
        needToDownload.Clear();

        patchPanel.gameObject.SetActive(true);
        messageLabel.text = string.Format(Localization.instance.Get("PATCH_CHECK_PROGRESS"));

        // The manager is cleared first so that RequestAssetBundleList fills AssetBundles from
        // scratch.
        AssetBundleManager.instance.Clear();
        yield return StartCoroutine(AssetBundleManager.instance.RequestAssetBundleList());

        foreach (var ab in AssetBundleManager.instance.AssetBundles)
        {
            needToDownload.Add(ab.Key, ab.Value);
        }

        totalPatchCount = needToDownload.Count;
     
        CommonTools.Log("Patch System: begin patch count = " + totalPatchCount);

        string errorBundleName = string.Empty;

        // With nothing to download, the progress widgets stay hidden and the flow goes straight to
        // the GameDB load.
        if (totalPatchCount > 0)
        {
            dataWarningLabel.gameObject.SetActive(true);
            patchProgressBar.gameObject.SetActive(true);
            // The label shows patchedCount + 1, so the first download reads as 1 of
            // totalPatchCount.
            messageLabel.text = string.Format(Localization.instance.Get("PATCH_DOWNLOAD_PROGRESS"), patchedCount + 1, totalPatchCount);

            foreach (var ab in needToDownload)
            {
                // Bundles download one at a time. After each one downloadFailed is checked, and
                // the first failure records that bundle's name and stops the loop.
                yield return StartCoroutine(AssetBundleManager.instance.DownLoadAssetBundle(ab.Key, OnAssetBundleDownloadProgress));
                if (AssetBundleManager.instance.downloadFailed)
                {
                    errorBundleName = ab.Key;
                    break;
                }

                patchedCount++;
                // The progress callback only moves the slider for values strictly between 0 and 1,
                // so it is set to full here once a bundle finishes.
                patchProgressBar.sliderValue = 1f;
                messageLabel.text = string.Format(Localization.instance.Get("PATCH_DOWNLOAD_PROGRESS"), patchedCount + 1, totalPatchCount);
            }
            patchProgressLabel.text = string.Empty;
        }
        else
        {
            messageLabel.text = string.Empty;
        }

        // The success path loads GameDB, waits 0.7 seconds, loads the asset string table, hides
        // the patch panel and shows the title logo.
        if (!AssetBundleManager.instance.downloadFailed)
        {
            yield return StartCoroutine(GameDB.instance.LoadGameDB(gameObject));

            yield return new WaitForSeconds(0.7f);

            Localization.instance.LoadAssetStringTable();
            patchPanel.gameObject.SetActive(false);
            if (null != titleLogo)
            {
                titleLogo.SetActive(true);
            }

            OnFinishPatchSystem();
        }
        else
        {
            patchPanel.gameObject.SetActive(false);

            // The failure message names the failed bundle on a second line, and its OK button
            // exits the game.
            string message = Localization.instance.Get("PATCH_DOWNLOAD_FAILED");
            message += "\n" + errorBundleName;

            CommonTools.MessageBox(message,
                                UIPopupType.OK,
                                CommonTools.OnExitPopup);
        }
    }


    //! * GameDB
    public void OnGameDBLoadingProgress(float percent)
    {
        // Relabels the patch panel for GameDB loading and hides the data warning; for example,
        // percent 0.456 rounds to "46 %".
        messageLabel.text = Localization.instance.Get("GAMEDB_PROGRESS");
        patchProgressBar.sliderValue = percent;
        patchProgressLabel.text = string.Format("{0} %", (int)Math.Round(percent * (float)100));
        dataWarningLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// version.txt must contain cur_version and acc_min_version, and may contain market. Each
    /// version string goes through CommonTools.ToVersionCode, where -1 marks a string that could
    /// not be parsed.
    /// </summary>
    IEnumerator StartVersionCheck()
    {
        using (var www = new WWW(AssetBundleManager.instance.baseUrl + "version.txt"))
        {
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                // The OK button calls VersionCheck_NetworkError, which starts this check again, so
                // it repeats until the download succeeds.
                ClickDelegate onOK = VersionCheck_NetworkError;
                CommonTools.MessageBox(Localization.instance.Get("NETWORKMNG_MSG01"), UIPopupType.OK, onOK);
                CommonTools.LogError("WWW download: " + www.error);
            }
            else
            {
                IDictionary result = Json.Deserialize(www.text) as IDictionary;
                if (result.Contains("cur_version") && result.Contains("acc_min_version"))
                {
                    int clientVer = LaunchEnv.bundleInfo.versionCode;
                    int server_CurVer = CommonTools.ToVersionCode(result["cur_version"] as string);
                    int server_MinVer = CommonTools.ToVersionCode(result["acc_min_version"] as string);

                    if (result.Contains("market"))
                    {
                        // The market value is stored on LaunchEnv, and is cleared when missing so
                        // that no earlier value remains.
                        LaunchEnv.marketurl = result["market"] as string;
                    }
                    else
                    {
                        LaunchEnv.marketurl = string.Empty;
                    }

                    if ((server_CurVer == -1) ||
                        (server_MinVer == -1))
                    {
                        ClickDelegate onOK = VersionCheck_Invalid;
                        CommonTools.MessageBox(Localization.instance.Get("CLIENT_VERSION_INVALID"), UIPopupType.OK, onOK);
                        yield break;
                    }

                    // For example, with client 105, cur 110 and min 100 the player may choose to
                    // update; with min 106 the update is forced; with client 110 or above patching
                    // starts at once.
                    if (clientVer < server_CurVer)
                    {
                        if (clientVer >= server_MinVer)
                        {
                            // A yes or no prompt handled by VersionCheck_PlayableUpdate: CANCEL
                            // continues to patching, and any other answer opens the market.
                            CommonTools.MessageBox(Localization.instance.Get("CLIENT_VERSION_PLAYABLE_UPDATE"), UIPopupType.YN,  VersionCheck_PlayableUpdate);
                        }
                        else
                        {
                            ClickDelegate onOK = VersionCheck_NeedUpdate;
                            CommonTools.MessageBox(Localization.instance.Get("CLIENT_VERSION_NEED_UPDATE"), UIPopupType.OK,  onOK);
                        }
                    }
                    else
                    {
                        OnFinishVersionCheck();
                    }
                }
                else
                {
                    // A file without both version keys is treated like an unparsable version.
                    ClickDelegate onOK = VersionCheck_Invalid;
                    CommonTools.MessageBox(Localization.instance.Get("CLIENT_VERSION_INVALID"), UIPopupType.OK, onOK);
                }
            }
        }
    }

    void VersionCheck_NetworkError(UIPopupState s)
    {
        StartCoroutine(StartVersionCheck());
    }

    void VersionCheck_Invalid(UIPopupState s)
    {
        LaunchEnv.GoMarket();
    }

    void VersionCheck_NeedUpdate(UIPopupState s)
    {
        LaunchEnv.GoMarket();
    }

    /// <summary>
    /// CANCEL means play without updating; any other state opens the market.
    /// </summary>
    void VersionCheck_PlayableUpdate(UIPopupState s)
    {
        if (s == UIPopupState.CANCEL)
            OnFinishVersionCheck();
        else
            LaunchEnv.GoMarket();
    }

    /// <summary>
    /// Called with download progress p between 0 and 1 for the current bundle.
    /// </summary>
    void OnAssetBundleDownloadProgress(float p)
    {
        UILabel progressLabel = patchPanel.transform.FindChild("ProgressBar/LabelGauge").GetComponent<UILabel>();
        UISlider progressBar = patchPanel.transform.FindChild("ProgressBar").GetComponent<UISlider>();

        int percent = (int) Math.Round(p * (float) 100);

        // The label keeps its previous text while the rounded percent is 0, for example when p is
        // 0.004.
        if (percent > 0) {
            progressLabel.text = String.Format("{0} %", percent );
        }

        if (p > 0 && p < 1)
        {
            progressBar.sliderValue = p;
        }
    }

    /// <summary>
    /// FFMobileInterface is initialised only after patching succeeds, before the agreement check.
    /// </summary>
    void OnFinishPatchSystem()
    {
        MonoSingleton<FFMobileInterface>.UniqueInstance.Init();
        CheckAgreeProvision();
    }

    #region * 개인정보 제공동의
    void CheckAgreeProvision()
    {
                 // Debug builds, and installs that already stored AgreeProvision, skip the panel
                 // and go straight on to certification.
                 if (Debug.isDebugBuild == true                     ||
             PlayerPrefsWrapper.GetInt("AgreeProvision", 0) != 0)
         {
             OnCheckAgreeProvision();
             return;
         }
        
        AgreeProvisionPanel agreeProvisionPanel = objAgreeProvisionPanel.GetComponent<AgreeProvisionPanel>();
        if(agreeProvisionPanel != null)
        {
            loginPanel.gameObject.SetActive(false);

            agreeProvisionPanel.InitAgreeProvisionCheckBox();
            agreeProvisionPanel.OnActiveAgreeProvision(true);
            // The panel calls OnCheckAgreeProvision back when the player agrees.
            agreeProvisionPanel.Activate(OnCheckAgreeProvision, defaultAccountCertType);
        }
    }

    /// <summary>
    /// Also runs on the skip path, where the flag may already be set. Writing 1 once makes
    /// CheckAgreeProvision skip the panel on every later launch.
    /// </summary>
    void OnCheckAgreeProvision()
    {
        // * 첫 인증 동의 (개인정보) 완료
        if (PlayerPrefsWrapper.GetInt("AgreeProvision", 0) == 0)
        {        
            PlayerPrefsWrapper.SetInt("AgreeProvision", 1);        // 첫 인증
            PlayerPrefsWrapper.Save();
        }

        // The panel object is hidden even on the skip path, where it was never shown.
        objAgreeProvisionPanel.SetActive(false);


        // * 인증 프로세스
        TryAutoCertify();
    }
    #endregion


    // * 최초 인증시도
    #region * 최초 인증
    void TryAutoCertify()
    {
        // Input stays locked while the certifier restores its stored preference; OnTryAutoCertify
        // unlocks it.
        CommonTools.LockInputForNGUI();
        Singleton<AccountCertifier>.instance.RunWithPrefernce(OnTryAutoCertify);
    }

    void OnTryAutoCertify()
    {
        CommonTools.UnlockInputForNGUI();

        // A certified account gets the auto-login panel wired to OnLoginClick; otherwise Certify
        // shows the live panel wired to OnLoginByDefaultClick.
        if (Singleton<AccountCertifier>.instance.isCertified == true)       // 인증된 계정이면
            WaitForUserInput();     // 사용자의 로그인 입력
        else
               Certify();
    }

    // 로그인만 진행
    void WaitForUserInput()
    {
        loginButtonMsg.functionName = "OnLoginClick";

        loginPanel.gameObject.SetActive(true);
        this.liveAutoLoginPanel.SetActive(true);
        this.liveLoginPanel.SetActive(false);

        // Button visibility is checked after the panels are switched, so every button's state
        // matches the plugins loaded now.
        _CheckLoginButtons();
    }

    void Certify()
    {
        loginButtonMsg.functionName = "OnLoginByDefaultClick";
        loginPanel.gameObject.SetActive(true);
        this.liveAutoLoginPanel.SetActive(false);
        this.liveLoginPanel.SetActive(true);
        _CheckLoginButtons();

        // Fills the name input with the last name that OnLoginByUserNameClick saved.
        string preloginedName = PlayerPrefsWrapper.GetString("PRELOGINED_CHARACTERNAME", string.Empty); // 사용계정 ID
        this.characterName.text = preloginedName;
    }
    void OnCertify(bool success)
    {
        loginPanel.gameObject.SetActive(true);
    }
    #endregion

    // ⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙⊙
    #region * 버튼 on/off
    /// <summary>
    /// 인증(로그인)버튼의 on/Off
    /// </summary>
    void _CheckLoginButtons()
    {
        // Transform.Find returns null for a missing child, and CheckPluginButton skips nulls, so a
        // panel without that button is harmless.
        CheckPluginButton("LJSDK",          // sdk on/off label
                    this.testLoginPanel.transform.Find("LoginByLjsdk"),
                    this.liveLoginPanel.transform.Find("4_LoginByLjsdk"));

        Transform test = testLoginPanel.transform.Find("LoginByFacebookButton");
        Transform login1 = this.liveLoginPanel.transform.Find("2_LoginByFacebookButton");
        Transform autoLogin= this.liveAutoLoginPanel.transform.Find("2_LoginByFacebookButton");
        CheckPluginButton("facebook", test,        // 페이스북 sdk on/off label
                    login1,
                    autoLogin);
    }

    // pluginName이 있으면 버튼 활성화.
    static void CheckPluginButton(string pluginName, params Transform[] xforms)
    {
        // One lookup sets the same active state on every button given.
        bool definedPlugin = MonoSingleton<ExternalSDKManager>.UniqueInstance.isPluginLoaded(pluginName);

        for (int i = 0; i < xforms.Length; i++)
        {
            if (xforms[i] == null)
                continue;

            xforms[i].gameObject.SetActive(definedPlugin);
        }
    }
    #endregion

    // ⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬⌬
    #region * SDK 인증 (카카오, GAME CENTER 등등등)
    void StartCertification_Kakao()
    {
        KakaoManager.instance.Login(OnFinishCertification_Kakao);
    }

    /// <summary>
    /// Unlocks input, hides the agreement panel, requests both Kakao tokens and then shows the
    /// login panel.
    /// </summary>
    void OnFinishCertification_Kakao()
    {
        CommonTools.UnlockInputForNGUI();
        objAgreeProvisionPanel.SetActive(false);

        KakaoManager.instance.GetAccessToken();
        KakaoManager.instance.GetRefreshToken();

        loginPanel.gameObject.SetActive(true);
    }
    #endregion


    // * 로그인
    #region * 로그인
    void OnLoginClick()
    {
        // Callback of every certifier Run call and of the name login. Those callers locked input,
        // so it is unlocked here before the result is checked.
        CommonTools.UnlockInputForNGUI();
        // * 계정 인증 실패
        if (Singleton<AccountCertifier>.instance.isCertified == false)
        {
            if (Debug.isDebugBuild)
            {
                // Debug builds log which certification type failed, or that none was set.
                string msg = (Singleton<AccountCertifier>.instance.accountCertType == AccountCertificationType.None) ? "인증방법이 지정되지 않았습니다." : Singleton<AccountCertifier>.instance.accountCertType + " 인증에 실패하였습니다.";
                CommonTools.Log(msg);
            }

            // No error popup is shown when the player declined the certification.
            if (Singleton<AccountCertifier>.instance.lastError != AccountCertifyError.DecliendByUser)
                CommonTools.MessageBox(Localization.Localize("CERTIFICATION_ERROR_MSG"));      // 인증에 실패했습니다.

            return;
        }

        CommonTools.LockInputForNGUI();
        // Input is locked again until the cookie seed request finishes and calls LazyLogin.
        StartCoroutine(NetworkManager.instance.RequestXignCookieEncSeed(LazyLogin));
    }

    public void LazyLogin()
    {
        // The kakao type first runs LoginBribevelPlus with OnLogin as its continuation; every
        // other type calls OnLogin directly.
        loginWait.SetActive(true);
        loginWaitText.GetComponent<UILabel>().text = Localization.instance.Get("TRYTO_LOGIN");

        AccountCertificationType certType = Singleton<AccountCertifier>.instance.accountCertType;
        switch (certType)
        {
            case AccountCertificationType.kakao:
                this.LoginBribevelPlus(OnLogin);
                break;
            default:
                OnLogin();
                break;
        }
    }

    void OnLogin()
    {
        CommonTools.UnlockInputForNGUI();
        

        AccountCertifier certifier = Singleton<AccountCertifier>.instance;
        AccountCertificationType accountCertType = certifier.accountCertType;
        string accountId = certifier.AccountId;
        string accessToken = certifier.AccessToken;

        CommonTools.LockInputForNGUI();

        // Sends the credentials that fit each type: kakaoId for kakao, account, device, model and
        // advertising ids for DeviceId, id and token for facebook, type number and sub-parameter
        // for Ljsdk, and the typed name for every other type. Each request reports to
        // OnGetGsnResult.
        switch (accountCertType)
        {
            case AccountCertificationType.kakao:         // 카카오계정
                StartCoroutine(NetworkManager.instance.RequestGsnByKakaoId(UserDB.instance.kakaoId,
                    OnGetGsnResult
                    ));
                break;
            case AccountCertificationType.DeviceId:       // 기기식별자
                string deviceid = UserDB.instance.androidNewDeviceid;
                string mobileModel = SystemInfo.deviceModel;
                string adid = FFMobileManager.UniqueInstance.GetAdvertisingID();
                StartCoroutine(NetworkManager.instance.RequestGsnByDeviceId(accountId, deviceid, mobileModel, adid,
                                                                            OnGetGsnResult));
                break;
            case AccountCertificationType.facebook:     //페이스북
                StartCoroutine(NetworkManager.instance.RequestGsnByFacebookId(accountId, accessToken,
                    OnGetGsnResult
                    ));
                break;
            case AccountCertificationType.Ljsdk:
               
            StartCoroutine(NetworkManager.instance.RequestGsnByAccount((int)accountCertType,
                                                                        Singleton<AccountCertifier>.instance.AccountSubParam,
                                                                        Singleton<AccountCertifier>.instance.AccountId,
                                                                        Singleton<AccountCertifier>.instance.AccessToken,
                                                                   OnGetGsnResult));
                break;
            default:
                StartCoroutine(NetworkManager.instance.RequestGsnByName(characterName.text,
                    OnGetGsnResult
                    ));
                break;
        }
    }

    /// <summary>
    /// On error the wait panel is hidden, and a certified account is reset with Certify as the
    /// callback, which shows the live login panel again.
    /// </summary>
    void OnGetGsnResult(Dictionary<string, object> result, string error)
    {
        CommonTools.UnlockInputForNGUI();

        if (!string.IsNullOrEmpty(error))
        {
            loginWait.SetActive(false);

            // * 초기화
            if (Singleton<AccountCertifier>.instance.isCertified)
                Singleton<AccountCertifier>.instance.ResetAll(Certify);

            return;
        }

        CommonTools.LockInputForNGUI();
        // Convert.ToInt64 takes whatever number type the parsed reply holds for GSN.
        UserDB.instance.gsn = Convert.ToInt64(result["GSN"]);

        ProcessLogin();
    }

    /// <summary>
    /// Same error handling as OnGetGsnResult. A reply in which any value is "OFF" or "PASS"
    /// continues the login; otherwise the banner popup is shown and its OK button exits.
    /// </summary>
    void InspectionBannerCheckResult(Dictionary<string, object> result, string error)
    {
        CommonTools.UnlockInputForNGUI();

        if (!string.IsNullOrEmpty(error))
        {
            loginWait.SetActive(false);

            // * 초기화
            if (Singleton<AccountCertifier>.instance.isCertified)
                Singleton<AccountCertifier>.instance.ResetAll(Certify);

            return;
        }

        // * 업데이트 짧은시간에 패스
        if(result != null)
        { 
            // ContainsValue looks at the dictionary's values, not its keys.
            if (result.ContainsValue("OFF") || result.ContainsValue("PASS"))
            {
                ProcessLogin();
                return;
            }
        }

        UIPopup popup = CommonTools.MessageBox(InspectionBannerText,
                                 UIPopupType.OK,
                                 CommonTools.OnExitPopup,
                                 null,
                                 innerImage,
                                 true);
        popup.transform.localPosition = new Vector3(popup.transform.localPosition.x, popup.transform.localPosition.y, -400);
    }

    void ProcessLogin()
    {
        // A negative gsn shows an error whose OK button leads to OnUnRegisterPopup; the preference
        // is not saved in that case.
        if (UserDB.instance.gsn < 0) //계정 탈퇴 한 경우
        {
            CommonTools.UnlockInputForNGUI();
            CommonTools.MessageBox(Localization.instance.Get("GAMEERR_057"), //아이디가 잘못되었습니다.
                 UIPopupType.OK,
                 OnUnRegisterPopup);
            return;
        }

        // 인증계정 정보를 저장합니다.
        Singleton<AccountCertifier>.instance.SavePerference();

        // gsn 0 goes to the CreateUser scene; a positive gsn asks the server for the tutorial
        // state.
        if (UserDB.instance.gsn == 0)
            CommonTools.LoadLevel("CreateUser", true, false, false);
        else
            this.CheckTutorial();

    }

    #endregion

    #region * 계정생성
    void OnCreateUserClick()
    {
        CommonTools.LoadLevel("CreateUser", true, false, false);
    }
    #endregion

    #region * 로그인/로그아웃
    /// <summary>
    /// Each OnLoginBy*Click locks input and runs certification with OnLoginClick as the callback,
    /// and OnLoginClick unlocks input again.
    /// </summary>
    void OnLoginByFacebookClick()
    {
        CommonTools.LockInputForNGUI();
        Singleton<AccountCertifier>.instance.Run(AccountCertificationType.facebook, OnLoginClick);
    }

    /// <summary>
    /// Certification by name runs synchronously. The name is saved so that Certify can fill it in
    /// next time, and OnLoginClick is then called directly.
    /// </summary>
    void OnLoginByUserNameClick()
    {
        CommonTools.LockInputForNGUI();

        string inputedUsername = characterName.text;
        Singleton<AccountCertifier>.instance.RunByName_Sync(inputedUsername);

        PlayerPrefsWrapper.SetString("PRELOGINED_CHARACTERNAME", inputedUsername);      // 자동 입력을 위해
        PlayerPrefsWrapper.Save();

        OnLoginClick();
    }

    void OnLoginByUserGSNClick()
    {
        
    }

    void OnLoginByLjsdkClick()
    {
        CommonTools.LockInputForNGUI();
        Singleton<AccountCertifier>.instance.Run(AccountCertificationType.Ljsdk, OnLoginClick);
    }

    void OnLoginByDeviceIdClick()
    {
        CommonTools.LockInputForNGUI();
        Singleton<AccountCertifier>.instance.Run(AccountCertificationType.DeviceId, OnLoginClick);
    }

    void OnAccountSuccessionButtonClick()
    {
        CommonTools.Log("OnAccountSuccessionButton");
        // call AccountSuccession UI.
        var ui = AccountSuccessionPopupUI.Show();
        // Once succession completes, the agreement check runs again, which restarts certification
        // from the top.
        ui.onSuccessionCompleteHandler = this.CheckAgreeProvision;
    }

    void OnLoginByDefaultClick()            // "게스트로그인"버튼. 계정ID가 있으면 로그인, 없으면 인증진행
    {
        // Types with no case below, such as kakao and None, do nothing on an uncertified click.
        if (Singleton<AccountCertifier>.instance.isCertified)
        {
            CommonTools.LockInputForNGUI();
            OnLoginClick();
        }
        else
        {
            switch (defaultAccountCertType)
            {
                case AccountCertificationType.facebook:
                    OnLoginByFacebookClick();
                    break;
                case AccountCertificationType.DeviceId:
                    OnLoginByDeviceIdClick();
                    break;
                case AccountCertificationType.ByName:
                    OnLoginByUserNameClick();
                    break;
                case AccountCertificationType.Ljsdk:
                    OnLoginByLjsdkClick();
                    break;
                default:
                    break;
            }
        }
    }
    #endregion


    #region * 계정 탈퇴
    /// <summary>
    /// Only SUBMIT starts unregistering the account.
    /// </summary>
    void OnUnRegisterPopup(UIPopupState state)
    {
        if (state == UIPopupState.SUBMIT)
        {
            KakaoManager.instance.UnRegister(OnUnRegisterResult);
        }
    }

    void OnUnRegisterResult(string msg)
    {
        // An empty message means unregistering succeeded and the scene is relaunched; any other
        // message is logged and shown.
        if (string.IsNullOrEmpty(msg))
        {
            RelaunchScene.Go();
        }
        else
        {
            CommonTools.Log(string.Format("[Init::탈퇴하기] start. msg[{0}]", msg));
            CommonTools.MessageBox(msg,
                                UIPopupType.OK);
        }
    }
    #endregion

    /// <summary>
    /// Logs the effectuate result and the transaction id from the reply, and returns early on
    /// error.
    /// </summary>
    void OnEffectuateAndroid(Dictionary<string, object> result, string error)
    {
        CommonTools.Log("[HR][PurchaseManager::OnEffectuateAndroid] recv !!!!!");
        if (!string.IsNullOrEmpty(error))
            return;

        string effectuateResult = System.Convert.ToString(result["effectuateResult"]);
        string transactionId    = System.Convert.ToString(result["transactionId"]);

        CommonTools.Log("[HR][PurchaseManager::OnEffectuateAndroid] effectuateResult:" + effectuateResult);
        CommonTools.Log("[HR][PurchaseManager::OnEffectuateAndroid] transactionId:" + transactionId);
    }

    #region * 게임시작
    /// <summary>
    /// Runs the BribevelPlus login first and loads the CreateUser scene from its continuation.
    /// </summary>
    void CreateUser()
    {
        LoginBribevelPlus(OnCreateUser);
    }

    void OnCreateUser()
    {
        CommonTools.LoadLevel("CreateUser", true, false, false);
    }

    void CheckTutorial()
    {
        StartCoroutine(NetworkManager.instance.RequestGetTutorial(UserDB.instance.gsn, OnTutorialResult));
    }

    void OnTutorialResult(Dictionary<string, object> result, string error)
    {
        // An error or a missing TUTORIAL key unlocks input, hides the login wait panel and
        // returns.
        if (!string.IsNullOrEmpty(error) || !result.ContainsKey("TUTORIAL"))
        {
            CommonTools.UnlockInputForNGUI();
            loginWait.SetActive(false);
            return;
        }

        // Input stays locked while the next scene loads.
        CommonTools.LockInputForNGUI();

        // 0 loads CreateUser, 1 sends an event and loads Intro, 2 loads SelectCharacter; any other
        // value instantiates loginPrefab.
        int TUTORIAL = Convert.ToInt32(result["TUTORIAL"]);
        switch (TUTORIAL)
        {
            case 0:
                CommonTools.LoadLevel("CreateUser", false, true, false);
                break;
            case 1:         // 튜토리얼 1 부터
                MonoSingleton<ExternalSDKManager>.UniqueInstance.sendTapjoyEvent("Player", "Difference Patch", 1);
                CommonTools.LoadLevel("Intro", false, true, false);
                break;
            case 2:         // 튜토리얼 끝났을 때
                CommonTools.LoadLevel("SelectCharacter", false, true, false);
                break;
            default:
                Instantiate(loginPrefab);
                break;
        }
    }
    #endregion

    // * ---------------------------------------------------------------------- BribevelPlus
    #region * 팽플
    void LoginBribevelPlus(LoginTypeHandler OnHandler)
    {
        // loginHandler is stored so that a retry, or the promotion banner closing, can call the
        // same continuation.
        CommonTools.LockInputForNGUI();
        CommonTools.Log("LoginBribevelPlus");

        loginHandler = OnHandler;
        BribevelPlusManager.instance.Login(UserDB.instance.kakaoId,
                                        OnLoginBribevelPlus);
    }

    void OnLoginBribevelPlus(BribevelPlusManager.Error error, System.Collections.IDictionary msgNode)
    {
        // On error input is unlocked and OnLoginBribevelPlusFail picks the popup.
        if (error != BribevelPlusManager.Error.None)
        {
            CommonTools.UnlockInputForNGUI();
            OnLoginBribevelPlusFail(msgNode);
            return;
        }

        // Expects a reply like {"value":{"access_token":"...","member":{"member_id":12}}}; a
        // missing node gives an empty token or a member id of 0.
        System.Collections.IDictionary valueNode = (msgNode == null) ? null : (msgNode["value"] as System.Collections.IDictionary);
        string accessToken = (valueNode == null) ? string.Empty : (valueNode["access_token"] as string);
        System.Collections.IDictionary memberNode = (valueNode == null) ? null : (valueNode["member"] as System.Collections.IDictionary);
        int memberId = (memberNode == null) ? 0 : System.Convert.ToInt32(memberNode["member_id"]);

        if (string.IsNullOrEmpty(accessToken))
        {
            return;
        }

        UserDB.instance.pmangplusAccessToken = accessToken;
        UserDB.instance.pmangplusId = memberId;

        // The continuation runs only after the promotion banner closes, in
        // OnClosePromotionBannder.
        BribevelPlusManager.instance.OpenPromotionBanner(string.Empty, OnClosePromotionBannder);
    }

    void OnLoginBribevelPlusFail(System.Collections.IDictionary msgNode)
    {
        int errorCode = System.Convert.ToInt32(msgNode["response_code"]);
        CommonTools.Log("[OnLongInBribevelPlusFail] error code : " + errorCode);
        // Codes 100 and 200 offer a yes or no retry through OnRetryLoginBribevelPlus; other codes
        // show an OK-only message.
        if (errorCode == 100 ||
            errorCode == 200)
        {
            CommonTools.MessageBox(Localization.instance.Get("INIT_NETERROR01"),
                                    UIPopupType.YN,
                                    OnRetryLoginBribevelPlus);
        }
        else
        {
            CommonTools.MessageBox(Localization.instance.Get("INIT_NETERROR02"),
                                    UIPopupType.OK);
        }
    }

    void OnRetryLoginBribevelPlus(UIPopupState state)
    {
        if (state == UIPopupState.SUBMIT)
        {
            LoginBribevelPlus(loginHandler);
        }
    }

    void OnClosePromotionBannder(BribevelPlusManager.Error error, System.Collections.IDictionary msgNode)
    {
        System.Collections.IDictionary valueNode = (msgNode == null) ? null : (msgNode["value"] as System.Collections.IDictionary);
        var viewKind = (valueNode == null) ? null : valueNode["view_kind"];
        // A view_kind of 2 quits the app; anything else, including a missing value, calls the
        // stored loginHandler.
        if (viewKind != null &&
            System.Convert.ToInt32(viewKind) == 2)
        {
            CommonTools.Log("[OnClosePromotionBannder] Application.Quit");
            GameApp.UniqueInstance.Quit();
        }
        else
        {
            CommonTools.Log("[OnClosePromotionBannder] Login~~~~~");
            loginHandler();
        }
    }
    #endregion

    #region * Launch 
    void _ApplyLaunchEnv()
    {
        // These profile URLs come from LaunchEnv.Load in Awake and may later be replaced by
        // CheckConnectionInfo.
        AssetBundleManager.instance.SetUrl(LaunchEnv.profile.assetBundleUrl, LaunchEnv.profileName);
        NetworkManager.instance.ServerAddress = LaunchEnv.profile.serverUrl;

        // The prefab path is the profile's localized resource folder plus "/LocalizedInit". When
        // no prefab exists, localizedInit stays null, and the splash and logo are skipped.
        string localizedPath = LaunchEnv.localizedResourcePath + "/LocalizedInit";
        GameObject launchPrefab = Resources.Load(localizedPath) as GameObject;
        if (null == launchPrefab)
        {
            return;
        }

        // The localized object is added under titlePanel's parent, so it sits beside the title
        // panel.
        GameObject launchObj = NGUITools.AddChild(this.titlePanel.transform.parent.gameObject, launchPrefab);
        if (null == launchObj)
        {
            return;
        }

        this.localizedInit = launchObj.GetComponent<LocalizedInitBase>();
        if (null != this.localizedInit)
        {
            this.titleLogo = CommonTools.AddChild(this.titlePanel, this.localizedInit.Logo, false);
            // The logo sits at a fixed local position of (569, 320) and stays hidden until
            // patching finishes.
            this.titleLogo.transform.localPosition = new Vector3(569, 320, 0);
            this.titleLogo.SetActive(false);
        }
    }

    #endregion

    #region * ContextMenu in Inspector
    /// <summary>
    /// Inspector context menu that clears the stored auto-login preference.
    /// </summary>
    [ContextMenu("자동로그인정보 삭제")]
    void _DeleteAutoLoginInfo()
    {
        AccountCertifier.ResetPreference();
    }
    #endregion
}
