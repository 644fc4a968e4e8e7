/*
 * Provides an on-screen test harness for the plugin. Start JSON-encodes the settings, logs them,
 * initializes PPPlugController with the string "PPSample" and sends the settings. OnGUI draws a
 * scrollable log above one column of plugin actions and a second column of three GET requests.
 * Each on… override logs its own name and the reindented payload. onQueryPurchaseProperties also
 * pulls out the transaction id and passes it, with empty properties, to setPurchaseProperties.
 */
using UnityEngine;
using System.Collections;

public class PPSample : PPDelegate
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
		// The settings are written to the console before the plugin is touched, so they show
		// whatever initialize does.
		Debug.Log("initialize before..");
		Debug.Log(jsonString);

		PPPlugController.initialize("PPSample");
		// This call needs the Java object that initialize just created.
		PPPlugController.setProperties(jsonString);
    }

    private void Update()
    { }

    private void log(string msg1, string msg2)
    {
        // Only the latest message stays on screen; the console line keeps the payload unformatted.
        logMsg = msg1 + " \n" + arrangeJson(msg2);
        Debug.Log(msg1 + " " + msg2);
    }

    /// <summary>
    /// Reindents by scanning characters: an opener adds a newline and three spaces per level, a
    /// closer goes on its own line one level up, and a comma breaks the line. {"x":1,"y":2} becomes
    /// the lines {, then 3 spaces "x":1, then 3 spaces "y":2, then }. Spaces already in the input
    /// are kept, so pre-formatted JSON gains extra breaks.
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
        scrollPosition = GUILayout.BeginScrollView(scrollPosition, false, true, GUILayout.Width(460), GUILayout.Height(230));

        if (GUILayout.Button("clear log"))
        {
            logMsg = string.Empty;
        }

        GUILayout.Label(logMsg);
        GUILayout.EndScrollView();

        // left holds the y where both columns start, and buttonY is the step between rows.
        int left = 250;
        int buttonY = 45;

        // The eight buttons here run from y 250 down to y 565.
        Rect rect = new Rect(10, left, 200f, 40f);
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

        // The second column starts at x 230, just right of the first, and goes back to the
        // starting y.
        rect.x += (rect.width + 20);
        rect.y = left;

        if (GUI.Button(rect, "request-get member info"))
        {
            // The placeholder stays in the path, and its value is sent in jsonParam.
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
            JsonField.Add("start", "0");
            JsonField.Add("size", "5");
            jsonParam = Procurios.Public.JSON.JsonEncode(JsonField);
            string method = "GET";
            bool requireAccessToken = true;
            string extraInfo = path;

            PPPlugController.request(path, jsonParam, method, requireAccessToken, extraInfo);
            Debug.Log("[OnGUI]::request");
        }
    }

    public override void onLogin(string msg)
    {
        // Reflection supplies the handler's own name for the log header.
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
    }

    public override void onPurchaseFail(string msg)
    {
        log("Receive: " + System.Reflection.MethodBase.GetCurrentMethod().Name, msg);
    }

    public override void onQueryPurchaseProperties(string msg)
    {
        log("Receive: " + System.Reflection.MethodBase.GetCurrentMethod().Name, msg);


        // The payload must hold a "value" object with a string transaction_id. Otherwise a cast or
        // a lookup on null throws before setPurchaseProperties.
        Hashtable root = (Hashtable)Procurios.Public.JSON.JsonDecode(msg);
        Hashtable item = (Hashtable)root["value"];
        string purchaseId = (string)item["transaction_id"];
        // Empty properties are sent, and setPurchaseProperties only logs a message.
        string purchaseProperties = string.Empty;

        PPPlugController.setPurchaseProperties(purchaseId, purchaseProperties);
    }

    public override void onIncompletePurchase(string msg)
    {
        log("Receive: " + System.Reflection.MethodBase.GetCurrentMethod().Name, msg);
    }

    public override void onRestoreCompletedPurchases(string msg)
    {
        log("Receive: " + System.Reflection.MethodBase.GetCurrentMethod().Name, msg);
    }

    public override void onRestoreCompletedPurchasesFail(string msg)
    {
        log("Receive: " + System.Reflection.MethodBase.GetCurrentMethod().Name, msg);
    }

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
