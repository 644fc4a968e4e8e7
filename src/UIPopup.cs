/*
 * A dialog built on a MessageBox that shows a title and text and has up to three buttons, all of
 * which report to one ClickDelegate. Start fills the MessageBox, hooks the buttons and registers
 * with UIPopupTracker. The first click goes through callDelegte, which locks input, calls the
 * delegate and fades every child widget; animateDestroy then unlocks input and destroys the
 * object. OnDestroy unhooks the buttons, unlocks input again and deregisters. Layout helpers move
 * the buttons relative to where they already are, so calling one more than once adds up.
 */
using UnityEngine;
using OpenRecJson;

/// <summary>
/// Interaction with this UIPopup class is as follows:
/// => MessageBox's popupDelegate ==> UIPopup OK handler ==> UIPopup popupDelegate
/// </summary>

[AddComponentMenu("NGUI/Interaction/Popup")]
public class UIPopup : MonoBehaviour
{
	public UISprite			bg;
	public GameObject		innerObject;
	public UIEventListener	submitButton;
	public UIEventListener	cancelButton;
	public UIEventListener	thirdButton;
	public string			mainText;
	public string			titleText;
	/// <summary>
	/// Set by SetClickDelegate and called at most once, from callDelegte, with the pressed button's
	/// state; if it is null, a click only fades and destroys the popup.
	/// </summary>
	private ClickDelegate	_popupDelegate;
	/// <summary>
	/// Gets the title, the text, the inner object, the frame size and the content pivot; Start and
	/// most helpers use it directly.
	/// </summary>
	public MessageBox 		_messageBox;
	/// <summary>
	/// Becomes true on the first click so that further clicks during the fade are ignored;
	/// animateDestroy clears it.
	/// </summary>
	private bool			_destroy = false;
	/// <summary>
	/// costPanel, ownPanel and warningPanel are optional: SetCost and SetWarning return at once
	/// when their panel is null.
	/// </summary>
	public GameObject 		costPanel;
	public GameObject 		ownPanel;
	public GameObject 		warningPanel;

	// tutorialINによる演出保護
	public bool				isInspectionBanner = false;

	void Start()
	{
		if( isInspectionBanner == true ) {
			_messageBox.isInspectionBanner = isInspectionBanner;
		}

		if (innerObject != null) {
			_messageBox.AddInnerObject(innerObject);
		}

		// Each button is optional here; assigning onClick replaces any handler that was set before
		// on that listener.
		if (submitButton) {
			submitButton.onClick = onSubmitClicked;
		}
		if (cancelButton) {
			cancelButton.onClick = onCancelClicked;
		}
		if (thirdButton) {
			thirdButton.onClick = onThirdClicked;
		}
		if(_messageBox)
		{
			_messageBox.ChangeDesc(titleText, mainText);
		}

		if (FETutorial.IsActive()) {
			FETutorial.inst.ClearCheck (TutorialData.ClearCheckTiming.OpenCommonPopup);
		}

		// Paired with OnExitPopup in OnDestroy, so the tracker counts this popup from Start until
		// the object is destroyed.
		UIPopupTracker.OnAddPopup(gameObject);
	}

	/// <summary>
	/// OnDestroy clears only the buttons that are assigned, then unlocks input and tells the tracker
	/// the popup closed.
	/// </summary>
	void OnDestroy()
	{
		// Clearing the handlers stops the listeners from calling back into this popup after it is
		// gone.
		if (submitButton) {
			submitButton.onClick = null;
		}
		if (cancelButton) {
			cancelButton.onClick = null;
		}
		if (thirdButton) {
			thirdButton.onClick = null;
		}

		// These fields are cleared after the null checks above, so layout helpers called after
		// OnDestroy find no buttons.
		submitButton = null;
		cancelButton = null;
		thirdButton = null;

		// 入力をアンロック
		CommonTools.UnlockInputForNGUI();

		// Even with the unlock in animateDestroy, this unlock is needed for a popup destroyed some
		// other way than the click fade; after a click, the unlock runs twice.
		if (FETutorial.IsActive()) {
			FETutorial.inst.ClearCheck (TutorialData.ClearCheckTiming.CloseCommonPopup);
		}

		UIPopupTracker.OnExitPopup(gameObject);
	}

	// ポップアップイベント（ゲームの終了）
	public static void OnOkAppQuit(UIPopupState state)
	{
		// Static handler meant for SetClickDelegate; it acts only on SUBMIT and ignores CANCEL and
		// THIRD.
		if (state == UIPopupState.SUBMIT)
		{
			GameApp.UniqueInstance.Quit();
		}
	}

