/*
 * Checks the splash scene through scripted runs: it waits on scene 0 until Space loads level 1,
 * and an options setting skips it.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void splashLoadsMenuOnSpace()
	{
		run("scene 0", "wait 5");
		Assert.Equal(0, Application.loadedLevel);
		// The splash stays at index 0 after five waits, so only the key press moves it on.
		run("press Space", "wait 2");
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void splashSkippedWhenOptionsIniSaysSo()
	{
		string output = runProgram("SkipIntro = True\n", "wait 1", "quit");
		Assert.Contains("scene 1 MainMenu", output);
	}
}
