/*
 * Counts down to 03:00 local time on the next calendar day, a target fixed once in Start, and
 * refreshes the child Label every 0.1 seconds. Only the hour, minute and second parts of the span
 * are printed. So starting at 01:00 gives a 26-hour span that shows as 02:00:00.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GuildDungeonRemainTimeGauge : MonoBehaviour {
    public UILabel timeLabel;
    public DateTime resetDate;

    void Start() {
        timeLabel = this.transform.FindChild("Label").GetComponent<UILabel>();
        resetDate = DateTime.Now.AddDays(1);
        resetDate = new DateTime(resetDate.Year, resetDate.Month, resetDate.Day, 3, 0, 0);
        StartCoroutine(UpdateRemainTime());
    }
    
    private IEnumerator UpdateRemainTime() {
        while(true) {
            
            TimeSpan remainTimeSpan = this.resetDate - DateTime.Now; 

            this.timeLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}", 
                        remainTimeSpan.Hours, 
                        remainTimeSpan.Minutes, // 60이 넘어가는 일은 없기때문에 2자리로 표기
                        remainTimeSpan.Seconds);  // 60이 넘어가는 일은 없기때문에 2자리로 표기

            yield return new WaitForSeconds( 0.1f);
        }
    }
}
