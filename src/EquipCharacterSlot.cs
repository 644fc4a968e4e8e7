/*
 * One team slot in the weapon screen. SetSlotIdx fixes its index and locks the slot when the index
 * reaches the level's team cap, and SetCharacter then shows the character or an empty slot. A
 * click marks the slot selected, reports to the parent EquipCharacterList and resets the weapon
 * selection manager. Select and Release keep selectedFlag and the frame object in step.
 */
using UnityEngine;

public class EquipCharacterSlot : MonoBehaviour
{
    public UILabel lockReleaseLabel;

    public int slotIdx { get; private set; }
    public bool IsLock { get; private set; }

    public GameObject lockInfo;
    public GameObject selectFrame;

    public UnitDisplaySlot unitSlot;

    WeaponSelectManager selectManager;

    bool selectedFlag;

    public long characterSrl { get; private set; }

    UserDBAlarm userDBAlarm;

    void Awake()
    {
        userDBAlarm = gameObject.GetComponentInChildren<UserDBAlarm>();
    }

    /// <summary>
    /// Caches the scene object named WeaponSelectManager; the bool cast is Unity's existence test,
    /// so a destroyed cached manager triggers a new search.
    /// </summary>
    public WeaponSelectManager GetSelectManager()
    {
        if ((bool)selectManager)
            return selectManager;

        GameObject obj = GameObject.Find("WeaponSelectManager");
        if (obj != null)
        {
            selectManager = obj.GetComponent<WeaponSelectManager>();
            return selectManager;
        }

        return null;
    }

    EquipCharacterList GetSlotList()
    {
        return transform.parent.GetComponent<EquipCharacterList>();
    }

    void InitSlot(bool flag)
    {
        unitSlot.InitSlot(flag);
    }

    public void SetSlotIdx(int idx)
    {
        slotIdx = idx;

        // 유닛 수량
        int maxCharacterCount = GameDB.instance.GetUserLevelTable(UserDB.instance.level).maxTeamCharacter;

        // Example: with a team cap of 3, indices 0 to 2 are open and 3 or more are locked, with
        // the collider off so clicks no longer reach the slot.
        if (maxCharacterCount <= slotIdx)
        {
            IsLock = true;
            collider.enabled = false;

            InitSlot(false);
            lockInfo.SetActive(true);
            
            lockReleaseLabel.text = GameDB.instance.GetUnlockLevel(slotIdx).ToString();
        }
        else
        {
            InitSlot(true);
            IsLock = false;
        }
    }

    public void SetCharacter(long charSrl)
    {
        // The alarm is refreshed even for locked slots, but a locked slot keeps its previous
        // serial.
        UpdateAlarm(charSrl);
        if (IsLock)
            return;

        characterSrl = charSrl;

        // A negative serial shows an empty slot.
        if (charSrl < 0)
        {
            InitSlot(false);
            return;
        }
        else
        {
            InitSlot(true);
            unitSlot.SetCharacter(charSrl, UnitDisplaySlot.Option.Strength);
        }
    }

    public void UpdateAlarm(long charSrl)
    {
        UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(charSrl);
        
        if (userDBAlarm != null)
            userDBAlarm.UpdateAlarm(UserDBAlarm.AlarmType.WEAPON, character);
        
        if (GameObject.Find("Tab"))
        {
            UserDBAlarm[] alarms = GameObject.Find("Tab").GetComponentsInChildren<UserDBAlarm>();

            if (alarms != null)
                foreach (UserDBAlarm alarm in alarms)
                    alarm.resetAlarm(0);
        }
    }

    void OnClick()
    {
        if (characterSrl <= 0)
            return;

        if (!selectedFlag)
            Select();

        // selectedFlag is true by this point, so the list always performs its selection and
        // refresh.
        if(GetSlotList() != null)
            GetSlotList().SelectSlot(this, selectedFlag); 

		

		GetSelectManager().InitWeaponSlot();
	}
    
    public void Select()
    {
        selectedFlag = true;
        selectFrame.SetActive(true);
    }

    public void Release()
    {
        selectedFlag = false;
        selectFrame.SetActive(false);
    }
}
