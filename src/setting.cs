using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using OpenRecJson;
using System.Xml.Serialization;

#if UNITY_ANDROID
#endif

public class Setting : MonoBehaviour {
	
	public delegate void CloseDelegate();
	public UICheckbox checkMusicEnable;
	public UICheckbox checkSoundEnable;
	public UISlider soundVolume;
	public UISlider musicVolume;
	public UICheckbox checkPush;
	public UICheckbox checkReceiveKakao;
	public UICheckbox checkPushFriendGift;
	public UICheckbox checkPushFreeApRecovery;
	public UICheckbox checkPushAp;
	public UICheckbox checkPushTaxCrystal;
	public UICheckbox checkPushTaxGold;
	public UICheckbox checkPushPvpShield;
	public UICheckbox checkPushPvpSuccessDefense;
	public UICheckbox checkPushPvpFailDefense;
	public UICheckbox checkPushTaxSummonStone;
	public UILabel gameVersion;
	public UILabel kakaoNumber;
	public UICheckbox controlTypeA;
	public UICheckbox controlTypeB;
	public UICheckbox frameRate30;
	public UICheckbox frameRate45;
	public UICheckbox frameRate60;
	public UILabel totalCrystal;
	public UILabel purchaseCrystal;
	public UIImageButton bindFacebookIdButton;
	public UIImageButton registerPasswordButton;
	public UILabel uuidLabel;
	

	private const string configfilename = "config.xml";
	
	private bool needsave;
	public CloseDelegate closeDelegate;
	public UISprite passwordAlarm;
	private int prevSetting;
	
	[SerializeField]
	Collider gameVersionCollider;
	[SerializeField]
	LaunchConfig launchConfig;

    public UIGrid uiTabButtonGrid;
    public GameObject accountPage;
    public GameObject gameSettingPage;
	public GameObject playMoviePage;
	public WebViewBanner extraWebviewPage;
	public GameObject paymentLawBtn;
	public GameObject paymentLawDesc;
    public UIGridMod uiHelpButtonGrid;
	public GameObject homepage_btn;
	public GameObject faq_btn;
	public GameObject join_law_btn;
	public GameObject privacy_btn;
	public UICheckbox checkRecord;
	public UICheckbox checkRecordMe;
	public UICheckbox checkNotRecord;
    
    void OnEnable()
	{
		UIPopupTracker.OnAddPopup(gameObject);
	}

	void OnDisable()
	{
		UIPopupTracker.OnExitPopup(gameObject);
	}

	
	
