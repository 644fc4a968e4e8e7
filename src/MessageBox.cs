/*
 * A popup frame whose content label is laid out for either text alone or text with an attached
 * inner object. InitContentsFrame picks the label's pivot, position and line width from
 * messageBoxType and whether innerObject is set. AddInnerObject reparents an object into
 * innerObjectFrame and reruns that layout. SetFrameSize rescales the frame parts and refits the
 * label. Shake jiggles the box sideways and then returns it to originalLocalPosBeforeShaking.
 */
using UnityEngine;
using System.Collections;

public class MessageBox : MonoBehaviour {
	public static readonly string fontColorImportant = "[FFAA00]";	// 중 요
	public static readonly string fontColorWarning = "[FFAA33]";	// 경 고
	public static readonly Vector3 defaultSize = new Vector3(414, 476, 1);

	public GameObject innerObjectFrame;
	public GameObject innerObject;

	public UILabel title;
	public GameObject objTitle;
	public UILabel content;
	public UISprite spriteFrame;
	public UISprite spriteInnerFrame;
	public MessageBoxType messageBoxType;

	// 길드시설 파괴진행 메세지 박스의 경우 UI 2열 처리 
	public bool contentAutoPos = true;
	public UIWidget.Pivot pivot = UIWidget.Pivot.Center;
	public bool isInspectionBanner = false;

	void Awake() {
		InitContentsFrame();
		// Layout runs before innerObjectFrame is hidden, so an innerObject already assigned in the
		// inspector gets the inner-object layout.
		innerObjectFrame.SetActive(false);
	}

	void Start()
	{
		originalLocalPosBeforeShaking = transform.localPosition;
	}

	public void AddInnerObject(GameObject innerObject) {
		if (innerObject == null) {
			return;
		}
		innerObjectFrame.SetActive(true);
		// Stores the object that SetParent returns, so InitContentsFrame sees a non-null
		// innerObject and switches layout.
		this.innerObject = CommonTools.SetParent(innerObjectFrame, innerObject);
		InitContentsFrame();
	}

	private void InitContentsFrame() {
		if (innerObject == null) {
			content.pivot = pivot;

			// With no inner object, the label sits above centre by an offset that depends on the
			// type. Its line width is the frame's x scale minus 80, so 414 gives 334.
			if (messageBoxType == MessageBoxType.MB_Cost) {
				content.transform.localPosition = new Vector3(0, 60, content.transform.localPosition.z);
			}
			else if (messageBoxType == MessageBoxType.MB_Warning) {
				content.transform.localPosition = new Vector3(0, 50, content.transform.localPosition.z);
			}
			else if (messageBoxType == MessageBoxType.MB_WarningCost) {
				content.transform.localPosition = new Vector3(0, 105, content.transform.localPosition.z);
			}
			else {
				content.transform.localPosition = new Vector3(0, 18.0f, content.transform.localPosition.z);
			}
			
			// 콘텐츠의 여유길이 최대 80까지 소모
			content.lineWidth = (int)(spriteFrame.transform.localScale.x - 80);
		}
		else {
			content.pivot = UIWidget.Pivot.Center;
			// Inspection banners keep whatever line width they already have.
			if (!isInspectionBanner) {
				content.lineWidth = 400;
			}

			if (messageBoxType == MessageBoxType.MB_Cost) {
				content.transform.localPosition = new Vector3(0, -5, content.transform.localPosition.z);
			}
			else {
				content.transform.localPosition = new Vector3(0, -50, content.transform.localPosition.z);
			}
		}
	}

