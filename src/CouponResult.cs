/*
 * Fills a result label and a reward slot. SetReward draws the first reward in the slot with a
 * count of 1 and lists up to three rewards as lines of text; OnCloseResult destroys the object.
 */
using UnityEngine;

public class CouponResult : MonoBehaviour {
	public UILabel resultLabel;
	public EnterRewardSlot rewardslot;

	void Awake ()
	{
		
	}

	void Start ()
	{
	}
	
	public void SetReward(int rewardtype, int rewardvalue, int rewardtype2, int rewardvalue2, int rewardtype3, int rewardvalue3)
	{
		rewardslot.UpdateRewardSlot((GiftType)rewardtype, rewardvalue, 1, false, 0, false, false, false);

		string resultString = RewardHelp.GetRewardText((GiftType)rewardtype, (int)rewardvalue);

		// A second or third reward is skipped when its type or value is -1.
		if(rewardtype2 != -1 && rewardvalue2 != -1)
		{
			resultString = resultString + "\n" + RewardHelp.GetRewardText((GiftType)rewardtype2, (int)rewardvalue2);
		}

		if(rewardtype3 != -1 && rewardvalue3 != -1)
		{
			resultString = resultString + "\n" + RewardHelp.GetRewardText((GiftType)rewardtype3, (int)rewardvalue3);
		}

		resultLabel.text = resultString;
	}

	void OnCloseResult()
	{
		Destroy(this.gameObject);
	}
}
