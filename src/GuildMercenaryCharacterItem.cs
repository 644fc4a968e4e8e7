/*
 * Displays one entry in the guild mercenary grid: the member's name, leader character, level and
 * leader skill, plus the rental price in rental mode. It has three states. Selected shows a frame,
 * Disabled shows a countdown and dims the item, and Normal shows neither. SetInfo fills in the
 * item and picks Disabled or Normal from IsRentalable. For a Disabled item, a coroutine counts
 * down to the rental date plus the borrow period and then returns the item to Normal. OnEnable
 * applies the dimming again and restarts the countdown, because Unity stops an object's coroutines
 * when the object is deactivated.
 */
using UnityEngine;
using System;
using System.Collections;

public class GuildMercenaryCharacterItem : MonoBehaviour
{
	public enum GridITemState
	{
		Normal = 0,
		Selected,
		Disabled,
	}

	public long gsn;
	public long characterSrl;
	
	public UILabel memberName;
	public UILabel charName;
	public UILabel characterLevel;
	public SkillInfoInCharacterInfoPanel leaderSkill;
	public GameObject rentalPrice;
	public UILabel rentalPriceLabel;
	public UnitDisplaySlot unitSlot;
	/// <summary>
	/// These two children are found by path in Awake, not assigned in the inspector.
	/// </summary>
	private GameObject selectedFrame;
	private GameObject remainTime;
	
	public GridITemState state = GridITemState.Normal;
	private Guild.MercenaryInfo info;
	
	//-----------------------------------------------------------------------------------------
	private void Awake()
	{
		remainTime = transform.FindChild("InfoPanel/RemainTime").gameObject;
		selectedFrame = transform.FindChild("SelectFrame").gameObject;

		remainTime.SetActive(false);
		selectedFrame.SetActive(false);
		// The name starts as "enabled" to match full alpha, and _CheckEnable keeps it in step
		// afterwards.
		name = "enabled";
	}
	
	//-----------------------------------------------------------------------------------------
	private void OnEnable()
	{
		if(info != null)
		{
			// A mercenary that is still locked is dimmed and its countdown restarted; state is
			// left unchanged here.
			if (info.IsRentalable() == false)
			{
				_CheckEnable(false);
				StartCoroutine(UpdateRemainTime(info));
			}
			else
			{
				// If the mercenary can be rented now but the item is still Disabled, OnNormaled
				// restores both state and visuals; otherwise only the alpha is reset.
				if (state == GridITemState.Disabled)
					OnNormaled();
				else
					_CheckEnable(true);
			}
		}
	}
	
	//-----------------------------------------------------------------------------------------
	public void OnSelected()
	{
		if (state != GridITemState.Selected)
		{
			state = GridITemState.Selected;
			
			remainTime.SetActive(false);
			selectedFrame.SetActive(true);
			_CheckEnable(true);
		}
	}
	
	//-----------------------------------------------------------------------------------------
	public void OnNormaled()
	{
		if (state != GridITemState.Normal)
		{
			state = GridITemState.Normal;
			
			remainTime.SetActive(false);
			selectedFrame.SetActive(false);
			_CheckEnable(true);
		}
	}
	
	//-----------------------------------------------------------------------------------------
	public void OnDisabled()
	{
		if (state != GridITemState.Disabled)
		{
			state = GridITemState.Disabled;
			
			remainTime.SetActive(true);
			selectedFrame.SetActive(false);
			_CheckEnable(false);
		}
	}
	
