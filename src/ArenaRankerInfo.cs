/*
 * Turns one server ranking row into a plain ranker record that is used to fill a ranking slot. The
 * row is a dictionary keyed by upper-case field names, and every key is read directly, so a
 * missing key throws.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenaRankerInfo
{
	public long gsn;
	public int rank;
	public int level;
	public string name;
	public int leaderCharacterID;
	public int power;
	public UserDB.UserOwnedCharacter leaderCharacter;
	
	public ArenaRankerInfo(Dictionary<string, object> data)
	{
		gsn					= System.Convert.ToInt64(data["GSN"]);
		rank				= System.Convert.ToInt32(data["RANK"]);	
		// The row carries experience, not level, so the level is looked up from the experience
		// through the game data table.
		level			    = GameDB.instance.GetUserLevelByExp(System.Convert.ToInt32(data["EXP"]));
		name				= System.Convert.ToString(data["NAME"]);
		leaderCharacterID	= System.Convert.ToInt32(data["LEADER_CID"]);
		power			    = System.Convert.ToInt32(data["POWER"]);
		leaderCharacter		= new UserDB.UserOwnedCharacter(data["LEADER_CHARACTER"] as Dictionary<string, object>);
	}
}
