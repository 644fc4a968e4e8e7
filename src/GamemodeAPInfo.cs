/*
 * Shows the player's remaining entries for one game mode as "current/max" on a label. The value is
 * computed once in Start from the user and game data singletons. Any mode without a case hides the
 * whole object instead.
 */
using UnityEngine;

public class GamemodeAPInfo : MonoBehaviour {

	public UILabel apInfo = null;
	public BattleSetupInfo.GameMode gameMode = BattleSetupInfo.GameMode.PvP;

	// Use this for initialization
	void Start () {

		int curAP = 0;
		int maxAP = 0;

		// Arena and InfinityTower derive the current count as max minus used. For example, a tower
		// allowance of 3 with 5 tickets used is clamped to 0 and shows "0/3". The Arena value has
		// no clamp.
		switch (gameMode) {
		case BattleSetupInfo.GameMode.PvP:
			curAP = UserDB.instance.pvpWarUserInfo.attack_ap;
			maxAP = GameDB.instance.GetBalanceSettingValue ("pvp_attack_count");
			break;
		case BattleSetupInfo.GameMode.RaidBossBattle:
			curAP = UserDB.instance.bossRaidUserInfo.raid_ap;
			GameDB.VipLevelInfo viInfo = UserDB.instance.vipLevelInfo;
			maxAP = viInfo.reward_bossbattle_count;
			break;
		case BattleSetupInfo.GameMode.Arena:
			maxAP = GameDB.instance.GetBalanceSettingValue("arena_enter_count_default");
			curAP = maxAP - UserDB.instance.arenaUserInfo.todayBattleCount;
			break;
		case BattleSetupInfo.GameMode.InfinityTower:
			maxAP = GameDB.instance.infinityTowerInfo.ticketCountPerDay;
			curAP = Mathf.Max(maxAP - UserDB.instance.infinityTowerUserInfo.usedTicket, 0);
			break;
		default:
			gameObject.SetActive(false);
			return;
		}
		
		apInfo.text = string.Format("{0}/{1}", curAP, maxAP);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
