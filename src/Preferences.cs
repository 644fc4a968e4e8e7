using System;
using UnityEngine;


public enum Config
{
    Config_musicVol = 0, // 0.0 ~ 1.0
    Config_soundVol,     // 0.0 ~ 1.0
    Config_musicEnable, // 0 or 1
    Config_soundEnable, // 0 or 1

    Config_pushOption_ap, // PUSH_TYPE_AP
    Config_pushOption_training, // PUSH_TYPE_TRAINING
    Config_pushOption_taxCrystal, // PUSH_TYPE_TAX_CRYSTAL
    Config_pushOption_taxGold, // PUSH_TYPE_TAX_GOLD
    Config_pushOption_taxSummonStone, // PUSH_TYPE_TAX_SUMMON_STONE
    Config_pushOption_freeApRecovery, // PUSH_TYPE_FREE_AP_RECOVERY
    // 07.28 PvP 방어시 10개 지급 받을 수 있는 방패 수령 푸시가 필요합니다
    Config_pushOption_pvpShield, // PUSH_TYPE_PVP_SHIELD

    Config_characterControlType, // 캐릭터 조작법 설정

    Config_recordControlType, // 녹화시 동영상 옵션

    /// <summary>
    /// Config_MAX equals the number of settings before it, 13, so it must stay last.
    /// </summary>
    Config_MAX,
}


/// <summary>
/// 유저 설정을 관리하는 객체.
/// BGM 및 SND 볼륨값, Push
/// 로컬에 저장하도록 함.
/// 집행관의 사무실 -> 설정 옵션 기능과 연동해야 하는 것들은
/// SamsungSystemManager.instance.PushOption() 를 호출해주면 자동으로 처리된다. 2014.08.2.
/// </summary>
public class Preferences
{
    /// <summary>
    /// One shared System.Random, which is not thread-safe. Next throws if maxExclusive is less than
    /// minInclusive, and equal bounds return minInclusive.
    /// </summary>
    static System.Random random = new System.Random();
    public static int Random(int minInclusive, int maxExclusive)
    {
        return random.Next(minInclusive, maxExclusive);
    }
}
