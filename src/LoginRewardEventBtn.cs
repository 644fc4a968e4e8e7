/*
 * A lobby button for the login reward event. On start it hides itself when no event info is
 * loaded, or shows the character icon when the next main special reward is a character. Clicking
 * requests the event data, stores it in EventRewardMgr and opens the reward panel under the 2D UI
 * root.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoginRewardEventBtn : MonoBehaviour {

    public UITexture characterImg;
    public UILabel label;

    // Use this for initialization
    void Start () {
        setLoginRewardEvent();
    }

    void setLoginRewardEvent()
    {
        if (EventRewardMgr.loginRewardEventInfo == null)
        {
            this.gameObject.SetActive(false);
            return;
        }
        else
        {
            if ( EventRewardMgr.loginRewardEventInfo.mainNextSpecial_type == (int)GiftType.CHARACTER )
            {
                GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo(EventRewardMgr.loginRewardEventInfo.mainNextSpecial_value);
                if (charInfo != null)
                {
                    characterImg.mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset(charInfo.illust) as Texture;
                }
            }
        }
    }

    void OnClickEvent()
    {
        // The panel is created only in the result handler, after the fresh event data is stored.
        StartCoroutine( NetworkManager.instance.RequestGetLoginRewardEvent(new NetworkManager.ResultHandler(OnLoginRewardEventListResult) ) );
    }


    void OnLoginRewardEventListResult(Dictionary<string, object> result, string error )
    {
        
        // On any error the click does nothing: no panel and no message.
        if ( string.IsNullOrEmpty(error) == false )
        {
            return;
        }

        EventRewardMgr.LoadLoginRewardEvent(result);

        GameObject loginRewardEventPanel = Resources.Load("Prefabs/UI/Events/LoginRewardEventPanel") as GameObject;
        GameObject obj = GameObject.Find("UI Root (2D)");

        if (loginRewardEventPanel != null)
        {
            CommonTools.AddChild(obj, loginRewardEventPanel);
        }

    }

}
