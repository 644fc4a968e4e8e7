/*
 * Shows a countdown to the next local midnight, refreshed once a second by a coroutine started in
 * Start.
 */
using UnityEngine;
using System.Collections;

public class GuildShopTimer : MonoBehaviour
{
		public UILabel guildResetTimerLabel;
	
		// Use this for initialization
		void Start ()
		{
				StartCoroutine(UpdateRemainTime());
		}

		IEnumerator UpdateRemainTime()
		{
				while (true) {
					
					
					System.DateTime tomorrow = System.DateTime.Now.AddDays(1);
					
					// Midnight at the start of tomorrow: at 21:30:15 the remaining span is
					// 2:29:45, shown as "02:29:45".
					System.DateTime reset = new System.DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day);
					
					System.TimeSpan remainTime = reset - System.DateTime.Now;

					// The hours come from the truncated TotalHours, not the Hours component.
					guildResetTimerLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)remainTime.TotalHours, remainTime.Minutes, remainTime.Seconds);
						
						if (remainTime.TotalSeconds <= 0)
								break;
						yield return new WaitForSeconds(1);
				}

				yield return null;
		}
}