	public static void OnOkReLogin(UIPopupState state)
	{
		// Recording is reset before the relaunch, so it is stopped before the scene is restarted.
		if (state == UIPopupState.SUBMIT)
		{
			// OpenRecの録画を停止
			OpenRecInstance.instance.ResetOpenrec();

			// アプリを再起動
			RelaunchScene.Go();
		}
	}

	public void ChangeButtonName(UIPopupState buttonType , string text)
	{
		// Writes the text straight into the button's UILabel and clears the UILocalize enable flag
		// first, when there is a UILocalize. A state other than the three handled changes nothing.
		switch(buttonType)
		{
		case UIPopupState.SUBMIT:
			UILocalize loc1 = submitButton.GetComponentInChildren<UILocalize>();
			// loc1がnullの場合は更新対象ではないのでスルー
			if(loc1 != null)
				loc1.enable = false;
			submitButton.GetComponentInChildren<UILabel>().text = text;
			break;
		case UIPopupState.CANCEL:
			UILocalize loc2 = cancelButton.GetComponentInChildren<UILocalize>();
			// loc2がnullの場合は更新対象ではないのでスルー
			if(loc2 != null)
				loc2.enable = false;
			cancelButton.GetComponentInChildren<UILabel>().text = text;
			break;
		case UIPopupState.THIRD:
			UILocalize loc3 = thirdButton.GetComponentInChildren<UILocalize>();
			// loc3がnullの場合は更新対象ではないのでスルー
			if(loc3 != null)
				loc3.enable = false;
			thirdButton.GetComponentInChildren<UILabel>().text = text;
			break;
		}
	}

	public void ChangeButton(UIPopupState buttonType ,string text, string spriteName, string text2, bool resetPos = true)
	{
		// ボタンの分岐
		Transform trans = null;
		// Whichever button is chosen, it must have the children "Label", "Sprite" and "Label2",
		// which are searched by those names below.
		switch(buttonType)
		{
		case UIPopupState.SUBMIT:
			trans = submitButton.transform;
			break;
		case UIPopupState.CANCEL:
			trans = cancelButton.transform;
			break;
		case UIPopupState.THIRD:
			trans = thirdButton.transform;
			break;
		}
		
		// 共有テキストを設定
		UILabel label = trans.FindChild("Label").GetComponent<UILabel>();
		// With resetPos, the parts are laid out around the button's centre: the main label is
		// right-pivoted at x=-15, the icon is centred at x=11 and the second label is left-pivoted
		// at x=25, so they read text, icon, text2.
		if(resetPos)
		{
			label.pivot = UIWidget.Pivot.Right;
			label.transform.localPosition = new Vector3(-15,label.transform.localPosition.y,label.transform.localPosition.z);
		}
		label.text = text;
		
		// アイコン画像を設定
		UISprite sprite = trans.FindChild("Sprite").GetComponent<UISprite>();
		if(resetPos)
		{
			sprite.pivot = UIWidget.Pivot.Center;
			sprite.transform.localPosition = new Vector3(11,sprite.transform.localPosition.y,sprite.transform.localPosition.z);
		}
		sprite.gameObject.SetActive(true);
		sprite.spriteName = spriteName;
		
		// 加算テキストの変更
		UILabel label2 = trans.FindChild("Label2").GetComponent<UILabel>();
		if(resetPos)
		{
			label2.pivot = UIWidget.Pivot.Left;
			label2.transform.localPosition = new Vector3(25,label2.transform.localPosition.y,label2.transform.localPosition.z);
		}
		label2.gameObject.SetActive(true);
		label2.text = text2;
	}

	public void ChangeTitle(string strTitle)
	{
		// Stored as well as sent, so titleText stays the same as the title on screen.
		titleText = strTitle;
		_messageBox.ChangeTitle(titleText);
	}

