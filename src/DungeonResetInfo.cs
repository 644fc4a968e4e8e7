/*
 * Shows a countdown to 23:59:59 on the last day of the current month, recomputed every frame from
 * the device clock and appended to a localized label. Whole days are shown while at least one
 * remains, and hours on the final day.
 */
using UnityEngine;

public class DungeonResetInfo : MonoBehaviour 
{
	public UILabel labelRemainTime;
	public BackgroundSizeSetup backSetup;
	private string strResetInfo;
	
	// Use this for initialization
	void Start () 
	{
		strResetInfo = Localization.instance.Get("DUNGEON_RESETINFO_LABEL");
	}
	
	// Update is called once per frame
	void Update () 
	{
		System.DateTime now = System.DateTime.Now;
		int lastDay = System.DateTime.DaysInMonth(now.Year, now.Month);
		System.DateTime lastDayTime = new System.DateTime(now.Year, now.Month, lastDay, 23, 59, 59);
		
		int showValue = 0;
		System.TimeSpan lastDayRemain = lastDayTime - now;
		string unit = null;
		// For example, on the 30th of a 31-day month at 10:00, 1 day 13:59:59 remains and 1 day is
		// shown; on the 31st at 10:00 the value is 13 hours.
		if ( lastDayRemain.Days > 0 )
		{
			unit = "HOWLONG_DAY";
			showValue = lastDayRemain.Days;
		}
		else if ( lastDayRemain.Days == 0 )
		{
			unit = "HOWLONG_TIME";
			showValue = lastDayRemain.Hours;			
		}
		
		string timeStr = string.Format(Localization.instance.Get(unit), showValue);
		labelRemainTime.text = strResetInfo + "  [FA963C]" + timeStr;
		backSetup.SetBackgroundWidth();
	}
	
	// 리셋정보 클릭
	public void OnClickDungeonResetInfo()
	{
		CommonTools.MessageBox(Localization.instance.Get("DUNGEON_RESETINFO_POPUP_MESSAGE"), UIPopupType.OK, null, transform.parent);
	}
}
