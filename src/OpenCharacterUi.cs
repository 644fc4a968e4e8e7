/*
 * Drives a summon panel with a single-summon and a multi-summon button. Show reads a dictionary of
 * costs, counts, grade range and optional free-summon availability, fills the labels and grade
 * stars, and puts the single button in one of three states: paid only, free now, or paid with a
 * countdown to the next free summon. The countdown runs as a coroutine held in freeCooltime, which
 * Show stops before rebuilding. While the countdown runs, it enables buttons once the balance
 * covers their cost, and when it ends it switches the single button to free. Clicks go to
 * clickDelegate, and a true return disables both colliders.
 */
using System;

using System.Collections;

using System.Collections.Generic;

using UnityEngine;



public class OpenCharacterUi : MonoBehaviour
{
    /// <summary>
    /// Groups the widgets of one summon button so the active property can restyle them together.
    /// </summary>
    [Serializable]

    public class Button
    {
        public UIPanel panel;

        public UILabel label;

        public UITweener[] tweenS;

        public UISprite baseCircle;

        public UILabel paidCost;

        public Collider collider;

        public UISprite bg;



        /// <summary>
        /// Starts false, but the widgets keep their scene look until active is first assigned.
        /// </summary>
        bool _active = false;

        public bool active

        {
            get

            {
                return _active;
            }



            // The full style is applied on every assignment, even an unchanged one, so assigning
            // true again replays the tweens from the start.
            set

            {
                _active = value;

                if (value)

                {
                    panel.alpha = 1f;

                    paidCost.color = new Color32(255, 255, 255, 255);

                    label.color = new Color32(255, 245, 215, 255);

                    baseCircle.alpha = 1f;

                    

                    // Each tween is reset before Play(true) so it restarts from its first frame
                    // instead of resuming.
                    for (int i = 0; i < tweenS.Length; ++i)

                    {
                        tweenS[i].Reset();



                        tweenS[i].Play(true);
                    }



                    collider.enabled = true;

                    bg.spriteName = "RandomCharacter_MagicCircle0_Small_On";
                }

                else

                {
                    // The inactive look dims the button and disables its collider so it cannot be
                    // clicked.
                    Color32 lockColor = new Color32(200, 200, 200, 200);

                    panel.alpha = 0.7f;

                    paidCost.color = lockColor;

                    label.color = lockColor;

                    baseCircle.alpha = 0.6f;

                    for (int i = 0; i < tweenS.Length; ++i)

                    {
                        // Reset and then disable leaves each tween stopped at its start pose.
                        tweenS[i].Reset();

                        tweenS[i].enabled = false;
                    }

                    collider.enabled = false;

                    bg.spriteName = "RandomCharacter_MagicCircle0_Small_Off";
                }
            }
        }
    }



    /// <summary>
    /// Adds two alternative sub-views for the single button: freeRoot while a free summon is ready,
    /// and paidRoot for a paid summon, whose NextFree child holds the countdown.
    /// </summary>
    [Serializable]

    public class SingleButton : Button

    {
        public GameObject freeRoot;

        public UILabel freeDesc;

        public UILabel freeAvailable;



        public GameObject paidRoot;

        public UILabel paidNextFreeCoolTime;

        public UILabel paidNextFreeDesc;
    }



    [SerializeField]

    SingleButton singleButton;



    [SerializeField]

    Button multiButton;



    [SerializeField]

    Transform[] classStars;



    [SerializeField]

    float classStarWidth;



    [SerializeField]

    UILabel title;



    [SerializeField]

    UILabel desc;



    /// <summary>
    /// Handle of the running countdown coroutine, or null, so Show can stop it; the coroutine
    /// clears it when it finishes.
    /// </summary>
    IEnumerator freeCooltime = null;



    /// <summary>
    /// Receives whether the multi button was clicked and whether the single button's free view is
    /// showing; a true return locks both buttons.
    /// </summary>
    public Func<bool, bool, bool> clickDelegate;



    /// <summary>
    /// Daily free capacity from the last Show; the countdown reuses it when the wait ends.
    /// </summary>
    long availableCapacity = 0;



    /// <summary>
    /// Chooses whether the countdown checks costs against the crystal or the stone balance.
    /// </summary>
    bool isCrystal;

    long singleCost;

    long multiCost;

    /// <summary>
    /// current is the player's balance, compared against each cost. The (long) casts need boxed
    /// longs, and a missing key or wrong type throws into the catch below, leaving the panel partly
    /// filled.
    /// </summary>
    public void Show(object aInfo, int current, string titleText)

