/*
 * Drives one free-reward slot for one of four reward types. Initialize must run first. It stores
 * the type, fetches the matching FreeRewardInfo by the type's name, fills in the title,
 * description and reward icon, and starts a coroutine that recomputes the receive button's state
 * every second. A request, whether direct or from the panel's receive-all, goes through
 * OnRequestFreeReward, and the result callbacks update UserDB; the next refresh tick reads the new
 * timestamps or flags and sets the button. EnableRcvBtn reads the button state back as the gate
 * for requests and for Receivable.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class MainmenuRewardSlot : MonoBehaviour 
{
    public enum MainmenuRewardType
    {
        freeAP,
        freeCrystal,
        reward_quickbattle_ticket,
        reward_resurrection
    }

    public UILabel title;
	public UILabel desc;
	public GameObject rcvBtn = null;
    public EnterRewardSlot enterRewardSlot = null;
    public GameObject vipIcon = null;
    public UISprite bgTitle = null;

	/// <summary>
	/// This field and info are set only by Initialize; members that read info before that see null.
	/// </summary>
	MainmenuRewardType m_slotType;
	public MainmenuRewardType SlotType
	{
		get { return m_slotType; }
	}
	
	GameDB.FreeRewardInfo info;
	
	public void Initialize(MainmenuRewardType slotType)
    {
		m_slotType = slotType;
		info = GameDB.instance.GetFreeRewardInfo(SlotType.ToString());
		title.text = info.title;

        // A negative vip value, or VIP switched off globally, hides the VIP icon. The title then
        // moves 37 units left into the freed space and the title background is recoloured.
        if (info.vip < 0 || !GameDB.instance.vipEnabled)
        {
            vipIcon.SetActive(false);
            title.transform.localPosition = title.transform.localPosition + new Vector3(-37, 0, 0);
            bgTitle.color = new Color32(186, 142, 112, 255);
        }

		if (m_slotType == MainmenuRewardType.freeAP)
        {
			enterRewardSlot.UpdateRewardSlot((GiftType)info.rewardType, info.rewardValue, 1, false, 0, false, false, false, 0);
			desc.text = info.desc;
		}
		else if (m_slotType == MainmenuRewardType.freeCrystal)
        {
			// A crystal slot is filled only when timeType is 2 and eventList holds exactly one
			// entry, which is read as a cooldown in minutes. Otherwise the slot keeps its prefab
			// contents.
			if (info.timeType == 2 && info.eventList.Count == 1)
            {
				enterRewardSlot.UpdateRewardSlot((GiftType)info.rewardType, info.rewardValue, 1, false, 0, false, false, false, 0);
                double coolTime = (int)info.eventList[0];
				DateTime nextTime = UserDB.instance.gather_crystal_time;
				nextTime = nextTime.AddMinutes(coolTime);
				// Example: a gather at 10:00 with a 90 minute cooldown gives 11:30, so at 10:15
				// this span is 1:15:00 and shows "01:15:00". Hours come from TotalHours, so a wait
				// longer than a day shows 24 or more.
				TimeSpan ts = nextTime - DateTime.Now;
				if (ts.TotalSeconds > 0)
                {
					desc.text = string.Format(info.desc, string.Format("{0:D2}:{1:D2}:{2:D2}", (int)ts.TotalHours, ts.Minutes, ts.Seconds));
				}
                else
                {
					desc.text = string.Format(info.desc, "00:00:00");
				}
			}
		}
        else if (m_slotType == MainmenuRewardType.reward_quickbattle_ticket)
        {
            GameDB.VipLevelInfo vipInfo;
            // When the current VIP level grants zero tickets, the text shows which VIP level is
            // needed. It also shows, in red, the count that level grants, and the icon count then
            // comes from that required level.
            if (IsZeroCountReward())
            {
                vipInfo = GameDB.instance.GetVipLevelInfoByLevel(VipRequisiteLevel.reward_quickbattle_ticket);
                desc.text = string.Format(Localization.instance.Get("VIP_REWARD_GUIDE"), CommonTools.GetVipLevelName(VipRequisiteLevel.reward_quickbattle_ticket))
                    + "\n\n(" + CommonTools.redColorStr + string.Format(info.desc, vipInfo.reward_quickbattle_ticket) + ")[-]";
            }
            else
            {
                vipInfo = GameDB.instance.GetVipLevelInfoByLevel(UserDB.instance.vipLevel);
                desc.text = string.Format(info.desc, vipInfo.reward_quickbattle_ticket);
            }
            enterRewardSlot.UpdateRewardSlot((GiftType)info.rewardType, info.rewardValue, vipInfo.reward_quickbattle_ticket, false, 0, false, false, false, 0);

        }
        else if (m_slotType == MainmenuRewardType.reward_resurrection)
        {
            GameDB.VipLevelInfo vipInfo;
            if (IsZeroCountReward())
            {
                vipInfo = GameDB.instance.GetVipLevelInfoByLevel(VipRequisiteLevel.reward_resurrection);
                desc.text = string.Format(Localization.instance.Get("VIP_REWARD_GUIDE"), CommonTools.GetVipLevelName(VipRequisiteLevel.reward_resurrection))
                    + "\n\n(" + CommonTools.redColorStr + string.Format(info.desc, vipInfo.reward_resurrection) + ")[-]";
            }
            else
            {
                vipInfo = GameDB.instance.GetVipLevelInfoByLevel(UserDB.instance.vipLevel);
                desc.text = string.Format(info.desc, vipInfo.reward_resurrection);
            }
            // The VIP count is passed here as both the reward value and the count.
            enterRewardSlot.UpdateRewardSlot((GiftType)info.rewardType, vipInfo.reward_resurrection, vipInfo.reward_resurrection, false, 0, false, false, false, 0);

        }

		// A second Initialize call would start a second loop alongside the first.
		StartCoroutine(RefreshUsingFreeRewardInfo());
	}
	
	IEnumerator RefreshUsingFreeRewardInfo()
    {
		while(true)
        {
			// The button ends up enabled if some event window contains the current time but not
			// the last free-AP gather time. Each window that fails disables the button before the
			// next one is tried, and the first match breaks out of the loop. Example: with windows
			// 12:00-14:00 and 18:00-20:00, now 13:00 and the last gather at 09:00, the button is
			// enabled; after a gather at 13:05 it becomes disabled. With an empty eventList the
			// button is left as it was.
			if (m_slotType == MainmenuRewardType.freeAP)
            {
				foreach(var item in info.eventList)
                {
					GameDB.FreeRewardInfo.EventTime eventTime = item as GameDB.FreeRewardInfo.EventTime;
					if (eventTime.begin <= DateTime.Now && DateTime.Now < eventTime.end)
                    {
						if (!(eventTime.begin <= UserDB.instance.gather_freeAP_time && UserDB.instance.gather_freeAP_time < eventTime.end))
                        {
							SetEnableRcvBtn(true);
							break;
						}
					}
                    SetEnableRcvBtn(false);
				}
			}
			else if (m_slotType == MainmenuRewardType.freeCrystal)
            {
				// This is the same cooldown countdown as in Initialize, refreshed every second;
				// the button is enabled once the cooldown has run out.
				if (info.timeType == 2 && info.eventList.Count == 1)
                {
                    double coolTime = (int)info.eventList[0];
					DateTime nextTime = UserDB.instance.gather_crystal_time;
					nextTime = nextTime.AddMinutes(coolTime);
					TimeSpan ts = nextTime - DateTime.Now;
					if (ts.TotalSeconds > 0)
                    {
						desc.text = string.Format(info.desc, string.Format("{0:D2}:{1:D2}:{2:D2}", (int)ts.TotalHours, ts.Minutes, ts.Seconds));
						SetEnableRcvBtn(false);
					}
                    else
                    {
						desc.text = string.Format(info.desc, "00:00:00");
						SetEnableRcvBtn(true);
					}
				}
			}
            else if (m_slotType == MainmenuRewardType.reward_quickbattle_ticket)
            {
                // The flag is 0 while the reward is unclaimed. OnGaterVipReward sets it to 1,
                // which disables the button on the next tick.
                bool bActive = (0 == UserDB.instance.rewardQuickbattleTicket);
                SetEnableRcvBtn(bActive);
            }
            else if (m_slotType == MainmenuRewardType.reward_resurrection)
            {
                bool bActive = (0 == UserDB.instance.rewardResurrection);
                SetEnableRcvBtn(bActive);
            }
			
			yield return new WaitForSeconds(1);
		}
	}

    private void SetEnableRcvBtn(bool b)
    {
        // Does nothing when rcvBtn or its UIImageButton is missing.
        if (null != rcvBtn && null != rcvBtn.GetComponent<UIImageButton>())
            rcvBtn.GetComponent<UIImageButton>().isEnabled = b;
    }

    public bool EnableRcvBtn()
    {
        // Returns false when the button or its UIImageButton is missing, so such a slot never
        // counts as receivable.
        return (null != rcvBtn && null != rcvBtn.GetComponent<UIImageButton>() && rcvBtn.GetComponent<UIImageButton>().isEnabled);
    }

    public bool Receivable()
    {
        switch (SlotType)
        {
            case MainmenuRewardType.freeAP:
                // Free AP also needs room below maxAp, so a full AP bar keeps the panel's
                // receive-all button off even while this slot's own button is enabled.
                return (EnableRcvBtn() && UserDB.instance.ap < UserDB.instance.maxAp);
            case MainmenuRewardType.freeCrystal:
            case MainmenuRewardType.reward_quickbattle_ticket:
            case MainmenuRewardSlot.MainmenuRewardType.reward_resurrection:
                return EnableRcvBtn();
            default:
                CommonTools.LogError("Unknown type : " + SlotType.ToString());
                break;
        }
        return false;
    }

    public void OnRequestFreeRewardAll()
    {
        // Receive-all skips the cases that would only show a popup: a full AP bar, and VIP rewards
        // whose count at the current level is zero. Free AP otherwise still asks through the
        // yes/no popup.
        if (SlotType == MainmenuRewardType.freeAP && UserDB.instance.ap >= UserDB.instance.maxAp)
        {
            return;
        }

        if (    (SlotType == MainmenuRewardType.reward_quickbattle_ticket || SlotType == MainmenuRewardType.reward_resurrection)
            &&  IsZeroCountReward() )
        {
            // do nothing
        }
        else
        {
            OnRequestFreeReward();
        }
    }

    public void OnRequestFreeReward()
	{
		switch (m_slotType)
        {
            case MainmenuRewardType.freeAP:
            {
                // Full AP shows an error. Otherwise the user confirms in a yes/no popup, and
                // RequestFreeAP sends the request.
                if (UserDB.instance.ap >= UserDB.instance.maxAp)
                {
                    CommonTools.MessageBox(Localization.instance.Get("GAMEERR_514"), UIPopupType.OK, null, null, null, false);
                }
                else
                {
                    CommonTools.MessageBox(Localization.instance.Get("FREE_AP_DESC"), UIPopupType.YN, RequestFreeAP, null, null, false);
                }
                break;
            }

            case MainmenuRewardType.freeCrystal:
            {
                if (EnableRcvBtn())
                {
                    StartCoroutine(NetworkManager.instance.RequestGatherCrystal(OnGaterCrystalResult));
                }

                break;
            }


            case MainmenuRewardType.reward_quickbattle_ticket:
            {
                // A zero count at the current VIP level shows the VIP guide popup instead of
                // sending a request. Otherwise the reward key sent is the enum name.
                if (IsZeroCountReward())
                {
                    CommonTools.ShowMessageBoxLackVipIf(
                        VipRequisiteLevel.reward_quickbattle_ticket,
                        "VIP_REWARD_GUIDE",
                        "VIP_REWARD_GUIDE_MAX"
                    );
                }
                else
                {
                    if (EnableRcvBtn())
                    {
                        StartCoroutine(NetworkManager.instance.RequestVipReward(SlotType.ToString(), OnGaterVipReward));
                    }
                }
                break;
            }

            case MainmenuRewardType.reward_resurrection:
            {
                if (IsZeroCountReward())
                {
                    CommonTools.ShowMessageBoxLackVipIf(
                        VipRequisiteLevel.reward_resurrection,
                        "VIP_REWARD_GUIDE",
                        "VIP_REWARD_GUIDE_MAX"
                    );
                }
                else
                {
                    if (EnableRcvBtn())
                    {
                        StartCoroutine(NetworkManager.instance.RequestVipReward(SlotType.ToString(), OnGaterVipReward));
                    }
                }
                break;
            }

            default:
		    {
			    CommonTools.LogError("Unknown type : " + SlotType.ToString());
                break;
		    }
		}
	}
	
	public void RequestFreeAP(UIPopupState state)
	{
		// The button is checked again because the refresh loop may have disabled it while the
		// popup was open.
		if (state == UIPopupState.SUBMIT && EnableRcvBtn())
		{
			StartCoroutine(NetworkManager.instance.RequestGatherFreeAP(OnGatherFreeAP));
		}
	}

	void OnGatherFreeAP(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error)) 
			return;
		
		NetworkCommonHandler.instance.OnAPInfoResult(result);
		// Storing the server timestamp lets the refresh loop see a gather inside the current
		// window, so it disables the button.
		UserDB.instance.gather_freeAP_time = DateTime.Parse(Convert.ToString(result["TIME_STAMP"]));
        CommonTools.MessageBox(Localization.instance.Get("NETWORKCOMMON_MSG01"), UIPopupType.OK, null, null, null, false);

        if (UserDB.instance.pushOption.freeApRecovery)
        {
            // Finds the next window start: a start that has already passed moves one day ahead,
            // and the earliest result wins. Example: with windows at 12:00 and 18:00 and now
            // 13:00, the candidates are tomorrow 12:00 and today 18:00, so 18:00 wins; ts is 5
            // hours and the push is set for 18000 seconds under id 15.
            DateTime nextTime = DateTime.MaxValue;
            GameDB.FreeRewardInfo freeRewadInfo = GameDB.instance.GetFreeRewardInfo("freeAP");

            foreach (var item in freeRewadInfo.eventList)
            {
                GameDB.FreeRewardInfo.EventTime eventTime = item as GameDB.FreeRewardInfo.EventTime;
                DateTime eventBegin = eventTime.begin;

                if (eventBegin <= DateTime.Now)
                {
                    eventBegin = eventBegin.AddDays(1);
                }

                if (nextTime > eventBegin)
                {
                    nextTime = eventBegin;
                }
            }

            TimeSpan ts = nextTime - DateTime.Now;
            FFNotificationController.UniqueInstance.SetLocalPush(15, (int)ts.TotalSeconds, Localization.instance.Get("PUSH_MSG_FREE_AP_TIME"));
            CommonTools.Log("Free AP local push >> pushTime : " + nextTime.ToString());
        }

        // Daily quest progress is forwarded only when the server included it.
        if (result.ContainsKey("DAILY_QUEST"))
        {
            Dictionary<string, object> dailyQuestResult = result["DAILY_QUEST"] as Dictionary<string, object>;
            NetworkCommonHandler.instance.OnDailyQuestComplete(dailyQuestResult);
        }
    }
	
	public void OnGaterCrystalResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error)) 
			return;

        Vector3 btnWorldPos = transform.position;
        Vector3 btnScreenPos = UICamera.mainCamera.WorldToScreenPoint(btnWorldPos);
        // The offsets are screen pixels, so the short message appears 120 to the right of and 30
        // above the slot's position.
        btnScreenPos.y += 30;
        btnScreenPos.x += 120;
        CommonTools.ShortWarningMsg(Localization.instance.Get("MAINMENUSHORTCUT_MSG02"), btnScreenPos);

		// The new timestamp restarts the cooldown countdown, and the server's CRYSTAL value is
		// added to the user's total.
		UserDB.instance.gather_crystal_time = DateTime.Parse(Convert.ToString(result["TIME_STAMP"]));
		UserDB.instance.crystal += Convert.ToInt32(result["CRYSTAL"]);

        int taxCry = GameDB.instance.GetBalanceSettingValue("crystal_tax_period");
        // crystal_tax_period is in hours; for example, 8 gives 8*60*60 = 28800 seconds for local
        // push id 11.
        int taxPeriodCry = taxCry * 60 * 60;

        if (UserDB.instance.pushOption.taxCrystal == true)
        {
            FFNotificationController.UniqueInstance.SetLocalPush(11, taxPeriodCry, Localization.instance.Get("GATHER_CRYSTAL"));
        }

        BGMPlayer.PlayOneShot("LEVELUP");

        GameObject particleEft = CommonTools.AddChild(gameObject, Resources.Load("Prefabs/UI/MainMenu/CrystalGotoTopPanelPrefab") as GameObject, true);

        UIRoot root = UIRoot.list[0];
        Camera uiCamera = root.GetComponentInChildren<Camera>();
        GameObject myCrystalIcon = uiCamera.transform.Find("AnchorTopInfo/TopInfoPanel/Left/MyCrystalPanel/CrystalIcon").gameObject;

        Vector3 orgPos = gameObject.transform.position;
        TweenPosition objTP = particleEft.GetComponent<TweenPosition>();
        // The effect flies from this slot to the crystal icon in the top bar. The target is
        // converted into this slot's local space, and both ends keep the prefab's own z values.
        objTP.from = new Vector3(orgPos.x, orgPos.y, objTP.from.z);

        Vector3 destPos = gameObject.transform.InverseTransformPoint(myCrystalIcon.transform.position);
        objTP.to = new Vector3(destPos.x, destPos.y, objTP.to.z);
    }

    public void OnGaterVipReward(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error)) 
			return;

        // Stops when ApplyPostAcquire reports failure, so the claimed flag is set only after the
        // reward was applied.
        if (!InstantRewardHelper.ApplyPostAcquire(result, error))
            return;

        if (this.m_slotType == MainmenuRewardType.reward_quickbattle_ticket)
        {
            // Marking the reward as claimed disables the button on the next refresh tick and makes
            // Receivable return false.
            UserDB.instance.rewardQuickbattleTicket = 1;

            SoundManager.Inst.Play("REWARD");
            GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Events/EnterRewardSlot")) as GameObject;
            GameDB.VipLevelInfo vipInfo = GameDB.instance.GetVipLevelInfoByLevel(UserDB.instance.vipLevel);
            obj.GetComponent<EnterRewardSlot>().UpdateRewardSlot((GiftType)info.rewardType, info.rewardValue, vipInfo.reward_quickbattle_ticket, false, 0, false, false, false, 0);
            CommonTools.MessageBox(Localization.instance.Get("RECIEVE_REWARD"), UIPopupType.OK, null, null, obj, false);
        }
        else if (this.m_slotType == MainmenuRewardType.reward_resurrection)
        {
            UserDB.instance.rewardResurrection = 1;

            SoundManager.Inst.Play("REWARD");
            GameDB.VipLevelInfo vipInfo = GameDB.instance.GetVipLevelInfoByLevel(UserDB.instance.vipLevel);
            GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Events/EnterRewardSlot")) as GameObject;
            // Here the VIP count is passed as the reward value with a count of 1, while the ticket
            // popup passes info.rewardValue with the VIP count.
            obj.GetComponent<EnterRewardSlot>().UpdateRewardSlot((GiftType)info.rewardType, vipInfo.reward_resurrection, 1, false, 0, false, false, false, 0);
            CommonTools.MessageBox(Localization.instance.Get("RECIEVE_REWARD"), UIPopupType.OK, null, null, obj, false);
        }
    }

    bool IsZeroCountReward()
    {
        // Reads the count for the user's current VIP level; any other slot type logs a warning and
        // returns false.
        var vipInfo = GameDB.instance.GetVipLevelInfoByLevel(UserDB.instance.vipLevel);

        if (m_slotType == MainmenuRewardType.reward_quickbattle_ticket)
        {
            return (0 == vipInfo.reward_quickbattle_ticket);
        }
        else if (m_slotType == MainmenuRewardType.reward_resurrection)
        {
            return (0 == vipInfo.reward_resurrection);
        }

        CommonTools.LogWarning("undef type : " + m_slotType.ToString());
        return false;
    }
}
