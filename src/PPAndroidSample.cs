/*
 * Provides an Android test screen for the plugin. Start JSON-encodes a settings Hashtable,
 * initializes PPPlugController with the string "PPAndroidSample" and sends the settings. OnGUI
 * draws a scrollable log above two columns of buttons, each calling one PPPlugController method;
 * the payment buttons first resend a market setting. Most on… overrides write their own name and a
 * reindented copy of the payload to the log. onPurchase also reads the transaction id from the
 * payload and passes it to finishPurchase.
 */
using UnityEngine;
using System.Collections;

public class PPAndroidSample : PPDelegate
{
    private Vector2 scrollPosition;
    private string logMsg = "log";

    private void Start()
    {
		var JsonField = new Hashtable();
		JsonField.Add("app_id", 1);
		JsonField.Add("app_key", "test_app_key");
		JsonField.Add("app_secret", "test_app_secret");
		JsonField.Add("target_server", PPTargetServer.QA);
		JsonField.Add("log_level", PPLogLevel.DEBUG);
		JsonField.Add("android_target_market", PPAndroidTargetMarket.GOOGLEPLAY);
		JsonField.Add("android_screen_orientation", PPAndroidScreenOrientation.PORTRAIT);
		
		string jsonString = Procurios.Public.JSON.JsonEncode(JsonField);
		
		// initialize must come first, because setProperties calls through the Java object that
		// initialize creates.
		PPPlugController.initialize("PPAndroidSample");
		PPPlugController.setProperties(jsonString);
    }

    private void Update()
    { }

    /// <summary>
    /// The on-screen text is replaced, not appended to, so only the latest message shows. The
    /// console keeps every message in raw form.
    /// </summary>
    private void log(string msg1, string msg2)
    {
        logMsg = msg1 + " \n" + arrangeJson(msg2);
        Debug.Log(msg1 + " " + msg2);
    }

    /// <summary>
    /// Reindents one character at a time, with no tracking of quotes. An opener emits itself, a
    /// newline and one more three-space level. A closer drops a level and goes on a new line. A
    /// comma starts a new line at the current level. {"a":[1,2]} becomes the lines {, then 3 spaces
    /// "a":[, then 6 spaces 1, then 6 spaces 2, then 3 spaces ], then }.
    /// </summary>
    private string arrangeJson(string jsonStr)
    {
        string tab = "   ";

        string newJsonString = string.Empty;
        long depth = 0;
        string c = string.Empty;

        for (int i = 0; i < jsonStr.Length; i++)
        {
            c = jsonStr.Substring(i, 1);
            if (c.Equals("{") || c.Equals("["))
            {
                newJsonString += c + "\n";
                depth++;
                for (int j = 0; j < depth; j++) newJsonString += tab;
            }
            else if (c.Equals("}") || c.Equals("]"))
            {
                newJsonString += "\n";
                depth--;
                // With unbalanced closers, depth goes below zero, and the indent loops then add
                // nothing.
                for (int k = 0; k < depth; k++) newJsonString += tab;
                newJsonString += c;
            }
            else if (c.Equals(","))
            {
                newJsonString += c + "\n";
                for (int l = 0; l < depth; l++) newJsonString += tab;
            }
            else
            {
                newJsonString += c;
            }
        }

        return newJsonString;
    }

