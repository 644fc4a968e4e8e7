/*
 * Runs in-app purchases as a single surviving instance. Purchase refuses calls until Start marks
 * the manager available. Players who have never bought anything first go through the authorization
 * popup; others go straight to _AuthorizedPurchase. That method locks NGUI input, starts the store
 * purchase, stores the callback and resets the result. The store reports back through _OnPurchase,
 * which maps the result code into an Error and calls the stored callback.
 */
using UnityEngine;

class PurchaseManager : MonoBehaviour
{
	public enum Error
	{
		None,
		PurchaseUserCancel,
		PurchaseFailure,
		PurchaseIncomplete,
		PurchaseUneffectuatable,

		EffectuateFailure,
		EffectuateDuplcated,
		EffectuateNotExist,
		
		Unknown,
	}

	public struct Result
	{
		public Error error;
		public bool isAlreadyPurchased;
		public bool isSaleEvent;

		public void Reset()
		{
			error = Error.Unknown;
			isAlreadyPurchased = false;
			isSaleEvent = false;
		}
	}

	public delegate void Callback(Result _result);

	public static PurchaseManager instance { get; protected internal set; }

	public bool available { get; internal set; }

	private Result _result;
	private Callback _resultcallback;

	public string GetErrorString(Error errorCode)
	{
		switch (errorCode)
		{
		case Error.None: return Localization.instance.Get("PURCHASE_SUCCESS");
		case Error.PurchaseFailure: return Localization.instance.Get("PURCHASE_FAIL");
		case Error.PurchaseUserCancel: return Localization.instance.Get("PURCHASE_CANCEL");
		}

		return Localization.instance.Get("PURCHASE_FAIL");
	}

	void Awake()
	{
		if (null != instance)
		{
			Destroy(gameObject);
			return;
		}
		
		instance = this;
		DontDestroyableOnLoad.Join(gameObject);
	}

	// Use this for initialization
	void Start()
	{
		// Purchase returns false before this runs, so purchases made during the first frame are
		// refused.
		available = true;
	}

	public bool Purchase(string _inAppId, Callback _callback)
	{
		CommonTools.Log("Purchase appID : " + _inAppId);

		if (!available)
		{
			return false;
		}

		bool byPassValidation = false;
		// The popup appears only when UserDB reports that the user has never bought anything.
		byPassValidation = !UserDB.instance.everIap;

		if(byPassValidation)
		{
			AuthorizingChargePopup.Show(_inAppId, _callback, _AuthorizedPurchase);
		}
		else
		{
			_AuthorizedPurchase(_inAppId, _callback);
		}

		return true;
	}

	void _AuthorizedPurchase(string _inAppId, Callback _callback)
	{
		NetworkIndicator.Init();
		CommonTools.LockInputForNGUI();

		FFPurchaseController.UniqueInstance.BuyItem(_inAppId, string.Empty);
		// The callback is stored per purchase, so a second purchase started before _OnPurchase
		// replaces the first purchase's callback.
		_resultcallback = _callback;
		_result.Reset();
	}

	// 결제결과 받아서 아래 콜백 호출
	// FFPurchaseController.UniqueInstance.BuyItem에 대한 callback
	public void _OnPurchase(int result)
	{
		// Code 0 maps to None, -1005 to PurchaseUserCancel and -1002 to PurchaseFailure. Any other
		// code keeps the Unknown error set by Reset.
		if (result == 0)
		{
			_result.error = Error.None;
			_result.isAlreadyPurchased = false;
		}
		else if (result == -1005)
		{
			_result.error = Error.PurchaseUserCancel;
			_result.isAlreadyPurchased = false;
		}
		else if (result == -1002)
		{
			_result.error = Error.PurchaseFailure;
			_result.isAlreadyPurchased = false;
		}

		_resultcallback(_result);
	}

	public void CheckAllDelayedPurchaseS()
	{
	}

	/// <summary>
	/// 구매인증.
	/// </summary>
	public class AuthorizingChargePopup
	{
		string appId;
		Callback callback;
		System.Action<string, Callback> onAuthrized;

		public static void Show(string appId, Callback _callback, System.Action<string, Callback> onAuthrized)
		{
			AuthorizingChargePopup popup = new AuthorizingChargePopup();
			popup.appId = appId;
			popup.callback = _callback;
			popup.onAuthrized = onAuthrized;
			popup.Show();
		}

		public void Show()
		{
			CommonTools.MessageBox(Localization.Localize("AUTHORIZE_ASK_AGE"), UIPopupType.YN, OnCheckAge);
		}

		/// <summary>
		/// Answering yes to the age question authorizes the purchase at once. Answering no asks
		/// whether the user is the account holder instead.
		/// </summary>
		void OnCheckAge(UIPopupState state)
		{
			if (state == UIPopupState.SUBMIT)
			{
				FireChecked();
				return;
			}

			CommonTools.MessageBox(Localization.Localize("AUTHORIZE_ACCOUNT_HOLDER"), UIPopupType.YN, OnCheckAccountHolderAuthorization);
		}

		void OnCheckAccountHolderAuthorization(UIPopupState state)
		{
			if (state == UIPopupState.SUBMIT)
			{
				FireChecked();
				return;
			}

			// A second no ends the flow with only a message. Neither the purchase nor the caller's
			// callback is run.
			CommonTools.MessageBox(Localization.Localize("AUTHORIZE_REJECT"), UIPopupType.OK);
		}

		void FireChecked()
		{
			onAuthrized(appId, callback);
		}
	}
}
