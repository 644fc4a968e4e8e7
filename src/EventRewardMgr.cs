/*
 * Turns server event payloads (dictionaries with uppercase string keys) into typed event records,
 * keeps them in static fields, and answers queries and opens UI popups from them. Each static Load
 * method takes the same top-level response dictionary, looks up one key and fills one static list
 * or field. The query methods (IsSaleEvent, IsMonsterHuntingEvent, CheckPackageItemSoldOut and the
 * popup opener) only read that state, so the matching Load must run first or they report nothing.
 * EventInfo holds the name, date range, daily time window and message that every event carries,
 * and each subclass reads its extra keys from the same dictionary after the base constructor has
 * read those.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// All members shown here are static or nested types, so the component carries no per-instance
/// state and the loaded events are shared process-wide.
/// </summary>
public class EventRewardMgr : MonoBehaviour
{
    /// <summary>
    /// Base record for one event dictionary. The constructor reads seven keys by indexer, so a
    /// missing key throws KeyNotFoundException. Convert.ToString turns a null value into an empty
    /// string, and Convert.ToInt32 turns it into 0.
    /// </summary>
    public class EventInfo
    {
        public string		eventName;
        public string		startDate;
        public string		endDate;
        public int			cycle;
        public string		startTime;
        public string		endTime;
        public string		giftMsg;

        public EventInfo(object eventInfo)
        {
            // The as-cast yields null for anything that is not a string-keyed dictionary, and the
            // first indexer then throws NullReferenceException.
            Dictionary<string, object> _info = eventInfo as Dictionary<string, object>;
            eventName	= Convert.ToString(_info["EVENT_NAME"]);
            startDate	= Convert.ToString(_info["START_DATE"]);
            endDate	    = Convert.ToString(_info["END_DATE"]);
            cycle		= Convert.ToInt32(_info["CYCLE"]);
            startTime	= Convert.ToString(_info["START_TIME"]);
            endTime		= Convert.ToString(_info["END_TIME"]);
            giftMsg		= Convert.ToString(_info["GIFT_MSG"]);
        }

        //기간(일자)으로 시작과 끝 구분
        public bool IsValidPeriod()
        {
            // The variable name aside, this is the device's local clock, not a server-supplied
            // time.
            DateTime serverTime = DateTime.Now;

            // DateTime.Parse uses the current culture and throws FormatException on text it cannot
            // read. A date-only string parses to midnight at the start of that day. Both bounds
            // are inclusive because of the >= 0 and <= 0 comparisons.
            DateTime start = DateTime.Parse(startDate);
            DateTime end = DateTime.Parse(endDate);
            if(DateTime.Compare(serverTime, start) >= 0 && DateTime.Compare(serverTime, end) <= 0)
            {
                return true; 
            } 
            return false;
        }

        //기간(시간)으로 시작과 끝 구분
        public bool IsValidTime()
        {
            DateTime serverTime = DateTime.Now;

            // A time-only string such as "10:00:00" parses to that clock time on today's date. The
            // check is therefore a daily window: with "10:00:00" and "22:00:00" it is true from
            // ten to ten each day, whatever the date range.
            DateTime start = DateTime.Parse(startTime);
            DateTime end = DateTime.Parse(endTime);

            if (DateTime.Compare(serverTime, start) >= 0 && DateTime.Compare(serverTime, end) <= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the moment the event stops being available.
        /// </summary>
        public DateTime getDateOrTime()
        {
            // The test is an exact string match. With the window "00:00:00" to "23:59:59" the
            // event runs all day, so the end date is returned. Any other window returns endTime
            // parsed onto today's date; for example, "18:00:00" gives today at 18:00.
            if (startTime.ToString() == "00:00:00" && endTime.ToString() == "23:59:59")
                return DateTime.Parse(endDate);

            return DateTime.Parse(endTime);
        }
    }

    /// <summary>
    /// Sale event that adds a product list (PRODUCT, required) and a reward list (REWARD, optional)
    /// to the base fields.
    /// </summary>
    public class SaleEventInfo : EventInfo
    {
        public class product
        {
            public long event_srl;
            public int product_id;
            public int sale_event_type;
            public int one_plus_one;
        }

        public class reward
        {
            public long event_srl;
            public int product_id;
            public int reward_type;
            public int reward_value;
            public int reward_count;
        }

        public List<product> saleEventProductInfo = new List<product>();
        public List<reward> saleEventRewardInfo = new List<reward>();

        public SaleEventInfo(object eventInfo) : base(eventInfo)
        {
            saleEventProductInfo = new List<product>();
            saleEventRewardInfo = new List<reward>();

            Dictionary<string, object> _eventInfo = eventInfo as Dictionary<string, object>;

            // PRODUCT must be present and hold a list. A missing key throws in the indexer, and a
            // non-list value leaves products null, which makes the foreach below throw.
            List<object> products = _eventInfo["PRODUCT"] as List<object>;
            List<object> rewards = null;

            if (_eventInfo.ContainsKey("REWARD"))
                rewards = _eventInfo["REWARD"] as List<object>;

            // Product entries that are not dictionaries are skipped. Each dictionary entry needs
            // all four keys.
            foreach (object data in products)
            {
                Dictionary<string, object> info = data as Dictionary<string, object>;

                if (info != null)
                {
                    product saleEventProduct = new product();
                    saleEventProduct.event_srl = Convert.ToInt64(info["EVENT_SRL"]);
                    saleEventProduct.product_id = Convert.ToInt32(info["PRODUCT_ID"]);
                    saleEventProduct.sale_event_type = Convert.ToInt32(info["SALE_EVENT_TYPE"]);
                    saleEventProduct.one_plus_one = Convert.ToInt32(info["ONE_PLUS_ONE"]);

                    saleEventProductInfo.Add(saleEventProduct);
                }
            }

            if (rewards != null)
            {
                // Each reward entry is cast and read directly, so it must be a dictionary with all
                // five keys.
                foreach (object data in rewards)
                {
                    Dictionary<string, object> info = data as Dictionary<string, object>;
                    reward saleEventProduct = new reward();
                    saleEventProduct.event_srl = Convert.ToInt64(info["EVENT_SRL"]);
                    saleEventProduct.product_id = Convert.ToInt32(info["PRODUCT_ID"]);
                    saleEventProduct.reward_type = Convert.ToInt32(info["REWARD_TYPE"]);
                    saleEventProduct.reward_value = Convert.ToInt32(info["REWARD_VALUE"]);
                    saleEventProduct.reward_count = Convert.ToInt32(info["REWARD_COUNT"]);

                    saleEventRewardInfo.Add(saleEventProduct);
                }
            }
        }
    }

    /// <summary>
    /// Random character event; adds only OPEN_TYPE on top of the base fields.
    /// </summary>
    public class RandomCharacterEventInfo : EventInfo
    {
        public int openType;

        public RandomCharacterEventInfo(object eventInfo) : base(eventInfo)
        {
            Dictionary<string, object> _eventInfo = eventInfo as Dictionary<string, object>;
            openType = Convert.ToInt32(_eventInfo["OPEN_TYPE"]);
        }
    }

    /// <summary>
    /// Record for a lotto winner. It is built empty and then filled by SetInfo, which reads four
    /// required keys.
    /// </summary>
    public class OpeningLottoEventWinner
    {
        public string winnerName;
        public string eventName;
        public string giftName;
        public string comment;

        public OpeningLottoEventWinner()
        {
        }

        public void SetInfo(object info)
        {
            Dictionary<string, object> _info = info as Dictionary<string, object>;
            winnerName = Convert.ToString(_info["WINNER_NAME"]);
            eventName = Convert.ToString(_info["EVENT_NAME"]);
            giftName = Convert.ToString(_info["GIFT_NAME"]);
            comment = Convert.ToString(_info["COMMENT"]);
        }
    }

    /// <summary>
    /// Hunting event whose MONSTER_INFOS list must be present. Each element becomes one
    /// MonsterGroupInfo, in list order.
    /// </summary>
    public class MonsterHuntingEventInfo : EventInfo
    {
        public List<MonsterGroupInfo> infos = new List<MonsterGroupInfo>();

        public MonsterHuntingEventInfo(object eventInfo) : base(eventInfo)
        {
            Dictionary<string, object> _eventInfo = eventInfo as Dictionary<string, object>;
            List<object> _infos = _eventInfo["MONSTER_INFOS"] as List<object>;
            foreach (object data in _infos)
            {
                MonsterGroupInfo info = new MonsterGroupInfo(data);
                infos.Add(info);
			}
        }

        /// <summary>
        /// Fixed-size group record: three monster ids and two reward slots. Key suffix _0 maps to
        /// index 0 and _1 to index 1; no other sizes are read.
        /// </summary>
        public class MonsterGroupInfo
        {
            public int			huntingCount;
            public int[]		monsterIds = new int[3];
            public int[]		rewardType = new int[2];
            public int[]		rewardValue = new int[2];
            public int[]		rewardCount = new int[2];

            public MonsterGroupInfo(object info)
            {
                Dictionary<string, object> _info = info as Dictionary<string, object>;
                huntingCount = Convert.ToInt32(_info["HUNTING_COUNT"]);
                monsterIds[0] = Convert.ToInt32(_info["HUNTING_CHARACTER_ID_0"]);
                monsterIds[1] = Convert.ToInt32(_info["HUNTING_CHARACTER_ID_1"]);
                monsterIds[2] = Convert.ToInt32(_info["HUNTING_CHARACTER_ID_2"]);

                rewardType[0] = Convert.ToInt32(_info["REWARD_TYPE_0"]);
                rewardType[1] = Convert.ToInt32(_info["REWARD_TYPE_1"]);

                rewardValue[0] = Convert.ToInt32(_info["REWARD_VALUE_0"]);
                rewardValue[1] = Convert.ToInt32(_info["REWARD_VALUE_1"]);

                rewardCount[0] = Convert.ToInt32(_info["REWARD_COUNT_0"]);
                rewardCount[1] = Convert.ToInt32(_info["REWARD_COUNT_1"]);
            }
        }
    }

    /// <summary>
    /// Login reward event. Apart from the base fields, every section is optional, and absent keys
    /// leave the defaults set below.
    /// </summary>
    public class LoginRewardEventInfo : EventInfo
    {
        /// <summary>
        /// Reward definition for one day. The constructor reads every key, so the -1 and 1 initial
        /// values only remain if construction is bypassed.
        /// </summary>
        public class RewardInfo
        {
            //보상 대상 날짜 ( 바로 받기가 불가능 하기 때문에. )
            public int day;

            //기간 최종보상
            public int special_reward_type = -1;
            /// <summary>
            /// Paired with special_reward_type; a type of -1 is the value used before parsing.
            /// </summary>
            public int special_reward_value;
            public int special_reward_count = 1;

            //보상
            public int[] normal_reward_type = new int[3];
            public int[] normal_reward_value = new int[3];
            public int[] normal_reward_count = new int[3];

            //한정 vip보상
            public int vip_reward_type = -1;
            public int vip_reward_value;
            public int vip_reward_count = 1;

            /// <summary>
            /// Key suffixes REWARD1..3 fill array indexes 0..2, so NORMAL_REWARD2_TYPE lands in
            /// normal_reward_type[1].
            /// </summary>
            public RewardInfo(object info)
            {
                Dictionary<string, object> _info = info as Dictionary<string, object>;
                day = Convert.ToInt32(_info["DAY"]);

                special_reward_type = Convert.ToInt32(_info["SPECIAL_REWARD_TYPE"]);
                special_reward_value = Convert.ToInt32(_info["SPECIAL_REWARD_VALUE"]);
                special_reward_count = Convert.ToInt32(_info["SPECIAL_REWARD_COUNT"]);

                normal_reward_type[0] = Convert.ToInt32(_info["NORMAL_REWARD1_TYPE"]);
                normal_reward_type[1] = Convert.ToInt32(_info["NORMAL_REWARD2_TYPE"]);
                normal_reward_type[2] = Convert.ToInt32(_info["NORMAL_REWARD3_TYPE"]);

                normal_reward_value[0] = Convert.ToInt32(_info["NORMAL_REWARD1_VALUE"]);
                normal_reward_value[1] = Convert.ToInt32(_info["NORMAL_REWARD2_VALUE"]);
                normal_reward_value[2] = Convert.ToInt32(_info["NORMAL_REWARD3_VALUE"]);

                normal_reward_count[0] = Convert.ToInt32(_info["NORMAL_REWARD1_COUNT"]);
                normal_reward_count[1] = Convert.ToInt32(_info["NORMAL_REWARD2_COUNT"]);
                normal_reward_count[2] = Convert.ToInt32(_info["NORMAL_REWARD3_COUNT"]);

                vip_reward_type = Convert.ToInt32(_info["VIP_REWARD_TYPE"]);
                vip_reward_value = Convert.ToInt32(_info["VIP_REWARD_VALUE"]);
                vip_reward_count = Convert.ToInt32(_info["VIP_REWARD_COUNT"]);
            }
        }

        /// <summary>
        /// The per-day record of what the user has already claimed, read from DAY, VIP_REWARD_TYPE
        /// and GET_REWARD_TYPE.
        /// </summary>
        public class AlreadyGetRewardInfo
        {
            //유저가 해당하는 보상일자.
            public int day = -1;

            //보상을 이미 받은 종류.
            public int get_reward_type = 1;

            //vip 보상일 경우 vip 받은 종류.
            public int vip_reward_type = 0;

            public AlreadyGetRewardInfo(object info)
            {
                Dictionary<string, object> _info = info as Dictionary<string, object>;
                day = Convert.ToInt32(_info["DAY"]);
                vip_reward_type = Convert.ToInt32(_info["VIP_REWARD_TYPE"]);
                get_reward_type = Convert.ToInt32(_info["GET_REWARD_TYPE"]);
            }
        }

        /// <summary>
        /// Both maps are keyed by day. Because of the ContainsKey checks below, the first entry for
        /// a given day wins and later duplicates are dropped.
        /// </summary>
        public Dictionary<int, RewardInfo> infos = new Dictionary<int, RewardInfo>();
        public Dictionary<int, AlreadyGetRewardInfo> getInfos = new Dictionary<int, AlreadyGetRewardInfo>();

		/// <summary>
		/// These keep type -1, count 1 and day -1 when SPECIAL_REWARD_INFO is absent or null, so -1
		/// marks that no special reward was sent.
		/// </summary>
		public int mainNextSpecial_type = -1;
        public int mainNextSpecial_value;
        public int mainNextSpecial_count = 1;
        public int mainNextSpecial_Day = -1;

        /// <summary>
        /// Stays -1 unless NEXT_REWARD_DAY is present.
        /// </summary>
        public int beRewardDay = -1;

        /// <summary>
        /// Default of 2, replaced only when CANT_DAY is sent.
        /// </summary>
        public int cantDay = 2;

        /// <summary>
        /// Set from NEW_REWARD through Convert.ToBoolean, which accepts a bool, "True"/"False"
        /// text, or a number where non-zero means true.
        /// </summary>
        public bool isNewReward;


        /// <summary>
        /// The base constructor runs before this body and reads the common keys from the same
        /// dictionary. Each optional section is then checked with ContainsKey before it is read.
        /// </summary>
        public LoginRewardEventInfo(object eventInfo) : base(eventInfo)
        {
            Dictionary<string, object> _eventInfo = eventInfo as Dictionary<string, object>;
            if (_eventInfo == null)
                return;

            // Clearing starts the map empty, so the result holds only days from this payload.
            infos.Clear();
            if (_eventInfo.ContainsKey("LOGIN_REWARD_EVENT_INFO"))
            {
                List<object> _infos = _eventInfo["LOGIN_REWARD_EVENT_INFO"] as List<object>;

                foreach (object data in _infos)
                {
                    RewardInfo info = new RewardInfo(data);

                    // A repeated DAY keeps the first RewardInfo; for example, two entries with DAY
                    // 3 leave only the earlier one.
                    if (!infos.ContainsKey (info.day))
                        infos.Add(info.day, info);
                }
            }

            //보상은 있지만 아직 받지 않은 것이 있을시 true. (별도로 한정의 텍스트 투명화를 위해.)
            if (_eventInfo.ContainsKey("NEW_REWARD"))
                isNewReward = System.Convert.ToBoolean(_eventInfo["NEW_REWARD"]);

            //기간내 특별 보상.
            if (_eventInfo.ContainsKey("SPECIAL_REWARD_INFO"))
            {
                object special;
                // TryGetValue after ContainsKey reads the value without a second lookup failing. A
                // null value skips the block and keeps the -1 defaults.
                _eventInfo.TryGetValue("SPECIAL_REWARD_INFO", out special);
                if (special != null)
                {
                    Dictionary<string, object> _info = special as Dictionary<string, object>;
                    mainNextSpecial_type = Convert.ToInt32(_info["SPECIAL_REWARD_TYPE"]);
                    mainNextSpecial_value = Convert.ToInt32(_info["SPECIAL_REWARD_VALUE"]);
                    mainNextSpecial_count = Convert.ToInt32(_info["SPECIAL_REWARD_COUNT"]);
                    mainNextSpecial_Day = Convert.ToInt32(_info["DAY"]);
                }
            }

            //특별보상일 경우 다음 최대 보상 일.
            //- 예시 ) 현제 5/28일 보상가능일이 3일로 이전보상일이 0일일 경우 5/29일 DAY = 1의 ALREADY_GET_REWARD = false 에 걸리고
            //이때 NEXT_REWARD_DAY은 5이기 때문에 5/30일의 DAY = 3 보유 보상은 리셋되지 않고, 특별보상을 출력하는 식으로 다시 구현해줌.
            if (_eventInfo.ContainsKey("NEXT_REWARD_DAY"))
                beRewardDay = System.Convert.ToInt32 (_eventInfo["NEXT_REWARD_DAY"]);

            // Already-claimed records are rebuilt from this payload only, again keeping the first
            // entry per day.
            getInfos.Clear();
            if (_eventInfo.ContainsKey("ALREADY_GET_REWARD"))
            {
                List<object> _get_infos = _eventInfo["ALREADY_GET_REWARD"] as List<object>;

                foreach (object data in _get_infos)
                {
                    AlreadyGetRewardInfo _getInfo = new AlreadyGetRewardInfo(data);
                 
                    if (!getInfos.ContainsKey(_getInfo.day))
                        getInfos.Add (_getInfo.day, _getInfo);
                }
            }

            //출첵보상(7일기준) End의 특정일 부터 노출될 Vip 보상 예고의 최대 출력 보유 보상.
            if (_eventInfo.ContainsKey("CANT_DAY"))
                cantDay = System.Convert.ToInt32(_eventInfo["CANT_DAY"]);
        }
    }

    /// <summary>
    /// Package sale event: one package definition plus the user's purchase records for it.
    /// </summary>
    public class PackageItemEventInfo : EventInfo
    {
        public class PackageItemInfo
        {
            public long         event_srl;
            public bool         package_type;   // 판매 패키지 1종류인가? true : 1종류 만 판매
            public bool         use_popup;      // 패키지 팝업을 사용하는가? false : 팝업 사용 안함
            public int[]        product_id = new int[3];
            public int[]        max_buy_count = new int[3];
            public string       image_url;

            /// <summary>
            /// Reads the nested PACKAGEITEM_INFOS dictionary. If that key is missing the indexer
            /// throws. If its value is not a dictionary, the constructor returns early and leaves
            /// defaults: event_srl 0, both flags false, zeroed arrays and a null image_url.
            /// </summary>
            public PackageItemInfo(Dictionary<string, object> info)
            {
                Dictionary<string, object> _info = info["PACKAGEITEM_INFOS"] as Dictionary<string, object>;

                if (_info == null)
                    return;
                
                event_srl               = System.Convert.ToInt64(_info["EVENT_SRL"]);
                // The mapping is inverted: 0 gives true and any other number gives false. So
                // PACKAGE_TYPE 0 marks a single-package sale, which the popup code turns into a
                // limit of 1 instead of 3.
                package_type            = (System.Convert.ToInt32(_info["PACKAGE_TYPE"]) != 0 ? false : true);
                use_popup               = (System.Convert.ToInt32(_info["USE_POPUP"]) != 0 ? false : true);
                image_url               = System.Convert.ToString(_info["IMAGE_URL"]);

                // Suffix _1 fills index 0, _2 index 1 and _3 index 2. product_id[i] and
                // max_buy_count[i] always describe the same slot.
                product_id[0]           = System.Convert.ToInt32(_info["PRODUCT_ID_1"]);
                max_buy_count[0]        = System.Convert.ToInt32(_info["BUY_COUNT_1"]);

                product_id[1]           = System.Convert.ToInt32(_info["PRODUCT_ID_2"]);
                max_buy_count[1]        = System.Convert.ToInt32(_info["BUY_COUNT_2"]);

                product_id[2]           = System.Convert.ToInt32(_info["PRODUCT_ID_3"]);
                max_buy_count[2]        = System.Convert.ToInt32(_info["BUY_COUNT_3"]);
            }
        }

        public class UserPackageItemInfo    // 유저의 구매 정보
        {
            public long         event_srl;
            public int          product_id;
            public int          buy_count;

            /// <summary>
            /// One purchase record; the product id comes from EVENT_SUB_TYPE and the bought count
            /// from EVENTCOUNT.
            /// </summary>
            public UserPackageItemInfo(object info)
            {
                Dictionary<string, object> _info = info as Dictionary<string, object>;

                event_srl              = System.Convert.ToInt64(_info["EVENT_SRL"]);
                // These fields are compared against the package's product_id and max_buy_count
                // slots in the popup and sold-out checks.
                product_id              = System.Convert.ToInt32(_info["EVENT_SUB_TYPE"]);
                buy_count               = System.Convert.ToInt32(_info["EVENTCOUNT"]);
            }
        }

        public PackageItemInfo packageEventInfos;
        public List<UserPackageItemInfo> userPackageInfos = new List<UserPackageItemInfo>();

        /// <summary>
        /// USER_PACKAGE_EVENT_INFO must exist as a key, because the indexer is used, but its value
        /// may be null or a non-list. In that case userPackageInfos stays empty.
        /// </summary>
        public PackageItemEventInfo(object eventInfo) : base(eventInfo)
        {
            Dictionary<string, object> _eventInfo   = eventInfo as Dictionary<string, object>;
            List<object> _userInfos                 = _eventInfo["USER_PACKAGE_EVENT_INFO"] as List<object>;

            userPackageInfos.Clear();
            // The package definition is built before the user-record check, so packageEventInfos
            // is set even when there are no purchase records.
            packageEventInfos = new PackageItemInfo(_eventInfo);

            if (_userInfos == null)
                return;

            foreach (object data in _userInfos)
            {
                UserPackageItemInfo info = new UserPackageItemInfo(data);
                userPackageInfos.Add(info);
            }
        }
    }

    /// <summary>
    /// These statics live for the whole process. The Load methods that clear their list (sale,
    /// package and random character) replace its contents.
    /// </summary>
    public static List<RandomCharacterEventInfo> randomCharacterEventList = new List<RandomCharacterEventInfo>();
    public static List<SaleEventInfo> saleEventList = new List<SaleEventInfo>();
    /// <summary>
    /// Null until the matching Load method succeeds; the Is/Has methods only test for non-null.
    /// </summary>
    public static EventInfo openingLottoEvent = null;
    public static OpeningLottoEventWinner openingLottoEventWinner = null;
    public static MonsterHuntingEventInfo monsterHuntingEventInfo = null;

	public static LoginRewardEventInfo loginRewardEventInfo = null;

    public static List<PackageItemEventInfo> packageItemEventInfo = new List<PackageItemEventInfo>();
    /// <summary>
    /// Package indexes reported as ended, without duplicates; rebuilt on every LoadPackageItemEvent
    /// call.
    /// </summary>
    public static List<int> packageItemEventSoldOutList = new List<int>();

    /// <summary>
    /// Writes STRAIGHT_LOGIN_EVENT straight into the user database's event field through the out
    /// parameter, and returns whether a non-null value was stored.
    /// </summary>
    public static bool LoadStraightLoginEvent(Dictionary<string, object> data)
    {
        // TryGetValue sets the out target to null when the key is absent, so a payload without
        // this key clears any previously stored event.
        data.TryGetValue("STRAIGHT_LOGIN_EVENT", out UserDB.instance._straightLoginEvent.eventinfo);

        if (UserDB.instance._straightLoginEvent.eventinfo == null)
            return false;

        return true;
    }

    public static bool LoadRandomCharacterEvent(Dictionary<string, object> data)
    {
        object eventInfo;
        // A missing key or null value returns false before the Clear below, so the previously
        // loaded list stays as it was.
        data.TryGetValue("RANDOM_CHARACTER_EVENT", out eventInfo);
		if(eventInfo == null)
        {
            return false;
        }

        // The list is cleared before entries are added, so calling this again replaces events. A
        // non-list value throws InvalidCastException.
        randomCharacterEventList.Clear();
        // Each element becomes a RandomCharacterEventInfo in list order.
        foreach (object info in (List<object>)eventInfo)
        {
            RandomCharacterEventInfo eventItem = new RandomCharacterEventInfo(info);
            randomCharacterEventList.Add(eventItem);
        }
        return true;

    }

    /// <summary>
    /// Unlike the random character loader, this one clears first, so a payload without SALE_EVENT
    /// leaves the sale list empty. It then logs a localized message and returns false.
    /// </summary>
    public static bool LoadSaleEvent(Dictionary<string, object> data)
    {
        //  할인 이벤트
        saleEventList.Clear();

        object eventInfo;
        data.TryGetValue("SALE_EVENT", out eventInfo);
        if (eventInfo == null)
        {
            CommonTools.Log(Localization.instance.Get("HAVENT_PURCHASE_EVENT"));
            return false;
        }

        foreach (object info in (List<object>)eventInfo)
        {
            SaleEventInfo eventItem = new SaleEventInfo(info);
            saleEventList.Add(eventItem);
        }
        return true;
     }

    //  Straight Login Event Manager Functions  //
    public static bool PopupStraightLoginEventPanel(object eventInfo,
                                                 CloseEventDelegate oncloseevent = null, Transform parentUI = null, int isSlideMenuClick = 0)
    {
        // With no parent given, the dialog is attached to the camera under the first NGUI UIRoot;
        // if there is no root, indexing the list throws.
        if (parentUI == null)
        {
            UIRoot uiRoot = UIRoot.list[0];
            Camera camera = uiRoot.GetComponentInChildren<Camera>();
            parentUI = camera.transform;
        }

        Dictionary<string, object> info = eventInfo as Dictionary<string, object>;
        if (info != null)
        {
            // IS_SLIDE is optional and counts as 0 when absent or when eventInfo is not a
            // dictionary.
            int is_slide = 0;
            if (info.ContainsKey("IS_SLIDE"))
                is_slide = System.Convert.ToInt32(info["IS_SLIDE"]);

            // An event flagged IS_SLIDE 1 opens only when the call comes from the slide menu, that
            // is when isSlideMenuClick is non-zero. This is the only case that returns false; the
            // method returns true even if the prefab fails to instantiate.
            if (is_slide == 1 &&
                isSlideMenuClick == 0)
            {
                return false;
            }
        }

        // The prefab is loaded from Resources on every call, and a new dialog instance is added
        // each time.
        GameObject dlg = CommonTools.AddChild(parentUI.gameObject, Resources.Load("Prefabs/UI/Events/EnterReward") as GameObject, true);
        if (dlg != null)
        {
            dlg.GetComponent<StraightLoginEvent>().UpdateInfo(eventInfo as Dictionary<string, object>);
            dlg.GetComponent<StraightLoginEvent>().SetCloseEventDelegate(oncloseevent);
            dlg.GetComponent<UIPanel>().Refresh();
        }

        return true;
    }

    /// <summary>
    /// Returns true only when the product resolves to a shop entry and an item entry, and its id
    /// appears in some loaded sale event's product list.
    /// </summary>
    public static bool IsSaleEvent(int productID)
    {
        // Either database lookup returning null ends the check with false before the sale list is
        // searched.
        GameDB.ItemShopProductInfo itemShopProductInfo = GameDB.instance.GetItemShopProductInfo(productID);
        if (itemShopProductInfo == null)
            return false;

        GameDB.ItemInfo itemInfo = GameDB.instance.GetItemInfo(itemShopProductInfo.item_id);
        if (itemInfo == null)
            return false;

        // The search is linear over every sale event and every product. Date and time windows are
        // not checked, so a loaded but expired sale still matches.
        if (saleEventList != null && saleEventList.Count > 0)
        {
            foreach (var saleEvent in saleEventList)
            {
                for (int i = 0; i < saleEvent.saleEventProductInfo.Count; ++i)
                {
                    if (saleEvent.saleEventProductInfo[i].product_id == productID)
                        return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// A present key replaces the stored event. An absent key returns false and leaves any earlier
    /// value in place.
    /// </summary>
    public static bool LoadOpeningLottoEvent(Dictionary<string, object> data)
    {
        if (!data.ContainsKey("OPENING_LOTTO_EVENT"))
            return false;

        // A value that is not a dictionary becomes null here, and the EventInfo constructor then
        // throws.
        Dictionary<string, object> _data = data["OPENING_LOTTO_EVENT"] as Dictionary<string, object>;
        openingLottoEvent = new EventInfo(_data);
        return true;
    }

    /// <summary>
    /// Only checks that an event was loaded; unlike IsMonsterHuntingEvent it does not test the date
    /// or time window.
    /// </summary>
    public static bool IsOpeningLottoEvent()
    {
        if (openingLottoEvent == null)
            return false;
        return true;
    }

    /// <summary>
    /// Replaces the stored winner whenever the key is present; an absent key leaves any earlier
    /// winner untouched.
    /// </summary>
    public static bool LoadOpeningLottoEventWinner(Dictionary<string, object> data)
    {
        if (!data.ContainsKey("OPENING_LOTTO_WINNER"))
            return false;

        Dictionary<string, object> _data = data["OPENING_LOTTO_WINNER"] as Dictionary<string, object>;
        openingLottoEventWinner = new OpeningLottoEventWinner();
        openingLottoEventWinner.SetInfo (_data);

        // Also stores 1 under "OpeningLottoEventWinner" in the player-prefs wrapper. Nothing in
        // this file clears it.
        MemPlayerPrefs.instance.SetInt("OpeningLottoEventWinner", 1);
        return true;
    }

    public static bool HasOpeningLottoEventWinner()
    {
        if(openingLottoEventWinner == null)
            return false;
        return true;
    }

	/// <summary>
	/// An absent or null MONSTER_HUNTING_EVENT returns false and keeps the previously loaded event.
	/// </summary>
	public static bool LoadMonsterHuntingEvent(Dictionary<string, object> data)
	{
        object eventInfo;
        data.TryGetValue("MONSTER_HUNTING_EVENT", out eventInfo);
        if(eventInfo == null) 
        {
            return false;
        }

        monsterHuntingEventInfo = new MonsterHuntingEventInfo(eventInfo);
		return true;
	}
	
	/// <summary>
	/// The event counts as active only when it is loaded, inside its date range, and inside today's
	/// daily time window.
	/// </summary>
	public static bool IsMonsterHuntingEvent()
	{
		if(monsterHuntingEventInfo == null)
			return false;
		// Both checks read DateTime.Now separately, so a call made exactly at a boundary may see
		// two slightly different moments.
		if(monsterHuntingEventInfo.IsValidPeriod() && monsterHuntingEventInfo.IsValidTime())
			return true;
		return false;
	}

    //출튁 보상 완료 여부.
    public static bool LoadLoginRewardEvent (Dictionary<string, object> data)
    {
        // Unlike the other single-event loaders, a missing or null value resets the stored event
        // to null instead of keeping the old one.
        object eventInfo;
        data.TryGetValue("LOGIN_REWARD_EVENT", out eventInfo);
        if (eventInfo == null)
        {
            loginRewardEventInfo = null;
            return false;
        }

        loginRewardEventInfo = new LoginRewardEventInfo(eventInfo);

        return true;
    }

    /// <summary>
    /// Rebuilds both package lists. END_PACKAGEITEM fills the sold-out index list, and PACKAGEITEM
    /// fills the event list.
    /// </summary>
    public static bool LoadPackageItemEvent(Dictionary<string, object> data)
    {
        object eventInfo;
        data.TryGetValue("PACKAGEITEM", out eventInfo);

        object eventList;
        data.TryGetValue("END_PACKAGEITEM", out eventList);

        // The sold-out list is cleared before anything else, so it reflects only this payload even
        // when PACKAGEITEM is absent.
        packageItemEventSoldOutList.Clear();

        if (eventList != null)
        {
            foreach (var p in (List<object>)eventList)
            {
                // Going through ToString lets both boxed numbers and numeric strings parse; for
                // example, 7 and "7" both give 7. Any other text throws FormatException.
                int packageIndex = int.Parse(p.ToString());

                if(!packageItemEventSoldOutList.Contains(packageIndex))
                    packageItemEventSoldOutList.Add(packageIndex);
            }
        }

        // Cleared before the null check, so a payload without PACKAGEITEM leaves no package events
        // and returns false.
        packageItemEventInfo.Clear();

        if (eventInfo == null)
        {
            return false;
        }

        foreach (object info in (List<object>)eventInfo)
        {
            packageItemEventInfo.Add(new PackageItemEventInfo(info));
        }

        return true;
    }
    //// 패키지 상품 팝업창 ////
    public static bool PopupPackageItemEventPanel(bool showPopUp = false, bool OnShortCut = false, CloseEventDelegate oncloseevent = null)
    {
        // The flags select a mode. With showPopUp false and OnShortCut true, it returns whether
        // any package event exists. With both true, it opens one popup per event without
        // filtering. Otherwise each event is filtered by today's dismissal record and its purchase
        // state, and with showPopUp false the first purchasable event returns true.
        if (packageItemEventInfo != null)
        {
            GameObject packageItemObject = Resources.Load("Prefabs/UI/Events/PackageItemEventPopup") as GameObject;

            if (packageItemObject == null)
            {
                return false;
            }

            UIRoot uiRoot = UIRoot.list[0];
            Camera camera = uiRoot.GetComponentInChildren<Camera>();

            // Counts events handled in the filtering path, and popups opened in the unfiltered
            // path. Each new popup is pushed 10 units further back along z, so later ones stack
            // behind earlier ones.
            int popupCount = 0;

            // 객체를 Storage를 통해서 관리하기 때문에 static 변수의 초기화를 진행 해 주지 못하는 현재구조의 차선책...
            Dictionary<string, string> time_check = new Dictionary<string, string>();
            time_check.Clear();

            // The stored value is JSON of the form {"packageEventPopup": {event_srl:
            // "yyyy-MM-dd"}}. It records the day a package popup was suppressed.
            string timeCheck = PlayerPrefsWrapper.GetString("PACKAGE_EVENT_POPUP", string.Empty);

            if (!string.IsNullOrEmpty(timeCheck))
            {
                // A stored value that is not a JSON object makes this cast throw.
                Dictionary<string, object> jsonInfo = (Dictionary<string, object>)MiniJSON.Json.Deserialize(timeCheck);
                if (jsonInfo.ContainsKey("packageEventPopup"))
                {
                    Dictionary<string, object> timeCheckData = jsonInfo["packageEventPopup"] as Dictionary<string, object>;
                    foreach (KeyValuePair<string, object> data in timeCheckData)
                        time_check.Add(data.Key, data.Value as string);
                }
            }

            // An empty event list skips the loop. The method then returns false in every mode.
            foreach (PackageItemEventInfo itemInfo in packageItemEventInfo)
            {
                // The shortcut query without a popup returns at the first event, meaning at least
                // one package event exists.
                if (!showPopUp)
                {
                    if (OnShortCut)
                        return true;
                }

                // The unfiltered path passes a null close delegate, so oncloseevent is never
                // called for these popups.
                if (showPopUp && OnShortCut != false)
                {
                    GameObject itemObj = CommonTools.AddChild(camera.gameObject, packageItemObject, true);
                    itemObj.transform.localPosition = new Vector3(itemObj.transform.localPosition.x, itemObj.transform.localPosition.y, itemObj.transform.localPosition.z - popupCount * 10.0f);

                    PackageItemEventPopup eventPopupObject = itemObj.GetComponent<PackageItemEventPopup>();
                    eventPopupObject.InitPackageItemEventPopup(itemInfo, null);

                    popupCount++;
                }
                else
                {
                    // A single-package sale expects one purchase record, and otherwise three. The
                    // record count is compared against this number below.
                    int maxPackageCount = (itemInfo.packageEventInfos.package_type) ? 1 : 3;
                    bool checkTIME = false;

                    // checkTIME becomes true when a stored entry has this event's event_srl and
                    // today's local date, which suppresses its popup for the rest of the day.
                    if (time_check.Count > 0)
                    {
                        foreach (KeyValuePair<string, string> time_pair in time_check)
                        {
                            long time;
                            time = long.Parse(time_pair.Key);

                            // The stored value has to use the same yyyy-MM-dd format to compare
                            // equal.
                            string timeString = System.DateTime.Now.ToString("yyyy-MM-dd");

                            if (itemInfo.packageEventInfos != null && itemInfo.packageEventInfos.event_srl == time)
                            {
                                if (timeString == time_pair.Value)
                                    checkTIME = true;
                            }
                        }
                    }

                    // When this branch cannot show a popup, for example because showPopUp is false
                    // or use_popup is off, it returns true at once and no later events are
                    // examined.
                    if (itemInfo.userPackageInfos == null && !checkTIME)
                    {
                        if (showPopUp && itemInfo.packageEventInfos.use_popup)
                        {
                            GameObject itemObj = CommonTools.AddChild(camera.gameObject, packageItemObject, true);
                            itemObj.transform.localPosition = new Vector3(itemObj.transform.localPosition.x, itemObj.transform.localPosition.y, itemObj.transform.localPosition.z - popupCount * 10.0f);

                            PackageItemEventPopup eventPopupObject = itemObj.GetComponent<PackageItemEventPopup>();
                            eventPopupObject.InitPackageItemEventPopup(itemInfo, oncloseevent);
                        }
                        else
                            return true;
                    }
                    else if (itemInfo.userPackageInfos.Count != maxPackageCount)
                    {
                        // Fewer or more records than the limit means not every product has been
                        // bought. For example, a three-product package with two purchase records
                        // gives 2 != 3, and the popup opens unless it was dismissed today.
                        if (showPopUp && itemInfo.packageEventInfos.use_popup && !checkTIME)
                        {
                            GameObject itemObj = CommonTools.AddChild(camera.gameObject, packageItemObject, true);
                            itemObj.transform.localPosition = new Vector3(itemObj.transform.localPosition.x, itemObj.transform.localPosition.y, itemObj.transform.localPosition.z - popupCount * 10.0f);

                            PackageItemEventPopup eventPopupObject = itemObj.GetComponent<PackageItemEventPopup>();
                            eventPopupObject.InitPackageItemEventPopup(itemInfo, oncloseevent);
                        }
                        else
                            return true;
                    }
                    else
                    {
                        // popupShown limits this branch to one popup per event, even if several
                        // products are still under their limits.
                        bool popupShown = false;
                        foreach (var userInfo in itemInfo.userPackageInfos)
                        {
                            for (int i = 0; i < 3; ++i)
                            {
                                // A product qualifies when the user's record matches slot i and
                                // the limit exceeds the count bought. For example,
                                // max_buy_count[1] 5 with buy_count 3 gives 5 > 3, so it can still
                                // be bought.
                                if (!popupShown && itemInfo.packageEventInfos.product_id[i] == userInfo.product_id &&
                                    itemInfo.packageEventInfos.max_buy_count[i] > userInfo.buy_count)
                                {
                                    if (showPopUp && itemInfo.packageEventInfos.use_popup && !checkTIME)
                                    {
                                        GameObject itemObj = CommonTools.AddChild(camera.gameObject, packageItemObject, true);
                                        itemObj.transform.localPosition = new Vector3(itemObj.transform.localPosition.x, itemObj.transform.localPosition.y, itemObj.transform.localPosition.z - popupCount * 10.0f);

                                        PackageItemEventPopup eventPopupObject = itemObj.GetComponent<PackageItemEventPopup>();
                                        eventPopupObject.InitPackageItemEventPopup(itemInfo, oncloseevent);
                                        popupShown = true;
                                    }
                                    else
                                        return true;
                                }
                            }
                        }
                    }

                    // Incremented for every event that reaches the filtering path, whether or not
                    // a popup was opened, so z offsets keep growing across skipped events.
                    ++popupCount;
                }
            }

            // With popups requested, the method returns true when at least one event was counted;
            // without them, reaching this point means nothing purchasable was found.
            if (!showPopUp)
                return false;

            if (popupCount > 0)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Returns true when a purchase record with the given event_srl and product id has reached the
    /// max_buy_count of a package slot holding that id. For example, a slot with product 101 and
    /// max 1 plus a record with buy_count 1 gives 1 &gt;= 1, which is true. The sold-out index list
    /// is not consulted.
    /// </summary>
    public static bool CheckPackageItemSoldOut(long event_srl, int product_id)
    {
        foreach (var itemInfo in packageItemEventInfo)
        {
            foreach(var userInfo in itemInfo.userPackageInfos)
            {
                for(int i = 0; i < 3; ++i)
                {
                    // The event_srl is matched on the user's record, not on the package
                    // definition, so any loaded package with the same product id in a slot
                    // supplies the limit.
                    if( userInfo.event_srl == event_srl &&
                        product_id == itemInfo.packageEventInfos.product_id[i] &&
                        product_id == userInfo.product_id &&
                        userInfo.buy_count >= itemInfo.packageEventInfos.max_buy_count[i]
                        )
                    {
                        return true;
                    }
                }                
            }
        }

        return false;
    }
}