	void Start(){
        soundVolume.sliderValue = UserDB.instance.soundVol;
        musicVolume.sliderValue = UserDB.instance.musicVol;

        checkReceiveKakao.isChecked = UserDB.instance.isReceiveKakao;
        kakaoNumber.text = UserDB.instance.kakaoId;

        checkMusicEnable.isChecked = UserDB.instance.musicEnable;
        checkSoundEnable.isChecked = UserDB.instance.soundEnable;
        checkPushFreeApRecovery.isChecked = UserDB.instance.pushOption.freeApRecovery;
        checkPushAp.isChecked = UserDB.instance.pushOption.ap;
        checkPushTaxCrystal.isChecked = UserDB.instance.pushOption.taxCrystal;
        checkPushTaxGold.isChecked = UserDB.instance.pushOption.taxGold;
        checkPushPvpShield.isChecked = UserDB.instance.pushOption.pvpShield;
		checkPushTaxSummonStone.isChecked = UserDB.instance.pushOption.taxSummonStone;

        prevSetting = UserDB.instance.GetOnlinePushValue();
		checkPush.isChecked = UserDB.instance.pushEnable;     
        checkPushPvpSuccessDefense.isChecked = UserDB.instance.pushOption.pvpSuccessDefense;
        checkPushPvpFailDefense.isChecked = UserDB.instance.pushOption.pvpFailDefense;
        checkPushFriendGift.isChecked = UserDB.instance.pushOption.friendGift;

		checkPush.onStateChange = OnPush;
        checkPushPvpSuccessDefense.onStateChange = OnPushPvpSuccessDefense; 
        checkPushPvpFailDefense.onStateChange = OnPushPvpFailDefense; 	
        checkPushFriendGift.onStateChange = OnPushFriendGift;

		checkRecord.isChecked = UserDB.instance.recordControlType == RecordContolType.Record;
		checkRecordMe.isChecked = UserDB.instance.recordControlType == RecordContolType.Record_Me;
		checkNotRecord.isChecked = UserDB.instance.recordControlType == RecordContolType.None;
        gameVersion.text = LaunchEnv.bundleInfo.version;

		totalCrystal.text = string.Format(Localization.instance.Get("CONFIG_LABEL_CRYSTAL_NUMBER"),UserDB.instance.crystal);
		purchaseCrystal.text = string.Format(Localization.instance.Get("CONFIG_LABEL_CRYSTAL_NUMBER"),UserDB.instance.crystal_paid);

		RefreshCertificationButton();
		InitializeDebugInfo();

		uuidLabel.text = UserDB.instance.uuid;

		updateControlType();
		UpdateFrameRate();

		StartCoroutine(UpdateAlarm());

		var tabWebView = uiTabButtonGrid.transform.FindChild("TabBtn2");
		if (tabWebView != null)
		{
			tabWebView.gameObject.SetActive(false);
		}

		var tabExtraWebView = uiTabButtonGrid.transform.FindChild("TabBtn3");
		if (tabExtraWebView != null)
		{
			var extraWebviewUrl = GameDB.instance.GetBalanceSettingStrValue("config_extra_webview_url");
			var enabled = !string.IsNullOrEmpty(extraWebviewUrl);
			tabExtraWebView.gameObject.SetActive(enabled);
		}

		if (tabWebView != null)
		{
			tabWebView.gameObject.SetActive(false);
            
		}
		if (tabWebView != null && OpenRecInstance.instance.enableRecord)
		{
			tabWebView.gameObject.SetActive(true);
		}

		uiTabButtonGrid.Reposition();
		DisplayAccountPage();
		ButtonSetting();
	}
	
	void InitializeDebugInfo()
	{
		//항상비활성화
		gameVersionCollider.enabled = false;
	}
	
	void OnDebugInfoClick(GameObject trigger){
		FBSettings settings = Resources.Load("FacebookSettings") as FBSettings;
		string facebookAppID = settings.AppIds[settings.SelectedAppIndex];
		var s = string.Format("{0}/{1}\n\n<Server>\n[0000ff]{2}[-]\n\n<AssetBundle>\n\t[0000ff]{3}[-]\n\n<facebook app id>\n\t[0000ff]{4}[-]",
			launchConfig.profileName, launchConfig.profileSubName, NetworkManager.instance.ServerAddress,AssetBundleManager.instance.baseUrl, facebookAppID);
		var popup = CommonTools.MessageBoxBig(s, UIPopupType.OK, UIWidget.Pivot.Center, null, transform);
        popup._messageBox.content.pivot = UIWidget.Pivot.Left;
	}
	
	void RefreshCertificationButton(){
		bindFacebookIdButton.isEnabled = Singleton<AccountCertifier>.instance.accountCertType != AccountCertificationType.facebook || !Singleton<AccountCertifier>.instance.isCertified;

		if (bindFacebookIdButton != null && bindFacebookIdButton.gameObject.activeSelf)
		{
			// 강제로 계정 연동 기능 비활성화
			bindFacebookIdButton.gameObject.SetActive(false);
		}
	}
	
	void OnLogout(){
		CommonTools.Log("OnLogout()");
		KakaoManager.instance.Logout(OnLogoutResult);
	}

	void OnSetPasswordBtnClick()
	{
		AccountPasswordPopupUI.Show();
	}
	
	void OnLogoutResult(string msg){
		CommonTools.Log(string.Format("[Setting::OnLogoutResult] start. msg[{0}]", msg));
		CommonTools.MessageBox(msg);
	}
	
	void OnPolicy(){
		CommonTools.Log("OnPolicy");
	}
	