	//-----------------------------------------------------------------------------------------
	private void _CheckEnable(bool enable)
	{
		// The illustration is dimmed to 0.5 and the other sprites and labels to 0.6.
		unitSlot.illust.alpha = enable == false ? 0.5f : 1f;

		float alpha = enable == false ? 0.6f : 1f;

		UISprite[] spList = gameObject.GetComponentsInChildren<UISprite>();
		foreach (UISprite sp in spList)
		{
			// The bgBlack sprite and the children of RemainTime keep their alpha, so the countdown
			// stays at full strength.
			if(sp.name != "bgBlack" && sp.transform.parent.name != "RemainTime")
				sp.alpha = alpha;
		}
		
		UILabel[] labelList = gameObject.GetComponentsInChildren<UILabel>();
		foreach (UILabel label in labelList)
		{
			// The CharName label and the labels under RemainTime are skipped in the same way.
			if(label.name != "CharName" && label.transform.parent.name != "RemainTime")
				label.alpha = alpha;
		}

		name = enable ? "enabled" : "disabled";
	}
	
	//-----------------------------------------------------------------------------------------
	public void SetInfo(Guild.MercenaryInfo info, bool isRentalMode = false)
	{
		this.info = info;
		this.characterSrl = info.characterSrl;
		this.memberName.text = info.name;

		unitSlot.illust.mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset(info.leaderCharacter.characterInfo.illust) as Texture;
		unitSlot.illust.color = info.leaderCharacter.characterInfo.GetIllustRGB();
		unitSlot.SetCharacter(info.leaderCharacter, UnitDisplaySlot.Option.Strength);
		
		GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo(info.leaderCharacter.characterID);
		this.charName.text = charInfo.name;
		this.characterLevel.text = string.Format("Lv.{0}", info.leaderCharacter.level);
		
		GameDB.LeaderSkillInfo sInfo = GameDB.instance.GetLeaderSkillInfo(charInfo.leader_skill_id);
		string desc = LeaderSkillHelper.MakeSkillDesc(info.leaderCharacter.leader_skill_lv, sInfo);
		this.leaderSkill.SetInfo(charInfo.leader_skill_id, sInfo.name, desc, info.leaderCharacter.leader_skill_lv, sInfo.skill_grade, sInfo.icon);
		
		if(isRentalMode)
		{
			rentalPrice.SetActive(true);
			
			// The price comes from the mercenaryrentals_costs balance setting and is shown as a
			// plain integer.
			int rentalPriceInt = GameDB.instance.GetBalanceSettingValue("mercenaryrentals_costs");
			rentalPriceLabel.text = rentalPriceInt.ToString();
		}
		
		// 아직 렌탈할 수 없는 용병
		if (info.IsRentalable() == false)
		{
			OnDisabled();
			
			// If the grandparent is inactive, the method returns before StartCoroutine, which
			// cannot run on an inactive object. OnEnable later restarts the countdown and dims
			// the item.
			if(transform.parent.parent.gameObject.activeSelf == false)
				return;
			
			StartCoroutine(UpdateRemainTime(info));
		}
		else
		{
			OnNormaled();
		}
	}
	
	//-----------------------------------------------------------------------------------------
	private IEnumerator UpdateRemainTime(Guild.MercenaryInfo info)
	{
		// friend_borrow_period 값은 친구빌리기 BALANCE 값이름.
		int recoveryTime = GameDB.instance.GetBalanceSettingValue("friend_borrow_period");
		// The borrow period is added in hours; a rental at 10:00 with a period of 24 unlocks at
		// 10:00 the next day.
		DateTime lastRentalDate = DateTime.Parse(info.rentalDate);
		DateTime nextRentalableDate = lastRentalDate.AddHours(recoveryTime);
		
		UILabel label = transform.FindChild("InfoPanel/RemainTime/Label").GetComponent<UILabel>();
		
		while(true)
		{
			TimeSpan ts = nextRentalableDate - DateTime.Now;
			// TotalHours is used so spans longer than a day do not wrap; 30 hours, 5 minutes and 9
			// seconds shows as 30:05:09.
			label.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)ts.TotalHours, ts.Minutes, ts.Seconds);
			
			// 대여 가능
			if(ts.TotalSeconds <= 0)
				break;
			
			// The label refreshes once per second until the remaining time reaches zero or below.
			yield return new WaitForSeconds(1f);
		}
		
		// Once the unlock time passes, the item returns to Normal without any outside call.
		OnNormaled();
		
		yield return null;
	}
}
