/*
 * Shows the intro map: sets the background texture, plays music, plays the dragon's "mapmove" clip
 * and hides the dragon after the clip's full length, and after 0.5 s enables the IntroManager on
 * the same object so its captions begin.
 */
using UnityEngine;
using System.Collections;

public class IntroMap02Scene : MonoBehaviour {
	public UITexture bg;
	public GameObject dragon;

	Animation dragonAnimation;

	void Start(){
		BGMPlayer.PlayBGM("BGM_INTRO3");
		bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("IntroMap") as Texture;
		dragonAnimation = dragon.animation;

		StartCoroutine(DragonAction());
		Invoke("StartDesc", 0.5f);
	}

	IEnumerator DragonAction(){
		dragonAnimation.Play("mapmove");
		float dragonMoveEndTiming = dragonAnimation.GetClip("mapmove").length;
		yield return new WaitForSeconds(dragonMoveEndTiming);

		dragonAnimation.gameObject.SetActive(false);
	}

	void StartDesc(){
		GetComponent<IntroManager>().enabled = true;
	}

	void Login(){
		CommonTools.LoadLevel("SelectCharacter", false, true, true);
	}
}
