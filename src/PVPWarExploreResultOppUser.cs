/*
 * Shows a popup with a PvP opponent's defense details and offers to fight, auto-fight, cancel or
 * search for another opponent. Show puts a single popup on screen, Initialize fetches the
 * opponent's data from the network, and OnPVPWarOppUserInfo fills in the labels and stores the
 * data in MemPlayerPrefs. The static instance points at the open popup so that a second Show or an
 * error closes the first one. Button clicks go through OnClick, and Cancel and Explore each ask
 * for confirmation through a yes/no message box first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PVPWarExploreResultOppUser : MonoBehaviour 
{
	/// <summary>
	/// The open popup, set in Awake and cleared by the static Close.
	/// </summary>
	private static PVPWarExploreResultOppUser _instance;
	public GameObject PvpWarUI;	
	public GameObject autoBattleButtonUi;

	public long targetGsn;
	public int targetLand;
	public int targetGrade;

	/// <summary>
	/// Opponent characters keyed by character serial; a repeated serial keeps its first entry.
	/// </summary>
	private Dictionary<long, UserDB.UserOwnedCharacter>	targetCharacters = new Dictionary<long, UserDB.UserOwnedCharacter>();
	/// <summary>
	/// Character serials for the opponent's six slots, in slot order.
	/// </summary>
	private List<long>									targetSlotInfo = new List<long>();
	public bool targetRevenge;
	public int targetPVPRecordIDForRevenge;
	
	public UITexture bg;
	public GameObject uiSpecialMatch;

	public static PVPWarExploreResultOppUser instance
	{
		get { return _instance; }
		set { _instance = value; }
	}
	
	void Awake()
	{
		// When the prefab is instantiated as active, Awake runs before Show calls Initialize, so
		// instance already points at the new popup.
		_instance = this;

		// Quick battle is shown only when the balance setting turns it on and no PvP ranking event
		// is running.
		autoBattleButtonUi.SetActive(GameDB.instance.GetBalanceSettingValue("pvp_quickbattle_open") != 0 && !UserDB.instance.IsValidPvpRankingEvent());
		uiSpecialMatch.SetActive( UserDB.instance.IsValidPvpRankingEvent() && UserDB.instance.IsSpecialPvPMatch());
	}	
	/// <summary>
	/// Any popup already open is destroyed first, so at most one is open through this path.
	/// </summary>
	public static void Show(long gsn, int land, int grade, bool revenge = false, int pvpRecordIDForRevenge = 0)
	{
		if(instance != null)
		{
			Close();
		}
		
		// The popup is attached under the camera of the first UIRoot, so it draws on the NGUI
		// camera.
		UIRoot root = UIRoot.list[0];
		Camera uiCamera = root.GetComponentInChildren<Camera>();
		
		GameObject go = CommonTools.AddChild(uiCamera.gameObject, Resources.Load ("Prefabs/PVPWarExploreResultOppUser") as GameObject);

        var p = go.GetComponent<PVPWarExploreResultOppUser>();

        p.Initialize(gsn, land, grade, revenge, pvpRecordIDForRevenge);
	}
	
	/// <summary>
	/// Expects instance to be non-null, because it is dereferenced without a check.
	/// </summary>
	public static void Close()
	{
		instance.OnClose();
		instance = null;
	}

	/// <summary>
	/// Callback for the Cancel confirmation; only a SUBMIT answer closes the popup.
	/// </summary>
	public void	OnExploreClose(UIPopupState state)
	{
		if(state == UIPopupState.SUBMIT)
		{
			OnClose();
		}
	}	
	
	public void OnClose()
	{
		GameObject.Destroy(gameObject);
	}
	
	private void Initialize(long gsn, int land, int grade, bool revenge, int pvpRecordIDForRevenge)
	{			
		targetGsn = gsn;
		targetLand = land;
		targetGrade = grade;
		
		targetRevenge = revenge;
		targetPVPRecordIDForRevenge = pvpRecordIDForRevenge;
						
		string[] buttonNames = { "ButtonOk", "ButtonAutoOk", "ButtonCancel", "ButtonExplore" };
		Transform uiTf = PvpWarUI.transform;
		for(int i = 0; i < buttonNames.Length; i++)
		{
			// Every button reports to the same OnClick handler, which tells the buttons apart by
			// GameObject name, so these names must match the prefab.
			UIEventListener.Get(uiTf.FindChild(buttonNames[i]).gameObject).onClick += OnClick;			
		}
		
		// The opponent panels stay hidden until the network reply arrives.
		uiTf.FindChild("MessageLabel2").gameObject.SetActive(false);		
		uiTf.FindChild("OppUserPVPInfo/OppUserCharacter").gameObject.SetActive(false);
		uiTf.FindChild("OppUserPVPInfo").gameObject.SetActive(false);
		
		bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("PvE_Enemy_BG") as Texture;
				
		// The reply comes back asynchronously on this MonoBehaviour's coroutine and ends in
		// OnPVPWarOppUserInfo.
		StartCoroutine( NetworkManager.instance.RequestPVPWarOppUserInfo(targetGsn, revenge, targetPVPRecordIDForRevenge, OnPVPWarOppUserInfo) );
	}	
	
	private void OnPVPWarOppUserInfo(Dictionary<string, object> result, string error)
	{
		// Any error string closes the whole popup, and nothing from the reply is shown.
		if(!string.IsNullOrEmpty(error))
		{
			Close();
			return;
		}
		
		Transform uiTf = PvpWarUI.transform;
		uiTf.FindChild("ButtonOk").gameObject.SetActive(true);
		uiTf.FindChild("ButtonExplore").gameObject.SetActive(true);
		uiTf.FindChild("ButtonCancel").gameObject.SetActive(true);
		uiTf.FindChild("OppUserPVPInfo/OppUserCharacter").gameObject.SetActive(true);
		uiTf.FindChild("OppUserPVPInfo").gameObject.SetActive(true);
		
		// The extra message appears only while the player's own protection time has not yet
		// expired.
		if(UserDB.instance.pvpWarUserInfo.protect_time > DateTime.Now)
		{
			uiTf.FindChild("MessageLabel2").gameObject.SetActive(true);
		}
		
		Dictionary<string, object> userInfo = result["USER_INFO"] as Dictionary<string, object>;
		
		int teamPower = System.Convert.ToInt32(userInfo["DEFENSE_TEAM_POWER"]);		
		uiTf.FindChild("OppUserPVPInfo/Title/TeamGradeLabel").GetComponent<UILabel>().text = CharacterHelper.GetTeamGrade(teamPower);
		uiTf.FindChild("OppUserPVPInfo/Title/LabelUserName").GetComponent<UILabel>().text = 
			string.Format( Localization.instance.Get("PVPWAR_ATTACK_OPP_BASE_LABEL"), userInfo["NAME"] );
		
		int steal_tax = System.Convert.ToInt32(result["STEALABLE_TAX"]);	
		// The {0:n0} format adds group separators and no decimals, so 12345 is shown as 12,345.
		uiTf.FindChild("OppUserPVPInfo/RewardInfo/Gold/TaxLabel").GetComponent<UILabel>().text = string.Format("{0:n0}", steal_tax);
	
		// Honor is built up from the base event value, then an optional streak bonus, special
		// match bonus, VIP bonus and fever total. If the streak setting is 5, a current streak of
		// 4 already qualifies, because the next win would reach the threshold.
		int honorPoint = GameDB.instance.GetBalanceSettingValue("pvp_ranking_event_honorpoint");
		if(UserDB.instance.pvpWarUserInfo.streak_count >= GameDB.instance.GetBalanceSettingValue("pvp_winning_streak_count")-1)
		{
			honorPoint += GameDB.instance.GetBalanceSettingValue("pvp_winning_streak_honorpoint");		
		}
		if(UserDB.instance.IsSpecialPvPMatch())
		{
			honorPoint += GameDB.instance.GetBalanceSettingValue("pvp_ranking_event_special_honorpoint");		
		}
		
		// The VIP value is added as a flat number, not used as a multiplier.
		honorPoint += UserDB.instance.vipLevelInfo.reward_pvp_honorpoint_bonus_ratio;
		if(PVPWarMainScene.instance != null && PVPWarMainScene.instance.feverInfo != null)
		{
			honorPoint += (int)PVPWarMainScene.instance.feverInfo.totalHonorPoint; 
		}
		
		uiTf.FindChild("OppUserPVPInfo/RewardInfo/Honor/HonorLabel").GetComponent<UILabel>().text = honorPoint.ToString();
		if(UserDB.instance.pvpWarUserInfo.streak_count >= GameDB.instance.GetBalanceSettingValue("pvp_winning_streak_count")-1)
		{
			uiTf.FindChild("OppUserPVPInfo/RewardInfo/Honor/HonorBonusMark").gameObject.SetActive(true);	
		}
	
		bool	oppDummy = System.Convert.ToBoolean(result["OPP_DUMMY"]);
		int		myTeamPower = CharacterHelper.MyTeamPower();
		// The ratio compares the opponent's defense power to the player's own. For example, 6000 /
		// 10000 = 0.6, which is below 0.7, so a dummy opponent shows the OppDummy marker.
		float	oppDummyRatio = (float)teamPower / (float) myTeamPower;
		
		CommonTools.Log(oppDummyRatio);
		
		Transform oppDummyTf = PvpWarUI.transform.FindChild("OppUserPVPInfo/OppDummy");
		oppDummyTf.gameObject.SetActive(oppDummy && oppDummyRatio < 0.7f);
		
		//////////////////////////////////
		// Set Defense towers
		Dictionary<string, object>	warBuildingInfo = result["PVP_WAR_BUILDING_INFO"] as Dictionary<string, object>;
		List<int> defenseTowerLevel = new List<int>();
		List<int> defenseTowerDurability = new List<int>();
						
		int	mercenary  = System.Convert.ToInt32(warBuildingInfo["MERCENARY"]);
		int baseId = System.Convert.ToInt32(warBuildingInfo["MY_BASE_ID"]);
		int dTowerLevel;
		int dTowerDurability;
		// Reads six tower slots and keeps only the installed ones, with level -1 meaning not
		// installed. Gaps close up, so levels 3, -1, 2 give the lists [3, 2], and the durability
		// list stays index-aligned with the level list.
		for (int i = 0; i < 6; i++)
		{
			dTowerLevel = System.Convert.ToInt32(warBuildingInfo[ string.Format("DEFENSE_TOWER_LEVEL_{0}", i) ]);
			dTowerDurability =System.Convert.ToInt32(warBuildingInfo[string.Format("DEFENSE_TOWER_DURABILITY_{0}", i)]);			
			
			// level이 -1이면 설치 안된것임
			if(dTowerLevel != -1)
			{
				defenseTowerLevel.Add(dTowerLevel);
				defenseTowerDurability.Add(dTowerDurability);
			}
		}
		// Only tower slot 0 is displayed, and its panel is hidden when that slot has no tower.
		int towerLevel = System.Convert.ToInt32(warBuildingInfo["DEFENSE_TOWER_LEVEL_0"]);
		int towerDurability = System.Convert.ToInt32(warBuildingInfo["DEFENSE_TOWER_DURABILITY_0"]);		

		GameObject towerPanel = uiTf.FindChild("OppUserPVPInfo/DefenseTowerPanel").gameObject;
		if(towerLevel > -1)
		{
			towerPanel.SetActive(true);		
			PVPWarDefenseTower tower	= uiTf.FindChild("OppUserPVPInfo/DefenseTowerPanel/Tower").GetComponent<PVPWarDefenseTower>();	
			tower.gameObject.SetActive(true);
			tower.SetDefenseTower(0, towerLevel, towerDurability);
		}
		else
		{
			towerPanel.SetActive(false);			
		}
		
		
		// 캐릭터 대표
		List<object>	characterLists = result["CHARACTERS"] as List<object>;
		
		// Each row from the reply is parsed into a UserOwnedCharacter.
		foreach(object row in characterLists)
		{
			UserDB.UserOwnedCharacter userOwnedCharacter = new UserDB.UserOwnedCharacter(row as Dictionary<string, object>);
			
			if(!targetCharacters.ContainsKey(userOwnedCharacter.characterSerial))
			{
				targetCharacters.Add(userOwnedCharacter.characterSerial, userOwnedCharacter);
			}
		}
				
		List<object>	slotList = result["SLOTINFO"] as List<object>;
		
		// Expects SLOTINFO to contain at least six entries.
		targetSlotInfo.Add(System.Convert.ToInt64(slotList[0]));
		targetSlotInfo.Add(System.Convert.ToInt64(slotList[1]));
		targetSlotInfo.Add(System.Convert.ToInt64(slotList[2]));
		targetSlotInfo.Add(System.Convert.ToInt64(slotList[3]));
		targetSlotInfo.Add(System.Convert.ToInt64(slotList[4]));
		targetSlotInfo.Add(System.Convert.ToInt64(slotList[5]));
		
		// Shows the character in the first slot whose serial matches a received character, then
		// stops. If none match, the character slot keeps its prefab state.
		foreach(long serial in targetSlotInfo)
		{
			if(targetCharacters.ContainsKey(serial))
			{
				UserDB.UserOwnedCharacter userOwnedCharacter = targetCharacters[serial];				
				uiTf.FindChild("OppUserPVPInfo/OppUserCharacter").GetComponent<CharacterSlotUI>().SetCharacter(userOwnedCharacter.characterID, userOwnedCharacter.level, userOwnedCharacter.strengthGrade);
				break;
			}
		}
        // The opponent's data is stored under fixed string keys. Anything that reads it must use
        // the same key names and value types, for example List<long> for the slot info.
        MemPlayerPrefs.instance.SetInt64("PvPOppUserGsn", targetGsn);
        MemPlayerPrefs.instance.SetInt("PvPOppUserGrade", targetGrade);
        MemPlayerPrefs.instance.SetInt("PvPOppUserTeamPower", teamPower);
        MemPlayerPrefs.instance.SetInt("PvPOppUserExp", System.Convert.ToInt32(userInfo["EXP"]));
        MemPlayerPrefs.instance.SetInt("PvPOppUserGrade", targetGrade);
        MemPlayerPrefs.instance.SetString("PvPOppUserName", System.Convert.ToString(userInfo["NAME"]));
        MemPlayerPrefs.instance.SetObject("PvPOppUserCharacterInfo", targetCharacters);
        MemPlayerPrefs.instance.SetObject("PvPOppUserSlotInfo", targetSlotInfo);
        MemPlayerPrefs.instance.SetObject("PvPOppUserDefenseTowerLevel", defenseTowerLevel);
        MemPlayerPrefs.instance.SetObject("PvPOppUserDefenseTowerDurability", defenseTowerDurability);
        MemPlayerPrefs.instance.SetInt("PvPOppUserMercenary", mercenary);
        MemPlayerPrefs.instance.SetObject("Revenge", targetRevenge );
        MemPlayerPrefs.instance.SetInt("PVPRecordID", targetPVPRecordIDForRevenge);
        MemPlayerPrefs.instance.SetInt("PVPOppUserBaseID", baseId);
						
		// The explore button shows remaining attack points against the configured maximum, for
		// example "3/5".
		string	attackApString = string.Format("{0}/{1}", UserDB.instance.pvpWarUserInfo.attack_ap, GameDB.instance.GetBalanceSettingValue("pvp_attack_count"));
		uiTf.FindChild("ButtonExplore/Count").GetComponent<UILabel>().text = attackApString;
				
		// Tells the tutorial system that the explore popup has opened, after its contents are
		// filled in.
		FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.OpenPvPExplorePopup);
	}
	
	private void OnClick(GameObject sender)
	{
		if(sender.name == "ButtonCancel")
		{
			CommonTools.MessageBox(Localization.Localize("PVP_EXPLORE_CLOSE"), UIPopupType.YN, OnExploreClose, transform);
		}
		else if(sender.name == "ButtonOk")
		{
			PVPWarMainScene.instance.BattleStart(false);
		}
		else if(sender.name == "ButtonAutoOk")
		{
			// The setting is checked again, so an auto battle starts only when quick battle is
			// turned on at the time of the click.
			if(GameDB.instance.GetBalanceSettingValue("pvp_quickbattle_open") != 0)
			{
				PVPWarMainScene.instance.BattleStart(true);
			}
		}
		else if(sender.name == "ButtonExplore")
		{
			string strMsg = string.Format( Localization.instance.Get("PVPWAR_RESEARCH_CONFIRM_MSG"), UserDB.instance.pvpWarUserInfo.attack_ap );
			CommonTools.MessageBox(strMsg, UIPopupType.YN, OnExplorePopupDeligate );
		}
	}
	
	private void OnExplorePopupDeligate(UIPopupState state)
	{
		if(state == UIPopupState.SUBMIT)
		{
			// On confirmation, the popup is closed first and the main scene then starts a new
			// exploration.
			Close();
			PVPWarMainScene.instance.Explore();			
		}
	}
	
	public struct UserInfo
    {
		string				nick;
		List<long>			characterSlot;
		Dictionary<int, UserDB.UserOwnedCharacter> characters;
    }
}