    {
        // Stops a countdown left from an earlier Show so two coroutines never write the same
        // widgets.
        if (freeCooltime != null)

        {
            StopCoroutine(freeCooltime);

            freeCooltime = null;
        }



        title.text = titleText;



        // A null or non-dictionary info updates only the title and leaves the buttons as they
        // were.
        Dictionary<string, object> info = aInfo as Dictionary<string, object>;

        if (info == null)

        {
            return;
        }

        try

        {
            isCrystal = gameObject.name.Contains("Crystal");

            desc.text = (string)info["desc"];

            string timesFormat = Localization.instance.Get("OPEN_CHARACTER_TIMES");



            singleCost = (long)info["singleCost"];

            multiCost = (long)info["multiCost"];



            singleButton.label.text = string.Format(timesFormat, 1);

            singleButton.paidCost.text = singleCost.ToString();



            multiButton.label.text = string.Format(timesFormat, (long)info["multiCount"]);

            multiButton.paidCost.text = multiCost.ToString();
            
            // The range becomes inclusive begin and exclusive end: gradeBegin 2 and gradeEnd 4
            // pass 2 and 5, which shows three stars.
            _ShowClassStars((long)info["gradeBegin"], (long)info["gradeEnd"] + 1);
            
            bool _notYetCrystalSummon = false;
            
            // A crystal panel whose unlock stage has no completion record is treated as having no
            // free summon.
            if (gameObject.name.Contains("Crystal"))

            {
                GameDB.UnlockMenuInfo crystalCharCacheSummonInfo = GameDB.instance.GetUnlockInfoByContentsCode("SummonCrystal");
                
                if (crystalCharCacheSummonInfo != null
                    && crystalCharCacheSummonInfo.pve_base_id > 0
                    && UserDB.instance.GetPvECompletionInfo(crystalCharCacheSummonInfo.pve_base_id) == null)
                {
                    _notYetCrystalSummon = true; // 클리어기록이 없음
                }
            }

            Dictionary<string, object> availableInfo = null;

            long availableCount = 0;

            availableCapacity = 0;

            // With no available entry, count and capacity stay 0 and the single button is paid
            // only.
            if (info.ContainsKey("available"))

            {
                availableInfo = info["available"] as Dictionary<string, object>;

                availableCount = (long)availableInfo["availableCount"];

                availableCapacity = (long)availableInfo["dailyCapacity"];
            }



            bool availableIsInfo = availableInfo != null;

            bool freeSummon = availableIsInfo && (bool)availableInfo["ready"];



            singleButton.freeDesc.text = Localization.instance.Get("OPEN_CHARACTER_FREE_DESC");

            singleButton.freeAvailable.text = string.Format(Localization.instance.Get("OPEN_CHARACTER_FREE_AVAILABLE"), availableCount, availableCapacity);



            // Paid only when there is no availability info or crystal summon is still locked, free
            // when ready, otherwise paid with a countdown.
            if (!availableIsInfo || _notYetCrystalSummon)

            {
                singleButton.active = current >= singleCost;

                singleButton.freeRoot.SetActive(false);

                singleButton.paidRoot.SetActive(true);



                // The countdown display is hidden because no free summon is pending.
                GameObject paidNextFreeRoot = singleButton.paidRoot.transform.FindChild("NextFree").gameObject;

                paidNextFreeRoot.SetActive(false);
            }

            else if (freeSummon)

            {
                // A ready free summon enables the button whatever the balance.
                singleButton.active = true;

                singleButton.freeRoot.SetActive(true);

                singleButton.paidRoot.SetActive(false);
            }

            else

            {
                singleButton.freeRoot.SetActive(false);



                singleButton.paidNextFreeDesc.text = string.Format(Localization.instance.Get("OPEN_CHARACTER_NEXT_FREE_AVAILABLE"), availableCount, availableCapacity);



                // The single button is restyled in every branch; here it follows the balance.
                singleButton.active = current >= singleCost;



                singleButton.paidRoot.SetActive(true);



                GameObject paidNextFreeRoot = singleButton.paidRoot.transform.FindChild("NextFree").gameObject;

                paidNextFreeRoot.SetActive(true);



                // availableTime must be text DateTime.Parse accepts; it is compared against local
                // time.
                string availableTime = (string)(availableInfo["availableTime"]);

                _StartCoolTime(availableTime);
            }



            // The multi button has no free path and follows the balance only.
            multiButton.active = current >= multiCost;
        }

        catch (Exception e)

        {
            CommonTools.LogError(e.ToString(), this);
        }
    }



    void _StartCoolTime(string nextAvailableTime)

    {
        freeCooltime = _ShowCoolTime(nextAvailableTime);

        StartCoroutine(freeCooltime);
    }



    /// <summary>
    /// Updates once a second until nextAvailableDate passes. Each pass re-checks only disabled
    /// buttons against the live balance, so a button turns on once enough currency arrives but is
    /// never turned off here.
    /// </summary>
    IEnumerator _ShowCoolTime(string nextAvailableTime)

