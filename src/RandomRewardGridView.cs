/*
 * Builds the reward boxes for the result panel. Each reward gets a RandomRewardBoxItem, which is
 * set up, added to the panel's list and given a position tween from the overlap point toward a
 * slot chosen by the reward count. After the loop, the panel is told to start arranging the boxes.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomRewardGridView : MonoBehaviour
{
    public GameObject gridItemPrefab;

    /// <summary>
    /// Slots by reward count: one reward uses Pos[1], two use Pos[3] and Pos[4], three use Pos[0]
    /// to Pos[2].
    /// </summary>
    public Transform[] Pos;
    public Transform trOverlapPoint;

    public void UpdateRewardList(List<RandomRewardMgr.RandomRewardBox> list, RandomRewardPanel randomRewardPanel)
    {
        var itemCount = 0;
        foreach (var rewardItem in list)
        {
            var rewardBoxItem = CommonTools.AddChild(this.gameObject, gridItemPrefab, false).GetComponent<RandomRewardBoxItem>();
            rewardBoxItem.SetInfo(rewardItem, itemCount);
            randomRewardPanel.randomRewardBoxItemList.Add(rewardBoxItem);

            rewardBoxItem.twPosion.from = trOverlapPoint.localPosition;

            // A single box is placed at its slot at once; two or three boxes start stacked on the
            // overlap point and spread out when the tween plays. With more than three rewards no
            // branch runs, and both the spawn position and the tween target stay as the prefab has
            // them.
            if(list.Count == 1)
            {
                rewardBoxItem.twPosion.to = Pos[1].localPosition;
                rewardBoxItem.transform.localPosition = Pos[1].localPosition;
            }else if(list.Count == 2)
            {
                // For two rewards the first box gets itemCount 0, giving Pos[3], and the second
                // gets 1, giving Pos[4].
                rewardBoxItem.twPosion.to = Pos[itemCount + 3].localPosition;
                rewardBoxItem.transform.localPosition = trOverlapPoint.localPosition;
            }
            else if(list.Count == 3)
            {
                rewardBoxItem.twPosion.to = Pos[itemCount].localPosition;
                rewardBoxItem.transform.localPosition = trOverlapPoint.localPosition;
            }
            itemCount++;
        }
        randomRewardPanel.StartArrangeBox();
    }
}