	void OnWithdraw()
    {
		CommonTools.Log("OnWithdraw");
        CommonTools.MessageBox(Localization.instance.Get("WITHDRAW_USER"), UIPopupType.YN, OnUnRegisterPopup, transform);
	}
    void OnUnRegisterPopup(UIPopupState  state)
    {
        if (state == UIPopupState.SUBMIT)
        {
            OnUnRegisterResult("");
        }

    }

	void OnCustomerCenter()
    {
		CommonTools.Log("OnCustomerCenter");
        string support_link = GameDB.instance.GetBalanceSettingStrValue("support_link");
        if (!string.IsNullOrEmpty(support_link))
        {
            Application.OpenURL(support_link);
        }
	}
    void OnPaymentLaw()
    {
        CommonTools.Log("OnPaymentLaw");
        var url = GameDB.instance.GetBalanceSettingStrValue("japan_payment_law");
        ShowWebViewPopup(url);
    }

	public void SetCloseDelegate(CloseDelegate _delegate=null){
		this.closeDelegate = _delegate;
	}

	void OnUnRegisterResult(string msg)
    {
		if(string.IsNullOrEmpty(msg)){
            CommonTools.LockInputForNGUI();
            StartCoroutine(NetworkManager.instance.RequestUnregisterUser(OnGameUnRegisterResult));
		}else{
			CommonTools.Log(string.Format("[Setting::탈퇴하기] start. msg[{0}]", msg));
			CommonTools.MessageBox(msg);
		}
	}
	
	void OnGameUnRegisterResult(Dictionary<string, object> result, string error)
    {

		if(!string.IsNullOrEmpty(error))
			return;
		
		string RESULT = result["RESULT"].ToString();
		if(RESULT=="OK"){
			Singleton<AccountCertifier>.instance.ResetAll(()=>{
				Singleton<AccountCertifier>.instance.SavePerference();
				RelaunchScene.Go();
			});
		}
	}

	void OnMusicSliderChange(float step){
		needsave = true;
		UserDB.instance.musicVol = step;
		if (!UserDB.instance.musicEnable) {
			BGMPlayer.instance.audio.volume = 0.0f;
		}
		else {
			BGMPlayer.instance.audio.volume = UserDB.instance.musicVol;
		}
	}
	
	void OnSoundSliderChange(float step){
		needsave = true;
		UserDB.instance.soundVol = step;
	}
	
	void OnPush(bool check){
		needsave = true;
		
		if(!check) {
            FFNotificationController.UniqueInstance.CancelAllLocalPushes();
        }
		UserDB.instance.pushEnable = check;
	}
    void OnSetReceivePushResult(Dictionary<string, object> result, string error)
    {
        if (!string.IsNullOrEmpty(error))
            return;
    }
	void OnMusicToggle(bool check){
		needsave = true;
		UserDB.instance.musicEnable = check;
		if (!UserDB.instance.musicEnable) {
			BGMPlayer.instance.audio.volume = 0.0f;
		}
		else {
			BGMPlayer.instance.audio.volume = UserDB.instance.musicVol;
		}
	}
	
	void OnSoundToggle(bool check){
		needsave = true;
		UserDB.instance.soundEnable = check;
	}
	
	void OnReceiveKakao(bool check)
    {
	}
	
	void OnSetReceiveKakaoResult(Dictionary<string, object> result, string error)
    {
	}

	void OnPushFreeApRecovery(bool check)
    {
		needsave = true;
        UserDB.instance.pushOption.freeApRecovery = check;
	}
	
	void OnPushAp(bool check)
    {
		needsave = true;
        UserDB.instance.pushOption.ap = check;
	}

	void OnPushTaxCrystal(bool check)
    {
		needsave = true;
        UserDB.instance.pushOption.taxCrystal = check;
	}
	
	void OnPushTaxGold(bool check)
    {
		needsave = true;
        UserDB.instance.pushOption.taxGold = check;
	}
	
	void OnPushTaxSummonStone(bool check)
    {
		needsave = true;
        UserDB.instance.pushOption.taxSummonStone = check;
	}

