/*
 * Drives the friends screen. On start it fetches the friend list, the invitation-coupon event flag
 * and the recommend-event data one after another, then opens the tab that the pending shortcut
 * asks for. Accepted friends go into the shared UserDB.instance.friendList dictionary, keyed by
 * gsn. Pending requests stay in a local list that the request tab renders. Each tab method
 * switches the panel objects and disables the chosen tab button; each sort handler sorts a copy of
 * the shared dictionary with a direction flag that flips on every click and hands it to the panel
 * isKakao picks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class FriendScene : MonoBehaviour
{
    /// <summary>
    /// Holds one reward tier read from the numbered INVITATION_COUNT_n, REWARD_TYPE_n and
    /// REWARD_VALUE_n keys of the event data; the list of tiers is passed to kakaoRewardListPanel
    /// for display.
    /// </summary>
    public class KakaoInvitationReward
    {
        public int inviteCount;
        public int rewardType;
        public int rewardValue;

        public KakaoInvitationReward(int inviteCount, int rewardType, int rewardValue)
        {
            this.inviteCount = inviteCount;
            this.rewardType = rewardType;
            this.rewardValue = rewardValue;
        }
    }

    /// <summary>
    /// One entry of the server's INVITATION_LIST; the event handler compares regDate with the
    /// current time to decide whether kakaoId goes into the blocked-invitation dictionary.
    /// </summary>
    public class KakaoInvitationFriend
    {
        public string kakaoId;
        public DateTime regDate;

        public KakaoInvitationFriend() { }

        /// <summary>
        /// Reads KAKAO_ID and REG_DATE from a server record. A null or empty date falls back to 1
        /// January 2000, which is so far in the past that the 30-day check never blocks that
        /// friend. A non-empty date goes through DateTime.Parse with the current culture.
        /// </summary>
        public void SetInfo(Dictionary<string, object> info)
        {
            this.kakaoId = Convert.ToString(info["KAKAO_ID"]);
            string strRegDate = Convert.ToString(info["REG_DATE"]);
            if (string.IsNullOrEmpty(strRegDate))
            {
                this.regDate = new DateTime(2000, 1, 1);
            }
            else
            {
                this.regDate = DateTime.Parse(strRegDate);
            }
        }
    }

    public UITexture bg;

    /// <summary>
    /// Incoming requests in state REQUESTED from the last friend-list response; the request tab and
    /// OnSortByRequestedName render it, and AddNewFriend and RejectFriend remove entries from it.
    /// </summary>
    List<UserDB.UserFriendInfo> requestedFriendList = new List<UserDB.UserFriendInfo>();

    /// <summary>
    /// Set in Awake so other components can reach the live scene object; it points at the most
    /// recently awoken FriendScene.
    /// </summary>
    public static FriendScene instance;

    public GameObject objKakaoAppFriendPanel;

    public GameObject objKakaoInvitePanel;

    public GameObject objFriendPanel;

    public GameObject objMakeFriendPanel;

    public GameObject objFriendRecommendPanel;

    public GameObject objInviteReward;

    public FriendListPanel friendListPanel;

    public FriendListPanel kakaoAppFriendListPanel;

    public KakaoInviteListPanel kakaoInviteListPanel;

    public KakaoInviteListPanel kakaoInviteListEventPanel;

    public FriendRequestListPanel friendRequestListPanel;

    public FriendInfoPanel friendInfoPanel;

    public UIPanel tabUIPanel;

    /// <summary>
    /// Chooses which list the sort handlers refresh: true targets kakaoAppFriendListPanel, false
    /// targets friendListPanel. Only DisplayKakaoAppFriendPanel and DisplayFriendPanel change it,
    /// and the default start path sets it to false.
    /// </summary>
    bool isKakao = true;

    public List<KakaoInvitationReward> kakaoInvationRewardList = new List<KakaoInvitationReward>();

    public KakaoRewardListPanel kakaoRewardListPanel;

    public UILabel uiFriendCount;

    /// <summary>
    /// Set to the raw FRIEND_LIST length, which counts accepted and requested entries alike, so it
    /// can differ from friendList.Count.
    /// </summary>
    public int friendCount;

    public UILabel uiRequestCount;

    public UIButtonMessage backButtonMessage;

    public GameObject friendRequestNotify;

    public UILabel uiInvitationBoxCount = null;

    public UILabel uiInvitationKeyCount = null;

    public UIGrid uiTabButtonGrid;
    public GameObject kakaoFriendListTabButton;
    public GameObject gameFriendListTabButton;
    public GameObject kakaoFriendInviteTabButton;
    public GameObject gameFriendInviteTabButton;
    public GameObject friendInviteEventTabButton;

    /// <summary>
    /// Filled from INVITATION_COUPON during Start; DisplayKakaoInvitePanel uses it to choose
    /// between the plain and the event invite list.
    /// </summary>
    public bool isInvitationCouponEvent;

    /// <summary>
    /// Ids invited fewer than 30 days ago, keyed by kakaoId; CheckInvitaionPossibleKakaoFriend
    /// refuses any id found here.
    /// </summary>
    public Dictionary<string, KakaoInvitationFriend> impossibleInvitaionKakaoFriendList = new Dictionary<string, KakaoInvitationFriend>();

    /// <summary>
    /// Hides kakaoFriendListTabButton and kakaoFriendInviteTabButton, then repositions the grid so
    /// the remaining buttons close the gap before Start runs.
    /// </summary>
    void Awake()
    {
        instance = this;
        kakaoFriendListTabButton.gameObject.SetActive(false);
        kakaoFriendInviteTabButton.gameObject.SetActive(false);
        uiTabButtonGrid.Reposition();
    }

    /// <summary>
    /// Each request is awaited in turn, so StartFriendScene runs only after all three callbacks
    /// have finished or returned early on error. The tab it opens can therefore rely on
    /// requestedFriendList and isInvitationCouponEvent already being filled.
    /// </summary>
    IEnumerator Start()
    {
        bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("mainmenu_0") as Texture;

        yield return StartCoroutine(NetworkManager.instance.RequestGetFriendList(OnFriendListResult));

        yield return StartCoroutine(NetworkManager.instance.RequestGetInvitationCouponEventInfo(OnGetInvitationCouponEventInfoResult));

        yield return StartCoroutine(NetworkManager.instance.RequestFriendRecommend(OnResultFriendRecommend));

        StartFriendScene();

        yield return null;
    }

    void StartFriendScene()
    {
        // OnFriendListResult already checked the same shortcut to fill the matching panel; the
        // shortcut is still set here because Clear only comes afterwards.
        if (ShortCut.GetShortcut() == ShortCut.Type.FriendRequest)
        {
            DisplayFriendRequestPanel();
        }
        else
        {
            DisplayFriendPanel();
        }

        // The shortcut is consumed only once the tab it asks for is shown, so a later load goes
        // to the friends tab.
        ShortCut.Clear();

        // The badge reads UserDB.instance.requestedFriendCount, not requestedFriendList.Count.
        UpdateFriendRequestNotify();
    }

    /// <summary>
    /// On success the event tab button is shown. The recommend panel is briefly activated so its
    /// RecommendEvent component can be set up, then hidden again. On error nothing changes.
    /// </summary>
    void OnResultFriendRecommend(Dictionary<string, object> result, string error)
    {
        if (!string.IsNullOrEmpty(error))
            return;

        friendInviteEventTabButton.gameObject.SetActive(true);
        objFriendRecommendPanel.SetActive(true);
        RecommendEvent recommend = objFriendRecommendPanel.GetComponent<RecommendEvent>();

        if (recommend)
        {
            // The recommend button is active only while RECOMMEND_COUNT is exactly 0: a count of 0
            // gives true and 1 gives false.
            bool active = (Convert.ToInt32(result["RECOMMEND_COUNT"]) == 0);
            recommend.SetActiveRecommendBtn(active);

            // Without EVENTINFO the component is initialised with no event; with it, the whole
            // result is passed on so the event fields can be read.
            if (result.ContainsKey("EVENTINFO") == false)
            {
                recommend.Init(false);
            }
            else
            {
                recommend.Init(true);
                recommend.UpdateEvent(result);
            }
        }
        

        // Hidden again so the panel stays closed until its tab is chosen.
        objFriendRecommendPanel.SetActive(false);
    }

    /// <summary>
    /// The flag keeps its previous value, false by default, when the request fails or the key is
    /// absent.
    /// </summary>
    void OnGetInvitationCouponEventInfoResult(Dictionary<string, object> result, string error)
    {
        if (!string.IsNullOrEmpty(error))
        {
            return;
        }

        if (result.ContainsKey("INVITATION_COUPON"))
        {
            isInvitationCouponEvent = Convert.ToBoolean(result["INVITATION_COUPON"]);
        }
    }

    /// <summary>
    /// The invited count is set and shown whenever IS_EVENT is present. The five reward tiers are
    /// appended and the recently invited ids recorded only when that key equals YES.
    /// </summary>
    void OnGetKakaoInvitationEventInfoResult(Dictionary<string, object> result, string error)
    {
        if (!string.IsNullOrEmpty(error))
        {
            return;
        }

        if (result.ContainsKey("IS_EVENT"))
        {
            //여부 관계없이 invitedCount 초기화
            kakaoInvitedCount = Convert.ToInt32(result["INVITED_COUNT"]);
            // Redraws the label with the server count; the default increase of false keeps the
            // count from being bumped.
            UpdateKakaoInvitedCount();

            string IS_EVENT = result["IS_EVENT"].ToString();
            // Compared as exact text, so any other value, including lower-case yes, skips the
            // reward tiers and the invitation list.
            if(IS_EVENT == "YES")
            {
                Dictionary<string, object> event_data = result["EVENT"] as Dictionary<string, object>;

                KakaoInvitationReward reward1 = new KakaoInvitationReward(Convert.ToInt32(event_data["INVITATION_COUNT_1"]), Convert.ToInt32(event_data["REWARD_TYPE_1"]), Convert.ToInt32(event_data["REWARD_VALUE_1"]));
                kakaoInvationRewardList.Add(reward1);
                KakaoInvitationReward reward2 = new KakaoInvitationReward(Convert.ToInt32(event_data["INVITATION_COUNT_2"]), Convert.ToInt32(event_data["REWARD_TYPE_2"]), Convert.ToInt32(event_data["REWARD_VALUE_2"]));
                kakaoInvationRewardList.Add(reward2);
                KakaoInvitationReward reward3 = new KakaoInvitationReward(Convert.ToInt32(event_data["INVITATION_COUNT_3"]), Convert.ToInt32(event_data["REWARD_TYPE_3"]), Convert.ToInt32(event_data["REWARD_VALUE_3"]));
                kakaoInvationRewardList.Add(reward3);
                KakaoInvitationReward reward4 = new KakaoInvitationReward(Convert.ToInt32(event_data["INVITATION_COUNT_4"]), Convert.ToInt32(event_data["REWARD_TYPE_4"]), Convert.ToInt32(event_data["REWARD_VALUE_4"]));
                kakaoInvationRewardList.Add(reward4);
                KakaoInvitationReward reward5 = new KakaoInvitationReward(Convert.ToInt32(event_data["INVITATION_COUNT_5"]), Convert.ToInt32(event_data["REWARD_TYPE_5"]), Convert.ToInt32(event_data["REWARD_VALUE_5"]));
                kakaoInvationRewardList.Add(reward5);

                kakaoRewardListPanel.UpdateKakaoRewardList(kakaoInvationRewardList);
                
                if (result.ContainsKey("INVITATION_LIST") == true)
                {
                    List<object> invitationList = result["INVITATION_LIST"] as List<object>;

                    foreach (object it in invitationList)
                    {
                        Dictionary<string, object> info = it as Dictionary<string, object>;

                        KakaoInvitationFriend friend = new KakaoInvitationFriend();
                        friend.SetInfo(info);

                        // Age of the invitation measured against local time. An entry dated 10
                        // days ago gives 10 and is blocked; one dated 45 days ago is ignored; the
                        // 2000 fallback date is never blocked.
                        TimeSpan ts = DateTime.Now - friend.regDate;

                        if (ts.TotalDays < 30)
                        {
                            impossibleInvitaionKakaoFriendList.Add(friend.kakaoId, friend);
                        }                 
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds both the shared friendList and requestedFriendList from scratch, so a second call
    /// leaves no stale entries. For accepted entries the first record seen for a gsn is kept.
    /// Requested entries are appended as they come, and any other state is dropped.
    /// </summary>
    void OnFriendListResult(Dictionary<string, object> result, string error)
    {
        if (!string.IsNullOrEmpty(error))
        {
            return;
        }

        List<object> friends = result["FRIEND_LIST"] as List<object>;
        UserDB.instance.friendList.Clear();
        requestedFriendList.Clear();
        foreach (object friend in friends)
        {
            UserDB.UserFriendInfo friendInfo = new UserDB.UserFriendInfo();
            friendInfo.SetInfo(friend);

            if (friendInfo.state == FRIEND_STATE.ACCEPT)
            {
                if (UserDB.instance.friendList.ContainsKey(friendInfo.gsn) == false)
                {
                    UserDB.instance.friendList.Add(friendInfo.gsn, friendInfo);
                }
            }
            else if (friendInfo.state == FRIEND_STATE.REQUESTED)
            {
                requestedFriendList.Add(friendInfo);
            }
        }

        // Only the panels of the tab about to open are filled: the request list on the request
        // shortcut, otherwise both friend lists. OnFriendListButton fills the friend lists later
        // when that tab is picked.
        if (ShortCut.GetShortcut() == ShortCut.Type.FriendRequest)
        {
            NavigationMenuManager.inst.OnSelectedItem("6_MenuFriendRequestListButton");
            friendRequestListPanel.UpdateFriendRequestList(requestedFriendList);
        }
        else
        {
            kakaoAppFriendListPanel.UpdateFriendList(UserDB.instance.friendList, true);
            friendListPanel.UpdateFriendList(UserDB.instance.friendList, false);
        }

        friendCount = friends.Count;
    }

    /// <summary>
    /// Re-enables every image button under the grid, then disables the one named TabBtn{index}, so
    /// the current tab's button is the only disabled one. If no child has that name, all buttons
    /// stay enabled.
    /// </summary>
    void SelectTabButton(int index)
    {
        UIImageButton[] ImageButtons = uiTabButtonGrid.GetComponentsInChildren<UIImageButton>();
        foreach (UIImageButton ImageButton in ImageButtons)
        {
            ImageButton.isEnabled = true;
        }

        Transform objButton = null;
        // The assignment inside the condition both looks up the child and tests it, using Unity's
        // implicit bool conversion on the Transform.
        if (objButton = uiTabButtonGrid.transform.FindChild(string.Format("TabBtn{0}", index)))
        {
            objButton.GetComponent<UIImageButton>().isEnabled = false;
        }

    }
    /// <summary>
    /// Unlike the other tab methods, it leaves the tab label colours as they were.
    /// </summary>
    void DisplayKakaoAppFriendPanel()
    {
        this.isKakao = true;
        objKakaoAppFriendPanel.SetActive(true);
        objKakaoInvitePanel.SetActive(false);
        objFriendPanel.SetActive(false);
        objMakeFriendPanel.SetActive(false);
        objFriendRecommendPanel.SetActive(false);
        SelectTabButton(0);
    }

    /// <summary>
    /// Like the other tab methods, it turns on one of the five panel objects and the other four
    /// off. The active tab's label is tinted white and the other two labels get the second colour;
    /// a button without a UILabel child is skipped.
    /// </summary>
    void DisplayFriendPanel()
    {
        this.isKakao = false;
        objKakaoAppFriendPanel.SetActive(false);
        objKakaoInvitePanel.SetActive(false);
        objFriendPanel.SetActive(true);
        objMakeFriendPanel.SetActive(false);
        objFriendRecommendPanel.SetActive(false);

        if (gameFriendListTabButton.GetComponentInChildren<UILabel>())
        {
            gameFriendListTabButton.GetComponentInChildren<UILabel>().color = new Color32(255, 255, 255, 255);
        }
        if (gameFriendInviteTabButton.GetComponentInChildren<UILabel>())
        {
            gameFriendInviteTabButton.GetComponentInChildren<UILabel>().color = new Color32(194, 149, 124, 255);
        }

        if (friendInviteEventTabButton.GetComponentInChildren<UILabel>())
        {
            friendInviteEventTabButton.GetComponentInChildren<UILabel>().color = new Color32(194, 149, 124, 255);
        }

        SelectTabButton(1);
    }

    /// <summary>
    /// Which invite list is filled depends on isInvitationCouponEvent. Without the event, the
    /// reward box and the event list are hidden and the plain list gets
    /// UserDB.instance.GetAllKakaoNonAppFriendList(); with it, the plain list is hidden and the
    /// event list gets the friends. isKakao is unchanged, so a later sort refreshes whichever
    /// friend list was last shown.
    /// </summary>
    void DisplayKakaoInvitePanel()
    {
        objKakaoAppFriendPanel.SetActive(false);
        objKakaoInvitePanel.SetActive(true);
        objFriendPanel.SetActive(false);
        objMakeFriendPanel.SetActive(false);
        objFriendRecommendPanel.SetActive(false);

        if (!isInvitationCouponEvent)
        {
            objInviteReward.SetActive(false);

            kakaoInviteListEventPanel.gameObject.SetActive(false);
            kakaoInviteListPanel.UpdateKakaoInviteList(UserDB.instance.GetAllKakaoNonAppFriendList());
        }
        else
        {
            kakaoInviteListPanel.gameObject.SetActive(false);
            kakaoInviteListEventPanel.UpdateKakaoInviteList(UserDB.instance.GetAllKakaoNonAppFriendList());
        }

        // PERSON_COUNT is used as a format string whose {0} slot takes the count.
        uiKakaoNonAppFriendCount.text = string.Format(Localization.instance.Get("PERSON_COUNT"), UserDB.instance.kakaoNonAppFriendCount);

        UpdateInvitationCouponInfo();
        SelectTabButton(2);

    }

    /// <summary>
    /// The request list is re-rendered on every visit, so removals made by AddNewFriend or
    /// RejectFriend appear.
    /// </summary>
    void DisplayFriendRequestPanel()
    {
        objKakaoAppFriendPanel.SetActive(false);
        objKakaoInvitePanel.SetActive(false);
        objFriendPanel.SetActive(false);
        objMakeFriendPanel.SetActive(true);
        objFriendRecommendPanel.SetActive(false);

        if (gameFriendListTabButton.GetComponentInChildren<UILabel>())
        {
            gameFriendListTabButton.GetComponentInChildren<UILabel>().color = new Color32(194, 149, 124, 255);
        }
        if (gameFriendInviteTabButton.GetComponentInChildren<UILabel>())
        {
            gameFriendInviteTabButton.GetComponentInChildren<UILabel>().color = new Color32(255, 255, 255, 255);
        }

        if (friendInviteEventTabButton.GetComponentInChildren<UILabel>())
        {
            friendInviteEventTabButton.GetComponentInChildren<UILabel>().color = new Color32(194, 149, 124, 255);
        }

        SelectTabButton(3);
        friendRequestListPanel.UpdateFriendRequestList(requestedFriendList);

    }

    /// <summary>
    /// Shows the recommend panel that OnResultFriendRecommend set up while it was briefly active.
    /// </summary>
    void DisplayFriendRecommendPanel()
    {
        objKakaoAppFriendPanel.SetActive(false);
        objKakaoInvitePanel.SetActive(false);
        objFriendPanel.SetActive(false);
        objMakeFriendPanel.SetActive(false);
        objFriendRecommendPanel.SetActive(true);

        if (gameFriendListTabButton.GetComponentInChildren<UILabel>())
        {
            gameFriendListTabButton.GetComponentInChildren<UILabel>().color = new Color32(194, 149, 124, 255);
        }
        if (gameFriendInviteTabButton.GetComponentInChildren<UILabel>())
        {
            gameFriendInviteTabButton.GetComponentInChildren<UILabel>().color = new Color32(194, 149, 124, 255);
        }

        if (friendInviteEventTabButton.GetComponentInChildren<UILabel>())
        {
            friendInviteEventTabButton.GetComponentInChildren<UILabel>().color = new Color32(255, 255, 255, 255);
        }
        
        SelectTabButton(4);
    }

    /// <summary>
    /// Hides only the friend and request panels and selects no tab; friendInfoPanel itself is not
    /// touched here.
    /// </summary>
    void DisplayFriendInfoPanel()
    {
        objFriendPanel.SetActive(false);
        objMakeFriendPanel.SetActive(false);
    }

    void OnFriendRequestListButton()
    {
        DisplayFriendRequestPanel();
    }

    /// <summary>
    /// Both friend lists are rebuilt from the dictionary in its own order, so any sort applied
    /// earlier is dropped.
    /// </summary>
    void OnFriendListButton()
    {
        DisplayFriendPanel();
        friendListPanel.UpdateFriendList(UserDB.instance.friendList, false);
        kakaoAppFriendListPanel.UpdateFriendList(UserDB.instance.friendList, true);
    }

    /// <summary>
    /// Called once a request is accepted. The entry leaves requestedFriendList, is marked ACCEPT,
    /// joins the shared dictionary and is appended to friendListPanel only. The badge is then
    /// redrawn from the decremented count.
    /// </summary>
    public void AddNewFriend(UserDB.UserFriendInfo friendInfo)
    {
        UserDB.instance.requestedFriendCount--;
        requestedFriendList.Remove(friendInfo);

        friendInfo.state = FRIEND_STATE.ACCEPT;

        // A gsn already in the dictionary keeps its existing entry.
        if (UserDB.instance.friendList.ContainsKey(friendInfo.gsn) == false)
        {
            UserDB.instance.friendList.Add(friendInfo.gsn, friendInfo);
        }
        friendListPanel.AddNewFriend(friendInfo);

        UpdateFriendRequestNotify();
    }


    /// <summary>
    /// Drops a request locally and lowers the pending count before the badge is redrawn.
    /// </summary>
    public void RejectFriend(UserDB.UserFriendInfo friendInfo)
    {
        UserDB.instance.requestedFriendCount--;
        requestedFriendList.Remove(friendInfo);

        UpdateFriendRequestNotify();
    }

    /// <summary>
    /// Ascending by name when sortByNameFlag is true, descending otherwise. The flag starts false
    /// and is flipped before sorting, so the first click sorts ascending.
    /// </summary>
    int CompareFriendName(UserDB.UserFriendInfo a, UserDB.UserFriendInfo b)
    {
        if (sortByNameFlag == true)
        {
            return a.name.CompareTo(b.name);
        }
        else
        {
            return b.name.CompareTo(a.name);
        }
    }

    /// <summary>
    /// Shared by the friend-list name sort and OnSortByRequestedName, so a click on one also
    /// reverses the next direction of the other.
    /// </summary>
    bool sortByNameFlag = false;
    void OnSortByName()
    {
        sortByNameFlag = !sortByNameFlag;

        // Sorts a copy of the dictionary values, so the shared dictionary keeps its order.
        // List.Sort is not stable, so friends with equal names may swap places between clicks.
        List<UserDB.UserFriendInfo> userFriendList = new List<UserDB.UserFriendInfo>(UserDB.instance.friendList.Values);
        userFriendList.Sort(new Comparison<UserDB.UserFriendInfo>(CompareFriendName));

        if(isKakao)
        {
            kakaoAppFriendListPanel.UpdateFriendList(userFriendList, true);
        }
        else
        {
            friendListPanel.UpdateFriendList(userFriendList, false);
        }
        
    }

    /// <summary>
    /// Same scheme as the name comparison, applied to level with its own flag.
    /// </summary>
    int CompareFriendLevel(UserDB.UserFriendInfo a, UserDB.UserFriendInfo b)
    {
        if (sortByLevelFlag == true)
        {
            return a.level.CompareTo(b.level);
        }
        else
        {
            return b.level.CompareTo(a.level);
        }
    }

    bool sortByLevelFlag = false;
    void OnSortByLevel()
    {
        sortByLevelFlag = !sortByLevelFlag;

        List<UserDB.UserFriendInfo> userFriendList = new List<UserDB.UserFriendInfo>(UserDB.instance.friendList.Values);
        userFriendList.Sort(new Comparison<UserDB.UserFriendInfo>(CompareFriendLevel));

        if (isKakao)
        {
            kakaoAppFriendListPanel.UpdateFriendList(userFriendList, true);
        }
        else
        {
            friendListPanel.UpdateFriendList(userFriendList, false);
        }

    }


    /// <summary>
    /// Same scheme, applied to pvpGrade with sortByGradeFlag.
    /// </summary>
    int CompareFriendGrade(UserDB.UserFriendInfo a, UserDB.UserFriendInfo b)
    {
        if (sortByGradeFlag == true)
        {
            return a.pvpGrade.CompareTo(b.pvpGrade);
        }
        else
        {
            return b.pvpGrade.CompareTo(a.pvpGrade);
        }
    }

    bool sortByGradeFlag = false;
    void OnSortByGrade()
    {
        sortByGradeFlag = !sortByGradeFlag;

        List<UserDB.UserFriendInfo> userFriendList = new List<UserDB.UserFriendInfo>(UserDB.instance.friendList.Values);
        userFriendList.Sort(new Comparison<UserDB.UserFriendInfo>(CompareFriendGrade));

        if (isKakao)
        {
            kakaoAppFriendListPanel.UpdateFriendList(userFriendList, true);
        }
        else
        {
            friendListPanel.UpdateFriendList(userFriendList, false);
        }

        
    }

    /// <summary>
    /// Same scheme, applied to matchResult with sortByMatchResultFlag.
    /// </summary>
    int CompareFriendMatchResult(UserDB.UserFriendInfo a, UserDB.UserFriendInfo b)
    {
        if (sortByMatchResultFlag == true)
        {
            return a.matchResult.CompareTo(b.matchResult);
        }
        else
        {
            return b.matchResult.CompareTo(a.matchResult);
        }
    }

    /// <summary>
    /// bool compares false before true, so while the flag is true, friends for whom IsSendAp() is
    /// false come first: [true, false] sorts to [false, true] on the first click and back to [true,
    /// false] on the second.
    /// </summary>
    int CompareFriendSendAp(UserDB.UserFriendInfo a, UserDB.UserFriendInfo b)
    {
        if (sortBySendApFlag == true)
        {
            bool isSend = a.IsSendAp();
            return isSend.CompareTo(b.IsSendAp());
        }
        else
        {
            return b.IsSendAp().CompareTo(a.IsSendAp());
        }
    }

    bool sortBySendApFlag = false;
    void OnSortBySendApFlag()
    {
        sortBySendApFlag = !sortBySendApFlag;

        List<UserDB.UserFriendInfo> userFriendList = new List<UserDB.UserFriendInfo>(UserDB.instance.friendList.Values);
        userFriendList.Sort(new Comparison<UserDB.UserFriendInfo>(CompareFriendSendAp));

        if (isKakao)
        {
            kakaoAppFriendListPanel.UpdateFriendList(userFriendList, true);
        }
        else
        {
            friendListPanel.UpdateFriendList(userFriendList, false);
        }
    }

    bool sortByMatchResultFlag = false;
    void OnSortByMatchResult()
    {
        sortByMatchResultFlag = !sortByMatchResultFlag;

        List<UserDB.UserFriendInfo> userFriendList = new List<UserDB.UserFriendInfo>(UserDB.instance.friendList.Values);
        userFriendList.Sort(new Comparison<UserDB.UserFriendInfo>(CompareFriendMatchResult));

        if (isKakao)
        {
            kakaoAppFriendListPanel.UpdateFriendList(userFriendList, true);
        }
        else
        {
            friendListPanel.UpdateFriendList(userFriendList, false);
        }
        
    }

    /// <summary>
    /// Sorts requestedFriendList in place, unlike the friend sorts, so the new order persists for
    /// later renders of the request tab.
    /// </summary>
    void OnSortByRequestedName()
    {
        sortByNameFlag = !sortByNameFlag;

        requestedFriendList.Sort(new Comparison<UserDB.UserFriendInfo>(CompareFriendName));
        friendRequestListPanel.UpdateFriendRequestList(requestedFriendList);
    }

    /// <summary>
    /// With a positive count, the badge is shown with the number in its Count child, and the
    /// summary label gets the number followed by the BATTLERESULT_MSG01 text. Zero or less hides
    /// the badge and shows FRIEND_ZERO.
    /// </summary>
    void UpdateFriendRequestNotify()
    {
        int count = UserDB.instance.requestedFriendCount;

        if (count > 0)
        {
            friendRequestNotify.SetActive(true);

            UILabel label = friendRequestNotify.transform.Find("Count").GetComponent<UILabel>();
            label.text = count.ToString();

            uiRequestCount.text = count.ToString() + Localization.instance.Get("BATTLERESULT_MSG01");
        }
        else
        {
            friendRequestNotify.SetActive(false);
            uiRequestCount.text = Localization.instance.Get("FRIEND_ZERO");
        }
    }

    /// <summary>
    /// With increase true, the count is bumped before formatting: 3 becomes 4 and the label shows
    /// PERSON_COUNT filled with 4. Otherwise the current value is just redrawn.
    /// </summary>
    public void UpdateKakaoInvitedCount(bool increase = false)
    {
        string format = Localization.instance.Get("PERSON_COUNT");
        
        if (increase)
        {
            kakaoInvitedCount++;
        }
        
        uiKakaoInvitedCount.text = string.Format(format, kakaoInvitedCount);
    }

    /// <summary>
    /// Returns false only for ids in the recent-invitation dictionary; any id not recorded there is
    /// allowed, including when no event data was loaded.
    /// </summary>
    public bool CheckInvitaionPossibleKakaoFriend(string kakaoId)
    {
        if (impossibleInvitaionKakaoFriendList.ContainsKey(kakaoId))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Bumps and redraws the invited count, then redraws the reward list from the same tier list.
    /// </summary>
    public void IncreaseKakaoInvitedCount()
    {
        UpdateKakaoInvitedCount(true);
        kakaoRewardListPanel.UpdateKakaoRewardList(kakaoInvationRewardList);
    }

    /// <summary>
    /// Writes counts as "X 3" for a count of 3.
    /// </summary>
    public void UpdateInvitationCouponInfo()
    {
        uiInvitationBoxCount.text = string.Format("X {0}", UserDB.instance.invitationCouponBox);
        uiInvitationKeyCount.text = string.Format("X {0}", UserDB.instance.invitationCouponKey);
    }

    /// <summary>
    /// Set from INVITED_COUNT by the event handler and incremented locally by
    /// IncreaseKakaoInvitedCount.
    /// </summary>
    public int kakaoInvitedCount = 0;

    public UILabel uiKakaoInvitedCount;
    public UILabel uiKakaoNonAppFriendCount;

    /// <summary>
    /// Checks locally before any request. No box shows MSG_01; a box but no key shows MSG_02. Only
    /// with at least one of each does the yes/no prompt appear.
    /// </summary>
    public void OnOpenInvitationBox()
    {
        if(UserDB.instance.invitationCouponBox <= 0)
        {
            CommonTools.MessageBox(Localization.instance.Get("INVITATION_COUPON_MSG_01"));
            return;
        }

        if (UserDB.instance.invitationCouponKey <= 0)
        {
            CommonTools.MessageBox(Localization.instance.Get("INVITATION_COUPON_MSG_02"));
            return;
        }

        CommonTools.MessageBox(           
            string.Format(Localization.instance.Get("OPEN_INVITATION_COUPON_BOX_01")),        
            UIPopupType.YN,
            OnPopupOpenInvitationBoxResult);
    }

    /// <summary>
    /// Any state other than SUBMIT does nothing; on SUBMIT, NGUI input is locked before the open
    /// request starts.
    /// </summary>
    void OnPopupOpenInvitationBoxResult(UIPopupState state)
    {
        if(state == UIPopupState.SUBMIT)
        {
            CommonTools.LockInputForNGUI();
            StartCoroutine(NetworkManager.instance.RequestOpenInvitationCouponBox(OnOpenInvitationCouponBoxResult));
        }
    }

    /// <summary>
    /// Overwrites the box, key and open counts with the server's values rather than adjusting them
    /// locally, then redraws the labels and shows the confirmation.
    /// </summary>
    void OnOpenInvitationCouponBoxResult(Dictionary<string, object> result, string error)
    {
        if (!string.IsNullOrEmpty(error))
        {
            return;
        }

        if (result.ContainsKey("OPEN_BOX") == true)
        {
            Dictionary<string, object> openBoxInfo = result["OPEN_BOX"] as Dictionary<string, object>;
                
            int invitationBox = Convert.ToInt32(openBoxInfo["REWARD_BOX"]);
            UserDB.instance.invitationCouponBox = invitationBox;

            int invitationKey = Convert.ToInt32(openBoxInfo["OPEN_KEY"]);
            UserDB.instance.invitationCouponKey = invitationKey;

            int openBoxCnt = Convert.ToInt32(openBoxInfo["OPEN_COUNT"]);
            UserDB.instance.openInvitationBoxCount = openBoxCnt;

            // A NEW_GIFT_BOX value of 0, or a missing key, clears newGift; any other number sets
            // it.
            if(openBoxInfo.ContainsKey("NEW_GIFT_BOX"))
            {
                int newGift = Convert.ToInt32(openBoxInfo["NEW_GIFT_BOX"]);
                UserDB.instance.newGift = newGift == 0 ? false : true;
            }
            else
            {
               UserDB.instance.newGift = false;               
            }            
        }

        // Runs even when OPEN_BOX is missing; the labels then show the unchanged counts.
        UpdateInvitationCouponInfo();

        CommonTools.MessageBox(
            string.Format(Localization.instance.Get("OPEN_INVITATION_COUPON_BOX_02")));
    }

    void OnInvitationCouponBoxHelper()
    {
        InvitationCouponBoxHelper.Show();
    }
}
