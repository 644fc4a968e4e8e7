using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The PvE battle played by the user's own flicks.</summary>
public class BattleTests
{
	/// <summary>
	/// In the first stage's battle the selected hero waits for the user; a flick pulled back from the
	/// nearest enemy (through Input, as the player's flick command does) launches it, and once each hero
	/// has been flicked the AI team's turn follows. Every later turn passed loses the battle; with too little AP
	/// left, the retry sends the result and offers AP, and after No the retreat sends it again and leaves to the map.
	/// </summary>
	[Fact]
	public void FlicksLaunchTheHeroesAndHandTheTurnToTheAi()
	{
		using var game = new LoggedIn();
		lock (game.server.sync)
		{
			game.account.ap = 9;
		}
		UserDB.instance.ap = 9;
		PveTests.StartFirstStage(game);
		// The hero card's template waits switched off: none of its buttons can be tapped in the battle.
		Assert.DoesNotContain("CharacterInfoUIPanel/", game.host.Show());

		TeamController user = BattleController.instance.userTeam.teamController;
		for (int flicks = 0; flicks < 2; flicks++)
		{
			game.Reach(() => user.controlState == TeamController.ControlState.CharacterControlWait && user.selectedCharacter, "the user's control");
			Character hero = user.selectedCharacter;
			Vector3 from = hero.transform.position;
			game.host.Wait(3f);
			Assert.Equal(TeamController.ControlState.CharacterControlWait, user.controlState);
			Assert.Equal(from, hero.transform.position);

			Character foe = BattleController.instance.comTeam.characters.Values.OrderBy(c => (c.centerPos - hero.centerPos).magnitude).First();
			Vector3 pull = (hero.centerPos - foe.centerPos).normalized * 170f;
			game.host.Run("flick \"" + Player.Host.Path(hero.transform) + "\" " + pull.x + " " + pull.y);
			Assert.Equal(TeamController.ControlState.CharacterAction, user.controlState);
			Assert.Same(hero, user.actingCharacter);
			game.Reach(() => hero.controlState == Actor.ControlState.End, "the hero at rest");
			Assert.True((hero.transform.position - from).magnitude > 100f, "the hero did not move");
			Assert.Equal(TeamSide.UserTeam, BattleController.instance.curAttackSide);
		}
		game.Reach(() => BattleController.instance.curAttackSide == TeamSide.ComTeam, "the AI team's turn");

		const string Defeat = "HUD/UI Camera/DefeatUI/AnchorCenter/Panel/";
		while (!LoggedIn.Live(Defeat + "Retreat"))
		{
			game.Reach(() => LoggedIn.Live(Defeat + "Retreat") || BattleController.instance.curAttackSide == TeamSide.UserTeam && user.controlState == TeamController.ControlState.CharacterControlWait, "the user's turn");
			if (!LoggedIn.Live(Defeat + "Retreat"))
			{
				game.Tap("\"HUD/UI Camera/PlayUI/AnchorTopRight/Panel/TurnEnd\"");
			}
		}
		// No resurrection stone: the revive costs crystals.
		Assert.Contains("label " + Defeat + "Desc_01: Revive with crystals?\n", game.host.Show());
		game.Tap("\"" + Defeat + "RetryButton\"");
		game.Reach(() => game.host.Show().Contains("Not enough AP."), "the offer of AP");
		game.host.Wait(0.5f);
		game.Tap("\"" + LoggedIn.Popup + "/cancelButton\"", "\"" + Defeat + "Retreat\"");
		game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/objGameResultPrefab(Clone)/OkButton"), "the result screen");
		PveTests.LeaveResult(game, "PvE");
		Assert.Equal(2, game.server.received.Count(p => p.Key == "userPvEResult"));
	}
}
