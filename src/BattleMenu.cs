/*
 * Pause menu shown during a battle. Enabling it stops game time and fills the win-condition,
 * mission, entry-condition and map texts from game data, according to the battle's game mode. It
 * also shows a completion mark when a mission lamp point has been earned. The button handlers
 * close the menu and restore a nonzero time scale, open the settings popup, or confirm giving up.
 * Closing the settings returns the user team to a waiting or unselected state, depending on the
 * control type.
 */
using UnityEngine;

public class BattleMenu : MonoBehaviour {

	public GameObject objBackGround;
	public UILabel labelWinCondition;
	public UILabel labelMission;
	public UILabel labelEnterCondition;
	public UILabel labelMapAttribute;
	public UISprite sprComplete;

	/// <summary>
	/// Clears these texts once. OnEnable overwrites only the texts that a mode and its data
	/// provide, so text from an earlier opening stays when a later lookup returns null.
	/// </summary>
	void Awake()
	{
		labelMission.text = string.Empty;
		labelEnterCondition.text = string.Empty;
		labelMapAttribute.text = string.Empty;
		sprComplete.enabled = false;
	}

	// Use this for initialization
	void Start () 
	{
	}

	public void OnEnable()
	{
		// A time scale of 0 pauses time-driven gameplay while the menu is open. CloseButton and a
		// confirmed give-up set it back.
		Time.timeScale = 0;
		labelWinCondition.text = BattleController.instance.GetWinConditionText();
        CheckMissionComplete();
		
		// Each game mode reads its data from a different source. A mode without a branch keeps
		// whatever text is already shown.
		if (BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvE)
		{
			GameDB.GamePvEBase comBaseInfo = GameDB.instance.GetPvEBaseInfo(BattleController.instance.baseID);
			if (comBaseInfo != null)
			{
				GameDB.MissionInfo missionInfo = GameDB.instance.GetMissionInfo(comBaseInfo.mission_id);
				labelMission.text = missionInfo.desc;
				
				GameDB.MapFeatureInfo enterConditionInfo = GameDB.instance.GetMapFeatureInfo(comBaseInfo.map_feature_id);
				if (enterConditionInfo != null)
				{
					labelEnterCondition.text = enterConditionInfo.desc;

					// For map feature type 3, "[turn]" is replaced by the min value of the first
					// condition slot whose type is 5, checking slot 1 before slot 2. Example:
					// condition_type2 = 5 and condition_value_min2 = 10 turn "[turn]" into "10".
					if( enterConditionInfo.mapfeature_type == 3 )
					{
						if( enterConditionInfo.condition_type1 == 5 )
						{
							labelEnterCondition.text = enterConditionInfo.desc.Replace("[turn]", enterConditionInfo.condition_value_min1.ToString());
						}
						else if( enterConditionInfo.condition_type2 == 5 )
						{
							labelEnterCondition.text = enterConditionInfo.desc.Replace("[turn]", enterConditionInfo.condition_value_min2.ToString());
						}
					}
				}
				
				GameDB.MapInfo mapInfo = GameDB.instance.GetMapInfo(comBaseInfo.mapID);
				if (mapInfo != null)
				{
					labelMapAttribute.text = mapInfo.desc;
				}
			}
		}
		else if (BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.Dungeon)
		{
			// Dungeon stages are looked up by region ID and base ID together.
			GameDB.DungeonStageInfo dungeonStageInfo = GameDB.instance.GetDungeonStageInfo(BattleController.instance.regionID, BattleController.instance.baseID);
			if (dungeonStageInfo != null) 
			{
				labelMission.text = string.Empty;

				GameDB.MapFeatureInfo featureInfo = GameDB.instance.GetMapFeatureInfo(dungeonStageInfo.map_feature_id);

				if (featureInfo != null) 
				{
					labelEnterCondition.text = featureInfo.desc;
				} 
				else 
				{
					labelEnterCondition.text = string.Empty;
				}

				GameDB.MapInfo mapInfo = GameDB.instance.GetMapInfo(dungeonStageInfo.map_id);

				if (mapInfo != null) 
				{
					labelMapAttribute.text = mapInfo.desc;
				}
				else 
				{
					labelMapAttribute.text = string.Empty;
				}
			}
		}
		else if (BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.RaidBossBattle)
		{
			// Raid data comes from the user's current boss raid, through that boss's battle ID.
			GameDB.BigBossInfo bigBossInfo = GameDB.instance.GetGiantBossInfo(UserDB.instance.bossRaidInfo.boss_id);
			GameDB.BattleSetupInfo battleSetupInfo = GameDB.instance.GetBattleSetupInfo(bigBossInfo.battle_id);

			if(battleSetupInfo != null)
			{
				labelMission.text = string.Empty;

				GameDB.MapFeatureInfo featureInfo = GameDB.instance.GetMapFeatureInfo(battleSetupInfo.map_feature_id);
				if (featureInfo != null) 
				{
					labelEnterCondition.text = featureInfo.desc;
				} 
				else 
				{
					labelEnterCondition.text = string.Empty;
				}
				
				GameDB.MapInfo mapInfo = GameDB.instance.GetMapInfo(battleSetupInfo.map_id);
				if (mapInfo != null) 
				{
					labelMapAttribute.text = mapInfo.desc;
				} 
				else 
				{
					labelMapAttribute.text = string.Empty;
				}
			}
		}
		else if (BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.EventDungeon)
		{
			// Reads the same "eventDungeonSRL" key that CheckMissionComplete uses, so both agree
			// on which event dungeon is shown.
			long missionSRL = MemPlayerPrefs.instance.GetInt64("eventDungeonSRL");
			UserDB.EventDungeonInfo eventDungeonInfo = UserDB.instance.GetEventDungeon(missionSRL);
			if(eventDungeonInfo != null)
			{ 	
				GameDB.GamePvEBase comBaseInfo = GameDB.instance.GetPvEBaseInfo(eventDungeonInfo.base_id);
				labelMission.text = eventDungeonInfo.mission_desc;
				
				GameDB.MapFeatureInfo enterConditionInfo = GameDB.instance.GetMapFeatureInfo(eventDungeonInfo.map_feature);
				if (enterConditionInfo != null)
				{
					labelEnterCondition.text = enterConditionInfo.desc;
				}
				
				GameDB.MapInfo mapInfo = GameDB.instance.GetMapInfo(comBaseInfo.mapID);
				if (mapInfo != null) 
				{
					labelMapAttribute.text = mapInfo.desc;
				}
			}
		}
		else if (BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvP)
		{
			// PvP takes the map feature stored on UserDB rather than a table lookup, and leaves
			// the mission text unchanged.
			if (UserDB.instance.pvpMapFeatureInfo != null)
			{
				labelEnterCondition.text = UserDB.instance.pvpMapFeatureInfo.desc;
			}

			GameDB.MapInfo mapInfo = GameDB.instance.GetMapInfo(BattleController.instance.battleSetupInfo.mapID);
			if (mapInfo != null)
			{
				labelMapAttribute.text = mapInfo.desc;
			}
		}
		else if (BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.GuildDungeon)
		{
			GameDB.GuildDungeonInfo guildDungeonInfo = GameDB.instance.GetGuildDungeonInfo(BattleController.instance.baseID);
			if (guildDungeonInfo != null) 
			{
				labelMission.text = string.Empty;
				
				GameDB.MapFeatureInfo featureInfo = GameDB.instance.GetMapFeatureInfo(guildDungeonInfo.map_feature_id);
				
				if (featureInfo != null) 
				{
					labelEnterCondition.text = featureInfo.desc;
				} 
				else 
				{
					labelEnterCondition.text = string.Empty;
				}
				
				GameDB.MapInfo mapInfo = GameDB.instance.GetMapInfo(guildDungeonInfo.map_id);
				
				if (mapInfo != null) 
				{
					labelMapAttribute.text = mapInfo.desc;
				}
				else 
				{
					labelMapAttribute.text = string.Empty;
				}
			}
		}
	}

