using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class UserDB : MonoBehaviour
{
// constant variables ///////////////////////////////////////
	///<summary>
	/// the version of the UserDB
	/// if it's increased,
	/// the user data(LocalUserData) will be reset automatically
	/// (field of canGetDB is gonna be initilized) 
	///</summary>
	public const int version = 6;		
	/// <summary>
	/// Six character slots per party; userPartyCharacterCount, InitUnitList and ClearUnitList all
	/// iterate with this bound, and guildDungeonCharacterSlot starts with six -1 entries to match.
	/// </summary>
	public const int CharacterSlotMax = 6;
	/// <summary>
	/// Number of parties (units). InitUnitList creates one slot list per unit index
	/// 0..UnitSlotMax-1, which is the 0~2 range used by activeUnit and defenseUnit.
	/// </summary>
	public const int UnitSlotMax = 3;

	// static variables /////////////////////////////////////////////////////
	public static readonly string[] GradeStrings = new string[] { "C", "C+", "B", "B+", "A", "A+", "S", "S+" };

	// member variable ////////////////////////////////////////

	#region 카카오톡
	public KakaoUserInfo kakaoInfo = new KakaoUserInfo();
	Dictionary<string, KakaoFriendInfo> _kakaoAppFriendList = new Dictionary<string, KakaoFriendInfo>();
	Dictionary<string, KakaoFriendInfo> _kakaoNonAppFriendList = new Dictionary<string, KakaoFriendInfo>();
	List<string> _newKakaoFriends = new List<string>();
	public int kakaoAppFriendCount { get { return _kakaoAppFriendList.Count; } }

	public void SetKakaoInfo(KakaoUserInfo _kakaoInfo) { this.kakaoInfo = _kakaoInfo; }

	public KakaoFriendInfo GetKakaoAppFriend(string kakaoId)
	{
		if (_kakaoAppFriendList.ContainsKey(kakaoId))
			return _kakaoAppFriendList[kakaoId];
		return null;
	}

	public bool HasKakaoAppFriend(string kakaoId)
	{
		if (_kakaoAppFriendList.ContainsKey(kakaoId))
			return true;
		return false;
	}

	public KakaoFriendInfo GetKakaoNonAppFriend(string kakaoId)
	{
		if (_kakaoNonAppFriendList.ContainsKey(kakaoId))
			return _kakaoNonAppFriendList[kakaoId];
		return null;
	}

	public bool HasKakaoNonAppFriend(string kakaoId)
	{
		if (_kakaoNonAppFriendList.ContainsKey(kakaoId))
			return true;
		return false;
	}

	public void AddKakaoAppFriend(KakaoFriendInfo kakaoFriend)
	{
		// Duplicate kakaoIds are ignored, so a friend is never queued twice in _newKakaoFriends.
		if (GetKakaoAppFriend(kakaoFriend.kakaoId) == null)
		{
			_kakaoAppFriendList.Add(kakaoFriend.kakaoId, kakaoFriend);

			//친구 목록에 없으면 새로운 친구로 취급한다.
			if (friendListForKakaoSync.ContainsKey(kakaoFriend.kakaoId) == false)
			{
				// A friend counts as new only when they are absent from friendListForKakaoSync at
				// the moment of adding, so that dictionary must be loaded before app friends are
				// added, or every friend is reported as new.
				_newKakaoFriends.Add(kakaoFriend.kakaoId);
			}
		}
	}

	public void AddKakaoNonAppFriend(KakaoFriendInfo kakaoFriend)
	{
		if (GetKakaoNonAppFriend(kakaoFriend.kakaoId) == null)
		{
			_kakaoNonAppFriendList.Add(kakaoFriend.kakaoId, kakaoFriend);
		}
	}

	public List<KakaoFriendInfo> GetAllKakaoAppFriendList()
	{
		// Returns a copy, so adding to or removing from the result does not affect the stored
		// friends.
		return new List<KakaoFriendInfo>(_kakaoAppFriendList.Values);
	}

	public List<string> GetNewKakaoFriends()
	{
		// Returns the live list rather than a copy; callers that modify it change the stored
		// new-friend set.
		return _newKakaoFriends;
	}
	public int newKakaoFriendsCount { get { return _newKakaoFriends.Count; } }

	public List<KakaoFriendInfo> GetAllKakaoNonAppFriendList()
	{
		return new List<KakaoFriendInfo>(_kakaoNonAppFriendList.Values);
	}

	public int kakaoNonAppFriendCount { get { return _kakaoNonAppFriendList.Count; } }
#endregion 카카오톡

	#region 아레나
	public ArenaUserInfo arenaUserInfo = new ArenaUserInfo();
	public Dictionary<int, ShopPurchaseInfo> arenaShopPurchaseInfoList = new Dictionary<int, ShopPurchaseInfo>();
	public ShopResetInfo arenaShopResetInfo;

	public void LoadArenaInfo(Dictionary<string, object> arenaInfo)
	{
		if (arenaInfo == null)
		{
			return;
		}
				   
		// Every key is read with the indexer, so a response missing any of these keys throws
		// KeyNotFoundException partway through, leaving arenaUserInfo partly updated. A null
		// dictionary leaves it unchanged.
		arenaUserInfo.gsn = Convert.ToInt64(arenaInfo["GSN"]);
		arenaUserInfo.rank = Convert.ToInt32(arenaInfo["RANK"]);
		// DateTime.Parse uses the current culture and throws FormatException on unparsable text.
		arenaUserInfo.lastBattleTime = DateTime.Parse(Convert.ToString(arenaInfo["LAST_BATTLE_TIME"]));
		arenaUserInfo.ignoreCoolTime = Convert.ToInt32(arenaInfo["IGNORE_COOL_TIME"]);
		arenaUserInfo.todayBattleCount = Convert.ToInt32(arenaInfo["TODAY_BATTLE_COUNT"]);
		arenaUserInfo.prevRank = Convert.ToInt32(arenaInfo["PREV_RANK"]);
		arenaUserInfo.maxRank = Convert.ToInt32(arenaInfo["MAX_RANK"]);
		arenaUserInfo.maxRankTime = DateTime.Parse(Convert.ToString(arenaInfo["MAX_RANK_TIME"]));
		arenaUserInfo.defenseUnit = Convert.ToInt32(arenaInfo["DEFENSE_UNIT"]);
		arenaUserInfo.leaderCharacterID = Convert.ToInt32(arenaInfo["LEADER_CID"]);
		arenaUserInfo.teamPower = Convert.ToInt32(arenaInfo["POWER"]);
		arenaUserInfo.rewardRcvTime = DateTime.Parse(Convert.ToString(arenaInfo["REWARD_RCV_TIME"]));

	}
	#endregion 아레나
	#region 캐릭터 도감
	/// <summary>
	/// Two-level map: character class type, then character ID to the collection entry. Class lookup
	/// goes through GameDB, so a character with no GameDB info can never be stored.
	/// </summary>
	Dictionary<int, Dictionary<int, UserCharacterIllustBook>> _characterIllustBook = new Dictionary<int, Dictionary<int, UserCharacterIllustBook>>(); //key(ClassType), value(key(캐릭터 ID), value(유저 캐릭터 도감))
	public int GetClassIllustBookCount(int classType)
	{

		if (_characterIllustBook.ContainsKey(classType))
		{
			// Entries whose character is marked appear == false are subtracted. For example, 10
			// entries in a class with 2 hidden characters give 8. IDs with no GameDB info are
			// still counted.
			int filter=0;
			List<int> allkeys = new List<int>(_characterIllustBook[classType].Keys);
			foreach (int key in allkeys )
			{
				GameDB.CharacterInfo tempinfo = GameDB.instance.GetCharacterInfo(key);
				
				if ( tempinfo != null && tempinfo.appear == false ) { filter++; }

			}
			return ( _characterIllustBook[classType].Count - filter );
		}       
		return 0;
	}

	public List<UserCharacterIllustBook> GetIllustBookListByClassType(CharacterClass classType)
	{
		if (_characterIllustBook.ContainsKey((int)classType))
		{
			return new List<UserCharacterIllustBook>(_characterIllustBook[(int)classType].Values);
		}
		// Returns null, not an empty list, when the class has no entries.
		return null;
	}

	public UserCharacterIllustBook GetUserCharacterIllustBook(int characterID)
	{
		GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(characterID);
		if (characterInfo != null &&
			_characterIllustBook.ContainsKey((int)characterInfo.classType) &&
			_characterIllustBook[(int)characterInfo.classType].ContainsKey(characterID))
		{
			return _characterIllustBook[(int)characterInfo.classType][characterID];
		}
		return null;
	}

	public void AddUserCharacterIllustBook(int characterID)
	{
		if (GetUserCharacterIllustBook(characterID) == null)
		{
			UserCharacterIllustBook illust = new UserCharacterIllustBook();
			illust.characterID = characterID;
			illust.isMaxLevel = false;
			illust.isNew = true;
			// Sets the new-entry flag in player prefs before the insert, so the flag is set even
			// when GameDB has no info for this character and the entry is then dropped.
			MemPlayerPrefs.instance.SetInt("newGetCharacterIllustBook", 1);

			AddUserCharacterIllustBook(illust);
		}
	}

	public void AddUserCharacterIllustBook(UserCharacterIllustBook illustBook)
	{
		if (GetUserCharacterIllustBook(illustBook.characterID) == null)
		{
			GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(illustBook.characterID);
			if (characterInfo != null)
			{
				if (_characterIllustBook.ContainsKey((int)characterInfo.classType))
				{                    
					_characterIllustBook[(int)characterInfo.classType].Add(illustBook.characterID, illustBook);
				}
				else
				{
					Dictionary<int, UserCharacterIllustBook> newDic = new Dictionary<int, UserCharacterIllustBook>();
					newDic.Add(illustBook.characterID, illustBook);
					_characterIllustBook.Add((int)characterInfo.classType, newDic);
				}
			}
		}
		else
		{
			// For an existing entry only isMaxLevel is copied over; isNew and the other fields of
			// the incoming object are discarded.
			UserCharacterIllustBook illustBook_new = GetUserCharacterIllustBook(illustBook.characterID);
			illustBook_new.isMaxLevel = illustBook.isMaxLevel;
			SetUserCharacterIllustBook(illustBook_new);
		}
	}

	public void SetUserCharacterIllustBook(UserCharacterIllustBook illustBook)
	{
		UserCharacterIllustBook userIllustBook = GetUserCharacterIllustBook(illustBook.characterID);
		if (userIllustBook != null)
		{
			// Reads the class through userIllustBook.characterInfo rather than GameDB directly, so
			// that property must resolve for an existing entry.
			_characterIllustBook[(int)(userIllustBook.characterInfo.classType)][userIllustBook.characterID] = illustBook;
		}
	}

	public bool LoadCharacterIllustBook(Dictionary<string, object> data)
	{
		if (data == null)
		{
			CommonTools.Log("캐릭터 도감 정보가 없습니다.");
			return false;
		}

		// A missing ILLUST_BOOK key throws; a non-list value makes the cast null and the foreach
		// throws NullReferenceException.
		List<object> list = data["ILLUST_BOOK"] as List<object>;
		foreach (object o in list)
		{
			UserCharacterIllustBook illustBook = new UserCharacterIllustBook();
			illustBook.SetInfo(o);
			AddUserCharacterIllustBook(illustBook);
		}
		CommonTools.Log("LoadCharacterIllustBook Complete");
		return true;
	}
	#endregion 캐릭터 도감

	#region 캐릭터 훈련
	Dictionary<long, UserCharacterTraining> _userCharacterTrainings = new Dictionary<long, UserCharacterTraining>();    //key(userCharacter.characterSrl), value(캐릭터 훈련 정보)

	public int GetTrainingCount()
	{
		return _userCharacterTrainings.Count;
	}

	public List<UserCharacterTraining> GetAllUserCharacterTraining()
	{
		return new List<UserCharacterTraining>(_userCharacterTrainings.Values);
	}

	public UserCharacterTraining GetUserCharacterTraining(long charSrl)
	{
		if (_userCharacterTrainings.ContainsKey(charSrl))
			return _userCharacterTrainings[charSrl];
		return null;
	}

	/// <summary>
	/// Only the first training for a serial is kept; later duplicates are logged and ignored, so
	/// reloading without clearing does not refresh existing entries.
	/// </summary>
	public void AddCharacterTraining(UserCharacterTraining userCharacterTraining)
	{
		if (GetUserCharacterTraining(userCharacterTraining.characterSrl) == null)
		{
			_userCharacterTrainings.Add(userCharacterTraining.characterSrl, userCharacterTraining);
		}
		else
		{
			CommonTools.LogError("UserDB.AddCharacterTraining - 캐릭터 시리얼에 해당하는 캐릭터 " + userCharacterTraining.characterSrl + "(이)가 이미 존재합니다.");
		}
	}

	/// <summary>
	/// 해당 캐릭터가 훈련중(또는 훈련 완료) 중인지 확인
	/// </summary>
	public bool HasTrainingCharacter(long characterSerial)
	{
		if (_userCharacterTrainings.ContainsKey(characterSerial))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// 해당 캐릭터 훈련 data를 삭제한다.
	/// </summary>
	public void RemoveTrainingCharacter(long characterSerial)
	{
		// Only removes training data for a serial that is still in _userOwnedCharacters; training
		// for an unowned serial is left in place.
		if (GetUserOwnedCharacter(characterSerial) == null)
		{
			return;
		}

		if (HasTrainingCharacter(characterSerial) == false)
		{
			return;
		}

		_userCharacterTrainings.Remove(characterSerial);
	}

	public void LoadTrainingCharacterInfo(List<object> result)
	{
		if (result == null)
		{
			CommonTools.Log("캐릭터 훈련 정보가 없음");
			return;
		}

		foreach (object obj in result)
		{
			// A non-dictionary element makes the cast null and the indexer throws.
			Dictionary<string, object> userCharacterTrainingDic = obj as Dictionary<string, object>;
			long targetSrl = Convert.ToInt64(userCharacterTrainingDic["TARGET_SRL"]);
			// Entries with a serial of 0 or less are skipped as empty.
			if (targetSrl <= 0)
			{
				continue;
			}

			string startTime = userCharacterTrainingDic["REG_TIME"].ToString();
			int trainingPeriod = Convert.ToInt32(userCharacterTrainingDic["PERIOD"]);
			int isSpecial = Convert.ToInt32(userCharacterTrainingDic["IS_SPECIAL"]);

			UserCharacterTraining newTraining = new UserCharacterTraining();
			newTraining.characterSrl = targetSrl;
			newTraining.startTime = startTime.ToString();
			newTraining.trainingPeriod = trainingPeriod;
			// Any IS_SPECIAL value other than 1 counts as a normal training.
			if (isSpecial == 1)
			{
				newTraining.specialTraining = true;
			}
			else
			{
				newTraining.specialTraining = false;
			}

			AddCharacterTraining(newTraining);
		}
	}

	/// <summary>
	/// 훈련이 완료된 캐릭터의 합을 리턴한다.
	/// </summary>
	public int GetCountCompletedTraining()
	{
		int count = 0;

		foreach (KeyValuePair<long, UserCharacterTraining> character in _userCharacterTrainings)
		{
			TrainingStatus status = character.Value.GetTrainingStatus();

			//UTC 훈련종료 또는 일반 훈련종료
			if (status == TrainingStatus.Complete || status == TrainingStatus.Special)
			{
				count++;
			}
		}

		return count;
	}
	#endregion 캐릭터 훈련

	#region singleton

	private static UserDB _instance = null;

	public static UserDB instance
	{
		get
		{
			// Lazily creates a persistent GameObject on first access; Awake runs during
			// AddComponent, so InitUnitList has already filled the slots when this returns.
			if (_instance == null)
			{
				GameObject go = new GameObject();
				_instance = go.AddComponent<UserDB>();
				go.name = "@UserDB";
				DontDestroyableOnLoad.Join(_instance);
			}
			return _instance;
		}
	}

	/// <summary>
	/// Destroys the GameObject and clears the reference, so the next access to instance builds a
	/// new, empty UserDB.
	/// </summary>
	public static void Destory()
	{
		if (_instance != null)
		{
			DestroyImmediate(_instance.gameObject);
			_instance = null;
		}
	}

	#endregion singleton

	/// <summary>
	/// 유저GSN
	/// </summary>
	public long gsn
	{
		get; set;
	}

	/// <summary>
	/// 유저 카카오ID
	/// </summary>
	public string kakaoId
	{
		get { return kakaoInfo.kakaoId; }
	}

	public string os = "android";
	
	/// <summary>
	/// 보안을 위해 TOKEN -> gsn으로 교체합니다.
	/// </summary>
	public string pmangplusAccessToken = string.Empty;
	
	/// <summary>
	/// pmangplus ID
	/// </summary>
	public int pmangplusId;

	public string uuid;
	public string inviteCode;

	public int androidVersion;

	private string _androidNewDeviceid = string.Empty;

	/// <summary>
	/// 예외단말기를 감지하고 해당 단말기는 계정 Id를 리턴한다.
	/// </summary>
	public string androidNewDeviceid
	{
		get
		{
			// Runs the device check on every read, so the result follows GameDB's exception list
			// at the time of the call, not the stored value.
			bool isException = GameDB.instance.CheckExceptionDevice(SystemInfo.deviceModel);
			if (isException)
			{
				return Singleton<AccountCertifier>.instance.AccountId;
			}
			else
			{
				return _androidNewDeviceid;
			}
		}

		set
		{
			_androidNewDeviceid = value;
		}
	}

	public RecordContolType recordControlType;

	public float musicVol
	{
		get; set;
	}

	public float soundVol
	{
		get; set;
	}

	public bool pushEnable
	{
		get; set;
	}

	public bool isReceiveKakao
	{
		get; set;
	}

	public bool musicEnable
	{
		get; set;
	}

	public bool soundEnable
	{
		get; set;
	}

	public string password = string.Empty;

	/// <summary>
	/// 이름
	/// </summary>
	public string nick
	{
		get; set;
	}

	/// <summary>
	/// 레벨
	/// DB상으로는 EXP로 관리하고
	/// 레벨은 따로 관리하지 않음
	/// 따라서 EXP를 기준으로 동적으로 계산
	/// </summary>
	public int level
	{
		get
		{
			// The level is not stored; it is derived from exp on every read, so setting exp
			// changes level and maxAp at once.
			return GameDB.instance.GetUserLevelByExp(exp);
		}
	}

	/// <summary>
	/// 경험치
	/// </summary>
	public int exp
	{
		get; set;
	}

	/// <summary>
	/// 보유 AP
	/// </summary>
	public int ap
	{
		get; set;
	}

	/// <summary>
	/// 최대 AP
	/// 레벨마다 적재되는 최대치
	/// 자연충전및 유료충전시에는 최대치를 넘을 수 없다.
	/// 승리및 열쇠보상으로 얻는 AP는 최대치를 넘을 수 없다. ex) 최대치 + 100이면 더 이상 얻을 수 없음
	/// 쉼표&기사단 이벤트로 얻는 AP또는 검열된 자동결제로 지급된 AP는 최대치를 넘을 수 있다. ex) 최대치가 100이어도 110으로 받을 수 있다.
	/// </summary>
	public int maxAp
	{
		get
		{
			// Depends on GameDB having a level-table row for the derived level; a missing row
			// throws here.
			return GameDB.instance.GetUserLevelTable(level).maxAP;
		}
	}

	/// <summary>
	/// AP 마지막 갱신 시간
	/// </summary>
	public DateTime apUpdatedTime
	{
		get; set;
	}

	int _crystal = 0;

	/// <summary>
	/// 보유 보석
	/// </summary>
	public int crystal
	{
		get
		{
			return _crystal;
		}
		set
		{
			// The paid crystal count is clamped so it never exceeds the total. For example, with
			// crystal_paid at 50, setting crystal to 30 also sets crystal_paid to 30. Setting
			// crystal_paid alone is not clamped.
			_crystal = value;
			if (crystal_paid > crystal)
			{
				crystal_paid = crystal;
			}
		}
	}

	/// <summary>
	/// 결제받은 보석
	/// </summary>
	public int crystal_paid
	{
		get; set;
	}

	/// <summary>
	/// 보유 골드
	/// </summary>
	public int silver
	{
		get; set;
	}

	/// <summary>
	/// 보유 명성
	/// </summary>
	public int honor
	{
		get; set;
	}

	/// <summary>
	/// 보유 강화석
	/// </summary>
	public int stone
	{
		get; set;
	}


	/// <summary>
	/// 보유 강화해석돌
	/// </summary>
	public int strengthStone
	{
		get; set;
	}


	/// <summary>
	/// 보유 미궁 입장권
	/// 이걸 service/reward에서 채우면 서버에서 값이 바뀜(프론트에서 미궁 보상만큼 넣어주지 않음.)
	/// </summary>
	public int maze
	{
		get; set;
	}

	public int exchangeSilverCount;

	/// <summary>
	/// 보유 미궁 자동소탕 횟수
	/// </summary>
	public int resetDungeonCount = 0;

	/// <summary>
	/// 영웅 신청 카운트
	/// </summary>
	public int requestedFriendCount
	{
		get; set;
	}
	/// <summary>
	/// 친구 약탈자 마지막 공격자 gsn
	/// </summary>
	public long lastInvaderFriendGsn 
	{
		get;set;
	}

	/// <summary>
	/// 선물 요청 수
	/// </summary>
	public int giftsCount
	{
		get; set;
	}

	/// <summary>
	/// 읽지 않는 선물이 한개라도 있는지 여부
	/// </summary>
	public bool newGift
	{
		get; set;
	}

	/// <summary>
	/// 미니오토 티켓 갯수
	/// </summary>
	public int autobattleTicketCount
	{
		// Backed by item 10000 in the item inventory, so this value and that item count are one
		// value.
		get { return GetItemCount(10000); }
		set { SetItemCount(10000, value); }
	}

	/// <summary>
	/// 소탕권 티켓 갯수
	/// </summary>
	public int rewardQuickbattleTicket = 1000; //소탕권티켓 매일 1000개 주는걸로

	/// <summary>
	/// 부활석
	/// </summary>
	public int rewardResurrection = 3; //부활석(던전)매일 3개 지급

	/// <summary>
	/// 초보자 보호(PvE 주간 횟수 초기회 보상)
	/// </summary>
	public int rewardPveWeeklyReset = 10; 



	/// <summary>
	/// VIP 레벨
	/// </summary>
	public int vipLevel
	{
		get; private set;
	}

	int _vipPoint = 0;

	/// <summary>
	/// VIP 포인트
	/// </summary>
	public int vipPoint
	{
		get
		{
			return _vipPoint;
		}

		set
		{
			// Every assignment recomputes vipLevel; when no level matches the points, vipLevel
			// becomes -1.
			_vipPoint = value;
			_ValidateVipLevel();
		}
	}

	public void _ValidateVipLevel()
	{
		GameDB.VipLevelInfo vipLevelInfo = GameDB.instance.GetVipLevelInfoByPoint(vipPoint);
		vipLevel = vipLevelInfo == null ? -1 : vipLevelInfo.vip_level;
		CommonTools.Log("UserDB: vip level = " + vipLevel.ToString());
	}

	/// <summary>
	/// VIP 최고 레벨 도달했는지 여부 체크
	/// </summary>
	public bool isLastVipLevel()
	{
		GameDB.VipLevelInfo lastLevelInfo = GameDB.instance.GetLastVipLevelInfo();

		// 마지막 레벨 정보를 가져오지 못했거나, 마지막 레벨과 현재 레벨이 동일할 경우 true 리턴
		return lastLevelInfo == null || lastLevelInfo.vip_level == vipLevel;
	}

	/// <summary>
	/// VIP 레벨 정보
	/// </summary>
	public GameDB.VipLevelInfo vipLevelInfo
	{
		get
		{
			// When vipLevel is -1 this looks up level -1, and the result depends on GameDB.
			return GameDB.instance.GetVipLevelInfoByLevel(vipLevel);
		}
	}

	/// <summary>
	/// 오늘 구매한 AP 횟수
	/// </summary>
	public int buyApCount
	{
		get; set;
	}

	/// <summary>
	/// 영웅 보유한 총 개수
	/// </summary>
	public int userOwnedCharacterCount
	{
		get
		{
			return _userOwnedCharacters.Count;
		}
	}

	/// <summary>
	/// 슬롯구매를 통한 영웅슬롯 최대치
	/// </summary>
	public int characterSlotCount
	{
		get; set;
	}


	/// <summary>
	/// 슬록구매를 통한 무기슬롯 최대치
	/// </summary>
	public int weaponSlotCount { get; set; }
	
	/// <summary>
	/// 편성되어있는 영웅 수
	/// </summary>
	public int userPartyCharacterCount
	{
		get
		{
			int count = 0;
			// Counts occupied slots by passing slot indices 0..CharacterSlotMax-1 with units 0, 1
			// and 2 as the second argument; only serials greater than 0 count, so -1 empty slots
			// are skipped. The unit index is hard-coded to three values rather than UnitSlotMax.
			for( int i=0; i< CharacterSlotMax;++i )
			{
				if (GetCharacterSrlBySlotID(i, 0) > 0)
					count++;
				if (GetCharacterSrlBySlotID(i, 1) > 0)
					count++;
				if (GetCharacterSrlBySlotID(i, 2) > 0)
					count++;
			}
			return count;
		}
	}

	/// <summary>
	/// 유료 구매 기록
	/// </summary>
	public bool everIap
	{
		get; set;
	}

	public int guildPoint
	{
		get; set;
	}

	public int arenaPoint
	{
		get; set;
	}

	/// <summary>
	/// Key is the unit index (0..UnitSlotMax-1); value is a list of CharacterSlotMax character
	/// serials where -1 marks an empty slot. InitUnitList fills it in Awake, so Add there would
	/// throw if it ran twice on a filled dictionary.
	/// </summary>
	Dictionary<int, List<long>> _userCharacterSlotInfo = new Dictionary<int, List<long>>();

	Dictionary<long, UserOwnedCharacter> _userOwnedCharacters = new Dictionary<long, UserOwnedCharacter>();

	Dictionary<int, int> _userItemInventory = new Dictionary<int, int>();

	/// <summary>
	/// 현재 튜토리얼 번호
	/// </summary>
	public int current_tutorial;

	/// <summary>
	/// 튜토리얼 완료 비트 플래그
	/// </summary>
	public int tutorial_bit_flag;

	Dictionary<long, long> _newUserCharacterSrls = new Dictionary<long, long>();

	List<UserPvECompletionInfo> _userPvECompletionInfos = new List<UserPvECompletionInfo>();

	/// <summary>
	/// 방문 횟수
	/// </summary>
	public int visitorCount;

	/// <summary>
	/// 추천 횟수
	/// </summary>
	public int likeCount;


	string _partySnapshot;

	void Awake()
	{
		// Only the first UserDB becomes the instance and builds the slot lists; a second component
		// keeps an uninitialised slot dictionary.
		if (_instance == null)
		{
			_instance = this;
			InitUnitList();
		}
	}

	/// <summary>
	/// 유저의 캐릭터 슬롯 정보를 셋팅한다.
	/// </summary>
	void InitUnitList()
	{
		// Builds UnitSlotMax lists of CharacterSlotMax entries, each -1; with the constants 3 and
		// 6 that gives 3 lists of 6 empty slots.
		for (int i = 0; i < UnitSlotMax; ++i)
		{
			List<long> tmp = new List<long>();
			for (int j = 0; j < CharacterSlotMax; ++j )
			{
				tmp.Add(-1);
			}
			_userCharacterSlotInfo.Add(i, tmp);
		}
	}

	/// <summary>
	/// Resets every slot to -1 in place instead of rebuilding, so the keys and list sizes from
	/// InitUnitList must already exist or the indexers throw.
	/// </summary>
	void ClearUnitList()
	{
		for (int i = 0; i < UnitSlotMax; ++i)
		{
			for (int j = 0; j < CharacterSlotMax; ++j)
			{
				_userCharacterSlotInfo[i][j] = -1;
			}
		}
	}

	public void OnUpdateUserAp(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error))
		{
			return;
		}

		NetworkCommonHandler.instance.OnAPInfoResult(result);
	}

	public string CharacterSlotSerialize()
	{
		// Serializes the unit-index to serial-list map; the empty -1 entries are included.
		return MiniJSON.Json.Serialize(_userCharacterSlotInfo);
	}