	    void OnPushPvpShield(bool check)
    {
		needsave = true;
        UserDB.instance.pushOption.pvpShield = check;
	}

	void OnPushPvpSuccessDefense(bool check)
    {
		needsave = true;
        UserDB.instance.pushOption.pvpSuccessDefense = check;
	}
	
	void OnPushPvpFailDefense(bool check)
	{
		needsave = true;
        UserDB.instance.pushOption.pvpFailDefense = check;
	}	
	
	void OnPushFriendGift(bool check)
    {
		needsave = true;
        UserDB.instance.pushOption.friendGift = check;
	}

	void OnSetOnlinePushResult(Dictionary<string, object> result, string error)
    {
        if (!string.IsNullOrEmpty(error))
            return;
	}

	void OnCloseSetting()
    {
		if(needsave)
        {
			PlayerPrefsWrapper.SetInt("SaveConfig", 1);
			PlayerPrefsWrapper.SetFloat(Config.Config_musicVol.ToString(), UserDB.instance.musicVol);
			PlayerPrefsWrapper.SetFloat(Config.Config_soundVol.ToString(), UserDB.instance.soundVol);
			PlayerPrefsWrapper.SetInt(Config.Config_musicEnable.ToString(), UserDB.instance.musicEnable==false?0:1);
			PlayerPrefsWrapper.SetInt(Config.Config_soundEnable.ToString(), UserDB.instance.soundEnable==false?0:1);
			PlayerPrefsWrapper.SetInt(Config.Config_pushOption_ap.ToString(), UserDB.instance.pushOption.ap == false?0:1);
			PlayerPrefsWrapper.SetInt(Config.Config_pushOption_training.ToString(), UserDB.instance.pushOption.training == false?0:1);
			PlayerPrefsWrapper.SetInt(Config.Config_pushOption_taxCrystal.ToString(), UserDB.instance.pushOption.taxCrystal == false?0:1);
			PlayerPrefsWrapper.SetInt(Config.Config_pushOption_taxGold.ToString(), UserDB.instance.pushOption.taxGold == false?0:1);
			PlayerPrefsWrapper.SetInt (Config.Config_pushOption_taxSummonStone.ToString(), UserDB.instance.pushOption.taxSummonStone == false?0:1);
			PlayerPrefsWrapper.SetInt(Config.Config_pushOption_freeApRecovery.ToString(), UserDB.instance.pushOption.freeApRecovery == false?0:1);					
			PlayerPrefsWrapper.SetInt(Config.Config_pushOption_pvpShield.ToString(), UserDB.instance.pushOption.pvpShield == false?0:1);	
			PlayerPrefsWrapper.SetInt(Config.Config_characterControlType.ToString(), (int)UserDB.instance.characterControlType);
			PlayerPrefsWrapper.SetInt(Config.Config_recordControlType.ToString(), (int)UserDB.instance.recordControlType);
			PlayerPrefsWrapper.Save();
		}
		
		Destroy(gameObject);
		
		if (UserDB.instance.soundEnable) {
			SoundManager.Inst.audio.volume = UserDB.instance.soundVol;
		}
		else{
			SoundManager.Inst.audio.volume = 0;
		}
		
		if (prevSetting != UserDB.instance.GetOnlinePushValue()) {
			StartCoroutine (NetworkManager.instance.RequestSetReceivePush (UserDB.instance.GetOnlinePushValue (), OnSetOnlinePushResult));
		}
		
		if (closeDelegate!=null) {
            closeDelegate();
		}
	}
	
	void OnBindFacebook(){
	    if(Singleton<AccountCertifier>.instance.accountCertType == AccountCertificationType.facebook && Singleton<AccountCertifier>.instance.isCertified){
			CommonTools.LogError("이미 Facebook에 로그인되어 있습니다.");
			return;
		}
		Certify(AccountCertificationType.facebook);
	}

    AccountCertificationType prevBindCertType;
    AccountCertificationType bindCertType;
	void Certify(AccountCertificationType aBindType){
		CommonTools.LockInputForNGUI();

		prevBindCertType = Singleton<AccountCertifier>.instance.accountCertType;
		bindCertType = aBindType;
		Singleton<AccountCertifier>.instance.Run(bindCertType, OnCertify);		
	}

