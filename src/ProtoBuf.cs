/// <summary>
/// Codes of the server protocol.
/// </summary>
namespace ProtoBuf
{
	/// <summary>
	/// Currency item types, the same codes as ITEMTYPE (Honor items pay out silver).
	/// </summary>
	public enum Enum_ItemType
	{
		ResurrectionStone = ITEMTYPE.REVIVAL,
		Stone = ITEMTYPE.SUMMON_STONE,
		Honor = ITEMTYPE.MONEY,
		Crystal = ITEMTYPE.CRYSTAL,
		StrengthStone = ITEMTYPE.STRENGTH_STONE
	}

	/// <summary>
	/// Where a notice is meant to be shown.
	/// </summary>
	public enum Enum_History_NoticeType
	{
		Pc = 1
	}
}
