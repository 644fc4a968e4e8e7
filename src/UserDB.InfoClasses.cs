/*
 * Turns server response dictionaries into typed records for friends, arena and PvP, events,
 * quests, training, shop state and equipped weapons, and keeps the recommended-friend pool on the
 * UserDB instance. Most parsers take a string-keyed dictionary (nested objects arrive as
 * Dictionary<string, object> and arrays as List<object>) and copy fields with Convert calls, so a
 * required key that is missing throws. Several records look up static data on each access through
 * GameDB.instance, or friend profiles through UserDB.instance. The recommended-friend path runs
 * LoadRecommendFriends, which fills recommendFriendList and the scan code.
 * RequestRecommendFriendList sends that scan code back to fetch more entries and merges them, and
 * GetRandomRecommendFriendList returns a shuffled prefix of the pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// 사용자 정보 관리를 하기 위할 데이터베이스 클래스. GSN 기준으로 하나의 사용자 정보를 관리하고
// 사용자에 대한 레벨, 캐릭터 정보등을 가진다.

public partial class UserDB : MonoBehaviour
{
	/// <summary>
	/// Holds a friend-service profile; until a loader overwrites them, nickname reads "noname" and
	/// both messageBlocked and canInvite are true.
	/// </summary>
	public class KakaoUserInfo
	{
		public string			kakaoId = string.Empty;
		public string			nickname = "noname";
		public string			profileUrl = string.Empty;
		public bool				messageBlocked = true;
		public bool				canInvite = true;
		public string			hashedTalkUserId = string.Empty;
	}

	/// <summary>
	/// Returned by UserDB.instance.GetKakaoAppFriend and used by UserFriendInfoBase to resolve a
	/// friend's profile photo and nickname from kakaoId.
	/// </summary>
	public class KakaoFriendInfo : KakaoUserInfo
	{
		public string			friendNickname = string.Empty;
		public bool				supportedDevice = true;
	}
    
	/// <summary>
	/// rank starts at -1 and gsn at 0 until filled; the DateTime fields stay at DateTime.MinValue
	/// if the loader never sets them.
	/// </summary>
	public class ArenaUserInfo
	{
		public long				gsn = 0;
		public int				rank = -1;
		public DateTime			lastBattleTime;
		public int				ignoreCoolTime;
		public int				todayBattleCount;
		public int				prevRank;
		public int				maxRank;
		public DateTime			maxRankTime;

		public int				defenseUnit;
		public int				leaderCharacterID;
		public int				teamPower;

		public DateTime			rewardRcvTime;
	}
    
	/// <summary>
	/// Adds the opponent's display name, level and leader character stats on top of the shared
	/// arena fields.
	/// </summary>
	public class ArenaOppUserInfo : ArenaUserInfo
	{
		public string			name;
		public int				level;

		public int				leaderCharacterLevel;
		public int				leaderCharacterStrength;
	}

	public class ShopPurchaseInfo
	{
		public int 		productID;
		public string 	purchaseDate;

		/// <summary>
		/// The 1970 string is replaced at once by date, so purchaseDate ends up holding date
		/// exactly as passed, null included.
		/// </summary>
		public ShopPurchaseInfo(int id, string date)
		{
			DateTime dt = new DateTime(1970, 1, 1);
			purchaseDate = dt.ToString();

			productID = id;
			purchaseDate = date;
		}

		/// <summary>
		/// With null data the record keeps productID 0 and the 1970-01-01 string formatted by
		/// DateTime.ToString in the current culture. Otherwise PRODUCT_ID is required and
		/// PURCHASE_DATE is optional; a missing or null date keeps that 1970 string.
		/// </summary>
		public ShopPurchaseInfo(Dictionary<string, object> data)
		{
			DateTime dt = new DateTime(1970, 1, 1);
			purchaseDate = dt.ToString();

			if(data == null)
			{
				productID = 0;
				return;
			}

			productID = Convert.ToInt32(data["PRODUCT_ID"]);

			if(data.ContainsKey("PURCHASE_DATE") && data["PURCHASE_DATE"] != null)
			{
				purchaseDate = data["PURCHASE_DATE"].ToString();
			}
		}
	}
	
	/// <summary>
	/// With no data, the type is Free and the count is 0; with data, TYPE and COUNT are both
	/// required.
	/// </summary>
	public class ShopResetInfo
	{
		public GuildShopResetType type;
		public int count;

		public ShopResetInfo()
		{
			type = GuildShopResetType.Free;
			count = 0;
		}

		public ShopResetInfo(Dictionary<string, object> data)
		{
			if(data == null)
			{
				type = GuildShopResetType.Free;
				count = 0;
				return;
			}
			
			// The number is cast to the enum without a range check, so a value with no matching
			// member is still stored as is.
			type = (GuildShopResetType)Convert.ToInt32(data["TYPE"]);
			count = Convert.ToInt32(data["COUNT"]);
		}
	}

    /// <summary>
    /// Only characterID and the two flags are stored; characterInfo is looked up again from GameDB
    /// on every read, so it follows the current static data.
    /// </summary>
    public class UserCharacterIllustBook{
		//도감에 표시되는 종족 순서를 index로 표현
		public int characterID { get; set; }

		public GameDB.CharacterInfo characterInfo
		{
			get
			{
				return GameDB.instance.GetCharacterInfo(this.characterID);
			}
		}

		public bool isMaxLevel = false;

		//보유하고 있는 캐릭터중에 신규에 해당하는 캐릭터인지
		public bool isNew = false;

		/// <summary>
		/// character must be a Dictionary&lt;string, object&gt; that contains CHARACTER_ID and
		/// IS_MAX_LEVEL. Any other object makes chInfo null, and the first index then throws.
		/// </summary>
		public void SetInfo(object character)
		{
			Dictionary<string, object> chInfo = character as Dictionary<string, object>;

			characterID = Convert.ToInt32(chInfo["CHARACTER_ID"]);
			isMaxLevel = System.Convert.ToBoolean(chInfo["IS_MAX_LEVEL"]);
		}

    }
	
	//캐릭터 훈련 정보
	public class UserCharacterTraining
	{
		/// <summary>
		/// Round-trips through MiniJSON: Serialize writes the same five camelCase keys that
		/// Deserialize reads back. Deserialize uses Convert calls because numbers come back boxed
		/// as long or double and arrays as List&lt;object&gt;.
		/// </summary>
		public long characterSrl{get;set;}
		public string startTime{get;set;}
		public float trainingPeriod{get;set;}
		public bool specialTraining{get;set;}
		public List<long> materialSrls = new List<long>();

		public UserCharacterTraining(Dictionary<string,object> data)
		{
			Deserialize(data);
		}

		public UserCharacterTraining(){}

		/// <summary>
		/// Keys must stay identical to the ones in Deserialize, or a saved record can no longer be
		/// read back.
		/// </summary>
		public string Serialize()
		{
			Dictionary<string,object> dic = new Dictionary<string,object>();
			dic.Add("characterSrl", characterSrl);
			dic.Add("startTime", startTime);
			dic.Add("trainingPeriod", trainingPeriod);
			dic.Add("specialTraining", specialTraining);
			dic.Add("materialSrls", materialSrls);

			return MiniJSON.Json.Serialize(dic);
		}

		/// <summary>
		/// All five keys are required, and materialSrls must be a list; a non-list value makes srls
		/// null, and srls.Count then throws. The list is rebuilt rather than appended to, so
		/// calling this again replaces the earlier serials.
		/// </summary>
		public void Deserialize(Dictionary<string,object> data)
		{
			this.characterSrl = Convert.ToInt64(data["characterSrl"]);
			this.startTime = Convert.ToString(data["startTime"]);
			this.trainingPeriod = Convert.ToSingle(data["trainingPeriod"]);
			this.specialTraining = Convert.ToBoolean(data["specialTraining"]);

			List<object> srls = data["materialSrls"] as List<object>;
			this.materialSrls = new List<long>();
			for(int ii = 0 ; ii < srls.Count ; ++ii)
			{
				this.materialSrls.Add(Convert.ToInt64(srls[ii]));
			}
		}

		/// <summary>
		/// Finish time is startTime parsed in the current culture plus trainingPeriod minutes,
		/// compared with the local clock. Example: start 10:00 with period 90 gives a finish of
		/// 11:30. At 11:00, 30 minutes remain, so the status is Training. At 12:00 the remainder is
		/// negative, so the status is Special when specialTraining is set and Complete otherwise.
		/// Empty is returned only if no branch assigns, which cannot happen once the parse
		/// succeeds.
		/// </summary>
		public TrainingStatus GetTrainingStatus()
		{
			TrainingStatus status = TrainingStatus.Empty;

			DateTime finishTime = DateTime.Parse(this.startTime);
			finishTime = finishTime.AddMinutes(this.trainingPeriod);

			TimeSpan remainTime = finishTime.Subtract(DateTime.Now);
			// Subtracting one Now from a later Now gives zero or a tiny negative span, so this
			// works as a zero threshold: any positive remainder means training is still running.
			TimeSpan limitTime = DateTime.Now.Subtract(DateTime.Now);
			if(remainTime.CompareTo(limitTime) > 0)
			{
				status = TrainingStatus.Training;
			}
			else if(specialTraining)
			{
				status = TrainingStatus.Special;
			}
			else
			{
				status = TrainingStatus.Complete;
			}

			return status;
		}
	}

	#region pvp war
	/// <summary>
	/// event_srl and grade start at -1 until the server supplies them; every other counter starts
	/// at 0.
	/// </summary>
	public class PVPWarUserInfo
	{
		public int land;
		public int rank;
		public int rank_point;
		public int attack_win_count;
		public int attack_lost_count;
		public int defense_win_count;
		public int defense_lost_count;
		public int streak_count;
		public int attack_ap;
		public int daily_shield_count;

		public int event_srl = -1;
		public int grade = -1;
		
		public DateTime attack_ap_updated_time;
		public DateTime last_defense_time;
		public DateTime protect_time;
	}
	
	/// <summary>
	/// Tracks six defense towers in two parallel arrays of the same index; levels start at -1 while
	/// durabilities start at 0.
	/// </summary>
	public class PVPWarBuildingInfo
	{
		public int[] defense_tower_level = new int[6];
		public int[] defense_tower_durability = new int[6];
		public int tax_storage_level;
		public int tax_storage_silver;
		public int mercenary;
		public int myBaseID;
		
		public DateTime defense_tower_updated_time;
		public DateTime tax_storage_updated_time;
		
		public PVPWarBuildingInfo()
		{
			for(int ii = 0 ; ii < defense_tower_level.Length ; ++ii)
				defense_tower_level[ii] = -1;
		}
	}

	public class PVPWarRecord
	{
		public int id;
		public int opp_exp;
		public long opp_gsn;
		public string opp_name;
		public int opp_win;
		public int opp_power;
		public int opp_leader_cid;
		public int opp_grade;
		public DateTime record_time;
		public DateTime protect_time;
		public int revenge;			//0로 오면 보복 불가, 1이면 보복 가능
		public int revenge_win;		//0이면 내가 졌음, -1이면 내가 보복대전 중, 1이면 내가 이겼음
		public int revenge_match;	//record_time을 넘겨주면 됨
		public int lost_silver;
		public PvpType pvp_type;
	}

	public class PVPPreSeasonRanker
	{
		public long gsn;
		public string name;
	}
	
	/// <summary>
	/// Each Reward is a (type, value, count) triple. rewardList starts empty, so a grade with no
	/// rewards yields an empty list rather than null.
	/// </summary>
	public class PVPRankingRewardInfo
	{
		public class Reward
		{
			public int type;
			public int value;
			public int count;
		}
		
		public int eventSrl;		//current_ranking_event_id
		public int gradeId;			//ranking_grade_id
		public int conditionType;	//ranking_grade_condition_type
		public int conditionValueMin;	//ranking_grade_condition_value_min
		//입력되지 않으면 -1
		public int conditionValueMax;	//ranking_grade_condition_value_max
		public string rewardName;	//reward_name
		public List<Reward> rewardList = new List<Reward>();
	}
	
	/// <summary>
	/// eventSrl stays -1 until an event is loaded, and rewardInfo starts as an empty list.
	/// </summary>
	public class PVPRankingEvent
	{
		public int totalUserCount;		//총 유저 수
		public string eventName;     	//이벤트 명
		public int eventSrl = -1;		//금번 이벤트 자연키
		public DateTime startDate;   	//이벤트 시작 날짜 (2013-01-01)
		public DateTime endDate;	 	//이벤트 종료 날짜 (2013-01-07)
		public DateTime startTime;   	//이벤트 기간의 랭킹 시작 시간 (2013-01-01 12:00:00.000)
		public DateTime endTime;     	//이벤트 기간의 랭킹 종료 시간 (2013-01-07 12:00:00.000)
		public int mapId;				//지도 ID
		public string tipTextNext;		//다음 이벤트 안내
		public string tipTextCurrent;	//현재 이벤트의 TIP 텍스트
		
		public List<PVPRankingRewardInfo> rewardInfo = new List<PVPRankingRewardInfo>();
	}

	public class PVPRankingEventPrevRecord
	{
		public int rank;	//지난 이벤트에 대한 랭킹, -1이면 랭킹 측정에서 제외된 유저
		public int score;	//지난 이벤트에 대한 랭킹 점수
		public int eventSrl = -1;	//지난 이벤트 key
		public int grade = -1;	//지난 이벤트에 대한 등급
		public List<PVPRankingRewardInfo> rewardInfo = new List<PVPRankingRewardInfo>();
	}

	/// <summary>
	/// training and pvpFailDefense default to on; every other push flag defaults to off.
	/// </summary>
	public class PushOption
	{
		public bool ap;
		public bool taxCrystal;
		public bool taxGold;
		public bool taxSummonStone;
		public bool training = true;
		public bool freeApRecovery;
		public bool pvpShield;
		public bool pvpFailDefense = true;
		public bool pvpSuccessDefense;
		public bool friendGift;
	}
	
	public class InfinityTowerUserInfo
	{
		public int usedTicket;
		public int clearLevel;
	}

	#endregion
	
	public class UserQuestInfo
	{
		public int id;		//퀘스트 ID
		public int count;	//유저 퀘스트 시 얻은 카운트(누적 혹은 반복)
		public int param;	//퀘스트 조건
		public bool isGetReward;	//보상을 받았는지
		public DateTime updateDate;	//갱신일자
		/// <summary>
		/// Compares only the local calendar date of updateDate with today. Returns false when
		/// updateDate falls on today and true otherwise, including the DateTime.MinValue default.
		/// Always returns the opposite of HaveGivenReward.
		/// </summary>
		public bool CanGetReward()
		{
			if(updateDate.Year == DateTime.Now.Year)
			{
				if(updateDate.Month == DateTime.Now.Month)
				{
					if(updateDate.Day == DateTime.Now.Day)
					{
						return false;
					}
				}
			}
			return true;
		}
	
		// 해당 퀘스트에 대한 일일보상을 받았는지
		// true 받았음.
		public bool HaveGivenReward()
		{                       
			if(updateDate.Year == DateTime.Now.Year)
			{
				if(updateDate.Month == DateTime.Now.Month)
				{
					if(updateDate.Day == DateTime.Now.Day)
					{
						return true;
					}
				}
			}
			return false;
		}
	}
	
	#region Boss Raid Rage Stage
	
	/// <summary>
	/// raid_srl and boss_id stay at -1 until a raid is loaded; the HP and user id fields stay at 0.
	/// </summary>
	public class BossRaidInfo
	{
		public long raid_srl = -1;                     //레이드 일련번호
		public int boss_id = -1;                       //보스 ID
		public long boss_max_hp ;                  //보스 최대 HP
		public long boss_hp ;                      //보스 HP
		public int raid_user_count ;              //레이드 참가 유저수
		public long boss_slayer ;                  //보스 킬러
		public long accum_dmg_dealer ;             //누적 대미지 최고 유저
		public long best_dmg_dealer ;              //최고 대미지 유저
		public DateTime end_date ;                 //종료일시
	}

	/// <summary>
	/// Before any server data, raid_ap reads 10 and rank reads -1.
	/// </summary>
	public class BossRaidUserInfo
	{
		public long raid_srl = -1;                     //레이드 일련번호
		public int raid_ap = 10 ;                       //공대 AP
		public int best_damage ;                   //최고 대미지
		public int accum_damage ;                  //누적 대미지
		public int rank = -1;						//랭킹
	}

	/// <summary>
	/// Both indices stay -1 until assigned.
	/// </summary>
	public class CharacterSlotInfo
	{
		public int unitIdx = -1;
		public int slotIdx = -1;
	}
	#endregion

	#region Gate Mission
	public class MonthlyFixedAmountInfo
	{
		public DateTime startDate;                          			//시작 일시
		public DateTime endDate;										//종료 일시
		public int monthAccumulateCount;   								//월 누적 횟수
		public int specialAccumulateCount; 								//스페셜 누적 횟수
		public DateTime lastGetDailyRewardDate;							//예약 기한 (미팅으로 날짜 정한것)
		public DateTime lastGetSpecialRewardDate;						//스페셜에 대한 1회 포인트 획득시 사용
	}
	#endregion

	#region PVP Area
	#endregion	

	// 이벤트 던전 정보 저장
	// event_srl:이벤트 아이디
	// start_date : 이벤트 시작일
	// end_date : 이벤트 종료일
	public class EventDungeonInfo
	{
		/// <summary>
		/// Reward is a struct, so main_reward and sub_reward each hold three zero-filled entries
		/// from construction. Reading an element gives a copy, so a change must be written back
		/// through the array index.
		/// </summary>
		public struct Reward
		{
			public int reward_type;            //보상 종류
			public int reward_value;           //보상 값
			public int reward_count;           //보상 갯수
			public int reward_probability;     //확률
		}

		public long 		event_srl;				//던전 이벤트의 고유번호(PK)
		public int			base_id;	  			//던전 기본 정보의 고유번호(FK)
		public DateTime		startdate;    			//시작일
		public DateTime		enddate;      			//종료일
		public string		name;         			//이름
		public int			ap;           			//AP
		public int			map_feature;  			//맵 특성
		public int			mission_type; 			//미션 타입 1:격파, 2:마을방어, 3:약탈, 
		public int			mission_param;			//미션 조건 1:전체, 2:유닛, 3:캐릭터
		public int			mission_value;			//미션 인수
		public string		mission_desc; 			//미션 설명
		public bool			user_win_kill_leader; 	//승리 조건은 적 쓰러뜨리기?
		public int			turn_limit;   			//턴 제한
		public int			bossmonster_characterId; //보스 캐릭터 id (character.json 에 정의되어 있는 타입이 유지됨)
		public int			bossmonster_hp;			// 보스 몬스터 hp
		public int			bossmonster_level;		// 보스 몬스터 레벨
		public int			bossmonster_strength_grade;	// 보스 몬스터 등급 
		public int			bossmonster_skill_level;	// 보스 몬스터 스킬 강화 레벨
		public int			reward_style; 			//보상 방식 enum
		public int			user_level;
		public int			vip_level;
		public int			once;
		public float 		bossmonster_scale;		// 보스 몬스터 크기
		
		public Reward[]		main_reward = new Reward[3];		// 적을 쓰러뜨리는 것이 목적이 아니고, 데미지 %만큼 메인보상을 담당
		public Reward[]		sub_reward = new Reward[3];			// 적을 쓰러뜨리는데 골인 했을시에 서브 보상으로 던진다.

	}

	// 이벤트 던전 횟수 정보
	public class EventDungeonOnceInfo
	{
		public long event_srl;				//던전 이벤트의 고유번호(FK)
		public int  base_id;				//던전 기본 정보의 고유번호(FK)
	}

	//연속 로그인 이벤트
	public class StraightLoginEvent
	{
		public bool	shown;
		
		/// <summary>
		/// Stored as an untyped object; callers cast it when they read it.
		/// </summary>
		public object eventinfo;	// 이벤트 정보의 스타일이 Notice와 유사해서 캐스팅만 Notice로 함
	}

	public class CustomEvent
	{
        public bool enableEvent; //DB에 체크여부
        public bool enablePVE; //DB에 체크여부
        public long eventsrl; //소재텍스트 test용 : 3078 // 실 서버 이벤트 ID : 18953
        public int eventtype;//1-공지, 2-이벤트, 3-NEW이벤트
        public string eventname; //소재텍스트
        public string imageUrl; //이벤트 이미지 URL
        public string imageName; //이벤트 이미지 File Path
        public string endDate;//종료일
        public string startTime; //시작일
        public string endTime; //종료일
        public string pveEndTime; //종료일
        public bool downloaded;//다운로딩 되었는지
    }
    
	//크로스 프로모션
	public class CrossPromotion
	{
		public long	noticeSrl;
		public string url;
		public int tgameId;
		
		/// <summary>
		/// cp must be a Dictionary&lt;string, object&gt; with NOTICE_SRL, URL and TGAME_ID; the as
		/// cast gives null for any other type, and the first index then throws.
		/// </summary>
		public CrossPromotion(object cp)
		{
			Dictionary<string, object> tmp = cp as Dictionary<string, object>;
			this.noticeSrl = System.Convert.ToInt64(tmp["NOTICE_SRL"]);
			this.url = System.Convert.ToString(tmp["URL"]);
			this.tgameId = System.Convert.ToInt32(tmp["TGAME_ID"]);
		}
	}
	
	//게임 셋업 정보값 테이블
	public class GameSetupInfo
	{
		public string value1;
		public string value2;
	}

	#region Raid Boss Reward
	/// <summary>
	/// reward_type, reward_value and reward_count are parallel arrays, so entry i of each describes
	/// the same reward. Up to three rewards fit.
	/// </summary>
	public class RaidBossReward
	{
		public int				boss_id;				//보스 ID
		public string			name;						//이름
		public int				condition_type;				//보상종류 1:순위 2:격파유저 3!등수!
		public int				condition_value_max;			//격파포인트 : [최대값]
		public int				condition_value_min;			//격파포인트 : [최소값]
		public int				condition_ranking_max;		//순위타입:[최대값]
		public int				reward_batch_id;				//보상 타입
		public int[]			reward_type = new int[3];			//보상 종류
		public int[]			reward_value = new int[3];			//보상 값
		public int[]			reward_count = new int[3];			//보상 갯수
	}

	#endregion

	public class UserDungeonInfo
	{
		public int dungeon_progress;	//현재 진행 스테이지(던전 스테이지)
		public int clr_dungeon_progress;	//클리어 진행 스테이지
		public uint cleared_dungeon;		//클리어한 스테이지
		public uint today_clear_dungeon;	//오늘 클리어한 스테이지(가이드용)
		public int cooltime_count;	//쿨타임 처리 없이 AP 소모 가능 횟수
		public DateTime lastTime;		//최종 갱신일

		/// <summary>
		/// Every key is required. LAST_DATE goes through DateTime.Parse in the current culture, so
		/// text that cannot be parsed throws FormatException.
		/// </summary>
		public void SetInfo(Dictionary<string,object> info)
		{
			this.dungeon_progress = Convert.ToInt32(info["DUNGEON_PROGRESS"]);
			this.clr_dungeon_progress = Convert.ToInt32(info["CLR_DUNGEON_PROGRESS"]);
			// The value is read as a signed int and then cast to uint, so a negative input wraps
			// around; for example, -1 becomes 4294967295. A value too large for int throws
			// OverflowException in Convert.ToInt32.
			this.cleared_dungeon = (uint)Convert.ToInt32(info["CLEARED_DUNGEON"]);
			this.today_clear_dungeon = (uint)Convert.ToInt32(info["TODAY_CLEAR_DUNGEON"]);
			this.cooltime_count = Convert.ToInt32(info["COOLTIME_COUNT"]);
			string strLastTime = Convert.ToString(info["LAST_DATE"]);
			this.lastTime = DateTime.Parse(strLastTime);
		}
	}

	public class UserFriendInfoBase
	{
		public long gsn;			//커뮤니티 키
		public string name;			//캐릭 명
		public string kakaoId;		//카카오SDK 키
		public int level;			//레벨
		public bool isReceiveKakao;	//카카오톡으로 AP를 수신할 지 여부
		public int teampower;		//전투력
		public UserOwnedCharacter leaderCharacter;	//주력 캐릭터

		/// <summary>
		/// FRIEND_GSN, FRIEND_NAME and LEVEL are required. KAKAO_ID and IS_RECEIVE_KAKAO are
		/// optional, with defaults of empty and true. The leader character is built only when
		/// CHARACTER_SRL is present, and no LEADER_INFO stats are applied here.
		/// </summary>
		public virtual void SetInfo(object friendItem)
		{
			Dictionary<string, object> tmp = friendItem as Dictionary<string, object>;
		
			this.gsn = Convert.ToInt64(tmp["FRIEND_GSN"]);
			this.name = (tmp["FRIEND_NAME"]).ToString();
			this.level = Convert.ToInt32(tmp["LEVEL"]);
			
			// A missing or null id is stored as an empty string, which makes IsKakaoFriend return
			// false for this friend.
			if(tmp.ContainsKey("KAKAO_ID") && (tmp["KAKAO_ID"]) != null)
			{
				this.kakaoId = (tmp["KAKAO_ID"]).ToString();
			}
			else
			{
				this.kakaoId = string.Empty;
			}
			
			if(tmp.ContainsKey("IS_RECEIVE_KAKAO") && tmp["IS_RECEIVE_KAKAO"] != null)
			{
				this.isReceiveKakao = Convert.ToBoolean(tmp["IS_RECEIVE_KAKAO"]);
			}
			else
			{
				this.isReceiveKakao = true;	// 카카오 프렌드가 아닐경우도 true
			}

			// Only the presence of the key is checked. A null value converts to 0, and
			// CHARACTER_ID, STRENGTH_GRADE and CHAR_EXP must then also exist.
			if(tmp.ContainsKey("CHARACTER_SRL"))
			{
				long srl = Convert.ToInt64(tmp["CHARACTER_SRL"]);
				int cid = Convert.ToInt32(tmp["CHARACTER_ID"]);
				int strengthGrade = Convert.ToInt32( tmp["STRENGTH_GRADE"]);
				int exp = Convert.ToInt32(tmp["CHAR_EXP"]);
				leaderCharacter = new UserOwnedCharacter(srl, cid, strengthGrade, exp);
			}
			else
			{
				leaderCharacter = null;
			}
		}

		#region Kakao Method
		/// <summary>
		/// True only for a non-null, non-empty kakaoId; the empty default set by SetInfo counts as
		/// no link.
		/// </summary>
		public bool IsKakaoFriend()
		{
			if(kakaoId != null && kakaoId.Length > 0)
				return true;

			return false;
		}

		/// <summary>
		/// Returns an empty string when the friend has no id, or when UserDB.instance has no
		/// matching entry for that id.
		/// </summary>
		public string GetKakaoPhotoUrl()
		{
			string photoUrl = string.Empty;
			if(IsKakaoFriend())
			{
				KakaoFriendInfo kakaoFriend = UserDB.instance.GetKakaoAppFriend(kakaoId);
				if(kakaoFriend != null)
				{
					photoUrl = kakaoFriend.profileUrl;
				}
			}
			
			return photoUrl;
		}

		public string GetKakaoNick()
		{
			string nick = string.Empty;
			if(IsKakaoFriend())
			{
				KakaoFriendInfo kakaoFriend = UserDB.instance.GetKakaoAppFriend(kakaoId) as KakaoFriendInfo;
				if(kakaoFriend != null)
				{
					nick = kakaoFriend.nickname;
				}
			}
			
			return nick;
		}

		/// <summary>
		/// Gate for sending through the messaging service: it returns false and shows an OK popup
		/// either when the friend has no id or when isReceiveKakao is off. It shows nothing when it
		/// returns true.
		/// </summary>
		public bool CheckReceiveKakao()
		{
			if(!this.IsKakaoFriend())
			{
				CommonTools.MessageBox(Localization.instance.Get("NO_KAKAO_USER")
					, UIPopupType.OK, null, null, null, false);
				return false;
			}
			
			if(this.isReceiveKakao)
			{
				return true;
			}
			else
			{
				CommonTools.MessageBox("REJECT_KAKAO_MESSAGE"
					, UIPopupType.OK, null, null, null, false);
				return false;
			}
		}
		#endregion // Kakao Method
	}
	
	public class UserFriendInfo : UserFriendInfoBase
	{
		public FRIEND_STATE state;	//친구 상태
		public string matchResult;
		public string matchDate;
		public string unitRentalDate;
		public string sendApTime;
		public int maze;
		public string lastLoginTime;
		public int pvpGrade;	//pvp grade

		/// <summary>
		/// unitRentalDate starts as a 1970 string, so IsRentalable finds a very large gap until a
		/// real date arrives; sendApTime stays null, so IsSendAp returns true.
		/// </summary>
		public UserFriendInfo()
		{
			matchDate = string.Empty;
			DateTime dt = new DateTime(1970, 1, 1);
			unitRentalDate = dt.ToString();
		}

		/// <summary>
		/// Does not call the base method; it repeats the identity parsing and adds live state.
		/// FRIEND_STATE, LEVEL and MAZE are required here as well. The leader character is also
		/// given the stats from LEADER_INFO.
		/// </summary>
		public override void SetInfo(object friendItem)
		{
			Dictionary<string, object> tmp = friendItem as Dictionary<string, object>;
		
			#region 기본 정보
			
			this.gsn = Convert.ToInt64(tmp["FRIEND_GSN"]);
			this.name = (tmp["FRIEND_NAME"]).ToString();
			
			if(tmp.ContainsKey("KAKAO_ID") && (tmp["KAKAO_ID"]) != null)
			{
				this.kakaoId = (tmp["KAKAO_ID"]).ToString();
			}
			else
			{
				this.kakaoId = string.Empty;
			}
			
			if(tmp.ContainsKey("IS_RECEIVE_KAKAO") && tmp["IS_RECEIVE_KAKAO"] != null)
			{
				this.isReceiveKakao = Convert.ToBoolean(tmp["IS_RECEIVE_KAKAO"]);
			}
			else
			{
				this.isReceiveKakao = true;	// 카카오 프렌드가 아닐경우도 true
			}
			
			#endregion
			
			#region 실시간 갱신 정보
			
			//런타임에서 정보 갱신이 일어날 수 있으므로 항상 갱신하도록 한다.
			this.state = (FRIEND_STATE)System.Convert.ToInt32(tmp["FRIEND_STATE"]);
			
			// A true MATCH_RESULT maps to "WIN" and false to "LOSE"; a missing or null value maps
			// to "NONE", so an earlier result is cleared.
			if(tmp.ContainsKey("MATCH_RESULT") && tmp["MATCH_RESULT"] != null)
			{
				if(Convert.ToBoolean(tmp["MATCH_RESULT"]) == false)
					this.matchResult = "LOSE";
				else
					this.matchResult = "WIN";
			}
			else
			{
				this.matchResult = "NONE";
			}

			// Each optional date is overwritten only when the key is present and non-null, so a
			// later call without it keeps the value from an earlier call.
			if(tmp.ContainsKey("MATCH_DATE") && tmp["MATCH_DATE"] != null)
			{
				this.matchDate = tmp["MATCH_DATE"].ToString();
			}

			if(tmp.ContainsKey("UNIT_RENTAL_DATE") && tmp["UNIT_RENTAL_DATE"] != null)
			{
				this.unitRentalDate = tmp["UNIT_RENTAL_DATE"].ToString();
			}
			if(tmp.ContainsKey("SEND_AP_TIME") && tmp["SEND_AP_TIME"] != null)
			{
				this.sendApTime = tmp["SEND_AP_TIME"].ToString();
			}

			if(tmp.ContainsKey("LAST_LOGIN_TIME") && tmp["LAST_LOGIN_TIME"] != null)
			{
				this.lastLoginTime = tmp["LAST_LOGIN_TIME"].ToString();
			}
			
			this.level = Convert.ToInt32(tmp["LEVEL"]);
			this.maze = Convert.ToInt32(tmp["MAZE"]);
			
			if(tmp.ContainsKey("CHARACTER_SRL"))
			{
				long srl = Convert.ToInt64(tmp["CHARACTER_SRL"]);
				int cid = Convert.ToInt32(tmp["CHARACTER_ID"]);
				int strengthGrade = Convert.ToInt32( tmp["STRENGTH_GRADE"]);
				int exp = Convert.ToInt32(tmp["CHAR_EXP"]);
				Dictionary<string, object> leaderStats = tmp["LEADER_INFO"] as Dictionary<string, object>;
			
				this.leaderCharacter = new UserDB.UserOwnedCharacter(srl, cid, strengthGrade, exp);
				this.leaderCharacter.Deserialize(leaderStats);
			}
			else
			{
				leaderCharacter = null;
			}

			// When PVP_GRADE is absent, the earlier grade is kept, or 0 on a new object.
			if(tmp.ContainsKey("PVP_GRADE"))
				this.pvpGrade = Convert.ToInt32(tmp["PVP_GRADE"]);

			#endregion
		}

		/// <summary>
		/// Requires a leader character and the ACCEPT state. Beyond that, renting is allowed when
		/// no date is stored, or when the hours since the last rental reach the
		/// friend_borrow_period setting. Example: with a period of 24, a rental 30 hours ago gives
		/// 30 &gt;= 24, so true; a rental 10 hours ago gives false.
		/// </summary>
		public bool IsRentalable()
		{
			if(leaderCharacter == null || state != FRIEND_STATE.ACCEPT)
				return false;
			
			if(unitRentalDate == null)
				return true;

			// Parses in the current culture, the same culture used to format the 1970 default in
			// the constructor.
			DateTime dtRentalDate = DateTime.Parse(unitRentalDate);
			DateTime today = DateTime.Now;
			TimeSpan gap = today - dtRentalDate;
			int period = GameDB.instance.GetBalanceSettingValue("friend_borrow_period");

			if(gap.TotalHours >= period)
				return true;

			return false;
		}
		
		/// <summary>
		/// True when AP was never sent, or was last sent on a different local calendar day; false
		/// for an earlier send today. The time of day is ignored.
		/// </summary>
		public bool IsSendAp()
		{
			if(sendApTime == null)
				return true;
			
			DateTime dtRentalDate = DateTime.Parse(sendApTime);
			DateTime today = DateTime.Now;
			if (today.Year != dtRentalDate.Year
				|| today.Month != dtRentalDate.Month
				|| today.Day != dtRentalDate.Day)
			{
				return true;
			}
			
			return false;
		}

		// pvp grade icon path
		public string GetPvPGradeIconName()
		{
			switch (this.pvpGrade)
			{
			case 0:	return "ClassIcon_0";
			case 1:	return "ClassIcon_1";
			case 2:	return "ClassIcon_2";
			case 3:	return "ClassIcon_3";
			case 4:	return "ClassIcon_4";
			case 5:	return "ClassIcon_5";
			case 6:	return "ClassIcon_6";
			case 7:	return "ClassIcon_7";
			case 8:	return "ClassIcon_8";
			case 9:	return "ClassIcon_9";
			case 10: return "ClassIcon_10";
			default: return "ClassIcon_0";
			}
		}
	}

	// 타인
	public class RecommendFrindInfo
	{
		public long			gsn;			//커뮤니티 키
		public string		name;			//캐릭 명
		public int			level;			//레벨
		public UserDB.UserOwnedCharacter leaderCharacter;	//주력 캐릭터

		/// <summary>
		/// GSN, NAME, EXP and LEADER_INFO are required keys. The level is derived from EXP through
		/// GameDB, not read from the data. The leader is built only when LEADER_INFO is a
		/// dictionary and is left null otherwise.
		/// </summary>
		public virtual void SetInfo(object friendItem)
		{
			Dictionary<string, object> tmp = friendItem as Dictionary<string, object>;
			
			this.gsn = Convert.ToInt64(tmp["GSN"]);
			this.name = (tmp["NAME"]).ToString();
			this.level = GameDB.instance.GetUserLevelByExp(Convert.ToInt32(tmp["EXP"]));
            this.leaderCharacter = null;

            Dictionary<string, object> leaderDic = tmp["LEADER_INFO"] as Dictionary<string, object>;
            if (leaderDic != null)
            {
                this.leaderCharacter = new UserDB.UserOwnedCharacter(leaderDic);
            }
		}
	}


	#region Guild Info

	public class UserGuildInfo
	{
		public long			guildSrl = -1;
		public long			masterGsn = -1;

		public GuildJoinStatus joinStatus;

		public int			praiseCount;

		public int			seasonId;
		public int			dungeonSeasonId;

		/// <summary>
		/// Resets only guildSrl and masterGsn to -1; joinStatus, praiseCount and the season ids
		/// keep their values.
		/// </summary>
		public void Clear()
		{
			guildSrl = -1;
			masterGsn = -1;
		}
	}

	#endregion Guild Info

	#region WeaponSlot
	
	public class SkillData
	{
		public int id;
		public int level;
		
		public SkillData(int id, int level)
		{
			this.id = id;
			this.level = level;
		}
	}
	
	// 웬만하면 외부에서 사용하지 말 것. WeaponSlot을 사용할 것.
	public class WeaponSlotData
	{
		public int id = -1;

		public WeaponSlotData(int id, int strengthGrade = 0)
		{
			this.id = id;
			this.strengthGrade = strengthGrade;
		}

		public GameDB.WeaponInfo weaponInfo
		{
			get
			{
				return GameDB.instance.GetWeaponInfo(id);
			}
		}

		public int strengthGrade;
		
		/// <summary>
		/// Returns 0 when the id has no GameDB entry; otherwise it returns the stat for
		/// strengthGrade.
		/// </summary>
		public int GetStatValue()
		{
			if(weaponInfo != null)
				return weaponInfo.GetStatValueByStrengthGrade(strengthGrade);
			
			return 0;
		}
	}

	public partial class WeaponSlot
	{
		/// <summary>
		/// The constructor fills all four slot types, so direct indexing by these types in
		/// GetWeaponCount and ReleaseWeapon finds an entry.
		/// </summary>
		private Dictionary<WeaponSlotType, WeaponSlotData> weaponSlot = new Dictionary<WeaponSlotType, WeaponSlotData>();
		
		public WeaponSlot()
		{
			weaponSlot.Add(WeaponSlotType.Attack, new WeaponSlotData(-1, 0));
			weaponSlot.Add(WeaponSlotType.Defense, new WeaponSlotData(-1, 0));
			weaponSlot.Add(WeaponSlotType.Accessory, new WeaponSlotData(-1, 0));
			weaponSlot.Add(WeaponSlotType.RuneStone, new WeaponSlotData(-1, 0));
		}

		/// <summary>
		/// Counts the slots whose id resolves in GameDB, so the result ranges from 0 to 4.
		/// </summary>
		public int GetWeaponCount()
		{
			int count = 0;
			count += weaponSlot[WeaponSlotType.Attack].weaponInfo == null ? 0 : 1;
			count += weaponSlot[WeaponSlotType.Defense].weaponInfo == null ? 0 : 1;
			count += weaponSlot[WeaponSlotType.Accessory].weaponInfo == null ? 0 : 1;
			count += weaponSlot[WeaponSlotType.RuneStone].weaponInfo == null ? 0 : 1;
			return count;
		}
		
		public void SetWeaponSlot(WeaponSlot slot)
		{
			// GetEquipWeaponData returns null for empty slots, so those slots get a fresh id -1
			// entry instead.
			weaponSlot[WeaponSlotType.Attack] = slot.GetEquipWeaponData(WeaponSlotType.Attack) ?? new WeaponSlotData(-1, 0);
			weaponSlot[WeaponSlotType.Defense] = slot.GetEquipWeaponData(WeaponSlotType.Defense) ?? new WeaponSlotData(-1, 0);
			weaponSlot[WeaponSlotType.Accessory] = slot.GetEquipWeaponData(WeaponSlotType.Accessory) ?? new WeaponSlotData(-1, 0);
			weaponSlot[WeaponSlotType.RuneStone] = slot.GetEquipWeaponData(WeaponSlotType.RuneStone) ?? new WeaponSlotData(-1, 0);
		}
		
		// 장비된 무기 정보를 얻는다. 없을 경우 null을 리턴한다.
		public WeaponSlotData GetEquipWeaponData(WeaponSlotType type)
		{
			if(weaponSlot.ContainsKey(type) == false)
				return null;

			if(weaponSlot[type].weaponInfo == null)
				return null;
			
			return weaponSlot[type];
		}

		/// <summary>
		/// Replaces the slot without checking that the weapon's own slot type matches type, and
		/// always returns true.
		/// </summary>
		public bool EquipWeapon(WeaponSlotType type, WeaponSlotData data)
		{
			weaponSlot[type] = data;
			return true;
		}
		
		public bool EquipWeapon(WeaponSlotType type, int weaponID)
		{
			WeaponSlotData data = new WeaponSlotData(weaponID, 0);
			
			weaponSlot[type] = data;
			return true;
		}

		/// <summary>
		/// Clears the slot only when the equipped id matches. Example: with weapon 5 equipped,
		/// releasing 7 returns false and leaves 5 in place.
		/// </summary>
		public bool ReleaseWeapon(WeaponSlotType type, int weaponID)
		{
			if(weaponSlot[type].id == weaponID)
			{
				weaponSlot[type] = new WeaponSlotData(-1, 0);
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// Returns 0 for an empty slot or an unknown id, so callers can add the stat without
		/// checking.
		/// </summary>
		private int GetWeaponStat(WeaponSlotType type)
		{
			WeaponSlotData data = GetEquipWeaponData(type);

			if(data == null)
				return 0;

			if(data.weaponInfo == null)
				return 0;

			return data.GetStatValue();
		}
		
		public int GetAttackWeaponStat()
		{
			return GetWeaponStat(WeaponSlotType.Attack);
		}
		
		public int GetDefenseWeaponStat()
		{
			return GetWeaponStat(WeaponSlotType.Defense);
		}
		
		public int GetAccesoryWeaponStat()
		{
			return GetWeaponStat(WeaponSlotType.Accessory);
		}
		
		public int GetRuneStoneWeaponStat()
		{
			return GetWeaponStat(WeaponSlotType.RuneStone);
		}

		/// <summary>
		/// Returns -1 for an empty slot; otherwise it returns the weapon's stat_type from GameDB.
		/// </summary>
		public int GetAccesoryWeaponType()
		{
			WeaponSlotData data = GetEquipWeaponData(WeaponSlotType.Accessory);
			
			if(data == null)
				return -1;
			
			if(data.weaponInfo == null)
				return -1;
			
			return data.weaponInfo.stat_type;
		}

		public int GetRuneStoneWeaponType()
		{
			WeaponSlotData data = GetEquipWeaponData(WeaponSlotType.RuneStone);
			
			if(data == null)
				return -1;
			
			if(data.weaponInfo == null)
				return -1;
			
			return data.weaponInfo.stat_type;
		}

		/// <summary>
		/// weaponID must exist in GameDB, because the target slot comes from weaponInfo.slot_type.
		/// The new data then replaces whatever is in that slot, with the given strengthGrade.
		/// </summary>
		public void StrengthUpgrade(int weaponID, int strengthGrade)
		{
			WeaponSlotData data = new WeaponSlotData(weaponID, strengthGrade);

			EquipWeapon((WeaponSlotType)data.weaponInfo.slot_type, data);
		}
	}

	#endregion WeaponSlot

	#region Free Character

	/// <summary>
	/// Created on the first read and reused after that, so callers never see null.
	/// </summary>
	public FreeCharacter freeCharacter
	{
		get
		{
			if(this._freeCharacter == null)
				this._freeCharacter = new FreeCharacter();
			
			return this._freeCharacter;
		}
		
	}

	#endregion

	// 추천 친구
	public bool LoadRecommendFriends(Dictionary<string, object> data, bool clearExisting = true)
	{
		if(data == null || !data.ContainsKey("RECOMMEND_FRIENDS"))
		{
			CommonTools.Log(Localization.instance.Get("HAVENT_RECOMMEND_FRIEND_INFO"));
			return false;
		}
		
		if(clearExisting)
		{
			//1. 모든 리스트 삭제
			recommendFriendList.Clear();
		}

		List<object> recommend_friends_list = data["RECOMMEND_FRIENDS"] as List<object>;

		foreach(object item in recommend_friends_list)
		{
			RecommendFrindInfo info = new RecommendFrindInfo();
			info.SetInfo(item);

			if(clearExisting || !recommendFriendList.ContainsKey(info.gsn))
			{
				recommendFriendList.Add(info.gsn, info);
			}
			else
			{
				recommendFriendList[info.gsn] = info;
			}
		}

		// Unboxes straight to long, so RECOMMEND_FRIENDS_SCAN_CODE must be present and boxed as a
		// long; it is then narrowed to int. This code is what RequestRecommendFriendList sends to
		// fetch the next batch.
		_recommendFriendScanCode = (int)((long)data["RECOMMEND_FRIENDS_SCAN_CODE"]);

		CommonTools.Log("LoadRecommendFriends Complete: "+recommendFriendList.Count);
		
		return true;
	}
	
	/// <summary>
	/// Fisher-Yates shuffle in place. Example with three items: n becomes 2, k is drawn from 0 to
	/// 2, and items k and 2 are swapped; then n becomes 1, and items 0 and 1 are swapped or not. A
	/// new Random is created on each call.
	/// </summary>
	private List<RecommendFrindInfo> GetShuffleRecommendFriendList()
	{
		List<RecommendFrindInfo> retList = GetRecommendFriendList();
		
		System.Random rand = new System.Random();

		int n = retList.Count;
		while (n > 1)
		{
            n--;
			int k = rand.Next(n+1);
			RecommendFrindInfo value = retList[k];
			retList[k] = retList[n];
			retList[n] = value;
		}
		
		return retList;
	}

	/// <summary>
	/// Returns null for an empty pool; otherwise it returns the first friendCount entries of a
	/// shuffle. A pool of 10 with a count of 3 gives 3; a pool of 2 gives 2. The break comes after
	/// the add, so a friendCount of 0 or less still returns one entry.
	/// </summary>
	public List<RecommendFrindInfo> GetRandomRecommendFriendList(int friendCount)
	{
		if(recommendFriendList == null)
			return null;

		if(recommendFriendList.Count == 0)
			return null;

		List<RecommendFrindInfo> list = GetShuffleRecommendFriendList();
		List<RecommendFrindInfo> ret = new List<RecommendFrindInfo>();

		for(int ii = 0 ; ii < list.Count ; ++ii)
		{
			ret.Add(list[ii]);

			if(ii >= (friendCount - 1))
				break;
		}

		return ret;
	}

	/// <summary>
	/// Removing a gsn that is not in the pool does nothing.
	/// </summary>
	public void RemoveRecommendFriend(long friendGsn)
	{
		this.recommendFriendList.Remove(friendGsn);
	}

	/// <summary>
	/// When the pool already holds at least reqCount entries, the callback runs at once and
	/// synchronously. Otherwise a coroutine requests more with the stored scan code, merges a
	/// successful response without clearing, and runs the callback whether or not an error came
	/// back.
	/// </summary>
	public void RequestRecommendFriendList(int reqCount, System.Action callback)
	{
		if(reqCount <= this.recommendFriendList.Count)
		{
			if(callback != null)
				callback();

			return;
		}
		
		StartCoroutine(
			NetworkManager.instance.RequestRecommendFriendList(
			this.gsn, _recommendFriendScanCode, (data, error)=>
			{
				if(string.IsNullOrEmpty(error))
				{
					this.LoadRecommendFriends(data, false);
				}
				
				if(callback != null)
					callback();
			})
		);
	}
}