	void OnCertify(){
        if (!Singleton<AccountCertifier>.instance.isCertified)
        {
			CommonTools.UnlockInputForNGUI();
            Singleton<AccountCertifier>.instance.Restore(prevBindCertType);
			if(Singleton<AccountCertifier>.instance.lastError != AccountCertifyError.DecliendByUser){
				CommonTools.MessageBox(Localization.Localize("CERTIFICATION_ERROR_MSG"),UIPopupType.OK, null, transform);
			}
			return;
		}
		
		switch(bindCertType){
		case AccountCertificationType.facebook:
            StartCoroutine(NetworkManager.instance.RequestBindFacebookId(Singleton<AccountCertifier>.instance.AccountId, Singleton<AccountCertifier>.instance.AccessToken, OnBindCertifiaction));
			break;
		}
	}
	
	void OnBindCertifiaction(Dictionary<string, object> result, string error){
		CommonTools.UnlockInputForNGUI();
		if(string.IsNullOrEmpty(error)){
			CommonTools.MessageBox(Localization.Localize("BIND_CERTIFICATION_SUCCESS"),UIPopupType.OK, null, transform);
			Singleton<AccountCertifier>.instance.SavePerference();
			RefreshCertificationButton();
		}else{
			int errCode = 0;
			if(! int.TryParse(error, out errCode)){
				CommonTools.LogError("Error 숫자가 아니라니...");
				return;
			}
			
			switch((ERRCODE)errCode){
			case ERRCODE.USER_HAS_ANOTHER_ACCOUNT:
				CommonTools.MessageBox(Localization.Localize("BIND_CERTIFICATION_ERROR_USER_HAS_ANOTHER_COUNT"),UIPopupType.OK, null, transform);
				break;
			case ERRCODE.ANOTHER_USER_HAS_ACCOUNT:
				UIPopup popup = CommonTools.MessageBox(Localization.Localize("BIND_CERTIFICATION_ERROR_ANOTHER_USER_HAS_ACCOUNT"),UIPopupType.YN, OnReLoginOrRevertBind, transform);
				popup.ChangeButtonName(UIPopupState.SUBMIT, Localization.Localize("BIND_CERTIFACATION_RE_LOGIN"));
				popup.ChangeButtonName(UIPopupState.CANCEL, Localization.Localize("BIND_CERTIFACATION_CANCEL"));
				break;
			}
		}
		
	}

	void OnReLoginOrRevertBind(UIPopupState state){
		switch(state){
		case UIPopupState.SUBMIT:
			RelaunchScene.Go();
			break;
		case UIPopupState.CANCEL:
			Singleton<AccountCertifier>.instance.Restore(prevBindCertType);
			break;
		}
	}
	
	void OnRevertBind(){
		CommonTools.UnlockInputForNGUI();
        if (!Singleton<AccountCertifier>.instance.isCertified)
        {
			CommonTools.LogError("계정연동 취소가 실패!!!");
			return;
		}
	}

	void OnCopyUUID()
	{
		var text = uuidLabel.text;

		// Android 클립보드 복사 처리
		// 기본 API에는 클립보드 복사가 없습니다.
		AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject> ("currentActivity");
		activity.Call ("runOnUiThread", new AndroidJavaRunnable (delegate {
			AndroidJavaObject clipboard = activity.Call<AndroidJavaObject>("getSystemService", "clipboard");

			AndroidJavaClass clipData = new AndroidJavaClass("android.content.ClipData");
			AndroidJavaObject clipObj = clipData.CallStatic<AndroidJavaObject>("newPlainText", "simple text", text);
			clipboard.Call("setPrimaryClip", clipObj);
		}));
		CommonTools.MessageBox(Localization.Localize("CONFIG_COPY_COMPLETE_POPUP"),UIPopupType.OK, null, transform);
	}

