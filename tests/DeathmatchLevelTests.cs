/*
 * Loads the deathmatch level with the host's scene command and checks test mode, the listed local
 * player and the Deathmatch mode, then that the countdown ends in Started with the loadout
 * screen's Deploy button.
 */
using UnityEngine;
using Xunit;

public class DeathmatchLevelTests : GameTest
{
	[Fact]
	public void levelStartsInTestModeAndShowsTheLoadoutAfterTheCountdown()
	{
		run("scene " + DeathmatchLevel.NAME, "wait 1");
		Assert.True(ServerData.TestMode);
		Player local = Main.getInstance().getLocalPlayer();
		Assert.Contains(local, ServerData.getInstance().getPlayerList());
		GameMode mode = Main.getInstance().getCurrentGameMode();
		Assert.IsType<Deathmatch>(mode);
		Assert.Contains("Match starts in", screen());
		run("wait 400");
		Assert.Equal(GameStatus.Started, mode.CurrentGameStatus);
		Assert.True(Object.FindObjectOfType<LoadoutScreen>().getShouldShow());
		Assert.Contains("Text \"Deploy\"", screen());
	}
}
