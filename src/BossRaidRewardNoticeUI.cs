/*
 * Opens a single popup that lists raid boss rewards, with one row for each entry from
 * UserDB.GetRaidBossRewards.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossRaidRewardNoticeUI : MonoBehaviour {
    private static BossRaidRewardNoticeUI _instance;
    public UIGrid grid;
    public GameObject templateListItem;

    public static BossRaidRewardNoticeUI instance {
        get { return _instance; }
        set { _instance = value; }
    }

    void Awake() {
        _instance = this;
    }

    /// <summary>
    /// An open popup is closed before a new one is created under the first UI root's camera; the
    /// new one registers itself in Awake.
    /// </summary>
    public static void Show() {
        if (instance != null) {
            Close();
        }

        UIRoot uiRoot = UIRoot.list[0];
        Camera uiCamera = uiRoot.GetComponentInChildren<Camera>();
        Transform uiRootTransform = uiCamera.transform;
        GameObject popup = CommonTools.AddChild(uiRootTransform.gameObject, Resources.Load("BossRaidRewardNoticeUI") as GameObject);
        popup.GetComponent<BossRaidRewardNoticeUI>().Initialize();
    }

    public static void Close() {
        // Requires an open popup, because it calls through instance without a check.
        instance.OnClose();
    }

    public void OnClose() {
        _instance = null;
        NGUITools.Destroy(gameObject);
    }

    public void Initialize() {
        List<UserDB.RaidBossReward> rewardList = UserDB.instance.GetRaidBossRewards();

        for (int i = 0; i < rewardList.Count; i++) {
            GameObject prefab = CommonTools.AddChild(grid.gameObject, templateListItem);
            prefab.GetComponent<BossRaidRewardListItem>().SetItem(rewardList[i]);
        }

        // The grid is laid out once, after every row has been added; an empty reward list leaves
        // the grid empty.
        grid.Reposition();
    }
}