#region 생성 수집
	public DateTime gather_crystal_time;
	public DateTime gather_stone_time;
	public DateTime gather_freeAP_time;
	#endregion 생성 수집

	/// <summary>
	/// 초대쿠폰함 쿠폰 개수
	/// </summary>
	public int invitationCouponBox;

	/// <summary>
	/// 초대쿠폰함 열쇠 개수
	/// </summary>
	public int invitationCouponKey;

	/// <summary>
	/// 초대 상자 염 횟수 체크용(중복 보상 방지)
	/// </summary>
	public int openInvitationBoxCount;

	/// <summary>
	/// 유저의 활성화 되는 유닛slot 정보
	/// 0~2
	/// </summary>
	public int activeUnit;

	/// <summary>
	/// 수비덱 정보
	/// 0~2
	/// </summary>
	public int defenseUnit;

	public PVPWarUserInfo pvpWarUserInfo = new PVPWarUserInfo();
	public PVPWarBuildingInfo pvpWarBuildingInfo = new PVPWarBuildingInfo();
	public List<PVPWarRecord> pvpWarRecords = new List<PVPWarRecord>();

	public Queue<PVPPreSeasonRanker> preSeasonRankers = new Queue<PVPPreSeasonRanker>();

	public PVPRankingEvent pvpRankingEvent = new PVPRankingEvent();
	public PVPRankingEvent pvpNextRankingEvent = new PVPRankingEvent();
	public PVPRankingEventPrevRecord pvpRankingEventPrevRecord = new PVPRankingEventPrevRecord();   //시즌 정보(period)

	/// <summary>
	/// 무한의 탑
	/// </summary>
	public InfinityTowerUserInfo infinityTowerUserInfo = new InfinityTowerUserInfo();


	/// <summary>
	/// pve 맵 피쳐 정보(펫,랜덤박스,타임부스터 발동 정보)
	/// </summary>
	public GameDB.MapFeatureInfo pveMapFeatureInfo;

	/// <summary>
	/// pvp 맵 피쳐 정보(펫,랜덤박스,타임부스터 발동 정보)
	/// </summary>
	public GameDB.MapFeatureInfo pvpMapFeatureInfo;


	/// <summary>
	/// 푸쉬옵션
	/// </summary>
	public PushOption pushOption = new PushOption();

	public Dictionary<int, UserQuestInfo> _userQuestInfo = new Dictionary<int, UserQuestInfo>();

	#region 월드 보스
	/// <summary>
	/// 월드 보스 정보
	/// </summary>
	public BossRaidInfo bossRaidInfo = new BossRaidInfo();

	public int bossRaidScheduleType = 0;

	public List<BossRaidSchedule> bossRaidSchedule = new List<BossRaidSchedule>();
	
	public BossRaidUserInfo bossRaidUserInfo = new BossRaidUserInfo();

	public int bossRaidIcon;

	public string bossRaidExpireDate = string.Empty;