	public void SetCost(int sale_type, int price)
	{
		if(costPanel == null) {
			return;
		}
		
		// sale_type picks the currency: 0 gold (shown from UserDB silver), 1 crystal, 2 real
		// money, 3 honor, 4 guild points, 5 arena, 6 ranking event. Any other value leaves the
		// panel as it is. {0:n0} adds group separators, so 12345 becomes "12,345" in an English
		// culture.
		if(sale_type == 0)	// ゴールド
		{
			costPanel.transform.FindChild("CostLabel").GetComponent<UILabel>().text = string.Format("{0:n0}", price);
			costPanel.transform.FindChild("CostIcon").GetComponent<UISprite>().spriteName = "Info_Coin_Icon";
			if(ownPanel != null)
			{
				ownPanel.transform.FindChild("OwnLabel").GetComponent<UILabel>().text = string.Format("{0:n0}", UserDB.instance.silver);
				ownPanel.transform.FindChild("OwnIcon").GetComponent<UISprite>().spriteName = "Info_Coin_Icon";
			}
		}
		else if (sale_type == 1)	// クリスタル
		{
			costPanel.transform.FindChild("CostLabel").GetComponent<UILabel>().text = string.Format("{0:n0}", price);
			costPanel.transform.FindChild("CostIcon").GetComponent<UISprite>().spriteName = "Info_Crystal_Icon";
			if(ownPanel != null)
			{
				ownPanel.transform.FindChild("OwnLabel").GetComponent<UILabel>().text = string.Format("{0:n0}", UserDB.instance.crystal);
				ownPanel.transform.FindChild("OwnIcon").GetComponent<UISprite>().spriteName = "Info_Crystal_Icon";
			}
		}
		else if (sale_type == 3)	// 名誉
		{
			costPanel.transform.FindChild("CostLabel").GetComponent<UILabel>().text = string.Format("{0:n0}", price);
			costPanel.transform.FindChild("CostIcon").GetComponent<UISprite>().spriteName = "Info_HonorPoint_Icon";
			if(ownPanel != null)
			{
				ownPanel.transform.FindChild("OwnLabel").GetComponent<UILabel>().text = string.Format("{0:n0}", UserDB.instance.honor);
				ownPanel.transform.FindChild("OwnIcon").GetComponent<UISprite>().spriteName = "Info_HonorPoint_Icon";
			}
		}
		else if (sale_type == 2)	// リアルマネー
		{
			// Real money has no icon and no owned amount: the price gets the GetCashType suffix,
			// and when an own panel exists it is hidden and the cost panel moves to y=-90 to take
			// its place.
			costPanel.transform.FindChild("CostLabel").GetComponent<UILabel>().text = string.Format("{0:n0}{1}", price , GetCashType());
			costPanel.transform.FindChild("CostIcon").gameObject.SetActive(false);
			if(ownPanel != null)
			{
				ownPanel.SetActive(false);
				// ずらす
				costPanel.transform.localPosition = new Vector3(costPanel.transform.localPosition.x, -90f, costPanel.transform.localPosition.z);
			}
		}
		else if (sale_type == 4)	// ギルドポイント
		{
			costPanel.transform.FindChild("CostLabel").GetComponent<UILabel>().text = string.Format("{0:n0}", price);
			UISprite guildSprite = costPanel.transform.FindChild("CostIcon").GetComponent<UISprite>();
			guildSprite.spriteName = "icon_guild_point";
			// MakePixelPerfect resets the sprite to its native size before the 0.7 scale, so
			// calling this again does not shrink it further.
			guildSprite.MakePixelPerfect();
			guildSprite.transform.localScale = new Vector3(guildSprite.transform.localScale.x * 0.7f, guildSprite.transform.localScale.y * 0.7f, guildSprite.transform.localScale.z);

			if(ownPanel != null)
			{
				ownPanel.transform.FindChild("OwnLabel").GetComponent<UILabel>().text = string.Format("{0:n0}", UserDB.instance.guildPoint);
				guildSprite = ownPanel.transform.FindChild("OwnIcon").GetComponent<UISprite>();
				guildSprite.spriteName = "icon_guild_point";
				guildSprite.MakePixelPerfect();
				guildSprite.transform.localScale = new Vector3(guildSprite.transform.localScale.x * 0.7f, guildSprite.transform.localScale.y * 0.7f, guildSprite.transform.localScale.z);
			}
		}
		// 闘技場
		else if (sale_type == 5)
		{
			costPanel.transform.FindChild("CostLabel").GetComponent<UILabel>().text = string.Format("{0:n0}", price);
			costPanel.transform.FindChild("CostIcon").GetComponent<UISprite>().spriteName = "arena_point";
			if(ownPanel != null)
			{
				ownPanel.transform.FindChild("OwnLabel").GetComponent<UILabel>().text = string.Format("{0:n0}", UserDB.instance.arenaPoint);
				ownPanel.transform.FindChild("OwnIcon").GetComponent<UISprite>().spriteName = "arena_point";
			}
		}
		// ランキングイベント
		else if (sale_type == 6)
		{
			costPanel.transform.FindChild("CostLabel").GetComponent<UILabel>().text = string.Format("{0:n0}", price);
			costPanel.transform.FindChild("CostIcon").GetComponent<UISprite>().spriteName = "rankingevent_point_icon";
			if(ownPanel != null)
			{
				ownPanel.transform.FindChild("OwnLabel").GetComponent<UILabel>().text = string.Format("{0:n0}", UserDB.instance.userCustomEventPoint);
				ownPanel.transform.FindChild("OwnIcon").GetComponent<UISprite>().spriteName = "rankingevent_point_icon";
			}
		}
	}
	
