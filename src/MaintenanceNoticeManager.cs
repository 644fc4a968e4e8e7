/*
 * Polls the server for a maintenance notice at start and then every 60 seconds. Each reply stores
 * NOTICE_TEXT. If that text has at least two characters, a new MaintenanceNotice prefab is created
 * under the first UIRoot's camera and anchored to the top of the screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaintenanceNoticeManager : MonoSingleton<MaintenanceNoticeManager>
{
	public string	noticeText;
	
	float	timer;
	float 	interval;
	
	private void Awake()
	{
	}
	
	private void Start()
	{
		timer = 0.0f;
		interval = 60.0f; // 1분마다 체크.
		
		RequestMaintenanceNotice();
	}
	
	// Update is called once per frame
	void Update()
	{
		timer+=Time.deltaTime;
		
		if (timer > interval)
		{
			// The timer is reset to zero rather than reduced, so any time past 60 s is dropped.
			timer = 0.0f;
			RequestMaintenanceNotice();
		}
	}
	
	private void RequestMaintenanceNotice()
	{
		StartCoroutine(NetworkManager.instance.RequestMaintenanceNotice(new NetworkManager.ResultHandler(OnReceiveMaintenenceNotice)));
	}
	
	private void OnReceiveMaintenenceNotice(Dictionary<string, object> result, string error)
	{
		noticeText = result["NOTICE_TEXT"].ToString();

		ShowText();
	}
	
	public void ShowText()
	{
		// Text under two characters counts as no notice.
		if (noticeText.Length < 2)
		{
			return;
		}
		
		UIRoot root = UIRoot.list[0];
		if (null == root)
		{
			return;
		}
		
		Camera camera = root.GetComponentInChildren<Camera>();
		if (null == camera)
		{
			return;
		}
		
		// Every qualifying reply adds a new notice object; earlier ones remove themselves on their
		// own timer.
		GameObject go = CommonTools.AddChild(camera.transform.gameObject, Resources.Load("Prefabs/UI/MaintenanceNotice") as GameObject, true);
		if (null == go)
		{
			return;
		}
				
		UIAnchor anchor = go.GetComponentInChildren<UIAnchor>();
		if (null == anchor)
		{
			return;
		}
		
		anchor.uiCamera = camera;
		anchor.side = UIAnchor.Side.Top;
		anchor.pixelOffset.x = 40.0f;
		anchor.pixelOffset.y = -93.5f;
	}
}
