using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SiegeTests : GameTest
{
	static SiegeMode mode() => (SiegeMode)Main.getInstance().getCurrentGameMode();
	static Player local() => Main.getInstance().getLocalPlayer();
	static Player player(string a_name) => Main.getInstance().getPlayer(a_name);
	static PlayerScore score(Player a_player) => mode().getScoreFor(a_player);
	static T field<T>(object a_target, string a_name) => (T)a_target.GetType().GetField(a_name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(a_target);

	// the level in test mode with the local player (Cube) deployed as the Deploy button does it, and spawned (2 s)
	static void startAndDeploy(params string[] a_players)
	{
		run("scene " + SiegeLevel.NAME, "wait 2");
		foreach (string p in a_players)
			run("player " + p);
		run("wait 5");
		mode().spawnLocalPlayer();
		run("wait 120");
	}

	[Fact]
	public void playersGetTeamsSpawnAtTheirTeamsPointsAndSeeFriendFromFoe()
	{
		startAndDeploy("Bob", "Carl");
		Player bob = player("Bob"), carl = player("Carl");
		Assert.Equal(Team.Cube, local().getTeam());
		Assert.Equal(Team.Prism, bob.getTeam());
		Assert.Equal(Team.Cube, carl.getTeam());
		Assert.Equal(new[] { local(), carl }, mode().getTeamList(Team.Cube).OrderBy(p => p.name != "LocalPlayer"));
		Assert.Equal(new[] { bob }, mode().getTeamList(Team.Prism));
		Assert.NotNull(mode().m_prismScoreScreen.getScoreFor(bob));

		// each spawned at one of its team's points (the planets pull them down a little)
		foreach (Player p in new[] { local(), bob, carl })
		{
			float nearest = Object.FindObjectsOfType<PlayerSpawnPoint>().Where(s => s.team == p.getTeam())
				.Min(s => Vector3.Distance(s.transform.position, p.transform.position));
			Assert.True(nearest < 2, p.name + " is " + nearest + " from its team's spawn points");
		}

		// the teammate's marker shows, the enemy's does not; nameplates are friendly green or hostile white
		Assert.True(carl.GetComponentsInChildren<TeamVisual>(true)[0].renderer.enabled);
		Assert.False(bob.GetComponentsInChildren<TeamVisual>(true)[0].renderer.enabled);
		Assert.Equal(Color.green, carl.Nameplate.GetComponent<TextMesh>().color);
		Assert.Equal(Color.white, bob.Nameplate.GetComponent<TextMesh>().color);
	}

	[Fact]
	public void playersChangeTeamByKeyOrByAskingTheMaster()
	{
		ServerData.ManualGameStart = true; // the intro lasts until the master starts the match
		ServerData.AllowTeamChangeMatch = true; // team change allowed during the match, not in the intro
		run("scene " + SiegeLevel.NAME, "wait 2", "player Bob", "player Carl", "wait 5");
		Player bob = player("Bob");
		PhotonNetwork.hostRpcFrom(bob.photonView.owner, mode().photonView, "requestJoinTeam", bob.photonView.viewID, (int)Team.Cube);
		run("wait 1");
		Assert.Equal(Team.Cube, bob.getTeam());
		Assert.Equal(new[] { bob }, mode().getTeamList(Team.Cube).Where(p => p == bob));
		Assert.NotNull(mode().m_cubeScoreScreen.getScoreFor(bob));
		Assert.Null(mode().m_prismScoreScreen.getScoreFor(bob));

		// the dead local player switches with the change-team key where the settings allow it: not in this intro
		Assert.Equal(Team.Cube, local().getTeam());
		run("press M", "wait 2");
		Assert.Equal(Team.Cube, local().getTeam());
		InGameMenuTests.click("Start Game");
		run("press M", "wait 2");
		Assert.Equal(Team.Prism, local().getTeam());
		Assert.Contains(local(), mode().getTeamList(Team.Prism));
		Assert.DoesNotContain(local(), mode().getTeamList(Team.Cube));
		Assert.NotNull(mode().m_prismScoreScreen.getScoreFor(local()));
		Assert.Null(mode().m_cubeScoreScreen.getScoreFor(local()));
		ServerData.AllowTeamChangeMatch = false;
		run("press M", "wait 2");
		Assert.Equal(Team.Prism, local().getTeam());
	}

	[Fact]
	public void buildingDamageCountsAndDestroysWhileTheMainBasesCharge()
	{
		startAndDeploy("Bob");
		Building[] prism = mode().getPrismBuildings().ToArray(), cube = mode().getCubeBuildings().ToArray();
		Assert.Equal(2, prism.Length);
		Assert.Equal(2, cube.Length);

		// the local Cube player hits a Prism building; Bob hits his own team's one, which is no building damage
		prism[0].receiveDamage(120, local(), "Chain Gun");
		prism[1].receiveDamage(30, player("Bob"), "Chain Gun");
		run("wait 1");
		Assert.Equal(120, score(local()).getStatFloat(PlayerScore.Stat.BuildingDamage));
		Assert.Equal(0, score(player("Bob")).getStatFloat(PlayerScore.Stat.BuildingDamage));
		Assert.Equal(850, field<int>(mode(), "m_prismTotalHealth"));

		// destroyed: the explosion plays, its parts hide, shots pass through
		prism[0].receiveDamage(1000, local(), "Chain Gun");
		run("wait 1");
		Assert.True(prism[0].getIsDeadOrInactive());
		Assert.False(prism[0].transform.Find("Model").gameObject.activeSelf);
		Assert.False(prism[0].collider.enabled);
		Assert.NotNull(GameObject.Find("BuildingExplosion(Clone)"));
		Assert.Equal(500, score(local()).getStatFloat(PlayerScore.Stat.BuildingDamage));

		// the main base charges 1 a second, and per core 20 + 5 for each living building of its team
		MainBase cubeBase = mode().getCubeBase();
		float before = cubeBase.getCurrentCharge();
		run("wait 50");
		Assert.Equal(before + 1, cubeBase.getCurrentCharge(), 2);
		cubeBase.giveCores(local(), 2);
		Assert.Equal(before + 1 + 2 * 30, cubeBase.getCurrentCharge(), 2);
		Transform cannon = cubeBase.transform.Find("Cannon");
		Assert.False(cannon.Find("CannonPart1").gameObject.activeSelf);

		// the cannon's parts appear at 25 and 50 %, its barrel turns from 25 %
		cubeBase.setCharge(510);
		run("wait 2");
		Assert.True(cannon.Find("CannonPart1").gameObject.activeSelf);
		Assert.True(cannon.Find("CannonPart2").gameObject.activeSelf);
		Assert.False(cannon.Find("CannonPart3").gameObject.activeSelf);
		Quaternion barrel = cannon.Find("Barrel").rotation;
		run("wait 20");
		Assert.NotEqual(barrel, cannon.Find("Barrel").rotation);
	}

	[Fact]
	public void aChainGunStreamHurtsAnEnemyBuildingUntilItFalls()
	{
		// the local Cube player with a Chain Gun, past its spawn protection, runs up to its generator and fires at Prism's
		run("scene " + SiegeLevel.NAME, "wait 7");
		local().spawnCall("ChainGun", "", "");
		local().setIsDead(false, false);
		run("wait 190", "hold W", "wait 60", "release W", "wait 10");
		Building generator = mode().getPrismBuildings()[0];
		fire("Mouse0", generator, 150);
		Assert.InRange(generator.getCurrentHealth(), 1, 490);
		Assert.Equal(500 - generator.getCurrentHealth(), score(local()).getStatFloat(PlayerScore.Stat.BuildingDamage));

		// worn down to its last 5, the stream destroys it
		generator.receiveDamage(generator.getCurrentHealth() - 5, local(), "Chain Gun");
		fire("Mouse0", generator, 50);
		Assert.True(generator.getIsDeadOrInactive());
	}

	[Fact]
	public void killsDropCoresThatRepairBuildingsAndChargeTheBase()
	{
		startAndDeploy("Bob");
		Player me = local(), bob = player("Bob");
		Building generator = mode().getCubeBuildings()[0];
		MainBase cubeBase = mode().getCubeBase();
		EnergyCoreCarrier carrier = me.GetComponent<EnergyCoreCarrier>();
		generator.receiveDamage(40, bob, "Chain Gun");

		// Bob (Prism) killed once his spawn protection (3 s) is over: his cores are Cube's and fly to his killer (on the other planet)
		run("wait 160");
		bob.receiveDamage(1000, me, "Chain Gun");
		EnergyCore[] cores = Object.FindObjectsOfType<EnergyCore>();
		Assert.Equal(5, cores.Length);
		Assert.All(cores, c => Assert.True(c.canBeCollected(me, true) && c.getTargetPlayer() == me));
		Assert.All(cores, c => Assert.False(c.canBeCollected(bob, false)));
		run("wait 150");
		Assert.Empty(Object.FindObjectsOfType<EnergyCore>());
		Assert.Equal(5, carrier.NumberOfCores);

		// run up to the damaged generator on top of the planet: the give-core key repairs it with 2 cores (20 health each)
		run("hold W", "wait 50", "release W", "wait 10");
		run("press E", "wait 2");
		Assert.Equal(generator.getMaxHealth(), generator.getCurrentHealth());
		Assert.Equal(40, score(me).getStatFloat(PlayerScore.Stat.BuildingRepaired));
		Assert.Equal(3, carrier.NumberOfCores);

		// run down to the own main base: the other 3 charge it, 3 * (20 + 5 for each of the 2 living buildings)
		run("hold A", "wait 45", "release A", "wait 10");
		float charge = cubeBase.getCurrentCharge();
		run("press E", "wait 2");
		Assert.Equal(charge + 90 + 0.08f, cubeBase.getCurrentCharge(), 1);
		Assert.Equal(90, score(me).getStatFloat(PlayerScore.Stat.EnergyCharged));
		Assert.Equal(0, carrier.NumberOfCores);

		// carried cores are lost on death
		carrier.addCore();
		carrier.addCore();
		me.receiveDamage(1000, null, "Out of bounds");
		run("wait 2");
		Assert.Equal(0, carrier.NumberOfCores);
	}

	[Fact]
	public void destroyingThePrismBuildingsShowsCubesWinTheScoresAndThenTheNextMap()
	{
		startAndDeploy();
		// what the menu provides when the match is hosted: the level queue and the level loader
		ServerData.getInstance().setLevelQueue(new List<string> { DeathmatchLevel.NAME });
		new GameObject("LevelLoader", typeof(PhotonView), typeof(LevelLoader));
		foreach (Building b in mode().getPrismBuildings())
			b.receiveDamage(1000, local(), "Chain Gun");
		run("wait 2");
		Assert.Equal(GameStatus.Ended, mode().CurrentGameStatus);
		Assert.Contains("Text \"Cube Wins!\"", screen());
		Assert.DoesNotContain("Prism Wins!", screen());
		Assert.DoesNotContain("Next Map In", screen());

		// after 2 s both score screens and the countdown; the view has faded to the end colour after 1 + 2 s
		run("wait 150");
		Assert.True(mode().m_cubeScoreScreen.Show && mode().m_prismScoreScreen.Show);
		Assert.Contains("Text \"Cube\"", screen());
		Assert.Contains("Text \"LocalPlayer\"", screen());
		Assert.Contains("Text \"1000\"", screen());
		Assert.Contains("Label \"Next Map In: 6\"", screen());
		Assert.Equal(mode().m_fadeTo, Main.getInstance().ImageColor.renderer.material.GetColor("_color"));

		run("wait 360");
		Assert.Equal(DeathmatchLevel.NAME, Application.loadedLevelName);
	}

	[Fact]
	public void aTeamWinsByAChargedBaseOrLosesWithItsBuildings()
	{
		startAndDeploy();
		mode().getCubeBase().setCharge(1000);
		run("wait 2");
		Assert.Equal(GameStatus.Ended, mode().CurrentGameStatus);
		Assert.Contains("Cube Wins!", screen());

		startAndDeploy();
		foreach (Building b in mode().getCubeBuildings())
			b.receiveDamage(1000, null, "Mines");
		run("wait 2");
		Assert.Contains("Prism Wins!", screen());
		Assert.DoesNotContain("Cube Wins!", screen());
	}

	[Fact]
	public void theHudShowsBothTeamsAndSpectatorsFollowTheClickedPlayerWhileTeamChatStaysInTheTeam()
	{
		run("scene " + SiegeLevel.NAME, "wait 2", "player Bob", "player Carl", "wait 5");
		SiegeTopGui gui = Object.FindObjectOfType<SiegeTopGui>();
		mode().getPrismBuildings()[1].receiveDamage(250, local(), "Chain Gun");
		mode().getCubeBase().setCharge(250);
		run("wait 2");
		Assert.Equal(0.5f, field<List<Renderer>>(gui, "prismIndicators")[1].material.GetFloat("_health"));
		Assert.Equal(1f, field<List<Renderer>>(gui, "cubeIndicators")[1].material.GetFloat("_health"));
		Assert.Equal(0.25f, gui.cubeChargeIndicator.material.GetFloat("_charge"), 2);
		Assert.Contains("Text \"25.0%\"", screen());

		// the dead local player spectates: each team's players listed, the clicked one followed, Escape ends it
		Assert.DoesNotContain("Text \"Carl\"", screen());
		run("click 927 647", "wait 2");
		Assert.True(mode().IsSpectating);
		SiegeSpectating spectating = Object.FindObjectOfType<SiegeSpectating>();
		Assert.Equal("Carl", spectating.cubePlayerGrid.getButtonText(0));
		Assert.Equal("Bob", spectating.prismPlayerGrid.getButtonText(0));
		Vector3 bob = Camera.main.WorldToScreenPoint(spectating.prismPlayerGrid.GetComponentsInChildren<SelectionButton>()[0].transform.position);
		run("click " + (int)bob.x + " " + (int)(Screen.height - bob.y), "wait 2");
		Assert.Equal(player("Bob"), spectating.FollowingPlayer);
		run("press Escape", "wait 2");
		Assert.False(mode().IsSpectating);
		Assert.False(GameMenu.Show);

		// Shift+Return: a team message, shown here and sent to Carl, not to Bob
		List<string> sentTo = new List<string>();
		PhotonNetwork.hostRpcTo = (pp, view, method, args) => { if (method == "chatMessage") sentTo.Add(pp.name + ": " + args[0] + ": " + args[1]); };
		run("hold LeftShift", "press Return", "wait 2", "release LeftShift", "type hi", "wait 1", "press Return", "wait 2");
		Assert.Contains("\"(TEAM) LocalPlayer: hi\"", screen());
		Assert.Equal(new[] { "Carl: (TEAM) LocalPlayer: hi" }, sentTo);
	}
}
