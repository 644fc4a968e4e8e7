/*
 * Holds the data records used by the guild screens, each nested class filling its public fields
 * from a server reply dictionary with upper-case keys. Values pass through System.Convert, so a
 * key that is present but null becomes 0 or an empty string, while a missing required key throws
 * KeyNotFoundException from the dictionary indexer. Optional dates are kept as strings and default
 * to the text of 1 January 1970, which DateTime.Parse reads back under the same culture. A few
 * records can also be built from local UserDB data instead of a reply.
 */
using UnityEngine;
using System.Collections.Generic;

public class Guild : MonoBehaviour
{
	/// <summary>
	/// Guild summary from a reply; every key is required except MASTER_NAME, whose absence leaves
	/// masterName null.
	/// </summary>
	public class GuildInfo
	{
		public long	srl;                                 // 길드 SRL
		public string name;                           // 길드 명
		public int level;                               // 길드 레벨
		public int joinType;                           // 가입타입
		public long masterGsn;                      //길드마스터 GSN
		public string masterName;                   //길드마스터 이름
		public int emblemIndex;                   //길드마크
		public int joinCondition;                   //가입조건
		public int memberCount;               //멤버수
		public int maxMemberCount;           //최대멤버수
		public string introMsg;             //길드소개글
		public string notice;                       //길드공지
		public int exp;                                //길드경험치
		public int rank;                              //길드랭킹

		public GuildInfo(Dictionary<string, object> data)
		{
			srl = System.Convert.ToInt64(data["SRL"]);
			name = System.Convert.ToString(data["NAME"]);
			level = System.Convert.ToInt32(data["LEVEL"]);
			joinType = System.Convert.ToInt32(data["JOIN_TYPE"]);
			masterGsn = System.Convert.ToInt64(data["MASTER_GSN"]);
			if (data.ContainsKey("MASTER_NAME"))
			{
				masterName = System.Convert.ToString(data["MASTER_NAME"]);
			}
			emblemIndex = System.Convert.ToInt32(data["EMBLEM_INDEX"]);
			joinCondition = System.Convert.ToInt32(data["JOIN_CONDITION"]);
			memberCount = System.Convert.ToInt32(data["MEMBER_COUNT"]);
			maxMemberCount = System.Convert.ToInt32(data["MAX_MEMBER_COUNT"]);
			introMsg = System.Convert.ToString(data["INTRO_MSG"]);
			notice = System.Convert.ToString(data["NOTICE"]);
			exp = System.Convert.ToInt32(data["EXP"]);
			rank = System.Convert.ToInt32(data["RANK"]);
		}
	}

	public class JoinRequestInfo
	{
		public long gsn;                            // GSN
		public string name;                       // 이름
		public int level;                            // 레벨
		public string lastLoginTime;                  // 마지막 로그인 시간
		public int leaderCharacterId;   //대표캐릭터
		public int teamPower;               //전투력

		public JoinRequestInfo(Dictionary<string, object> data)
		{
			gsn = System.Convert.ToInt64(data["GSN"]);
			name = System.Convert.ToString(data["NAME"]);
			leaderCharacterId = System.Convert.ToInt32(data["LEADER_CHARACTER_ID"]);
			level = System.Convert.ToInt32(data["LEVEL"]);
			teamPower = System.Convert.ToInt32(data["TEAM_POWER"]);
			// Uses ToString on the raw value rather than Convert, so the login time keeps the text
			// form the server sent and is not parsed here.
			lastLoginTime = data["LAST_LOGIN_TIME"].ToString();
		}
	}

	public class MemberInfo
	{
		public long gsn;										// GSN
		public string name;										// 이름
		public int leaderCharacterId;							// 대표캐릭터
		public int level;                                       // 레벨
		public int contributiveness;                            // 히든 공헌도
		public int weekContributiveness;                        // 게시 공헌도
		public int teamPower;									// 전투력

