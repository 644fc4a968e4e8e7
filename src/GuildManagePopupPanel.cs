/*
 * Keeps a single static guild-management popup. Show closes any open popup, loads the prefab from
 * Resources, sets its z to -30 and parents it under the given transform or under the first UI
 * root's camera. Its buttons open child panels under this popup, fetch join requests or release
 * the guild.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildManagePopupPanel : MonoBehaviour
{
	private static GuildManagePopupPanel _instance = null;
	
	public static GuildManagePopupPanel instance
	{
		set
		{
			_instance = value;
		}
		get
		{
			return _instance;
		}
	}
	
	public static void Close()
	{
		if(instance)
		{
			instance.OnClose();
		}
		
		// The static reference is cleared even when the object is already gone, because Unity's
		// bool check on instance is false for a destroyed object.
		instance = null;
	}
	
	private void OnClose()
	{
		NGUITools.Destroy(gameObject);
	}
	
	public static GuildManagePopupPanel Show(Transform parentUI = null)
	{
		if(instance != null)
		{
			GuildManagePopupPanel.Close();
		}
		
		if(parentUI == null)
		{
			parentUI = UIRoot.list[ 0 ].GetComponentInChildren<Camera>().transform;
		}
		
		GameObject prefab = Resources.Load( "GuildManagePopupPanel" ) as GameObject;
				
		// This writes the z onto the loaded prefab asset itself, before AddChild copies it.
		prefab.transform.localPosition = new Vector3(prefab.transform.localPosition.x, prefab.transform.localPosition.y, -30.0f);
		
		GameObject go = CommonTools.AddChild(parentUI.gameObject, prefab, true);
		
		GuildManagePopupPanel popup = go.GetComponent<GuildManagePopupPanel>();
		instance = popup;
		
		return popup;
	}
	
	void OnJoinRequestManage()
	{
		StartCoroutine(NetworkManager.instance.RequestGuildJoinRequestList(UserDB.instance.userGuildInfo.guildSrl, OnGuildJoinRequestListResult));
	}
	
	public void OnGuildJoinRequestListResult(Dictionary<string, object> result, string error)
	{
		if(!string.IsNullOrEmpty(error))
		{
			return;
		}
		
		if(result.ContainsKey("GUILD_JOIN_REQUEST_LIST"))
		{
			var list = result["GUILD_JOIN_REQUEST_LIST"] as List<object>;
			
			// The join-request panel opens only for a non-empty list and is handed this same reply
			// to fill itself. A missing or empty list shows the no-requests message instead.
			if(list.Count > 0)
			{
				GuildJoinRequestManagePanel popup = GuildJoinRequestManagePanel.Show(this.transform);
				popup.OnGuildJoinRequestListResult(result, error);
				return;
			}
		}
		
		CommonTools.MessageBox(  Localization.instance.Get( "GUILD_NO_JOIN_REQUEST_MSG") , UIPopupType.OK);
	}
	
	void OnGuildConfig()
	{
		GuildSettingPopupPanel.Show(this.transform);
	}
	
	void OnMemberMgr()
	{
		GuildMemberManagePanel.Show(this.transform);
	}
	
	void OnReleaseGuild()
	{
		CommonTools.MessageBox(  Localization.instance.Get( "RELEASE_GUILD_MSG") , UIPopupType.YN, OnReleaseGuildPopup );
	}
	
	void OnReleaseGuildPopup(UIPopupState state)
	{
		if(state == UIPopupState.SUBMIT)
		{
			StartCoroutine(NetworkManager.instance.RequestReleaseGuild(OnReleaseGuildResult));
		}
	}

	public void OnReleaseGuildResult(Dictionary<string, object> result, string error)
	{
		if(!string.IsNullOrEmpty(error))
		{
			return;
		}

		// Only the user's guild record is cleared here; the scene changes to the main menu once
		// the result popup is answered.
		UserDB.instance.userGuildInfo.Clear();
		
		CommonTools.MessageBox(  Localization.instance.Get( "RELEASE_GUILD_RESULT_MSG" )  , UIPopupType.OK, OnReleaseGuildResultPopup );
		
		MonoSingleton<ExternalSDKManager>.UniqueInstance.sendTapjoyEvent("Guild", "Release Guild", 1);
	}
	
	void OnReleaseGuildResultPopup(UIPopupState state)
	{
		// The main menu loads whatever state the OK-only popup returns.
		CommonTools.LoadLevel("MainMenu", false, false, false);
	}
	
	void OnChangeGuildMark()
	{
		CommonTools.MessageBox(  Localization.instance.Get( "UPDATE_COMING_SOON") , UIPopupType.OK);
	}
}