	/// <summary>
	/// With 430 x 300, the inner frame is 400 x 170, the title background 400 x 45, the label width
	/// 390, and the title y is 85 + 30 = 115. The title shift of (width - 430) / 2 is subtracted
	/// from its current position, so repeated calls add up.
	/// </summary>
	public void SetFrameSize(float width = 430.0f, float height = 300.0f) {
		float frameMerginTB = 20.0f;
		spriteFrame.transform.localScale = new Vector3(width, height, defaultSize.z);
		spriteInnerFrame.transform.localScale = new Vector3(width - 30.0f, height - 130.0f, defaultSize.z);
		objTitle.transform.FindChild("BG").localScale = new Vector3(width - 30.0f, 45.0f, defaultSize.z);
		title.transform.localPosition -= new Vector3((width - 430.0f) / 2.0f, 0, 0);

		float contentLineWidth = spriteFrame.transform.localScale.x - frameMerginTB * 2;
		float contentMaxLineHeight = spriteFrame.transform.localScale.y - frameMerginTB * 2;
		float fontSize = content.transform.localScale.y;
		content.transform.localPosition = new Vector3(0, 0, -3.0f);
		objTitle.transform.localPosition = new Vector3(0, spriteInnerFrame.transform.localScale.y / 2.0f + 30.0f, 0);

		content.lineWidth = (int)contentLineWidth;
		// The line count is the lines that fit in the height minus margins, less one, and at least
		// 1. Height 300 with a label y scale of 20 gives 260 / 20 - 1 = 12.
		content.maxLineCount = Mathf.Max(1, (int)(contentMaxLineHeight / fontSize) - 1);
	}


	// Shake (잠시 미뤄진기능)
	public bool isShaking{ get; private set; }
	
	private Vector3 originalLocalPosBeforeShaking;
	public void Shake()
	{
		isShaking = true;
		StartCoroutine(Shaking());
	}
	
	public void StopShaking()
	{
		// Clearing isShaking also ends the Shaking loop on its next frame, while the position is
		// restored here at once.
		isShaking = false;
		StopCoroutine("Shaking");
		transform.localPosition = originalLocalPosBeforeShaking;
	}
	
	private IEnumerator Shaking()
	{
		// The shake lasts one second. The x offset is sin(t * 100) * 30, faded linearly to 0, so
		// the amplitude at t = 0.5 is 15. The start position is recorded again here.
		float shakeCurTime = 0f;
		float shakeTime = 1f;
		float shakeSpeed = 100f;
		float xPositionShake = 30;		// X 좌표 떨림 정도
		originalLocalPosBeforeShaking = transform.localPosition;

		while (isShaking == true && shakeCurTime < shakeTime)
		{
			
			float delta = Mathf.Sin(shakeCurTime / shakeTime * shakeSpeed);
			delta *= Mathf.Lerp(1, 0, shakeCurTime / shakeTime);
			
			transform.localPosition = new Vector3(originalLocalPosBeforeShaking.x + (delta * xPositionShake),
			                                      originalLocalPosBeforeShaking.y,
			                                      transform.localPosition.z);
			
			shakeCurTime += Time.deltaTime;
			yield return null;
		}
		transform.localPosition = originalLocalPosBeforeShaking;
		isShaking = false;
	}

	/// <summary>
	/// 원래의 위치를 바꾸는 함수. Shaking 중에 원래의 위치로가는것을 방지하기 위함.
	/// </summary>
	public void SetCurrentPosToOriginalLocalPos()
	{
		// After moving the box mid-shake, this makes the shake's end return it to the new place
		// rather than the old one.
		originalLocalPosBeforeShaking = transform.localPosition;
	}
	
	public void ChangeDesc(string strTitle, string strContent) {		
		title.text = strTitle;
		content.text = strContent;
	}
	
	public void ChangeDesc(string strContent) {
		content.text = strContent;
	}

	public void ChangeTitle(string strTitle){
		title.text = strTitle;
	}

	public void FlashMessage(string strTitle, string strContent, Vector3 flashPosition) {
		gameObject.SetActive(true);
		// Alpha is forced to 1 so the panel shows fully whatever its previous alpha was.
		GetComponent<UIPanel>().alpha = 1.0f;
		ChangeDesc(strTitle, strContent);
        transform.position = flashPosition;		
	}

	public void FlashMessage(string strTitle, string strContent, float zPos) {
		Vector3 position = Vector3.zero;
		// Keeps the current world x and y and replaces only z.
		position = new Vector3(transform.position.x, transform.position.y, zPos);
		FlashMessage(strTitle, strContent, position);
	}
}
