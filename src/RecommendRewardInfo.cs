/*
 * Positions one reward tier marker along RecommendSlide's gauge and shows its reward, target count
 * and completion mark. A marker's x is the gauge's x, plus MAX_GAUGE_LENGTH scaled by
 * recommendCount / maxRecommend, plus 4. The overload that takes the previous marker enforces a
 * minimum gap, and FixRewardInfoPos places the marker at a given fraction instead.
 */
using UnityEngine;

public class RecommendRewardInfo : MonoBehaviour 
{
    public RecommendSlide   recommendSlide;
    public EnterRewardSlot  rewardSlot;
    public UILabel          countLabel;
    public GameObject       complete;

    public int              nRecommendCount;

    private float FIX_POSITION_SIZE = 107f;

    public void UpdateRewardInfo(int recommendCount, int maxRecommend, int rewardtype,int rewardvalue, bool isComplete)
    {
        rewardSlot.UpdateRewardSlot((GiftType)(rewardtype), rewardvalue, 1, false, 0, false);

        complete.SetActive (isComplete);

        Vector3 pos = this.transform.localPosition;

        // Example: count 5 of max 10 gives gauge.x + MAX_GAUGE_LENGTH * 5 / 10 + 4, the middle of
        // the gauge plus 4. The product is taken before the division.
        pos.x = recommendSlide.gauge.localPosition.x + ((recommendSlide.MAX_GAUGE_LENGTH * recommendCount / maxRecommend)) + 4;

        this.transform.localPosition = pos;

        countLabel.text = recommendCount.ToString ();
        
        nRecommendCount = recommendCount;
    }

    public void UpdateRewardInfo(int recommendCount, int maxRecommend, int rewardtype,int rewardvalue, bool isComplete, RecommendRewardInfo _prevInfo)
    {
        rewardSlot.UpdateRewardSlot((GiftType)(rewardtype), rewardvalue, 1, false, 0, false);

        complete.SetActive (isComplete);
        
        Vector3 prevpos = _prevInfo.transform.localPosition;
        Vector3 pos = this.transform.localPosition;
        
        pos.x = recommendSlide.gauge.localPosition.x + ((recommendSlide.MAX_GAUGE_LENGTH * recommendCount / maxRecommend)) + 4;


        //공통으로 움직이는 최대 간격 : 107~109정도가 알맞음.
        if ( Mathf.Abs(pos.x - prevpos.x) < FIX_POSITION_SIZE)
        {
            // When the computed spot is within 107 units of the previous marker on either side,
            // this marker is set 107 to the right of it and takes its y and z.
            this.transform.localPosition = new Vector3(prevpos.x + FIX_POSITION_SIZE , prevpos.y, prevpos.z) ;
        } 
        else
        {
            this.transform.localPosition = pos;
        }
        
        countLabel.text = recommendCount.ToString ();
        
        nRecommendCount = recommendCount;
    }

    public void FixRewardInfoPos(float fPosX)
    {
        Vector3 pos = this.transform.localPosition;
        
        // fPosX is a fraction of the gauge, so 0.2 puts the marker one fifth of MAX_GAUGE_LENGTH
        // past the gauge start, plus 4.
        pos.x = recommendSlide.gauge.localPosition.x + ((recommendSlide.MAX_GAUGE_LENGTH * fPosX)) + 4;
        
        this.transform.localPosition = pos;
    }

    public void HideRewardInfo()
    {
        this.gameObject.SetActive (false);
    }

}
