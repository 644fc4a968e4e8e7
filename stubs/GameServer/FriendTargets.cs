// Stands in for the game's server: the friend targets (list, find, request, accept, reject,
// recommended players, the referral event) and the invitation targets (messenger invites, the
// invitation coupon box).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>Messenger ids this account invited -> when.</summary>
		public Dictionary<string, DateTime> invitedKakao = new Dictionary<string, DateTime>();
		public int invitationBox;
		public int invitationKey;
		public int openInvitationBoxCount;
		public List<string> invitationCoupons = new List<string>();
	}

	public partial class GameServer
	{
		/// <summary>ERRORs of the friend targets.</summary>
		public const int ErrFriendSelf = 851, ErrFriendAlready = 852, ErrInvitedRecently = 853, ErrNoInvitationBox = 854;
		/// <summary>Recommended players a getRecommendFriendList page holds.</summary>
		const int RecommendPage = 10;
		/// <summary>Days before the same messenger friend may be invited again (FriendScene counts 30).</summary>
		const int InviteAgainDays = 30;

		/// <summary>
		/// The account's friend records: its own (0 request sent, 2 friends) and the requests others sent it
		/// (1). A request is kept only on the sender's side until it is accepted.
		/// </summary>
		List<KeyValuePair<Account, int>> FriendRecords(Account a)
		{
			List<KeyValuePair<Account, int>> list = new List<KeyValuePair<Account, int>>();
			foreach (KeyValuePair<long, int> f in a.friends)
			{
				Account other;
				if (accounts.TryGetValue(f.Key, out other))
				{
					list.Add(new KeyValuePair<Account, int>(other, f.Value));
				}
			}
			foreach (Account o in accounts.Values.Where(o => o.friends.TryGetValue(a.gsn, out int s) && s == 0 && !a.friends.ContainsKey(o.gsn)))
			{
				list.Add(new KeyValuePair<Account, int>(o, 1));
			}
			return list;
		}

		/// <summary>The leader hero as the game's UserOwnedCharacter reads it, or null.</summary>
		static Dictionary<string, object> LeaderInfo(Account a)
		{
			Character leader = Leader(a);
			return leader == null ? null : CharacterInfo(leader);
		}

		/// <summary>
		/// The row account a gets for o: its state, o's leader, a's last loan of o (UNIT_RENTAL_DATE) and gift to o
		/// (SEND_AP_TIME), and o's last friend battle against a (MATCH_DATE; MATCH_RESULT true when a's team held).
		/// </summary>
		Dictionary<string, object> FriendInfo(Account a, Account o, int state)
		{
			Dictionary<string, object> d = new Dictionary<string, object>
			{
				{ "FRIEND_GSN", o.gsn }, { "FRIEND_NAME", o.name }, { "FRIEND_STATE", state }, { "LEVEL", data.Level(o.exp) }, { "MAZE", 0 },
			};
			if (a.friendLoans.TryGetValue(o.gsn, out DateTime loan))
			{
				d["UNIT_RENTAL_DATE"] = Time(loan);
			}
			if (a.stoneSent.TryGetValue(o.gsn, out DateTime sent))
			{
				d["SEND_AP_TIME"] = Time(sent);
			}
			if (o.friendMatchDate.TryGetValue(a.gsn, out DateTime match))
			{
				d["MATCH_DATE"] = Time(match);
				d["MATCH_RESULT"] = !o.friendMatchWin[a.gsn];
			}
			Character leader = Leader(o);
			if (leader != null)
			{
				d["CHARACTER_SRL"] = leader.srl;
				d["CHARACTER_ID"] = leader.id;
				d["STRENGTH_GRADE"] = leader.strengthGrade;
				d["CHAR_EXP"] = leader.exp;
				d["LEADER_INFO"] = CharacterInfo(leader);
			}
			return d;
		}

		[Target("getFriendList")]
		Dictionary<string, object> GetFriendList(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			return new Dictionary<string, object> { { "FRIEND_LIST", FriendRecords(r.account).Select(f => (object)FriendInfo(r.account, f.Key, f.Value)).ToList() } };
		}

		/// <summary>FRIEND: the name of the player of that name, empty when there is none.</summary>
		[Target("findFriend")]
		Dictionary<string, object> FindFriend(Request r)
		{
			Account o = FindByName(r["friendName"]);
			return new Dictionary<string, object> { { "FRIEND", o == null ? string.Empty : o.name } };
		}

		/// <summary>
		/// A friend request to the named player: FRIEND is that name, empty when no player has it. When
		/// that player had asked first, the two become friends.
		/// </summary>
		[Target("friendRequest")]
		Dictionary<string, object> FriendRequest(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			Account o = FindByName(r["friendName"]);
			if (o == null)
			{
				return new Dictionary<string, object> { { "FRIEND", string.Empty } };
			}
			Dictionary<string, object> err = null;
			if (o == r.account)
			{
				err = Error(ErrFriendSelf);
			}
			else if (r.account.friends.ContainsKey(o.gsn))
			{
				err = Error(ErrFriendAlready);
			}
			if (err != null)
			{
				if (r["errorNoMessageBox"] == "1")
				{
					err["ERROR_NO_MSGBOX"] = 1;
				}
				return err;
			}
			if (o.friends.TryGetValue(r.account.gsn, out int theirs) && theirs == 0)
			{
				o.friends[r.account.gsn] = 2;
				r.account.friends[o.gsn] = 2;
			}
			else
			{
				r.account.friends[o.gsn] = 0;
			}
			return new Dictionary<string, object> { { "FRIEND", o.name } };
		}

		/// <summary>Takes the request friendGsn sent: RESULT OK, or NO_REQUEST when there is none.</summary>
		[Target("acceptFriend")]
		Dictionary<string, object> AcceptFriend(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			Account o;
			if (!accounts.TryGetValue(r.Long("friendGsn"), out o) || !o.friends.TryGetValue(r.account.gsn, out int s) || s != 0)
			{
				return new Dictionary<string, object> { { "RESULT", "NO_REQUEST" } };
			}
			o.friends[r.account.gsn] = 2;
			r.account.friends[o.gsn] = 2;
			return new Dictionary<string, object> { { "RESULT", "OK" } };
		}

		/// <summary>Turns away the request friendGsn sent (or withdraws one sent to them): RESULT OK, or NO_REQUEST.</summary>
		[Target("rejectFriend")]
		Dictionary<string, object> RejectFriend(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			Account o;
			bool removed = false;
			if (accounts.TryGetValue(r.Long("friendGsn"), out o))
			{
				if (o.friends.TryGetValue(r.account.gsn, out int theirs) && theirs == 0)
				{
					removed = o.friends.Remove(r.account.gsn);
				}
				if (r.account.friends.TryGetValue(o.gsn, out int mine) && mine == 0)
				{
					removed |= r.account.friends.Remove(o.gsn);
				}
			}
			return new Dictionary<string, object> { { "RESULT", removed ? "OK" : "NO_REQUEST" } };
		}

		/// <summary>
		/// Players who are not yet friends of the account nor asked, a page from scanCode on; the next
		/// scan code (0 after the last page) comes back.
		/// </summary>
		[Target("getRecommendFriendList")]
		Dictionary<string, object> GetRecommendFriendList(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			HashSet<long> known = new HashSet<long>(FriendRecords(r.account).Select(f => f.Key.gsn)) { r.account.gsn };
			List<Account> others = accounts.Values.Where(o => !known.Contains(o.gsn)).OrderBy(o => o.gsn).ToList();
			int scan = Math.Max(0, r.Int("scanCode"));
			List<Account> page = others.Skip(scan).Take(RecommendPage).ToList();
			int next = scan + page.Count < others.Count ? scan + page.Count : 0;
			return new Dictionary<string, object>
			{
				{ "RECOMMEND_FRIENDS", page.Select(o => (object)new Dictionary<string, object>
					{ { "GSN", o.gsn }, { "NAME", o.name }, { "EXP", o.exp }, { "LEADER_INFO", LeaderInfo(o) } }).ToList() },
				{ "RECOMMEND_FRIENDS_SCAN_CODE", next },
			};
		}

		/// <summary>RECOMMEND_COUNT: 1 once the account named its referrer. No referral event runs (no EVENTINFO).</summary>
		[Target("getRecommendEventInfo")]
		Dictionary<string, object> GetRecommendEventInfo(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			return new Dictionary<string, object> { { "RECOMMEND_COUNT", r.account.recommender != 0 ? 1 : 0 } };
		}

		/// <summary>No invitation coupon event runs on this server.</summary>
		[Target("getInvitationCouponEventInfo")]
		Dictionary<string, object> GetInvitationCouponEventInfo(Request r)
		{
			return new Dictionary<string, object> { { "INVITATION_COUPON", false } };
		}

		/// <summary>Opens one invitation box with one key.</summary>
		[Target("openInvitationCouponBox")]
		Dictionary<string, object> OpenInvitationCouponBox(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			if (r.account.invitationBox <= 0 || r.account.invitationKey <= 0)
			{
				return Error(ErrNoInvitationBox);
			}
			r.account.invitationBox--;
			r.account.invitationKey--;
			r.account.openInvitationBoxCount++;
			return new Dictionary<string, object>
			{
				{ "OPEN_BOX", new Dictionary<string, object>
					{
						{ "REWARD_BOX", r.account.invitationBox }, { "OPEN_KEY", r.account.invitationKey },
						{ "OPEN_COUNT", r.account.openInvitationBoxCount }, { "NEW_GIFT_BOX", r.account.giftCount > 0 ? 1 : 0 },
					}
				},
			};
		}

		/// <summary>A coupon code for the invitation message, kept with the account.</summary>
		[Target("friendInvitationEventAdvancedWork")]
		Dictionary<string, object> FriendInvitationEventAdvancedWork(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			string code = r.account.gsn.ToString("X") + "-" + (r.account.invitationCoupons.Count + 1);
			r.account.invitationCoupons.Add(code);
			return new Dictionary<string, object> { { "FRIEND_INVITATION_EVENT_COUPON", code } };
		}

		/// <summary>An invitation sent with one of the account's coupon codes earns an invitation box.</summary>
		[Target("friendInvitationCouponEvent")]
		Dictionary<string, object> FriendInvitationCouponEvent(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			if (!r.account.invitationCoupons.Remove(r["coupon"]))
			{
				return Error(ErrUnknownTarget);
			}
			r.account.invitationBox++;
			return new Dictionary<string, object> { { "INVITATION_COUPON_EVENT", new Dictionary<string, object> { { "REWARD_BOX", r.account.invitationBox } } } };
		}

		/// <summary>Records a messenger invitation (one per friend in 30 days); no invitation reward event runs.</summary>
		[Target("kakaoFriendInvitationEvent")]
		Dictionary<string, object> KakaoFriendInvitationEvent(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			string id = r["kakaoId"];
			if (id.Length == 0)
			{
				return Error(ErrUnknownTarget);
			}
			if (r.account.invitedKakao.TryGetValue(id, out DateTime when) && (DateTime.Now - when).TotalDays < InviteAgainDays)
			{
				return Error(ErrInvitedRecently);
			}
			r.account.invitedKakao[id] = DateTime.Now;
			return new Dictionary<string, object> { { "KAKAO_INVITATION_EVENT", new List<object>() }, { "NEW_GIFT_BOX", r.account.giftCount > 0 ? 1 : 0 } };
		}
	}
}
