/*
 * Shows the guild member management list as a single static popup. Show replaces any open popup,
 * puts the prefab at z -10 under the given or default parent, and requests the member list at
 * once. A successful reply clears the grid and adds one row per member; an error, or a reply
 * without GUILD_MEMBER_LIST, leaves the grid as it was.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildMemberManagePanel : MonoBehaviour
{
	private static GuildMemberManagePanel _instance = null;
	
	public static GuildMemberManagePanel instance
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
		
		instance = null;
	}
	
	private void OnClose()
	{
		NGUITools.Destroy(gameObject);
	}
	
	public static GuildMemberManagePanel Show(Transform parentUI = null)
	{
		if(instance != null)
		{
			GuildMemberManagePanel.Close();
		}
		
		if(parentUI == null)
		{
			parentUI = UIRoot.list[ 0 ].GetComponentInChildren<Camera>().transform;
		}
		
		GameObject prefab = Resources.Load( "GuildMemberManagePanel" ) as GameObject;
				
		prefab.transform.localPosition = new Vector3(prefab.transform.localPosition.x, prefab.transform.localPosition.y, -10.0f);
		
		GameObject go = CommonTools.AddChild(parentUI.gameObject, prefab, true);
		
		GuildMemberManagePanel popup = go.GetComponent<GuildMemberManagePanel>();
		instance = popup;
		
		popup.GetMemberListToServer();
		
		return popup;
	}
	
	public void GetMemberListToServer()
	{
		StartCoroutine(NetworkManager.instance.RequestGetGuildMemberList(UserDB.instance.userGuildInfo.guildSrl, OnGetGuildMemberListResult));
	}
	
	void OnGetGuildMemberListResult(Dictionary<string, object> result, string error)
	{
		if(!string.IsNullOrEmpty(error))
		{
			return;
		}
		
		if(result.ContainsKey("GUILD_MEMBER_LIST") == true)
		{
			gridView.Clear();
			
			var list = result["GUILD_MEMBER_LIST"] as List<object>;
			
			
			foreach (object val in list) 
			{
				Dictionary<string, object> memberInfo = val as Dictionary<string, object>;
				Guild.MemberInfo temp = new Guild.MemberInfo(memberInfo);
				gridView.addGridItem(temp);
			}
			
			gridView.GetComponent<UIGrid>().Reposition();
		}
	}


	/// <summary>
	/// Must be assigned before the list reply arrives, since the reply handler clears and fills it.
	/// </summary>
	public GuildMemberGridView gridView;
}
