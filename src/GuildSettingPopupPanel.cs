/*
 * Lets the player view and edit their guild's settings in a single popup: join condition, notice,
 * intro text and join type. Show closes any open copy, instantiates the prefab under the given
 * parent or the first UIRoot's camera, and at once requests the current configuration for the
 * user's guild. The reply fills the inputs and the join-type combo. JoinTypeSelection turns the
 * combo key into the numeric joinType, and OnSaveSetting sends the edited values back. A
 * successful save asks the GuildMain object to refetch guild info, then shows a confirmation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GuildSettingPopupPanel : MonoBehaviour
{
	#region SINGLETON PATTERN
	private static GuildSettingPopupPanel _instance;
	
	public static GuildSettingPopupPanel instance 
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
	
	public static GuildSettingPopupPanel Show(Transform parentUI = null)
	{
		if (instance != null)
		{
			Close();
		}
		
		// 부모 노드가 없다면 임시로 카메라를 찾아서 설정
		if(parentUI == null)
		{
			UIRoot uiRoot = UIRoot.list[0];
			Camera cam = uiRoot.GetComponentInChildren<Camera>();
			parentUI = cam.transform;
		}		
		
		GameObject prefabObj = Resources.Load("GuildSettingPopupPanel") as GameObject;
		
		// 우선 zDepth를 지정
		prefabObj.transform.localPosition = new Vector3(prefabObj.transform.localPosition.x, prefabObj.transform.localPosition.y, -10); 
		
		// The prefab was set to local z -10 before this copy is made.
		GuildSettingPopupPanel classObj = CommonTools.AddChild(parentUI.gameObject, prefabObj).GetComponent<GuildSettingPopupPanel>();
		instance = classObj;
		
		classObj.GetGuildConfigToServer();
		
		return classObj;
	}
	#endregion
    
    #region EVENT
	private void GetGuildConfigToServer()
	{	
		// The request runs as a coroutine on this panel, so destroying the panel first stops it
		// before the callback is reached.
		StartCoroutine(NetworkManager.instance.RequestGetGuildConifg(UserDB.instance.userGuildInfo.guildSrl, OnGetGuildConifgResult));
	}
	
	private void OnGetGuildConifgResult(Dictionary<string, object> result, string error)
	{
		// On an error the inputs keep whatever the prefab holds, and nothing is shown to the
		// player.
		if(!string.IsNullOrEmpty(error))
		{
			return;
		}
		
		if(result.ContainsKey("GUILD_CONFIG"))
		{
			Dictionary<string, object> dic				= result["GUILD_CONFIG"] as Dictionary<string, object>;
			int condition								= Convert.ToInt32(dic["JOIN_CONDITION"]);
			string notice								= Convert.ToString(dic["NOTICE"]);
			string intro								= Convert.ToString(dic["INTRO_MSG"]);
			int join									= Convert.ToInt32(dic["JOIN_TYPE"]);
			
			conditionInput.text							= condition.ToString();
			noticeInput.text							= notice;
			introInput.text								= intro;
			
			// Join types 0 and 1 get their own combo keys; any other value, negatives included,
			// selects RECRUIT_STATUS_ITEM_2.
			if(join == 0)
			{
				joinTypeCombo.selection					= "RECRUIT_STATUS_ITEM_0";
			}
			else if(join == 1)
			{
				joinTypeCombo.selection					= "RECRUIT_STATUS_ITEM_1";
			}
			else
			{
				joinTypeCombo.selection					= "RECRUIT_STATUS_ITEM_2";
			}
		}
	}
	
	/// <summary>
	/// The condition is parsed as a double and then rounded by Convert.ToInt32, which rounds halves
	/// to even: "2.5" sends 2 and "3.5" sends 4. Text that does not parse stops the save with an
	/// error box.
	/// </summary>
	private void OnSaveSetting()
	{
		double dblValue;
		bool bRes										= double.TryParse(conditionInput.text, out dblValue);
		if(!bRes)
		{
			CommonTools.MessageBox(Localization.instance.Get("GAMEERR_50001"), UIPopupType.OK); 
			return;
		}
		
		int condition									= Convert.ToInt32(dblValue);
		StartCoroutine(NetworkManager.instance.RequestConfigGuild(UserDB.instance.userGuildInfo.guildSrl, joinType, condition, noticeInput.text, introInput.text, OnConfigGuildResult));
	}
	
	private void OnConfigGuildResult(Dictionary<string, object> result, string error)
	{
		if(!string.IsNullOrEmpty(error))
		{
			return;
		}
		
		// Needs a scene object named GuildMain that has a GuildMain component; the refetch is
		// started before the confirmation box appears.
		GameObject.Find("GuildMain").GetComponent<GuildMain>().GetGuildInfoToServer();
		CommonTools.MessageBox(Localization.instance.Get("GUILD_SAVE_CONFIG_MSG"), UIPopupType.OK); 
	}
	#endregion
	
	#region HELPER
	
	private void OnClose()
	{
		NGUITools.Destroy(gameObject);
	}
	
	#endregion
	
	public UIInput conditionInput;
	public UIInput noticeInput;
	public UIInput introInput;
	public UIPopupListTransModEx joinTypeCombo;
	/// <summary>
	/// Starts at 0 and changes only through JoinTypeSelection; OnSaveSetting sends the latest
	/// value.
	/// </summary>
	private int joinType;
	public UIFont uiFont;
	
	/// <summary>
	/// Uses the same mapping as the config reply: RECRUIT_STATUS_ITEM_0 gives 0,
	/// RECRUIT_STATUS_ITEM_1 gives 1, and any other non-empty key gives 2. A null or empty key logs
	/// an error and keeps the previous joinType.
	/// </summary>
	public void JoinTypeSelection(string order)
	{
		if(string.IsNullOrEmpty(order)) 
		{
			CommonTools.LogError("order is null or empty.");
			return;
		}
		
		
		if(order == "RECRUIT_STATUS_ITEM_0")
		{
			joinType 								= 0;
		}
		else if(order == "RECRUIT_STATUS_ITEM_1")
		{
			joinType								= 1;
		}
		else
		{
			joinType								= 2;
		}
	}
}
