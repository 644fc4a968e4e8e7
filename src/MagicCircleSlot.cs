/*
 * Represents one summoning slot on the magic circle and runs a paid summon from click to reveal. A
 * click handler checks the shared summoning flag and the player's balance, CheckValid docks the
 * summon stone and lights the circle, and then the navigation menu is locked and a character
 * request is sent. OnGetNewCharacterResult writes the remaining currency and the new characters
 * into UserDB, passes their serials to RandomCharacterMgr and tweens the stone onto the slot.
 * OnFinishedMoveSlot then plays the opening effect and unlocks the menu. The summoning and skip
 * flags are static, so all slots share them, and Awake resets both.
 */
using UnityEngine;
using System.Collections.Generic;

public class MagicCircleSlot : MonoBehaviour
{
    /// <summary>
    /// Number of characters this slot grants. It feeds the inventory check in CanDocking, the count
    /// label, and the multi-summon flag sent to the server, which is true when the count is above
    /// 1.
    /// </summary>
    public int openCharacterCount = 0;
    public GameObject objMgr;
    public CircleType circleType = CircleType.Init;

    /// <summary>
    /// Last seen inventory capacity. Update compares against it and refreshes the slot's enabled
    /// look when the capacity changes.
    /// </summary>
    private int currentInvenMaxCount;
    /// <summary>
    /// Cost in stones or crystals. Awake overwrites it from balance settings for every type except
    /// Init, which keeps the Inspector value.
    /// </summary>
    public int numNeedStone = 1;

    private RandomCharacterMgr mgr;

    private UILabel labelCount;
    private UILabel labelNeedStone;
    private UISprite spriteBg;

    public SummonStone summonStone;
    /// <summary>
    /// Shared by every slot. It is true from StartOpenUI until the stone finishes moving, which
    /// blocks all click handlers and enables the tap-to-skip in Update.
    /// </summary>
    private static bool summoning = false;
    private static bool skip = false;

    public enum DockingError
    {
        Ok,
        StoneNotEnough,
        InvenNotEnough
    }

    public enum CircleType
    {
        Init = 0,

        SummonStone_1 = 1,
        SummonStone_5 = 2,
        Crystal_1 = 3,
        Crystal_5 = 4
    }

    private void Awake()
    {
        // Must run before the labels are filled, so that the cost label shows the balance value
        // rather than the Inspector default.
        UpdateNeedCount();

        labelCount = transform.Find("LabelCount").GetComponent<UILabel>();
        labelNeedStone = transform.Find("LabelNeedStone").GetComponent<UILabel>();
        spriteBg = GetComponentInChildren<UISprite>();

        labelCount.text = string.Format(Localization.instance.Get("MAGICCIRCLESLOT_MSG01"), openCharacterCount);
        labelNeedStone.text = string.Format(Localization.instance.Get("MAGICCIRCLESLOT_MSG02"), numNeedStone);

        summonStone.SetVisible(0f);
        summoning = false;
        skip = false;

        currentInvenMaxCount = UserDB.instance.GetCharacterInvenMaxCount();
    }

    private void Start()
    {
        mgr = objMgr.GetComponent<RandomCharacterMgr>();

        // Sets the initial enabled or dimmed look from the current balance and inventory space.
        CheckDocking();
    }

    private void UpdateNeedCount()
    {
        switch (circleType)
        {
            case CircleType.SummonStone_1:
                numNeedStone = GameDB.instance.GetBalanceSettingValue("randomcharacter_summonstone_1");
                break;
            case CircleType.SummonStone_5:
                numNeedStone = GameDB.instance.GetBalanceSettingValue("randomcharacter_summonstone_multi");
                break;
            case CircleType.Crystal_1:
                numNeedStone = GameDB.instance.GetBalanceSettingValue("randomcharacter_crystal_1");
                break;
            case CircleType.Crystal_5:
                numNeedStone = GameDB.instance.GetBalanceSettingValue("randomcharacter_crystal_multi");
                break;
        }
    }

    /// <summary>
    /// 해당 슬롯에 도킹 가능한지 검사한다.
    /// </summary>
    private bool CheckValid()
    {
        // Only the Ok case docks the stone and lights the circle. Each failure shows its own popup
        // and returns false.
        DockingError error = CanDocking();

        switch (error)
        {
            case DockingError.Ok:
                {
                    summonStone.OnClickSlot(this);
                    CircleOn();
                    return true;
                }
            case DockingError.StoneNotEnough:
                {
                    string text = GetSummonStoneName()+ Localization.instance.Get("MAGICCIRCLESLOT_MSG03");
                    CommonTools.MessageBox(text, UIPopupType.OK, null, null, null);
                    break;
                }
            case DockingError.InvenNotEnough:
                {
                    CommonTools.MessageBoxFullCharacter(Localization.instance.Get("HELPERCLASS_MSG17"));
                    break;
                }
        }

        return false;
    }

