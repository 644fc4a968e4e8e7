/*
 * Shows one score-threshold reward: its name, up to four reward slots, and a claim button. The
 * button's state depends on the player's event score and on the thresholds already claimed in
 * UserDB. OnReward asks the server to grant this threshold's reward. On success the claimed score
 * is recorded, and CheckReward runs again to switch the row to completed.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomEventRewardListItem : MonoBehaviour {
	
	public UIGrid rewards;
	public UILabel label;
	public GameObject templatePrefab;
	public GameObject blackBG;
	public GameObject rewardBtn;
	public GameObject complete;
	
	/// <summary>
	/// The threshold score identifies the reward to the server and is also matched against UserDB's
	/// list of claimed scores.
	/// </summary>
	private int score;
	public void SetItem(GameDB.CustomEventScoreReward rewardInfo) {
		
		label.text = rewardInfo.name;
		score = rewardInfo.score;
		
		for (int i = 0; i < 4; i++)
		{
			if (rewardInfo.reward_type[i] != -1)
			{
				GameObject newObject = CommonTools.AddChild(rewards.gameObject, templatePrefab);
				newObject.GetComponent<EnterRewardSlot>().UpdateRewardSlot((GiftType)rewardInfo.reward_type[i],rewardInfo.reward_value[i],rewardInfo.reward_count[i],false);
				newObject.GetComponent<BoxCollider>().enabled = false;
			}
		}
		

		rewards.Reposition();
        
        CheckReward();
	}
	
	private void CheckReward()
	{
		
		// There are three states. If the score is reached and the reward claimed, the row shows
		// the complete mark and dark overlay and hides the button. If it is reached but not
		// claimed, the button is active. If it is not reached, the button is shown but disabled;
		// for example, threshold 500 with a player score of 400.
		if(score <= UserDB.instance.userCustomEventScore)
		{
			for(int i = 0; i < UserDB.instance.userCustomEventRewardReceived.Count; ++i)
			{
				if(UserDB.instance.userCustomEventRewardReceived[i] == score)
				{
					complete.SetActive(true);
					blackBG.SetActive(true);
					rewardBtn.SetActive(false);
					return;	
				}
			}
			
			complete.SetActive(false);
			blackBG.SetActive(false);
			rewardBtn.SetActive(true);	
		}
		else
		{
			complete.SetActive(false);
			blackBG.SetActive(false);
			rewardBtn.SetActive(true);		
			
            
            rewardBtn.transform.GetComponent<UIImageButton>().isEnabled = false;
		}
	}
	
	void OnReward()
	{
		StartCoroutine(NetworkManager.instance.RequestGetCustomEventReward(UserDB.instance.customevent.eventsrl, score, OnCustomEventRewardResult));
	}
	
	void OnCustomEventRewardResult(Dictionary<string, object> result, string error)
	{	
	    if (string.IsNullOrEmpty(error) == false) {
	        CommonTools.LogError("error : " + error);
	        return;
	    }
	    
	    // Without REWARD in the reply, nothing is recorded and no message is shown.
	    if (result.ContainsKey("REWARD")) {
		    int rcvscore = System.Convert.ToInt32(result["REWARD"]);
			UserDB.instance.AddCustomEventRewardReceived(rcvscore);
            
            CheckReward();
            
            CommonTools.MessageBox(Localization.instance.Get("RECIEVE_REWARD"), UIPopupType.OK, null);
		}
				
	}
}
