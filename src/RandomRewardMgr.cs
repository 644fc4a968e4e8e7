/*
 * Turns server reward data into RandomRewardBox records and opens the panel that shows them.
 * GetRandomRewardList reads the INSTANT_REWARDS list and builds one box per entry.
 * PopupRandomRewardPanel adds the panel prefab under a parent, which defaults to the first
 * UIRoot's camera. It hands over the mode, rewards and stage ids, and that call starts the whole
 * box sequence.
 */
using UnityEngine;

using System.Collections.Generic;

public class RandomRewardMgr
{
    /// <summary>
    /// RandomRewardBox keeps its type as a plain int, which RandomRewardBoxItem compares against
    /// GiftType values.
    /// </summary>
    public enum RewardType
    {
        Character = 0,
        Weapon = 1,
        Money = 2,
    }

    public class RandomRewardBox
    {
        public int rewardType;
        public int rewardValue;
        public int rewardCount;
        /// <summary>
        /// Each entry must be a Dictionary&lt;string, object&gt; with GIFT_TYPE, GIFT_VALUE and
        /// GIFT_COUNT. A missing key throws KeyNotFoundException, and an entry of another type
        /// leaves dic_box null so the first lookup throws. Convert.ToInt32 accepts boxed longs,
        /// doubles or numeric strings.
        /// </summary>
        public RandomRewardBox(object box)
        {
            var dic_box = box as Dictionary<string, object>;
            rewardType = System.Convert.ToInt32(dic_box["GIFT_TYPE"]);
            rewardValue = System.Convert.ToInt32(dic_box["GIFT_VALUE"]);
            rewardCount = System.Convert.ToInt32(dic_box["GIFT_COUNT"]);
        }

        public RandomRewardBox(int rewardType, int rewardValue,int rewardCount = 0)
        {
            this.rewardType = rewardType;
            this.rewardValue = rewardValue;
            this.rewardCount = rewardCount;
        }
    }

    public static List<RandomRewardBox> GetRandomRewardList(Dictionary<string, object> data)
    {
        // The indexer throws if INSTANT_REWARDS is absent, while a value that is not a
        // List<object> makes the method return null rather than an empty list.
        var reward_list = data["INSTANT_REWARDS"] as List<object>;

        if(null == reward_list)
            return null;

        List<RandomRewardBox> randomRewardList = new List<RandomRewardBox>();
        foreach(var rr in reward_list)
        {
            var reward = new RandomRewardBox(rr);
            randomRewardList.Add(reward);
        }

        return randomRewardList;
    }

    /// <summary>
    /// The panel object is returned, or null if the prefab did not instantiate; closeCallback runs
    /// only on the close and next-stage paths of RandomRewardPanel.
    /// </summary>
    public static GameObject PopupRandomRewardPanel(BattleSetupInfo.GameMode gamemode, 
                                                    List<RandomRewardBox> rewardList, 
                                                    int regionId, 
                                                    int baseid,
                                                    bool doGoLastScene,
                                                    Transform parentUI = null, System.Action closeCallback = null)
    {
        if(parentUI == null)
        {
            var uiRoot = UIRoot.list[0];
            var cameraFound = uiRoot.GetComponentInChildren<Camera>();
            parentUI = cameraFound.transform;    
        }
        
        var randomRewardPanelObj = CommonTools.AddChild(parentUI.gameObject, 
                                                        Resources.Load("Prefabs/UI/RandomReward/RandomRewardPanel") as GameObject);
        if (randomRewardPanelObj != null)
        {
            randomRewardPanelObj.GetComponent<RandomRewardPanel>().UpdateInfo(gamemode, rewardList, regionId, baseid, doGoLastScene, closeCallback);
            randomRewardPanelObj.GetComponent<UIPanel>().Refresh();
        }

        return randomRewardPanelObj;
    }
}