    private void CircleEnable(bool flag)
    {
        // A slot that cannot dock is drawn with its Off sprite and its labels at 70% alpha.
        if (flag == false)
        {
            CircleOff();
            labelCount.alpha = 0.7f;
            labelNeedStone.alpha = 0.7f;
        }
        else
        {
            CircleOn();
            labelCount.alpha = 1f;
            labelNeedStone.alpha = 1f;
        }
    }

    public void CircleOn()
    {
        if (summonStone == null)
            return;

        // The sprite set follows the tag of the summon stone's contact point; any other tag leaves
        // the sprite as it is.
        if (summonStone.contactPoint.tag == "SummonStone")
            spriteBg.spriteName = "RandomCharacter_MagicCircle0_Small_On";
        else if (summonStone.contactPoint.tag == "Crystal")
            spriteBg.spriteName = "RandomCharacter_MagicCircle1_Small_On";
    }
    public void CircleOff()
    {
        if (summonStone == null)
            return;

        if (summonStone.contactPoint.tag == "SummonStone")
            spriteBg.spriteName = "RandomCharacter_MagicCircle0_Small_Off";
        else if (summonStone.contactPoint.tag == "Crystal")
            spriteBg.spriteName = "RandomCharacter_MagicCircle1_Small_Off";
    }

    /// <summary>
    /// SummonStoneSlot OR CrystalSlot
    /// </summary>
    public string SlotType()
    {
        // The slot's GameObject tag decides which currency it spends.
        return tag;
    }

    public string GetSummonStoneName()
    {
        // Any tag other than SummonStoneSlot is treated as a crystal slot.
        if (SlotType().Equals("SummonStoneSlot"))
        {
            return Localization.instance.Get("MAGICCIRCLESLOT_STONE");
        }
        else
        {
            return Localization.instance.Get("MAGICCIRCLESLOT_CRISTAL");
        }
    }

    
    public int GetNumMySummonStone()
    {
        // Without a UserDB instance, a fixed count of 50 is returned instead of a real balance.
        if (UserDB.instance == null)
        {
            return 50;
        }

        if (SlotType().Equals("SummonStoneSlot"))
        {
            return UserDB.instance.stone;
        }
        else
        {
            return UserDB.instance.crystal;
        }
    }

    public DockingError CanDocking()
    {
        // Currency is checked before inventory, so a player short on both gets the currency
        // message.
        if (GetNumMySummonStone() < numNeedStone)
        {
            return DockingError.StoneNotEnough;
        }

        // Example: 98 owned plus 5 granted is 103, which is above a capacity of 100, so the slot
        // is refused. With 95 owned the total reaches exactly 100 and passes. This check is
        // skipped when UserDB has no instance.
        if (UserDB.instance &&
            UserDB.instance.userOwnedCharacterCount + openCharacterCount > UserDB.instance.GetCharacterInvenMaxCount())
        {
            return DockingError.InvenNotEnough;
        }

        return DockingError.Ok;
    }


    #region 기존 릴리즈 : 크리스탈 소환 연결 코드
    // <summary>
    // 크리스탈 1회 뿌리기
    // </summary>
    private void OnClickCrystalSlot01()
    {
        if (summoning == true)
        {
            return;
        }

        int num = GameDB.instance.GetBalanceSettingValue("randomcharacter_crystal_1");

        // CheckMoney runs before CheckValid, so a crystal shortfall returns here before
        // CheckValid's own message is reached.
        if (!CommonTools.CheckMoney(MoneyType.Crystal, num))
        {
            return;
        }

        if (CheckValid() == false)
        {
            return;
        }

        // The menu stays locked until OnFinishedMoveSlot runs, or until the result handler returns
        // early.
        NavigationMenuManager.inst.LockNavigationMenu(true);
        mgr.openType = RandomChacacterOpenType.Crystal;

        // The second argument asks for a multi summon whenever the slot grants more than one
        // character.
        StartCoroutine(NetworkManager.instance.RequestNewCharacter(summonStone.SummonStoneType(), openCharacterCount > 1,
            false, OnGetNewCharacterResult));
    }

