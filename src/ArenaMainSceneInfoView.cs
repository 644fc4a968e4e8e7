/*
 * Fills the arena info panel from UserDB.instance.arenaUserInfo and the arena reward table. Reset
 * writes the rank, the rise or fall arrow, the best rank, the attack and defense team power and
 * the new-best badge. It then rebuilds up to three reward slots and starts a countdown that
 * refreshes twice a second. The button handlers open popups from prefabs under the UI camera.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ArenaMainSceneInfoView : MonoBehaviour 
{
	public UILabel myRank;					/// 랭크 
	public UISprite fluctuationIcon;		/// 랭크 등락 화살표
	public UILabel rankFluctuation;			/// 랭크 등락
	public UILabel myAttackTeamPower;		/// 전투력 
	public UILabel myDefenseTeamPower;		/// 전투력 
	public UILabel myTopRank;				/// 최고 랭크
	public UISprite newSprite;				/// 새로운 최고 랭킹 등록

	public UILabel remainTime;

	public GameObject rewardPanel;
	public GameObject enterRewardSlotPrefab;
	/// <summary>
	/// Slot i goes to rewardSlotPos + rewardSlotGap * i, so slot 2 sits at (141, 3, -4).
	/// </summary>
	public Vector3 rewardSlotPos = new Vector3(-25, 3, -4);
	public Vector3 rewardSlotGap = new Vector3(83, 0, 0);
	List<GameObject> rewardList = new List<GameObject>();
	
	public void Reset()
	{
		int currentRank = UserDB.instance.arenaUserInfo.rank;
		// A negative difference means the rank number went down, which is a rise: prevRank 10 to
		// rank 7 gives -3.
		int rankFluct = UserDB.instance.arenaUserInfo.rank - UserDB.instance.arenaUserInfo.prevRank;		
		
		myRank.text = string.Format("{0:n0}", currentRank);
		// Below zero picks icon 0, above zero icon 1, and no change picks icon 2.
		fluctuationIcon.spriteName = (rankFluct < 0) ? "icon_guildrank_0" : ((rankFluct > 0) ? "icon_guildrank_1" : "icon_guildrank_2");
		rankFluctuation.text = string.Format("{0:n0})", Mathf.Abs(rankFluct));
		
		myTopRank.text = string.Format("{0:n0}{1}", UserDB.instance.arenaUserInfo.maxRank, Localization.instance.Get("ARENAMAIN_RANK"));
		
		myAttackTeamPower.text = CharacterHelper.GetTeamAndSkillPowerString(CharacterHelper.MyTeamPower(UserDB.instance.activeUnit));
		myDefenseTeamPower.text = CharacterHelper.GetTeamAndSkillPowerString(CharacterHelper.MyTeamPower(UserDB.instance.arenaUserInfo.defenseUnit));

		bool isNewMaxRank = false;
		// The badge shows only when the current rank is the best rank, that best was set by the
		// last battle, and that battle took place today.
		if( UserDB.instance.arenaUserInfo.rank == UserDB.instance.arenaUserInfo.maxRank )
		{
			DateTime maxRankTime = UserDB.instance.arenaUserInfo.maxRankTime;
			DateTime lastTime = UserDB.instance.arenaUserInfo.lastBattleTime;
			DateTime today = System.DateTime.Today;

			if( maxRankTime == lastTime && maxRankTime.Date == today )
				isNewMaxRank = true;
		}
		newSprite.gameObject.SetActive(isNewMaxRank);

		/* 아레나 보상 정보
		 * --------------------------------------------- */
		ClearRewardList();

		GameDB.ArenaRewardInfo info = GameDB.instance.GetArenaReward();

		// Reward type -1 marks an empty entry; it is skipped, but the position still uses i, so a
		// gap is left where it would be.
		for (int i=0; i<3; ++i)
		{
			if (info.reward_type[i] == -1)
				continue;
			
			GameObject rewardSlot = CommonTools.AddChild(rewardPanel, enterRewardSlotPrefab);
			EnterRewardSlot slot = rewardSlot.GetComponent<EnterRewardSlot>();
			int cnt = info.reward_count[i];
			slot.UpdateRewardSlot((GiftType)info.reward_type[i], info.reward_value[i], cnt, false, 0, false, false, false, 0);
			rewardSlot.transform.localPosition = rewardSlotPos + rewardSlotGap * i;
			rewardList.Add(rewardSlot);
		}

		StartCoroutine( UpdateRemainTime() );
	}

	/// <summary>
	/// Counts down to 21:00 local time, moving to the next day once the hour reaches 21; at 22:30
	/// the target is 21:00 tomorrow, 22:30 away. The gap is under a day, so Hours, Minutes and
	/// Seconds cover it.
	/// </summary>
	IEnumerator UpdateRemainTime()
	{
		DateTime rewardTime;
		while (true)
		{
			System.DateTime now = System.DateTime.Now;
			rewardTime = new DateTime(now.Year, now.Month, now.Day, 21, 0, 0);;
			if( now.Hour >= 21)
			{
				rewardTime = rewardTime.AddDays(1);
			}
			
			TimeSpan ts = rewardTime - now;
			
			remainTime.text = string.Format(Localization.instance.Get("ARENAMAIN_REMAIN_TIME"), ts.Hours, ts.Minutes, ts.Seconds);
			yield return new WaitForSeconds(0.5f);
		}
	}

	public void OnRewardButtonClick()
	{
		GameObject prefabPopUp	= Resources.Load("Prefabs/ArenaRewardTablePopup")	as GameObject;
		GameObject popUpbaseUI	= NGUITools.AddChild( UICamera.mainCamera.gameObject, prefabPopUp);
		popUpbaseUI.transform.localPosition = new Vector3(0f, 0f, -30f);
	}

	public void OnRankButtonClick()
	{
		GameObject prefabPopUp	= Resources.Load("Prefabs/ArenaRankingPopup")	as GameObject;
		GameObject popUpbaseUI	= NGUITools.AddChild( UICamera.mainCamera.gameObject, prefabPopUp);
		popUpbaseUI.transform.localPosition = new Vector3(0f, 0f, -30f);
	}

	public void OnBattleLogButtonClick()
	{
		GameObject prefabPopUp	= Resources.Load("Prefabs/ArenaBattleLogPopup")	as GameObject;
		GameObject popUpbaseUI	= NGUITools.AddChild( UICamera.mainCamera.gameObject, prefabPopUp);
		popUpbaseUI.transform.localPosition = new Vector3(0f, 0f, -30f);
	}

	/// <summary>
	/// Removes the slots Reset made earlier so repeated calls don't stack them.
	/// </summary>
	void ClearRewardList()
	{
		foreach(GameObject each in rewardList)
		{
			Destroy(each);
		}
		rewardList.Clear();
	}

	void OnHelpButtonClick()
	{
		ArenaRolePopup.Show("ARENA_RULE_POPUP_TITLE", "ARENA_RULE_DESC_", 8, false);
	}
}
