/*
 * Shows the end-of-raid result popup for the player. Show instantiates the prefab under the UI
 * camera and passes the raid state, the player's raid record and the server reward list to
 * Initialize. Initialize fills the boss name, rank and score, opens up to three special reward
 * panels (boss killed, slayer, top accumulated damage) and fills the general reward slots. Each
 * special panel needs both its raid condition and a matching reward entry, which GetBossraidReward
 * finds. On success, the reward button's claim request reloads the player's raid record, refreshes
 * the raid scene and destroys the popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossRaidEndResultUI : MonoBehaviour {

	/// <summary>
	/// These are the values of a reward entry's CONDITION_TYPE that select the special reward
	/// panels; general rewards use condition types 0 and 1.
	/// </summary>
	const int BOSS_DIE = 2;
	const int BOSS_SLAYER = 3;
	const int BOSS_BESTACCUM = 4;
	const int BOSS_BESTDAMAGE = 5;

	public UIAnimationCharacter bossCharacter;

	public UILabel bossNameLabel;
	public UILabel myRankLabel;
	public UILabel myScoreLabel;

	public UISprite rewardTitleIcon;

	//보스 처치 보상
	public GameObject rewardBossSlyaerPanel;
	public GameObject rewardBossTopAccumDmgPanel;
	public GameObject rewardbossDiePanel;
	public EnterRewardSlot[] rewardSlots = new EnterRewardSlot[3]; // 0,1 일반 보상 - 보스종료시, 2 보스 공격형 보상

	private static BossRaidEndResultUI _instance;
	public static BossRaidEndResultUI instance 
	{
		get
		{
			return _instance;
		}
		
		private set
		{
			_instance = value;
		}
	}

	private void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// Start runs after Initialize, which Show calls right after instantiation, so this label text
	/// is set last.
	/// </summary>
	private void Start()
	{
		UILabel rewardLabel2 = rewardBossTopAccumDmgPanel.transform.Find("RewardLabel").GetComponent<UILabel>();
		rewardLabel2.text = Localization.instance.Get("GAMERESULT_PANEL_RAIDBOSS_ACC_DAMAGE");
	}

	public static void Show(UserDB.BossRaidInfo raidInfo
	                        ,UserDB.BossRaidUserInfo raidUserInfo
	                        ,List<object> rewardlist)
    {
		UIRoot uiRoot = UIRoot.list[0];
		Camera mainCamera = uiRoot.GetComponentInChildren<Camera>();

		GameObject pObj = CommonTools.AddChild(mainCamera.gameObject, (GameObject)Resources.Load("BossRaidEndResultUI"), true);
		BossRaidEndResultUI comp = pObj.GetComponent<BossRaidEndResultUI>();
		comp.Initialize(raidInfo, raidUserInfo, rewardlist);
    }

	private void Initialize(UserDB.BossRaidInfo raidInfo
	                        ,UserDB.BossRaidUserInfo raidUserInfo
	                        ,List<object> rewardlist)
	{
        GameDB.BigBossInfo bossInfo = GameDB.instance.GetGiantBossInfo(raidInfo.boss_id);
        bossNameLabel.text = bossInfo.name;
		if(raidUserInfo.rank > 0)
		{
			myRankLabel.text = string.Format(Localization.instance.Get("RANK"), raidUserInfo.rank);
		}
		else
		{
			myRankLabel.text = string.Format(Localization.instance.Get("RANK"), "-");
		}

		// The test uses accum_damage but the value shown is best_damage; with no accumulated
		// damage a dash is shown instead.
		if(raidUserInfo.accum_damage > 0)
		{
			myScoreLabel.text = string.Format(Localization.instance.Get("N_SCORE"), raidUserInfo.best_damage);
		}
		else
		{
			myScoreLabel.text = string.Format(Localization.instance.Get("N_SCORE"), "-");
		}

        GameDB.BigBossInfo bInfo = GameDB.instance.GetGiantBossInfo(raidInfo.boss_id);
		bossCharacter.SetCharacter(bInfo.sprite_name);

		//보상을 띄운다
		int rtype, rvalue, rcount;
		bool suc;
		//보스 처치
		if(raidInfo.boss_hp <= 0)
		{
			rtype = -1;
			rvalue = 0;
			rcount = 0;
			suc = GetBossraidReward(rewardlist, BOSS_DIE, out rtype, out rvalue, out rcount);
			if(suc && rtype != -1)
			{
				rewardbossDiePanel.SetActive(true);
				
				bossCharacter.PlayDeadAnimationAndStay();
				
				
				EnterRewardSlot slot = rewardbossDiePanel.transform.Find("Reward").GetComponent<EnterRewardSlot>();
				slot.UpdateRewardSlot((GiftType)rtype, rvalue, rcount);
			}
		}
		else
		{
			rewardbossDiePanel.SetActive(false);
		}

		//슬레이어 처치
		if(raidInfo.boss_slayer == UserDB.instance.gsn)
        {
			rtype = -1;
			rvalue = 0;
			rcount = 0;
			suc = GetBossraidReward(rewardlist, BOSS_SLAYER, out rtype, out rvalue, out rcount);
			if(suc && rtype != -1)
			{
				rewardBossSlyaerPanel.SetActive(true);
				
				
				EnterRewardSlot slot = rewardBossSlyaerPanel.transform.Find("Reward").GetComponent<EnterRewardSlot>();
				slot.UpdateRewardSlot((GiftType)rtype, rvalue, rcount);
			}
		}
		else
		{
			rewardBossSlyaerPanel.SetActive(false);
		}

		//최고 누적 딜러
		if(raidInfo.accum_dmg_dealer == UserDB.instance.gsn)
		{
			rtype = -1;
			rvalue = 0;
			rcount = 0;
			suc = GetBossraidReward(rewardlist, BOSS_BESTACCUM, out rtype, out rvalue, out rcount);
			if(suc && rtype != -1)
			{
				rewardBossTopAccumDmgPanel.SetActive(true);
				
				EnterRewardSlot slot = rewardBossTopAccumDmgPanel.transform.Find("Reward").GetComponent<EnterRewardSlot>();
				slot.UpdateRewardSlot((GiftType)rtype, rvalue, rcount);
			}
		}
		else
		{
			rewardBossTopAccumDmgPanel.SetActive(false);
		}

		//일반보상 보여주기
		int pos = 0;
		bool showTitle = false;

		// General rewards fill rewardSlots in list order: each entry with condition type 0 or 1
		// and a TYPE other than -1 takes the next slot, so two such entries land in slots 0 and 1.
		if(rewardlist != null)
		{
			for(int i=0; i<rewardlist.Count; i++)
			{
                Dictionary<string, object> r = rewardlist[i] as Dictionary<string, object>;
				if(r.ContainsKey("CONDITION_TYPE") && r.ContainsKey("TYPE") && r.ContainsKey("VALUE") && r.ContainsKey("COUNT"))
				{
                    int conditionType = System.Convert.ToInt32(r["CONDITION_TYPE"]);
                    int rewardType = System.Convert.ToInt32(r["TYPE"]);
                    int rewardValue = System.Convert.ToInt32(r["VALUE"]);
                    int rewardCount = System.Convert.ToInt32(r["COUNT"]);
					if(conditionType == 0 || conditionType == 1)
					{
						if(rewardType != -1)
						{
							rewardSlots[pos].UpdateRewardSlot((GiftType)rewardType, rewardValue, rewardCount);
							pos++;
						}
					}
				}

				// Any entry carrying a TITLE key turns the title icon on, whether or not it has
				// the four reward keys.
				if(r.ContainsKey("TITLE"))
				{
					showTitle = true;
				}
			}
		}

		if(showTitle)
		{
			rewardTitleIcon.gameObject.SetActive(true);
			UserDB.instance.bossRaidIcon = 1;

			// Stores the expiry as the local time seven days from now, formatted by
			// DateTime.ToString.
			UserDB.instance.bossRaidExpireDate = new System.DateTime((System.DateTime.Now + new System.TimeSpan(7, 0, 0, 0)).Ticks).ToString();

			Debug.Log(UserDB.instance.bossRaidExpireDate);
		}
		else
		{
			rewardTitleIcon.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Returns the first entry whose CONDITION_TYPE equals conditiontype and whose TYPE is not -1,
	/// skipping entries that lack any of the four keys. For example, given {CONDITION_TYPE 2, TYPE
	/// -1} then {CONDITION_TYPE 2, TYPE 5, VALUE 10, COUNT 1}, asking for 2 returns true with 5,
	/// 10, 1. A null list or no match yields false with -1, 0, 0.
	/// </summary>
	bool GetBossraidReward(List<object> rewardlist, int conditiontype, out int rtype, out int rvalue, out int rcount)
	{
		if(rewardlist != null)
		{
			for(int i=0; i<rewardlist.Count; i++)
			{
				Dictionary<string, object> r = rewardlist[i] as Dictionary<string, object>;
				if(r.ContainsKey("CONDITION_TYPE") && r.ContainsKey("TYPE") && r.ContainsKey("VALUE") && r.ContainsKey("COUNT"))
				{
					int cT = System.Convert.ToInt32(r["CONDITION_TYPE"]);
					int rT = System.Convert.ToInt32(r["TYPE"]);
					int rV = System.Convert.ToInt32(r["VALUE"]);
					int rC = System.Convert.ToInt32(r["COUNT"]);
					if(cT == conditiontype && rT != -1)
					{
						rtype = rT;
						rvalue = rV;
						rcount = rC;
						return true;
					}
				}
			}
		}
		
		rtype = -1;
		rvalue = 0;
		rcount = 0;
		return false;
	}

	void OnRewardButtonClick()
	{
		// Hiding the button before the request stops a second press while the claim is pending;
		// the error path shows it again so the player can retry.
		transform.FindChild("RewardButton").gameObject.SetActive(false);
		StartCoroutine(NetworkManager.instance.RequestBossRaidReward(OnBossRaidRewardResult));
	}

	void OnBossRaidRewardResult(Dictionary<string, object> result, string error)
	{
		if(!string.IsNullOrEmpty(error))
		{
			transform.FindChild("RewardButton").gameObject.SetActive(true);
			return;
		}

		// The message, the newGift flag and the destroy happen on every successful reply, whether
		// or not it carried updated user info.
		if(result.ContainsKey("BOSS_RAID_USER_INFO"))
		{
            Dictionary<string, object> bossRaidUserInfo = result["BOSS_RAID_USER_INFO"] as Dictionary<string, object>;
            UserDB.instance.LoadBossRaidUserInfo(bossRaidUserInfo);
			BossRaidScene.instance.RefreshMyBossRaidInfoUI();
		}
		CommonTools.MessageBox(Localization.instance.Get("RECIEVE_REWARD"), UIPopupType.OK, null, null, null, false);
		UserDB.instance.newGift = true;
		Destroy(this.gameObject);
	}
}
