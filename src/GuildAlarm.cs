/*
 * Shows or hides an alarm icon by checking, once a second, whether a mercenary can be arranged or
 * collected, as chosen by alarmType. The coroutine started in OnEnable loops without end, and
 * checks run only while the parent has no locked MenuLock. Arrange checks look at the count of
 * arranged mercenaries and owned characters. Recovery checks compare each arranged mercenary's
 * registration time with the mercenaryrentals_max_time balance setting.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GuildAlarm : MonoBehaviour {

    
    public enum AlarmType
    {
        None,
        ArrangeMercenary_0,
        ArrangeMercenary_1,
        RecoveryMercenary_0,
        RecoveryMercenary_1,
        All
    }
    public AlarmType alarmType = AlarmType.None;
    public GameObject alarmIcon = null;

    /// <summary>
    /// True when the parent has no MenuLock or its lock is off.
    /// </summary>
    private bool isMenuEnabled
    {
        get
        {
            MenuLock menuLock = this.transform.parent.GetComponent<MenuLock>();
            return menuLock == null || !menuLock.IsLock();
        }
    }

    void OnEnable()
    {
        StartCoroutine(CheckAlarm());
    }

    IEnumerator CheckAlarm()
    {
        // Declared outside the loop, so while the menu is locked the icon keeps its last state,
        // and with None it stays hidden.
        bool isAvailable = false;
        while (true)
        {

            if (isMenuEnabled)
            {
                switch (alarmType)
                {
                    case AlarmType.ArrangeMercenary_0:
                        {
                            isAvailable = CheckArrangeMercenary(0);
                        }
                        break;
                    case AlarmType.ArrangeMercenary_1:
                        {
                            isAvailable = CheckArrangeMercenary(1);
                        }
                        break;
                    case AlarmType.RecoveryMercenary_0:
                        {
                            isAvailable = CheckRecoveryMercenary(0);
                        }
                        break;
                    case AlarmType.RecoveryMercenary_1:
                        {
                            isAvailable = CheckRecoveryMercenary(1);
                        }
                        break;
                    case AlarmType.All:
                        {
                            // Short-circuits: the recovery check runs only when no arrangement is
                            // possible.
                            isAvailable = CheckArrangeMercenary() || CheckRecoveryMercenary();
                        }
                        break;
                }
            }
            alarmIcon.SetActive(isAvailable);

            yield return new WaitForSeconds(1f);

            
        }
    }

    private bool CheckArrangeMercenary(int slot = -1)
    {
        if (slot < 0)
        { // 슬롯 정보가 없다면 빈슬롯 모두 체크
            // Available when fewer than two mercenaries are arranged and the user owns at least
            // one character.
            if (UserDB.instance.guildArrangedMecenary.Count < 2
                && UserDB.instance.GetAllUserOwnedCharacters().Count > 0)
            {
                return true;
            }
        }
        else
        {
            if (UserDB.instance.guildArrangedMecenary.Count < 2
                && UserDB.instance.GetAllUserOwnedCharacters().Count > 0)
            {
                return true;
            }
        }
        return false;
    }

    private bool CheckRecoveryMercenary(int slot = -1)
    {
        // 슬롯정보로 알람을 체크할 경우 해당슬롯에 용병이 등록되어 있지 않은 경우 false
        int collectTime = GameDB.instance.GetBalanceSettingValue("mercenaryrentals_max_time");
        // Example: a setting of 120 gives 7200 seconds, so a mercenary registered 2 hours and 1
        // minute ago (7260 s) is collectable, while one at exactly 7200 s is not.
        int collectableTime = collectTime * 60; // 초단위
        int focusedSlot = 0;
        foreach (Guild.ArrangedMercenaryInfo iter in UserDB.instance.guildArrangedMecenary)
        {
            DateTime arrangeTime = DateTime.Parse(iter.regDate);
            TimeSpan span = DateTime.Now - arrangeTime;
            // With no slot, any collectable mercenary triggers the alarm; with a slot, only the
            // entry at that list position counts, tracked by focusedSlot.
            if (slot < 0)
            {
                if (span.TotalSeconds > collectableTime)
                {
                    return true;
                }
            }
            else
            {
                if (focusedSlot == slot && span.TotalSeconds > collectableTime)
                {
                    return true;
                }
            }
            ++focusedSlot;
        }
        return false;
    }


}
