// Stands in for the game's server: the plain state it keeps for one account, in memory.
using System;
using System.Collections.Generic;

namespace GameServer
{
	/// <summary>One hero the account owns.</summary>
	public partial class Character
	{
		public long srl;
		public int id;
		public int strengthGrade;
		public int exp;
	}

	/// <summary>
	/// An account: who it is, its currencies, progress, heroes, teams, items and friends.
	/// </summary>
	public partial class Account
	{
		public long gsn;
		public string name;
		public string deviceId;
		public string password = string.Empty;
		/// <summary>gsn of the account that referred this one, 0 for none.</summary>
		public long recommender;

		public int exp;
		public int crystal;
		public int crystalPaid;
		public int silver;
		public int honor;
		public int stone;
		public int strengthStone;
		public int resurrectionStone;
		public int vipPoint;
		public int guildPoint;
		public int arenaPoint;
		public int ap;
		public DateTime apUpdated;
		public int buyApCount;

		public int tutorial;
		public int tutorialBitFlag;
		public int characterSlot = 100;
		public int weaponSlot = 100;
		public int activeUnit;
		public int defenseUnit;

		public List<Character> characters = new List<Character>();
		/// <summary>Three teams of six slots, each a hero serial or -1.</summary>
		public long[][] slots = { new long[] { -1, -1, -1, -1, -1, -1 }, new long[] { -1, -1, -1, -1, -1, -1 }, new long[] { -1, -1, -1, -1, -1, -1 } };
		/// <summary>item id -> count</summary>
		public Dictionary<int, int> items = new Dictionary<int, int>();
		/// <summary>weapon id -> count</summary>
		public Dictionary<int, int> weapons = new Dictionary<int, int>();
		/// <summary>friend gsn -> FRIEND_STATE as the game numbers it</summary>
		public Dictionary<long, int> friends = new Dictionary<long, int>();
		public int giftCount;
		public long battleSrl;
		public long nextSrl = 1;

		/// <summary>Adds a hero with a new serial.</summary>
		public Character AddCharacter(int id)
		{
			Character c = new Character { srl = gsn * 10000 + nextSrl++, id = id };
			characters.Add(c);
			return c;
		}
	}
}
