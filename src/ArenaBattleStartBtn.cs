using UnityEngine;
using System.Collections;

public class ArenaBattleStartBtn : MonoBehaviour
{

	public GameObject coolTimeObj;
	public UILabel coolTimeLabel;
	public UILabel battleCountLabel;
	UIImageButton imageButton;

	// Use this for initialization
	void Start ()
	{
		imageButton = GetComponent<UIImageButton>();
		StartCoroutine(UpdateData());
	}

	private IEnumerator UpdateData()
	{
		while (true) {
			// user info
			int coolTime = 0;
			int todayBattleCount = UserDB.instance.arenaUserInfo.todayBattleCount;
			if (todayBattleCount > 0) {
				// Cooldown grows with today's count and stops at the third setting; counts of 4 or
				// more all use index 3, and a count of 0 gives no cooldown.
				int idx = (todayBattleCount >= 4) ? 3 : todayBattleCount;
				coolTime = GameDB.instance.GetBalanceSettingValue("arena_battle_cooltime_period_min_" + idx) * 60;
			}
			
			System.TimeSpan timeSpan = System.DateTime.Now - UserDB.instance.arenaUserInfo.lastBattleTime;
			// The button is enabled once elapsed time is past the cooldown, or when the cool time was
			// reset with crystals (as the opponent row allows); with a 10-minute cooldown and 7m30s
			// gone, it shows 02:30.
			if (timeSpan.TotalSeconds > coolTime || UserDB.instance.arenaUserInfo.ignoreCoolTime == 1) {
				coolTimeObj.SetActive(false);
				imageButton.isEnabled = true;
			}
			else {
				coolTimeObj.SetActive(true);
				imageButton.isEnabled = false;
				
				System.TimeSpan remainTime = new System.TimeSpan(0, 0, coolTime) - timeSpan;
				// Only minutes and seconds are printed, so a remaining time of an hour or more
				// drops the hours.
				coolTimeLabel.text = string.Format("{0:D2}:{1:D2}", remainTime.Minutes, remainTime.Seconds);
			}

			int max = GameDB.instance.GetBalanceSettingValue("arena_enter_count_default");
			int remain = max - UserDB.instance.arenaUserInfo.todayBattleCount;
			battleCountLabel.text = string.Format("{0}/{1}", remain, max);

			// Refreshes twice a second so the countdown and attempt counter follow changes in
			// UserDB.
			yield return new WaitForSeconds(0.5f);
		}
	}

}
