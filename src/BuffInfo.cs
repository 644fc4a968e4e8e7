/*
 * Shows the time left on a fever buff event and points shared user data at that buff's map
 * feature. UpdateInfo takes the first event in the list that is in its valid period and has fever
 * type 1, records its buff type, description and end time, and returns whether it found one. While
 * a buff is active, Update redraws the countdown every frame. When the end time passes,
 * CheckNextEvent searches the same list again and calls the refresh callback if it finds an event,
 * or destroys this object if none qualifies.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Buff event info
/// </summary>
public class BuffInfo : MonoBehaviour
{
	public delegate void RefreshTimeoutDelegate();
	
	public UILabel uiRemainTime;
	public UILabel uiEventName;
	
	private DateTime lateEndTime = DateTime.Now;
	public string buff_desc {get; private set;}
	
	bool feverStatus = false;
	int buff_type;
	List<FeverInfo.EventInfo> feverEventInfoList = new List<FeverInfo.EventInfo>();
	
	RefreshTimeoutDelegate refreshTimeout;
	
	public bool UpdateInfo(List<FeverInfo.EventInfo> eventList, RefreshTimeoutDelegate _refreshTimeout = null)
	{
		refreshTimeout = _refreshTimeout;
		
		feverEventInfoList = eventList;
		
		foreach(FeverInfo.EventInfo e in feverEventInfoList)
		{
			if(e.IsValidPeriod() && e.fever_type == 1)
			{
				buff_type = e.buff_type;
				
				buff_desc = e.buff_desc;
				
				feverStatus = true;
				
				// lateEndTime only moves forward: it starts at the time the object is created and
				// is replaced only when the event's end date is later.
				if(DateTime.Compare(lateEndTime, DateTime.Parse(e.endDate)) < 0)
				{
					lateEndTime = e.getDateOrTime();
				}
				
				if( uiEventName != null ) uiEventName.text = e.eventName;
				
				UserDB.instance.buffevent_map_feature_id = buff_type;
				UserDB.instance.pvpMapFeatureInfo = GameDB.instance.GetMapFeatureInfo(buff_type);
				
				break;
			}
		}
		
		return feverStatus;
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		if(feverStatus)
			UpdateRemainTime();
	}

	private void UpdateRemainTime()
	{
		if (DateTime.Compare(lateEndTime, DateTime.Now) > 0)
		{
			TimeSpan buffendTime = lateEndTime.Subtract(DateTime.Now);
			
			// Subtracting two reads of the clock gives a span of about zero, so the check below
			// asks whether any time is left.
			TimeSpan nowTime = DateTime.Now.Subtract(DateTime.Now);
			
			if( buffendTime.CompareTo(nowTime) > 0 )
			{
				// A span of a day or more shows a localized day count; a shorter one shows
				// hh:mm:ss, so 3h 5m 9s gives 03:05:09.
				if( buffendTime.Days > 0 )
				{
					uiRemainTime.text = string.Format( Localization.instance.Get("HOWLONG_DAY"), buffendTime.Days );
				}
				else
				{
					uiRemainTime.text = buffendTime.Hours.ToString("00") + ":" + buffendTime.Minutes.ToString("00") + ":" + buffendTime.Seconds.ToString("00");
				}
			}
			else
			{
				uiRemainTime.text = "00:00:00";
				CheckNextEvent();
			}
		}
		else
			CheckNextEvent();
	}
	
	private void CheckNextEvent()
	{
		foreach(FeverInfo.EventInfo e in feverEventInfoList)
		{
			if(e.IsValidPeriod() && e.fever_type == 1)
			{
				buff_type = e.buff_type;
				buff_desc = e.buff_desc;
				feverStatus = true;
				
				if(DateTime.Compare(lateEndTime, DateTime.Parse(e.endDate)) < 0)
				{
					lateEndTime = e.getDateOrTime();
				}
				
				if( uiEventName != null ) uiEventName.text = e.eventName;

				UserDB.instance.buffevent_map_feature_id = buff_type;
				UserDB.instance.pvpMapFeatureInfo = GameDB.instance.GetMapFeatureInfo(buff_type);
				if(refreshTimeout != null)
					refreshTimeout();
				
				return;
			}
		}
		
		feverStatus = false;
		Destroy(gameObject);
	}
}
