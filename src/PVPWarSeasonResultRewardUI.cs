/*
 * Shows one popup with the two season-end rewards for a given PVP grade. Show destroys any popup
 * held in the static instance, adds a fresh copy of the prefab under the camera of the first
 * UIRoot, and fills it through SetReward. Awake of the new copy then holds the static instance
 * until OnClose clears it. SetReward reads both reward pairs from the grade table, draws them in
 * the slots and sets each slot's child "Label" text through GetRewardString.
 */
using UnityEngine;

public class PVPWarSeasonResultRewardUI : MonoBehaviour
{
    private static PVPWarSeasonResultRewardUI _instance;
    public static PVPWarSeasonResultRewardUI instance
    {
        get{ return _instance; }
        set{ _instance = value; }
    }


    public EnterRewardSlot rewardSlot1;
    public EnterRewardSlot rewardSlot2;


    void Awake()
    {
        instance = this;
    }


    public static void Show(int grade)
    {
        // Only one popup exists at a time, so an open one is destroyed before the new copy is
        // added.
        if (instance != null)
            Close();

        UIRoot uiRoot = UIRoot.list[0];
        Camera uiCamera = uiRoot.GetComponentInChildren<Camera>();
        Transform panelRootTransform = uiCamera.transform;
        GameObject panel = CommonTools.AddChild(panelRootTransform.gameObject, Resources.Load("Prefabs/PVPWarSeasonResultRewardUI") as GameObject, true);
        PVPWarSeasonResultRewardUI component = panel.GetComponent<PVPWarSeasonResultRewardUI>();
        component.SetReward(grade);
    }


    public static void Close()
    {
        instance.OnClose();
    }


    public void OnClose()
    {
        instance = null;
        NGUITools.Destroy(gameObject);
    }


    public void SetReward(int grade)
    {
        // Each grade row carries two reward pairs, reward_type with reward_value and reward_type2
        // with reward_value2. Both slots take the same fixed trailing arguments and differ only in
        // which pair they get.
        GameDB.PVPGradeInfo info = GameDB.instance.GetPVPGradeInfo(grade);
        rewardSlot1.UpdateRewardSlot((GiftType)info.reward_type, info.reward_value, 1, false, 0, false, false, false, 0);
        rewardSlot2.UpdateRewardSlot((GiftType)info.reward_type2, info.reward_value2, 1, false, 0, false, false, false, 0);
        rewardSlot1.transform.FindChild("Label").GetComponent<UILabel>().text = GetRewardString(info.reward_type, info.reward_value);
        rewardSlot2.transform.FindChild("Label").GetComponent<UILabel>().text = GetRewardString(info.reward_type2, info.reward_value2);
    }


    /// <summary>
    /// Currency-like types fill their localized template with value as an amount. ITEM, CHARACTER
    /// and WEAPON instead treat value as an ID and show that entry's name. A type with no case
    /// returns an empty string.
    /// </summary>
    public static string GetRewardString(int type, int value)
    {
        string label = string.Empty;
        switch((GiftType)type)
        {
        case GiftType.SILVER:
            label = string.Format(Localization.instance.Get("SILVER_VALUE"), value);
            break;
        case GiftType.CRYSTAL:
            label = string.Format(Localization.instance.Get("CRYSTAL_VALUE"), value);
            break;
        case GiftType.SUMMON_STONE:
            label = string.Format(Localization.instance.Get("SUMMON_STONE_VALUE"), value);
            break;
        case GiftType.STRENGTH_STONE:
            label = string.Format(Localization.instance.Get("STRENGTH_STONE_VALUE"), value);
            break;
        case GiftType.HONOR_POINT:
            label = string.Format(Localization.instance.Get("HONOR_VALUE"), value);
            break;
        case GiftType.ITEM:
            label = GameDB.instance.GetItemInfo(value).name;
            break;
        case GiftType.CHARACTER:
            label = GameDB.instance.GetCharacterInfo(value).name;
            break;
        case GiftType.WEAPON:
            label = GameDB.instance.GetWeaponInfo(value).name;
            break;
        case GiftType.AP_RECOVERY:
            label = string.Format(Localization.instance.Get("AP_RECOVERY_VALUE"), value);
            break;
        case GiftType.ARENA_POINT:
            label = string.Format(Localization.instance.Get("ARENA_POINT_VALUE"), value);
            break;
        }
        return label;
    }
}
