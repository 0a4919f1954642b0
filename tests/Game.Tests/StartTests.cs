/*
 * Checks what a player sees and gets at start: the title menu's entries after Play.Start, then the
 * loaded level, game state and fresh save data after a new game.
 */
using System.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class StartTests
{
	[Fact]
	public void TheTitleMenuIsDrawnAtStart()
	{
		Play.Start();

		string[] drawn = Play.Drawn();
		Assert.Equal("titleMenu", Application.loadedLevelName);
		foreach (string entry in new[] { "New game", "Load", "Options", "Credits", "Website", "Quit" })
		{
			Assert.Contains(entry, drawn);
		}
		// Some drawn text ends with " fps)", so a frame-rate readout is expected on the title
		// screen as well.
		Assert.Contains(drawn, t => t.Contains(" fps)"));
		Play.NoException();
	}

	[Fact]
	public void NewGameLoadsTheThiefGuildWithAFreshHero()
	{
		MainCharacterControl hero = Play.NewGame();

		Assert.NotNull(hero);
		Assert.Equal(GameManager.GameState.Game, GameManager.GetGameState());
		Assert.Equal("thiefGuild", SaveData.level);
		Assert.Equal(0, SaveData.hero.money);
		Play.NoException();
	}
}
