using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Grid cell for one rental candidate's leader character. It has three states: Normal, Selected and
/// Disabled. Each state toggles the selection frame, the countdown and the category tag, and
/// Disabled also dims the cell.
/// </summary>
public class RentalFriendCharacterGridItem : MonoBehaviour
{
	public long gsn;
	public UILabel friendName;
	public UILabel friendDesc;
	public UILabel characterLevel;
	public UISprite classIcon;
	public UILabel characterStrengthGrade;
	public SkillInfoInCharacterInfoPanel leaderSkill;
	public UnitDisplaySlot unitDisplaySlot;

	public UILabel categoryName;
	public UISprite categoryIcon;
	public UISprite categoryBg;
	/// <summary>
	/// Holds the background tint chosen by _UpdateCategory, so that _SetCategoryCoolTime can grey
	/// it and later restore it.
	/// </summary>
	private Color categoryBgColor;

	private GameObject selectedFrame;
	private GameObject remainTime;
	private GameObject categoryRoot;


	public enum GridITemState : int
	{
		Normal = 0,
		Selected = 1, 
		Disabled = 2,
	}

	public GridITemState state = GridITemState.Normal;

	public GameObject IconNpcNotice;
	private UserDB.UserFriendInfo cachedInfo;
	
	/// <summary>
	/// These lookups must run before any state method, since those methods and CheckEnabled
	/// dereference the references. categoryRoot is the parent of categoryBg, so hiding it hides the
	/// whole tag.
	/// </summary>
	void Awake() {
		remainTime = transform.FindChild("FriendInfoPanel/RemainTime").gameObject;
		selectedFrame = transform.FindChild("SelectFrame").gameObject;
		categoryRoot = categoryBg.transform.parent.gameObject;

		remainTime.SetActive(false);
		selectedFrame.SetActive(false);
		gameObject.name = "enabled";

	}

	void OnEnable()
	{
		// Unity stops coroutines when the object is deactivated, so re-enabling restarts the
		// countdown for a cached friend who is still on cooldown.
		if (cachedInfo != null && !cachedInfo.IsRentalable())
		{
			StartCoroutine(UpdateRemainTime(cachedInfo));
		}
	}

	public void OnSelected()
	{
		// The guard makes a repeated call with the current state do nothing.
		if (state != GridITemState.Selected)
		{
			state = GridITemState.Selected;
			remainTime.SetActive(false);
			_SetCategoryCoolTime(false);
			selectedFrame.SetActive(true);
			CheckEnabled(true);
		}
	}

	public void OnNormaled()
	{
		if (state != GridITemState.Normal)
		{
			state = GridITemState.Normal;
			remainTime.SetActive(false);
			_SetCategoryCoolTime(false);
			selectedFrame.SetActive(false);
			CheckEnabled(true);
		}
	}

	public void OnDisabled()
	{
		if (state != GridITemState.Disabled)
		{
			state = GridITemState.Disabled;
			remainTime.SetActive(true);
			_SetCategoryCoolTime(true);
			selectedFrame.SetActive(false);
			CheckEnabled(false);
		}
	}

	private void CheckEnabled(bool enable)
	{
		// When disabled, the illustration drops to 0.5 alpha and other sprites and labels to 0.6.
		// Sprites named "bgBlack", labels named "CharName" and anything directly under RemainTime
		// keep their alpha.
		unitDisplaySlot.illust.alpha = enable ? 1f : 0.5f;

		float colorAlpha = enable ? 1f : 0.6f;
		var sprites = gameObject.GetComponentsInChildren<UISprite>();
		foreach (var item in sprites)
		{
			if (item.name != "bgBlack" && item.transform.parent.name != "RemainTime")
			{
				item.alpha = colorAlpha;
			}
		}

		var labels = gameObject.GetComponentsInChildren<UILabel>();
		foreach (var item in labels)
		{
			if (item.name != "CharName" && item.transform.parent.name != "RemainTime")
			{
				item.alpha = colorAlpha;
			}
		}

		gameObject.name = enable ? "enabled" : "disabled";
	}

	public void UpdateGridItem(UserDB.UserFriendInfo info)
	{
		cachedInfo = info;
		// Stopping coroutines keeps a reused cell from running a previous friend's countdown,
		// which would later force it back to Normal.
		StopAllCoroutines();

		_UpdateGridItem(info.gsn, info.name, info.leaderCharacter);
		// The tag only shows for positive gsn. A negative gsn shows the NPC notice instead.
		_UpdateCategory(info.gsn > 0
							, "icon_friend_helper"
							, "RENTAL_FROM_FRIEND"
							, new Color32(255, 255, 255, 255)
							, new Color32(218, 123, 21, 255));
     
		if (info.IsRentalable())
		{
			OnNormaled();
		}
		else
		{
			StartCoroutine(UpdateRemainTime(info));
			OnDisabled();
		}
	}

