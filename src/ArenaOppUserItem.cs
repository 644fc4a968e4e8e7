/*
 * Shows one arena opponent as a list row and drives its challenge and cooldown buttons. Init
 * copies the opponent's gsn, leader animation, level, name, rank and team power. Unless the row is
 * used in the ready popup, it starts UpdateData, which polls the player's own arena state twice a
 * second. The challenge button sends the gsn to the scene object; paying crystals asks the server
 * to lift the cooldown.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ArenaOppUserItem : MonoBehaviour 
{
	public long gsn;
	public GameObject leaderCharacter;
	public UILabel level;
	public UILabel userName;
	public UILabel rankLabel;
	public UISprite rankSprite;
	public UILabel teampower;
	
	// 쿨타임
	public GameObject challengeBtn;
	public GameObject coolTimeBtn;
	public UILabel coolTimeLabel;

	public void Init(UserDB.ArenaOppUserInfo info, bool isReadyPopup = false)
	{
		// Kept for OnClickChallengeBtn, which sends it to the scene.
		gsn = info.gsn;

		GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo(info.leaderCharacterID);

		tk2dAnimatedSprite animSprite = leaderCharacter.GetComponent<tk2dAnimatedSprite> ();

		// Only the animation library and tint are taken from the loaded asset; this object's own
		// sprite then plays "idle".
		GameObject character = AssetBundleManager.instance.LoadCharacterAsset((charInfo.GetCharacterPrefabName(info.leaderCharacterStrength)));
		animSprite.anim = character.GetComponent<tk2dAnimatedSprite>().anim;
		animSprite.color = character.GetComponent<tk2dAnimatedSprite>().color;
		animSprite.Play("idle");

		level.text = info.level.ToString();
		userName.text = info.name;
		rankLabel.text = string.Format(Localization.instance.Get("RANK"), info.rank);

		// Ranks 1 to 3 use sprites icon_score_rank_0 to _2 instead of text; rank 0 and anything
		// above 3 keep the label.
		if(0 < info.rank && info.rank <= 3)
		{
			rankSprite.gameObject.SetActive(true);
			rankLabel.gameObject.SetActive(false);

			rankSprite.spriteName = string.Format("icon_score_rank_{0}", info.rank - 1);
		}
		else
		{
			rankSprite.gameObject.SetActive(false);
			rankLabel.gameObject.SetActive(true);

			rankLabel.text = string.Format(Localization.instance.Get("RANK"), info.rank);
		}

		teampower.text = CharacterHelper.GetTeamAndSkillPowerString(info.teamPower);

		// The ready popup shows the row without the cooldown loop.
		if(!isReadyPopup)
		{
			StartCoroutine(UpdateData());
		}
	}

	void SetActiveChallenge(bool bActive)
	{
		challengeBtn.SetActive(bActive);
		coolTimeBtn.SetActive(!bActive);
	}

	void OnClickCoolTimeBtn()
	{
		// Stops early when CheckMoney fails, before the confirmation box is shown.
		int requireCrystal = GameDB.instance.GetBalanceSettingValue("arena_cooltime_unlock_crystal");
		if(!CommonTools.CheckMoney(MoneyType.Crystal, requireCrystal))
			return;
		
		string message = Localization.instance.Get("ARENAMAIN_RESET_COOL_TIME_MSG");
		CommonTools.CostMessageBox(message, ITEMSALETYPE.CRYSTAL, requireCrystal, UIPopupType.YN, OnResetArenaCoolTimeMessageBoxResult);
	}

	private void OnClickChallengeBtn()
	{
		// Finds the scene by the object name @ArenaMainScene and calls its private method by name.
		GameObject.Find("@ArenaMainScene").SendMessage("OpenArenaReadyPopup", gsn);
	}

	public void OnResetArenaCoolTimeMessageBoxResult(UIPopupState state)
	{
		if(state == UIPopupState.SUBMIT)
		{
			StartCoroutine( NetworkManager.instance.RequestResetArenaCoolTime (OnResetArenaCoolTimeResult) );
		}		
	}

	void OnResetArenaCoolTimeResult(Dictionary<string, object> result, string error)
	{
		if(!string.IsNullOrEmpty(error))
		{
			CommonTools.LogError("error : " + error);
			return;
		}

		// IGNORE_COOL_TIME and COST_CRYSTAL must be in the reply; the charged crystals are taken
		// from the local balance.
		var data = result["IGNORE_COOL_TIME"];
		UserDB.instance.arenaUserInfo.ignoreCoolTime = Convert.ToInt32(data);
		UserDB.instance.crystal -= Convert.ToInt32(result["COST_CRYSTAL"]);
	}

	/// <summary>
	/// The loop ends for good once the cooldown is ignored or the daily count is used up, so those
	/// states are not rechecked later. The cooldown rises with battles fought, capped at setting
	/// index 4; after 6 battles it reads arena_battle_cooltime_period_min_4, in minutes, times 60.
	/// </summary>
	IEnumerator UpdateData()
	{
		while(true)
		{
			int coolTime = 0;
			int todayBattleCount = UserDB.instance.arenaUserInfo.todayBattleCount;
			int max = GameDB.instance.GetBalanceSettingValue("arena_enter_count_default");

			if (UserDB.instance.arenaUserInfo.ignoreCoolTime == 1)
			{
				//쿨타임 없이 전투 가능
				SetActiveChallenge(true);
				break;
			}

			if (max <= todayBattleCount)
			{
				//전투 회숫 오버
				challengeBtn.GetComponent<UIImageButton>().isEnabled = false;
				break;
			}

			if (todayBattleCount > 0)
			{
				int idx = todayBattleCount > 4 ? 4 : todayBattleCount;
				coolTime = GameDB.instance.GetBalanceSettingValue("arena_battle_cooltime_period_min_" + idx) * 60;
			}

			// Measured from the player's own last battle, not the opponent's.
			System.TimeSpan ts = System.DateTime.Now - UserDB.instance.arenaUserInfo.lastBattleTime;

			if (ts.TotalSeconds > coolTime)
			{
				SetActiveChallenge(true);
			}
			else
			{
				SetActiveChallenge(false);
				
				// Shown as mm:ss only, so a remaining time over an hour drops its hours.
				System.TimeSpan remainTime = new System.TimeSpan(0, 0, coolTime) - ts;
				coolTimeLabel.text = string.Format("{0:D2}:{1:D2}", remainTime.Minutes, remainTime.Seconds);
			}

			yield return new WaitForSeconds(0.5f);
		}
	}
}
