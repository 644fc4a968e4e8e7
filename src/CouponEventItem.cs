/*
 * One row in the coupon event list. SetEvent reads the event's dictionary fields, shows the title
 * and description, keeps the serial, type and description for the panel to pass on, and starts an
 * icon download.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CouponEventItem : MonoBehaviour {
	
	public UILabel title;

	public UILabel desc;
	public UITexture iconTexture;
	public UITexture defaultTexture;

	public string event_desc;
	public long event_srl;
	public int event_type;

	void Awake ()
	{

	}

	void Start ()
	{

	}

	public void SetEvent(object obj)
	{
		Dictionary<string, object> dic = obj as Dictionary<string, object>;

		event_srl = System.Convert.ToInt64( dic["EVENT_SRL"] ) ;

		string url = dic["ICON_URL"].ToString();
		string titleText = dic["EVENT_NAME"].ToString();

		event_desc = dic["EVENT_DESC"].ToString();
		event_type = System.Convert.ToInt32( dic["EVENT_TYPE"] );

		title.text = titleText;
		desc.text = event_desc;

		// The icon stays hidden until the download succeeds; on an error the default texture is
		// shown instead.
		iconTexture.enabled = false;
		StartCoroutine(DownloadIcon(url));
	}

	IEnumerator DownloadIcon(string url)
	{
		WWW www = new WWW (url);
		yield return www;

		if (www.error != null)
		{
			CommonTools.Log(www.error);
			iconTexture.enabled = false;
			defaultTexture.gameObject.SetActive(true);
		}
		else if (www.isDone)
		{
			iconTexture.enabled = true;
			iconTexture.mainTexture = www.texture;
			defaultTexture.gameObject.SetActive(false);
		}
		yield return null;
	}
}