    private void StartOpenUI()
    {
        summonStone.SetVisible(1f);
        TweenPosition tw = summonStone.gameObject.GetComponent<TweenPosition>();

        tw.from = summonStone.transform.localPosition;
        tw.to = transform.localPosition;

        // When the tween ends, NGUI calls OnFinishedMoveSlot on this object by name, so renaming
        // that method breaks the chain.
        tw.eventReceiver = gameObject;
        tw.callWhenFinished = "OnFinishedMoveSlot";
        tw.enabled = true;

        tw.Play(true);

        summonStone.SmallSize();
        summoning = true;
    }

    private void OnGetNewCharacterResult(Dictionary<string, object> result, string error)
    {
        // On a request error only the menu is unlocked. Summoning stays false, so the slot can be
        // clicked again.
        if (!string.IsNullOrEmpty(error))
        {
            NavigationMenuManager.inst.LockNavigationMenu(false);
            return;
        }

        OpenRecInstance.instance.AutoStartRecording();

        string summonType = System.Convert.ToString(result["SUMMON_TYPE"]);
        int remainSummonPoint = System.Convert.ToInt32(result["REMAIN_SUMMON_POINT"]);

        // SUMMON_TYPE picks which balance the remaining amount replaces; any other value leaves
        // both balances unchanged.
        if (summonType == "Crystal")
        {
            UserDB.instance.crystal = remainSummonPoint;
        }
        else if (summonType == "SummonStone")
        {
            UserDB.instance.stone = remainSummonPoint;
        }

        List<object> characters = result["CHARACTERS"] as List<object>;

        List<long> userOwnedCharacterSrlList = new List<long>();

        foreach (object c in characters)
        {
            Dictionary<string, object> character = c as Dictionary<string, object>;

            long userOwnedCharacterSrl = System.Convert.ToInt64(character["CHARACTER_SRL"]);
            int characterID = System.Convert.ToInt32(character["CHARACTER_ID"]);
            int grade = System.Convert.ToInt32(character["STRENGTH_GRADE"]);
            int exp = System.Convert.ToInt32(character["EXP"]);

            GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(characterID);
            // An unknown character ID shows an error, unlocks the menu and stops. Characters added
            // in earlier iterations remain in UserDB, and no reveal is started.
            if (characterInfo == null)
            {
                CommonTools.MessageBox(Localization.instance.Get("GAMEERR_121"), UIPopupType.OK, null, null, null);
                NavigationMenuManager.inst.LockNavigationMenu(false);
                return;
            }

            // New characters start with the first two skills from their character info active and
            // the third slot empty; no skills are equipped.
            int[] activeSkills = new int[3] { characterInfo.add_character_skill_id[0], characterInfo.add_character_skill_id[1], 0 };
            int[] equippedSkills = new int[3];

            UserDB.UserOwnedCharacter userOwnedCharacter = new UserDB.UserOwnedCharacter(userOwnedCharacterSrl, characterID, grade, exp, activeSkills, equippedSkills, false, 0, false);
            UserDB.instance.AddUserOwnedCharacter(userOwnedCharacter);

            userOwnedCharacterSrlList.Add(userOwnedCharacterSrl);
        }

        // The reveal starts only when at least one character was returned.
        if (userOwnedCharacterSrlList.Count > 0)
        {
            switch (circleType)
            {
                case CircleType.SummonStone_1:
                case CircleType.SummonStone_5:
                    mgr.SetResultInfo(userOwnedCharacterSrlList, OpenCharacterResultScene.CharacterAcquireType.Stone);
                    break;

                case CircleType.Crystal_1:
                case CircleType.Crystal_5:
                    mgr.SetResultInfo(userOwnedCharacterSrlList, OpenCharacterResultScene.CharacterAcquireType.Crystal);
                    break;

                // Init or any other type falls back to the stone acquire type and logs an error.
                default:
                    {
                        mgr.SetResultInfo(userOwnedCharacterSrlList, OpenCharacterResultScene.CharacterAcquireType.Stone);
                        CommonTools.LogError("Undefined circleType : " + circleType);
                    }
                    break;
            }

            StartOpenUI();
        }
    }

    /// <summary>
    /// 크리스탈 10회 뿌리기
    /// </summary>
    private void OnClickCrystalSlot10()
    {
        if (summoning == true)
        {
            return;
        }

        int num = GameDB.instance.GetBalanceSettingValue("randomcharacter_crystal_multi");

        if (!CommonTools.CheckMoney(MoneyType.Crystal, num))
        {
            return;
        }

        if (CheckValid() == false)
        {
            return;
        }

        NavigationMenuManager.inst.LockNavigationMenu(true);
        mgr.openType = RandomChacacterOpenType.Crystal;

        StartCoroutine(NetworkManager.instance.RequestNewCharacter(summonStone.SummonStoneType(), openCharacterCount > 1,
            false, OnGetNewCharacterResult));
    }
    #endregion

