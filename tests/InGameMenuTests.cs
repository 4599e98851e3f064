using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class InGameMenuTests : GameTest
{
	/// <summary>
	/// "X Y" of the middle of the (a_index-th) thing on screen with that text (a 3D text or an IMGUI control), for `click`.
	/// </summary>
	internal static string at(string a_text, int a_index = 0)
	{
		MatchCollection all = Regex.Matches(screen(), "\"" + Regex.Escape(a_text) + "\" \\((-?\\d+),(-?\\d+),(\\d+),(\\d+)\\)");
		Assert.True(all.Count > a_index, a_text + " is not on screen:\n" + screen());
		Match m = all[a_index];
		int[] r = Enumerable.Range(1, 4).Select(i => int.Parse(m.Groups[i].Value)).ToArray();
		return (r[0] + r[2] / 2) + " " + (r[1] + r[3] / 2);
	}

	/// <summary>
	/// Clicks the (a_index-th) thing on screen with that text and waits two frames.
	/// </summary>
	internal static void click(string a_text, int a_index = 0)
	{
		run("click " + at(a_text, a_index), "wait 2");
	}

	/// <summary>
	/// The main menu's commands that log a player in without Steam: a click in the Player Name field, the name, Return.
	/// </summary>
	internal static readonly string[] LOG_IN_COMMANDS = { "scene 1", "wait 2", "click 640 477", "type Pilot", "wait 1", "press Return", "wait 2" };

	/// <summary>
	/// Logs in on the main menu, with no account server to wait for (options.ini keeps that address).
	/// </summary>
	internal static void logIn()
	{
		NightNodeServerConnection.disconnect();
		NightNodeServerConnection.cancelConnect();
		run(LOG_IN_COMMANDS);
	}

	/// <summary>
	/// The Deathmatch level in test mode with its in-game menu open.
	/// </summary>
	internal static void openMenu()
	{
		Options.Language = AvailableLanguage.English;
		run("scene " + DeathmatchLevel.NAME, "wait 5", "press Escape", "wait 10");
	}

	[Fact]
	public void escapeOpensTheMenuResumeClosesIt()
	{
		openMenu();
		Assert.True(GameMenu.Show);
		Assert.True(Gui3d.Disabled);
		Assert.Equal(0.5f, Main.getInstance().ImageColor.renderer.material.GetColor("_color").a, 2);
		Assert.Contains("Text \"Quit to desktop\"", screen());

		click("Options");
		Assert.Contains("Text \"Key bindings\"", screen());
		Assert.DoesNotContain("Text \"Resume\"", screen());

		run("press Escape", "wait 2");
		click("Resume");
		run("wait 8");
		Assert.False(GameMenu.Show);
		Assert.False(Gui3d.Disabled);
		Assert.Equal(0f, Main.getInstance().ImageColor.renderer.material.GetColor("_color").a, 2);
		Assert.DoesNotContain("Text \"Resume\"", screen());

		// once the fade is done, a colour set on the view stays
		Main.getInstance().ImageColor.setColor(Color.red);
		run("wait 2");
		Assert.Equal(Color.red, Main.getInstance().ImageColor.renderer.material.GetColor("_color"));
	}

	[Fact]
	public void quitMatchBringsBackTheMainMenu()
	{
		openMenu();
		click("Quit match");
		run("wait 3");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Contains("\"Settings\"", screen());
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<Player>());
	}

	[Fact]
	public void quitToDesktopEndsTheProgram()
	{
		openMenu();
		click("Quit to desktop");
		Assert.True(EngineHost.quitRequested);
	}

	[Fact]
	public void f2SavesAScreenshotAndTellsTheChat()
	{
		run("scene " + DeathmatchLevel.NAME, "wait 5", "press F2", "wait 3");
		string file = Directory.GetFiles(Path.Combine("Data", "Screenshots")).Single();
		Assert.Matches("screenshot_\\d+\\.png$", file);
		byte[] png = File.ReadAllBytes(file);
		Assert.Equal(1280, png[18] << 8 | png[19]);
		Assert.Equal(720, png[22] << 8 | png[23]);
		Assert.Contains("Label \"[System]: Screenshot saved\"", screen());
	}

	[Fact]
	public void tutorialsShowForTheLocalPlayerWhileOn()
	{
		Options.ShowTutorials = true;
		run("scene " + DeathmatchLevel.NAME, "wait 401");
		run("click " + at("Chain Gun"), "wait 2", "click " + at("Hornets") + " right", "wait 2", "click " + at("Mines"), "wait 2");
		click("Deploy");
		run("player Bob", "wait 130");
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Player>().Count(p => !p.getIsDeadOrInactive()));
		Assert.Single(Regex.Matches(screen(), "Text \"F1 hides these tips\""));

		run("press F1", "wait 2");
		Assert.True(TutorialText.DisableTutorials);
		Assert.DoesNotContain("F1 hides these tips", screen());
		run("press F1", "wait 2");
		Assert.Contains("F1 hides these tips", screen());

		Options.ShowTutorials = false;
		run("scene " + DeathmatchLevel.NAME, "wait 1");
		Assert.True(TutorialText.DisableTutorials);
	}

	[Fact]
	public void targetPracticeStartsATpLevelAlone()
	{
		logIn();
		click("Target Practice");
		Assert.Contains("\"-> " + TargetPracticeLevel.NAME + "\"", screen());
		click("Start");
		run("wait 3");
		Assert.Equal(TargetPracticeLevel.NAME, Application.loadedLevelName);
		Assert.True(ServerData.TestMode);
		Assert.Single(ServerData.getInstance().getPlayerList());
		Assert.Same(Main.getInstance().getLocalPlayer(), ServerData.getInstance().getPlayerList()[0]);

		// the loadout lists every weapon and utility; deployed with Chain Gun and Pulse Rifle, the player shoots a target dead
		LoadoutScreen loadout = UnityEngine.Object.FindObjectOfType<LoadoutScreen>();
		Assert.Equal(12, loadout.m_weaponGrid.GetComponentsInChildren<SelectionButton>().Length);
		Assert.Equal(4, loadout.m_utilityGrid.GetComponentsInChildren<SelectionButton>().Length);
		run("click " + at("Chain Gun"), "wait 2", "click " + at("Pulse Rifle") + " right", "wait 2");
		click("Booster");
		click("Deploy");
		run("wait 260");
		DamageableEntity target = GameObject.Find("Target2").GetComponent<DamageableEntity>();
		fire("Mouse0", target, 20);
		run("wait 30");
		float afterChainGun = target.getCurrentHealth();
		Assert.InRange(afterChainGun, 1, 45);
		fire("Mouse1", target, 1);
		Assert.Equal(afterChainGun - 12, target.getCurrentHealth());
		fire("Mouse0", target, 200);
		Assert.Equal(0, target.getCurrentHealth());
	}
}
