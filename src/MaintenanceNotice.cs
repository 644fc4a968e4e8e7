/*
 * Scrolls a maintenance message from right to left across a masked area, wraps it back once it has
 * passed, and destroys itself after 30 seconds. The text comes from MaintenanceNoticeManager at
 * Start.
 */
using UnityEngine;

public class MaintenanceNotice : MonoBehaviour
{
	UILabel		noticeLabel;
	float		killTimer;
	float		ttl;
	
	float		posX;
	float		startX;
	
	private void Awake()
	{
		killTimer = 0;
		ttl = 30.0f;	// 30 sec
	}
	
	private void Start()
	{
		noticeLabel = GetComponentInChildren<UILabel>();
		UISprite mask = GetComponentInChildren<UISprite>();
		
		// startX is half the mask's width, so the text enters at the right edge and wraps once its
		// right end passes the left edge at -startX.
		posX = mask.transform.localScale.x / 2.0f;
		startX = posX;
		
		string noticeText = MaintenanceNoticeManager.UniqueInstance.noticeText;
		SetText(noticeText);
	}
	
	private void LateUpdate()
	{
		killTimer += Time.deltaTime;
		
		if (killTimer > ttl)
		{
			Destroy(gameObject);
			return;
		}
		
		posX -= Time.deltaTime * 50.0f; // 50 pixel / sec
		noticeLabel.transform.localPosition = new Vector3 (posX, noticeLabel.transform.localPosition.y, noticeLabel.transform.localPosition.z);
		
		// 문자열이 전부 이동했으면 처음으로 옮김 (무한 반복).
		Vector3 size = Vector3.Scale(NGUIMath.CalculateRelativeWidgetBounds(noticeLabel.transform).size, noticeLabel.transform.localScale);
		// Example: a 400-wide mask (startX 200) and 600-wide text wrap when posX < -800, after
		// (200 + 800) / 50 = 20 seconds.
		if (posX + size.x < -1.0f * startX)
		{
			posX = startX;
		}
	}
	
	public void SetText(string notice)
	{
		// Calls made before Start find no label yet and are ignored.
		if (null == noticeLabel)
		{
			return;
		}
		
		noticeLabel.text = notice;
	}
}
