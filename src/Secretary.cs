/*
 * Drives a dialog panel with a left and a right character illustration, title labels, a content
 * label, a warning icon and a dimmed full-screen background whose clicks are forwarded through a
 * UIButtonMessage. Awake looks up each character's illustration, its black overlay copy and their
 * tweens, then hides the background. Start records the resting local position that shaking and
 * direction changes return to. Callers pick a side with dir: -1 is left, 1 is right, and 0 means
 * both for SetFocus; other values change nothing. FlashMessage shows text at a position, then
 * Disappear fades the panel and deactivates the object after a delay.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Secretary : MonoBehaviour
{
	private const float contentsMargin = 20f;
	
	public GameObject blackBg;
	private UIButtonMessage buttonMessage;
	
	public UILabel title_L;
	public UILabel title_R;
	public UILabel content;
	public UISprite spriteFrame;
	
	public GameObject character_L;
	public GameObject character_R;

	private UITexture illust_L;
	private UITexture illust_R;

	private UITexture illustBlackAlpha_L;
	private UITexture illustBlackAlpha_R;

	private TweenScale ts_L;
	private TweenScale ts_R;
	private TweenColor tc_L;
	private TweenColor tc_R;

	/// <summary>
	/// NGUI inline color codes, meant to be put in front of label text.
	/// </summary>
	public static readonly string fontColorImportant = "[FFAA00]";
	public static readonly string fontColorWarning = "[FFAA33]";
	
	public static readonly Vector3 secretaryDefaultSize = new Vector3(260f, 400f, 1f);

	public UISprite WarningIcon;
	private TweenScale WarningIconTweenScale;

	/// <summary>
	/// Resting local position restored when a shake ends or is stopped. It is captured in Start, at
	/// the start of each Shaking run and by SetCurrentPosToOriginalLocalPos.
	/// </summary>
	private Vector3 originalLocalPosBeforeShaking;
	private GameObject objSecretary;
	private GameObject objContentsPanel;
	void Awake()
	{
		objSecretary = this.gameObject;
		// Each character object must have children named Illust and IllustBlackAlpha, or these
		// lookups fail in Awake.
		illust_L = character_L.transform.FindChild("Illust").GetComponent<UITexture>();
		illust_R = character_R.transform.FindChild("Illust").GetComponent<UITexture>();
		
		illustBlackAlpha_L = character_L.transform.FindChild("IllustBlackAlpha").GetComponent<UITexture>();
		illustBlackAlpha_R = character_R.transform.FindChild("IllustBlackAlpha").GetComponent<UITexture>();
		
		ts_L  = character_L.GetComponent<TweenScale>();
		ts_R  = character_R.GetComponent<TweenScale>();
		// The color tween sits on the black overlay, so focus changes tween the overlay's color
		// rather than the illustration's.
		tc_L  = character_L.transform.FindChild("IllustBlackAlpha").GetComponent<TweenColor>();
		tc_R  = character_R.transform.FindChild("IllustBlackAlpha").GetComponent<TweenColor>();
		
		objContentsPanel = transform.FindChild("AnchorBottom/Contents").gameObject;
		
		buttonMessage = blackBg.GetComponent<UIButtonMessage>();
		// The background starts hidden until a caller shows it with EnableBlackBg.
		EnableBlackBg(false);
	}

	void Start()
	{
		// Warning needs this tween, so it works only after Start has run.
		WarningIconTweenScale = WarningIcon.GetComponent<TweenScale>();
		ResetFrameSize();
		// The placed position becomes the origin that shakes oscillate around.
		originalLocalPosBeforeShaking = objSecretary.transform.localPosition;
	}
	
	/// <summary>
	/// 비서 객체를 생성한다.
	/// </summary>
	public static GameObject Create(GameObject parent)
	{
		// Loads the prefab from Resources on every call and parents a new instance under parent.
		GameObject prefabGameObject = 
			Resources.Load("Prefabs/Common/Secretary") as GameObject;
		
		GameObject instance = 
			CommonTools.AddChild(parent,
			                     prefabGameObject,
			                     true);
		
		return instance;
	}
	
	public static GameObject CreateWithFade(GameObject parent)
	{
		GameObject prefabGameObject = 
			Resources.Load("Prefabs/Common/Secretary") as GameObject;
		
		GameObject instance = 
			CommonTools.AddChild(parent,
			                     prefabGameObject,
			                     true);

		TweenAlpha tweenAlpha = instance.GetComponent<TweenAlpha>();
		// Clicks on the background are off while the panel fades in, so nothing fires on a
		// half-visible dialog.
		instance.GetComponent<Secretary>().DisableBlackBgButtonMessage();
		
		// When the fade finishes, the tween calls EnableBlackBgButtonMessage by name, which turns
		// click forwarding back on.
		tweenAlpha.callWhenFinished = "EnableBlackBgButtonMessage";
		
		tweenAlpha.Play( true );
		
		return instance;
	}
	
	/// <summary>
	/// Reached by name through the fade tween's finish callback set in CreateWithFade.
	/// </summary>
	private void EnableBlackBgButtonMessage()
	{
		this.buttonMessage.enabled = true;
	}
	
	private void DisableBlackBgButtonMessage()
	{
		this.buttonMessage.enabled = false;
	}
	
	///
	/// 프레임 관련 처리
	/// 
	float GetScreenWidth()
	{	
		// Converts the screen's pixel width into UI units using the first UIRoot's active height.
		// For example, with activeHeight 640 on a 1280x720 screen, scale is 0.889 and the result
		// is about 1137.8.
		float scale = (float)UIRoot.list[0].activeHeight / Screen.height;
		return scale * Screen.width ;
	}

	void ResetFrameSize()
	{
	}
	
	/// <summary>
	/// Shows the fixed Instructor_0 illustration on one side. The widget is scaled to the texture's
	/// pixel size, and the overlay copies both texture and scale so it stays aligned.
	/// </summary>
	public void ChangeIllust(int dir)
	{
		if (dir == -1)
		{
			illust_L.mainTexture = AssetBundleManager.instance.LoadCharacterIllustAsset("Instructor_0") as Texture;
			// The two-argument Vector3 sets z to 0.
			illust_L.transform.localScale  = new Vector3((float)illust_L.mainTexture.width, (float)illust_L.mainTexture.height);

			illustBlackAlpha_L.mainTexture = illust_L.mainTexture;
			illustBlackAlpha_L.transform.localScale = illust_L.transform.localScale;
		}
		else if (dir == 1)
		{
			illust_R.mainTexture = AssetBundleManager.instance.LoadCharacterIllustAsset("Instructor_0") as Texture;
			illust_R.transform.localScale  = new Vector3((float)illust_R.mainTexture.width, (float)illust_R.mainTexture.height);

			illustBlackAlpha_R.mainTexture = illust_R.mainTexture;
			illustBlackAlpha_R.transform.localScale = illust_R.transform.localScale;
		}
	}
	
	/// <summary>
	/// 비서 옆 프레임을 재설정한다.
	/// 캐릭터 이름, 설명
	/// </summary>
	/// <param name="character_id">Character identifier.</param>
	public void ChangeIllust(int dir, int character_id)
	{
		// For an unknown character_id the info is null and nothing changes.
		GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(character_id);
		
		if(characterInfo != null)
		{
			if (dir == -1)
			{
				illust_L.mainTexture = AssetBundleManager.instance.LoadCharacterIllustAsset( characterInfo.illust_large ) as Texture;
				// Only this overload tints the illustration and writes the character's name into
				// that side's title.
				illust_L.color = characterInfo.GetIllustRGB();
				illust_L.transform.localScale  = new Vector3((float)illust_L.mainTexture.width, (float)illust_L.mainTexture.height);

				title_L.text = characterInfo.name;
	
				illustBlackAlpha_L.mainTexture = illust_L.mainTexture;
				illustBlackAlpha_L.transform.localScale = illust_L.transform.localScale;
			}
			else if (dir == 1)
			{
				illust_R.mainTexture = AssetBundleManager.instance.LoadCharacterIllustAsset( characterInfo.illust_large ) as Texture;
				illust_R.color = characterInfo.GetIllustRGB();
				illust_R.transform.localScale  = new Vector3((float)illust_R.mainTexture.width, (float)illust_R.mainTexture.height);

				title_R.text = characterInfo.name;
				
				illustBlackAlpha_R.mainTexture = illust_R.mainTexture;
				illustBlackAlpha_R.transform.localScale = illust_R.transform.localScale;
			}
		}
	}
	
	/// <summary>
	/// Same as the Instructor_0 overload but with a caller-chosen asset; color and title are left
	/// as they were.
	/// </summary>
	public void ChangeIllust(int dir, string illustName)
	{
		if (dir == -1)
		{
			illust_L.mainTexture = AssetBundleManager.instance.LoadCharacterIllustAsset( illustName ) as Texture;
			illust_L.transform.localScale  = new Vector3((float)illust_L.mainTexture.width, (float)illust_L.mainTexture.height);
			illustBlackAlpha_L.mainTexture = illust_L.mainTexture;
			illustBlackAlpha_L.transform.localScale = illust_L.transform.localScale;
		}
		else if(dir == 1)
		{
			illust_R.mainTexture = AssetBundleManager.instance.LoadCharacterIllustAsset( illustName ) as Texture;
			illust_R.transform.localScale  = new Vector3((float)illust_R.mainTexture.width, (float)illust_R.mainTexture.height);
			illustBlackAlpha_R.mainTexture = illust_R.mainTexture;
			illustBlackAlpha_R.transform.localScale = illust_R.transform.localScale;
		}
	}
	
	/// <summary>
	/// BlackBg 를 활성화 또는 비활성화시킨다.
	/// </summary>
	/// <param name="enable">활성:비활성 여부</param>
	public void EnableBlackBg(bool enable)
	{
		blackBg.SetActive( enable );
	}
	
	/// <summary>
	/// 블랙배경 영역 터치해서 원하는 메시지 처리
	/// </summary>
	/// <param name="target"></param>
	/// <param name="functionName"></param>
	public void SetClickBlackBgMessage(GameObject target, string functionName)
	{
		// Sets the receiver and method the background click is sent to.
		buttonMessage.target = target;
		buttonMessage.functionName = functionName;
	}
	
	/// <summary>
	/// 캐릭터 일러스트를 활성화 또는 비활성화시킨다. 타이틀 것은 없음
	/// </summary>
	/// <param name="enable">Enable.</param>
	public virtual void EnableIllust(bool enable)
	{
		character_L.SetActive(enable);
		character_R.SetActive(enable);
	}
	
	/// <summary>
	/// 캐릭터의 일러스트와 타이틀 모두 활성화 또는 비활성화시킨다.
	/// </summary>
	/// <param name="dir">Dir.</param>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public void EnableCharacter(int dir, bool enable)
	{
		if (dir == -1)
		{
			// A character that is already inactive stays inactive whatever enable is; only
			// EnableIllust turns it back on. The title follows enable either way.
			character_L.SetActive(character_L.activeSelf? enable : false) ;
			title_L.enabled = enable;
		}
		else if (dir == 1)
		{
			character_R.SetActive(character_R.activeSelf? enable : false) ;
			title_R.enabled = enable;
		}
	}
	
	public void Warning()
	{
		// Reset before Play restarts the pop from its first frame even if it is still running.
		WarningIconTweenScale.Reset();
		WarningIconTweenScale.Play(true);
	}
	
	public void SetEnemy(bool isEnemy)
	{
	}
	
	public bool isShaking { get; private set; }
	
	public void Shake()
	{
		isShaking = true;
		// While isShaking stays true, Shaking runs for one second; clearing it makes the loop exit
		// on its next frame and restore the position.
		StartCoroutine(Shaking());
	}
	
	public void StopShaking()
	{
		isShaking = false;
		StopCoroutine("Shaking");
		// The panel snaps back to its resting position at once instead of waiting for the
		// coroutine to finish.
		objSecretary.transform.localPosition = originalLocalPosBeforeShaking;
	}
	
	IEnumerator Shaking()
	{
		float shakeCurTime = 0f;
		float shakeTime = 1f;
		float shakeSpeed = 100f;
		float xPositionShake = 30f;

		// The origin is re-captured on every run, so the shake centers on wherever the panel is
		// now.
		originalLocalPosBeforeShaking = objSecretary.transform.localPosition;
		
		while (isShaking && shakeCurTime < shakeTime)
		{
			// The sine argument grows by 100 radians over the second, about 16 full swings. The
			// next line fades the amplitude linearly from 1 to 0; at 0.5 s the envelope is 0.5, so
			// the offset is at most 15 units.
			float delta = Mathf.Sin(shakeCurTime / shakeTime * shakeSpeed);
			delta *= Mathf.Lerp(1.0f, 0.0f, shakeCurTime/shakeTime);
		
			// Only x moves: y comes from the origin and z keeps its current value.
			objSecretary.transform.localPosition = new Vector3(originalLocalPosBeforeShaking.x + delta * xPositionShake, originalLocalPosBeforeShaking.y, objSecretary.transform.localPosition.z);
			
			shakeCurTime += Time.deltaTime;
			yield return null;
		}
		
		objSecretary.transform.localPosition = originalLocalPosBeforeShaking;
		isShaking = false;
	}
	
	public void SetCurrentPosToOriginalLocalPos()
	{
		originalLocalPosBeforeShaking = objSecretary.transform.localPosition;
	}
	
	public void Disappear(float waitingTime = 0f)
	{
		// A coroutine cannot start on an inactive object, so the fade only starts while the panel
		// is active.
		if (gameObject.activeSelf){
			StartCoroutine(SpriteDisappear(waitingTime));
		}
	}
	
	/// <summary>
	/// Waits waitingTime, then lerps the UIPanel alpha from 1 to 0 over 0.2 s and deactivates the
	/// object.
	/// </summary>
	IEnumerator SpriteDisappear( float waitingTime = 0f)
	{
		float time = 0f;
		float endTime = 0.2f;
		
		UIPanel panel = GetComponent<UIPanel>();
		
		yield return new WaitForSeconds(waitingTime);
		
		while (time <= endTime)
		{
			panel.alpha = Mathf.Lerp(1f, 0f, time / endTime);
			time += Time.deltaTime;
			yield return null;
		}
		
		gameObject.SetActive(false);
		// Alpha goes back to 1 after hiding, so the panel is opaque the next time it is activated.
		panel.alpha = 1f;
	}

	/// <summary>
	/// The dir argument is ignored; the only effect is to make the current position the new shake
	/// origin.
	/// </summary>
	public void ChangeDirection(int dir)
	{
		this.SetCurrentPosToOriginalLocalPos();
	}
	
	public void SetLocalPosZ(float z)
	{
		transform.localPosition = new Vector3(transform.localPosition.x, 
		                                      transform.localPosition.y,
		                                      z);
	}

	/// <summary>
	/// 비서가 출력하는 내용 변경
	/// </summary>
	/// <param name="strTitle">String title.</param>
	/// <param name="strContent">String content.</param>
	public void ChangeDesc(string strTitle, string strContent, bool isWarning = false)
	{
		// The title is always written to the left label.
		title_L.text = strTitle;
		content.text = strContent;
		
		if (isWarning)
		{
			Warning();
		}
	}
	
	public void ChangeDesc(string strContent, bool isWarning = false)
	{
		content.text = strContent;

		if (isWarning)
		{
			Warning();
		}
	}

	public void ChangeTitle(int dir, string strTitle)
	{
		if (dir == -1)
			title_L.text = strTitle;
		else if (dir == 1)
			title_R.text = strTitle;
	}
	
	/// <summary>
	/// Activates the panel, forces full alpha in case a fade left it transparent, sets the text,
	/// moves it to a world position and schedules the fade after waitingTime, which is 3 s by
	/// default.
	/// </summary>
	public void FlashMessage(string strTitle, string strContent, Vector3 flashPosition, bool isWarning = false, float waitingTime = 3f)
	{
		gameObject.SetActive(true);
		GetComponent<UIPanel>().alpha = 1f;
		ChangeDesc(strTitle, strContent, isWarning);
		transform.position = flashPosition;
		Disappear(waitingTime);
	}
	
	public void FlashMessage(string strTitle, string strContent, float zPos, bool isWarning = false, float waitingTime = 3f)
	{
		// Keeps the current world x and y and replaces only z.
		Vector3 tempVec3 = new Vector3(transform.position.x,
		                               transform.position.y,
		                               zPos);
		
		FlashMessage(strTitle, strContent, tempVec3, isWarning, waitingTime);
	}

	/// <summary>
	/// -1 focuses the left side, unfocuses the right, shows only the left title and moves the
	/// contents panel to x = -45; 1 mirrors this to x = 45. 0 focuses both and shows both titles
	/// but leaves the contents panel where it was.
	/// </summary>
	public void SetFocus(int dir)
	{
		switch(dir)
		{
		case -1:
			SetFocus(tc_L, ts_L, true);
			SetFocus(tc_R, ts_R, false);
			
			title_L.enabled = true;
			title_R.enabled = false;
			objContentsPanel.transform.localPosition = new Vector3(-45f, -5f, -5f);
			break;
		case 0:
			SetFocus(tc_L, ts_L, true);
			SetFocus(tc_R, ts_R, true);

			title_L.enabled = true;
			title_R.enabled = true;
			break;
		case 1:
			SetFocus(tc_L, ts_L, false);
			SetFocus(tc_R, ts_R, true);
			
			title_L.enabled = false;
			title_R.enabled = true;
			objContentsPanel.transform.localPosition = new Vector3(45f, -5f, -5f);
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Inactive characters are skipped. Focus plays both tweens in reverse, back to their from
	/// state; unfocus plays them forward, to their to state.
	/// </summary>
	private void SetFocus(TweenColor illustColor, TweenScale illustScale, bool focus)
	{
		if (illustScale.gameObject.activeSelf == false)
			return;
		
		if (focus == true)
		{
			// Comparing the current scale to the target endpoint keeps repeated calls from
			// restarting a tween that is already there.
			if (illustScale.transform.localScale != illustScale.from)
			{
				illustScale.Reset();
				illustScale.Play(false);
				
				illustColor.Reset();
				illustColor.Play(false);
			}
		}
		else
		{
			if (illustScale.transform.localScale != illustScale.to)
			{
				illustScale.Reset();
				illustScale.Play(true);
				
				illustColor.Reset();
				illustColor.Play(true);
			}
		}
	}
}
