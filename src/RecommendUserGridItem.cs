/*
 * Passive view for one recommendation reward row. UpdateItem sets the count text and reward slot,
 * while SetComplete and SetArrow toggle the completion object and the arrow sprite independently.
 */
using UnityEngine;

public class RecommendUserGridItem : MonoBehaviour 
{
    public GameObject compeleteObj;
    public EnterRewardSlot rewardSlot;
    public UILabel countLabel;
    public UISprite arrowSprite;

    void Awake () 
    {
    }
    
    void Start()
    {
        
    }
    
    public void UpdateItem(string rewardcount, int rewardtype, int rewardvalue)
    {
        countLabel.text = rewardcount;
        rewardSlot.UpdateRewardSlot((GiftType)(rewardtype), rewardvalue, 1, false, 0, false);
    }
    
    public void SetComplete(bool show)
    {
        compeleteObj.SetActive (show);
    }

    public void SetArrow(bool show)
    {
        arrowSprite.enabled = show;
    }
}