    /// <summary>
    /// 소환석 1회 뿌리기
    /// </summary>
    private void OnClickSummonSlot01()
    {
        if (summoning == true)
        {
            return;
        }

        int num = GameDB.instance.GetBalanceSettingValue("randomcharacter_summonstone_1");

        // A stone shortfall offers a yes/no popup whose cancel button is renamed to the friend
        // list, and OnPopupLackSummonStone handles the answer. A new summon stone prefab instance
        // is passed to the popup.
        if (UserDB.instance.stone < num)
        {
            GameObject originSummonStone = Instantiate(Resources.Load("Prefabs/Common/SummonStonePrefab")) as GameObject;

            UIPopup popup = CommonTools.MessageBox(Localization.instance.Get("MAGICCIRCLESLOT_NOCRISTAL"), UIPopupType.YN, OnPopupLackSummonStone, null, originSummonStone);
            popup.ChangeButtonName(UIPopupState.CANCEL, Localization.instance.Get("FRIEND_LIST"));
            return;
        }

        if (CheckValid() == false)
        {
            return;
        }

        NavigationMenuManager.inst.LockNavigationMenu(true);
        mgr.openType = RandomChacacterOpenType.Summon;

        StartCoroutine(NetworkManager.instance.RequestNewCharacter(summonStone.SummonStoneType(), openCharacterCount > 1,
            false, OnGetNewCharacterResult));
    }

    /// <summary>
    /// 소환석 10회 뿌리기
    /// </summary>
    private void OnClickSummonSlot10()
    {
        if (summoning == true)
        {
            return;
        }

        int num = GameDB.instance.GetBalanceSettingValue("randomcharacter_summonstone_multi");


        if (UserDB.instance.stone < num)
        {
            GameObject originSummonStone = Instantiate(Resources.Load("Prefabs/Common/SummonStonePrefab")) as GameObject;

            UIPopup popup = CommonTools.MessageBox(Localization.instance.Get("MAGICCIRCLESLOT_NOCRISTAL"), UIPopupType.YN, OnPopupLackSummonStone, null, originSummonStone);
            popup.ChangeButtonName(UIPopupState.CANCEL, Localization.instance.Get("FRIEND_LIST"));
            return;
        }

        if (CheckValid() == false)
        {
            return;
        }

        NavigationMenuManager.inst.LockNavigationMenu(true);
        mgr.openType = RandomChacacterOpenType.Summon;

        StartCoroutine(NetworkManager.instance.RequestNewCharacter(summonStone.SummonStoneType(), openCharacterCount > 1,
            false, OnGetNewCharacterResult));
    }

    private void OnPopupLackSummonStone(UIPopupState state)
    {
        if (state == UIPopupState.CANCEL)
        {
            // Only the renamed cancel button acts here; any other state does nothing.
            CommonTools.LoadLevel("Friend");
        }
    }


    private void OnFinishedMoveSlot()
    {
        // Clearing summoning re-enables every slot's click handlers and ends the window in which a
        // tap can skip.
        summonStone.OpeningEffect();
        summoning = false;
        NavigationMenuManager.inst.LockNavigationMenu(false);
    }

    /// <summary>
    /// 슬롯에 스톤이 들어갔을때 돌이 슬롯으로 들어가는 이펙트가 끝났을때 소환 이펙트가 시작된다.
    /// 시작된 이펙트를 터치시 생략하도록하는 코드.
    /// </summary>
    public void Update()
    {
        if (summoning && skip == false && Input.GetMouseButtonDown(0))
        {
            // skip is reset only in Awake, so at most one skip happens per load of the slots.
            skip = true;
            summonStone.SkipOpeningEffect();
        }

        // Polled every frame, so an inventory expansion re-enables a slot that was dimmed for lack
        // of space.
        if (currentInvenMaxCount != UserDB.instance.GetCharacterInvenMaxCount())
        {
            CheckDocking();
            currentInvenMaxCount = UserDB.instance.GetCharacterInvenMaxCount();
        }
    }

    public void CheckDocking()
    {
        if (CanDocking() != DockingError.Ok)
        {
            CircleEnable(false);
        }
        else
        {
            CircleEnable(true);
        }
    }
}
