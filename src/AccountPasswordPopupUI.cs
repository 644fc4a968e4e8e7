/*
 * Popup for setting an account password. Show builds it under the first UI root's camera and fills
 * in the stored password and the reward text. The change button checks the length, locks NGUI
 * input and sends the request. On success the stored password is updated and a confirmation box
 * appears. Closing that box clears the reward flag, calls changePasswordDelegate and destroys the
 * popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class AccountPasswordPopupUI : MonoBehaviour
{
	public delegate void OnClickDelegate();

	private static AccountPasswordPopupUI _instance;
	public static AccountPasswordPopupUI instance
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
	void Awake()
	{
		// Awake runs when the prefab is instantiated, so instance points at the last popup to
		// wake, including ones created by Show.
		_instance = this;
	}

	public UIInput passwordInput;
	public UILabel rewardDesc;

	public OnClickDelegate clickCancelDelegate;
	public OnClickDelegate changePasswordDelegate;

	void Start()
	{
		// The reward description is visible only while the user can still get the registration
		// reward. Start runs after Show has called Initialize, so the text is already set.
		rewardDesc.gameObject.SetActive(UserDB.instance.canGetPasswordRegistrationReward);
	}

	public static void Show()
	{
		UIRoot ngui = UIRoot.list[0];
		Camera uiCam = ngui.GetComponentInChildren<Camera>();
		GameObject popupPrefab = CommonTools.AddChild(uiCam.gameObject, Resources.Load("Prefabs/UI/AccountPasswordPopupUI") as GameObject, true);
		AccountPasswordPopupUI popup = popupPrefab.GetComponent<AccountPasswordPopupUI>();
		popup.Initialize();
		Vector3 localPos = popupPrefab.transform.localPosition;
		// The popup sits at -140 on z. The length error box below is placed at -150, so the two do
		// not share a depth.
		localPos.z = -140.0f;
		popupPrefab.transform.localPosition = localPos;
	}

	void Initialize()
	{
		passwordInput.text = UserDB.instance.password;
		rewardDesc.text = string.Format(Localization.instance.Get("PASSWORD_POPUP_REWARD_DESC"), GameDB.instance.GetBalanceSettingValue("date_transfer_set_password_reward_crystal"));
	}

	void OnChangeBtnClick()
	{
		string passwordText = passwordInput.text;
		// Passwords shorter than four characters are rejected. For example, "abc" (3 characters)
		// shows the error box and sends nothing.
		if(passwordText.Length < 4)
		{
			UIPopup popup = CommonTools.MessageBox(Localization.instance.Get("CONFIG_PASSWORD_LENGTH_ERROR"));
			Vector3 localPos = popup.transform.localPosition;
			localPos.z = -150.0f;
			popup.transform.localPosition = localPos;
			return;
		}

		CommonTools.LockInputForNGUI();
		StartCoroutine(NetworkManager.instance.RequestSetPassword(passwordText, OnChangePasswordNetworkResult));
	}

	void OnOk()
	{
		if(clickCancelDelegate != null)
		{
			clickCancelDelegate();
		}

		Object.Destroy(gameObject);
	}

	void OnChangePasswordNetworkResult(Dictionary<string, object> result, string error)
	{
		if(!string.IsNullOrEmpty(error))
		{
			return;
		}

		CommonTools.UnlockInputForNGUI();

		UserDB.instance.password = passwordInput.text;
		// The confirmation box is parented to this popup's transform. Its result handler finishes
		// the flow.
		CommonTools.MessageBox(Localization.instance.Get("CHANGE_PASSWORD"), UIPopupType.OK, OnChangePasswordPopupResult, this.transform);
	}

	void OnChangePasswordPopupResult(UIPopupState state)
	{
		UserDB.instance.canGetPasswordRegistrationReward = false;

		if(changePasswordDelegate != null)
		{
			changePasswordDelegate();
		}

		Object.Destroy(gameObject);
	}
}
