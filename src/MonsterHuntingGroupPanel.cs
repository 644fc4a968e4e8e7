/*
 * Fills one monster-hunting event group panel with its monsters, two reward slots and the user's
 * hunting progress. SetInfo stores the event and user data that GetReward and the reward callback
 * rely on, so it must run first. GetReward claims the group's reward over the network only when
 * the hunting target is met and the reward is unclaimed. A successful reply shows the complete
 * mark and flags a new gift.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterHuntingGroupPanel : MonoBehaviour {
	public GameObject completeMark;
	public EnterRewardSlot rewardSlot0;
	public EnterRewardSlot rewardSlot1;
	public GameObject[] monster;
	public UILabel huntingCount;
	public UISlider hunntingProgress;

	private EventRewardMgr.MonsterHuntingEventInfo.MonsterGroupInfo mEventInfo;
	private EventScene.MonsterHuntingUserInfo mUserEventInfo;

	void Start () {
	
	}
	
	public void SetInfo(EventRewardMgr.MonsterHuntingEventInfo.MonsterGroupInfo eventInfo, EventScene.MonsterHuntingUserInfo userInfo)
	{
		mEventInfo = eventInfo;
		mUserEventInfo = userInfo;
		// Each monster id fills the monster slot at the same index, so the monster array needs at
		// least as many entries as monsterIds.
		for(int i = 0; i < eventInfo.monsterIds.Length; i++)
		{
			GameDB.CharacterInfo tmpCharacterInfo = GameDB.instance.GetCharacterInfo(eventInfo.monsterIds[i]);
			monster[i].GetComponentInChildren<UIAnimationCharacter>().SetCharacter(tmpCharacterInfo.characterID, 0, 0.55f);
			monster[i].GetComponentInChildren<ClassGrade>().UpdateGrade(tmpCharacterInfo.grade);

			monster[i].GetComponentInChildren<UIEventListener>().onClick = OnBGClick;	
		}
		
		// Only the first two reward entries are shown.
		rewardSlot0.UpdateRewardSlot((GiftType)eventInfo.rewardType[0], eventInfo.rewardValue[0], eventInfo.rewardCount[0], false, 0, false );
		rewardSlot1.UpdateRewardSlot((GiftType)eventInfo.rewardType[1], eventInfo.rewardValue[1], eventInfo.rewardCount[1], false, 0, false );

		huntingCount.text = string.Format("{0} / {1}", userInfo.eventCount, eventInfo.huntingCount);
		// The slider takes the kill ratio, so 3 of 10 hunts gives 0.3.
		hunntingProgress.sliderValue = (float)userInfo.eventCount/(float)eventInfo.huntingCount;

		// A nonzero reward value means the group's reward was already claimed.
		if(userInfo.reward != 0)
		{
			completeMark.SetActive(true);
		}
	}
	
	public void GetReward()
	{
		// The claim is refused when fewer than huntingCount monsters have been hunted or the
		// reward is already taken.
		if(mEventInfo.huntingCount > mUserEventInfo.eventCount || mUserEventInfo.reward != 0)
		{
			CommonTools.MessageBox(Localization.instance.Get("CANT_RECEIVE_REWARD"), UIPopupType.OK);
			return;
		}

		StartCoroutine(NetworkManager.instance.RequestMonsterHuntingEventReward(mUserEventInfo.groupIdx, OnRewardResult));
	}

	private void OnRewardResult(Dictionary<string, object> result, string error) 
	{
		// On error nothing changes and no message is shown.
		if(!string.IsNullOrEmpty(error))
			return;
		
		completeMark.SetActive(true);
		UserDB.instance.newGift = true;
		CommonTools.MessageBox(Localization.instance.Get("REWARD_TO_GIFT_MSG"), UIPopupType.OK);
	} 

	void OnBGClick(GameObject sender)
	{
		// The character comes from the animation component under the clicked monster, and the
		// popup gets that grade's max strength and the character's max level.
		GameDB.CharacterInfo tmpCharacterInfo = sender.GetComponentInChildren<UIAnimationCharacter>().characterInfo;
		
		CharacterInfoUI.Show(tmpCharacterInfo.characterID,
		                     UserDB.instance.MaxStrength( tmpCharacterInfo.grade)  ,
		                     tmpCharacterInfo.max_level);
	}
}
