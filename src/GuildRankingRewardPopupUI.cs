/*
 * Shows a single popup reporting the guild's ranking reward: a rank message, an experience value
 * and two reward slots. Show closes any open copy, then instantiates the
 * "GuildRankingRewardPopupUI" resource prefab under the given parent, or under the first UIRoot's
 * camera. It fills the popup through SetInfo and stores the caller's close callback. Close later
 * runs that callback and destroys the popup.
 */
using UnityEngine;

public delegate void CloseGuildRankingRewardPopupUIDelegate();

/// <summary>
/// Text Popup Class
/// </summary>
public class GuildRankingRewardPopupUI : MonoBehaviour
{
	public UILabel rankLabel;
    public UILabel expLabel;
	public EnterRewardSlot reward_0;
    public EnterRewardSlot reward_1;
	
	#region SINGLETON PATTERN
    /// <summary>
    /// Static, so every popup shares one callback, and a later Show or SetCloseDelegate replaces
    /// it.
    /// </summary>
    private static CloseGuildRankingRewardPopupUIDelegate _closeDelegate;
	
	private static GuildRankingRewardPopupUI _instance;
	
	public static GuildRankingRewardPopupUI instance 
	{
		get { return _instance; }
		set { _instance = value; }
	}
	
	public static void Close()
	{
		if (instance)
		{
			instance.OnClose();
		}
		
		instance = null;
	}
	
	/// <summary>
	/// The callback runs before the object is destroyed and is cleared straight after, so each
	/// registration fires at most once.
	/// </summary>
	private void OnClose()
	{
		if(_closeDelegate != null )
        {
            _closeDelegate();
            _closeDelegate = null;    
        }
		
		NGUITools.Destroy(gameObject);
	}
    
    public void SetCloseDelegate(CloseGuildRankingRewardPopupUIDelegate del = null)
    {
        _closeDelegate = del;
    }
	
	public static GuildRankingRewardPopupUI Show(int rank, int exp, int rewardType_0, int rewardValue_0, int rewardType_1, int rewardValue_1, CloseGuildRankingRewardPopupUIDelegate del, Transform parentUI = null)
	{
		if (instance != null)
		{
			// This Close runs and clears the previous popup's callback before the new one is
			// stored below.
			Close();
		}
		
		// 부모 노드가 없다면 임시로 카메라를 찾아서 설정
		if(parentUI == null)
		{
			UIRoot uiRoot = UIRoot.list[0];
			Camera cam = uiRoot.GetComponentInChildren<Camera>();
			parentUI = cam.transform;
		}		
		
		GameObject prefabObj = Resources.Load("GuildRankingRewardPopupUI") as GameObject;
		
		// 우선 zDepth를 지정
		prefabObj.transform.localPosition = new Vector3(prefabObj.transform.localPosition.x, prefabObj.transform.localPosition.y, -50); 
		
		// The prefab was given a fixed local z of -50, whatever depth the parent has.
		GuildRankingRewardPopupUI classObj = CommonTools.AddChild(parentUI.gameObject, prefabObj).GetComponent<GuildRankingRewardPopupUI>();
		instance = classObj;
		
        classObj.SetInfo(rank, exp, rewardType_0, rewardValue_0, rewardType_1, rewardValue_1);
        // The delegate passed here, which may be null, becomes the one Close will invoke.
        classObj.SetCloseDelegate(del);
        
		return classObj;
	}
	#endregion
    
    private void SetInfo(int rank, int exp, int rewardType_0, int rewardValue_0, int rewardType_1, int rewardValue_1)
	{
		// The localized format receives the player's guild name as {0} and the rank as {1}.
		string message = string.Format(Localization.instance.Get("GUILD_RANKING_REWARD_MSG_2"), UserDB.instance.guildInfo.name, rank);
		rankLabel.text	= message;
		expLabel.text	= exp.ToString();
		// The reward type ints are cast straight to GiftType, so callers must pass GiftType
		// values.
		reward_0.UpdateRewardSlot((GiftType)rewardType_0, rewardValue_0);
		reward_1.UpdateRewardSlot((GiftType)rewardType_1, rewardValue_1);
	}
}
