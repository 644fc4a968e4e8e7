/*
 * Shows the monster hunting event. Start loads the background and requests the player's progress,
 * and the reply is parsed into monsterHuntingUserInfos keyed by group index. InitUI then fills
 * three group panels from EventRewardMgr.monsterHuntingEventInfo and shows the time left until its
 * end date.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class EventScene : MonoBehaviour 
{
	public UITexture	bg;
	public UILabel		eventEndDateLabel;
	public MonsterHuntingGroupPanel[] monsterHuntingGroupPanel;
	public Dictionary<int, MonsterHuntingUserInfo> monsterHuntingUserInfos;

	public class MonsterHuntingUserInfo
	{
		public int eventCount;
		public int reward;
		public int groupIdx;
	}

	private IEnumerator Start()
	{
		bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("mainmenu_0") as Texture;
		yield return StartCoroutine(NetworkManager.instance.RequestMonsterHuntingEventUserInfo(OnMonsterHuntingEventUserInfoResult));
	}

	private void InitUI()
	{
		// Exactly three groups are shown, so both monsterHuntingGroupPanel and the event infos
		// need at least three entries. A group with no progress entry gets a
		// MonsterHuntingUserInfo with every field 0.
		for (int i = 0; i < 3; i++)
		{
			if (monsterHuntingUserInfos.ContainsKey(i))
			{
				monsterHuntingGroupPanel[i].gameObject.SetActive(true);
				monsterHuntingGroupPanel[i].SetInfo(EventRewardMgr.monsterHuntingEventInfo.infos[i], monsterHuntingUserInfos[i]);
			}
			else
			{
				MonsterHuntingUserInfo info = new MonsterHuntingUserInfo();
				monsterHuntingGroupPanel[i].gameObject.SetActive(true);
				monsterHuntingGroupPanel[i].SetInfo(EventRewardMgr.monsterHuntingEventInfo.infos[i], info);
			}
		}

		// endDate is parsed from text. Unlike the grid items, the minute case also covers less
		// than one minute, so 45 seconds left shows 0 minutes, and a past date shows the finish
		// text.
		System.DateTime enddate = System.DateTime.Parse(EventRewardMgr.monsterHuntingEventInfo.endDate);
		System.TimeSpan span = enddate - System.DateTime.Now;
		if (span.TotalDays > 1)
		{
			eventEndDateLabel.text = string.Format(Localization.instance.Get("EVENT_PERIOD_DAY"), (int)span.TotalDays);
		}
		else if (span.TotalHours > 1)
		{
			eventEndDateLabel.text = string.Format(Localization.instance.Get("EVENT_PERIOD_TIME"), (int)span.TotalHours);
		}
		else if (span.TotalMinutes > 0)
		{
			eventEndDateLabel.text = string.Format(Localization.instance.Get("EVENT_PERIOD_MINUTE"), (int)span.TotalMinutes);
		}
		else
		{
			eventEndDateLabel.text = Localization.instance.Get("EVENT_PERIOD_FINISH");
		}
	}

	private void OnMonsterHuntingEventUserInfoResult(Dictionary<string, object> result, string error)
	{
		// On an error, InitUI is not called and the panels keep their scene state.
		if (string.IsNullOrEmpty(error) == false)
			return;

		monsterHuntingUserInfos = new Dictionary<int, MonsterHuntingUserInfo>();
		if (result.ContainsKey("USER_MONSTER_HUNTING_EVENT_INFO") == true)
		{
			List<object> monsterHuntingGroupInfo = result["USER_MONSTER_HUNTING_EVENT_INFO"] as List<object>;
			
			foreach (object info in monsterHuntingGroupInfo)
			{
				Dictionary<string, object> monsterHuntingGroup = info as Dictionary<string, object>;
				
				MonsterHuntingUserInfo ginfo = new MonsterHuntingUserInfo();
				ginfo.groupIdx = System.Convert.ToInt32(monsterHuntingGroup["GROUPIDX"]);
				ginfo.eventCount = System.Convert.ToInt32(monsterHuntingGroup["EVENTCOUNT"]);
				ginfo.reward = System.Convert.ToInt32(monsterHuntingGroup["REWARD"]);
				
				// Dictionary.Add throws on a repeated GROUPIDX, so each group must appear only
				// once.
				monsterHuntingUserInfos.Add(ginfo.groupIdx, ginfo);
			}
		}

		InitUI();
	}

	private void OnBack()
	{
		CommonTools.LoadLevel("MainMenu");
	}
}
