/*
 * Runs the character draw screen, from the fetched draw info to the switch into the draw animation
 * scene. Start fades the scene in, starts a per-frame refresh of the owned/max character label and
 * requests draw info. OnReceiveEventInfo then shows both draw buttons, records event end times for
 * Update's countdowns, picks a banner URL and routes each button's clicks into
 * _RequestOpenCharacter. A successful draw reply goes to _OnOpenCharacterinfo, which updates
 * currency and owned characters, stores the result lists and calls OpenCharacter. OpenCharacter
 * plays the panel tweens, and LoadNextLevel loads the animation scene only once
 * isCompleteEffectSide has been set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

//
// RandomCharacterMgr.cs
//
// 캐릭터 뽑기 관련된 전체 제어를 하는 스크립트.
//

public class RandomCharacterMgr : MonoBehaviour
{
    public enum SummonType
    {
        SummonStone,
        Crystal,
    }

    // properties
    public OpenCharacterUi openUiBySummonstone;
    public OpenCharacterUi openUiByCrystal;
    public WebViewBanner banner;
    
    /// <summary>
    /// SummonStone.OnClickSlot sets these to the slot that was clicked and to the stone's own game
    /// object.
    /// </summary>
    public GameObject summonStone { get; set; }
    public GameObject dockingCircle { get; set; }

    /// <summary>
    /// Tells which currency the current draw uses. The click handlers set it before sending a
    /// request, and LottoStartEffect and OnStartOpenCharacter read it to pick which panel and event
    /// marker to act on.
    /// </summary>
    public RandomChacacterOpenType openType;
    public GameObject objCrystalPanel;
    public GameObject objStonePanel;
    public UILabel labelNumCharacter;
    public GameObject objBgPanel;
    public GameObject objAnchorBottom;
    public GameObject objAnchorTopInfo;
    public AudioClip startAudio;

    public bool isCompleteNetworkSide { get; set; }
    /// <summary>
    /// Though marked Obsolete, this flag still gates LoadNextLevel: the animation scene loads only
    /// after LottoStartEffect sets it, either at once or after the tweens and the fade.
    /// </summary>
    [System.Obsolete]
    public bool isCompleteEffectSide { get; set; }

    // 소환석 뽑기 이벤트용 변수
    bool summonEventFlag = false;   // 소환석 이벤트 활성화 유무
    bool crystalEventFlag = false;  // 크리스탈 이벤트 활성화 유무

    public GameObject summonEvent;  // 소환석 이벤트 표시용 게임오브젝트
    public GameObject crystalEvent; // 크리스탈 이벤트 표시용 게임오브젝트

    public UILabel uiSummonEventDesc;
    public UILabel uiSummonEventRemainTime;

    public UILabel uiCrystalEventDesc;
    public UILabel uiCrystalEventRemainTime;

    /// <summary>
    /// These hold the moment the event ends, not a duration; each frame the update methods compare
    /// them with DateTime.Now to produce the countdown text.
    /// </summary>
    DateTime summonRemainEventTime;     // 남은 뽑기시간(소환석)
    DateTime crystalReaminEventTime;    // 남은 뽑기시간(크리스탈)

    /// <summary>
    /// Starts at -1 so that the first pass of UpdateCharacterCount normally sees a difference and
    /// writes the label.
    /// </summary>
    int curSlotCount = -1;

    /// <summary>
    /// Both draw buttons stay hidden until OnReceiveEventInfo gets a reply with no error, so a
    /// failed info request leaves them hidden.
    /// </summary>
    void Awake()
    {
        openUiBySummonstone.gameObject.SetActive(false);
        openUiByCrystal.gameObject.SetActive(false);
    }

    // Use this for initialization
    public System.Collections.IEnumerator Start()
    {
        // Both completion flags are cleared on entry, so a leftover true cannot let LoadNextLevel
        // load before this screen's effect has run.
        isCompleteEffectSide = false;
        isCompleteNetworkSide = false;

        CommonTools.SceneFadeIn();

        // The label refresh only runs when UserDB exists; without it the label keeps the text it
        // was authored with.
        if (UserDB.instance)
            StartCoroutine(UpdateCharacterCount());

        // 뽑기 간판 페이지 로드, 뽑기 관련 이벤트 정보 갱신
        yield return StartCoroutine(
                NetworkManager.instance.RequestNewCharacterInfo(OnReceiveEventInfo));
    }

    // Update is called once per frame
    public void Update()
    {
        // 뽑기 종료 남은시간 계산 갱신
        if (summonEventFlag)
        {
            UpdateSummonStoneEventTime();
        }
        // 뽑기 종료 남은시간 계산 갱신
        if (crystalEventFlag)
        {
            UpdateCrystalEventTime();
        }
    }

    /// <summary>
    /// Reached after a successful draw reply and from OnStartOpenCharacter. It pauses the music and
    /// starts the panel tweens, which schedule the scene load. It then calls LoadNextLevel through
    /// OpenNewCharacter, and that call only loads at once if the effect side is already complete,
    /// as happens when the tweens have no duration.
    /// </summary>
    public void OpenCharacter()
    {
        BGMPlayer.PauseMusic();

        LottoStartEffect();

        // Play eye effect sound.
        if (this.startAudio)
            BGMPlayer.PlayOneShot(this.startAudio);

        OpenNewCharacter();

        if (FETutorial.IsActive())
        {
            FETutorial.inst.ClearCheck(TutorialData.ClearCheckTiming.StartOpenCharacter);
        }
    }

    /// <summary>
    /// The panel of the chosen currency slides away with its TweenPosition and the other panel
    /// shrinks with its TweenScale. Whichever tween lasts longer decides when to load. For example,
    /// a 0.5 s slide and a 0.8 s scale make the scale tween the one that is watched, so the load
    /// comes about 0.8 s plus a 1 s fade later.
    /// </summary>
    public void LottoStartEffect()
    {
        HideBanner();

        GameObject outer, closer;
        if (openType == RandomChacacterOpenType.Summon)
        {
            closer = objStonePanel;
            outer = objCrystalPanel;
        }
        else
        {
            closer = objCrystalPanel;
            outer = objStonePanel;
        }

        // 가장 긴 트윈을 기준으로 다음 레벨 로드 시점을 정한다.
        UITweener longestTw = null;
        float longestDuration = 0f;
        if (closer)
        {
            // GetComponent is used without a null check, so each panel that is present must carry
            // the matching tween component.
            TweenPosition closerTw = closer.GetComponent<TweenPosition>();
            closerTw.Play(true);
            if (closerTw.duration > longestDuration)
            {
                longestTw = closerTw;
                longestDuration = closerTw.duration;
            }
        }
        if (outer)
        {
            TweenScale outerTw = outer.GetComponent<TweenScale>();
            outerTw.Play(true);
            if (outerTw.duration > longestDuration)
            {
                longestTw = outerTw;
                longestDuration = outerTw.duration;
            }
        }

        // When both panels are missing or both tweens last zero seconds, no tween is chosen, so
        // the flag is set and the scene loads right away, without the fade.
        if (longestDuration < float.Epsilon)
        {
            isCompleteEffectSide = true;
            LoadNextLevel();
        }
        else
        {
            StartCoroutine(_LazyLoadNextLevel(longestTw));
        }
    }

    /// <summary>
    /// The do-while waits at least one frame, then keeps waiting until the tween's factor reaches
    /// 1, its object is deactivated or the player clicks or taps, whichever comes first. After that
    /// it fades to white for one second and only then marks the effect complete and loads.
    /// </summary>
    IEnumerator _LazyLoadNextLevel(UITweener tween)
    {
        // 트윈이 끝나는 것을 기다린다.
        do
        {
            yield return null;

            // check touch
            if (Input.GetMouseButtonDown(0))
                break;
        } while (tween.gameObject.activeSelf && tween.tweenFactor < 1f);

        // 현재 loading로직이 paging이 아니라 loading화면을 경유해서 창을 덥을
        // 기세로 진행하기 때문에 fadeOut을 한다.
        {
            float duration = 1f;
            // A white full-screen fade covers the screen while the next scene loads in place of
            // this one.
            CameraFade.StartAlphaFade(Color.white, false, duration, 0f, true);
            yield return new WaitForSeconds(duration);
        }

        isCompleteEffectSide = true;
        LoadNextLevel();
    }

    /// <summary>
    /// Any call made before the effect side is complete is simply ignored, so calling this early is
    /// harmless.
    /// </summary>
    public void LoadNextLevel()
    {
        if (isCompleteEffectSide)
        {
            CommonTools.LoadLevel("RandomCharacterAnimation", true, false, false);
        }
    }

    /// <summary>
    /// The full list of drawn characters goes to the result scene. The list of newly obtained
    /// characters is stored under Key, and when there is none the key is deleted, so a list from an
    /// earlier draw is not shown again.
    /// </summary>
    public void SetResultInfo(List<long> characterSrls
            , OpenCharacterResultScene.CharacterAcquireType type
            , List<long> newGetcharacterSrls = null)
    {
        OpenCharacterResultScene.SetResultInfo(characterSrls, type);

        const string Key = "Open Character List New Get";
        if (newGetcharacterSrls != null)
            MemPlayerPrefs.instance.SetObject(Key, newGetcharacterSrls);
        else
            MemPlayerPrefs.instance.DeleteKey(Key);
    }

    public void OpenNewCharacter()
    {
        LoadNextLevel();
    }

    private void DisableCrystalPanel()
    {
        if (objCrystalPanel.activeSelf)
            objCrystalPanel.SetActive(false);
    }

    private void DisableSummonStonePanel()
    {
        if (objStonePanel.activeSelf)
            objStonePanel.SetActive(false);
    }

    /// <summary>
    /// While a manual recording is running, the banner is hidden rather than shown. Otherwise it is
    /// shown after a short delay.
    /// </summary>
    public void ShowBanner(string url = null)
    {
        if (OpenRecInstance.instance.enableRecord &&
            OpenRecInstance.instance.recordstatus ==
                OpenRecInstance.RecordStatus.RECORD_MANUAL)
        {
            // UI Clean 퍼포먼스 시에는 배너 출력 X
            HideBanner();
        }
        else
        {
            StartCoroutine(_LazyShowBanner(url));
        }
    }
    public void HideBanner()
    {
        banner.gameObject.SetActive(false);
        banner.Hide();
    }

    /// <summary>
    /// The banner object is activated first. After a fixed 0.3 s wait it is shown only if
    /// HideBanner has not deactivated it in the meantime, which covers a hide that comes during the
    /// delay.
    /// </summary>
    IEnumerator _LazyShowBanner(string url)
    {
        banner.gameObject.SetActive(true);

        UITweener bannerTween
            = NavigationMenuManager.inst.menuPanel.GetComponent<UITweener>();
        float interval = bannerTween == null ? 0 : bannerTween.duration;
        interval += float.Epsilon;
        yield return new WaitForSeconds(0.3f);

        if (banner.gameObject.activeSelf)
        {
            // An empty url uses the banner's own Show with no argument, instead of loading a page.
            if (string.IsNullOrEmpty(url))
            {
                banner.Show();
            }
            else
            {
                banner.Show(url);
            }
        }
    }


    // 튜토리얼에서 배너가 닫히면 다시 RestoreBanner()를 해준다.
    public void RestoreBanner()
    {
        ShowBanner(null);
    }

    /// <summary>
    /// If the request failed, this returns at once: the buttons stay hidden and the event flags
    /// keep their earlier values. The static event list is refilled only when the reply carries a
    /// list; otherwise its previous entries are used again to set the flags.
    /// </summary>
    void OnReceiveEventInfo(Dictionary<string, object> result, string error)
    {
        // 에러 발생시
        if (string.IsNullOrEmpty(error) == false)
        {
            return;
        }

        // button
        openUiBySummonstone.gameObject.SetActive(true);
        openUiByCrystal.gameObject.SetActive(true);

        List<object> list = result["RANDOMCHARACTER_EVENT"] as List<object>;

        if (list != null)
        {
            EventRewardMgr.randomCharacterEventList.Clear();

            foreach (object obj in list)
            {
                EventRewardMgr.RandomCharacterEventInfo info = new EventRewardMgr.RandomCharacterEventInfo(obj);
                EventRewardMgr.randomCharacterEventList.Add(info);
            }
        }

        summonEventFlag = false;
        crystalEventFlag = false;

        // Type 1 marks a summon stone event and type 2 a crystal event. If several events share a
        // type, the last one in the list decides that type's end time and description.
        foreach (EventRewardMgr.RandomCharacterEventInfo info in EventRewardMgr.randomCharacterEventList)
        {
            if (info.openType == 1) // 소환석
            {
                summonEventFlag = true;
                summonRemainEventTime = info.getDateOrTime();
                // Turns literal backslash-n pairs from the server text into real line breaks in
                // the label.
                uiSummonEventDesc.text = info.eventName.Replace("\\n", "\n");
            }
            else if (info.openType == 2)    // 크리스탈
            {
                crystalEventFlag = true;
                crystalReaminEventTime = info.getDateOrTime();
                uiCrystalEventDesc.text = info.eventName.Replace("\\n", "\n");
            }
        }

        if (summonEvent != null)
            summonEvent.SetActive(summonEventFlag);
        if (crystalEvent != null)
            crystalEvent.SetActive(crystalEventFlag);

        // banner
        string bannerUrl = GameDB.instance.GetBalanceSettingStrValue(
                "randomcharacter_banner_url");
        // The event banner URL replaces the default one only when at least one event is active and
        // the setting is not empty.
        if (summonEventFlag || crystalEventFlag)
        {
            string eventBannerUrl = GameDB.instance.GetBalanceSettingStrValue(
                    "randomcharacter_event_banner_url");
            if (!string.IsNullOrEmpty(eventBannerUrl))
                bannerUrl = eventBannerUrl;
        }

        // Even an empty URL is logged and still passed on, so ShowBanner falls back to the
        // banner's default page.
        if (string.IsNullOrEmpty(bannerUrl))
            CommonTools.LogError("randomcharacter_banner_url is null");
        ShowBanner(bannerUrl);

        // 뽑기 정보
        if (openUiBySummonstone != null)
        {
            object obj = result["summonstone"];
            // The button click routes to the handler for this currency, which sets openType and
            // asks _RequestOpenCharacter whether the draw may go ahead.
            openUiBySummonstone.clickDelegate = _OnClickCharacterBySummonstone;
            openUiBySummonstone.Show(obj, UserDB.instance.stone
                    , Localization.instance.Get("OPEN_CHARACTER_SUMMONSTONE_TITLE"));
        }
        if (openUiByCrystal != null)
        {
            object obj = result["crystal"];
            openUiByCrystal.clickDelegate = _OnClickCharacterByCrystal;
            openUiByCrystal.Show(obj, UserDB.instance.crystal
                    , Localization.instance.Get("OPEN_CHARACTER_CRYSTAL_TITLE"));
        }

        // freecharacter 정보 초기화
        UserDB.instance.freeCharacter.Update_ByNewCharacterInfo(result);

        // 튜토리얼...
        FETutorial.inst.SetDelegate(HideBanner, RestoreBanner);
        if (FETutorial.IsActive())
        {
            // When the tutorial cannot start, it is disabled, but the StartRandomCharacter clear
            // check still runs.
            if (FETutorial.inst.StartTutorial(
                    UserDB.instance.GetCurrentTutorialID()) == false)
            {
                // 튜토리얼을 더 이상 할 수 없을 경우 비활성화 시킨다.
                FETutorial.inst.enabled = false;
            }

            // 캐릭터 뽑기 페이지 관련 튜토리얼을 진행한다.
            FETutorial.inst.ClearCheck(
                    TutorialData.ClearCheckTiming.StartRandomCharacter);
        }

        return;
    }

    /// <summary>
    /// Example: an end time 1 day and 3 hours ahead has span.Days equal to 1, so the label shows
    /// the HOWLONG_DAY text filled with 1. With 5 h 4 min 3 s left, it shows "05:04:03". Once the
    /// end time has passed, the label reads 00:00:00 and the flag is cleared, so Update stops
    /// calling this method.
    /// </summary>
    void UpdateSummonStoneEventTime()
    {
        if (summonEventFlag == false)
            return;

        // Once the end time is past, the label shows 00:00:00 and the flag is cleared.
        if (summonRemainEventTime.CompareTo(DateTime.Now) > 0)
        {
            TimeSpan span = summonRemainEventTime.Subtract(DateTime.Now);
            TimeSpan zeroSpan = DateTime.Now.Subtract(DateTime.Now);

            if (span.CompareTo(zeroSpan) > 0)
            {
                // 하루가 넘게 남았으면 남은 일수를 출력
                if (span.Days > 0)
                {
                    uiSummonEventRemainTime.text = string.Format(Localization.instance.Get("HOWLONG_DAY"), span.Days);
                }
                else // 하루가 안남았을때 시:분:초로 출력
                {
                    uiSummonEventRemainTime.text = span.Hours.ToString("00") + ":" + span.Minutes.ToString("00") + ":" + span.Seconds.ToString("00");
                }
            }
            else
            {
                uiSummonEventRemainTime.text = "00:00:00";
                summonEventFlag = false;
            }
        }
        else
        {
            uiSummonEventRemainTime.text = "00:00:00";
            summonEventFlag = false;
        }
    }
    
    /// <summary>
    /// Does the same as the summon stone countdown, but for the crystal event's end time, label and
    /// flag.
    /// </summary>
    void UpdateCrystalEventTime()
    {
        if (crystalEventFlag == false)
            return;

        if (crystalReaminEventTime.CompareTo(DateTime.Now) > 0)
        {
            TimeSpan span = crystalReaminEventTime.Subtract(DateTime.Now);
            TimeSpan zeroSpan = DateTime.Now.Subtract(DateTime.Now);

            if (span.CompareTo(zeroSpan) > 0)
            {
                // 하루가 넘게 남았으면 남은 일수를 출력
                if (span.Days > 0)
                {
                    uiCrystalEventRemainTime.text = string.Format(Localization.instance.Get("HOWLONG_DAY"), span.Days);
                }
                else // 하루가 안남았을때 시:분:초로 출력
                {
                    uiCrystalEventRemainTime.text = span.Hours.ToString("00") + ":" + span.Minutes.ToString("00") + ":" + span.Seconds.ToString("00");
                }
            }
            else
            {
                uiCrystalEventRemainTime.text = "00:00:00";
                crystalEventFlag = false;
            }
        }
        else
        {
            uiCrystalEventRemainTime.text = "00:00:00";
            crystalEventFlag = false;
        }
    }

    /// <summary>
    /// Runs every frame for as long as this object lives. It rewrites the label only when the
    /// inventory maximum differs from curSlotCount, so a change in the owned count alone leaves the
    /// label as it was.
    /// </summary>
    IEnumerator UpdateCharacterCount()
    {
        while (true)
        {
            if (UserDB.instance.GetCharacterInvenMaxCount() != curSlotCount)
            {
                // 캐릭터 수 갱신
                curSlotCount = UserDB.instance.GetCharacterInvenMaxCount();
                labelNumCharacter.text =
                                Localization.instance.Get("RANDOMCHARMGR_MSG01")
                                + UserDB.instance.userOwnedCharacterCount + "/"
                                + UserDB.instance.GetCharacterInvenMaxCount();
            }

            yield return null;
        }
    }

    /// <summary>
    /// openType is set before the request, so the panels and event markers chosen later match the
    /// currency the player clicked.
    /// </summary>
    bool _OnClickCharacterBySummonstone(bool isMulti, bool isFree)
    {
        openType = RandomChacacterOpenType.Summon;
        return _RequestOpenCharacter(openType, isMulti, isFree);
    }

    bool _OnClickCharacterByCrystal(bool isMulti, bool isFree)
    {
        openType = RandomChacacterOpenType.Crystal;
        return _RequestOpenCharacter(openType, isMulti, isFree);
    }

    /// <summary>
    /// Cost and draw count come from balance settings. A multi draw's count is the setting plus 1,
    /// so a setting of 10 checks room for 11 characters. Returns true only when the request has
    /// been sent.
    /// </summary>
    bool _RequestOpenCharacter(RandomChacacterOpenType summonType
            , bool isMulti, bool isFree)
    {
        string summonKind = string.Empty;
        int usingMoney = 0;
        int availableMoney = 0;
        int newCharacterCount = 0;
        {
            UserDB userDB = UserDB.instance;
            GameDB gameDB = GameDB.instance;

            switch (summonType)
            {
            case RandomChacacterOpenType.Summon:
                summonKind = "SummonStone";
                availableMoney = userDB.stone;
                if (isMulti)
                {
                    usingMoney = gameDB.GetBalanceSettingValue(
                            "randomcharacter_summonstone_multi");
                    newCharacterCount = gameDB.GetBalanceSettingValue(
                            "randomcharacter_summonstone_multi_count") + 1;
                }
                else
                {
                    usingMoney = gameDB.GetBalanceSettingValue(
                            "randomcharacter_summonstone_1");
                    newCharacterCount = 1;
                }
                break;
            case RandomChacacterOpenType.Crystal:
                summonKind = "Crystal";
                availableMoney = userDB.crystal;
                if (isMulti)
                {
                    usingMoney = gameDB.GetBalanceSettingValue(
                            "randomcharacter_crystal_multi");
                    newCharacterCount = gameDB.GetBalanceSettingValue(
                            "randomcharacter_crystal_multi_count") + 1;
                }
                else
                {
                    usingMoney = gameDB.GetBalanceSettingValue(
                            "randomcharacter_crystal_1");
                    newCharacterCount = 1;
                }
                break;
            }
        }

        // Free draws skip the currency check. For a crystal shortfall, CommonTools.CheckMoney is
        // called and an error is logged if it now finds enough crystal; a stone shortfall shows a
        // message box. In both cases the draw is refused.
        if (!isFree && availableMoney < usingMoney)
        {
            if (summonType == RandomChacacterOpenType.Crystal)
            {
                bool flag = CommonTools.CheckMoney(MoneyType.Crystal, usingMoney);
                if (flag == true)
                {
                    CommonTools.LogError("검사할때는 모자랐는데 지금와서 돈이 있다니요..?");
                }
            }
            else
            {
                var message = Localization.instance.Get("MAGICCIRCLESLOT_STONE")
                        + Localization.instance.Get("MAGICCIRCLESLOT_MSG03");
                CommonTools.MessageBox(message, UIPopupType.OK, null, null, null, false);
            }
            return false;
        }

        // Example: a maximum of 100, with 95 owned and 11 incoming, gives 106, which is more than
        // 100, so the full-inventory message is shown and nothing is sent.
        if (UserDB.instance.GetCharacterInvenMaxCount()
                < UserDB.instance.userOwnedCharacterCount + newCharacterCount)
        {
            CommonTools.MessageBoxFullCharacter(Localization.instance.Get("HELPERCLASS_MSG17"));
            return false;
        }
    
        StartCoroutine(NetworkManager.instance.RequestNewCharacter(
                    summonKind, isMulti, isFree
                    , _OnOpenCharacterinfo));

        return true;
    }

    /// <summary>
    /// On error the navigation menu is unlocked and nothing else changes. An unrecognised
    /// SUMMON_TYPE leaves both currencies as they are, and the acquire type stays at Stone.
    /// </summary>
    void _OnOpenCharacterinfo(Dictionary<string, object> result, string error)
    {
        if (string.IsNullOrEmpty(error) == false)
        {
            NavigationMenuManager.inst.LockNavigationMenu(false);
            return;
        }

        // 남은 소환 재화 갱신
        string type = System.Convert.ToString(result["SUMMON_TYPE"]);
        int remainSummonPoint = System.Convert.ToInt32(result["REMAIN_SUMMON_POINT"]);
        OpenCharacterResultScene.CharacterAcquireType acquireType =
                OpenCharacterResultScene.CharacterAcquireType.Stone;
        if (type == "Crystal")
        {
            UserDB.instance.crystal = remainSummonPoint;
            acquireType = OpenCharacterResultScene.CharacterAcquireType.Crystal;
        }
        else if (type == "SummonStone")
        {
            UserDB.instance.stone = remainSummonPoint;
            acquireType = OpenCharacterResultScene.CharacterAcquireType.Stone;
        }

        // CHARACTERS를 UserDB에 추가
        List<object> list = result["CHARACTERS"] as List<object>;
        List<long> characterSrls = new List<long>();
        // Each character is added to UserDB with the first two extra skill ids from the game data,
        // a third slot of 0 and all skill levels at zero. If a character id is unknown, an error
        // box is shown and the method returns; characters added before it stay in UserDB, and the
        // result scene never opens.
        foreach (object obj in list)
        {
            Dictionary<string, object> dic = obj as Dictionary<string, object>;

            long srl          = System.Convert.ToInt64(dic["CHARACTER_SRL"]);
            int id            = System.Convert.ToInt32(dic["CHARACTER_ID"]);
            int grade         = System.Convert.ToInt32(dic["STRENGTH_GRADE"]);
            int exp           = System.Convert.ToInt32(dic["EXP"]);

            GameDB.CharacterInfo gdbInfo = GameDB.instance.GetCharacterInfo(id);
            if (gdbInfo == null)
            {
                CommonTools.MessageBox(Localization.instance.Get("GAMEERR_121")
                        , UIPopupType.OK, null, null, null, false);

                // 진행불가능한 에러로 프로세스를 종료합니다.
                NavigationMenuManager.inst.LockNavigationMenu(false);
                return;
            }
            int[] addSkill      = new int[]{ gdbInfo.add_character_skill_id[0]
                                     , gdbInfo.add_character_skill_id[1]
                                     , 0 };
            int[] skillLevel    = new int[3];

            UserDB.UserOwnedCharacter info
                    = new UserDB.UserOwnedCharacter(srl, id, grade
                    , exp, addSkill, skillLevel, false, 0, false);
            UserDB.instance.AddUserOwnedCharacter(info, true);

            characterSrls.Add(srl);
        }

        // For each newly obtained serial that matches an owned character of grade 3 or more, an
        // event is sent to the external SDK with that character's id and grade.
        List<long> firstOnesRewardUserCharacterSrls = null;
        if (result.ContainsKey("NEW_GET_CHARACTER_SRLS"))
        {
            List<object> srls = result["NEW_GET_CHARACTER_SRLS"]
                as List<object>;
            if (srls != null && srls.Count > 0)
            {
                firstOnesRewardUserCharacterSrls = new List<long>(srls.Count);
                for(int i=0; i<srls.Count; ++i)
                {
                    long userCharSrl = System.Convert.ToInt64(srls[i]);
                    try
                    {
                        firstOnesRewardUserCharacterSrls.Add(userCharSrl);
                    }
                    catch (System.Exception e)
                    {
                        CommonTools.LogError(e.Message);
                    }

                    var user = UserDB.instance.GetUserOwnedCharacter(userCharSrl);
                    // 3성 이상일때 갓겟캐릭터 전송
                    if (user != null && user.grade >= 3)
                    {
                        MonoSingleton<ExternalSDKManager>.UniqueInstance.sendGetcharacter(user.characterID, user.grade);
                    }
                }
            }
        }

        // Only the presence of the key matters; its value is never read.
        if (result.ContainsKey("FIRST_GACHA"))
        {
            // 무과금 유저 첫 뽑기 완료
            MonoSingleton<ExternalSDKManager>.UniqueInstance.sendAppsFlyerEvent("FIRST_FREE_GACHA", "COUNT", 1L);
        }

        // 데일리퀘스트 완료상태 체크
        if (result.ContainsKey("DAILY_QUEST"))
        {
            Dictionary<string, object> dic = result["DAILY_QUEST"]
                    as Dictionary<string, object>;
            NetworkCommonHandler.instance.OnDailyQuestComplete(dic);
        }

        // The result scene is set up and opened only when at least one character was added.
        if (characterSrls.Count > 0)
        {
            SetResultInfo(characterSrls, acquireType, firstOnesRewardUserCharacterSrls);

            OpenCharacter();
        }
    }

    // 뽑기를 하려할 때.
    public void OnStartOpenCharacter(SummonStone stone)
    {
        // Called from SummonStone.OpeningEffect. It hides the background, the bottom anchor and
        // the event marker for the current openType, then starts the same open sequence as a
        // server-driven draw.
        if (objBgPanel.activeSelf)
            objBgPanel.SetActive(false);

        if (objAnchorBottom.activeSelf)
            objAnchorBottom.SetActive(false);

        if (openType == RandomChacacterOpenType.Crystal)
        {
            if (crystalEvent.activeSelf)
                crystalEvent.SetActive(false);
        }
        else
        {
            if (summonEvent.activeSelf)
                summonEvent.SetActive(false);
        }

        OpenCharacter();
    }
}
