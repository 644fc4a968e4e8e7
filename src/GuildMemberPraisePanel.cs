/*
 * Shows a guild member praise popup and keeps one static reference to the panel currently open.
 * Show closes any open panel, instantiates the prefab under a parent, stores the new panel as the
 * instance and asks the server for the member list. The server callback clears the grid and both
 * caches and records which members praised. It adds the master first and then the other members
 * sorted by team power, flags each one found in the praise list, and copies the local user's row
 * into myInfo. A separate withdraw flow asks for confirmation, sends the request, clears the local
 * guild data and then calls LoadLevel for GuildScene once the result popup is submitted.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildMemberPraisePanel : MonoBehaviour
{
	/// <summary>
	/// Show and Close use this reference so that each new Show replaces the panel that is already
	/// open.
	/// </summary>
	private static GuildMemberPraisePanel _instance;
	public GuildMemberPraiseGridView gridView;
	public GuildMemberPraiseItem myInfo;
	
	private List<Guild.MemberInfo> _memberList = new List<Guild.MemberInfo>();
	/// <summary>
	/// Both the key and the value are the praising member's GSN, so the dictionary serves as a set
	/// for ContainsKey lookups.
	/// </summary>
	private Dictionary<long, long> _praiseMember = new Dictionary<long, long>();
	
	//-------------------------------------------------------------------------------------------------
	public static GuildMemberPraisePanel instance
	{
		get
		{
			return _instance;
		}
		set
		{
			_instance = value;
		}
	}
	
	//-------------------------------------------------------------------------------------------------
	public static void Close()
	{
		if (instance != null)
		{
			instance.OnClose();
		}
		
		// The reference is cleared even when no panel existed; OnClose only destroys the
		// GameObject.
		instance = null;
	}
	
	//-------------------------------------------------------------------------------------------------
	private void OnClose()
	{
		NGUITools.Destroy(gameObject);
	}
	
	/// <summary>
	/// 길드 멤버 목록 보기 팝업 보여주기 기능
	/// </summary>
	public static GuildMemberPraisePanel Show(Transform parentUI = null)
	{
		if (instance != null)
		{
			Close();
		}
		
		if (parentUI == null)
		{
			// With no parent given, the panel goes under the camera found in the first registered
			// UIRoot.
			UIRoot root = UIRoot.list[0];
			Camera cam = root.GetComponentInChildren<Camera>();
			parentUI = cam.transform;
		}
		
		// 팝업 보여주기
		GameObject prefab = (GameObject)Resources.Load("GuildMemberPraisePanel");
		// The z of -20 is written onto the loaded prefab before it is added as a child.
		prefab.transform.localPosition = new Vector3(prefab.transform.localPosition.x, prefab.transform.localPosition.y, -20f);
		GameObject newGO = CommonTools.AddChild(parentUI.gameObject, prefab);
		GuildMemberPraisePanel guild = newGO.GetComponent<GuildMemberPraisePanel>();
		instance = guild;
		
		// The request is started on the new panel, so its coroutine and callback run on that
		// object.
		guild.GetMemberListToServer();
		
		return guild;
	}
	
	// 서버에서 길드 멤버 목록 가져오기
	public void GetMemberListToServer()
	{
		StartCoroutine(NetworkManager.instance.RequestGetGuildMemberList(UserDB.instance.userGuildInfo.guildSrl, OnGetGuildMemberListResult));
	}
	
	// 서버에서 길드 멤버 목록 가져오기 이후에 처리되는 처리기
	private void OnGetGuildMemberListResult(Dictionary<string, object> result, string error)
	{
		// On error the method returns before anything is cleared, so the grid keeps what it showed
		// before.
		if(!string.IsNullOrEmpty(error))
			return;
	
		gridView.Clear();
		
		_memberList.Clear();
		_praiseMember.Clear();
		
		if (result.ContainsKey("PRAISE_LIST") == true)
		{
			List<object> friendPraiseInformationList = result["PRAISE_LIST"] as List<object>;
			foreach (object iter in friendPraiseInformationList)
			{
				Dictionary<string, object> friendPraiseInformation = iter as Dictionary<string,object>;
				
				// 칭찬한 멤버의 GSN 저장
				long praiseuserGSN = System.Convert.ToInt64(friendPraiseInformation["PRAISE_GSN"]);
				// Dictionary.Add throws on a duplicate key, so each PRAISE_GSN has to appear only
				// once in PRAISE_LIST.
				_praiseMember.Add(praiseuserGSN, praiseuserGSN);
			}
		}
		
		// 길드 마스터
		if (result.ContainsKey("MASTER_INFO") == true)
		{
			Dictionary<string, object> masterInfoDict = result["MASTER_INFO"] as Dictionary<string, object>;
			Guild.MemberInfo masterInfo = new Guild.MemberInfo(masterInfoDict);
			
			bool isPraise = false;
			if (_praiseMember.ContainsKey(masterInfo.gsn) == true)
			{
				isPraise = true;
			}
			
			// The master is added before any member, so the master heads the grid whatever their
			// team power.
			gridView.addGridItem(masterInfo, isPraise);
			if (masterInfo.gsn == UserDB.instance.gsn)
				myInfo.SetInfo(masterInfo); // 작은창에 자신 넣어주기
		}
		
		// 길드 멤버
		if (result.ContainsKey("GUILD_MEMBER_LIST") == true)
		{
			List<object> memberList = result["GUILD_MEMBER_LIST"] as List<object>;
			foreach (object iter in memberList)
			{
				Dictionary<string, object> memberInfoDict = iter as Dictionary<string,object>;
				Guild.MemberInfo memberInfo = new Guild.MemberInfo(memberInfoDict);
				
				// Members are buffered here so they can be sorted before any of them reaches the
				// grid.
				_memberList.Add(memberInfo);
			}
			
			// 팀 전투력 높은 순으로 정렬
			_memberList.Sort(CompareTeamPower);
		}
		
		// 팀 전투력 높은 순으로 그리드 아이템 추가
		foreach(Guild.MemberInfo member in _memberList)
		{
			bool isPraise = false;
			if (_praiseMember.ContainsKey(member.gsn) == true)
			{
				isPraise = true;
			}
			gridView.addGridItem(member, isPraise);
			if (member.gsn == UserDB.instance.gsn)
				myInfo.SetInfo(member); // 작은창에 자신 넣어주기
		}
		
		// Reposition lays out all the items added above in a single pass.
		gridView.GetComponent<UIGrid>().Reposition();
	}
	
	private int CompareTeamPower(Guild.MemberInfo a, Guild.MemberInfo b)
	{
		// Comparing b to a gives descending order; team powers 500 and 800 end up as 800 first,
		// then 500.
		return b.teamPower.CompareTo(a.teamPower);
	}
	
	//-------------------------------------------------------------------------------------------------
	private void OnWithdrawButton()
	{
		CommonTools.MessageBox(Localization.instance.Get("WITHDRAW_GUILD_MSG"), UIPopupType.YN, OnWithdrawPopup);
	}
	
	//-------------------------------------------------------------------------------------------------
	private void OnWithdrawPopup(UIPopupState state)
	{
		if (state == UIPopupState.SUBMIT)
		{
			// After the user confirms, the current user's GSN is sent with their guild's serial
			// number.
			StartCoroutine(NetworkManager.instance.RequestWithdrawGuildMeber(UserDB.instance.userGuildInfo.guildSrl, UserDB.instance.gsn, OnWithdrawGuildMeberResult));
		}
	}
	
	//-------------------------------------------------------------------------------------------------
	private void OnWithdrawGuildMeberResult(Dictionary<string, object> result, string error)
	{
		if(!string.IsNullOrEmpty(error))
			return;
		
		// Local guild info and the mercenary list are cleared only after a response with no error.
		UserDB.instance.userGuildInfo.Clear();
		UserDB.instance.ClearGuildMercenaryList();
		
		CommonTools.MessageBox(Localization.instance.Get("WITHDRAW_GUILD_RESULT_MSG"), UIPopupType.OK, OnWithdrawGuildMeberPopup);
	}
	
	//-------------------------------------------------------------------------------------------------
	private void OnWithdrawGuildMeberPopup(UIPopupState state)
	{
		if (state == UIPopupState.SUBMIT)
		{
			// The scene is loaded only when the result popup is submitted.
			CommonTools.LoadLevel("GuildScene", false);
		}
	}
	
	//-------------------------------------------------------------------------------------------------
	private void OnHelpButton()
	{
		CommonTools.MessageBoxBig(Localization.instance.Get("GUILD_PRAISE_HELP_MSG"), UIPopupType.OK);
	}
}
