/*
 * Drives the Deathmatch loadout screen with scripted input and checks what it shows and what the
 * player gets. Each test opens the screen with openLoadout, finds controls by their text in the
 * screen dump through at, and sends clicks, mouse moves and key presses through run. Assertions
 * then read the LoadoutScreen's picks and stat numbers, the screen text and the local Player.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class LoadoutTests : GameTest
{
	// the Deathmatch level after its countdown: the loadout screen shows
	static LoadoutScreen openLoadout()
	{
		Options.Language = AvailableLanguage.English;
		run("scene " + DeathmatchLevel.NAME, "wait 401");
		return Object.FindObjectOfType<LoadoutScreen>();
	}

	// the middle of the last screen line that shows the text (a grid button's label; a picked one also shows above)
	static string at(string a_text)
	{
		// Last picks the grid button, because a picked item's label also shows above it; if no
		// line matches, Last throws.
		Match m = Regex.Matches(screen(), "Text \"" + Regex.Escape(a_text) + "\" \\(([-\\d]+),([-\\d]+),(\\d+),(\\d+)\\)").Last();
		float[] r = Enumerable.Range(1, 4).Select(i => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
		// Floats keep half pixels: a box at (100,200) sized 81x20 gives "140.5 210", written with
		// a dot in any culture.
		return (r[0] + r[2] / 2).ToString(CultureInfo.InvariantCulture) + " " + (r[1] + r[3] / 2).ToString(CultureInfo.InvariantCulture);
	}

	[Fact]
	public void pickingShowsTheWeaponsAndTheUtility()
	{
		// With secondary fire on E, pressing E while hovering Nail Gun picks it for the right
		// hand.
		Options.SecondaryFire = KeyCode.E;
		LoadoutScreen loadout = openLoadout();
		run("click " + at("Chain Gun"), "wait 2", "mouse " + at("Nail Gun"), "wait 1", "press E", "wait 2", "click " + at("Booster"), "wait 2");
		Assert.Equal("ChainGun", loadout.getLeftWeapon().getLuaFileName());
		Assert.Equal("NailGun", loadout.getRightWeapon().getLuaFileName());
		string s = screen();
		// Two matches each: the grid button and the label of the pick shown above it.
		Assert.Equal(2, Regex.Matches(s, "Text \"Chain Gun\"").Count);
		Assert.Equal(2, Regex.Matches(s, "Text \"Nail Gun\"").Count);
		Assert.Equal(2, Regex.Matches(s, "Text \"Booster\"").Count);
		Assert.Equal(loadout.getLeftWeapon().StatsDamage, loadout.m_primaryWeaponDamage.Number);
		Assert.Equal(loadout.getRightWeapon().StatsAmmo, loadout.m_secondaryWeaponAmmo.Number);
		Assert.Contains("Text \"Three seconds of faster running", s);

		// Changing the language while the screen is open redraws the description in Swedish within
		// two frames.
		Options.Language = AvailableLanguage.Swedish;
		run("wait 2");
		Assert.Contains("Text \"Tre sekunder av snabbare löpning", screen());
	}

	[Fact]
	public void deployingSpawnsThePlayerWithTheLoadout()
	{
		LoadoutScreen loadout = openLoadout();
		Player player = Main.getInstance().getLocalPlayer();
		ParticleSystem warning = loadout.m_secondaryWeaponNotificationParticle;
		// Space with no right weapon does not deploy: the player stays inactive, the warning
		// particle plays and the screen stays.
		run("click " + at("Chain Gun"), "wait 2", "click " + at("Mines"), "wait 2", "press Space", "wait 2");
		Assert.True(player.getIsDeadOrInactive());
		Assert.True(warning.isPlaying);
		Assert.True(loadout.getShouldShow());

		run("click " + at("Hornets") + " right", "wait 2", "click " + at("Deploy"), "wait 2");
		Assert.Contains(Object.FindObjectsOfType<PlayerSpawnPoint>(), p => p.transform.position == player.transform.position);
		run("wait 100");
		Assert.False(player.getIsDeadOrInactive());
		Assert.Equal("ChainGun", player.m_weaponSystem.getLeft().getLuaFileName());
		Assert.Equal("Hornets", player.m_weaponSystem.getRight().getLuaFileName());
		Assert.Equal("Mines", player.Utility.getLuaFileName());
		Assert.False(loadout.getShouldShow());
		Assert.DoesNotContain("Text \"Deploy\"", screen());
	}

	[Fact]
	public void pickingForOneHandTheOtherHandsWeaponSwapsThem()
	{
		LoadoutScreen loadout = openLoadout();
		// Picking Flame Gun for the left hand while the right hand holds it moves Chain Gun to the
		// right.
		run("click " + at("Chain Gun"), "wait 2", "click " + at("Flame Gun") + " right", "wait 2", "click " + at("Flame Gun"), "wait 2");
		Assert.Equal("FlameGun", loadout.getLeftWeapon().getLuaFileName());
		Assert.Equal("ChainGun", loadout.getRightWeapon().getLuaFileName());
	}
}