	/// <summary>
	/// Toggles both the background and this menu's parent object, then refreshes the background's
	/// UIPanel.
	/// </summary>
	public void ActiveMenuUI(bool active)
	{
		objBackGround.SetActive(active);
		transform.parent.gameObject.SetActive (active);
		objBackGround.GetComponent<UIPanel>().Refresh();
	}

	/// <summary>
	/// Adds the Config prefab under the camera of the first UIRoot. This requires UIRoot.list to be
	/// non-empty and that root to have a Camera child.
	/// </summary>
	void OptionButton()
	{
		UIRoot battleUIRoot = UIRoot.list[0];
		Camera battleUICamera = battleUIRoot.GetComponentInChildren<Camera>();
		
		Transform cameraTransform = battleUICamera.transform;
		
		GameObject configViewObj = CommonTools.AddChild(cameraTransform.gameObject, (GameObject)Resources.Load("Prefabs/Common/Config"), true);
		Setting config = configViewObj.GetComponent<Setting>();
		if( config )
		{
			config.SetCloseDelegate(OnCloseOption);
		}
	}

	/// <summary>
	/// Type1 control clears the selection marker, calls EnableCantMove(false) and unselects the
	/// character. Other control types return the team controller to CharacterControlWait.
	/// </summary>
	public void OnCloseOption()
	{
		if (UserDB.instance.characterControlType == CharacterContolType.Type1_Control)
		{
			BattleController.instance.battleEffect.StopEffectAutoSelecting();
			BattleController.instance.EnableCantMove(false);
			UserTeamController userTeamController = BattleController.instance.userTeam.teamController as UserTeamController;
			userTeamController.UnselectCharacter();
		}
		else
		{
			BattleController.instance.userTeam.teamController.ChangeState(TeamController.ControlState.CharacterControlWait);
		}
	}
		
