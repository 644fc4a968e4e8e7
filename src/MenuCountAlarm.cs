/*
 * Shows or hides a menu badge sprite from game state, checked once a second. Inspector flags pick
 * the sources. Several of them add into a count that shows the badge when it is above zero. The
 * gift, illustration, quest, monthly card, package, login and monster hunting flags each set
 * visibility directly. The checks run in a fixed order within a tick, so when one object has
 * several flags, the last check that runs decides the badge.
 */
using UnityEngine;
using System.Collections;

public class MenuCountAlarm : MonoBehaviour {
	
	public bool alarmCompleteTraining = false;
	public bool alarmEnoughSummonStone = false;
	public bool alarmRewardRankingPvP = false;
	public bool alarmFriendRequest = false;
	public bool alarmGiftCount = false;
	public bool alarmPVPAP = false;
	public bool alarmUnitMgr = false;
	public bool alarmNewIllustBook = false;
    public bool alarmNewDailyQuest = false;
    public bool alarmMonsterHuntingEventComplete = false;
	public bool alarmMonthlyCard = false;
	public bool alarmLoginRewardEvent = false;
	public bool alarmCustomEvent = false;
	public bool alarmPackageEvent = false;
	
	
	UISprite alarmBg;
	int alarmCount = 0;
	
	void Start () {
		// alarmBg is found only when a listed flag is set; without one the count stays 0 and
		// ShowAlarm is never reached, so the unset sprite is never touched.
		if(alarmCompleteTraining || alarmEnoughSummonStone || alarmFriendRequest || alarmGiftCount || alarmPVPAP || alarmUnitMgr || alarmNewIllustBook ||
            alarmNewDailyQuest || alarmMonsterHuntingEventComplete || alarmMonthlyCard || alarmLoginRewardEvent||alarmCustomEvent||alarmPackageEvent)
		{
			alarmBg = GetComponentInChildren<UISprite>();
			// The depth is set above the object's other widgets so the badge draws on top.
			alarmBg.depth = NGUITools.CalculateNextDepth(gameObject);
			
			ShowAlarm(false);
		}
		StartCoroutine(UpdateAlarm());
	}
	
	IEnumerator UpdateAlarm()
	{
		// Summon costs are read once when the coroutine starts, so later balance changes are not
		// seen.
		int random_summsonte = GameDB.instance.GetBalanceSettingValue("randomcharacter_summonstone_1");
		int random_crystal = GameDB.instance.GetBalanceSettingValue("randomcharacter_crystal_1");
		// If UserDB is absent at this point the coroutine ends and the badge never updates.
		if(UserDB.instance != null)
		{
			while (true){
				
	            int newAlarmCount = 0;
	            
				if(alarmUnitMgr)
				{
					int numArranged = 0;
					System.Collections.Generic.List<long> slotInfo = UserDB.instance.GetCharacterSlotInfo();
					foreach(long srl in slotInfo)
	                {
	                    if (srl > 0)
						    numArranged++;
	                }
					// Empty team slots are the level's maximum team size minus the slots holding a
					// positive id; for example, 5 allowed with 3 filled adds 2.
					newAlarmCount += GameDB.instance.GetUserLevelTable(UserDB.instance.level).maxTeamCharacter - numArranged;
				}
	            
				if(alarmCompleteTraining)
				{
	                newAlarmCount += UserDB.instance.GetCountCompletedTraining();
				}
	            if (alarmEnoughSummonStone && random_summsonte > 0 && random_crystal > 0)
	            {
	                // Adds the number of summons affordable with each currency, using integer
	                // division: 25 stones at 10 and 7 crystals at 5 add 2 + 1 = 3. The zero checks
	                // above avoid a division by zero.
	                newAlarmCount += UserDB.instance.stone / random_summsonte + UserDB.instance.crystal / random_crystal;
	            }
				if (alarmFriendRequest)
	            {
	                newAlarmCount += UserDB.instance.requestedFriendCount;
	            }
	            if (alarmPVPAP)
	            {
	                newAlarmCount += UserDB.instance.pvpWarUserInfo.attack_ap;
	            }
				
				// With the gift flag, visibility follows newGift alone, and the count is neither
				// compared nor stored.
				if (alarmGiftCount)
				{
					if(UserDB.instance.newGift)
					{
						ShowAlarm(true);
					}
					else
					{
						ShowAlarm(false);
					}
				}
	            else if (newAlarmCount != alarmCount)
				{
	                alarmCount = newAlarmCount;
					if(newAlarmCount > 0)
					{
	                    ShowAlarm(true);
					}
					else
					{
	                    ShowAlarm(false);
					}
	            }
				
				if(alarmNewIllustBook)
				{
					int newIllust = MemPlayerPrefs.instance.GetInt("newGetCharacterIllustBook", 0);
					if(newIllust > 0)
						ShowAlarm(true);
					else
					    ShowAlarm(false);
				}

                if (alarmNewDailyQuest)
                {
                    int completeCount = 0;
                    if (completeCount > 0)
                    {
                        ShowAlarm(true);
                    }
                    else
                    {
                        ShowAlarm(false);
                    }
                }
				
				// With both flags, either a monthly reward that can be claimed today or a true
				// package panel result shows the badge.
				if(alarmMonthlyCard && alarmPackageEvent)
				{
					if(UserDB.instance.CanGetMonthlyFixedAmountRewardToday() || EventRewardMgr.PopupPackageItemEventPanel(false, false, null))
					{
						ShowAlarm(true);
					}
					else
					{
						ShowAlarm(false);
					}
				}
				else if(alarmMonthlyCard)
				{
					if(UserDB.instance.CanGetMonthlyFixedAmountRewardToday())
						ShowAlarm(true);
					else
					    ShowAlarm(false);
				}
				else if( alarmPackageEvent )
				{
					ShowAlarm( EventRewardMgr.PopupPackageItemEventPanel(false, false, null ) );
				}
				
				if( alarmLoginRewardEvent && alarmMonsterHuntingEventComplete)
				{
					//show if there is a new login reward or a new monster hunting event
                    int completeCount = UserDB.instance.monsterHuntingEventCompleteCount;
                    // The badge is hidden only when no monster hunting event is complete and there
                    // is no new login reward, so either one shows it.
                    if (completeCount <= 0 &&(EventRewardMgr.loginRewardEventInfo == null||EventRewardMgr.loginRewardEventInfo!= null && !EventRewardMgr.loginRewardEventInfo.isNewReward))
                    {
                        ShowAlarm(false);
                    }
					else
                    {
                        ShowAlarm(true);
                    }
				}
				else if(alarmMonsterHuntingEventComplete)
				{
					int completeCount = UserDB.instance.monsterHuntingEventCompleteCount;
					if(completeCount>0)
						ShowAlarm(true);
					else
						ShowAlarm(false);
				}
				else if(alarmLoginRewardEvent)
				{
					if(EventRewardMgr.loginRewardEventInfo != null )
						ShowAlarm(EventRewardMgr.loginRewardEventInfo.isNewReward);
					else
						ShowAlarm(false);
				}
				else if(alarmCustomEvent)
				{
				}
				
				yield return new WaitForSeconds(1.0f);
			}
		}
	}
	
	void ShowAlarm(bool enabled)
	{
		alarmBg.enabled = enabled;
	}
	
	void OnDestroy()
	{
		// Destroying an illustration-book badge resets the stored count, so the badge stays hidden
		// until that count is raised above zero again.
		if(alarmNewIllustBook)
			MemPlayerPrefs.instance.SetInt("newGetCharacterIllustBook", 0);
	}
}