    {
        DateTime nextAvailableDate = DateTime.Parse(nextAvailableTime);



        for (; ;)

        {
            // 타임어택 도중 잼 부족으로 소환을 할 수 없다면 잼 소지 상태에 따라서 재 갱신

            if (singleButton.active == false)

            {
                if (isCrystal == true)

                {
                    singleButton.active = UserDB.instance.crystal >= singleCost;
                }

                else

                {
                    singleButton.active = UserDB.instance.stone >= singleCost;
                }
            }



            if (multiButton.active == false)

            {
                if (isCrystal == true)

                {
                    multiButton.active = UserDB.instance.crystal >= multiCost;
                }

                else

                {
                    multiButton.active = UserDB.instance.stone >= multiCost;
                }
            }



            // Recomputed from DateTime.Now on each pass, so the display tracks the clock even if a
            // wait runs long.
            TimeSpan remainTime = nextAvailableDate - DateTime.Now;

            int totalHours = (int)remainTime.TotalHours;



            if (remainTime.Ticks <= 0)

            {
                break;
            }



            // Under one hour the hours field is dropped: 5400 s left shows " 1:30:00", while 125 s
            // shows "    2:05", both eight characters wide.
            string timeFormat = totalHours <= 0 ? "   {1,2}:{2:00}" : "{0,2}:{1:00}:{2:00}";

            string timeText = string.Format(timeFormat, totalHours, remainTime.Minutes, remainTime.Seconds);



            singleButton.paidNextFreeCoolTime.text = timeText;



            yield return new WaitForSeconds(1f);
        }



        // When the wait ends the free summons count as fully restored, so capacity fills both
        // values.
        singleButton.freeAvailable.text = string.Format(Localization.instance.Get("OPEN_CHARACTER_FREE_AVAILABLE"), availableCapacity, availableCapacity);



        // The single button becomes clickable for the free summon whatever the balance.
        if (singleButton.active == false)

        {
            if (isCrystal == true)

            {
                singleButton.active = true;
            }

            else

            {
                singleButton.active = true;
            }
        }



        singleButton.freeRoot.SetActive(true);

        singleButton.paidRoot.SetActive(false);



        // Cleared so a later Show does not try to stop a finished coroutine.
        freeCooltime = null;
    }



    /// <summary>
    /// Positions the stars for grades begin to end-1 in a row at most 300 units wide, and hides
    /// every star outside that range. Both bounds are made zero-based first.
    /// </summary>
    void _ShowClassStars(long begin, long end)

    {
        begin--;

        end--;



        long gap = end - begin;



        float imageWidth = classStarWidth;

        float step = 15f;

        float totalWidth = 300f;



        // Row width is gap star widths plus gap-1 spacings: three stars of width 40 need 120 +
        // 2*15 = 150.
        float sumWidth = gap * imageWidth;

        float sumGap = sumWidth + (gap - 1) * step;



        // Past 300 the row is clamped and the spacing shrinks, going negative if the stars alone
        // exceed 300, so they overlap instead of widening the row.
        if (sumGap > (totalWidth - float.Epsilon))

        {
            sumGap = totalWidth;

            step = (sumGap - sumWidth) / (gap - 1);
        }



        float stride = imageWidth + step;



        long i = 0;

        // Positions run from -sumGap/2 to sumGap/2 - imageWidth around the parent origin.
        float x = -sumGap * 0.5f;



        for (i = 0; i < begin; ++i)

        {
            classStars[i].gameObject.SetActive(false);
        }



        for (i = begin; i < end; ++i)

        {
            classStars[i].localPosition = new Vector3(x, 0, 0);

            classStars[i].gameObject.SetActive(true);



            x += stride;
        }



        for (i = end; i < classStars.Length; ++i)

        {
            classStars[i].gameObject.SetActive(false);
        }



    }
    
    void _OnClickMulti()

    {
        if (clickDelegate == null)

        {
            return;
        }



        // A true return disables both colliders; they stay off until active is assigned again.
        if (clickDelegate(true, false))

        {
            LockButtonClick();
        }
    }



    void _OnClickSingle()

    {
        if (clickDelegate == null)

        {
            return;
        }



        // The free flag comes from the view currently shown, which the countdown may have switched
        // since Show.
        if (clickDelegate(false, singleButton.freeRoot.activeSelf))

        {
            LockButtonClick();
        }
    }



    /// <summary>
    /// Only the colliders are disabled, so both buttons keep their active look.
    /// </summary>
    void LockButtonClick()

    {
        multiButton.collider.enabled = false;

        singleButton.collider.enabled = false;
    }
}