		public MemberInfo( Dictionary<string, object> data )
		{
			gsn = System.Convert.ToInt64(data["GSN"]);
			name = System.Convert.ToString(data["NAME"]);
			leaderCharacterId = System.Convert.ToInt32(data["LEADER_CHARACTER_ID"]);
			level = System.Convert.ToInt32(data["LEVEL"]);
			contributiveness = System.Convert.ToInt32(data["CONTRIBUTIVENESS"]);
			weekContributiveness = System.Convert.ToInt32(data["WEEK_CONTRIBUTIVENESS"]);
			teamPower = System.Convert.ToInt32(data["TEAM_POWER"]);
		}
	};

	public class MercenaryInfo
	{
		public long gsn;        // GSN
		public string name;     // 이름
		public int level;       // 레벨
		public long characterSrl;   // 대표캐릭터
		public string rentalDate;   // 대여가능 시간
		public UserDB.UserOwnedCharacter leaderCharacter; // 대표캐릭터

		/// <summary>
		/// Builds the record for one of the current user's own characters from UserDB, leaving the
		/// rental date at the 1970 default, so the time IsRentalable measures is very large.
		/// </summary>
		public MercenaryInfo(long characterSrl)
		{
			rentalDate = new System.DateTime(1970, 1, 1).ToString();
			gsn = UserDB.instance.gsn;
			name = UserDB.instance.nick;
			level = UserDB.instance.level;
			this.characterSrl = characterSrl;
			leaderCharacter = UserDB.instance.GetUserOwnedCharacter(characterSrl);
		}

		public MercenaryInfo(Dictionary<string, object> data)
		{
			rentalDate = new System.DateTime(1970, 1, 1).ToString();
			gsn = System.Convert.ToInt64(data["GSN"]);
			name = System.Convert.ToString(data["NAME"]);
			level = System.Convert.ToInt32(data["LEVEL"]);
			// CHARACTER_SRL must be present. A record without CHARACTER_ID has no leader character
			// details and gets a null leader.
			characterSrl = System.Convert.ToInt64(data["CHARACTER_SRL"]);
			if (data.ContainsKey("CHARACTER_ID"))
			{
				int characterId = System.Convert.ToInt32(data["CHARACTER_ID"]);
				int strengthGrade = System.Convert.ToInt32(data["STRENGTH_GRADE"]);
				int exp = System.Convert.ToInt32(data["CHAR_EXP"]);
				
				// The leader is created from id, strength grade and exp, then Deserialize reads
				// its remaining values from the same reply dictionary.
				leaderCharacter = new UserDB.UserOwnedCharacter(characterSrl, characterId, strengthGrade, exp);
				leaderCharacter.Deserialize(data);
			}
			else
			{
				leaderCharacter = null;
			}
			// A null RENTAL_DATE keeps the 1970 default instead of storing null.
			if (data.ContainsKey("RENTAL_DATE") && data["RENTAL_DATE"] != null)
			{
				rentalDate = data["RENTAL_DATE"].ToString();
			}
		}

