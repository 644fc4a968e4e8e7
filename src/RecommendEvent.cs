/*
 * Runs the friend recommendation event panel. Init chooses which panel is shown and whether the
 * invite section is visible. UpdateEvent takes the server result, counts the reward tiers in
 * EVENTINFO, places each tier's RecommendRewardInfo along the progress gauge, feeds RecommendSlide
 * and sets the recommend buttons. Registering a recommender goes through OnPressRecommendBtn,
 * OnRecommendConfirmBtn and the network callback OnRecommendUserResult; on success, OnConfirmDone
 * disables the buttons. recommendName carries the entered name from the confirm press to the
 * callback, which receives only the result and the error.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RecommendEvent : MonoBehaviour 
{
    public GameObject   uiEventOn;
    public GameObject   uiEventOff;
    public UILabel      descLabel_2;
    public UILabel      remainDate;
    public RecommendSlide recommendSlide;
    public RecommendRewardInfo[] rewardInfo;

    public UIImageButton recommendBtn1;
    public UIImageButton recommendBtn2;

    /* Recommend Friend */
    public GameObject inviteUI;
    public UILabel inviteDesc;
    public UILabel progressLabel;
    public GameObject invitePopup;
    public UILabel myName;
    public UILabel invitePopupDesc;

    public GameObject recommendPopup;
    public UIInput username;

    private string recommendName;
    private int    todayInvite;
    /// <summary>
    /// Invite cap shown in the invite texts; progressLabel shows todayInvite as the count against
    /// it.
    /// </summary>
    private int    maxInvite = 50;

    private float MAX_RECOMMEND_REWARD_POSX = 300f;

    public void Init(bool eventOn)
    {
        uiEventOn.SetActive( eventOn );
        uiEventOff.SetActive( !eventOn );

        // The invite section appears only when the balance setting sns_invite is exactly 1.
        inviteUI.SetActive( GameDB.instance.GetBalanceSettingValue("sns_invite") == 1 ); // 0아니면 1
    }

    public void UpdateEvent(Dictionary<string, object>  result)
    {
        // A RECOMMEND_COUNT of 0 means the user has no recommender yet, and only then are the
        // recommend buttons enabled at the end of this method.
        bool notRecommend   = Convert.ToInt32(result ["RECOMMEND_COUNT"]) == 0;
        int remain          = Convert.ToInt32(result ["REMAINDATE"]);
        int totalCount      = Convert.ToInt32(result ["EVENTCOUNT"]);

        Dictionary<string, object> eventinfo = result ["EVENTINFO"] as Dictionary<string, object>;

        int totalRewardNumber = 0;
        int maxRecommendCount = 0;

        // Must run before the loop below, which relies on totalRewardNumber to know how many
        // RECOMMEND_TARGET_COUNT_n keys exist and uses maxRecommendCount as the gauge's full
        // length.
        InitEventInfo (eventinfo, ref totalRewardNumber, ref maxRecommendCount);

        // A remaining period of 365 days or more is shown as the passive event text instead of a
        // day count.
        remainDate.text = (remain >= 365) ? Localization.instance.Get("PASSIVE_EVENT") : string.Format(Localization.instance.Get("RECOMMEND_EVENT_MSG03"), remain);

        for (int i = 0; i < rewardInfo.Length; i++)
        {
            if (totalRewardNumber > i)
            {
                string countkey                 = "RECOMMEND_TARGET_COUNT_" + (i + 1).ToString();
                string rewardtypekey            = "TARGET_REWARD_TYPE_" + (i + 1).ToString();
                string rewardvaluekey           = "TARGET_REWARD_VALUE_" + (i + 1).ToString();
            
                int recommendCount              = Convert.ToInt32(eventinfo [countkey]);
                int targetrewardtype            = Convert.ToInt32 (eventinfo [rewardtypekey]);
                int targetrewardvalue           = Convert.ToInt32 (eventinfo [rewardvaluekey]);
                bool isComplete                 = (totalCount >= recommendCount);

                if (i == 0)
                {
                    // Tiers are handled in ascending order because each later tier positions
                    // itself relative to the one before it.
                    rewardInfo[i].UpdateRewardInfo(recommendCount, maxRecommendCount, targetrewardtype, targetrewardvalue,isComplete);
                } else {
                    rewardInfo[i].UpdateRewardInfo(recommendCount, maxRecommendCount, targetrewardtype, targetrewardvalue,isComplete, rewardInfo[i-1]);
                }
            }
            else
            {
                // Tiers past the configured count are deactivated rather than placed.
                rewardInfo[i].HideRewardInfo();
            }
        }

        //아이템 보상 if while 로 마지막 포지션 20% 강제로 밀어줌. 하드코딩 재사용시 수정해야 합니다.
        float pos = 0;
                
        // If the last slot ended past x = 300, all slots are respaced at fixed gauge fractions of
        // 0.2, 0.4, 0.6 and so on, regardless of their counts; with three slots they land at 20,
        // 40 and 60 percent.
        if (rewardInfo[rewardInfo.Length-1].transform.localPosition.x > MAX_RECOMMEND_REWARD_POSX)
        {
            Debug.Log( rewardInfo[rewardInfo.Length-1].transform.localPosition.x );
            pos = 0f;
            
            for (int i = 0; i < rewardInfo.Length; i++) 
            {
                pos += 0.2f;
                rewardInfo[i].FixRewardInfoPos(pos);
            }
        }
              
        recommendSlide.Init (totalCount, maxRecommendCount, rewardInfo);

        SetActiveRecommendBtn (notRecommend);

        myName.text = UserDB.instance.nick;
        inviteDesc.text     = string.Format(Localization.instance.Get("FRIENDSCENE_INVITE_DESC"), maxInvite);
        progressLabel.text  = string.Format("({0}/{1})", todayInvite, maxInvite);
        invitePopupDesc.text = string.Format(Localization.instance.Get("FRIENDSCENE_INVITE_POPUP_DESC_2"), maxInvite);

    }

    /// <summary>
    /// Scans RECOMMEND_TARGET_COUNT_1, _2 and onward, stopping at the first missing key or a value
    /// of -1. Counts 5, 10, -1 give totalRewardNumber 2 and maxRecommendCount 10, the last valid
    /// tier's count. If the first key is missing, both stay 0.
    /// </summary>
    private void InitEventInfo(Dictionary<string, object> eventinfo, ref int totalRewardNumber, ref int maxRecommedCount)
    {
        //보상은 3개가 있지만 그중에 어떤것이 열렸는지 체크하는것, 그리고 강제로 메시지로 몇명까지 찾았는지 보낸다.
        for (int i = 0; i < rewardInfo.Length; i++)
        {
            string recommendTagetCountKey = "RECOMMEND_TARGET_COUNT_" + (i+1).ToString();

            if (eventinfo.ContainsKey(recommendTagetCountKey) == true)
            {
                int count = Convert.ToInt32 (eventinfo [recommendTagetCountKey]);

                if (count == -1)
                {
                    break;
                }

                totalRewardNumber = i + 1;
                maxRecommedCount = count;
            }
            else
            {
                break;
            }
        }
    }

    public void OnPressInviteBtn()
    {
        invitePopup.SetActive (true);
    }

    public void OnPressRecommendBtn()
    {
        int rewardType = GameDB.instance.GetBalanceSettingValue ("recommend_user_event_reward_type");
        int rewardValue = GameDB.instance.GetBalanceSettingValue ("recommend_user_event_reward_value");

        recommendPopup.SetActive(true);

        // The popup is expected to contain children named EnterRewardSlot_Panel and LabelDesc;
        // FindChild returns null when a name is absent.
        Transform rewardslottrans = recommendPopup.transform.FindChild ("EnterRewardSlot_Panel");
        EnterRewardSlot rewardslot = rewardslottrans.GetComponent<EnterRewardSlot> ();

        rewardslot.UpdateRewardSlot ((GiftType)(rewardType), rewardValue, 1, false, 0, false, false, false);

        UILabel descLabel = recommendPopup.transform.FindChild ("LabelDesc").GetComponent<UILabel > ();

        descLabel.text = string.Format(Localization.instance.Get("RECOMMEND_FRIEND_DESC"), RewardHelp.GetRewardText( (GiftType)(rewardType), rewardValue));

        // Clears any previous entry; the input ends up with a limit of 20 characters.
        username.text = string.Empty;

        //PP 입력되기 전 자리만 차지하게 만들어요.
        username.maxChars = 8;
        username.maxChars = 20;
    }

    public  void OnRecommendConfirmBtn()
    {
        recommendName = username.text;
        
        // 추천인 등록 패킷
        if (recommendName.Length > 0) {
            StartCoroutine(NetworkManager.instance.RequestRecommendUser(recommendName, this.OnRecommendUserResult));
        } else {
            CommonTools.MessageBox (Localization.instance.Get("RECOMMEND_FRIEND_WRONGNAME"), UIPopupType.OK, null, null, null);
        }

        // The popup closes right away in both branches, before any server reply arrives.
        recommendPopup.SetActive (false);
    }
    
    public  void OnRecommendCancelBtn()
    {
        recommendPopup.SetActive (false);
    }

    private void OnRecommendUserResult(Dictionary<string, object> result, string error)
    {
        // On error the popup is closed and the error is only logged; no message box or gift flag
        // follows.
        if (! string .IsNullOrEmpty(error)) {
            recommendPopup.SetActive (false);

            CommonTools.Log ("OnRecommendUserResult >> " + error);
            return;
        }

        MonoSingleton<ExternalSDKManager>.UniqueInstance.sendTapjoyEvent("Player", "Recommend User", 1);

        string strMsg = string.Format (Localization.instance.Get("RECOMMEND_FRIEND_RESULT"), recommendName);

        CommonTools.MessageBox (strMsg, UIPopupType.OK, this.OnConfirmDone, null, null);

        //Result Recommend 패킷이 새로운 보상이 주어졌다는거지 그 정보는 실제 패킷 조회를 하면서 들어가요.
        UserDB.instance.newGift = true;
    }
    
    void OnConfirmDone(UIPopupState state) 
    {
        // 친구추천시 전체 패킷은 가져올필요없이 이부분만 State를 깔끔하게 다 지워주고 다시 세팅해주면됨.
        recommendPopup.SetActive (false);
        // Disabling both buttons after success matches what UpdateEvent does once RECOMMEND_COUNT
        // is nonzero.
        SetActiveRecommendBtn (false);
    }

    public void SetActiveRecommendBtn(bool active) 
    {
        recommendBtn1.isEnabled = active;
        recommendBtn2.isEnabled = active;        
    }

}
