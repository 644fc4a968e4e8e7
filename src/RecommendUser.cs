/*
 * Runs the standalone recommender entry screen. Start loads the background and shows the reward
 * from balance settings, and the confirm button sends the typed name to the server. Cancel and a
 * confirmed success both load the Intro scene, while a failed request returns silently and leaves
 * the screen as it was.
 */
using UnityEngine;
using System.Collections.Generic;

public class RecommendUser : MonoBehaviour 
{
    public UITexture bg;
    public UIInput username;
    public UILabel rewardDesc;
    public EnterRewardSlot rewardslot;

    /// <summary>
    /// Stored at confirm time so the success message can name the recommender after the reply
    /// arrives.
    /// </summary>
    string recommendname;

    void Awake()
    {
        
    }

    // Use this for initialization
    void Start () 
    {
        bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage ("mainmenu_0") as Texture;

        int rewardType = GameDB.instance.GetBalanceSettingValue ("recommend_user_event_reward_type");
        int rewardValue = GameDB.instance.GetBalanceSettingValue ("recommend_user_event_reward_value");

        rewardDesc.text = string.Format(Localization.instance.Get("RECOMMEND_FRIEND_DESC"), RewardHelp.GetRewardText( (GiftType)(rewardType), rewardValue));

        rewardslot.UpdateRewardSlot((GiftType)(rewardType), rewardValue, 1, false, 0, false);

        //PP 입력되기 전 자리만 차지하게 만들어요.
        username.maxChars = 8;
        username.maxChars = 20;

    }

    void OnCancelBtn()
    {
        CommonTools.LoadLevel ("Intro", false, true, false);
    }

    void OnConfirmBtn()
    {
        recommendname = username.text;

        // 추천인 등록 패킷
        if (recommendname.Length > 0) {
            // An empty name never reaches the network; it gets a wrong-name message box instead.
            StartCoroutine(NetworkManager.instance.RequestRecommendUser(recommendname, this.OnRecommendUserResult));
        } else {
            CommonTools.MessageBox (Localization.instance.Get("RECOMMEND_FRIEND_WRONGNAME"), UIPopupType.OK, null, null, null);
        }
    }
    
    private void OnRecommendUserResult(Dictionary<string, object> result, string error)
    {
        if (! string .IsNullOrEmpty(error)) {
            return;
        }

        string strMsg = string.Format (Localization.instance.Get("RECOMMEND_FRIEND_RESULT"), recommendname);
        // The scene change happens only in OnConfirmDone, after the user dismisses this box.
        CommonTools.MessageBox (strMsg, UIPopupType.OK, this.OnConfirmDone, null, null, false);
    }
    
    public void OnConfirmDone(UIPopupState state) 
    {
        CommonTools.LoadLevel ("Intro", false, true, false);
    }
}
