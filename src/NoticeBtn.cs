/*
 * Opens the EventNotice scene when a stored notice exists or a webview URL is configured;
 * otherwise it shows an OK popup.
 */
using UnityEngine;

public class NoticeBtn : MonoBehaviour
{
	private void OnOpenNotice()
	{
		bool bNotice = false;
		string strUrl = GameDB.instance.GetBalanceSettingStrValue ("event_notice_webview_url");
		bNotice = UserDB.instance.LoadEventNotice();
		// A non-empty URL forces the scene to open even when the stored notice check returned
		// false.
		if(string.IsNullOrEmpty(strUrl) == false)
		{
			bNotice = true;
		}
		
		if (bNotice)
		{
			CommonTools.LoadLevel("EventNotice", false);
		}
		else
		{
			CommonTools.MessageBox(Localization.instance.Get("NOTICE_EMPTY"), UIPopupType.OK);
		}
	}
}
