/*
 * Plays deathmatch matches through GameTest's run commands and reads results from the rendered
 * screen lines, the console log and the game's own objects. host builds what the main menu and its
 * host page leave behind and loads the first queued level, so the match waits for its countdown or
 * a manual start. testMatch instead loads the level in test mode, adds the named players and
 * spawns the local one until it can be hit. row, player, mode and logOf read back what each test
 * then asserts after damage, keys and frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class DeathmatchTests : GameTest
{
	// a spawn takes Player.m_spawnDelay, then Player.m_invunerabilityTime protects the player: 5 s
	const string UNTIL_HITTABLE = "wait 260";

	// what the main menu holds once someone is logged in (LocalPlayerProfile, ServerData, LevelLoader) and what its host
	// page does (PageHost.startServer, OnCreatedRoom): score limit, level queue, a room, then the queue's first level
	static void host(int a_scoreLimit, bool a_manualStart)
	{
		new GameObject("Profile").AddComponent<LocalPlayerProfile>().loginPlayer("Host");
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/ServerDataPrefab"));
		new GameObject("LevelLoader", typeof(PhotonView), typeof(LevelLoader));
		run("wait 2"); // connected to Photon
		ServerData.ScoreLimit = a_scoreLimit;
		ServerData.ManualGameStart = a_manualStart;
		// The first entry is the level host loads; the score limit test expects the second to load
		// once its match has ended.
		ServerData.getInstance().setLevelQueue(new List<string> { DeathmatchLevel.NAME, ShapedLevel.NAME });
		ServerData.getInstance().setAvailableWeapons(WeaponCreator.getInstance().getWeaponList());
		ServerData.getInstance().setAvailableUtilities(UtilityCreator.getInstance().getUtilityList());
		PhotonNetwork.CreateRoom("Host's game", new RoomOptions { maxPlayers = 8 }, null);
		run("wait 1");
		LevelLoader.getInstance().loadLevelFromName(ServerData.getInstance().getNextLevelInQueue());
		run("wait 1");
	}

	// dm_Orbit in Main's test mode with the given score limit and other players, the local one deployed with a loadout
	static Player testMatch(int a_scoreLimit, string a_left, string a_right, string a_utility, params string[] a_others)
	{
		// Both settings are set before the scene command loads the level, so the match it starts
		// sees them.
		ServerData.ScoreLimit = a_scoreLimit;
		ServerData.ManualGameStart = false;
		run("scene " + DeathmatchLevel.NAME, "wait 1");
		foreach (string name in a_others)
			run("player " + name);
		Player local = Main.getInstance().getLocalPlayer();
		local.spawnCall(a_left, a_right, a_utility);
		run(UNTIL_HITTABLE);
		return local;
	}

	static Player player(string a_name)
	{
		return ServerData.getInstance().getPlayer(a_name);
	}

	static Deathmatch mode()
	{
		return (Deathmatch)Main.getInstance().getCurrentGameMode();
	}

	// the texts of the score table's or the HUD's row that starts with a_name (the Text lines at its height)
	static string row(string a_name)
	{
		string[] lines = EngineHost.screen().ToArray();
		// Takes the y of the first Text line whose text is exactly a_name, then joins, in screen
		// order, the texts of every Text line at that y. Example: Text "Goal" (10,40,…) and Text
		// "5" (90,40,…) give "Goal 5". First throws when no line starts with a_name, which fails
		// the test.
		string y = lines.Select(l => Regex.Match(l, "^Text \"" + a_name + "\" \\(\\d+,(\\d+),")).First(m => m.Success).Groups[1].Value;
		return string.Join(" ", lines.Select(l => Regex.Match(l, "^Text \"([^\"]*)\" \\(\\d+," + y + ",")).Where(m => m.Success).Select(m => m.Groups[1].Value));
	}

	static string logOf(Action a_action)
	{
		TextWriter before = Console.Out;
		StringWriter log = new StringWriter();
		// Frames run inside the action also print to log; finally restores the old writer even
		// when the action throws, so later output still reaches the console.
		Console.SetOut(log);
		try { a_action(); }
		finally { Console.SetOut(before); }
		return log.ToString();
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void theMatchStartsAfterItsCountdownOrOnTheMastersStartGame(bool a_manualStart)
	{
		host(2, a_manualStart);
		Assert.Equal(GameStatus.NotStarted, mode().CurrentGameStatus);
		if (a_manualStart)
		{
			// 300 frames is more than the automatic countdown's 250 (200 plus 50 below), so only
			// the button can start the match.
			run("wait 300");
			Assert.Equal(GameStatus.NotStarted, mode().CurrentGameStatus);
			Assert.Contains("Button \"Start Game\" (590,10,100,20)", screen());
			// 640,20 is the centre of the button: 590 + 100/2 and 10 + 20/2.
			run("click 640 20", "wait 2");
		}
		else
		{
			Assert.Contains("Label \"Match starts in: 4\"", screen());
			// The label goes from 4 to 0 in 200 frames, one step per 50 frames, and the next 50
			// frames end the countdown.
			run("wait 200");
			Assert.Contains("Label \"Match starts in: 0\"", screen());
			run("wait 50");
		}
		Assert.Equal(GameStatus.Started, mode().CurrentGameStatus);
		run("wait 2");
		Assert.Contains("Text \"Deploy\"", screen());
		Assert.DoesNotContain("Start Game", screen());
	}

	[Fact]
	public void killsGoToTheScoreScreenTheHudTheFragScrollerAndTheKillStreaks()
	{
		// A limit of 5 keeps two kills from ending the match, so the HUD and the table are read
		// while it runs.
		Player local = testMatch(5, "", "", "", "Bob", "Carl");
		string log = logOf(() =>
		{
			player("Bob").receiveDamage(999, local, "Pulse Rifle");
			player("Carl").receiveDamage(999, local, "Pulse Rifle");
			run("wait 2");
		});
		// Both kills come within the same frames, which the kill streak reports on the console as
		// a double kill.
		Assert.Contains("LocalPlayer (Player) DOUBLE KILL!", log);
		Assert.Contains("Label \"LocalPlayer killed Bob\"", screen());
		Assert.Contains("Label \"LocalPlayer killed Carl\"", screen());
		Assert.Equal("Goal 5", row("Goal"));
		Assert.Equal("Leader 2", row("Leader"));
		// With the local player leading on 2, this row shows the runner-up's 0; in the next test,
		// where the local player trails, it shows its own -1.
		Assert.Equal("You/2nd 0", row("You/2nd"));

		Assert.DoesNotContain("Text \"Kills\"", screen());
		// Tab is held, not pressed: the table shows only while the key is down, as the release
		// below checks.
		run("hold Tab", "wait 2");
		Assert.Contains("Text \"Kills\"", screen());
		Assert.Equal("LocalPlayer 2 0 0 0 2", row("LocalPlayer"));
		Assert.Equal("Bob 0 1 0 0 0", row("Bob"));
		run("release Tab", "wait 2");
		Assert.DoesNotContain("Text \"Kills\"", screen());
	}

	[Fact]
	public void aPlayerWhoLeavesBeforeItsMechArrivesLeavesQuietly()
	{
		testMatch(5, "", "", "", "Bob");
		PhotonPlayer eve = PhotonNetwork.hostAddPlayer("Eve");
		run("wait 1");
		string log = logOf(() =>
		{
			// Eve leaves one frame after joining, before any mech of hers has come in.
			PhotonNetwork.hostRemovePlayer(eve);
			run("wait 2");
		});
		Assert.Contains("'Eve' disconnected", log);
		Assert.DoesNotContain("Exception", log);
		Assert.Equal(2, ServerData.getInstance().getPlayerList().Count);
	}

	[Fact]
	public void scoreRulesKillSuicideAssistAndTheLimit()
	{
		// A limit of 1 lets the first kill end the match, which the last block relies on.
		Player local = testMatch(1, "", "", "", "Bob", "Carl");
		Player bob = player("Bob"), carl = player("Carl");
		DMScoreScreen scores = mode().m_scoreScreen;

		// a suicide (the K key) costs a point and is no death; the leader is still below the limit
		bob.receiveDamage(30, local, "Nail Gun");
		run("press K", "wait 2");
		Assert.True(local.getIsDead());
		Assert.Equal(1, scores.getScoreFor(local).getStatInt(PlayerScore.Stat.Suicides));
		Assert.Equal(0, scores.getScoreFor(local).getStatInt(PlayerScore.Stat.Deaths));
		Assert.Equal("You/2nd -1", row("You/2nd"));
		Assert.Equal("Leader 0", row("Leader"));
		Assert.Equal(GameStatus.Started, mode().CurrentGameStatus);

		// a kill: a point for the killer, a death for the victim, an assist for the one who hurt it before
		bob.receiveDamage(999, carl, "Pulse Rifle");
		run("wait 2");
		Assert.Equal(1, scores.getScoreFor(carl).getStatInt(PlayerScore.Stat.Score));
		Assert.Equal(0, scores.getScoreFor(carl).getStatInt(PlayerScore.Stat.Assists));
		Assert.Equal(1, scores.getScoreFor(bob).getStatInt(PlayerScore.Stat.Deaths));
		Assert.Equal(1, scores.getScoreFor(local).getStatInt(PlayerScore.Stat.Assists));

		// reaching the limit ends the match with the leader as the winner
		Assert.Equal(GameStatus.Ended, mode().CurrentGameStatus);
		Assert.Contains("Label \"Winner: Carl\"", screen());
	}

	[Fact]
	public void reachingTheScoreLimitNamesTheWinnerAndLoadsTheNextMap()
	{
		host(2, false);
		// 250 frames cover the countdown, as in the first test, so the match is running when the
		// local player spawns.
		run("player Bob", "wait 250");
		mode().spawnLocalPlayer();
		run(UNTIL_HITTABLE);
		Player local = Main.getInstance().getLocalPlayer(), bob = player("Bob");
		bob.receiveDamage(999, local, "Pulse Rifle");
		run("wait 60");
		// Bob's client deploys him again once his loadout shows
		PhotonNetwork.hostRpcFrom(bob.photonView.owner, mode().photonView, "spawnRequest", bob.photonView.owner, "", "", "");
		run(UNTIL_HITTABLE);
		bob.receiveDamage(999, local, "Pulse Rifle");
		// The second kill gives the host 2, the limit set in host.
		run("wait 2");

		Assert.Equal(GameStatus.Ended, mode().CurrentGameStatus);
		Assert.Contains("Label \"Winner: Host\"", screen());
		Assert.Contains("Label \"Next Map In: 9\"", screen());
		Assert.Equal("Host 2 0 0 0 2", row("Host"));
		Assert.Equal("Bob 0 2 0 0 0", row("Bob"));
		// ENDED_SCORE_TIME times 50 frames, less 10, keeps the level loaded; the 20 frames after
		// it cross that time and load the queue's second level.
		run("wait " + (GameMode.ENDED_SCORE_TIME * 50 - 10));
		Assert.Equal(DeathmatchLevel.NAME, Application.loadedLevelName);
		run("wait 20");
		Assert.Equal(ShapedLevel.NAME, Application.loadedLevelName);
		Assert.Equal(GameStatus.NotStarted, mode().CurrentGameStatus);
		// The new level starts with the host's stats back at zero.
		Assert.Equal("Host 0 0 0 0 0", row("Host"));
	}

	[Fact]
	public void aKillDropsEnergyCoresThatFlyToTheKillerAndHealAndRefillIt()
	{
		Player local = testMatch(5, "PulseRifle", "ChainGun", "", "Bob");
		Player bob = player("Bob");
		Weapon gun = local.m_weaponSystem.getRight();
		// 30 frames of fire with the right weapon leave more than 5 rounds missing, so the refill
		// below shows unless MaxAmmo caps it.
		run("hold Mouse1", "wait 30", "release Mouse1");
		int ammo = gun.CurrentAmmo;
		Assert.True(ammo < gun.MaxAmmo - 5);
		// 100 less 60 leaves 40 health, the base of the heal checked below.
		local.receiveDamage(60, bob, "Nail Gun");
		// The two stand 24 units apart, so the cores have to fly to the killer.
		bob.transform.position = new Vector3(-12, 0, 0);
		local.transform.position = new Vector3(12, 0, 0);

		bob.receiveDamage(999, local, "Pulse Rifle");
		run("wait 1");
		EnergyCore[] cores = UnityEngine.Object.FindObjectsOfType<EnergyCore>();
		Assert.Equal(5, cores.Length);
		Assert.All(cores, c => Assert.Equal(local, c.getTargetPlayer()));
		run("wait 100");
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<EnergyCore>());
		// After 100 frames every core has arrived: 40 + 5 × 9 = 85, 9 health per core, and each
		// core adds AmmoCoreRefill up to MaxAmmo.
		Assert.Equal(40 + 5 * 9, local.getCurrentHealth());
		Assert.Equal(Mathf.Min(gun.MaxAmmo, ammo + 5 * gun.AmmoCoreRefill), gun.CurrentAmmo);
	}

	[Fact]
	public void chatMessagesShowAsNameAndTextAndTheMastersLuaRuns()
	{
		Player local = testMatch(5, "", "", "");
		// Return opens the chat field, labelled All:, and a second Return sends its text as name:
		// text.
		run("press Return", "wait 2");
		Assert.Contains("Label \"All:\"", screen());
		run("type hello there", "wait 1");
		Assert.Contains("TextField \"hello there\"", screen());
		run("press Return", "wait 2");
		Assert.DoesNotContain("Label \"All:\"", screen());
		Assert.Contains("Label \"LocalPlayer: hello there\"", screen());

		// Escape here only closes the chat: the text isn't sent and GameMenu.Show stays false.
		run("press Return", "wait 2", "type never sent", "wait 1", "press Escape", "wait 2");
		Assert.DoesNotContain("Label \"All:\"", screen());
		Assert.DoesNotContain("never sent", screen());
		Assert.False(GameMenu.Show);

		// A chat text starting with lua runs as script; getLocalPlayer():setName('Neo') renames
		// the local player.
		run("press Return", "wait 2", "type lua getLocalPlayer():setName('Neo')", "wait 1", "press Return", "wait 2");
		Assert.Equal("Neo", local.name);
	}

	[Fact]
	public void theHudShowsHealthHurtAndTheGaugesOfWeaponsAndUtility()
	{
		Player local = testMatch(5, "PulseRifle", "ChainGun", "Booster", "Bob");
		Assert.Contains("Text \"100/100\"", screen());
		Assert.DoesNotContain("Texture \"HurtIndicator\"", screen());
		local.receiveDamage(40, player("Bob"), "Nail Gun");
		run("wait 2");
		Assert.Contains("Text \"60/100\"", screen());
		Assert.Contains("Texture \"HurtIndicator\"", screen());
		run("wait 60");
		Assert.DoesNotContain("Texture \"HurtIndicator\"", screen());

		WeaponGUI left = UnityEngine.Object.FindObjectsOfType<WeaponGUI>().Single(g => g.leftWeapon);
		// Reading material gives the renderer its own copy the first time; later reads on this
		// renderer return that same object, so the values read below follow what is set on it.
		Material ammo = left.ammoRenderers[0].material;
		Assert.True(left.ammoRenderers[0].enabled);
		Assert.Equal(1f, ammo.GetFloat(WeaponGUI.SHADER_LOADED_NAME));
		// One left shot, then 10 frames: the gauge is part loaded, the weapon reloads and the
		// limit lies inside 0 to 1; 150 frames later it is full again.
		run("press Mouse0", "wait 10");
		Assert.True(ammo.GetFloat(WeaponGUI.SHADER_LOADED_NAME) < 1);
		Assert.True(local.m_weaponSystem.getLeft().IsReloading);
		Assert.InRange(ammo.GetFloat(WeaponGUI.SHADER_LIMIT_NAME), 0.01f, 0.99f);
		run("wait 150");
		Assert.Equal(1f, ammo.GetFloat(WeaponGUI.SHADER_LOADED_NAME));

		UtilityGUI utility = UnityEngine.Object.FindObjectOfType<UtilityGUI>();
		Assert.True(utility.utilityRenderers[0].enabled);
		Assert.Equal(1f, utility.utilityRenderers[0].material.GetFloat(UtilityGUI.SHADER_LOADED_NAME));
		Assert.Equal(1f, utility.utilityRenderers[0].material.GetFloat(UtilityGUI.SHADER_LIMIT_NAME));
	}
}
