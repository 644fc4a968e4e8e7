// Stands in for the game's server: the account's own targets (moving it to another device, the
// password reward, withdrawal, push settings) and the event notices sent with the login.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>Whether the password registration reward was given.</summary>
		public bool passwordRewarded;
		/// <summary>IS_RECEIVE_PUSH as the game sends it with setReceivePush: 1 push, 2 and 4 defence results, 8 friend gifts.</summary>
		public int receivePush = 1;
		/// <summary>tgameId of each cross-promotion banner the player clicked, in order.</summary>
		public List<int> promotionClicks = new List<int>();
	}

	/// <summary>
	/// An event notice banner (EVENT_NOTICE in the login answer). image names a file under bundles/Notices/;
	/// a tgameId other than 0 makes it the cross promotion (CROSS_PROMOTION) of its srl.
	/// </summary>
	public class Notice
	{
		public long srl;
		public string name = string.Empty;
		public string image = string.Empty;
		public string webUrl = string.Empty;
		public string text = string.Empty;
		public int priority;
		public int type;
		public int tgameId;
	}

	/// <summary>
	/// What the operator sets for a run (operator.json beside the state file; a field left out stays off): the
	/// maintenance notice, whether the package event runs, and the four products the package promotion offers.
	/// </summary>
	public class OperatorSettings
	{
		public string maintenanceNotice = string.Empty;
		public bool packageEventOpen;
		public int[] packagePromotion = new int[0];
	}

	public partial class GameServer
	{
		/// <summary>The notices every login gets: notices.json beside the state file, else none; tests may add to it.</summary>
		public List<Notice> notices;

		/// <summary>A file of that name beside the state file, null when there is none.</summary>
		string BesideState(string name)
		{
			string file = statePath == null ? null : Path.Combine(Path.GetDirectoryName(Path.GetFullPath(statePath)), name);
			return file != null && File.Exists(file) ? file : null;
		}

		List<Notice> Notices()
		{
			if (notices == null)
			{
				string file = BesideState("notices.json");
				notices = file != null ? JsonSerializer.Deserialize<List<Notice>>(File.ReadAllText(file), stateOptions) : new List<Notice>();
			}
			return notices;
		}

		/// <summary>Takes the operator's settings from operator.json beside the state file, when there is one.</summary>
		void ReadOperatorSettings()
		{
			string file = BesideState("operator.json");
			if (file != null)
			{
				OperatorSettings o = JsonSerializer.Deserialize<OperatorSettings>(File.ReadAllText(file), stateOptions);
				maintenanceNotice = o.maintenanceNotice;
				packageEventOpen = o.packageEventOpen;
				packagePromotion = o.packagePromotion;
			}
		}

		/// <summary>
		/// EVENT_NOTICE: each banner with the address its image is fetched from. IMAGE_NAME is event_&lt;srl&gt;, the
		/// file EventNotice caches the image in, so the banner shows what was fetched.
		/// </summary>
		List<object> EventNoticeList()
		{
			return Notices().Select(n => (object)new Dictionary<string, object>
			{
				{ "SRL", n.srl }, { "NAME", n.name }, { "IMAGE_URL", n.image.Length > 0 ? url + "bundles/Notices/" + n.image : string.Empty },
				{ "IMAGE_NAME", n.image.Length > 0 ? "event_" + n.srl : string.Empty }, { "WEB_URL", n.webUrl }, { "NOTICE_TEXT", n.text }, { "PRIORITY", n.priority }, { "NOTICE_TYPE", n.type },
			}).ToList();
		}

		/// <summary>CROSS_PROMOTION: the notices that promote another game.</summary>
		List<object> CrossPromotionList()
		{
			return Notices().Where(n => n.tgameId != 0).Select(n => (object)new Dictionary<string, object>
			{
				{ "NOTICE_SRL", n.srl }, { "URL", n.webUrl }, { "TGAME_ID", n.tgameId },
			}).ToList();
		}

		/// <summary>The first password an account registers earns date_transfer_set_password_reward_crystal.</summary>
		void RewardPassword(Account a)
		{
			if (!a.passwordRewarded && a.password.Length > 0)
			{
				a.passwordRewarded = true;
				a.crystal += data.Balance("date_transfer_set_password_reward_crystal");
			}
		}

		/// <summary>
		/// Naming a referrer earns recommend_user_event_reward_value of reward type 1 (silver) or 2 (crystal), sent
		/// to the gift box from the referrer (the client takes the answer as a new gift, RecommendEvent.cs).
		/// </summary>
		void RewardReferral(Account a, Account referrer)
		{
			int type = data.Balance("recommend_user_event_reward_type");
			if (type == 1 || type == 2)
			{
				a.AddGift(type, data.Balance("recommend_user_event_reward_value"), 1, "Referral reward", referrer.name);
			}
		}

		/// <summary>
		/// Moves an account to the sending device: id is its name (balance accountSuccession 1) or its UUID (2),
		/// password the one it registered. The device's former account loses the device.
		/// </summary>
		[Target("accountSuccession")]
		Dictionary<string, object> AccountSuccession(Request r)
		{
			string id = r["id"];
			Account a = data.Balance("accountSuccession") == 2
				? accounts.Values.FirstOrDefault(o => o.gsn.ToString() == id)
				: FindByName(id);
			if (a == null || a.password.Length == 0 || a.password != r["password"] || r["deviceId"].Length == 0)
			{
				return Error(ErrNoAccount);
			}
			Account old = FindByDevice(r["deviceId"]);
			if (old != null)
			{
				old.deviceId = null;
			}
			a.deviceId = r["deviceId"];
			return new Dictionary<string, object>();
		}

		/// <summary>Withdrawal: the session's account is deleted, so its device starts a new one.</summary>
		[Target("unregisterUser")]
		Dictionary<string, object> UnregisterUser(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			accounts.Remove(r.account.gsn);
			foreach (Account o in accounts.Values)
			{
				o.friends.Remove(r.account.gsn);
			}
			if (r.sessionId != null)
			{
				sessions.Remove(r.sessionId);
			}
			r.account = null;
			return new Dictionary<string, object> { { "RESULT", "OK" } };
		}

		[Target("setReceivePush")]
		Dictionary<string, object> SetReceivePush(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			r.account.receivePush = r.Int("pushState");
			return new Dictionary<string, object>();
		}

		/// <summary>A click on a cross-promotion banner is counted for the account.</summary>
		[Target("regCrossPromotionBannerClick")]
		Dictionary<string, object> RegCrossPromotionBannerClick(Request r)
		{
			if (r.account == null || !Notices().Any(n => n.tgameId != 0 && n.tgameId == r.Int("tgameId")))
			{
				return Error(r.account == null ? ErrNoAccount : ErrUnknownTarget);
			}
			r.account.promotionClicks.Add(r.Int("tgameId"));
			return new Dictionary<string, object>();
		}
	}
}