		/// <summary>
		/// Rentable when a leader character is known and at least friend_borrow_period hours have
		/// passed since rentalDate. Example: with a period of 12, a rental date 10 hours ago gives
		/// false and one 13 hours ago gives true.
		/// </summary>
		public bool IsRentalable()
		{
			if (leaderCharacter == null)
			{ // 대표캐릭터 정보가 없음 렌탈 불가능
				return false;
			}

			// Both constructors fill rentalDate, so this branch is reached only if the field is
			// set to null afterwards.
			if (rentalDate == null)
			{ // 대여가능 시간 정보가 없음 대여 가능
				return true;
			}

			// Parses with the current culture, matching how the 1970 default was turned into text;
			// a string in another format throws FormatException.
			System.DateTime registerTime = System.DateTime.Parse(rentalDate);
			System.DateTime currentTime = System.DateTime.Now;
			System.TimeSpan span = currentTime - registerTime;
			int friend_borrow_period = GameDB.instance.GetBalanceSettingValue("friend_borrow_period");

			if (span.TotalHours >= friend_borrow_period)//어차피 에러발생시 서버에서 처리하므로 굳이 시간단위로 다시 체크할 필요 없음(202)
				return true;

			return false;
		}
	}
	public class GuildRankInfo
	{
		public long srl;															//길드 srl
		public int rank;															//길드 랭크
		public int prevRank;														//이전 길드 랭크
		public string name;															//길드 이름
		public int level;                                                           //길드 레벨
		public int memberCount;														//길드 인원수
		public int maxMemberCount;                                                  //최대 가입가능 인원
		public string notice;
		public int exp;																//주간 경험치
		public int emblemIndex;														//문양 인덱스
		/// <summary>
		/// The weekly exp is read from TEMP_EXP, not from EXP as in GuildInfo.
		/// </summary>
		public GuildRankInfo( Dictionary<string, object> data )
		{
			srl = System.Convert.ToInt64(data["SRL"]);
			rank = System.Convert.ToInt32(data["RANK"]);
			prevRank = System.Convert.ToInt32(data["PREV_RANK"]);
			name = System.Convert.ToString(data["NAME"]);
			level = System.Convert.ToInt32(data["LEVEL"]);
			memberCount = System.Convert.ToInt32(data["MEMBER_COUNT"]);
			maxMemberCount = System.Convert.ToInt32(data["MAX_MEMBER_COUNT"]);
			notice = System.Convert.ToString(data["NOTICE"]);
			exp = System.Convert.ToInt32(data["TEMP_EXP"]);
			emblemIndex = System.Convert.ToInt32(data["EMBLEM_INDEX"]);
		}
	}
	public class GuildDungeonCharacterInfo
	{
		public long srl;
		public int currentHp;
		public bool isDead;
		public string deadTime;
        public bool isJoinedBattle;
        /// <summary>
        /// IS_DEAD and IS_JOINED_BATTLE go through Convert.ToBoolean, which accepts booleans,
        /// numbers (nonzero is true) or the strings True and False; DEAD_TIME is optional and keeps
        /// the 1970 default when absent or null.
        /// </summary>
        public GuildDungeonCharacterInfo( Dictionary<string, object> data )
		{
			deadTime = new System.DateTime(1970, 1, 1).ToString();
			srl = System.Convert.ToInt64(data["CHARACTER_SRL"]);
			currentHp = System.Convert.ToInt32(data["CURRENT_HP"]);
			isDead = System.Convert.ToBoolean(data["IS_DEAD"]);
			if (data.ContainsKey("DEAD_TIME") && data["DEAD_TIME"] != null)
			{
				deadTime = data["DEAD_TIME"].ToString();
			}
            isJoinedBattle = System.Convert.ToBoolean(data["IS_JOINED_BATTLE"]);
        }
	}

	public class GuildDungeonProgressInfo
	{
		public int progressDungeonId;
		public string lastDate;
		
		/// <summary>
		/// Starts at dungeon 1 with the 1970 date.
		/// </summary>
		public GuildDungeonProgressInfo()
		{
			progressDungeonId = 1;
			lastDate = new System.DateTime(1970, 1, 1).ToString();
		}
		
		public GuildDungeonProgressInfo(Dictionary<string, object> data)
		{
			// The defaults are set first so lastDate survives a missing LAST_DATE;
			// progressDungeonId is then overwritten because PROGRESS_DUNGEON_ID is required.
			progressDungeonId = 1;
			lastDate = new System.DateTime(1970, 1, 1).ToString();
			progressDungeonId = System.Convert.ToInt32(data["PROGRESS_DUNGEON_ID"]);
			if(data.ContainsKey("LAST_DATE") && data["LAST_DATE"] != null)
			{
				lastDate = data["LAST_DATE"].ToString();
			}
		}
	}


	public class GuildDungeonProgressUserInfo
    {
		public long gsn;
		public string name;

		public int score;
		public int rank;
		public int progressDungeonId = 1;

		public GuildDungeonProgressUserInfo()
        {

        }

