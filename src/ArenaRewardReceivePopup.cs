/*
 * Shows the player's current rank, its change from the previous rank, the best rank reached and
 * the rewards for the current rank. The reward slots are centered horizontally.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenaRewardReceivePopup : MonoBehaviour
{
	public UILabel myRank;
	public UISprite fluctuationIcon;
	public UILabel rankFluctuation;
	public UILabel myTopRank;
	
	public GameObject rewardPanel;
	public GameObject enterRewardSlotPrefab;
	private Vector3 rewardSlotPos	= new Vector3(0.0f, 0.0f, -4.0f);
	private Vector3 rewardSlotGap	= new Vector3(100f, 0f, 0f);
	private List<GameObject> rewardList = new List<GameObject>();
	
	public void Init(int rank, int preRank)
	{
		// A negative value means the rank number went down, which means the player moved up.
		int rankFluc = rank - preRank;
		myRank.text 		= string.Format("{0:n0}", rank);

		if(rankFluc < 0)
			fluctuationIcon.spriteName = "icon_guildrank_0";
		else if(rankFluc > 0)
			fluctuationIcon.spriteName = "icon_guildrank_1";
		else
			fluctuationIcon.spriteName = "icon_guildrank_2";

		rankFluctuation.text	= string.Format("{0:n0})", Mathf.Abs(rankFluc));
		myTopRank.text		= string.Format("{0:n0}{1}", UserDB.instance.arenaUserInfo.maxRank, Localization.instance.Get("ARENAMAIN_RANK"));
		
		ClearRewardList();

		GameDB.ArenaRewardInfo info = GameDB.instance.GetArenaReward(rank);
		int rewardNum = 0;
		for( int i=0; i<3; ++i )
		{
			if(info.reward_type[i] != -1) rewardNum++;
		}
		// Shifts the start left by half the span of the rewards: three rewards with a gap of 100
		// start at x = -100, so the slots sit at -100, 0 and 100.
		rewardSlotPos -= ((rewardNum-1) / 2.0f) * rewardSlotGap;
		
		for( int i=0; i<3; ++i )
		{
			if(info.reward_type[i] == -1) continue;
			
			GameObject dropItemSlotObj = CommonTools.AddChild(rewardPanel, enterRewardSlotPrefab, true);
			
			dropItemSlotObj.GetComponent<EnterRewardSlot>().
					UpdateRewardSlot((GiftType)info.reward_type[i], info.reward_value[i], 
					                 info.reward_count[i], false, 0, false, false, false, 0);
			
			dropItemSlotObj.transform.localPosition = rewardSlotPos + (i * rewardSlotGap);
			
			rewardList.Add(dropItemSlotObj);
		}
	}
	
	public void OnClose()
	{
		// Starts the tutorial flow before destroying the popup.
		FETutorial.TutorialStart();
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Destroys only the slots that this popup created and recorded.
	/// </summary>
	private void ClearRewardList()
	{
		foreach(GameObject r in rewardList) Destroy(r);
		rewardList.Clear();
	}
}