	void GiveUpButton()
	{
		// The menu hides first, and the yes/no answer arrives in OnGiveUpBattle.
		ActiveMenuUI(false);
		CommonTools.MessageBox(Localization.instance.Get("BATTLEMENU_MSG02"), UIPopupType.YN, OnGiveUpBattle);
	}
	
	void CloseButton()
	{
		ActiveMenuUI(false);
		BattleController.instance.GetComponent<BattleUIManager>().OnCloseMenuUI();
		
		if (BattleController.instance.GetTurnTeam().side == TeamSide.UserTeam)
		{
			// Resumes at 1.4 on the user's turn and at 1.6 otherwise, not at 1.0.
			Time.timeScale = 1.4f;
		}
		else
		{
			Time.timeScale = 1.6f;
		}
	}
	
	void OnOption(UIPopupState state)
	{
		ActiveMenuUI(true);
	}
	
	void OnGiveUpBattle(UIPopupState state)
	{
		// Only SUBMIT gives up the battle, resets the time scale to 1 and stops recording; any
		// other answer shows the menu again.
		if (state == UIPopupState.SUBMIT)
		{
			BattleController.instance.BattleGiveUp();
			Time.timeScale = 1;
			OpenRecInstance.instance.AutoStopRecording();
		}
		else
		{
			ActiveMenuUI(true);
		}
	}

	public void CheckMissionComplete()
	{
		if (BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvE)
		{
			// A lamp point above zero shows the completion sprite. Modes other than PvE and
			// EventDungeon always hide it.
			int lampPoint = BattleHelper.LampPointByMission(BattleController.instance.baseID);
			if (lampPoint > 0) sprComplete.enabled = true;
			else sprComplete.enabled = false;
		}
		else if (BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.EventDungeon)
		{
			long missionSRL = MemPlayerPrefs.instance.GetInt64("eventDungeonSRL");
			int lampPoint = BattleHelper.LampPointByMissionEventDungeon(missionSRL);
			if (lampPoint > 0) sprComplete.enabled = true;
			else sprComplete.enabled = false;
		}
		else
		{
			sprComplete.enabled = false;
		}
	}
}
