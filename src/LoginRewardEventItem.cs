/*
 * Renders one day of the login reward event and handles claiming it. setLoginRewardEventItem fills
 * reward slots from EventRewardMgr.loginRewardEventInfo in a fixed order (character special,
 * normal rewards, VIP reward) and destroys unused slots. It renames the object so a name-sorted
 * grid places claimed days last, then sets which of four button states is visible. The claim
 * handlers send the normal or VIP request for the stored day and reload the shared event info from
 * the reply. They then redraw this item by calling setLoginRewardEventItem again and show a
 * confirmation popup.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoginRewardEventItem : MonoBehaviour {
    /// <summary>
    /// Slots are filled from index 0 upward; any slot past the last one filled is destroyed.
    /// </summary>
    public EnterRewardSlot[] reward = new EnterRewardSlot[4];
    public UILabel dayLabel;

    public GameObject normalBtn;
    public GameObject cantBtn;
    public GameObject completeBtn;
    public GameObject vipBtn;
    /// <summary>
    /// Highlight shown only for a character special reward in the NORMAL or CANT state.
    /// </summary>
    public GameObject specialLight;

    /// <summary>
    /// Day this item shows, kept for the claim requests; it is set only when the day exists in the
    /// event info.
    /// </summary>
    int _day;

    public enum loginRewardEventItemBtn
    {
        NORMAL, //기본
        VIP, // vip 아이템
        RECEIVED, //지급완료
        CANT// 획득불가
    }

    /// <summary>
    /// If loginRewardEventInfo is null or has no entry for day, the whole item is destroyed and no
    /// button state is set.
    /// </summary>
    public void setLoginRewardEventItem( int day, loginRewardEventItemBtn buttonType = loginRewardEventItemBtn.NORMAL )
    {
        //배경은 기본보상나올때 같이 나오도록 설정
        if(specialLight)
          specialLight.SetActive(false);

        if ( EventRewardMgr.loginRewardEventInfo != null && EventRewardMgr.loginRewardEventInfo.infos.ContainsKey( day ) )
        {
            _day = day;
            EventRewardMgr.LoginRewardEventInfo.RewardInfo reward = EventRewardMgr.loginRewardEventInfo.infos[day];
            
            
            dayLabel.text = string.Format(Localization.instance.Get("LOGIN_REWARD_DAY"), reward.day);

            // Next slot to fill; each reward shown advances it by one.
            int slotIndex = 0;

            // Only a character special takes a slot here; the last argument to UpdateRewardSlot is
            // true in the VIP and RECEIVED states and false otherwise.
            if (reward.special_reward_type == (int)GiftType.CHARACTER)
            {
                if (buttonType == loginRewardEventItemBtn.VIP)
                {
                    this.reward[slotIndex].UpdateRewardSlot((GiftType)reward.special_reward_type, reward.special_reward_value, reward.special_reward_count, true);
                    // VIP-state items are named by the day alone, e.g. day 5 becomes "005".
                    this.gameObject.name = day.ToString("000");
                }
                else if (buttonType == loginRewardEventItemBtn.RECEIVED)
                {
                    this.reward[slotIndex].UpdateRewardSlot((GiftType)reward.special_reward_type, reward.special_reward_value, reward.special_reward_count, true);
                    // Claimed items are offset by the day count, e.g. with 7 days, day 3 becomes 7
                    // + 1 + 3 = 11, "011", so in the name-sorted grid they follow every item named
                    // by its day alone.
                    this.gameObject.name = ( EventRewardMgr.loginRewardEventInfo.infos.Count+1 +day ).ToString("000");
                }
                else
                {
                    // NORMAL and CANT both land here and keep their current object name.
                    this.reward[slotIndex].UpdateRewardSlot((GiftType)reward.special_reward_type, reward.special_reward_value, reward.special_reward_count, false );
                    if(specialLight)
                      specialLight.SetActive(true);
                }
                
                slotIndex++;
            }

            // A normal_reward_type of -1 marks an empty entry and uses no slot; indices 0 to 2 are
            // read.
            for (int i = 0; i < 3; i++)
            {
                if (reward.normal_reward_type[i] != -1)
                {
                    if (buttonType == loginRewardEventItemBtn.VIP)
                    {
                        this.reward[slotIndex].UpdateRewardSlot((GiftType)reward.normal_reward_type[i], reward.normal_reward_value[i], reward.normal_reward_count[i], true );
                        this.gameObject.name = day.ToString("000");
                    }
                    else if (buttonType == loginRewardEventItemBtn.RECEIVED)
                    {
                        this.reward[slotIndex].UpdateRewardSlot((GiftType)reward.normal_reward_type[i], reward.normal_reward_value[i], reward.normal_reward_count[i], true );
                        this.gameObject.name = ( EventRewardMgr.loginRewardEventInfo.infos.Count +1 + day ).ToString("000");
                    }
                    else
                    {
                        this.reward[slotIndex].UpdateRewardSlot((GiftType)reward.normal_reward_type[i], reward.normal_reward_value[i], reward.normal_reward_count[i] );
                    }
                    slotIndex++;
                }
            }
            #region VIP Section
            // The VIP reward appears only when GameDB has VIP enabled and the day has one; here
            // only RECEIVED passes true, so in the VIP state this slot gets false while the other
            // slots get true.
            if (GameDB.instance.vipEnabled == true && reward.vip_reward_type != -1)
            {
                if (buttonType == loginRewardEventItemBtn.RECEIVED)
                {
                    this.reward[slotIndex].UpdateRewardSlot((GiftType)reward.vip_reward_type, reward.vip_reward_value, reward.vip_reward_count, true);
                    this.gameObject.name = (EventRewardMgr.loginRewardEventInfo.infos.Count +1 + day).ToString("000");
                }
                else
                {
                    this.reward[slotIndex].UpdateRewardSlot((GiftType)reward.vip_reward_type, reward.vip_reward_value, reward.vip_reward_count, false);
                }

                // A child named Deco under the slot's parent is switched on to mark the VIP slot;
                // nothing here switches it off.
                Transform vip_deco = this.reward[slotIndex].transform.parent.FindChild("Deco");
                if (vip_deco != null)
                {
                    vip_deco.gameObject.SetActive(true);
                }

                slotIndex++;
            }
            #endregion

            // Unused slots are destroyed rather than hidden, so on a later call for this item they
            // compare equal to null and are skipped.
            for (int i = slotIndex; i < 4; i++)
            {
                if (this.reward[i] != null)
                {
                    GameObject.Destroy(this.reward[i].gameObject);
                }
            }
			
			// Asks the item's own grid to lay out its remaining slots again.
			UIGridMod mod = this.gameObject.GetComponentInChildren<UIGridMod>();
            if (mod != null)
            {
				mod.repositionNow = true;
			}

			LoginRewardEventPanel parent = GetComponentInParent<LoginRewardEventPanel>();
			
			if( parent != null ) {
				
				parent.SetDesc();
				
				// Re-sorting the panel's grid by name moves this item according to the name set
				// above.
				UIGrid grid = parent.GetComponentInChildren<UIGrid>();
				
				if( grid != null ){
					grid.sorted = true;
					grid.Reposition();
				}
			}

        }
        else
        {

            if (this.gameObject != null)
            {
                GameObject.Destroy(this.gameObject);
                return;
            }
        }

        setButton(buttonType);
    }

    void setButton(loginRewardEventItemBtn buttonType)
    {
        // All four button objects must be assigned; if any is missing no state is applied at all.
        if (normalBtn == null || vipBtn == null || completeBtn == null || cantBtn == null)
        {
            return;
        }
        switch (buttonType)
        {
            case loginRewardEventItemBtn.NORMAL:
                normalBtn.SetActive(true);
                vipBtn.SetActive(false);
                completeBtn.SetActive(false);
                cantBtn.SetActive(false);
                break;
            case loginRewardEventItemBtn.VIP:
                normalBtn.SetActive(false);
                vipBtn.SetActive(true);
                completeBtn.SetActive(false);
                cantBtn.SetActive(false);
                if(specialLight)
                   specialLight.SetActive(false);
                break;
            case loginRewardEventItemBtn.RECEIVED:
                normalBtn.SetActive(false);
                vipBtn.SetActive(false);
                completeBtn.SetActive(true);
                cantBtn.SetActive(false);
                ChangeAlphaCompletedDay();
                if(specialLight)
                   specialLight.SetActive(false);
                break;
            case loginRewardEventItemBtn.CANT:
                normalBtn.SetActive(false);
                vipBtn.SetActive(false);
                completeBtn.SetActive(false);
                cantBtn.SetActive(true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Requests the normal reward for _day; OnLoginRewardEventGetReward handles the reply.
    /// </summary>
    void ClickGetRewardBtn()
    {
        //일반보상받기
        StartCoroutine(NetworkManager.instance.RequestGetLoginRewardEventGetReward(_day, new NetworkManager.ResultHandler(OnLoginRewardEventGetReward)));
    }

    /// <summary>
    /// Users at VIP level 1 or higher send the VIP claim. Others get a yes/no popup with its
    /// buttons relabeled to OK and the charge prompt, and its submit leads to
    /// OnPurchaseCrystalPopup.
    /// </summary>
    void ClickVipBtn()
    {
        //VIP보상받기
        if (UserDB.instance.vipLevel > 0) // VIP 레벨 1이상이면
        {
            //보상수령 API 시작
            StartCoroutine(NetworkManager.instance.RequestGetLoginRewardEventGetVipReward(_day, new NetworkManager.ResultHandler(OnLoginRewardEventGetVipReward)));
        }
        else
        {
            //일반유저 팝업
            string msg = Localization.instance.Get("LOGIN_REWARD_EVENT_POPUP2");

			UIPopup popup = CommonTools.MessageBox(msg, UIPopupType.YN, new ClickDelegate(OnPurchaseCrystalPopup));
			popup.ChangeButtonName(UIPopupState.CANCEL, Localization.instance.Get("OK_BUTTON"));
            popup.ChangeButtonName(UIPopupState.SUBMIT, Localization.instance.Get("BE_CHARGE"));
			
            // Shifts the popup 10 units toward negative z from where MessageBox placed it; every
            // popup in this class gets the same shift.
            popup.transform.localPosition = new Vector3(popup.transform.localPosition.x, popup.transform.localPosition.y, popup.transform.localPosition.z - 10);

        }
    }

    void OnPurchaseCrystalPopup(UIPopupState state)
    {
        if (state == UIPopupState.SUBMIT)
        {
			// Finds the enclosing panel first, then opens the crystal shop and destroys that
			// panel.
			LoginRewardEventPanel panel = GetComponentInParent<LoginRewardEventPanel>();
            ItemShopUI.Show(ITEMSHOPCATEGORY.CRYSTAL);
            if (panel != null)
            {
                GameObject.Destroy(panel.gameObject);
            }
        }
    }

    void OnLoginRewardEventGetReward(Dictionary<string, object> result, string error)
    {
        // A failed claim closes the whole panel instead of showing an error.
        if ( string.IsNullOrEmpty( error ) == false )
        {
            LoginRewardEventPanel panel = GetComponentInParent<LoginRewardEventPanel>();
			if( panel != null ) {
				panel.CloseBtn();
			}
            return;
        }
        // The shared event info is replaced from the reply before this item is redrawn, so the
        // redraw reads the post-claim data.
        EventRewardMgr.LoadLoginRewardEvent(result);
		
        if (EventRewardMgr.loginRewardEventInfo != null && EventRewardMgr.loginRewardEventInfo.getInfos.ContainsKey(_day))
        {
            EventRewardMgr.LoginRewardEventInfo.AlreadyGetRewardInfo getRewardInfo = (EventRewardMgr.LoginRewardEventInfo.AlreadyGetRewardInfo)EventRewardMgr.loginRewardEventInfo.getInfos[_day];
            if (getRewardInfo != null)
            {
                // If get_reward_type is 0 and the day has a VIP reward while VIP is enabled, the
                // item switches to the VIP button; otherwise it shows as RECEIVED.
                if ( GameDB.instance.vipEnabled == true && getRewardInfo.vip_reward_type != -1
                    && getRewardInfo.get_reward_type == 0)
                {
                    setLoginRewardEventItem(_day, loginRewardEventItemBtn.VIP);
                }
                else
                {
                    setLoginRewardEventItem(_day, loginRewardEventItemBtn.RECEIVED);
                }

                LoginRewardEventPanel panel = GetComponentInParent<LoginRewardEventPanel>();
					
                if (panel != null)
                {
                    panel.SpecialRewardReset();
                }
					
                UIPopup popup = CommonTools.MessageBox(string.Format(Localization.instance.Get("LOGIN_REWARD_EVENT_POPUP1"), _day), UIPopupType.OK);
                popup.transform.localPosition = new Vector3(popup.transform.localPosition.x, popup.transform.localPosition.y, popup.transform.localPosition.z - 10);
                // Sets UserDB's newGift flag after each successful claim popup.
                UserDB.instance.newGift = true;
            }
        }
        else 
        {
            // A successful reply that leaves no event info still shows the claim popup, then
            // removes the lobby button and closes the panel; a reply whose info exists but lacks
            // this day does nothing.
            if (EventRewardMgr.loginRewardEventInfo == null)
            {
                //출석완료 고 팝업 
                UIPopup popup = CommonTools.MessageBox(string.Format(Localization.instance.Get("LOGIN_REWARD_EVENT_POPUP1"), _day), UIPopupType.OK);
                popup.transform.localPosition = new Vector3(popup.transform.localPosition.x, popup.transform.localPosition.y, popup.transform.localPosition.z - 10);
                UserDB.instance.newGift = true;

                //팝업을 끄고 로그인보상 버튼도 꺼줘야 함, 혹시모를 오류방지
                LoginRewardEventPanel panel = GetComponentInParent<LoginRewardEventPanel>();
                if (panel != null)
                {
                    // Destroys the first LoginRewardEventBtn found in the scene, and only when
                    // this item sits inside a panel.
                    LoginRewardEventBtn btn = GameObject.FindObjectOfType<LoginRewardEventBtn>();
                    if (btn != null)
                    {
                        GameObject.Destroy(btn.gameObject);
                    }
                    panel.CloseBtn();
                }
            }
        }

    }

    /// <summary>
    /// Same flow as the normal claim, except a recorded day always becomes RECEIVED, and a null
    /// info or unknown day gives no feedback.
    /// </summary>
    void OnLoginRewardEventGetVipReward(Dictionary<string, object> result, string error)
    {
        if( string.IsNullOrEmpty( error ) == false ) {
			
			LoginRewardEventPanel panel = GetComponentInParent<LoginRewardEventPanel>();
			
			if( panel != null ) {
				panel.CloseBtn();
			}
			
			return;
		}
		
		EventRewardMgr.LoadLoginRewardEvent(result);
		
		if( EventRewardMgr.loginRewardEventInfo != null
			&& EventRewardMgr.loginRewardEventInfo.getInfos.ContainsKey(_day) ) {
			
			setLoginRewardEventItem(_day, loginRewardEventItemBtn.RECEIVED);
			
			LoginRewardEventPanel panel = GetComponentInParent<LoginRewardEventPanel>();
			
			if( panel != null ) {
				panel.SpecialRewardReset();
			}
			
			UIPopup popup = CommonTools.MessageBox(string.Format(Localization.instance.Get("LOGIN_REWARD_EVENT_POPUP1"), _day ), UIPopupType.OK);
			popup.transform.localPosition = new Vector3(popup.transform.localPosition.x, popup.transform.localPosition.y, popup.transform.localPosition.z - 10 );
			UserDB.instance.newGift = true;
		}
    }
    /// <summary>
    /// Multiplies alpha by 0.55 for each active child sprite except CompleteBG and CompleteIcon,
    /// and for each active child label and texture; calls compound, e.g. 1.0 becomes 0.55, then
    /// 0.3025.
    /// </summary>
    void ChangeAlphaCompletedDay()
    {
        UISprite[] UiSprites = this.transform.GetComponentsInChildren<UISprite>();
        UILabel[] UiLabels = this.transform.GetComponentsInChildren<UILabel>();
        UITexture[] UiTextures = this.transform.GetComponentsInChildren<UITexture>();

        foreach (UISprite sprite in UiSprites)
        {
            if (sprite.gameObject.name != "CompleteBG" && sprite.gameObject.name != "CompleteIcon")
            {
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, sprite.color.a * 0.55f);
            }
            
        }

        foreach (UILabel label in UiLabels)
        {
            label.color = new Color(label.color.r, label.color.g, label.color.b, label.color.a * 0.55f);
        }
        foreach (UITexture texture in UiTextures)
        {
            texture.color = new Color(texture.color.r, texture.color.g, texture.color.b, texture.color.a * 0.55f);
        }
    }
}