	void OnControlTypeA(bool check){
		if(check){
			needsave = true;
			UserDB.instance.characterControlType = CharacterContolType.Classic_Control;
		}
	}
	void OnControlTypeB(bool check){
		if(check){
			needsave = true;
			UserDB.instance.characterControlType = CharacterContolType.Type1_Control;
		}
	}
	
	void updateControlType(){
		if(UserDB.instance.characterControlType == CharacterContolType.Classic_Control){
			controlTypeA.isChecked = true;
		}
		else if(UserDB.instance.characterControlType == CharacterContolType.Type1_Control){
			controlTypeB.isChecked = true;
		}
	}

    IEnumerator UpdateAlarm()
    {
        while (true)
        {
            passwordAlarm.gameObject.SetActive(UserDB.instance.canGetPasswordRegistrationReward);
            yield return new WaitForSeconds(0.5f);
        }
    }

    private void DisplayAccountPage()
    {
        this.accountPage.SetActive(true);
        this.gameSettingPage.SetActive(false);
        this.playMoviePage.SetActive (false);
		EnableWebView(false);
        this.SelectTabButton(1);
    }

    private void DisplayGameSettingPage()
    {
        this.accountPage.SetActive(false);
        this.gameSettingPage.SetActive(true);
        this.playMoviePage.SetActive (false);
		EnableWebView(false);
        this.SelectTabButton(2);
    }
    private void DisplayPlayMoviePage()
    {
        this.accountPage.SetActive(false);
        this.gameSettingPage.SetActive(false);
        this.playMoviePage.SetActive (true);
		EnableWebView(false);
        this.SelectTabButton(3);
    }

	private void DisplayExtraWebview()
	{
		this.accountPage.SetActive(false);
		this.gameSettingPage.SetActive(false);
		this.playMoviePage.SetActive(false);
		EnableWebView(true);
		this.SelectTabButton(4);
	}

	private void EnableWebView(bool enabled)
	{
		if(enabled == this.extraWebviewPage.gameObject.activeSelf)
			return;
		this.extraWebviewPage.gameObject.SetActive(enabled);

		if(enabled)
		{
			var extraWebviewUrl = GameDB.instance.GetBalanceSettingStrValue("config_extra_webview_url");
			this.extraWebviewPage.Show(extraWebviewUrl);
		}
		else
		{
			this.extraWebviewPage.Hide();
		}
	}

    private void SelectTabButton(int index)
    {
		var tabButtons = uiTabButtonGrid.GetComponentsInChildren<UIImageButton>();
		foreach(var tabButton in tabButtons)
		{
			tabButton.isEnabled = true;
		}

        Transform account = uiTabButtonGrid.transform.FindChild("TabBtn0");
        Transform setting = uiTabButtonGrid.transform.FindChild("TabBtn1");
        Transform playmovie = uiTabButtonGrid.transform.FindChild("TabBtn2");
		Transform webview = uiTabButtonGrid.transform.FindChild("TabBtn3");
        if ((account == null) || (setting == null))
        {
            return;
        }

        switch (index)
        {
            case 1:
                account.GetComponent<UIImageButton>().isEnabled = false;
                account.GetComponentInChildren<UILabel>().color = new Color32((byte)255, (byte)255, (byte)255, (byte)255);
                setting.GetComponentInChildren<UILabel>().color = new Color32((byte)194, (byte)149, (byte)124, (byte)255);
                if(playmovie != null && playmovie.GetComponentInChildren<UILabel>() != null)
                    playmovie.GetComponentInChildren<UILabel>().color = new Color32((byte)194, (byte)149, (byte)124, (byte)255);
                _EnableTab (webview, true);
                break;
            
            case 2:
                setting.GetComponent<UIImageButton>().isEnabled = false;
                setting.GetComponentInChildren<UILabel>().color = new Color32((byte)255, (byte)255, (byte)255, (byte)255);
                account.GetComponentInChildren<UILabel>().color = new Color32((byte)194, (byte)149, (byte)124, (byte)255);
                if(playmovie != null && playmovie.GetComponentInChildren<UILabel>() != null)
                    playmovie.GetComponentInChildren<UILabel>().color = new Color32((byte)194, (byte)149, (byte)124, (byte)255);
                _EnableTab (webview, true);
                break;

            case 3:
                if (playmovie != null && playmovie.GetComponentInChildren<UILabel>() != null)
                {
                    playmovie.GetComponent<UIImageButton>().isEnabled = false;
                    playmovie.GetComponentInChildren<UILabel>().color = new Color32((byte)255, (byte)255, (byte)255, (byte)255);
                }
                account.GetComponentInChildren<UILabel>().color = new Color32((byte)194, (byte)149, (byte)124, (byte)255);
                setting.GetComponentInChildren<UILabel>().color = new Color32((byte)194, (byte)149, (byte)124, (byte)255);
                _EnableTab (webview, true);
                break;
			case 4:
				// Web View
				_EnableTab (account, true);
				_EnableTab (setting, true);
				_EnableTab (playmovie, true);
				_EnableTab (webview, false);
				break;
		}
    }