		/// <summary>
		/// rank is not in the reply and stays 0 here; progressDungeonId replaces the field
		/// initializer of 1.
		/// </summary>
		public GuildDungeonProgressUserInfo( Dictionary<string, object> data )
		{
			gsn = System.Convert.ToInt64(data["GSN"]);
			name = System.Convert.ToString(data["NAME"]);
			score = System.Convert.ToInt32(data["SCORE"]);
			progressDungeonId = System.Convert.ToInt32(data["PROGRESS_DUNGEON_ID"]);
		}
	}

	public class GuildDungeonGuildRankInfo
	{
		public long srl;
		public string name;

		public int score;
		public int rank;

		public GuildDungeonGuildRankInfo()
		{
		}

		/// <summary>
		/// rank is not read from the reply and stays 0 after this constructor.
		/// </summary>
		public GuildDungeonGuildRankInfo(Dictionary<string, object> data)
		{
			srl = System.Convert.ToInt64(data["SRL"]);
			name = System.Convert.ToString(data["NAME"]);
			score = System.Convert.ToInt32(data["SCORE"]);
		}
	}

	public class DungeonMemberInfo
    {
		public long gsn; 										// GSN
		public string name;										// 이름
		public int level;										// 레벨
		public int leaderCharacterId;							// 리더 캐릭터 ID
		public int score;										// 점수
		public int progressDungeonId;					        // 진행중인 던전 ID

		public DungeonMemberInfo( Dictionary<string, object> data )
		{
			gsn = System.Convert.ToInt64(data["GSN"]);
			name = System.Convert.ToString(data["NAME"]);
			leaderCharacterId = System.Convert.ToInt32(data["LEADER_CHARACTER_ID"]);
			level = System.Convert.ToInt32(data["LEVEL"]);
			score = System.Convert.ToInt32(data["SCORE"]);
			progressDungeonId = System.Convert.ToInt32(data["PROGRESS_DUNGEON_ID"]);
		}
	}

	public class GuildDungeonGuildInfo
	{
		public long srl;										// 길드 SRL
		public string name;										// 이름
		public int huntingPoint;								// 사냥 포인트
		public int score;										// 점수

		public GuildDungeonGuildInfo(long srl, string name, int huntingPoint, int score)
		{
			this.srl = srl;
			this.name = name;
			this.huntingPoint = huntingPoint;
			this.score = score;
		}

		/// <summary>
		/// The serial comes from GUILD_SRL, unlike the SRL key read by the other guild records.
		/// </summary>
		public GuildDungeonGuildInfo( Dictionary<string, object> data )
		{
			srl = System.Convert.ToInt64(data["GUILD_SRL"]);
			name = System.Convert.ToString(data["NAME"]);
			huntingPoint = System.Convert.ToInt32(data["HUNTING_POINT"]);
			score = System.Convert.ToInt32(data["SCORE"]);
		}
	}

	public class GuildDungeonCharacterStatus
    {
		public int remainHp;                                    // HP 잔량
		public int isDead;                                      // 죽었는가(1==O, 0==X)

		public GuildDungeonCharacterStatus()
		{
		}
	}

	public class GuildShopResetInfo 
	{
		public GuildShopResetType type;									// 초기화 타입
		public int count;										// 초기화 횟수

		public GuildShopResetInfo()
		{
			type = GuildShopResetType.Free;
			count = 0;
		}

		public GuildShopResetInfo( Dictionary<string, object> data )
		{
			// A null dictionary gives a free reset with a count of 0. Otherwise TYPE is cast
			// straight to the enum, so any integer is accepted, including ones no enum member
			// names.
			if (data == null)
			{
				type = GuildShopResetType.Free;
				count = 0;
			}
			else
			{
				type = (GuildShopResetType)System.Convert.ToInt32(data["TYPE"]);
				count = System.Convert.ToInt32(data["COUNT"]);

			}
		}
	}

	public class GuildShopPurchaseInfo
	{
		public int productID;	// 상품상점ID
		public string purchaseDate;					// 구매일시

		/// <summary>
		/// The 1970 default is overwritten by date, so a null date leaves purchaseDate null.
		/// </summary>
		public GuildShopPurchaseInfo(int id, string date)
		{
			purchaseDate = new System.DateTime(1970, 1, 1).ToString();
			productID = id;
			purchaseDate = date;
		}

