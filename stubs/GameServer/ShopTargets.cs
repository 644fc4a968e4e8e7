// Stands in for the game's server: the shop targets (item shop, guild and arena shops, sale event,
// store purchases, crystal to silver exchange, monthly pass).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>The day exchangeCount belongs to (crystal to silver exchanges start over each day).</summary>
		public DateTime exchangeDay;
		public int exchangeCount;
		/// <summary>product id -> purchase time, in the guild and arena shops since their last reset.</summary>
		public Dictionary<int, DateTime> guildShopBought = new Dictionary<int, DateTime>();
		public Dictionary<int, DateTime> arenaShopBought = new Dictionary<int, DateTime>();
		/// <summary>The day the shop resets below were counted on.</summary>
		public DateTime shopResetDay;
		public int guildShopResets;
		public int arenaShopResets;
		/// <summary>Store orders already credited (the receipt's orderId).</summary>
		public List<string> orders = new List<string>();
		/// <summary>The monthly pass: its window, the days claimed and the last claim.</summary>
		public DateTime passStart;
		public DateTime passEnd;
		public DateTime passLastReward;
		public DateTime passLastSpecial;
		public int passDays;
		public int passSpecialDays;
		/// <summary>Package event product id -> times bought.</summary>
		public Dictionary<int, int> packagesBought = new Dictionary<int, int>();

		/// <summary>Today's crystal to silver exchanges, started over on a new day.</summary>
		public int ExchangeToday()
		{
			if (exchangeDay != DateTime.Today)
			{
				exchangeDay = DateTime.Today;
				exchangeCount = 0;
			}
			return exchangeCount;
		}

		/// <summary>Today's shop resets, started over on a new day.</summary>
		public void ShopResetDay()
		{
			if (shopResetDay != DateTime.Today)
			{
				shopResetDay = DateTime.Today;
				guildShopResets = arenaShopResets = 0;
			}
		}

		public bool HoldsPass()
		{
			return passStart <= DateTime.Now && passEnd >= DateTime.Now;
		}
	}

	public partial class GameServer
	{
		/// <summary>ERROR answered for too little silver, honor, guild or arena points.</summary>
		public const int ErrSilverLack = 802, ErrHonorLack = 512, ErrGuildPointLack = 517, ErrArenaPointLack = 518;
		/// <summary>ERROR answered for a guild or arena shop product already bought since the last reset.</summary>
		public const int ErrSoldOut = 519;
		/// <summary>ERROR answered past the day's crystal to silver exchanges.</summary>
		public const int ErrExchangeLimit = 520;
		/// <summary>ERROR answered for a store receipt that does not match the product, or an unpaid one.</summary>
		public const int ErrReceipt = 521;
		/// <summary>ERROR answered when the monthly pass is still held (buying) or not held (claiming).</summary>
		public const int ErrPassHeld = 516;

		const int CategoryGuild = 6, CategoryArena = 8;
		const int SaleSilver = 0, SaleCrystal = 1, SaleCash = 2, SaleHonor = 3, SaleGuild = 4, SaleArena = 5;
		const int ItemAp = 0, ItemRevival = 1, ItemStone = 2, ItemMoney = 3, ItemCrystal = 6, ItemStrengthStone = 8, ItemMonthlyPass = 14;

		/// <summary>The sale event this server runs: a bonus (gift type, value, count) in the gift box for each product bought.</summary>
		public readonly Dictionary<int, int[]> saleRewards = new Dictionary<int, int[]> { { 31, new[] { 1, 500, 1 } } };
		public const long SaleEventSrl = 1;
		/// <summary>Whether the package event (packageProducts, each bought once) runs; off unless operator.json turns it on.</summary>
		public bool packageEventOpen;
		public readonly int[] packageProducts = { 91, 92, 93 };
		public const long PackageEventSrl = 2;
		/// <summary>The four products the package promotion offers at login (PACKAGEITEM_PROMOTION); none unless operator.json names them.</summary>
		public int[] packagePromotion = new int[0];
		/// <summary>ERROR answered for a store purchase sent without the session of its account (GAMEERR_009).</summary>
		public const int ErrSession = 9;

		Dictionary<string, string> Product(int productId)
		{
			return data.Table("ItemShop.txt").FirstOrDefault(p => Cell(p, "product_id") == productId);
		}

		Dictionary<string, string> ItemRow(int itemId)
		{
			return data.Table("ItemTable.txt").FirstOrDefault(i => Cell(i, "item_id") == itemId);
		}

		/// <summary>The sale event as login, getSaleEventInfo and buyItem carry it (SALE_EVENT).</summary>
		public List<object> SaleEventList()
		{
			DateTime today = DateTime.Today;
			return new List<object>
			{
				new Dictionary<string, object>
				{
					{ "EVENT_NAME", "Shop sale" }, { "START_DATE", Time(today) }, { "END_DATE", Time(today.AddDays(7)) }, { "CYCLE", 0 },
					{ "START_TIME", "00:00:00" }, { "END_TIME", "23:59:59" }, { "GIFT_MSG", "Shop sale bonus" },
					{ "PRODUCT", saleRewards.Keys.Select(id => (object)new Dictionary<string, object>
						{
							{ "EVENT_SRL", SaleEventSrl }, { "PRODUCT_ID", id }, { "SALE_EVENT_TYPE", 1 }, { "ONE_PLUS_ONE", 0 },
						}).ToList() },
					{ "REWARD", saleRewards.Select(s => (object)new Dictionary<string, object>
						{
							{ "EVENT_SRL", SaleEventSrl }, { "PRODUCT_ID", s.Key }, { "REWARD_TYPE", s.Value[0] }, { "REWARD_VALUE", s.Value[1] }, { "REWARD_COUNT", s.Value[2] },
						}).ToList() },
				},
			};
		}

		/// <summary>The package event as login and the purchase answers carry it (PACKAGEITEM), with what the account bought.</summary>
		List<object> PackageEventList(Account a)
		{
			if (!packageEventOpen)
			{
				return new List<object>();
			}
			Dictionary<string, object> info = new Dictionary<string, object>
			{
				{ "EVENT_SRL", PackageEventSrl }, { "PACKAGE_TYPE", 1 }, { "USE_POPUP", 0 }, { "IMAGE_URL", url + "bundles/Android/PackageEvent_Img.png" },
			};
			for (int i = 0; i < packageProducts.Length; i++)
			{
				info["PRODUCT_ID_" + (i + 1)] = packageProducts[i];
				info["BUY_COUNT_" + (i + 1)] = 1;
			}
			DateTime today = DateTime.Today;
			return new List<object>
			{
				new Dictionary<string, object>
				{
					{ "EVENT_NAME", "Packages" }, { "START_DATE", Time(today) }, { "END_DATE", Time(today.AddDays(7)) }, { "CYCLE", 0 },
					{ "START_TIME", "00:00:00" }, { "END_TIME", "23:59:59" }, { "GIFT_MSG", "Packages" }, { "PACKAGEITEM_INFOS", info },
					{ "USER_PACKAGE_EVENT_INFO", a.packagesBought.Select(b => (object)new Dictionary<string, object> { { "EVENT_SRL", PackageEventSrl }, { "EVENT_SUB_TYPE", b.Key }, { "EVENTCOUNT", b.Value } }).ToList() },
				},
			};
		}

		/// <summary>Refuses a package product already bought (null when it may be bought), else counts the purchase.</summary>
		Dictionary<string, object> BuyPackage(Account a, int productId)
		{
			if (!packageProducts.Contains(productId))
			{
				return null;
			}
			if (!packageEventOpen || a.packagesBought.ContainsKey(productId))
			{
				return Error(ErrSoldOut);
			}
			a.packagesBought[productId] = 1;
			return null;
		}

		/// <summary>The monthly pass as the game's LoadMonthlyFixedAmountInfo reads it, with the crystal total.</summary>
		static Dictionary<string, object> PassInfo(Account a)
		{
			return new Dictionary<string, object>
			{
				{ "MONTH_ACCUMULATE_COUNT", a.passDays }, { "SPECIAL_ACCUMULATE_COUNT", a.passSpecialDays },
				{ "START_DATE", Time(a.passStart) }, { "END_DATE", Time(a.passEnd) },
				{ "LAST_GET_DAILY_REWARD_DATE", a.passDays > 0 ? Time(a.passLastReward) : string.Empty },
				{ "LAST_GET_SPECIAL_REWARD_DATE", a.passSpecialDays > 0 ? Time(a.passLastSpecial) : string.Empty },
				{ "CRYSTAL", a.crystal },
			};
		}

		/// <summary>What login adds for the shop: today's exchanges, the sale event, the package event and promotion, and the monthly pass.</summary>
		Dictionary<string, object> ShopLogin(Account a, Dictionary<string, object> answer)
		{
			if (answer.TryGetValue("USER_INFO", out object user))
			{
				((Dictionary<string, object>)user)["EXCHANGE_SILVER"] = a.ExchangeToday();
				answer["SALE_EVENT"] = SaleEventList();
				answer["PACKAGEITEM"] = PackageEventList(a);
				if (packagePromotion.Length == 4)
				{
					answer["PACKAGEITEM_PROMOTION"] = new Dictionary<string, object>
					{
						{ "PACKAGE_INFOS", Enumerable.Range(0, 4).ToDictionary(i => "PRODUCT_ID_" + i, i => (object)packagePromotion[i]) },
						{ "COUNT", a.packagesBought.Where(b => packagePromotion.Contains(b.Key)).Sum(b => b.Value) },
					};
				}
				if (a.passEnd != default(DateTime))
				{
					answer["MONTHLY_FIXED_AMOUNT"] = PassInfo(a);
				}
			}
			return answer;
		}

		/// <summary>
		/// Credits count of an item as the game's AddItemToInventory counts it (the stones and the
		/// money types go to their currencies, the rest to the inventory).
		/// </summary>
		static void GiveItem(Account a, Dictionary<string, string> item, int count)
		{
			int id = Cell(item, "item_id");
			switch (Cell(item, "item_type"))
			{
				case ItemRevival: a.resurrectionStone += count; break;
				case ItemStone: a.stone += count; break;
				case ItemMoney: a.silver += Cell(item, "param1"); break;
				case ItemCrystal: a.crystal += Cell(item, "param1"); break;
				case ItemStrengthStone: a.strengthStone += count; break;
				default: a.items[id] = (a.items.TryGetValue(id, out int had) ? had : 0) + count; break;
			}
		}

		/// <summary>
		/// Buys an item shop product (product_id) with silver, crystals, honor, guild or arena points:
		/// refused for a store product, too little of the currency, or a guild/arena product already
		/// bought since the shop's reset. Answers what each currency cost (*_COST), the item (ITEM, or
		/// RECOVERY_AP for AP; a silver pouch is its silver) and the sale bonus.
		/// </summary>
		[Target("buyItem")]
		Dictionary<string, object> BuyItem(Request r)
		{
			Dictionary<string, string> p = Product(r.Int("product_id"));
			if (r.account == null || p == null || Cell(p, "sale_type") == SaleCash)
			{
				return Error(r.account == null ? ErrNoAccount : ErrUnknownTarget);
			}
			Account a = r.account;
			int id = Cell(p, "product_id"), price = Cell(p, "price"), guage = Cell(p, "guage"), category = Cell(p, "category_id");
			Dictionary<int, DateTime> bought = category == CategoryGuild ? a.guildShopBought : category == CategoryArena ? a.arenaShopBought : null;
			if (bought != null && bought.ContainsKey(id) || packageProducts.Contains(id) && (!packageEventOpen || a.packagesBought.ContainsKey(id)))
			{
				return Error(ErrSoldOut);
			}
			Dictionary<string, object> answer = new Dictionary<string, object>
			{
				{ "PRODUCT_ID", id }, { "SILVER_COST", 0 }, { "CRYSTAL_COST", 0 }, { "HONOR_COST", 0 }, { "GUILD_COST", 0 }, { "ARENA_COST", 0 }, { "EVENT_POINT_COST", 0 },
			};
			switch (Cell(p, "sale_type"))
			{
				case SaleSilver:
					if (a.silver < price) return Error(ErrSilverLack);
					a.silver -= price;
					answer["SILVER_COST"] = price;
					break;
				case SaleCrystal:
					if (a.crystal < price) return Error(ErrCrystalLack);
					a.crystal -= price;
					answer["CRYSTAL_COST"] = price;
					break;
				case SaleHonor:
					if (a.honor < price) return Error(ErrHonorLack);
					a.honor -= price;
					answer["HONOR_COST"] = price;
					break;
				case SaleGuild:
					if (a.guildPoint < price) return Error(ErrGuildPointLack);
					a.guildPoint -= price;
					answer["GUILD_COST"] = price;
					break;
				case SaleArena:
					if (a.arenaPoint < price) return Error(ErrArenaPointLack);
					a.arenaPoint -= price;
					answer["ARENA_COST"] = price;
					break;
				default:
					return Error(ErrUnknownTarget);
			}
			BuyPackage(a, id);

			Dictionary<string, string> item = ItemRow(Cell(p, "item_id"));
			if (item != null && Cell(item, "item_type") == ItemAp)
			{
				a.ap += Cell(item, "param1") * guage;
				answer["RECOVERY_AP"] = new Dictionary<string, object> { { "AP", a.ap }, { "AP_UPDATED_TIME", new DateTimeOffset(a.apUpdated).ToUnixTimeMilliseconds() } };
			}
			else if (item != null)
			{
				GiveItem(a, item, guage);
				answer["ITEM"] = new Dictionary<string, object> { { "ITEM_ID", Cell(item, "item_id") }, { "ITEM_CNT", guage } };
			}

			if (bought != null)
			{
				bought[id] = DateTime.Now;
				answer[category == CategoryGuild ? "GUILD_SHOP_PURCHASE_INFO" : "ARENA_SHOP_PURCHASE_INFO"] =
					new Dictionary<string, object> { { "PRODUCT_ID", id }, { "PURCHASE_DATE", Time(bought[id]) } };
			}
			if (saleRewards.TryGetValue(id, out int[] bonus))
			{
				a.AddGift(bonus[0], bonus[1], bonus[2], "Shop sale bonus", "Shop");
				answer["SALE_EVENT_REWARD"] = new List<object> { new Dictionary<string, object> { { "REWARD_TYPE", bonus[0] }, { "REWARD_VALUE", bonus[1] }, { "REWARD_COUNT", bonus[2] } } };
			}
			answer["NEW_GIFT_BOX"] = a.gifts.Count > 0 ? 1 : 0;
			answer["SALE_EVENT"] = SaleEventList();
			answer["PACKAGEITEM"] = PackageEventList(a);
			return answer;
		}

		[Target("getSaleEventInfo")]
		Dictionary<string, object> GetSaleEventInfo(Request r)
		{
			return r.account == null ? Error(ErrNoAccount) : new Dictionary<string, object> { { "SALE_EVENT", SaleEventList() } };
		}

		/// <summary>The free resets a day of the account's VIP level (column guld_shop_free_reset / arena_shop_free_reset).</summary>
		int FreeResets(Account a, bool guild)
		{
			return Cell(VipRow(a), guild ? "guld_shop_free_reset" : "arena_shop_free_reset");
		}

		/// <summary>The guild or arena shop: what was bought since its reset and today's resets.</summary>
		Dictionary<string, object> ShopInfo(Request r, bool guild)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			r.account.ShopResetDay();
			int count = guild ? r.account.guildShopResets : r.account.arenaShopResets;
			return new Dictionary<string, object>
			{
				{ "PURCHASE_LIST", (guild ? r.account.guildShopBought : r.account.arenaShopBought).Select(b => (object)new Dictionary<string, object> { { "PRODUCT_ID", b.Key }, { "PURCHASE_DATE", Time(b.Value) } }).ToList() },
				{ "RESET_INFO", new Dictionary<string, object> { { "TYPE", count < FreeResets(r.account, guild) ? 1 : 2 }, { "COUNT", count } } },
			};
		}

		/// <summary>
		/// Makes every product of the guild or arena shop buyable again: free while the VIP level's
		/// free resets last today, then for balance setting mercenary_shop_reset_fee crystals (COST).
		/// </summary>
		Dictionary<string, object> ResetShop(Request r, bool guild)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			Account a = r.account;
			a.ShopResetDay();
			int count = guild ? a.guildShopResets : a.arenaShopResets, free = FreeResets(a, guild);
			Dictionary<string, object> answer = new Dictionary<string, object>();
			if (count >= free)
			{
				int fee = data.Balance("mercenary_shop_reset_fee");
				if (a.crystal < fee)
				{
					return Error(ErrCrystalLack);
				}
				a.crystal -= fee;
				answer["COST"] = fee;
			}
			count++;
			if (guild)
			{
				a.guildShopResets = count;
				a.guildShopBought.Clear();
			}
			else
			{
				a.arenaShopResets = count;
				a.arenaShopBought.Clear();
			}
			answer["RESET_TYPE"] = count < free ? 1 : 2;
			answer["RESET_COUNT"] = count;
			return answer;
		}

		[Target("getGuildShopInfo")]
		Dictionary<string, object> GetGuildShopInfo(Request r)
		{
			return ShopInfo(r, true);
		}

		[Target("resetGuildShop")]
		Dictionary<string, object> ResetGuildShop(Request r)
		{
			return ResetShop(r, true);
		}

		[Target("getArenaShopInfo")]
		Dictionary<string, object> GetArenaShopInfo(Request r)
		{
			return ShopInfo(r, false);
		}

		[Target("resetArenaShop")]
		Dictionary<string, object> ResetArenaShop(Request r)
		{
			return ResetShop(r, false);
		}

		/// <summary>
		/// One crystal to silver exchange: within the VIP level's reward_buy_silver a day, for
		/// buy_silver_crystal_N crystals (N rises every three exchanges, up to 10), giving buy_silver
		/// silver. Answers the new CRYSTAL, SILVER, EXCHANGE_SILVER (today's count) and LUCKY_POINT.
		/// </summary>
		[Target("exchangeCrystalToSilver")]
		Dictionary<string, object> ExchangeCrystalToSilver(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			Account a = r.account;
			int done = a.ExchangeToday();
			if (done >= Cell(VipRow(a), "reward_buy_silver"))
			{
				return Error(ErrExchangeLimit);
			}
			int price = data.Balance("buy_silver_crystal_" + Math.Min(done / 3 + 1, 10));
			if (a.crystal < price)
			{
				return Error(ErrCrystalLack);
			}
			// No lucky bonus on this server: the multiplier is 1.
			const int lucky = 1;
			a.crystal -= price;
			a.silver += data.Balance("buy_silver") * lucky;
			a.exchangeCount++;
			return new Dictionary<string, object> { { "CRYSTAL", a.crystal }, { "SILVER", a.silver }, { "EXCHANGE_SILVER", a.exchangeCount }, { "LUCKY_POINT", lucky } };
		}

		/// <summary>Products the store took payment for: only a test's own SetPaidForTest puts one here.</summary>
		readonly HashSet<string> storePaid = new HashSet<string>();

		/// <summary>
		/// The store's check of a receipt stands in for the store's verification: it answers unpaid, unless a test's
		/// own call marked the product paid (as it marks the billing stand-in's purchase with Billing.SetPaidForTest).
		/// </summary>
		public void SetPaidForTest(string productId)
		{
			lock (sync)
			{
				storePaid.Add(productId);
			}
		}

		/// <summary>
		/// A store purchase to credit (receipt, signature, productid; onlogin=1 when restored at login), sent
		/// with the session of its account (9 without). The store check must hold the product as paid and the receipt must
		/// name the product as paid (purchaseState 0); an order already credited is
		/// answered again with nothing credited, so the game consumes it. A crystal product credits
		/// its crystals (crystal, VIP_POINT, FIRST_IAP on the first purchase); the monthly pass starts
		/// thirty days with its immediate crystals (MONTHLY_FIXED_AMOUNT); another product its item (ITEM).
		/// </summary>
		[Target("buyItemIAB")]
		Dictionary<string, object> BuyItemIAB(Request r)
		{
			if (r.account == null || r.sessionId == null || !sessions.ContainsKey(r.sessionId))
			{
				return Error(r.account == null ? ErrNoAccount : ErrSession);
			}
			Account a = r.account;
			string orderId, productId;
			int state;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(r["receipt"]))
				{
					orderId = doc.RootElement.GetProperty("orderId").GetString();
					productId = doc.RootElement.GetProperty("productId").GetString();
					state = doc.RootElement.GetProperty("purchaseState").GetInt32();
				}
			}
			catch (Exception e) when (e is JsonException || e is KeyNotFoundException || e is InvalidOperationException)
			{
				return Error(ErrReceipt);
			}
			Dictionary<string, string> p = data.Table("ItemShop.txt").FirstOrDefault(x => x["google_id"] == productId);
			if (state != 0 || productId != r["productid"] || p == null || Cell(p, "sale_type") != SaleCash || !storePaid.Contains(productId))
			{
				return Error(ErrReceipt);
			}
			Dictionary<string, object> answer = new Dictionary<string, object> { { "PURCHASE_STATE", 0 }, { "PRODUCT_ID", productId }, { "crystal", 0 } };
			if (a.orders.Contains(orderId))
			{
				return answer;
			}
			Dictionary<string, object> soldOut = BuyPackage(a, Cell(p, "product_id"));
			if (soldOut != null)
			{
				return soldOut;
			}
			answer["PACKAGEITEM"] = PackageEventList(a);
			Dictionary<string, string> item = ItemRow(Cell(p, "item_id"));
			if (item != null && Cell(item, "item_type") == ItemMonthlyPass)
			{
				if (a.HoldsPass())
				{
					return Error(ErrPassHeld);
				}
				Dictionary<string, string> card = data.Table("MonthCard.txt").FirstOrDefault();
				a.passStart = DateTime.Now;
				a.passEnd = DateTime.Today.AddDays(30).AddSeconds(-1);
				a.passDays = a.passSpecialDays = 0;
				a.crystal += Cell(card, "immediate_reward_crystal");
				a.crystalPaid += Cell(card, "immediate_reward_crystal");
				answer["MONTHLY_FIXED_AMOUNT"] = PassInfo(a);
			}
			else if (item != null && Cell(item, "item_type") != ItemCrystal)
			{
				GiveItem(a, item, Cell(p, "guage"));
				answer["ITEM"] = new Dictionary<string, object> { { "ITEM_ID", Cell(item, "item_id") }, { "ITEM_CNT", Cell(p, "guage") } };
			}
			else
			{
				int crystals = Cell(item, "param1");
				if (a.orders.Count == 0)
				{
					answer["FIRST_IAP"] = Cell(p, "price");
				}
				a.crystal += crystals;
				a.crystalPaid += crystals;
				a.vipPoint += crystals;
				answer["crystal"] = crystals;
				answer["VIP_POINT"] = a.vipPoint;
			}
			a.orders.Add(orderId);
			return answer;
		}

		/// <summary>
		/// Today's crystals of the monthly pass (MonthCard daily_reward_crystal), once a day while it
		/// is held; the thirtieth day adds add_reward_crystal and every special_accumulate_count days the
		/// special reward, both to the gift box.
		/// </summary>
		[Target("getMonthlyFixedAmountReward")]
		Dictionary<string, object> GetMonthlyFixedAmountReward(Request r)
		{
			Dictionary<string, string> card = data.Table("MonthCard.txt").FirstOrDefault();
			if (r.account == null || card == null)
			{
				return Error(r.account == null ? ErrNoAccount : ErrUnknownTarget);
			}
			Account a = r.account;
			if (!a.HoldsPass())
			{
				return Error(ErrNotReady);
			}
			if (a.passDays > 0 && a.passLastReward.Date == DateTime.Today)
			{
				return Error(ErrAlreadyReceived);
			}
			int daily = Cell(card, "daily_reward_crystal"), add = Cell(card, "add_reward_crystal"), special = Cell(card, "special_accumulate_count");
			a.passDays++;
			a.passLastReward = DateTime.Now;
			a.crystal += daily;
			bool isAdd = a.passDays == 30 && add > 0, isSpecial = false;
			if (isAdd)
			{
				a.AddGift(2, add, 1, "Monthly pass", "Shop");
			}
			if (special > 0)
			{
				a.passSpecialDays++;
				if (a.passSpecialDays >= special)
				{
					isSpecial = true;
					a.passSpecialDays = 0;
					a.passLastSpecial = DateTime.Now;
					a.AddGift(Cell(card, "special_reward_type"), Cell(card, "special_reward_value"), Math.Max(1, Cell(card, "special_reward_count")), "Monthly pass", "Shop");
				}
			}
			Dictionary<string, object> answer = new Dictionary<string, object>
			{
				{ "MONTHLY_FIXED_AMOUNT", PassInfo(a) }, { "CRYSTAL", daily }, { "IS_ADD", isAdd }, { "ADD_CRYSTAL", isAdd ? add : 0 }, { "IS_SPECIAL", isSpecial },
			};
			if (isSpecial)
			{
				answer["SPECIAL_TYPE"] = Cell(card, "special_reward_type");
				answer["SPECIAL_VALUE"] = Cell(card, "special_reward_value");
			}
			return answer;
		}
	}
}
