/*
 * Tracks common-type fever events and counts down to the latest end time among them. UpdateInfo
 * sums the bonus exp, silver and honor of every valid common fever event, moves lateEndTime later
 * when needed and names the label after the last matching event. Its result also decides whether
 * Update refreshes the countdown each frame. The nested EventInfo reads the bonus and fever fields
 * from a server dictionary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FeverInfo : MonoBehaviour
{
	public UILabel uiRemainTime;
	public UILabel uiEventName;
	
	/// <summary>
	/// Latest end time so far; it starts at creation time and is only replaced when an event's
	/// endDate parses to a later time.
	/// </summary>
	DateTime lateEndTime = DateTime.Now;

	bool feverStatus = false;
	
	public int totalExp = 0;
	public int totalSilver = 0;
	public int totalHonorPoint = 0;

	/// <summary>
	/// Totals are reset on each call, but feverStatus is only ever set true here, so a call with no
	/// matching event returns whatever earlier calls left.
	/// </summary>
	public bool UpdateInfo( List<EventInfo> eventList )
	{
		totalExp = 0;
		totalSilver = 0;
		totalHonorPoint = 0;

		foreach(EventInfo eventInfo in eventList)
		{
			if (eventInfo.IsValidPeriod() && eventInfo.fever_type == (int)Constant.FEVER_TYPE.COMMON)
			{
				totalExp += eventInfo.bonusExp;
				totalSilver += eventInfo.bonusSilver;
				totalHonorPoint += eventInfo.bonusHonorPoint;

				feverStatus = true;
				
				if ( DateTime.Compare(lateEndTime, DateTime.Parse(eventInfo.endDate) ) < 0 )
				{
					lateEndTime = eventInfo.getDateOrTime();
				}
				if (uiEventName != null)
					uiEventName.text = eventInfo.eventName;
			}
		}

		return feverStatus;
	}
	
	void Update()
	{
		if (feverStatus == true)
			UpdateRemainTime();
	}
	
	void UpdateRemainTime()
	{
		// Once the end time has passed the label shows 00:00:00 and the countdown stops.
		if ( DateTime.Compare(lateEndTime, DateTime.Now) > 0 )
		{
			TimeSpan remainTime = lateEndTime.Subtract( DateTime.Now );
			// The left Now is read before the right one, so this is zero or slightly negative; it
			// acts as the zero baseline for remainTime.
			TimeSpan nextTime = DateTime.Now.Subtract( DateTime.Now );

			if (remainTime.CompareTo(nextTime) > 0 )
			{
				// With at least a day left only the day count is shown, e.g. 2 days 5 hours
				// formats HOWLONG_DAY with 2; otherwise it shows a padded hh:mm:ss such as
				// 05:03:09.
				if (remainTime.Days > 0)
				{
					uiRemainTime.text = string.Format( Localization.instance.Get("HOWLONG_DAY"), remainTime.Days );
				}
				else
				{
					uiRemainTime.text = remainTime.Hours.ToString("00") +":"+ remainTime.Minutes.ToString("00") +":"+ remainTime.Seconds.ToString("00");
				}			
			}
			else
			{
				uiRemainTime.text = "00:00:00";
				feverStatus = false;
			}
		}
		else
		{
			uiRemainTime.text = "00:00:00";
			feverStatus = false;
		}
	}
	
	public class EventInfo : EventRewardMgr.EventInfo
	{
		public BattleSetupInfo.GameMode gameMode;
		public int bonusExp;
		public int bonusSilver;
		public int bonusHonorPoint;
		public int bonusCharacterExp;
		public int fever_type;
		public int buff_type;
		public string buff_desc;

		/// <summary>
		/// GAME_MODE must be present or the indexer throws; every other field is optional and keeps
		/// 0 or null when absent.
		/// </summary>
		public EventInfo( object eventInfo ) : base( eventInfo )
		{
			Dictionary<string, object> eventInfoTable = eventInfo as Dictionary<string, object>;
			
			gameMode = (BattleSetupInfo.GameMode)Convert.ToInt32( eventInfoTable["GAME_MODE"] );
			
			if ( eventInfoTable.ContainsKey("EXP") == true )
			{
				bonusExp = Convert.ToInt32( eventInfoTable["EXP"] );
			}
			if ( eventInfoTable.ContainsKey("SILVER") == true )
			{
				bonusSilver = Convert.ToInt32( eventInfoTable["SILVER"] );
			}
			if ( eventInfoTable.ContainsKey("HONOR") == true )
			{
				bonusHonorPoint = Convert.ToInt32( eventInfoTable["HONOR"] );
			}
			if ( eventInfoTable.ContainsKey("CHAREXP") == true )
			{
				bonusCharacterExp = Convert.ToInt32( eventInfoTable["CHAREXP"] );
			}
			
			if ( eventInfoTable.ContainsKey("FEVER_TYPE") == true )
			{
				fever_type = Convert.ToInt32(eventInfoTable["FEVER_TYPE"]);
			}

			if ( eventInfoTable.ContainsKey("BUFF_TYPE") == true ) 
			{
				buff_type = Convert.ToInt32(eventInfoTable["BUFF_TYPE"] );
			}

			if ( eventInfoTable.ContainsKey("BUFF_DESC") == true )
			{
				buff_desc = Convert.ToString(eventInfoTable["BUFF_DESC"] );
			}
		}
	}
}
