/*
 * Restarts the game through a "Relaunch" scene that tears down persistent objects and reloads the
 * init scene. Go loads that scene. Start shows the loading panel with background images, a random
 * tip and 0% progress, then collects and deactivates every object registered with
 * DontDestroyableOnLoad except the AssetBundleManager's. After one frame it starts
 * DestoryGameObjects, which destroys one object per frame while advancing the bar, then clears and
 * destroys AssetBundleManager and loads the init scene.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
 
public class RelaunchScene : MonoBehaviour
{
	// show relauch scene
	public static void Go()
	{
		CommonTools.LoadLevel("Relaunch", false);
	}

	public UIPanel lodingPanel;
	public UITexture bg;
	public UITexture character;
	public GameObject indicator;
	public UISlider slider;
	public UILabel textScript;
	public UILabel TipLabel ;

	private float progress;
	private Stack<GameObject> willDestoryS;
	
	IEnumerator Start()
	{
        lodingPanel.gameObject.SetActive(true);

        bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("loading_bg") as Texture;
        character.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("loading_character") as Texture;

		CommonTools.Log("relauch");
		BGMPlayer.StopMusic();
		List<GameDB.LoadingTip> tiplist = GameDB.instance.GetLoadingTipList();
		// The integer Range excludes its upper bound; the tip list must not be empty.
		int r = Random.Range(0, tiplist.Count);
		TipLabel.text = tiplist[r].text;

		this.ShowProgress(0f);

		this.CollectUndestoryedS();

		// delay a frame for playing animation
		yield return null;

		this.StartCoroutine(this.DestoryGameObjects());
	}

	IEnumerator DestoryGameObjects()
	{
		// One extra step is reserved for the final jump, e.g. 4 objects give tick 0.2, reaching
		// 80% before 100%.
		float tick = 1.0f / (float)(this.willDestoryS.Count + 1);

		while (this.willDestoryS.Count != 0)
		{
			this.ShowProgress((this.progress + tick));

			try
			{
				GameObject current = this.willDestoryS.Pop();
				Destroy(current);
			}
			catch { }

			yield return null;
		}

		this.ShowProgress(1f);
		yield return null;

		// AssetBundleManager outlives everything else and is cleared and destroyed just before the
		// init scene loads.
		AssetBundleManager.instance.Clear();

		Destroy(AssetBundleManager.instance.gameObject);

	    lodingPanel.gameObject.SetActive(false);

		Application.LoadLevel(CommonTools.InitScene); 
	}

	IEnumerator LoadInitScene()
	{
		// Maps load progress onto the part of the bar left from the current value, updating every
		// 0.1 seconds.
		float begin = this.progress;

		AsyncOperation op = Application.LoadLevelAsync(CommonTools.InitScene);


		while (!op.isDone)
		{

			this.ShowProgress(Mathf.Lerp(begin, 1f, op.progress));
			yield return new WaitForSeconds(0.1f);
		}
	}

	void ShowProgress(float aProgress)
	{
		this.progress = aProgress;
		// "P0" shows the fraction as a whole percent, e.g. 0.2 shows as 20 percent.
		this.textScript.text = this.progress.ToString ("P0");
		this.slider.sliderValue = this.progress;
	}

	void CollectUndestoryedS()
	{
		HashSet<GameObject> undestoryedGameObjects = DontDestroyableOnLoad.GetAndReset();

		this.willDestoryS = new Stack<GameObject>(undestoryedGameObjects.Count);

		GameObject PatchR = AssetBundleManager.instance.gameObject;

		foreach (GameObject go in undestoryedGameObjects)
		{
			// Entries Unity already destroyed compare equal to null; the AssetBundleManager object
			// is destroyed separately later.
			if (go == null || go == PatchR)
				continue;



			// Deactivated at once, so these objects stop running while their destruction is spread
			// over frames.
			go.SetActive(false);
			this.willDestoryS.Push(go);

		}
	}
}
