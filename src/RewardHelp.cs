/*
 * Builds reward text from a gift type and a value. The base text is either a localized format
 * filled with the amount or, for item, character, weapon and soulstone, a name looked up by using
 * the value as an id. GetRewardText then appends a localized type word to item, character and
 * weapon names and wraps soulstone names in a localized format.
 */
using UnityEngine;

public class RewardHelp
{
	public static string GetRewardText(GiftType giftType, int giftValue)
	{
		// Other gift types return the base text unchanged.
		string text = RewardHelp.GetRewardTextWithoutEndingWord(giftType, giftValue);
		switch (giftType)
		{
		case GiftType.ITEM:
			// For example, an item named Potion becomes "Potion" followed by a space and the
			// localized ITEM word.
			text = text + " " + Localization.instance.Get("ITEM");
			break;
		case GiftType.CHARACTER:
			text = text + " " + Localization.instance.Get("CHARACTER");
			break;
		case GiftType.WEAPON:
			text = text + " " + Localization.instance.Get("WEAPON");
			break;
		case GiftType.SOULSTONE:
			// The character name becomes argument {0} of the localized soulstone format.
			text = string.Format(Localization.instance.Get("SOULSTONE_ITEM_DESC"), text);
			break;
		}
		return text;
	}

	public static string GetRewardTextWithoutEndingWord(GiftType giftType, int giftValue)
	{
		// Gift types with no case below return this empty string.
		string result = string.Empty;
		switch (giftType)
		{
		case GiftType.SILVER:
			result = string.Format(Localization.instance.Get("GIFTTYPE_STRING_SILVER"), giftValue);
			break;
		case GiftType.CRYSTAL:
			result = string.Format(Localization.instance.Get("GIFTTYPE_STRING_CRYSTAL"), giftValue);
			break;
		case GiftType.SUMMON_STONE:
			result = string.Format(Localization.instance.Get("GIFTTYPE_STRING_SUMMON_STONE"), giftValue);
			break;
		case GiftType.STRENGTH_STONE:
			result = string.Format(Localization.instance.Get("GIFTTYPE_STRING_STRENGTH_STONE"), giftValue);
			break;
		case GiftType.HONOR_POINT:
			result = string.Format(Localization.instance.Get("GIFTTYPE_STRING_HONOR_POINT"), giftValue);
			break;
		case GiftType.ITEM:
			result = GameDB.instance.GetItemInfo(giftValue).name;
			break;
		case GiftType.CHARACTER:
			result = GameDB.instance.GetCharacterInfo(giftValue).name;
			break;
		case GiftType.WEAPON:
			result = GameDB.instance.GetWeaponInfo(giftValue).name;
			break;
		case GiftType.AP_RECOVERY:
			result = string.Format(Localization.instance.Get("GIFTTYPE_STRING_AP"), giftValue);
			break;
		case GiftType.PVP_AP_RECOVERY:
			result = string.Format(Localization.instance.Get("AP_PVP_VALUE"), giftValue);
			break;
		case GiftType.RESURRECTION_STONE:
			result = string.Format(Localization.instance.Get("RESURRECTION_VALUE"), giftValue);
			break;
		case GiftType.SOULSTONE:
			// Soulstone values are character ids, so the character's name is used.
			result = GameDB.instance.GetCharacterInfo(giftValue).name;
			break;
		case GiftType.ARENA_POINT:
			result = string.Format(Localization.instance.Get("GIFTTYPE_STRING_ARENA_POINT"), giftValue);
			break;
		case GiftType.GUILD_POINT:
			result = string.Format(Localization.instance.Get("GIFTTYPE_STRING_GUILD_POINT"), giftValue);
			break;
		}
		return result;
	}
}
