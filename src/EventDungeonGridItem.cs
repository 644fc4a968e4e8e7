/*
 * Shows one event dungeon row: its name, mission and once-only badges, boss profile, first main
 * reward and remaining time. UpdateGridItem binds the info and starts UpdateRemainTime, which
 * refreshes the label every second and calls the given delegate once when the end date passes. It
 * also dims a once-only dungeon that is already listed in eventdungeonOnceList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class EventDungeonGridItem : MonoBehaviour 
{
	public GameObject	selectedFrame;

	public UILabel		timeLabel;
	public UILabel		titleLabel;
	public GameObject	charProfile;
	public GameObject	dungeonReward_1;

	public GameObject	mission;
	public GameObject	once;

	public bool selected { get; set; }
	public UserDB.EventDungeonInfo info { get; private set; }

	public delegate void timeExpireDelegate();
	timeExpireDelegate _timeExpireDelegate;

	void Awake()
	{
		selected = false;
	}

	void Start()
	{
	}
	public GameObject OnceComplete;

	public void SetSelect(bool enable)
	{
		selected = enable;
		selectedFrame.SetActive(selected);
	}

	public void UpdateGridItem(UserDB.EventDungeonInfo info, timeExpireDelegate _delegate)
	{
		this.info = info;
		
		titleLabel.text = info.name;
		mission.SetActive(info.reward_style == 1);
		once.SetActive(info.once == 1);

		GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(info.bossmonster_characterId);
		charProfile.SetActive(true);
		UnitDisplaySlot slot = charProfile.GetComponent<UnitDisplaySlot>();
		slot.SetCharacter(characterInfo, info.bossmonster_level, info.bossmonster_strength_grade, UnitDisplaySlot.Option.Strength);

		// Only the first main reward is shown; a reward_type of 0 or below hides the slot.
		if (0 < info.main_reward[0].reward_type )
		{
			DisplayRewardSlot slot2 = dungeonReward_1.GetComponent<DisplayRewardSlot>();
			slot2.gameObject.SetActive(true);
			slot2.Reset();
			slot2.UpdateRewardSlot(info.main_reward[0].reward_type, info.main_reward[0].reward_value, info.main_reward[0].reward_count );
		}
		else
		{
			dungeonReward_1.SetActive(false);
		}

		_timeExpireDelegate = _delegate;
		StartCoroutine(UpdateRemainTime());

		if ( OnceComplete != null)
		{
			OnceComplete.SetActive(false);
		}

		if ( info.once == 1)
		{
			List<UserDB.EventDungeonOnceInfo> doneList = UserDB.instance.eventdungeonOnceList;
			
			for (int i = 0; i < doneList.Count; i++)
			{
				// Matches on both event serial and base id, the same test EventDungeon uses.
				if (doneList[i].event_srl == info.event_srl && doneList[i].base_id == info.base_id)
				{
					DisaableEventDungeon();
				}
			}
		}
	}

	private void DisaableEventDungeon()
	{
		UILabel[] labelArr = GetComponentsInChildren<UILabel>();
		foreach (UILabel label in labelArr)
		{
			label.alpha = 0.5f;
		}
		
		// EventDungeon.OnItemClick checks for this name to refuse selection.
		name = "EventDungeonGridItemDisable";
		// Grid SORT를 해주면서 회색처리 된거는 맨마지막으로 보내준다.
		UIGrid parentgrid = transform.parent.GetComponent<UIGrid>();
		if (parentgrid != null)
		{
			parentgrid.sorted = true;
			parentgrid.Reposition();
		}
		
		OnceComplete.SetActive(true);
	}

	IEnumerator UpdateRemainTime()
	{
		while (true)
		{
			System.TimeSpan span = (info.enddate - System.DateTime.Now);
			// Worked thresholds: 1.5 days shows 1 day; 3 hours 20 minutes shows 3 and 20; 30
			// minutes shows 30; anything at or under one minute shows 1 minute.
			if (span.TotalDays > 1)
			{
				timeLabel.text = string.Format(Localization.instance.Get("HOWLONG_DAY"), (int)span.TotalDays);
			}
			else if (span.TotalHours > 1)
			{
				timeLabel.text = string.Format(Localization.instance.Get("PVEMANAGER_REMAIN_TIMES"), (int)span.TotalHours, span.Minutes);
			}
			else if (span.TotalMinutes > 1)
			{
				timeLabel.text = string.Format(Localization.instance.Get("HOWLONG_MINUTE"), (int)span.TotalMinutes);
			}
			else
			{
				timeLabel.text = string.Format(Localization.instance.Get("HOWLONG_MINUTE"), 1);
			}
			
			// The label is written before this check, so the last tick still shows 1 minute; then
			// the delegate runs once and the loop ends.
			if (span.TotalSeconds <= 0)
			{
				if (_timeExpireDelegate != null)
					_timeExpireDelegate();
				break;
			}
			
			yield return new WaitForSeconds(1f);
		}
		
		yield return null;
	}
}
