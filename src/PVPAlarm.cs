/*
 * Shows PVP attack points. When ap is above zero the count label reads "ap/max"; when it is zero
 * the recovery label counts down to the next point. Start reads the current values and the balance
 * settings, then starts two loops that each run once a second: APRecovery credits elapsed points
 * into UserDB, and UpdateData redraws the labels from UserDB. Both labels stay blank while the
 * user's event_srl is older than the ranking event's. A separate streak banner alternates between
 * the win text and the reward.
 */
using UnityEngine;
using System;
using System.Collections;

public class PVPAlarm : MonoBehaviour
{
    public UILabel AttackAPCountLabel;
    public UILabel AttackAPRecoveryLabel;

    [Serializable]
    public class ContinuousWin
    {
        public GameObject go;
		/// <summary>
		/// Seconds between toggles of the streak banner. tweenDuration is the length of each fade.
		/// </summary>
		public float tweenDelay = 1.3f;
		public float tweenDuration = 0.2f;
    }
	public ContinuousWin continuousWin;
    
    /// <summary>
    /// The last ap read from UserDB. UpdateData refreshes it every second.
    /// </summary>
    private int _ap;
    private int _maxAp;
    /// <summary>
    /// Recovery period in minutes, taken from the "pvp_attack_period_min" balance setting.
    /// </summary>
    private int _apRecoveryTime;

    void Start()
    {
        // The setup and both loops run only if UserDB exists when Start runs.
        if (UserDB.instance)
        {
            _ap = UserDB.instance.pvpWarUserInfo.attack_ap;
            _maxAp = GameDB.instance.GetBalanceSettingValue("pvp_attack_count");
            _apRecoveryTime = GameDB.instance.GetBalanceSettingValue("pvp_attack_period_min");

            AttackAPRecoveryLabel.text = string.Empty;
            AttackAPCountLabel.text = string.Empty;

            if (UserDB.instance.pvpWarUserInfo.event_srl != -1 &&
                UserDB.instance.pvpWarUserInfo.event_srl < UserDB.instance.pvpRankingEvent.eventSrl)
            {
                //PVP 시즌이 변경 되었지만 클라는 아직 업데이트 되지 않음
            }
            else
            {
                if (_ap == 0)
                {
                    TimeSpan recoveryTime = new TimeSpan(0, _apRecoveryTime, 0);
                    // Example: with a 30-minute period, last update at 10:00 and the time now
                    // 10:25, remaining is 5 minutes and the label reads "5:00".
                    TimeSpan remainTime = UserDB.instance.pvpWarUserInfo.attack_ap_updated_time + recoveryTime - DateTime.Now;
                    if (remainTime.TotalSeconds > 0)
                    {
                        // "D2" pads the seconds, so 4 minutes 7 seconds reads "4:07".
                        string timeString = string.Format("{0}:{1:D2}", remainTime.Minutes, remainTime.Seconds);
                        AttackAPRecoveryLabel.text = timeString;
                    }
                }
                else
                {
                    AttackAPCountLabel.text = _ap.ToString() + "/" + _maxAp.ToString();
                }
            }

            StartCoroutine(APRecovery());
            StartCoroutine(UpdateData());
        }
    }

    IEnumerator APRecovery()
    {
        while (true)
        {
            TimeSpan span = new TimeSpan(0, _apRecoveryTime, 0);
            // Each full period that has elapsed adds one point and moves the timestamp forward by
            // exactly one period, so the leftover time carries over. Example: period 30, timestamp
            // 10:00, now 11:10, ap 0 → two passes give ap 2 with timestamp 11:00, and 10 minutes
            // count toward the next point.
            while (DateTime.Now - UserDB.instance.pvpWarUserInfo.attack_ap_updated_time > span)
            {
                if (UserDB.instance.pvpWarUserInfo.attack_ap < _maxAp)
                {
                    UserDB.instance.pvpWarUserInfo.attack_ap_updated_time += span;
                    UserDB.instance.pvpWarUserInfo.attack_ap++;
                }
                else
                {
                    // At the maximum the loop stops without moving the timestamp.
                    break;
                }
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    IEnumerator UpdateData()
    {
        while (true)
        {
            AttackAPRecoveryLabel.text = string.Empty;
            AttackAPCountLabel.text = string.Empty;
            _ap = UserDB.instance.pvpWarUserInfo.attack_ap;

            // In this branch both labels keep the empty text set above.
            if (UserDB.instance.pvpWarUserInfo.event_srl != -1 &&
                UserDB.instance.pvpWarUserInfo.event_srl < UserDB.instance.pvpRankingEvent.eventSrl)
            {
                //PVP 시즌이 변경 되었지만 클라는 아직 업데이트 되지 않음
            }
            else
            {
                if (_ap == 0)
                {
                    TimeSpan recoveryTime = new TimeSpan(0, _apRecoveryTime, 0);
                    TimeSpan remainTime = UserDB.instance.pvpWarUserInfo.attack_ap_updated_time + recoveryTime - DateTime.Now;
                    if (remainTime.TotalSeconds > 0)
                    {
                        string timeString = string.Format("{0}:{1:D2}", remainTime.Minutes, remainTime.Seconds);
                        AttackAPRecoveryLabel.text = timeString;
                    }
                }
                else
                {
                    AttackAPCountLabel.text = _ap.ToString() + "/" + _maxAp.ToString();
                }
            }

            yield return new WaitForSeconds(1.0f);
        }
    }
	
	public void UpdateContinuousWinAlarm()
	{
		StartCoroutine(_UpdateContinuousWinAlarm());
	}

	IEnumerator _UpdateContinuousWinAlarm()
	{
		// A streak of 0 or 1 hides the banner and ends the coroutine.
		int streakCount = UserDB.instance.pvpWarUserInfo.streak_count;
		if (streakCount <= 1)
		{
			continuousWin.go.SetActive(false);
			yield break;
		}
		continuousWin.go.SetActive(true);



		// Looks up the banner's parts by child name, so the prefab must contain
		// Reward/Sprite_HonorPoint, Reward/Label and ContinuousWin.
		GameObject rewardObj = continuousWin.go.transform.FindChild("Reward").gameObject;
		GameObject rewardSpriteObj = rewardObj.transform.FindChild("Sprite_HonorPoint").gameObject;
		GameObject rewardLabelObj = rewardObj.transform.FindChild("Label").gameObject;

		GameObject winObj = continuousWin.go.transform.FindChild("ContinuousWin").gameObject;
		winObj.GetComponent<UILabel>().text = string.Format(Localization.instance.Get("PVP_CONTINUOUS_WIN"), streakCount);


		bool rewardOn = false;
		while (true)
		{
			// The first pass has rewardOn false, so the reward fades to 0 and the win label to 1.
			// Each later pass swaps them after tweenDelay seconds, for as long as the coroutine
			// runs.
			TweenAlpha.Begin(rewardSpriteObj, continuousWin.tweenDuration, rewardOn ? 1f : 0f);
			TweenAlpha.Begin(rewardLabelObj, continuousWin.tweenDuration, rewardOn ? 1f : 0f);
			TweenAlpha.Begin(winObj, continuousWin.tweenDuration, rewardOn ? 0f : 1f);

			rewardOn = !rewardOn;
			yield return new WaitForSeconds(continuousWin.tweenDelay);
		}

	}
}
