/*
 * Fills one member row and handles the master's entrust and deport actions for that member. Each
 * action asks for confirmation, sends the user's guild serial with the member's gsn, and reacts to
 * the reply. A successful entrust reloads the main menu. A successful deport lowers the lobby's
 * member count and removes this row from its grid.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildMemberManageItem : MonoBehaviour
{
	public UILabel		uiName;
	public UILabel		uiLevel;
	public UILabel		uiContributiveness;
	public UITexture	leaderCharacter;
	public GameObject	masterInfo;
	public UILabel		uiMasterName;
    public GameObject   entrustButton;
    public GameObject   deportationButton;
	
	private Guild.MemberInfo	memberInfo;

	public void SetInfo(Guild.MemberInfo info)
	{
		memberInfo = info;
		
		// The master's row shows the master-name block instead of the plain name label. The check
		// uses UserDB.guildInfo, which the lobby's main-info reply sets.
		if(info.gsn == UserDB.instance.guildInfo.masterGsn)
		{
            masterInfo.SetActive(true);
            uiName.gameObject.SetActive(false);
            uiMasterName.text = info.name;
		}
		else
		{
            uiName.text = info.name;
		}

		uiLevel.text = info.level.ToString();

        GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo(info.leaderCharacterId);
        
        leaderCharacter.mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset(charInfo.illust) as Texture;
        leaderCharacter.color = charInfo.GetIllustRGB();
		// Shows the total contribution with the weekly one in brackets; for example, 12345 and 678
		// give 12,345(678) under comma grouping.
		uiContributiveness.text = string.Format("{0:n0}({1:n0})",info.contributiveness, info.weekContributiveness);
		
		// Only the user's own row has both buttons hidden here; other rows keep the prefab's
		// button states.
		if(info.gsn == UserDB.instance.gsn)
		{
            entrustButton.SetActive(false);
            deportationButton.SetActive(false);
		}
	}
	
    void OnEntrustButton()
    {
        CommonTools.MessageBox(  string.Format( Localization.instance.Get("GUILD_MASTER_ENTRUST_MSG_1"), memberInfo.name ) , UIPopupType.YN, OnEntrustPopup );
    }
    
    void OnEntrustPopup(UIPopupState state)
    {
        if (state == UIPopupState.SUBMIT)
        {
            StartCoroutine(NetworkManager.instance.RequestEntrustGuildMaster(UserDB.instance.userGuildInfo.guildSrl, memberInfo.gsn, OnEntrustGuildMasterResult));
        }
    }
    
    void OnEntrustGuildMasterResult(Dictionary<string, object> result, string error)
    {
        if(!string.IsNullOrEmpty(error))
        {
            return;
        }
        
        // Only the user's guild record gets the new master. UserDB.guildInfo keeps the old
        // masterGsn until the next main-info reply.
        UserDB.instance.userGuildInfo.masterGsn = memberInfo.gsn;

		CommonTools.MessageBox(  string.Format( Localization.instance.Get("GUILD_MASTER_ENTRUST_MSG"), memberInfo.name )  , UIPopupType.OK, OnAfterEntrustPopup );
    }
    
    void OnAfterEntrustPopup(UIPopupState state)
    {
		CommonTools.LoadLevel("MainMenu", true, false, false);
    }

    void OnDeportationButton()
    {
        CommonTools.MessageBox(  string.Format( Localization.instance.Get("GUILD_MASTER_DEPORTATION_MSG"), memberInfo.name ) , UIPopupType.YN, OnAfterDeportationPopup );
    }
    
    void OnAfterDeportationPopup(UIPopupState state)
    {
        if (state == UIPopupState.SUBMIT)
        {
            StartCoroutine(NetworkManager.instance.RequestDeportGuildMember(UserDB.instance.userGuildInfo.guildSrl, memberInfo.gsn, OnDeportGuildMemberResult));
        }
    }

    void OnDeportGuildMemberResult(Dictionary<string, object> result, string error)
    {
        if(!string.IsNullOrEmpty(error))
        {
            return;
        }
        
        // 팝업 인원수 갱신
        GameObject.Find("GuildMain").GetComponent<GuildMain>().UpdateMemberCount(-1);
        
        // Before this, the lobby count was lowered through GameObject.Find, which needs an object
        // named GuildMain with a GuildMain component in the scene.
        CommonTools.MessageBox(  string.Format( Localization.instance.Get("GUILD_DEPORT_MSG"), memberInfo.name )  , UIPopupType.OK );
        
        // The row asks its parent grid to destroy it, so it must sit directly under a
        // GuildMemberGridView.
        transform.parent.GetComponent<GuildMemberGridView>().Destroy(this);
    }
}
