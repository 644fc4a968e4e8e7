/*
 * Shows a single panel listing guild rank rewards. The static Show destroys any panel already
 * open, then instantiates the "GuildRankRewardPanel" resource prefab under the given parent, or
 * under the first UIRoot's camera when none is given. It records the new panel as the shared
 * instance and then calls Initialize, which fills one row per entry in GameDB's reward list. Close
 * destroys the panel and clears the shared reference.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildRankRewardPanel : MonoBehaviour
{
	
	public GameObject RewardListPanel;
	
	#region SINGLETON PATTERN
	/// <summary>
	/// Holds the one open panel; Show sets it and Close nulls it.
	/// </summary>
	private static GuildRankRewardPanel _instance;
	
	public static GuildRankRewardPanel instance 
	{
		get { return _instance; }
		set { _instance = value; }
	}
	
	/// <summary>
	/// OnClose runs only while the instance is still alive by Unity's object truthiness, but the
	/// reference is nulled either way, so a Close with nothing open only clears the field.
	/// </summary>
	public static void Close()
	{
		if (instance)
		{
			instance.OnClose();
		}
		
		instance = null;
	}
	
	private void OnClose()
	{
		NGUITools.Destroy(gameObject);
	}
	
	public static GuildRankRewardPanel Show(Transform parentUI = null)
	{
		if (instance != null)
		{
			Close();
		}
		
		// 부모 노드가 없다면 임시로 카메라를 찾아서 설정
		if(parentUI == null)
		{
			// With no parent, the panel is placed under the camera of the first UIRoot in
			// UIRoot.list.
			UIRoot uiRoot = UIRoot.list[0];
			Camera cam = uiRoot.GetComponentInChildren<Camera>();
			parentUI = cam.transform;
		}		
		
		GameObject prefabObj = Resources.Load("GuildRankRewardPanel") as GameObject;
		
		// 우선 zDepth를 지정
		prefabObj.transform.localPosition = new Vector3(prefabObj.transform.localPosition.x, prefabObj.transform.localPosition.y, parentUI.localPosition.z - 10); 
		
		// The z written onto the prefab just before this call carries into the new child, so a
		// parent at local z 0 puts the panel at z -10.
		GuildRankRewardPanel classObj = CommonTools.AddChild(parentUI.gameObject, prefabObj).GetComponent<GuildRankRewardPanel>();
		instance = classObj;
		
		// Initialize runs after instance is assigned, so code reached from it already sees this
		// panel.
		classObj.Initialize();
		
		return classObj;
	}
	#endregion
	
	/// <summary>
	/// Entry i writes to the children "i/RankLabel", "i/CrystalLabel" and "i/GuildPointLabel" under
	/// RewardListPanel, so the prefab needs one numbered row per reward entry, starting with "0".
	/// </summary>
	public void Initialize()
	{
		List<GameDB.GuildRankRewardInfo> guildRankRewardList = GameDB.instance.GetGuildRankRewardList();
		
		for(int i = 0 ; i < guildRankRewardList.Count ; i++)
		{
			GameDB.GuildRankRewardInfo info = guildRankRewardList[i];
			
			RewardListPanel.transform.FindChild(string.Format("{0}/RankLabel", i)).GetComponent<UILabel>().text = info.name;
			RewardListPanel.transform.FindChild(string.Format("{0}/CrystalLabel", i)).GetComponent<UILabel>().text = info.crystal.ToString();
			RewardListPanel.transform.FindChild(string.Format("{0}/GuildPointLabel", i)).GetComponent<UILabel>().text = info.guild_point.ToString();
		}
	}
}
