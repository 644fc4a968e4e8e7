/*
 * Fills a seven-day attendance panel from a server dictionary. CHECK_ON picks the title and
 * description, then each of days 1 to 7 gets a label and a reward slot built from REWARD_LIST.
 * Days up to STAIGHT_COUNT show as checked and the day equal to it is today; when today falls in 1
 * to 7, a LOGIN_EVENT with that day is sent through ExternalSDKManager. OnClose destroys the panel
 * and then calls the stored close delegate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StraightLoginEvent : MonoBehaviour {

	public UILabel[] dayLabel;
	public GameObject gridItemPrefab;

	public UILabel title;
	public UILabel desc;



	private CloseEventDelegate _closeEventDelegate;

	public void SetCloseEventDelegate(CloseEventDelegate del) {
		_closeEventDelegate = del;
	}

	public void UpdateInfo(Dictionary<String, object> data)
	{
		int todayDay = 0;
		int totalCount = Convert.ToInt32(data["STAIGHT_COUNT"]);
		int count = 0;
		// A missing CHECK_ON counts as 0, the consecutive-attendance variant.
		if (data.ContainsKey("CHECK_ON")) {				//연속 7일 출석체크 있으면
			count = Convert.ToInt32(data["CHECK_ON"]);	//0 이면 연속 출석체크 , 1이면 일일
		}
		
		// 연속 출석체크
		if (count == 0) {
			if (title != null)
				title.text = Localization.instance.Get ("CONSECUTIVELY_ATTEND_EVENT_TITLE");
			
			if (desc != null)
				desc.text = Localization.instance.Get ("CONSECUTIVELY_ATTEND_EVENT_DESC");
		}
		//일일출석체크
		else {
			if (title != null)
				title.text = Localization.instance.Get ("ATTEND_EVENT_TITLE");
			
			if (desc != null)
				desc.text = Localization.instance.Get ("ATTEND_EVENT_DESC");
		}
		
		Dictionary<String,object> rewardDict = data["REWARD_LIST"] as  Dictionary<String,object>;
		
		if( rewardDict != null )
		{
			// Each day reads REWARD_TYPE_n and REWARD_VALUE_n, which must be present, and uses
			// dayLabel[n-1], so seven labels are needed.
			for( int i = 1; i <= 7; ++i )
			{
				dayLabel[i - 1].text = String.Format(Localization.instance.Get("CONSECUTIVE_DAYS"), i);
				
				string rewardTypeKey	= "REWARD_TYPE_" + i.ToString();			
				string rewardValueKey	= "REWARD_VALUE_" + i.ToString();
				string rewardCountKey	= "REWARD_COUNT_" + i.ToString();
				
				int rewardType 	= Convert.ToInt32(rewardDict[rewardTypeKey]);				
				int rewardValue = Convert.ToInt32(rewardDict[rewardValueKey]);	
				
				// A missing, empty or zero REWARD_COUNT_n becomes a count of 1.
				int rewardCount = 1;
				if (rewardDict.ContainsKey (rewardCountKey) && !string.IsNullOrEmpty (Convert.ToString (rewardDict [rewardCountKey]))){			
					rewardCount = Convert.ToInt32(rewardDict[rewardCountKey]);		
				}
				
				if (rewardCount == 0) {
					rewardCount = 1;
				}
				
				EnterRewardSlot enterRewardSlot = CommonTools.AddChild(dayLabel[i - 1].transform.parent.gameObject , gridItemPrefab  , false).GetComponent<EnterRewardSlot>();
				// Each slot sits 65 units below the origin of its day label's parent.
				enterRewardSlot.transform.localPosition = new Vector3(0f , -65, 0);
				
				// With STAIGHT_COUNT 3, days 1 to 3 are checked and day 3 is today; with 0 none
				// are checked and no event is sent.
				bool isCheckBox = ( i <= totalCount );
								
				if( i == totalCount ) { todayDay = i;  }
				
				enterRewardSlot.UpdateRewardSlot( 
	                                     (GiftType)rewardType ,
	                                     rewardValue ,
	                                     rewardCount,
	                                     isCheckBox,
	                                     i,
	                                     isCheckBox,
										 i == totalCount,
										 false,
										 0);

			}



			// todayDay is set only when the count is between 1 and 7, so a larger count checks
			// every day but sends no event.
			if( todayDay != 0 )
			{
				List<KeyValuePair<string , string>> keyvalues = 
					new List<KeyValuePair<string, string>>();
				keyvalues.Add(new KeyValuePair<string, string>("ACCUMUL_DAY_COUNT", todayDay.ToString()));
				keyvalues.Add(new KeyValuePair<string, string>("COUNT", "1"));
				
				MonoSingleton<ExternalSDKManager>.UniqueInstance.sendAppsFlyerEvent("LOGIN_EVENT", keyvalues);
			}


		}	
	}

		
	private void OnClose()
	{
		// The close delegate is still called after the destroy request.
		NGUITools.Destroy(gameObject);
		
		if( _closeEventDelegate != null ) {
			_closeEventDelegate();
		}
		
	}

	public class RewardInfo  {
		public int rewardType;
		public int rewardValue;
		public RewardInfo(int rewardType , int rewardValue)
		{
			this.rewardType = rewardType; 
			this.rewardValue = rewardValue; 
		}
	}
}