	public void  SetType(UIPopupType type)
	{
		// OKボタンのポジションを変更しないために抽出しておく
		Vector3 submit_posititon = submitButton.transform.localPosition;
		switch(type)
		{
		case UIPopupType.OK:
			// ボタンの消去
			cancelButton.gameObject.SetActive(false);
			thirdButton.gameObject.SetActive(false);
			// ポジションの変更
			submitButton.transform.localPosition = new Vector3(0f, submit_posititon.y, submit_posititon.z);
			break;
		case UIPopupType.YN:
			// ポジションの変更
			cancelButton.transform.localPosition = new Vector3(-cancelButton.GetComponent<BoxCollider>().size.x/2f - 5f, submit_posititon.y, submit_posititon.z);
			thirdButton.gameObject.SetActive(false);
			submitButton.transform.localPosition = new Vector3(submitButton.GetComponent<BoxCollider>().size.x/2f + 5f, submit_posititon.y, submit_posititon.z);
			break;
		case UIPopupType.THIRD:
			// ポジションの変更
			cancelButton.transform.localPosition = new Vector3(-cancelButton.GetComponent<BoxCollider>().size.x - 10f, submit_posititon.y, submit_posititon.z);
			thirdButton.transform.localPosition = new Vector3(0, submit_posititon.y, submit_posititon.z);
			submitButton.transform.localPosition = new Vector3(submitButton.GetComponent<BoxCollider>().size.x + 10f, submit_posititon.y, submit_posititon.z);
			break;
		}
	}


	/// <summary>
	/// Same as SetType for OK and YN; THIRD leaves every button where it is.
	/// </summary>
	public void  SetTypeJP(UIPopupType type)
	{
		// OKボタンのポジションを変更しないために抽出しておく
		Vector3 submit_posititon = submitButton.transform.localPosition;
		switch(type)
		{
		case UIPopupType.OK:
			// ボタンの消去
			cancelButton.gameObject.SetActive(false);
			thirdButton.gameObject.SetActive(false);
			// ポジションの変更
			submitButton.transform.localPosition = new Vector3(0f, submit_posititon.y, submit_posititon.z);
			break;
		case UIPopupType.YN:
			// ポジションの変更
			cancelButton.transform.localPosition = new Vector3(-cancelButton.GetComponent<BoxCollider>().size.x/2f - 5f, submit_posititon.y, submit_posititon.z);
			thirdButton.gameObject.SetActive(false);
			submitButton.transform.localPosition = new Vector3(submitButton.GetComponent<BoxCollider>().size.x/2f + 5f, submit_posititon.y, submit_posititon.z);
			break;
		case UIPopupType.THIRD:
			break;
		}
	}

	public void SetWarning(string warningMsg)
	{
		if (warningPanel == null) {
			return;
		}

		UILabel uiLabelSingle = warningPanel.transform.FindChild("LabelWarningSingle").GetComponent<UILabel>();
		UILabel uiLabel1 = warningPanel.transform.FindChild("LabelWarning1").GetComponent<UILabel>();
		UILabel uiLabel2 = warningPanel.transform.FindChild("LabelWarning2").GetComponent<UILabel>();

		// This guard only catches a missing UILabel component; the labels are found by child name.
		if (uiLabelSingle == null || uiLabel1 == null || uiLabel2 == null)
		{
			return;
		}

		// Text without "|" goes into the single label. "A|B" fills the two labels with "A" and
		// "B"; in "A|B|C" the "C" is dropped.
		if (warningMsg.Contains("|") == false)
		{
			uiLabelSingle.text = warningMsg;
			uiLabel1.gameObject.SetActive(false);
			uiLabel2.gameObject.SetActive(false);
		}
		else
		{
			uiLabelSingle.gameObject.SetActive(false);

			string[] msgs = warningMsg.Split('|');
			try
			{
				uiLabel1.text = msgs[0];
				uiLabel2.text = msgs[1];
			}
			catch (System.Exception e)
			{
				CommonTools.LogError("UIPopup SetWarning is Array Error! " + e);
			}
		}
	}

