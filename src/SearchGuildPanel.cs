/*
 * Searches for a guild by name and shows at most one result row. OnSearchGuild rejects an empty
 * name, then sends the request. The reply first clears earlier rows, then either adds one
 * GuildListItem built from GUILD_INFO or shows the no-result marker.
 */
using UnityEngine;
using System.Collections.Generic;

public class SearchGuildPanel : MonoBehaviour {
	
	public UIInput guildName;
	public UIFont uiFont;
	public GameObject itemPrefab;
	public GameObject noSearch;
	public GameObject Header;
	
	#region EVENT
	private void OnSearchGuild() 
	{
		if(guildName.text.Length <= 0)
		{
			CommonTools.MessageBox(Localization.instance.Get("INPUT_GUILD_NAME"), UIPopupType.OK);
			return;
		}
		
		StartCoroutine(NetworkManager.instance.RequestSearchGuild(guildName.text, OnSearchGuildResult));
		
	}
	
	private void OnSearchGuildResult(Dictionary<string, object> result, string error)
	{
		// Clearing before the error check means a failed request still removes the previous
		// result.
		Clear();
		if(!string.IsNullOrEmpty(error))
		{
			return;
		}
		
		if(result.ContainsKey("GUILD_INFO"))
		{
			Dictionary<string, object> guildInfo				= result["GUILD_INFO"] as Dictionary<string, object>;	
			// If GUILD_INFO is present but is not a dictionary, no row is added and neither marker
			// changes.
			if(guildInfo != null)
			{
				if(Header)
					Header.SetActive(true);
				
				noSearch.SetActive(false);
				
				Guild.GuildInfo info 				= new Guild.GuildInfo(guildInfo);
				GuildListItem item 					= (GuildListItem)CommonTools.AddChild(gameObject, itemPrefab, false).GetComponent<GuildListItem>();
				
				item.SetInfo(info);
				// The new row is moved 42 units down from the prefab's own position.
				item.transform.localPosition		= new Vector3(item.transform.localPosition.x, item.transform.localPosition.y - 42, item.transform.localPosition.z);
			}
		}
		else
		{
			if(Header)
				Header.SetActive(false);
			
			noSearch.SetActive(true);
		}
	}
	#endregion
	
	#region HELPER
	public void Clear()
	{
		// Passing true includes inactive rows, so hidden items are removed too.
		GuildListItem[] all					= gameObject.GetComponentsInChildren<GuildListItem>(true);
		
		foreach(GuildListItem item in all)
			NGUITools.Destroy(item.gameObject);
	}
	#endregion
}
