/*
 * Popup for taking over an existing account on this device. Show builds it under the first UI
 * root's camera, records it as the instance and sets up the ID field from the "accountSuccession"
 * balance setting. The submit button sends the typed ID and password along with the certifier's
 * account ID and device details. On success, local preferences and user settings are wiped and
 * onSuccessionCompleteHandler is invoked.
 */
using UnityEngine;
using System.Collections.Generic;

public class AccountSuccessionPopupUI : MonoBehaviour
{
	private static AccountSuccessionPopupUI _instance;
	public static AccountSuccessionPopupUI instance
	{
		get
		{
			return _instance;
		}
		private set
		{
			_instance = value;
		}
	}

	public UILabel idKeyLabel;
	public UIInput idInput;
	public UIInput passwordInput;

	public AgreeProvisionPanel.LoginClickHandler onSuccessionCompleteHandler;

	public static AccountSuccessionPopupUI Show()
	{
		UIRoot ngui = UIRoot.list[0];
		Camera uiCam = ngui.GetComponentInChildren<Camera>();
		GameObject popupPrefab = CommonTools.AddChild(uiCam.gameObject, Resources.Load("Prefabs/UI/AccountSuccessionPopupUI") as GameObject, true);
		AccountSuccessionPopupUI popup = popupPrefab.GetComponent<AccountSuccessionPopupUI>();
		popup.Initialize();
		_instance = popup;
		return popup;
	}

	void Initialize()
	{
		// This runs synchronously inside Initialize, before the popup can receive a button click.
		Singleton<AccountCertifier>.instance.RunDeviceId_Sync();
		
		int accountInheritSetting = GameDB.instance.GetBalanceSettingValue("accountSuccession");
		
		string keyLabel = string.Empty;
		int inputMaxChars = 0;
		
		// The setting picks the label key and length limit. Name gives "ACCOUNT_NAME" with 10
		// characters, UUID gives "UUID" with 50, and any other value falls back to the Name case.
		switch (accountInheritSetting) {
		case (int)AccountInheritMethod.Name:
			keyLabel = "ACCOUNT_NAME";
			inputMaxChars = 10;
			break;
		case (int)AccountInheritMethod.UUID:
			keyLabel = "UUID";
			inputMaxChars = 50;
			break;
		default:
			keyLabel = "ACCOUNT_NAME";
			inputMaxChars = 10;
			break;
		}
		
		idInput.maxChars = inputMaxChars;
		idKeyLabel.text = Localization.Localize(keyLabel);
	}
	
	void OnAccountSuccessionBtnClick()
	{
		string id = idInput.text;
		string password = passwordInput.text;
		string androidId = UserDB.instance.androidNewDeviceid;
		string deviceModel = SystemInfo.deviceModel;
		string googleAID = FFMobileManager.UniqueInstance.GetAdvertisingID();
		CommonTools.LockInputForNGUI();
		StartCoroutine(NetworkManager.instance.RequestAccountSuccession(id, password, Singleton<AccountCertifier>.instance.AccountId,
		                                                                androidId, deviceModel, googleAID, OnAccountSuccessionNetworkResult));
	}
	
	void OnCloseBtnClick()
	{
		Object.Destroy(gameObject);
	}
	
	void OnAccountSuccessionNetworkResult(Dictionary<string, object> result, string error)
	{
		// Input is unlocked before the error check, so a failed request also returns control to
		// the UI. The popup stays open for another try.
		CommonTools.UnlockInputForNGUI();
		
		if(!string.IsNullOrEmpty(error))
		{
			return;
		}
		
		CommonTools.MessageBox(Localization.instance.Get("ACCOUNT_TRANSFER_COMPLETE"));

		// Without a handler, only the completion box appears. The popup stays open and local data
		// is untouched.
		if(onSuccessionCompleteHandler != null)
		{
			// All stored preferences, including the provision agreement key, are cleared and
			// saved. Only then are the UserDB settings reset and control handed to the handler.
			PlayerPrefsWrapper.DeleteAll();
			PlayerPrefsWrapper.DeleteKey("AgreeProvision");
			PlayerPrefsWrapper.Save();
			
			UserDB.instance.ResetSetting();
			
			onSuccessionCompleteHandler.Invoke();
			Object.Destroy(gameObject);
		}
	}
}
