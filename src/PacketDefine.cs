using System;


#region Const

public static class AutoBattleEnv
{
    public const float actionTime = 0.5f;
    public const float turnTime = 1.2f;
    public const float skipTime = 1f;
    public const float actionDelayTime = 0.25f;
    public const float enforceTeamPowerTime = 2.5f;
    public const float skillHudTime = 1.3f;
}

// 그로벌 상수값
// Weapon, Character 강화단계 최대 등급 60 2014.06.26
// 자동 스킬 등급별 20등급마다 게이지 증가량 3% 2014.07.08
// 리더 스킬 턴별 젬 증가량 35% 2014.07.15
// 캐릭터 슬롯 최대 개수 400 2014.08.06
// 클래스별 캐릭터 최대 보유 등급 5 2014.08.13
// 캐릭터 스킬 최대 레벨(+99%) 30 2014.09.11.
// 서버와 맞춰줌
// PvP  최대 레벨을 12에서 11로 수정한다. 2015.07.29.
public enum GlobalConst
{
    /// <summary>
    /// These values must match the server. Being enum members, they need an (int) cast to be used
    /// as numbers.
    /// </summary>
    CharacterMaxStrengthGrade = 60,
    AddLeaderSkillGauge = 3,
    AddLeaderSkillGaugeByTurn = 35,
    CharacterSlotMaxCount = 400,
    MaxClassGrade = 5,
    CharacterSkillMaxLevel = 30,
    PvpGradeCount = 11,
    WeaponMaxStrengthGrade = 10,
    ArcherCriticalDistance = 2000, // 궁수 크리티컬 발동 거리 (상수값으로 우선 처리 2014.08.20.)
    ArcherMissDistance = 700,
}

public enum SameStyle
{
    None = 0,
    Fire = 1,
    Wood = 2,
    Metal = 3,
    Water = 4,
    Earth = 5,
}

public enum FrameRate
{
    Frame_Rate_30 = 30,
    Frame_Rate_45 = 45,
    Frame_Rate_60 = 60,
}

/// <summary>
/// 훈련소 끄기(processed 값) 0 : 일반, 1 : 팁 버튼, 2 : 무료 도전 횟수 얻기 버튼m 3: 다이아 구매 버튼)
/// </summary>
public enum TrainingDisableProcessType
{
    Normal = 0,
    Tip = 1,
    /// <summary>
    /// Challenge and Buy take 2 and 3 implicitly, which matches the processed values in the
    /// summary.
    /// </summary>
    Challenge,
    Buy
}

public enum DiscoveLockType
{
    /// <summary>
    /// No member has the value 6. Explicit values keep existing numbers fixed when new members are
    /// added.
    /// </summary>
    PvE = 1,
    Dungeon = 2,
    HonorShop = 3,
    CrystalSummon = 4,
    StoneSummon = 5,
    GuildShop = 7,      // 길드 상점
    ArenaShop = 8,      // 아레나 상점
}

public enum ERRCODE
{
    STONE_LACK = 5,// 스테미너 부족
    CRYSTAL_LACK = 7, // 크리스탈 부족

    SESSION_EXPIRED = 9, // 세션만료
    USER_HAS_ANOTHER_ACCOUNT = 61,	// 이미 다른 계정으로 등록되어 있는 디바이스
    ANOTHER_USER_HAS_ACCOUNT = 62,	// 해당 계정을 이미 다른 유저가 사용중임

    WEEK_PVE_NO_COUNT = 421, // 주간 의뢰: 카운트가 없습니다.
    LIMIT_CHAR_SLOT = 601,  // 슬롯 최대치 초과
    LIMIT_WEAPON_MAX = 710, // 아이템 보유 최대치 초과. 2013.09.06

    /// <summary>
    /// Entries are not in numeric order; 430 is listed after 710.
    /// </summary>
    AUTOBATTLE_TICKET_LACK = 430, // 오토배틀 티켓 부족

    // 2014.11.04
    VIP_POINT_LACK = 3101, // VIP 포인트 부족
    VIP_DISABLED_AND_CAPABILITY_BLOCKED = 3102,

    IAB_GOOGLE_SERVER_RECEIPT_FAIL = 30002, // 구글서버 영수증 정보 조회 실패.
    IAB_IOS_SERVER_RECEIPT_FAIL = 30003, // IOS 영수증 정보 조회 실패(CheckReceiptFaile)
    IAB_GOOGLE_ACCESS_TOKEN_ERROR = 30008,  // 구글 토큰 만료.

    ERROR_IGNORE = 67000,	// 치명적이지 않아서 그냥 무시하는 에러
};

// 2014.07.06.
// 요청할때씩 리턴이 밀려서 차라리 Enum으로 만들어서 처리
// SamsungSystemManager.cs
public enum GuildShopResetType
{
    Free = 1,
    Crystal = 2,
}

// 1:가입 신청, 2:즉시 가입
public enum GuildJoinStatus
{
    Request = 1,
    Join = 2,
    Reject = 3,
}

// UnitInfo 강화, 진화 정보 사용시 붙는 플레그값
[Flags]
public enum CharacterExtData
{
    Empty = (0 << 0),
    StrengthenMaterial = (1 << 0),  // 강화 재료
    EvolutionMaterial = (1 << 1),   // 진화 재료
    HeroNormal = (1 << 2),          // 일반 용사(진화/강화양쪽에 모두 사용 가능)
    HeroLimited = (1 << 3),         // 한정용사(진화 대상에만 사용 가능, 유저 보유 최대치만 있음)

    Hero = HeroNormal | HeroLimited,// 용사(한정 + 일반)
    Material = StrengthenMaterial | EvolutionMaterial,
}

public enum CharacterContolType
{
    Classic_Control = 0,
    Type1_Control,
}
#endregion

#region PVP

public enum DailyQuestID
{
    DAILY_QUEST_PVE_NORMAL = 0,
    DAILY_QUEST_PVE_HARD,
    DAILY_QUEST_PVE_WEEK,
    DAILY_QUEST_PVE_DUNGEON,
    DAILY_QUEST_PVP, //4
    DAILY_QUEST_BOSS,
    DAILY_QUEST_PVP_COLLECT_TAX, //6
    DAILY_QUEST_FRIEND_GIFT,
    DAILY_QUEST_RANDOM_CHARACTER,         //8
    DAILY_QUEST_INDISPENSABLE_ALL,         //9
    DAILY_QUEST_LEVEL_UP,                    //10
    DAILY_QUEST_CHARACTER_STRENGTH,        //11
    DAILY_QUEST_CHARACTER_EVOLUTION,     //12
    DAILY_QUEST_SKILL_STRENGTH,               //13
    DAILY_QUEST_RECHARGE_AP,              //14
    DAILY_QUEST_ALL,                                   //15 //old daily all checker
    /// <summary>
    /// This is fixed at 100, so members added above it don't move it. The members above count from
    /// 0, which makes DAILY_QUEST_ALL 15.
    /// </summary>
    DAILY_QUEST_ALL_IMMEDIATE_COMMIT = 100,
}

#endregion
