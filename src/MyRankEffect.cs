/*
 * Animates a rank change across five labels: rank0 and rank1 show the old rank, and rank2 to rank4
 * show the new one. Play switches them on and off in timed steps. Init must be called to fill
 * preRank and curRank and start the coroutine; it replaces the field defaults. With the default
 * step times, rank4 appears 2 seconds after Init (1 + 0.5 + 0.5).
 */
using UnityEngine;
using System.Collections;

public class MyRankEffect : MonoBehaviour {

	public GameObject rank0;
	public GameObject rank1;
	public GameObject rank2;
	public GameObject rank3;
	public GameObject rank4;
	public string preRank = "444";
	public string curRank = "234";
	public float step_0_waiting = 1f; // delay
	public float step_1_changing = 0.5f; // change rank
	public float step_2_positioning = 0.5f; // move up 
	public float step_3_Highlighting = 0.5f; // bright color

	public MyRankEffect()
	{
	}

	public void Init(int pRank, int cRank) {
		preRank = pRank.ToString ();
		curRank = cRank.ToString ();

		StartCoroutine ("Play");
	}

	IEnumerator Play()
	{
		rank0.GetComponent<UILabel> ().text = preRank;
		rank1.GetComponent<UILabel> ().text = preRank;
		rank2.GetComponent<UILabel> ().text = curRank;
		rank3.GetComponent<UILabel> ().text = curRank;
		rank4.GetComponent<UILabel> ().text = curRank;
		
		//base show:  rank0
		rank0.SetActive (true);
		
		// waiting ..
		yield return new WaitForSeconds (step_0_waiting);

		//  0. update duration
		rank1.GetComponent<TweenScale> ().duration = step_1_changing;
		rank1.GetComponent<TweenPosition> ().duration = step_1_changing;
		rank2.GetComponent<TweenScale> ().duration = step_1_changing;
		rank2.GetComponent<TweenPosition> ().duration = step_1_changing;
		
		//  1. rank0 -> rank1
		//     rank2: show and change
		rank0.SetActive (false);
		// The durations are written before these objects are activated, so their tweens run for
		// the configured step time.
		rank1.SetActive (true);
		rank2.SetActive (true);
		
		yield return new WaitForSeconds (step_1_changing);
		
		//  0. update duration
		rank3.GetComponent<TweenScale> ().duration = step_2_positioning;
		
		//  2. rank1 -> rank3 (use rank2), hide rank1
		rank3.SetActive (true);
		// rank3 stays visible from here on; only rank4 is added after the last wait.
		rank1.SetActive (false);
		rank2.SetActive (false);

		yield return new WaitForSeconds (step_2_positioning);

		//  0. update duration
		rank4.GetComponent<TweenScale> ().duration = step_3_Highlighting;
		rank4.GetComponent<TweenAlpha> ().duration = step_3_Highlighting;

		
		//  3. show rank4
		rank4.SetActive (true);
	}
}