#endregion 월드 보스

	/// <summary>
	/// 부활석
	/// </summary>
	public int resurrection_stone;

	/// <summary>
	/// PVP에서 별 애니메이션
	/// </summary>
	public int buffevent_map_feature_id;

	/// <summary>
	/// 선택한 게임모드
	/// </summary>
	public BattleSetupInfo.GameMode selectGameMode;

	/// <summary>
	/// 주간 PVE 진행한 횟수(초보자무적)
	/// </summary>
	public int week_pve_count;

	/// <summary>
	/// 월간 정액보상 정보
	/// </summary>
	public MonthlyFixedAmountInfo monthlyFixedAmountInfo = new MonthlyFixedAmountInfo();

	#region 소울스톤
	public Dictionary<int, int> soulstoneinfo = new Dictionary<int, int>();
	#endregion 소울스톤

	public bool canGetPasswordRegistrationReward = false;

	public int monsterHuntingEventCompleteCount = 0;

	public int openNewSlotIndex = 0;

	/// <summary>
	/// BRIBEVEL ID
	/// </summary>
	public string pmangid = string.Empty;

	public string adid =string.Empty;
	
	/// <summary>
	/// 선택한 캐릭터 조작 모드
	/// </summary>
	public CharacterContolType characterControlType = CharacterContolType.Type1_Control;

	public List<EventDungeonInfo> eventdungeonList = new List<EventDungeonInfo>();
	public List<EventDungeonOnceInfo> eventdungeonOnceList = new List<EventDungeonOnceInfo>();
	
	#region 드랍박스
	public List<DropBoxItem.DropBoxInfo> dropBoxInfo = new List<DropBoxItem.DropBoxInfo>();
	public List<DropBoxItem.DropBoxInfo> setCharacterDropBoxInfo = new List<DropBoxItem.DropBoxInfo>();
	public int resultDropBoxGold;
	public int resultDropBoxSilver;
	#endregion 드랍박스

	public bool onPopupPackageEvent = false;

	public StraightLoginEvent _straightLoginEvent = new StraightLoginEvent();

	#region 이벤트
	public long battleSRL;
	public string eventImageURL;
	public List<gameEvent> gameEventList = new List<gameEvent>();

	Dictionary<string, String> notshownoticelist = new Dictionary<string, string>();
	Dictionary<string, String> notshowPackageEventPopuplist = new Dictionary<string, string>();
	bool noticeInit = false;
	List<object> _couponeventlist = new List<object>();
	List<object> _recommendeventlist = new List<object>();
	public CustomEvent customevent;
	public List<CrossPromotion> _crossPromotionList = new List<CrossPromotion>();
	public List<RAIDRANK> raidBossRankinglist = new List<RAIDRANK>();
	#endregion 이벤트


	#region Profile GameSetup

	Dictionary<string, GameSetupInfo> _userGamesetup = new Dictionary<string, GameSetupInfo>();

	#endregion Profile GameSetup



	#region 이벤트 던전 점수
	public int userCustomEventScore = 0;
	#endregion 이벤트 던전 점수

	#region 이벤트 포인트

	public int userCustomEventPoint = 0;

	public List<int> userCustomEventRewardReceived = new List<int>();

	#endregion 이벤트 포인트

	#region 레이드 보스


	List<RaidBossReward> _raidBossRewards = new List<RaidBossReward>();

	#endregion 레이드 보스




	#region 던전
	public UserDungeonInfo dungeonInfo = new UserDungeonInfo();
	#endregion 던전

	#region 친구
	public Dictionary<long, UserFriendInfo> friendList = new Dictionary<long, UserFriendInfo>();

	/// <summary>
	/// Maps kakaoId to the friend GSN. AddKakaoAppFriend reads it to decide whether a friend is
	/// new.
	/// </summary>
	public Dictionary<string, long> friendListForKakaoSync = new Dictionary<string, long>();
	#endregion 친구

	public UserFriendInfo lastRequestedFriend = new UserFriendInfo();
	public Dictionary<int, UserFriendInfo> npcfriendList = new Dictionary<int, UserFriendInfo>();
	#region GUILD

	public bool isGuildOff = true; //길드점검시 버튼가림

	public UserGuildInfo userGuildInfo = new UserGuildInfo();

	public Guild.GuildInfo guildInfo;

	Dictionary<long, Guild.MercenaryInfo> _userGuildMercenaryList = new Dictionary<long,Guild.MercenaryInfo>();

	#region GuildDungeon
	public Guild.GuildDungeonGuildInfo guildDungeonGuildInfo;
	//길드 던전 진행정보
	public Guild.GuildDungeonProgressInfo userGuildDungeonInfo = new Guild.GuildDungeonProgressInfo();
	//길드 조직원 서포트 배치 정보
	public List<long> guildDungeonCharacterSlot = new List<long>() { -1, -1, -1, -1, -1, -1 };
	//길드 조직원 전투관련 정보(hp,sp)
	public Dictionary<long, Guild.GuildDungeonCharacterInfo> guildDungeonProgressCharacterList = new Dictionary<long, Guild.GuildDungeonCharacterInfo>();
	//길드 던전 던전별 클리어 유저 정보
	public Dictionary<int, List<Guild.DungeonMemberInfo>> guildDungeonClearUserList = new Dictionary<int, List<Guild.DungeonMemberInfo>>();

	public Dictionary<int, Guild.GuildShopPurchaseInfo> guildShopPurchaseInfoList = new Dictionary<int, Guild.GuildShopPurchaseInfo>();
	public Guild.GuildShopResetInfo guildShopResetInfo;

	public Guild.GuildRankSeasonInfo guildRankSeasonInfo;
	//길드 던전 던전별 unitID별 보스몹 가중치
	public Dictionary<int, Dictionary<int, Guild.GuildDungeonEnemyCharacterInfo>> guildDungeonProgressEnemyCharacterList = new Dictionary<int, Dictionary<int, Guild.GuildDungeonEnemyCharacterInfo>>();

	public Guild.GuildDungeonSeasonInfo guildDungeonSeasonInfo;
	
	public List<Guild.ArrangedMercenaryInfo> guildArrangedMecenary = new List<Guild.ArrangedMercenaryInfo>();
	
	#endregion GuildDungeon
 
	#endregion GUILD

	#region 무기 인벤

	Dictionary<int, int> _userWeaponInventory = new Dictionary<int, int>();		//key(weaponID), value(weaponCount)    //무기 아이템 정보
	/// <summary>
	/// Key is the weapon ID, value is how many were newly obtained.
	/// </summary>
	Dictionary<int, int> _newWeaponIds = new Dictionary<int, int>();									//새로 획득한 무기 ID와 카운트

	#endregion 무기 인벤



	#region 추천 친구

	public Dictionary<long, RecommendFrindInfo> recommendFriendList = new Dictionary<long, RecommendFrindInfo>();
	/// <summary>
	/// -1 is the starting scan code before any recommended-friend scan.
	/// </summary>
	int _recommendFriendScanCode = -1;

	#endregion 추천 친구

	#region 이벤트 스타터팩

	public FreeCharacter _freeCharacter;

	#endregion 이벤트 스타터팩

}