	/// <summary>
	/// The recommended-adventurer variant caches nothing and starts no countdown, then sets the
	/// Normal state.
	/// </summary>
	public void UpdateGridItem(UserDB.RecommendFrindInfo info)
	{
		_UpdateGridItem(info.gsn, info.name, info.leaderCharacter);
		_UpdateCategory(info.gsn > 0
						, "icon_stranger_helper"
						, "RENTAL_FROM_ADVENTURER"
						, new Color32(70, 45, 35, 255)
						, new Color32(194, 165, 135, 255));

		OnNormaled();
	}

	private void _UpdateGridItem(long gsn, string name, UserDB.UserOwnedCharacter leaderCharacter)
	{
		this.gsn = gsn;
		IconNpcNotice.SetActive(gsn < 0);
		friendName.text = name;

		// A missing characterInfo is logged and the character display is skipped, but the name and
		// NPC icon are still set.
		if (leaderCharacter.characterInfo == null)
			CommonTools.LogError("No Character info : " + leaderCharacter.characterSerial);
		else
		{
			unitDisplaySlot.SetCharacter(leaderCharacter, UnitDisplaySlot.Option.Strength);
			unitDisplaySlot.illust.color = Color.gray;

			var characterInfo = GameDB.instance.GetCharacterInfo(leaderCharacter.characterID);

			var desc = string.Format("{0}", characterInfo.name);
			characterLevel.text = string.Format("Lv.{0}", leaderCharacter.level);

			friendDesc.text = desc;

			var leaderSkillInfo = GameDB.instance.GetLeaderSkillInfo(characterInfo.leader_skill_id);
			var desctips = LeaderSkillHelper.MakeSkillDesc(leaderCharacter.leader_skill_lv, leaderSkillInfo);
			leaderSkill.SetInfo(characterInfo.leader_skill_id, leaderSkillInfo.name, desctips, leaderCharacter.leader_skill_lv, leaderSkillInfo.skill_grade, leaderSkillInfo.icon, string.Empty, false);
		}
	}

	private IEnumerator UpdateRemainTime(UserDB.UserFriendInfo info)
	{
		int recoveryTime = GameDB.instance.GetBalanceSettingValue("friend_borrow_period");
		// DateTime.Parse throws on an unparseable date, which ends the coroutine.
		DateTime lastRentalDate = DateTime.Parse(info.unitRentalDate);
		// Example: rented at 10:00 with a period of 24 hours, the cell is available at 10:00 the
		// next day. At 09:30 that day the label reads "00:30:00".
		DateTime nextRentalableDate = lastRentalDate.AddHours(recoveryTime);

		var label = this.transform.FindChild("FriendInfoPanel/RemainTime/Label").GetComponent<UILabel>();
		while (true)
		{
			var remainTime = nextRentalableDate - DateTime.Now;
			// TotalHours lets periods over a day show as, for example, "30:05:00" instead of
			// wrapping.
			label.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)remainTime.TotalHours, remainTime.Minutes, remainTime.Seconds);

			// The label is written before this check, so a just-expired timer shows "00:00:00"
			// before the cell returns to Normal.
			if (remainTime.TotalSeconds <= 0)
				break;

			yield return new WaitForSeconds(1f);
		}
		OnNormaled();
		yield return null;
	}

	private void _UpdateCategory(bool enable, string iconSprite, string labelKey, Color32 labelColor, Color32 bgColor)
	{
		categoryRoot.SetActive(enable);
		if (!enable)
		{
			return;
		}

		categoryIcon.spriteName = iconSprite;
		categoryIcon.MakePixelPerfect();
		categoryName.text = Localization.Localize(labelKey);
		categoryName.color = labelColor;
		categoryBg.color = bgColor;
		categoryBgColor = bgColor;

		var icon = categoryIcon.transform;
		var label = categoryName.transform;

		int padding = 2;
		var arranger = new LinearArranger();
		arranger.Initialize(new List<Transform>
		{
			icon,
			label
		});

		arranger.SpaceFromLeft(0, padding);

		var bg = categoryBg.transform;
		var bgScale = bg.localScale;
		// Width is the arranged width, plus padding on both sides, plus 2, rounded up. Example:
		// 57.3 + 4 + 2 = 63.3, which becomes 64.
		var width = arranger.GetWholeWidthWithPadding(padding) + padding * 2 + 2f;
		width = Mathf.Ceil(width);
		bgScale.x = width;
		bg.localScale = bgScale;
	}

	private void _SetCategoryCoolTime(bool isCoolTime)
	{
		Color isCoolTimeColor = isCoolTime ? Color.gray : Color.white;
		categoryIcon.color = isCoolTimeColor;
		categoryName.gameObject.SetActive(!isCoolTime);
		// Multiplying by white leaves the stored tint unchanged, while gray halves its RGB. The
		// label is hidden during cooldown.
		categoryBg.color = categoryBgColor * isCoolTimeColor;
	}
}