	/// <summary>
	/// 설정 화면의 각 텝버튼을 UI로 표시할지 설정합니다.
	/// (버튼, 버튼 레이블 함께 설정)
	/// </summary>
	/// <param name="tab">Tab.</param>
	/// <param name="enabled">If set to <c>true</c> enabled.</param>
	private static void _EnableTab(Transform tab, bool enabled)
	{
		if (tab == null || !tab.gameObject.activeSelf)
			return;

		var tabLabel = tab.GetComponentInChildren<UILabel> ();
		UIImageButton tabButton = tab.GetComponent<UIImageButton> ();
		tabButton.isEnabled = enabled;
		tabLabel.color = enabled? new Color32((byte)194, (byte)149, (byte)124, (byte)255) : new Color32((byte)255, (byte)255, (byte)255, (byte)255);;
	}
    
    private void ButtonSetting()
    {
        paymentLawBtn.SetActive(false);
        paymentLawDesc.transform.localPosition = new Vector3(607f, -12f, 0);

        paymentLawBtn.SetActive(true);
        paymentLawDesc.transform.localPosition = new Vector3(607f, -38f, 0);

        if (bindFacebookIdButton != null && bindFacebookIdButton.gameObject.activeSelf)
        {
            // 강제로 계정 연동 기능 비활성화
            bindFacebookIdButton.gameObject.SetActive(false);
        }

		var hompageWebLink = GameDB.instance.GetBalanceSettingStrValue("homepage");
		if (string.IsNullOrEmpty (hompageWebLink) && homepage_btn != null) {
			homepage_btn.SetActive (false);
		}
		var faqWebLink = GameDB.instance.GetBalanceSettingStrValue("faq");
		if (string.IsNullOrEmpty (faqWebLink) && faq_btn != null) {
			faq_btn.SetActive (false);
		}
		var joinWebLink = GameDB.instance.GetBalanceSettingStrValue("join_law");
		if (string.IsNullOrEmpty (joinWebLink) && join_law_btn != null) {
			join_law_btn.SetActive (false);
		}
		var privacyWebLink = GameDB.instance.GetBalanceSettingStrValue("privacy");
		if (string.IsNullOrEmpty (privacyWebLink) && privacy_btn != null) {
			privacy_btn.SetActive (false);
		}
        uiHelpButtonGrid.repositionNow = true;   
    }
    private void OnHomepage()
    {
        CommonTools.Log("OnHomepage");
        var hompageWebLink = GameDB.instance.GetBalanceSettingStrValue("homepage");
        if (!string.IsNullOrEmpty(hompageWebLink))
        {
            Application.OpenURL(hompageWebLink);
        }
    }
    private void OnFaq()
    {
        CommonTools.Log("FAQ");
        var url = GameDB.instance.GetBalanceSettingStrValue("faq");
        ShowWebViewPopup(url);
    }
    private void OnJoin_Law()
    {
        CommonTools.Log("join_law");
        var url = GameDB.instance.GetBalanceSettingStrValue("join_law");
        ShowWebViewPopup(url);
    }

