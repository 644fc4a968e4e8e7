using UnityEngine;
using System;
using System.Collections.Generic;

public class ArenaRecord
{
	public long gsn;				// 내 gsn
	public long oppGsn;				// 상대 gsn
	public string oppName;			// 상대 이름
	public int oppLevel;			// 상대 레벨
	public int oppLeaderCharacterID;// 리더 캐릭터 아이디
	public int oppLeaderEXP;		// 리더 캐릭터 경험치
	public int oppLeaderStrengthGrade;
	public int oppPower;			// 상대 전투력
	public bool isAttacker;			// 공격기록인지
	public bool isWin;				// 승리했는지
	public int beforeRank;			// 싸우기 전 랭킹
	public int afterRank;			// 싸운 후 랭킹
	public DateTime recordDate;		// 싸운 날짜

	/// <summary>
	/// Every key read here must be in data, or the indexer throws; only the two leader fields may
	/// be null, and they become 0.
	/// </summary>
	public ArenaRecord(Dictionary<string, object> data)
	{
		gsn = Convert.ToInt64(data["GSN"]);
		oppGsn = Convert.ToInt64(data["OPP_GSN"]);
		oppName = Convert.ToString(data["OPP_NAME"]);
		oppLevel = Convert.ToInt32(data["OPP_LEVEL"]);
		oppLeaderCharacterID = Convert.ToInt32(data["OPP_LEADER_CID"]);
		oppLeaderEXP = (data["OPP_LEADER_EXP"] == null) ? 0 : Convert.ToInt32(data["OPP_LEADER_EXP"]);
		oppLeaderStrengthGrade = (data["OPP_LEADER_STRENGTH_GRADE"] == null) ? 0 : Convert.ToInt32(data["OPP_LEADER_STRENGTH_GRADE"]);
		oppPower = Convert.ToInt32(data["OPP_POWER"]);
		// The server sends flags as numbers; only 1 means true, any other value means false.
		isAttacker = (Convert.ToInt32(data["IS_ATTACKER"])==1);
		isWin = (Convert.ToInt32(data["IS_WIN"])==1);
		beforeRank = Convert.ToInt32(data["BEFORE_RANK"]);
		afterRank = Convert.ToInt32(data["AFTER_RANK"]);
		recordDate = Convert.ToDateTime(data["RECORD_DATE"]);
	}
	
}