    private void OnGUI()
    {
        // The log scrolls inside a fixed 460 by 230 area with the vertical bar always shown. The
        // buttons start below it, at y 250.
        scrollPosition = GUILayout.BeginScrollView(scrollPosition, false, true, GUILayout.Width(460), GUILayout.Height(230));

        if (GUILayout.Button("clear log"))
        {
            logMsg = string.Empty;
        }

        GUILayout.Label(logMsg);
        GUILayout.EndScrollView();

        // top is the top y of both button columns, and buttonY is the step
        // between rows.
        int top = 250;
		int buttonY = 45;

        // Each button moves rect.y down by 45, so the eight buttons in this column run from y 250
        // to y 565.
        Rect rect = new Rect(10, top, 200f, 40f);
        if (GUI.Button(rect, "login"))
        {
            PPPlugController.login();
			Debug.Log("[OnGUI]::login");
        }

        rect.y += buttonY;
        if (GUI.Button(rect, "openDashboard"))
        {
            PPPlugController.openDashboard(1);
			Debug.Log("[OnGUI]::openDashboard");
        }

		rect.y += buttonY;
        if (GUI.Button(rect, "openAchievement"))
        {
            PPPlugController.openAchievement();
			Debug.Log("[OnGUI]::openAchievement");
        }

        rect.y += buttonY;
        if (GUI.Button(rect, "openLeaderboard"))
        {
            PPPlugController.openLeaderboard();
			Debug.Log("[OnGUI]::openLeaderboard");
        }

		rect.y += buttonY;
		if (GUI.Button(rect, "openPromotionBanner"))
		{
			PPPlugController.openPromotionBanner(string.Empty);
			Debug.Log("[OnGUI]::openPromotionBanner");
		}

		rect.y += buttonY;
		if (GUI.Button(rect, "openCustomerCenter"))
		{
			PPPlugController.openCustomerCenter();
			Debug.Log("[OnGUI]::openCustomerCenter");
		}

		rect.y += buttonY;
		if (GUI.Button(rect, "resetDevice"))
		{
			PPPlugController.resetDevice();
			Debug.Log("[OnGUI]::resetDevice");
		}


        rect.y += buttonY;
        if (GUI.Button(rect, "testPayment (In Editor mode)"))
        {
            PPPlugController.purchase("diamond1");
            Debug.Log("[OnGUI]::purchase");
        }

        // The second column starts at x 230, which is 200 wide plus a 20 pixel gap from x 10. It
        // goes back to the top row.
        rect.x += (rect.width + 20);
        rect.y = top;

        if (GUI.Button(rect, "request-get member info"))
        {
			// The {member_id} placeholder stays in the path, and its value travels in jsonParam.
			// The same path is also passed as extraInfo.
			string path = "/members/{member_id}";
			string jsonParam = "{\"member_id\":\"@self\"}";
			string method = "GET";
			bool requireAccessToken = true;
			string extraInfo = path;

            PPPlugController.request(path, jsonParam, method, requireAccessToken, extraInfo);
            Debug.Log("[OnGUI]::request");
        }

        rect.y += buttonY;
        if (GUI.Button(rect, "request-get app info"))
        {
			string path = "/apps/{app_id}";
			string jsonParam = "{\"app_id\":1}";
			string method = "GET";
			bool requireAccessToken = true;
			string extraInfo = path;

            PPPlugController.request(path, jsonParam, method, requireAccessToken, extraInfo);
            Debug.Log("[OnGUI]::request");
        }

        rect.y += buttonY;
        if (GUI.Button(rect, "request-get friend list"))
        {
			string path = "/friend";
			string jsonParam = string.Empty;
			var JsonField = new Hashtable();
			// Paging values are added as strings, so they are encoded as JSON strings rather than
			// numbers.
			JsonField.Add("start", "0");
			JsonField.Add("size", "5");
			jsonParam = Procurios.Public.JSON.JsonEncode(JsonField);
			string method = "GET";
			bool requireAccessToken = true;
			string extraInfo = path;

            PPPlugController.request(path, jsonParam, method, requireAccessToken, extraInfo);
            Debug.Log("[OnGUI]::request");
        }

        rect.y += buttonY;
        if (GUI.Button(rect, "google payment"))
        {
            // Each payment button sends its own market setting right before purchase instead of
            // relying on the one sent by Start or an earlier button.
            var JsonField = new Hashtable();
            JsonField.Add("android_target_market", PPAndroidTargetMarket.GOOGLEPLAY);
            string jsonString = Procurios.Public.JSON.JsonEncode(JsonField);
            PPPlugController.setProperties(jsonString);

            PPPlugController.purchase("consumable");
        }

		rect.y += buttonY;
		if (GUI.Button(rect, "retryUnfinishedPurchase"))
		{
			PPPlugController.retryUnfinishedPurchase();
		}
		
		rect.y += buttonY;
		if (GUI.Button(rect, "retrieveUnfinishedPurchaseItemCount"))
		{
			PPPlugController.retrieveUnfinishedPurchaseItemCount();
		}

		rect.y += buttonY;
		if (GUI.Button(rect, "tstore payment"))
		{
			string testApplicationId = "YOUR_TSTORE_APPLICATION_ID";
            string testProductId = "0900547544";
			var JsonField = new Hashtable();
			JsonField.Add("android_target_market", PPAndroidTargetMarket.TSTORE);
			JsonField.Add("android_tstore_application_id", testApplicationId);
			string jsonString = Procurios.Public.JSON.JsonEncode(JsonField);
			PPPlugController.setProperties(jsonString);

			PPPlugController.purchase(testProductId);
		}

        rect.y += buttonY;
        if (GUI.Button(rect, "olleh payment"))
        {
            string testApplicationId = "YOUR_OLLEH_APPLICATION_ID";
            string testProductId = "1203";
            var JsonField = new Hashtable();
            JsonField.Add("android_target_market", PPAndroidTargetMarket.OLLEHMARKET);
            JsonField.Add("android_olleh_application_id", testApplicationId);
            string jsonString = Procurios.Public.JSON.JsonEncode(JsonField);
            PPPlugController.setProperties(jsonString);

            PPPlugController.purchase(testProductId);
        }

        rect.y += buttonY;
        if (GUI.Button(rect, "oz payment"))
        {
        }

    }