    private void OnPrivacy()
    {
        CommonTools.Log("privacy");
        var url = GameDB.instance.GetBalanceSettingStrValue("privacy");
        ShowWebViewPopup(url);
    }
    RecordContolType nextrecordControlType;
    private void OnRecord(bool check)
    {
        needsave = true;
        if (check)
        {
            if (OpenRecInstance.instance.IsRecording() && UserDB.instance.recordControlType == RecordContolType.Record_Me)
            {
                OpenRecInstance.instance.StopRecording(OnStopedRecording);
                nextrecordControlType = RecordContolType.Record;
            }
            else
            {
                UserDB.instance.recordControlType = RecordContolType.Record;
            }
        }
    }
    private void OnRecordMe(bool check)
    {
        needsave = true;
        if (check)
        {
            if (OpenRecInstance.instance.IsRecording() && UserDB.instance.recordControlType == RecordContolType.Record)
            {
                OpenRecInstance.instance.StopRecording(OnStopedRecording);
                nextrecordControlType = RecordContolType.Record_Me;
            }
            else
            {
                UserDB.instance.recordControlType = RecordContolType.Record_Me;
            }
        }
    }
    private void OnNotRecord(bool check)
    {
        needsave = true;
        if (check)
        {
            if (OpenRecInstance.instance.IsRecording() && UserDB.instance.recordControlType != RecordContolType.None)
            {
                OpenRecInstance.instance.StopRecording(OnStopedRecording);
                nextrecordControlType = RecordContolType.None;
            }
            else
            {
                UserDB.instance.recordControlType = RecordContolType.None;
            }
        }
    }
    private void OnStopedRecording()
    {
        UserDB.instance.recordControlType = nextrecordControlType;
        nextrecordControlType = RecordContolType.None;
        CommonTools.MessageBoxBig(Localization.instance.Get("UPLOAD_RECORDING"), UIPopupType.YN, UIWidget.Pivot.Center, OnUploadRecording, transform);
    }
    private void OnUploadRecording(UIPopupState state)
    {
        if (state == UIPopupState.SUBMIT)
        {
            OpenRecInstance.instance.ShowVideoView();
        }
    }

    private void OpenPlayMovieList()
    {
        OpenRecInstance.instance.ShowMyPage();
        CommonTools.Log("OpenPlayMovieList");
    }

    private void ShowWebViewPopup(string url)
    {
        if (string.IsNullOrEmpty(url))
            return;

        UIRoot uiRoot = UIRoot.list[0];
        Camera playerCamera = uiRoot.GetComponentInChildren<Camera>();
        Transform cameraTransform = playerCamera.transform;
        GameObject go = CommonTools.AddChild(cameraTransform.gameObject, (GameObject)Resources.Load("Prefabs/UI/WebViewPopup"));
        var webViewPopup = go.GetComponent<WebViewPopup>();
        if (webViewPopup)
        {
            webViewPopup.webviewUrl = url;
        }
    }

    private void OnCheckFrameRate(int _FrameValue)
	{
		PlayerPrefsWrapper.SetInt("FRAME_RATE", _FrameValue);
		
		Application.targetFrameRate = (int)_FrameValue;
	}
	
	private void UpdateFrameRate()
	{
		FrameRate _CurrentValue = (FrameRate)(Application.targetFrameRate);

		if (_CurrentValue == FrameRate.Frame_Rate_30) 
		{
			frameRate30.isChecked = true;
		} 
		else if (_CurrentValue == FrameRate.Frame_Rate_45) 
		{
			frameRate45.isChecked = true;
		} 
		else if (_CurrentValue == FrameRate.Frame_Rate_60) 
		{
			frameRate60.isChecked = true;
		}
	}
	
    private void OnFrameRate30(bool bCheck)
	{
		if (bCheck) {OnCheckFrameRate(30);}
	}
	
    private void OnFrameRate45(bool bCheck)
	{
		if (bCheck) {OnCheckFrameRate(45);}
	}
	
	private void OnFrameRate60(bool bCheck)
	{
		if (bCheck) {OnCheckFrameRate(60);}
	}
}
