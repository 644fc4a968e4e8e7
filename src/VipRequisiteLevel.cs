using System;

/// <summary>
/// The lowest VIP level that grants a VIP benefit, read from the VIP table; -1 when no level
/// grants it.
/// </summary>
public static class VipRequisiteLevel
{
	public static int reward_quickbattle_ticket
	{
		get { return FirstLevel(v => v.reward_quickbattle_ticket > 0); }
	}

	public static int reward_quickbattle_crystal
	{
		get { return FirstLevel(v => v.reward_quickbattle_crystal > 0); }
	}

	public static int reward_resurrection
	{
		get { return FirstLevel(v => v.reward_resurrection > 0); }
	}

	public static int reward_pvp_charge_attackcount
	{
		get { return FirstLevel(v => v.reward_pvp_charge_attackcount); }
	}

	/// <summary>
	/// The lowest level that allows towerCount defence towers.
	/// </summary>
	public static int reward_pvp_tower(int towerCount)
	{
		return FirstLevel(v => v.reward_pvp_tower >= towerCount);
	}

	static int FirstLevel(Func<GameDB.VipLevelInfo, bool> grants)
	{
		foreach (GameDB.VipLevelInfo info in GameDB.instance._GetVipLevelInfoList())
		{
			if (info != null && grants(info))
				return info.vip_level;
		}
		return -1;
	}
}