	/// <summary>
	/// Meant for the three-button layout. The cancel background gets 40 narrower and moves 20 left;
	/// the third and submit backgrounds get 20 wider and move 30 and 10 left. These are added to
	/// the current values, so calling this twice doubles the change.
	/// </summary>
	public void ScaleThirdPopupButton()
	{
		// thirdButton
		Transform bg_cancel = cancelButton.transform.FindChild("Background").transform;
		bg_cancel.localScale += new Vector3(-40, 0, 0);
		cancelButton.transform.localPosition += new Vector3(-20, 0, 0);
		
		Transform bg_third = thirdButton.transform.FindChild("Background").transform;
		bg_third.localScale += new Vector3(20, 0, 0);
		thirdButton.transform.localPosition += new Vector3(-30, 0, 0);
		
		Transform bg_sub = submitButton.transform.FindChild("Background").transform;
		bg_sub.localScale += new Vector3(20, 0, 0);
		submitButton.transform.localPosition += new Vector3(-10, 0, 0);
	}

	public void SetContentsPivot(UIWidget.Pivot pivot)
	{
		_messageBox.content.pivot = pivot;
	}

	public void SetFrameSize(float width = 430f, float height = 300f)
	{
		// The frame is at least 430x300. Buttons move down by half of the extra height: a height
		// of 400 moves them 50 down, and the default size moves them not at all. The shift is
		// added to their current position.
		if (height < 300f) height = 300f;
		if (width < 430f) width = 430f;
		_messageBox.SetFrameSize(width, height);
		// ボタンの配置
		thirdButton.transform.localPosition -= new Vector3(0f, (height - 300f) / 2f, 0f );
		submitButton.transform.localPosition -= new Vector3(0f, (height - 300f) / 2f, 0f );
		cancelButton.transform.localPosition -= new Vector3(0f, (height - 300f) / 2f, 0f );
	}

	// Callback registration
	public void SetClickDelegate( ClickDelegate del )
	{
		_popupDelegate = del;
	}

	public void ResetPosition()
	{
		// Only runs when there is an inner object. The cost panel goes to y=-137 when an own panel
		// exists and to y=-90 otherwise; the first assignment is always overwritten.
		if (innerObject != null)
		{
			Vector3 pos = costPanel.transform.localPosition;
			costPanel.transform.localPosition = new Vector3(pos.x, -90f, pos.z);
			if (ownPanel != null) {
				costPanel.transform.localPosition = new Vector3(pos.x, -137f, pos.z);
			} else {
				costPanel.transform.localPosition = new Vector3(pos.x, -90f, pos.z);
			}
		}
	}

	// Handler OK button
	void onSubmitClicked(GameObject go)
	{
		callDelegte(UIPopupState.SUBMIT);
	}

	// Handler Cancel button
	void onCancelClicked(GameObject go)
	{
		callDelegte(UIPopupState.CANCEL);
	}

	// Handler Third button
	void onThirdClicked(GameObject go)
	{
		callDelegte(UIPopupState.THIRD);
	}

	void callDelegte(UIPopupState state)
	{
		if (_destroy == false) {
			_destroy = true;

			// 入力をロック
			CommonTools.LockInputForNGUI();

			// The widgets are collected before the delegate runs, so widgets the delegate adds are
			// not faded. With no child widgets no tween starts, and nothing calls animateDestroy.
			UIWidget[] widgetList = base.GetComponentsInChildren<UIWidget>();

			// Each widget tweens to transparent white over 0.3 seconds with ease-out, and each
			// tween calls animateDestroy on this object when it ends.
			Color alphaColor = new Color(1.0f, 1.0f, 1.0f, 0f);
			float duration = 0.3f;

			if (_popupDelegate != null) {
				_popupDelegate(state);
			}

			foreach (UIWidget widget in widgetList) {
				TweenColor tweenColor = TweenColor.Begin(widget.gameObject, duration, alphaColor);
				tweenColor.method = UITweener.Method.EaseOut;
				tweenColor.eventReceiver = gameObject;
				tweenColor.callWhenFinished = "animateDestroy";
				tweenColor.Play(true);
			}
		}
	}

	void animateDestroy()
	{
		// Can be reached once per faded widget; the first call destroys the object.
		_destroy = false;
		// 入力をアンロック
		CommonTools.UnlockInputForNGUI();
		Destroy(gameObject);
	}
	
	public string GetCashType()
	{
		// Appended after the formatted price in the real-money branch of SetCost.
		return " 円";
	}

	public void OnUnitmgrBtnClick()
	{
		// Recording is stopped and the music started before the scene loads.
		OpenRecInstance.instance.AutoStopRecording(null);

		BGMPlayer.PlayMusic();
		CommonTools.LoadLevel("UnitMgrScene", true, false, false);
	}
}
