using System;
using System.Collections.Generic;
using System.Reflection;
using Steamworks;
using UnityEngine;
using Xunit;

public class SteamTests : GameTest, IDisposable
{
	// a Steam user whose account holds no stats or achievements yet
	public SteamTests()
	{
		Environment.SetEnvironmentVariable("STEAM_USER", "Alice");
		foreach (FieldInfo f in typeof(SteamUserStats).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
			f.FieldType.GetMethod("Clear").Invoke(f.GetValue(null), null);
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("STEAM_USER", null);
		if ((object)SteamManager.Instance != null)
			SteamManager.Instance.OnApplicationQuit();
	}

	static bool achieved(string a_name)
	{
		bool achieved;
		SteamUserStats.GetAchievement(a_name, out achieved);
		return achieved;
	}

	// the Deathmatch level in test mode with Bob joined, both spawned
	static (Player local, Player bob) match()
	{
		run("scene " + DeathmatchLevel.NAME, "wait 1", "player Bob", "wait 400");
		Main.getInstance().getCurrentGameMode().spawnLocalPlayer();
		run("wait 260"); // spawn delay and spawn protection
		return (Main.getInstance().getLocalPlayer(), ServerData.getInstance().getPlayer("Bob"));
	}

	[Fact]
	public void winningADeathmatchAwardsKillerAndTheProfileTakesTheLastMechFromTheStats()
	{
		SteamAPI.Init();
		SteamUserStats.SetStat(SteamStats.LAST_MECH_STAT, 2);
		(Player local, Player bob) = match();
		Assert.True(SteamManager.IsInitialized);
		LocalPlayerProfile profile = LocalPlayerProfile.getInstance();
		Assert.Equal("Alice", profile.PlayerName);
		Assert.Equal("mech_03", profile.AvatarPrefabName);

		bob.receiveDamage(999, local, "Pulse Rifle");
		run("wait 2");
		Assert.Contains("Winner: LocalPlayer", screen());
		Assert.True(achieved("ACH_KILLER"));
		Assert.False(achieved("ACH_SUPPORT"));
	}

	[Fact]
	public void aHostedMatchCarriesTheHostsSteamIdAndShowsAnUnknownMechAsTheDefaultOne()
	{
		// a Steam user whose id has the top bit of its lower half set, hosting from the main menu
		Environment.SetEnvironmentVariable("STEAM_USER", "Eve");
		run("scene 1", "wait 2");
		InGameMenuTests.click("Deathmatch");
		InGameMenuTests.click(DeathmatchLevel.NAME);
		InGameMenuTests.click("Start Server");
		run("wait 30", "player Bob", "wait 2");
		Assert.Equal(SteamUser.GetSteamID().m_SteamID, Main.getInstance().getLocalPlayer().photonView.owner.SteamId);

		// Bob's client names a mech that is not among the resources
		Player bob = ServerData.getInstance().getPlayer("Bob");
		PhotonNetwork.hostRpcFrom(bob.photonView.owner, bob.photonView, "setGraphicalChild", "mech_02");
		run("wait 1");
		Assert.True(bob.m_graphicalChild != null);
		Assert.Equal("Mech_01(Clone)", bob.m_graphicalChild.name);
	}

	[Fact]
	public void anotherPlayersAwardsGoToThatPlayersClient()
	{
		List<(PhotonPlayer to, string method)> sent = new List<(PhotonPlayer, string)>();
		PhotonNetwork.hostRpcTo = (to, view, method, args) => { if (view.GetComponent<SteamManager>() != null) sent.Add((to, method)); };
		(Player local, Player bob) = match();
		local.receiveDamage(999, bob, "Pulse Rifle");
		run("wait 2");
		Assert.Equal(new[] { (bob.photonView.owner, "awardKiller") }, sent);
		Assert.False(achieved("ACH_KILLER"));

		// on a client, what the master awards it arrives as these RPCs; counted awards add to the stat of their name
		PhotonPlayer master = PhotonNetwork.masterClient;
		PhotonView steam = SteamManager.Instance.photonView;
		PhotonNetwork.hostRpcFrom(master, steam, "awardKiller");
		PhotonNetwork.hostRpcFrom(master, steam, "incrementMineKills");
		PhotonNetwork.hostRpcFrom(master, steam, "incrementMineKills");
		Assert.True(achieved("ACH_KILLER"));
		int mineKills;
		SteamUserStats.GetStat("KILLS_WEAPON_MINES", out mineKills);
		Assert.Equal(2, mineKills);
	}
}
