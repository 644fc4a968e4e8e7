using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The PvP ranking event popups: the reward of the event last joined claimed on entering the war, and the
/// current event's board paged from the war screen's rank button; last week's 1st offered on another player's main
/// menu, with its team.
/// </summary>
public class RankEventTests
{
	const string Board = "\"UI Root (2D)/Camera/PVPWarRankingEventRankUI(Clone)/";

	[Fact]
	public void LastEventRewardedThenTheBoardPagedToItsEnd()
	{
		using var game = new LoggedIn("Rook");
		GameServer.Account[] rivals;
		int lastWeek = GameServer.GameServer.RankEventSrl(System.DateTime.Now) - 1;
		lock (game.server.sync)
		{
			// Last week's event: Rook with the most land, eleven rivals behind it.
			game.account.pvpWar = true;
			game.account.pvpLand = 12;
			game.account.rankEventSrl = lastWeek;
			game.account.pvpAttackWin = 1;
			rivals = Enumerable.Range(1, 11).Select(i => game.server.NewAccount("Rival" + i, "rival-" + i)).ToArray();
			for (int i = 0; i < rivals.Length; i++)
			{
				rivals[i].pvpWar = true;
				rivals[i].pvpLand = i + 1;
				rivals[i].rankEventSrl = lastWeek;
			}
		}
		game.Tap("\"UI Root (2D)/Camera/AnchorBottom/NavigationMenu/MenuPanel/Grid/PvPWar\"");
		game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/PVPWarRankingResultUI(Clone)") && game.server.received.Any(r => r.Key == "getFeverEventInfo"), "the event result");
		Assert.Equal(string.Format(Localization.instance.Get("PVP_RANK_2"), 1), Player.Host.Find("UI Root (2D)/Camera/PVPWarRankingResultUI(Clone)/rankLabel").GetComponent<UILabel>().text);
		Assert.False(game.account.rankRewardDue);
		Assert.Contains(game.account.gifts, g => g.type == 2 && g.value == 100);
		Assert.Equal(1, UserDB.instance.pvpRankingEventPrevRecord.rank);
		game.Tap("\"UI Root (2D)/Camera/PVPWarRankingResultUI(Clone)/CloseBtn\"");
		game.Reach(() => !LoggedIn.Live("UI Root (2D)/Camera/PVPWarRankingResultUI(Clone)"), "the result closed");
		// Having fought, Rook sees this week's reward for its rank on the war screen once, and no stray slot beside it.
		string shown = game.host.Show();
		Assert.Contains("PVPWarMainScene/infoView/rewardGrid/rewardPrefab(Clone)/", shown);
		Assert.DoesNotContain("rewardPrefab(Clone)#1", shown);
		Assert.DoesNotContain("rewardSlotPrefab", shown);

		lock (game.server.sync)
		{
			// The rivals join this week's event too.
			foreach (GameServer.Account o in rivals)
			{
				o.rankEventSrl = game.account.rankEventSrl;
			}
		}
		game.Tap("PVPWarMainScene/RankBtn");
		game.Reach(() => Object.FindObjectsOfType<PVPWarRankingEventRankItem>().Length == 10, "the board");
		game.Tap(Board + "NextBtn\"");
		game.Reach(() => Object.FindObjectsOfType<PVPWarRankingEventRankItem>().Length == 2, "the second page");
		// A next page past the last (12 players) asks nothing.
		game.Tap(Board + "NextBtn\"");
		game.host.Wait(1f);
		Assert.Equal(2, Object.FindObjectsOfType<PVPWarRankingEventRankItem>().Length);
		Assert.Equal(new[] { "1" }, game.server.received.Where(r => r.Key == "getPvpRankingEventRankPerPage").Select(r => r.Value["rankpage"]));
		game.Tap(Board + "PrevBtn\"");
		game.Reach(() => Object.FindObjectsOfType<PVPWarRankingEventRankItem>().Length == 10, "the first page again");
		game.Tap(Board + "CloseBtn\"");
		game.Reach(() => !LoggedIn.Live("UI Root (2D)/Camera/PVPWarRankingEventRankUI(Clone)"), "the board closed");

		// The reward table: a row a grade, the highest (Gold, PvP_Grade 3) for the 1st.
		game.Tap("PVPWarMainScene/RewardBtn");
		game.Reach(() => Object.FindObjectsOfType<PVPWarRankingRewardItem>().Length > 0, "the reward table");
		const string First = "UI Root (2D)/Camera/PVPWarRankingRewardUI(Clone)/gridView/PVPWarRankingRewardItem(Clone)/";
		Assert.Contains(First + "conditionLabel: 1st", game.host.Show());
		Assert.Equal(("Gold", "ClassIcon_3"), (Player.Host.Find(First + "nameLabel").GetComponent<UILabel>().text, Player.Host.Find(First + "gradeIcon").GetComponent<UISprite>().spriteName));
		game.Tap("\"UI Root (2D)/Camera/PVPWarRankingRewardUI(Clone)/CloseBtn\"");
		game.Reach(() => !LoggedIn.Live("UI Root (2D)/Camera/PVPWarRankingRewardUI(Clone)"), "the reward table closed");

		// Another player's main menu offers last week's 1st; the tap shows Rook's team, its leader first.
		game.NewDevice();
		game.NewAccount("Pawn");
		game.Reach(() => game.host.Show().Contains("UI Root (2D)/Camera/TopShortcutPanel/Label: See the team of Rook\n"), "Rook offered");
		game.Tap("\"UI Root (2D)/Camera/TopShortcutPanel\"");
		const string Team = "UI Root (2D)/Camera/FriendInfoPanel(Clone)";
		game.Reach(() => LoggedIn.Live(Team), "Rook's team");
		string leader = GameDB.instance.GetCharacterInfo(game.account.characters.Single(c => c.srl == game.account.slots[game.account.activeUnit][0]).id).name;
		Assert.Contains(Team + "/friendName: Rook\n", game.host.Show());
		Assert.Contains(Team + "/FriendInfoSlot_0/labelName: " + leader + "\n", game.host.Show());
	}
}
