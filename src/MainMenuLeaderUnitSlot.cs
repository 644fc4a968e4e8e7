/*
 * Shows the leader character on the main menu with its grade, name and level, plus an optional
 * speech bubble and two side buttons. Awake hides the bubble and both buttons, and Init hides them
 * again after loading a character. Appear activates the object and fades the character and panel
 * in from transparent.
 */
using UnityEngine;
using System.Collections;

public class MainMenuLeaderUnitSlot : MonoBehaviour {
	public 	UIAnimationCharacter 	ani;
	public 	ClassGrade 				grade;
	public 	UILabel 				characterName;
	public 	UILabel 				characterLevel;

	public 	UILabel 				dialogueLabel;		// 말풍선 안에 들어가는 텍스트 라벨
	public 	UISprite 				dialogueBox;

	public 	UILabel 				titleLabel;			// 리더 하단에 들어가는 이름 라벨
	
	public 	GameObject 				crystalGatherButton;// 오른쪽 버튼 중 크리스탈 모을 때 뜨는 버튼(LeaderUnitDialago 참조)
	public 	GameObject 				shortCutButton;		// 오른쪽 버튼 중 클릭 시 상점으로 이동하는 버튼
	
	public MainMenuShortCutGridItem shortCutGridItem;

	void Awake () {
		ShowDialogue(false);
		ShowCrystalGatherButton(false);
		ShowShortCutButton(false);
	}
	
	public void Init(int character_id,int strengthGrade,int level) {
		if(character_id > 0) {
			var characterInfo = GameDB.instance.GetCharacterInfo(character_id);
			ani.SetCharacter(characterInfo.characterID, strengthGrade);
			grade.gameObject.SetActive(true);
			grade.UpdateGrade(characterInfo.grade);
			characterName.text = characterInfo.name;
			// A level of 0 leaves the level label empty instead of showing "LV. 0".
			if(level != 0) {
				characterLevel.text = "LV. " + level.ToString();
			}else {
				characterLevel.text = string.Empty;
			}
			
			ShowDialogue(false);
			ShowCrystalGatherButton(false);
			ShowShortCutButton(false);
		}
	}
	
	public void ShowDialogue(bool isShow) {
		dialogueBox.gameObject.SetActive(isShow);
		dialogueLabel.gameObject.SetActive(isShow);
	}
	
	public void SetDialogue(string msg) {
		ShowDialogue(true);
		dialogueLabel.text = msg;
		// The box is sized to the label's pixel extent plus 40 horizontally and 20 vertically; a
		// 100x30 text gives a 140x50 box.
		Vector3 newScale = CommonTools.GetLabelTextPixelScale(dialogueLabel);
		newScale.x = newScale.x + 40f;
		newScale.y = newScale.y + 20f;
		dialogueBox.transform.localScale = newScale;
	}



	//크리스탈 버튼 
	public void ShowCrystalGatherButton(bool isShow) {
		crystalGatherButton.gameObject.SetActive(isShow);
	}

	public void OnClickGatherCrystal(Transform moveTo) {
		// Reparenting and then tweening the local position to zero over 0.5 seconds moves the
		// button onto moveTo.
		crystalGatherButton.transform.parent = moveTo;
		TweenPosition gatherTween = TweenPosition.Begin (crystalGatherButton.gameObject,0.5f, Vector3.zero);
		gatherTween.method = UITweener.Method.EaseIn;
	}



	//샵 이동 버튼 
	public void ShowShortCutButton(bool isShow) {
		shortCutButton.gameObject.SetActive(isShow);
	}

	public void SetShortCutButton(string msg, string function){
		ShowShortCutButton(true);

		shortCutButton.GetComponentInChildren<UILabel>().text = msg;
		shortCutButton.GetComponent<UIButtonMessage>().functionName = function;


		// Without a function name, the button is snapped to its tween's starting scale and the
		// scale tween is disabled.
		if(string.IsNullOrEmpty(function)){
			shortCutButton.transform.localScale = shortCutButton.GetComponent<TweenScale>().from;
			shortCutButton.GetComponent<TweenScale>().enabled = false;
		}else{
			shortCutButton.GetComponent<TweenScale>().enabled = true;
		}
	}
	
	public void Appear () {
		// Stopping coroutines first keeps an earlier fade from running alongside the new one.
		StopAllCoroutines();
		gameObject.SetActive(true);
		StartCoroutine(FadeIn());
	}
	
	public IEnumerator FadeIn() {
        UIPanel panel = GetComponent<UIPanel>();
		Color color = ani.color;
		float deltaTime = 0f;
		while (deltaTime < 0.5f) {
			deltaTime += Time.deltaTime;
			// Alpha rises linearly over 0.5 seconds; at 0.25 seconds both the sprite and the panel
			// are at 0.5.
			float t = deltaTime/0.5f;
			color.a = t;
			ani.color = color;
			panel.alpha = t;
			yield return null;
		}
		yield return null;
	}
}
