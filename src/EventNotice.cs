/*
 * Shows event banners one at a time on a notice screen, then goes on to the main menu. Start
 * copies the user's event list, sorts it by ascending priority and downloads each event's image in
 * turn into a PNG cached under the persistent data path. Only after every download has ended is
 * the first banner shown. Each close can record a no-more choice and then moves to the next
 * banner. When the last banner is closed, a webview banner is shown once if a URL is configured,
 * and the close after that loads the MainMenu level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

public class EventNotice : MonoBehaviour 
{
	public UITexture  eventTexture;
	/// <summary>
	/// Banner on display; GoNextBanner always sets it to EventList[0].
	/// </summary>
	private UserDB.gameEvent currentEvent;
	
	private List<UserDB.gameEvent> EventList;

	public UITexture 	bg;

	public GameObject 	eventText;
	public UIDraggablePanel panel;
	public UICheckbox 	noMoreCheckBox;

	public WebViewBanner webviewBanner;

	void Awake () 
	{
	}

	/// <summary>
	/// Set once every download has ended, whether or not it succeeded; OnCloseEvent ignores closes
	/// until then.
	/// </summary>
	private bool downloaded;
	// Use this for initialization
	void Start () 
	{
		//////////////////////////////////
		///대쉬보드 배경 그림 2012.10.08
		bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage( "mainmenu_0" ) as Texture;
		//////////////////////////////////
		eventText.SetActive(false);
		eventTexture.gameObject.SetActive(false);
		EventList = new List<UserDB.gameEvent>(UserDB.instance.gameEventList);
		// Ascending order, so the event with the lowest priority value is shown first.
		EventList.Sort(new Comparison<UserDB.gameEvent>(CompareEvent));

		StartCoroutine(DownloadEventData());
	}

	/// <summary>
	/// Orders by priority only: priorities 3 and 1 return 1, which places the event with 1 first.
	/// Ties return 0, and List.Sort is not stable, so events with equal priority may come out in
	/// any order.
	/// </summary>
	int CompareEvent(UserDB.gameEvent a, UserDB.gameEvent b)
	{
		if(a.priority > b.priority) return 1;
		if(a.priority < b.priority) return -1;
		
		return 0;
	}

	/// <summary>
	/// Asks UserDB to save its event-notice state; an exception is only logged, so destruction
	/// continues.
	/// </summary>
	void OnDestroy()
	{
		try
		{
			UserDB.instance.SaveEventNotice();	
		}
		catch(Exception e)
		{
			Debug.LogError( e.Message );
		}
	}
	
	/// <summary>
	/// Each Download is awaited before the next one starts, so images arrive one after another in
	/// sorted order.
	/// </summary>
	IEnumerator DownloadEventData()
	{
		NetworkIndicator.Init();

		foreach( UserDB.gameEvent e  in EventList )
		{
			yield return StartCoroutine( Download( e ) );
		}

		NetworkIndicator.Close();
		downloaded = true;
		GoNextBanner(true);
		
		yield return null;
	}

	IEnumerator Download(UserDB.gameEvent e)
	{
		// The path is keyed by the event's serial, so an image already saved for that serial is
		// reused without a network request.
		e.datapath = Application.persistentDataPath + "/event_" + e.srl + ".png";

		Texture2D texture = null;
		bool exists = File.Exists(e.datapath);
		if(exists == false)
		{
			using(WWW www = new WWW(e.imageUrl))
			{
				yield return www;
				if(string.IsNullOrEmpty(www.error) == false)
				{
					Debug.LogError( www.error );
					// An empty datapath makes AttachTexture hide the image for this event.
					e.datapath = string.Empty;
					yield break;
				}
				
				texture = www.texture;
				// The downloaded texture is encoded to PNG before it is written, so the cache
				// always holds PNG data under the .png name.
				byte[] bytes= texture.EncodeToPNG();
				try
				{
					FileStream file = File.Create(e.datapath);
					try
					{
						file.Write(bytes, 0, bytes.Length);
					}
					finally
					{
						file.Close();
					}
				}
				catch(Exception ex)
				{
					Debug.LogError( ex.Message );
					e.datapath = string.Empty;
				}
			}
		}
	}

	void DisplayEvent()
	{
		panel.ResetPosition();
		AttachTexture( currentEvent.datapath );
	}
	
	/// <summary>
	/// Reads the whole cached file and decodes it with LoadImage, which resizes the placeholder
	/// 905x455 texture to the image's own size.
	/// </summary>
	void AttachTexture( string imagepath )
	{
		if( imagepath.Length > 0 )
		{
			Texture2D backdashboardimg  = new Texture2D( 905 , 455 , TextureFormat.ARGB32 , false );
			using(BinaryReader with_1 = new BinaryReader(File.Open(imagepath, FileMode.Open))){
				int len = (int)with_1.BaseStream.Length;
				byte[] bytes = new byte[len];
				bytes = with_1.ReadBytes(len);
				backdashboardimg.LoadImage(bytes);
			}
			
			
			if( backdashboardimg )
			{
				eventTexture.gameObject.SetActive(true);
				eventTexture.mainTexture = backdashboardimg;
			}
			else
			{
				eventTexture.gameObject.SetActive(false);
			}
		}
		else
		{
			eventTexture.gameObject.SetActive(false);
		}
		
		if(currentEvent.notice_text.Length > 0)
		{
			eventText.SetActive(true);
			UILabel eventLabel = eventText.transform.Find("Label").GetComponent<UILabel>();
			eventLabel.text = currentEvent.notice_text;
			
			BoxCollider textCollider = eventText.GetComponent<BoxCollider>();
			
			Vector3 textSize = CommonTools.GetLabelTextPixelScale(eventLabel);
			Vector3 collisionSize = textCollider.size;
			Vector3 newSize = new Vector3(textSize.x, textSize.y, textCollider.size.z);
			
			// The collider only grows and never shrinks. When the text is taller, the center moves
			// down by half the difference: a collider 100 high and text 300 high give a center y
			// of 50 - 150 = -100, keeping the top edge at 50.
			if(newSize.y > collisionSize.y)
			{
				textCollider.size = new Vector3(textSize.x, textSize.y, textCollider.size.z);
				textCollider.center = new Vector3(0, collisionSize.y / 2 - textSize.y / 2, 0);
			}
		}
		else
		{
			eventText.SetActive(false);
		}	
	}

	void OnClickEvent()
	{
		// Type 2 events first register a cross-promotion click with the server, and the URL opens
		// only in the result callback. If there is no cross-promotion info, nothing opens.
		if(currentEvent.type == 2)
		{
			UserDB.CrossPromotion cpInfo = UserDB.instance.GetCrossPromotion();
			if(cpInfo != null)
			{
				Debug.Log("[CrossPromotion] tgame_id:" + cpInfo.tgameId);
				StartCoroutine(NetworkManager.instance.RequestRegCrossPromotionBannerClick(cpInfo.tgameId, OnRegCrossPromotionResult));
			}
		}
		else if(currentEvent.webUrl.Length > 0)
		{
			Application.OpenURL(currentEvent.webUrl);
		}
	}

	void OnRegCrossPromotionResult(Dictionary<string, object> result, string error)
	{
		// A failed registration leaves the URL unopened.
		if (!string.IsNullOrEmpty(error))
		{
			return;
		}

		if(currentEvent.webUrl.Length > 0)
		{
			Application.OpenURL(currentEvent.webUrl);
		}
	}
	
	void OnCloseEvent()
	{
		if(downloaded == false) return;
		
		if( noMoreCheckBox.gameObject.activeSelf)
		{
			// A no-more choice is recorded only while the checkbox is visible, ticked, and the
			// event has a name.
			if(noMoreCheckBox.isChecked == true && currentEvent.eventname != null)
			{
				UserDB.instance.NoMoreEvent( currentEvent.srl );
			}
		}

		GoNextBanner(false);		
	}

	/// <summary>
	/// popFirst true shows the head of the list without removing it. popFirst false removes the
	/// shown head only when another event remains. With three events, two closes show the second
	/// and then the third banner, and the third close reaches the webview step with one event still
	/// in the list.
	/// </summary>
	void GoNextBanner(bool popFirst)
	{
		noMoreCheckBox.isChecked = false;

		if((EventList.Count > 1 || popFirst == true) && EventList.Count > 0)
		{
			if(popFirst == false)
			{
				EventList.RemoveAt(0);	
			}
			currentEvent = EventList[0];			
			DisplayEvent();
			return;
		}

		string webviewbannerURL = GameDB.instance.GetBalanceSettingStrValue("event_notice_webview_url");
		// The webview appears only once, when it is not already active. After that, the next close
		// falls through to hide it and load the menu.
		if(webviewBanner.gameObject.activeSelf == false && string.IsNullOrEmpty(webviewbannerURL) == false)
		{
			noMoreCheckBox.gameObject.SetActive(false);
			eventText.SetActive(false);
			eventTexture.gameObject.SetActive(false);
			webviewBanner.gameObject.SetActive(true);

			webviewBanner.Show(webviewbannerURL);
			return;
		}

		if(webviewBanner.gameObject.activeSelf == true)
		{
			webviewBanner.Hide();
			webviewBanner.gameObject.SetActive(false);
		}

		CommonTools.LoadLevel("MainMenu", true);
	}
}
