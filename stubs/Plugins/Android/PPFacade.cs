// Stands in for the PmangPlus (BribevelPlus) Android facade com.pmangplus.unity3d.PPFacade. Nobody
// is signed in here and nothing is bought: login, purchase and requests answer failed to the object
// named in initialize; no banner or customer center opens.
using UnityEngine;

namespace AndroidPlugins
{
	[JavaClass("com.pmangplus.unity3d.PPFacade")]
	public class PPFacade
	{
		const string NotSignedIn = "{\"response_code\":-1,\"message\":\"not signed in\"}";

		string _gameObject;

		public void initialize(GameActivity activity, string gameObject) { _gameObject = gameObject; }
		public void setProperties(string jsonString) { }
		public void resetDevice() { }
		public void login() { GameActivity.Send(_gameObject, "onLoginFail", NotSignedIn); }
		public bool purchase(string storeInAppId) { GameActivity.Send(_gameObject, "onPurchaseFail", NotSignedIn); return true; }
		public void finishPurchase(string purchaseId) { }
		public void request(string path, string jsonParam, string method, bool requireAccessToken, string extraInfo) { GameActivity.Send(_gameObject, "onRequestFail", NotSignedIn); }
		public bool openPromotionBanner(string selectionByKeyword) { return false; }
		public bool openCustomerCenter() { return false; }
	}
}
