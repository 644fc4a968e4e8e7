/*
 * Drives the total-score counter: Awake finds the child LabelTotalScore, and PlayScoreCount sets
 * its target number and starts it.
 */
using UnityEngine;

public class BattleGuildDungeonScore : MonoBehaviour {

	private UILabelCount scoreLabelCount;

	// Use this for initialization
	void Awake() 
	{
		scoreLabelCount = this.transform.Find("LabelTotalScore").GetComponent<UILabelCount>();
	}

	public void PlayScoreCount(int currentScore)
	{
		this.scoreLabelCount.TargetNum = currentScore;

		this.scoreLabelCount.Play();
	}
}
