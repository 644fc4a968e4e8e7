/*
 * Holds the serializable settings for one battle: BattleSetupInfo names the map, base, game mode,
 * team rosters, optional boss and defense-tower data, and embeds a WinCondition that lists which
 * kill or base outcomes count as a win for each side and the turn limit.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


[Serializable]
public class BattleSetupInfo
{
	/// <summary>
	/// The numbers are set explicitly and skip 2, and the preview and dramatic modes start at 1001,
	/// so any stored or sent values must match these numbers.
	/// </summary>
	public enum GameMode {
		Init = -1,
		PvE = 0,
		PvP = 1,
		Dungeon = 3,
		AutoBattle = 4,
		FriendBattle = 5,
		Maze = 6,
		DungeonAutoBattle = 7,
		RaidBossBattle = 8,
		AutoBattle_PvP = 9,
		EventDungeon = 10,
		GuildDungeon = 11,
		Arena = 12,
		InfinityTower = 13,
		InfinityTower_PvP = 14,
		Dramatic = 1001,
		PvP_Preview = 1002,
		PvP_Rank_Event_Preview = 1003,
	}
	
	public int 		mapID;
	public int 		baseID;
	public GameMode	gameMode;
	
    public WinCondition         winCondition;
    public int                  comTeamTurnPoint = 3;
    public AIAggression         comTeamAiAggression = AIAggression.Offensive;
    public List<long>           userTeamCharacterSerials;
    public List<long>           comTeamCharacterSerials;

    public int                  giantBossId;
    public long                 comTeamLeaderCharacterSrl;
    /// <summary>
    /// Both tower lists start as null rather than empty, so readers must check for null before use.
    /// </summary>
    public List<int>            comTeam_defensetower_level_list = null;
    public List<int>            comTeam_defensetower_durability_list = null;

    public GameDB.PVPMercenary  mercenary;
    public string               levelAfterGameEnd;
    public int                  lastRound = 0;

    public int revival_remained_turn_min = 0;
    public int revival_turn_bonus = 0;
    public bool display_boss = false;
}

[Serializable]
public class WinCondition
{
	public bool userWinAllkill = true;
	public bool userWinLeaderkill = true;
	public bool userWinDestoryBase = true;
	
	public bool comWinAllkill = true;
	public bool comWinKillLeader = true;
	public bool comWinDestoryBase = true;
	
	/// <summary>
	/// Defaults to 15 turns; turnoverWinTeam, which defaults to ComTeam, names the side set for
	/// when that limit is passed.
	/// </summary>
	public int turnLimit = 15;
	public TeamSide turnoverWinTeam = TeamSide.ComTeam;
}
