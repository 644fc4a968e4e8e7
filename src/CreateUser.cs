/*
 * Runs account creation. On start it shows one of two nickname popups, chosen by a balance
 * setting, and fills in the reward text. The confirm button checks the nickname, stores it and
 * sends a create-user request whose form depends on the account certification type. A successful
 * reply wipes local prefs, records the new GSN and fires the creation event. It then either sends
 * an optional password or loads the next scene directly. isPWPopup is set in Start and decides
 * which input fields are read later, so Start must run before the confirm handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CreateUser : MonoBehaviour
{
	private const int MIN_PASSWORD_LEN = 4;

	private const int MAX_PASSWORD_LEN = 10;

	public UITexture bg;

	public UIFont uiFont;

	public GameObject createUserPopup;

	public UIInput nickNameLabel_1;

	public GameObject createUserPWPopup;

	public UILabel titleLabel;

	public UILabel descLabel;

	public UIInputEx nickNameLabel_2;

	public UIInputEx passwordLabel;

	public GameObject helpBtn;

	/// <summary>
	/// True when the password variant of the popup is shown; it also decides whether a password is
	/// sent after creation.
	/// </summary>
	private bool isPWPopup;

	private void Start()
	{
		this.bg.mainTexture = (AssetBundleManager.instance.LoadBackgroundImage("mainmenu_0") as Texture);
		this.isPWPopup = (GameDB.instance.GetBalanceSettingValue("date_transfer_set_password_register") != 0);
		this.createUserPopup.SetActive(!this.isPWPopup);
		this.createUserPWPopup.SetActive(this.isPWPopup);
		int balanceSettingValue = GameDB.instance.GetBalanceSettingValue("date_transfer_set_password_reward_crystal");
		// The reward crystal amount fills the {0} slot of the localized description.
		this.descLabel.text = string.Format(Localization.instance.Get("CREATEUSER_MSG02"), balanceSettingValue);
		base.StartCoroutine(this.RepositionHelpBtn());
	}

	private IEnumerator RepositionHelpBtn()
	{
		// The plain popup waits one extra frame before the short delay, so the title is measured
		// later in that case.
		if (!this.isPWPopup)
		{
			yield return null;
		}
		yield return new WaitForSeconds(0.01f);
		// This is half the title's rendered width. For example, relativeSize.x 4 and font size 20
		// give 40, so the button lands at x 70, 30 units past that half-width.
		float titleWidth = this.titleLabel.relativeSize.x * (float)this.titleLabel.font.size / 2f;
		Vector3 newPos = this.helpBtn.transform.localPosition;
		newPos.x = titleWidth + 30f;
		this.helpBtn.transform.localPosition = newPos;
		yield break;
	}

	public void OnConfirmBtn()
	{
		string text;
		if (this.isPWPopup)
		{
			text = this.nickNameLabel_2.text;
		}
		else
		{
			text = this.nickNameLabel_1.text;
		}
		// FilterCurse returns false for a prohibited name. It is computed before the length check
		// but only consulted when the length is valid.
		CurseFilter curseFilter = new CurseFilter(this.uiFont);
		bool flag = curseFilter.FilterCurse(text);
		// Valid nicknames are 1 to 8 characters, so an empty name fails here.
		if (text.Length < 1 || text.Length > 8)
		{
			CommonTools.MessageBox(Localization.instance.Get("CREATEUSER_NAME_SIZE"), UIPopupType.OK, null, null, null, false);
		}
		else if (!flag)
		{
			CommonTools.MessageBox(Localization.instance.Get("CREATEUSER_PROHIBITED_WORD"), UIPopupType.OK, null, null, null, false);
		}
		else
		{
			UserDB.instance.nick = text;
			// Each certification type uses its own request with different identity fields, and
			// every branch reports to OnCreateUserResult.
			AccountCertificationType accountCertType = Singleton<AccountCertifier>.instance.accountCertType;
			if (accountCertType == AccountCertificationType.kakao)
			{
				base.StartCoroutine(NetworkManager.instance.RequestCreateUserKakao(text, UserDB.instance.os, UserDB.instance.kakaoId, UserDB.instance.pmangplusId, UserDB.instance.kakaoInfo.hashedTalkUserId, new NetworkManager.ResultHandler(this.OnCreateUserResult)));
			}
			else if (accountCertType == AccountCertificationType.DeviceId)
			{
				string deviceModel = SystemInfo.deviceModel;
				string androidNewDeviceid = UserDB.instance.androidNewDeviceid;
				int androidVersion = UserDB.instance.androidVersion;
				string advertisingID = FFMobileManager.UniqueInstance.GetAdvertisingID();
				base.StartCoroutine(NetworkManager.instance.RequestCreateUserDeviceId(text, UserDB.instance.os, Singleton<AccountCertifier>.instance.AccountId, androidNewDeviceid, androidVersion, deviceModel, MonoSingleton<FFMobileInterface>.UniqueInstance.pushID, advertisingID, new NetworkManager.ResultHandler(this.OnCreateUserResult)));
			}
			else if (accountCertType == AccountCertificationType.facebook)
			{
				base.StartCoroutine(NetworkManager.instance.RequestCreateUserFacebookId(text, UserDB.instance.os, Singleton<AccountCertifier>.instance.AccountId, Singleton<AccountCertifier>.instance.AccessToken, MonoSingleton<FFMobileInterface>.UniqueInstance.pushID, new NetworkManager.ResultHandler(this.OnCreateUserResult)));
			}
			else if (accountCertType == AccountCertificationType.Ljsdk)
			{
				base.StartCoroutine(NetworkManager.instance.RequestCreateUserAccount(text, UserDB.instance.os, (int)Singleton<AccountCertifier>.instance.accountCertType, Singleton<AccountCertifier>.instance.AccountSubParam, Singleton<AccountCertifier>.instance.AccountId, Singleton<AccountCertifier>.instance.AccessToken, MonoSingleton<FFMobileInterface>.UniqueInstance.pushID, new NetworkManager.ResultHandler(this.OnCreateUserResult)));
			}
			else
			{
				base.StartCoroutine(NetworkManager.instance.RequestCreateUserDev(text, UserDB.instance.os, new NetworkManager.ResultHandler(this.OnCreateUserResult)));
			}
		}
	}

	private void OnCreateUserResult(Dictionary<string, object> result, string error)
	{
		// On error only a log line is written; no message is shown and the scene stays.
		if (error != null)
		{
			CommonTools.LogError("OnCreateUserResult error : " + error);
		}
		else
		{
			// Local prefs are wiped and user settings reset before the new GSN from the reply is
			// stored.
			PlayerPrefsWrapper.DeleteAll();
			PlayerPrefsWrapper.Save();
			UserDB.instance.ResetSetting();
			MonoSingleton<ExternalSDKManager>.UniqueInstance.sendAppsFlyerEvent("af_complete_registration", "af_success", 1L);
			UserDB.instance.gsn = Convert.ToInt64(result["GSN"]);
			GameApp.UniqueInstance.events.createUser.Fire();
			string text = this.passwordLabel.text;
			// The password is optional. If it is empty or outside 4 to 10 characters, or the plain
			// popup is shown, creation finishes without it and the next scene loads.
			if (this.isPWPopup && !string.IsNullOrEmpty(text) && text.Length >= 4 && text.Length <= 10)
			{
				base.StartCoroutine(NetworkManager.instance.RequestSetPassword(text, new NetworkManager.ResultHandler(this.OnSetPasswordResult)));
			}
			else
			{
				this.LoadNextScene();
			}
		}
	}

	private void OnSetPasswordResult(Dictionary<string, object> result, string error)
	{
		if (error != null)
		{
			CommonTools.LogError("OnCreateUserResult error : " + error);
		}
		else
		{
			// The password is kept locally only after the server accepts it.
			UserDB.instance.password = this.passwordLabel.text;
			this.LoadNextScene();
		}
	}

	private void LoadNextScene()
	{
		// A positive recommend_user_event_stage setting goes to Intro; zero or less goes to
		// RecommendUserScene.
		if (GameDB.instance.GetBalanceSettingValue("recommend_user_event_stage") > 0)
		{
			CommonTools.LoadLevel("Intro", false, true, false);
		}
		else
		{
			CommonTools.LoadLevel("RecommendUserScene", false, true, false);
		}
	}

	private void OnHelpBtn()
	{
		CommonTools.MessageBox(Localization.instance.Get("CREATEUSER_MSG03"), UIPopupType.OK, null, null, null, false);
	}
}