    public override void onLogin(string msg)
    {
        // The handler names itself through reflection, so the log header reads "Receive: onLogin"
        // with no hard-coded name.
        log("Receive: " + System.Reflection.MethodBase.GetCurrentMethod().Name, msg);
    }

    public override void onLoginFail(string msg)
    {
        log("Receive: " + System.Reflection.MethodBase.GetCurrentMethod().Name, msg);
    }

    public override void onLogout(string msg)
    {
        log("Receive: " + System.Reflection.MethodBase.GetCurrentMethod().Name, msg);
    }

	public override void onProfileChange(string msg)
	{
		log("Receive: " + System.Reflection.MethodBase.GetCurrentMethod().Name, msg);
	}

    public override void onViewClose(string msg)
    {
        log("Receive: " + System.Reflection.MethodBase.GetCurrentMethod().Name, msg);
    }

    public override void onPurchase(string msg)
    {
        log("Receive: " + System.Reflection.MethodBase.GetCurrentMethod().Name, msg);

        // The payload must be a JSON object whose "value" object holds transaction_id. Any other
        // shape throws on a cast or lookup, and finishPurchase is then not reached.
        Hashtable root = (Hashtable)Procurios.Public.JSON.JsonDecode(msg);
        Hashtable item = (Hashtable)root["value"];
        string purchaseId = (string)item["transaction_id"];

        // The transaction id goes back through finishPurchase for every purchase this handler
        // receives.
        PPPlugController.finishPurchase(purchaseId);
    }

    public override void onPurchaseFail(string msg)
    {
        log("Receive: " + System.Reflection.MethodBase.GetCurrentMethod().Name, msg);
    }

    public override void onQueryPurchaseProperties(string msg)
    { }

    public override void onIncompletePurchase(string msg)
    {
        log("Receive: " + System.Reflection.MethodBase.GetCurrentMethod().Name, msg);
    }

    public override void onRestoreCompletedPurchases(string msg)
    { }

    public override void onRestoreCompletedPurchasesFail(string msg)
    { }

    public override void onRequest(string msg)
    {
        log("Receive: " + System.Reflection.MethodBase.GetCurrentMethod().Name, msg);
    }

    public override void onRequestFail(string msg)
    {
        log("Receive: " + System.Reflection.MethodBase.GetCurrentMethod().Name, msg);
    }

    public override void onExportContacts(string msg)
    {
        log("Receive: " + System.Reflection.MethodBase.GetCurrentMethod().Name, msg);
    }

    public override void onExportContactsFail(string msg)
    {
        log("Receive: " + System.Reflection.MethodBase.GetCurrentMethod().Name, msg);
    }

    public override void onSendInvitation(string msg)
    {
        log("Receive: " + System.Reflection.MethodBase.GetCurrentMethod().Name, msg);
    }

	public override void onSendInvitationFail(string msg)
	{
		log("Receive: " + System.Reflection.MethodBase.GetCurrentMethod().Name, msg);
	}

	public override void onCheckUseServerSMS(string msg)
	{
		log("Receive: " + System.Reflection.MethodBase.GetCurrentMethod().Name, msg);
	}

	public override void onCheckUseServerSMSFail(string msg)
	{
		log("Receive: " + System.Reflection.MethodBase.GetCurrentMethod().Name, msg);
	}
}
