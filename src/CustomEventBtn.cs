/*
 * Drives a button that opens the custom event scene. On click, when eventName is customevent, it
 * downloads the event image and the shop banner if their paths and URLs are known, saves them as
 * PNG files, and then requests the event info. The result is stored in in-memory prefs and the
 * event scene is loaded.
 */
using UnityEngine;
using System.Collections;	// IEnumerator
using System.Collections.Generic;
using System.IO;

public class CustomEventBtn : MonoBehaviour 
{
	public UISprite iconImage;
	public UILabel title;

	public string eventName;

	// Use this for initialization
	void Start () 
	{
		iconImage.spriteName = GameDB.instance.GetBalanceSettingStrValue("ranking_event_btn");
		title.text = Localization.instance.Get ("CUSTOMEVENT_TITLE");
	}
	
	void OnClickEvent () 
	{
		if(this.eventName == "customevent")
		{
			CommonTools.Log("customevent");
			string datapath = UserDB.instance.customevent.imageName;
			string imageUrl = UserDB.instance.customevent.imageUrl;
			string shopImageUrl = GameDB.instance.GetBalanceSettingStrValue("ranking_event_shop_banner");
			string[] shopImageSplitUrl = shopImageUrl.Split('/');
			// Split always returns at least one element, so the local name is the URL's last
			// segment under the persistent data path: a URL ending in banner.png becomes
			// persistentDataPath/banner.png.
			string shopImageName = shopImageSplitUrl.Length > 0 ? Application.persistentDataPath + "/" + shopImageSplitUrl[shopImageSplitUrl.Length - 1] : string.Empty;

			if((!string.IsNullOrEmpty(datapath) && !string.IsNullOrEmpty(imageUrl)) || (!string.IsNullOrEmpty(shopImageUrl) && !string.IsNullOrEmpty(shopImageName)))
			{
				StartCoroutine(DownloadEventData(datapath, imageUrl, shopImageName, shopImageUrl));
			}
			else
			{
				StartCoroutine(NetworkManager.instance.RequestGetCustomEventInfo (UserDB.instance.customevent.eventsrl, OnCustomEventInfoResult));
			}
		}
	}

	void OnScoreRankTable()
	{

	}

	IEnumerator DownloadEventData(string datapath, string imageUrl, string shopImageName, string shopImageUrl)
	{
		NetworkIndicator.Init();
		if(!string.IsNullOrEmpty(imageUrl) && !string.IsNullOrEmpty(datapath))
		{
			// The downloads run one after another, and the info request starts only after both
			// finish.
			yield return StartCoroutine(Download(datapath, imageUrl));
		}
		
		if(!string.IsNullOrEmpty(shopImageUrl) && !string.IsNullOrEmpty(shopImageName))
		{
			yield return StartCoroutine(Download(shopImageName, shopImageUrl));
		}
		NetworkIndicator.Close();
		
		StartCoroutine(NetworkManager.instance.RequestGetCustomEventInfo (UserDB.instance.customevent.eventsrl, OnCustomEventInfoResult));
		
		yield return null;
	}

	void OnCustomEventInfoResult(Dictionary<string, object> result, string error)
	{
		// Errors are only logged; the scene is not loaded.
		if (string.IsNullOrEmpty(error) == false)
		{
			CommonTools.LogError("error : " + error);
			return;
		}

		MemPlayerPrefs.instance.SetString ("CustomEvent", "customevent");
		MemPlayerPrefs.instance.SetObject ("CustomEventInfo", result);
		CommonTools.LoadLevel("CustomEventScene", false, true);
	}

	IEnumerator Download(string datapath, string imageUrl)
	{
		using (WWW www = new WWW(imageUrl))
		{
			yield return www;
			// The fetched texture is re-encoded to PNG before it is written, whatever format the
			// server sent.
			Texture2D texTmp = www.texture;
			
			if(!string.IsNullOrEmpty(datapath))
			{
				FileStream fs;
				byte[] bytes = texTmp.EncodeToPNG();
				
				fs = new FileStream(datapath, FileMode.Create, FileAccess.Write);
				try
				{
					fs.Write(bytes, 0, bytes.Length);
				}
				finally
				{
					fs.Close();

					// Because this sits in finally, the downloaded flag is set even when the write
					// throws.
					UserDB.instance.customevent.downloaded = true;
				}
			}
		}
	}
}
