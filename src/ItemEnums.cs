/// <summary>
/// Item, shop, money and weapon enums that map item IDs, kinds and sale currencies to integers.
/// </summary>
public enum ITEMID
{
	AP_RECOVERY = 100,
	REVIVAL = 200,
	CHARACTER_INVEN_EXTEND = 400,
	TRAINING_COMPLETE = 500,
	STRENGTH_STONE = 800,
	STRENGTH_ADDICTIVES_10 = 900,
	STRENGTH_ADDICTIVES_30 = 901,
	STRENGTH_ADDICTIVES_50 = 902,
	AUTOBATTLE_TICKET = 10000
}

public enum ITEMSALETYPE
{
	SILVER = 0,
	CRYSTAL,
	CASH,
	HONOR,
	GUILD,
	ARENA,
	EVENTPOINT
}

/// <summary>
/// The order differs from ITEMSALETYPE, where CRYSTAL is 1 but here it is 0, so a value cannot be
/// cast between the two types.
/// </summary>
public enum ITEMSHOPCATEGORY
{
	CRYSTAL = 0,
	SILVER,
	HONOR_SHOP,
	AP,
	PACKAGE,
	ITEM,
	GUILD,
	VIP_BENEFIT,
	ARENA,
	EVENTPOINT_ITEM,
	EVENTPOINT_AP,
	EVENTPOINT_GROW
}

/// <summary>
/// The values skip 13 and jump to 100 and 200, so values beyond 18 are not a contiguous range.
/// </summary>
public enum ITEMTYPE
{
	AP = 0,
	REVIVAL = 1,
	SUMMON_STONE = 2,
	MONEY = 3,
	SLOT = 4,
	TRAINING = 5,
	CRYSTAL = 6,
	WEAPON = 7,
	STRENGTH_STONE = 8,
	STRENGTH_ADDICTIVES = 9,
	CHARACTER_TICKET = 10,
	WEAPON_TICKET = 11,
	SOUL_DUNGEON_TICKET = 12,
	MONTHLY_FIXED_AMOUNT = 14,
	CHARACTER = 15,
	SOULSTONE = 16,
	PACKAGE_ITEM = 17,
	SOULSTONE_TICKET = 18,
	AUTOBATTLE_TICKET = 100,
	RANDOM_PACKAGE = 200
}

public enum MoneyType
{
	Silver = 1,
	Crystal = 2
}

/// <summary>
/// All takes 0 here, so Attack is 1 in this type but 0 in WeaponSlotType; casting between the two
/// shifts each category by one.
/// </summary>
public enum WeaponFilterType
{
	All = 0,
	Attack,
	Defense,
	Accesory,
	RuneStone
}

public enum WeaponSlotType
{
	Attack = 0,
	Defense,
	Accessory,
	RuneStone,
	ListItem,
	Display
}
