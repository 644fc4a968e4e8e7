using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The PvE battle played by the user's own flicks.</summary>
public class BattleTests
{
	/// <summary>
	/// In the first stage's battle the selected hero waits for the user; a flick pulled back from the
	/// nearest enemy (through Input, as the player's flick command does) launches it, and once each hero
	/// has been flicked the AI team's turn follows.
	/// </summary>
	[Fact]
	public void FlicksLaunchTheHeroesAndHandTheTurnToTheAi()
	{
		using var game = new LoggedIn();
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
	}
}
