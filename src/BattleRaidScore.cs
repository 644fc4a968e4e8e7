/*
 * Shows the raid total score by handing each new value to a counting label.
 */
using UnityEngine;

public class BattleRaidScore : MonoBehaviour
{
    UILabelCount scoreLabelCount;

    void Awake()
    {
        scoreLabelCount = transform.Find( "LabelTotalScore" ).GetComponent<UILabelCount>();
    }

    public void PlayScoreCount( int currentScore )
    {
        scoreLabelCount.TargetNum = currentScore;
        scoreLabelCount.Play();
    }
}
