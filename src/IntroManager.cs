/*
 * Plays an intro: instantiates the named animation prefab, starts music, and spawns caption labels
 * on schedule while the animation runs. Start records startTime, and both the caption coroutine
 * and the end-timing check measure elapsed time from it. Once the animator reports a nonzero state
 * length, IntroEnd and the music fade are scheduled for the time that remains. With
 * preloadNextscene set, the next scene loads in the background and IntroEnd activates it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IntroManager : MonoBehaviour {
	public GameObject descPrefab;
	public GameObject objDescPanel;
	public float descPosY = 100;
	public bool hideSkipBtn = false;
	public GameObject skipBtn;
	/// <summary>
	/// Caption entries from GameDB, each with a start_time, end_time and text.
	/// </summary>
	List<GameDB.IntroDesc> introDescs = new List<GameDB.IntroDesc>();
	public string animationPrefabname;
	public bool autoEnd = true;
	public string bgmName;
	public bool bgmLoop = true;
	public string nextSceneName;
	public string skipSceneName;
	public bool preloadNextscene;

	private float startTime;
	GameObject aniObj;
	Animator ani;

	
	// Use this for initialization
	void Start () {
		//애니매이션 출력
		aniObj = Instantiate ( AssetBundleManager.instance.LoadAnimationPrefabAsset (animationPrefabname) ) as GameObject;
		aniObj.transform.localPosition = Vector3.zero;
		CommonTools.ResetMeshRendereShader (aniObj);
		CommonTools.ResetSkinnedMeshRendereShader (aniObj);
		ani = aniObj.GetComponent<Animator>();
		
		if(!string.IsNullOrEmpty(bgmName)){//bgm을 설정한게 있다면
			if(bgmLoop){
				BGMPlayer.PlayBGM(bgmName);
			} else {
				BGMPlayer.StopMusic();
				BGMPlayer.PlayBGMOneshot(bgmName);
			}
		}
		// Retried every 0.5 s until the animator reports a nonzero length for layer 0.
		Invoke("CheckAniLenAndCallNextLevel", 0.1f);
		if(hideSkipBtn && null != skipBtn){
			skipBtn.SetActive(false);
		}
		GameDB.instance.ClearIntroDesc();
		GameDB.instance.LoadIntroCaptionInfoDB();
		startTime = Time.time;
		StartCoroutine(IntroStart());
		if(preloadNextscene){
			StartCoroutine(PreloadNextscene());	//preload nextscene
		}
	}

	void CheckAniLenAndCallNextLevel(){
		AnimatorStateInfo info = ani.GetCurrentAnimatorStateInfo(0);

		if(info.length == 0){
			Invoke("CheckAniLenAndCallNextLevel", 0.5f);
		} else {
			// Example: a 10 s clip checked 0.6 s after start schedules IntroEnd in 9.4 s and, with
			// bgm.duration 2, FadeoutBGM in 7.4 s.
			float playTime = Time.time - startTime;
			if(autoEnd){
				Invoke("IntroEnd", info.length - playTime);
			}

			IntroBGMManager bgm = GetComponent<IntroBGMManager>();
			if(null != bgm){
				float fadeStartTime = bgm.duration;
				Invoke("FadeoutBGM", (info.length - playTime) - fadeStartTime );
			}
		}
	}

	IEnumerator IntroStart(){
		introDescs = GameDB.instance.GetIntroDesc();
		int idx = 0;
		// Entries are taken in list order, so one whose start_time hasn't come holds back later
		// ones; due entries spawn in the same frame, otherwise the loop polls every 0.1 s.
		while(idx < introDescs.Count){
			float playTime = Time.time - startTime;
			if(playTime >= introDescs[idx].start_time){
				GameObject go = NGUITools.AddChild (objDescPanel, descPrefab) as GameObject;
				go.transform.localPosition = new Vector3(0, descPosY, 0);
				TweenAlpha ta = go.GetComponentInChildren<TweenAlpha>();
				// Fade and slide both last the caption's span, e.g. start 3 and end 7 give 4 s.
				ta.duration = introDescs[idx].end_time - introDescs[idx].start_time;
				TweenPosition tp = go.GetComponentInChildren<TweenPosition>();
				tp.duration = introDescs[idx].end_time - introDescs[idx].start_time;
				UILabel label = go.GetComponentInChildren<UILabel>();
				label.text = introDescs[idx].text;
				idx ++;
			}
			else {
				yield return new WaitForSeconds(0.1f);
			}
		}

		GameDB.instance.ClearIntroDesc();
	}

	public void IntroEnd(){
		UserDB.instance.SetCurrentTutorialID(2);

		// async exists only after PreloadNextscene's 1 s wait, so an earlier end loads the scene
		// the normal way.
		if(preloadNextscene && null != async){
			CameraFade.StartAlphaFade(Color.black, true, 2f, true);
			async.allowSceneActivation = true;
		}
		else {
			CommonTools.LoadLevel(nextSceneName, false, true, false);
		}	
	}
	public void IntroSkip(){
		UserDB.instance.SetCurrentTutorialID(2);

		// With no skip scene set, skipping goes to nextSceneName.
		if(string.IsNullOrEmpty(skipSceneName)){
			CommonTools.LoadLevel(nextSceneName, false, true, false);
		} else {
			CommonTools.LoadLevel(skipSceneName, false, true, false);
		}
	}

	private AsyncOperation async = null; // When assigned, the level is loaded async

	/// <summary>
	/// Preloads the next scene.
	/// </summary>
	/// <returns>The loading routine.</returns>
	public IEnumerator PreloadNextscene()
	{
		yield return new WaitForSeconds (1);

		// Start a load of the scene
		async = Application.LoadLevelAsync(nextSceneName);
		
		// The scene is not activated until allowed
		async.allowSceneActivation = false;
		
		yield return async;
	}

	public void FadeoutBGM() {
		IntroBGMManager bgm = GetComponent<IntroBGMManager>();
		if(null != bgm){
			bgm.Play(false);
		}
	}
}