		public GuildShopPurchaseInfo(Dictionary<string, object> data)
		{
			purchaseDate = new System.DateTime(1970, 1, 1).ToString();
			// A null dictionary gives product 0 with the 1970 purchase date.
			if (data == null)
			{
				productID = 0;
			}
			else
			{
				productID = System.Convert.ToInt32(data["PRODUCT_ID"]);
				if (data.ContainsKey("PURCHASE_DATE") && data["PURCHASE_DATE"] != null)
				{
					purchaseDate = data["PURCHASE_DATE"].ToString();
				}
			}
		}
	}

	public class GuildRankSeasonInfo
	{
		public int season_id;                   // 시즌 id
		public System.DateTime start_time;		// 시즌 시작 날짜
		public System.DateTime end_time;		// 시즌 종료 날짜

		/// <summary>
		/// Both dates are required: Convert.ToString turns a null value into an empty string, which
		/// DateTime.Parse rejects with FormatException.
		/// </summary>
		public GuildRankSeasonInfo(Dictionary<string, object> data)
		{
			season_id = System.Convert.ToInt32(data["SEASON_ID"]);
			start_time = System.DateTime.Parse(System.Convert.ToString(data["START_DATE"]));
			end_time = System.DateTime.Parse(System.Convert.ToString(data["END_DATE"]));
		}
	}

	public class GuildDungeonEnemyCharacterInfo
	{
		public int dungeonId;
		public int index;
		public int currentHp;
		public bool isDead;


		/// <summary>
		/// Hit points come from the HP key and the position from CHARACTER_INDEX; all four keys are
		/// required.
		/// </summary>
		public GuildDungeonEnemyCharacterInfo( Dictionary<string, object> data )
		{
			dungeonId = System.Convert.ToInt32(data["DUNGEON_ID"]);
			index = System.Convert.ToInt32(data["CHARACTER_INDEX"]);
			currentHp = System.Convert.ToInt32(data["HP"]);
			isDead = System.Convert.ToBoolean(data["IS_DEAD"]);
		}
	}

	public class GuildDungeonSeasonInfo
	{
		public int season_id;                   // 시즌 id
		public System.DateTime start_time;		// 시즌 시작 날짜
		public System.DateTime end_time;		// 시즌 종료 날짜

		/// <summary>
		/// Same parsing rules as GuildRankSeasonInfo: both dates must be present and parseable.
		/// </summary>
		public GuildDungeonSeasonInfo(Dictionary<string, object> data)
		{
			season_id = System.Convert.ToInt32(data["SEASON_ID"]);
			start_time = System.DateTime.Parse(System.Convert.ToString(data["START_DATE"]));
			end_time = System.DateTime.Parse(System.Convert.ToString(data["END_DATE"]));
		}
	}

	public class ArrangedMercenaryInfo
	{
		public long characterSrl;
		/// <summary>
		/// GuildAlarm parses regDate to measure how long the mercenary has been arranged.
		/// </summary>
		public string regDate;
		public int rentalCount;

		public ArrangedMercenaryInfo(Dictionary<string, object> data)
		{
			regDate = new System.DateTime(1970, 1, 1).ToString();
			characterSrl = System.Convert.ToInt64(data["CHARACTER_SRL"]);
			if (data.ContainsKey("REG_DATE") && data["REG_DATE"] != null)
			{
				regDate = data["REG_DATE"].ToString();
			}
			rentalCount = System.Convert.ToInt32(data["RENTAL_COUNT"]);
		}

		/// <summary>
		/// Builds a record for a mercenary arranged now on this device: regDate becomes the local
		/// current time, replacing the 1970 default, and rentalCount stays 0.
		/// </summary>
		public ArrangedMercenaryInfo(long srl)
		{
			regDate = new System.DateTime(1970, 1, 1).ToString();
			characterSrl = srl;
			regDate = System.DateTime.Now.ToString();
		}
	}
}
