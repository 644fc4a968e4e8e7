/*
 * Maps weapons to sale prices and strengthening costs through GameDB, and maps strength grades,
 * filter types and class indices to colors, slot indices and icon names. Unknown weapon ids give a
 * cost of 0, and out-of-range inputs fall back to a default value.
 */
using UnityEngine;

/// <summary>
/// 아이템 관련 기능들을 모아놓은 유틸 클래스
/// </summary>
public class WeaponHelper
{
    /// <summary>
    /// 판매시 획득 가격
    /// </summary>
    public static int GetWeaponSalePrice(int weaponId, int strengthGrade)
    {
        var result = 0;
        // An unknown weapon id gives a price of 0. Otherwise the price is read for the strength
        // grade and the weapon's grade.
        var weaponInfo = GameDB.instance.GetWeaponInfo(weaponId);
        if (weaponInfo != null)
        {
            result = GameDB.instance.GetWeaponSellPrice(strengthGrade, weaponInfo.grade);
        }
        return result;
    }

    /// <summary>
    /// 강화 비용 계산
    /// </summary>
    public static int GetWeaponUpgradeCostSilver(int weaponID, int strengthGrade)
    {
        double silver = 0;

        GameDB.WeaponInfo weaponInfo = GameDB.instance.GetWeaponInfo(weaponID);
        if (weaponInfo == null)
        {
            return 0;
        }

        silver = GameDB.instance.GetWeaponStrengthCost(strengthGrade, weaponInfo.grade);

        // Returns 0 for an unknown weapon id. The looked-up cost is truncated to int.
        return (int)silver;
    }

    /// <summary>
    /// 레벨에 따른 아이콘 배경 컬러
    /// </summary>
    public static Color32 GetBGColor(int strengthGrade)
    {
        Color32 color32;
        // Strength grades 0 to 5 each get a background color. Any other grade falls back to the
        // same white as grade 0.
        switch (strengthGrade)
        {
            case 0:
                color32 = new Color32(255, 255, 255, 255);
                break;
            case 1:
                color32 = new Color32(255, 180, 120, 255);
                break;
            case 2:
		        color32 = new Color32(140, 255, 140, 255);
                break;
            case 3:
                color32 = new Color32(100, 150, 255, 255);
                break;
            case 4:
                color32 = new Color32(255, 0, 0, 255);
                break;
            case 5:
                color32 = new Color32(220, 100, 255, 255);
                break;
            default:
                color32 = new Color32(255, 255, 255, 255);
                break;
        }
        return color32;
    }

    /// <summary>
    /// 아이템 종류 인덱스로 전환
    /// </summary>
    public static int GetSlotTypeByFilterType(WeaponFilterType type)
    {
        // Filters with no slot return −1, so callers must check for −1 before using the result as
        // an index.
        switch (type)
        {
            case WeaponFilterType.Attack:
                return 0;
            case WeaponFilterType.Defense:
                return 1;
            case WeaponFilterType.Accesory:
                return 2;
            case WeaponFilterType.RuneStone:
                return 3;
            default:
                return -1;
        }
    }

    /// <summary>
    /// 클래스 아이콘 스트링 반환
    /// </summary>
    public static string GetClassIcon(int classType)
    {
        // Classes 0 to 5 have their own icon, and every other value maps to icon 6. Unlike
        // CharacterHelper.GetClassIcon, this never returns an empty string and has no big variant.
        switch (classType)
        {
            case 0:
                return "Unit_CharacInfo_ClassIcon_0";
            case 1:
                return "Unit_CharacInfo_ClassIcon_1";
            case 2:
                return "Unit_CharacInfo_ClassIcon_2";
            case 3:
                return "Unit_CharacInfo_ClassIcon_3";
            case 4:
				return "Unit_CharacInfo_ClassIcon_4";
            case 5:
                return "Unit_CharacInfo_ClassIcon_5";
            default:
				return "Unit_CharacInfo_ClassIcon_6";
        }
    }
}
