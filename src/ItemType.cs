/// <summary>
/// Item type codes of the item table (ItemInfo.item_type) as plain ints. The codes ITEMTYPE
/// already names are its values; the others take numbers ITEMTYPE leaves free.
/// </summary>
public static class ItemType
{
	public const int WEAPON = (int)ITEMTYPE.WEAPON;
	public const int MONTHLY_FIXED_AMOUNT = (int)ITEMTYPE.MONTHLY_FIXED_AMOUNT;
	public const int CHARACTER = (int)ITEMTYPE.CHARACTER;
	public const int SOUL_STONE = (int)ITEMTYPE.SOULSTONE;
	public const int RANDOM_PACKAGE = (int)ITEMTYPE.RANDOM_PACKAGE;
	/// <summary>A hero bought with points; param1 is the hero.</summary>
	public const int CHARACTER_FOR_POINT = 19;
	public const int DEFENSE_WEAPON = 20;
	public const int CHARACTER_STAMP = 21;
	public const int BATTLE_PIECE = 22;
	public const int CHARACTER_FIX = 23;
	/// <summary>An inventory item shown with its count.</summary>
	public const int COUNTABLE_ITEM = 24;
}
