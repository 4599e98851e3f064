using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Weapons, projectiles, utilities and buffs (Lua scripts) of a spawned player in the Deathmatch level, shooting at a
/// player that joined with `player target`.
/// </summary>
public class WeaponTests : GameTest
{
	Player m_local, m_target;

	// the level with "target" joined and spawned, the local player spawned with the loadout through the game's spawn
	// request (as GameMode.spawnLocalPlayer sends it) and past its spawn protection; the target stands a_distance away
	void spawn(string a_left, string a_right, string a_utility, float a_distance = 4)
	{
		run("scene " + DeathmatchLevel.NAME, "wait 1", "player target", "wait 1");
		m_local = Main.getInstance().getLocalPlayer();
		m_target = ServerData.getInstance().getPlayerList().First(p => p != m_local);
		m_local.spawnCall(a_left, a_right, a_utility);
		m_local.setIsDead(false, false);
		run("wait 260");
		Assert.False(m_target.getIsDeadOrInactive());
		m_target.transform.position = m_local.transform.position + m_local.transform.rotation * new Vector3(a_distance, 0.4f, 0);
	}

	void fire(string a_key, int a_frames) => fire(a_key, m_target, a_frames);

	[Fact]
	public void chainGunAndPulseRifleHitTheJoinedPlayerUntilItDies()
	{
		spawn("ChainGun", "PulseRifle", "");
		Weapon chainGun = m_local.m_weaponSystem.getLeft(), pulseRifle = m_local.m_weaponSystem.getRight();
		Assert.IsType<ProjectileWeapon>(chainGun);
		Assert.IsType<HitScanWeapon>(pulseRifle);

		fire("Mouse0", 20);
		run("wait 60"); // till the bullets are gone: a pulse stops at the first thing it meets
		float afterChainGun = m_target.getCurrentHealth();
		Assert.InRange(afterChainGun, 1, 95);
		Assert.InRange(chainGun.CurrentAmmo, 30, 39);
		fire("Mouse1", 1);
		Assert.Equal(afterChainGun - 12, m_target.getCurrentHealth());
		Assert.Equal(19, pulseRifle.CurrentAmmo);
		fire("Mouse1", 5); // the cooldown (0.3 s) lets no second pulse out yet
		Assert.Equal(19, pulseRifle.CurrentAmmo);
		run("wait 80"); // the reload (3 s from the first shot) fills the chain gun again
		Assert.Equal(40, chainGun.CurrentAmmo);

		fire("Mouse0", 200);
		Assert.True(m_target.getIsDead());
		Assert.Equal(0, m_target.getCurrentHealth());
		Assert.Equal(1, ((Deathmatch)Main.getInstance().getCurrentGameMode()).getLocalPlayerScore());
	}

	[Fact]
	public void randomPicksReachTheFirstAndTheLastWeapon()
	{
		run("scene " + DeathmatchLevel.NAME, "wait 1");
		WeaponCreator creator = WeaponCreator.getInstance();
		List<string> weapons = creator.getWeaponList();
		List<string> names = Enumerable.Range(0, 100).Select(i => creator.getRandomWeaponName()).ToList();
		List<string> picked = Enumerable.Range(0, 100).Select(i => creator.getRandomWeapon().getLuaFileName()).ToList();
		Assert.Contains(weapons.First(), names);
		Assert.Contains(weapons.Last(), names);
		Assert.Contains(weapons.First(), picked);
		Assert.Contains(weapons.Last(), picked);
	}

	[Fact]
	public void meleeInReachShieldAgainstEnemyBulletsAndExplosions()
	{
		spawn("ChainSaw", "GrenadeLauncher", "ShieldUtility", 5);
		fire("Mouse0", 20); // out of reach
		Assert.Equal(100, m_target.getCurrentHealth());
		m_target.transform.position = m_local.transform.position + m_local.transform.rotation * new Vector3(1.8f, 0.4f, 0);
		fire("Mouse0", 20);
		Assert.InRange(m_target.getCurrentHealth(), 1, 92);

		// a grenade at the target's feet: its explosion (Prefabs/Explosion) hurts
		float health = m_target.getCurrentHealth();
		m_target.transform.position = m_local.transform.position + m_local.transform.rotation * new Vector3(6, 0.4f, 0);
		fire("Mouse1", 1);
		run("wait 100");
		Assert.True(m_target.getCurrentHealth() < health - 5, "explosion");

		// the target's client fires a chain gun at the local player, first behind the shield, then without it
		m_target.m_weaponSystem.equipWeapon(WeaponCreator.getInstance().getWeapon("ChainGun"), false);
		PhotonPlayer peer = m_target.photonView.owner;
		PhotonNetwork.hostRpcFrom(peer, m_target.photonView, "setMousePosition", (Vector2)m_local.transform.position);
		run("press Mouse2", "wait 2");
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<ShieldProjectile>(), s => s.OwningPlayer == m_local);
		PhotonNetwork.hostRpcFrom(peer, m_target.photonView, "reciveButtonStatus", (int)PlayerInputs.Button.Fire1, true);
		run("wait 30");
		Assert.Equal(100, m_local.getCurrentHealth());
		run("wait 200"); // the shield is gone
		Assert.True(m_local.getCurrentHealth() < 100, "no shield");
	}

	[Fact]
	public void utilityKeyStartsTheTurretAndDropsMinesWithCooldownAndAmmo()
	{
		spawn("", "", "SatelliteTurret", 5);
		run("press Mouse2", "wait 60");
		Assert.True(m_target.getCurrentHealth() < 100, "turret");
		m_target.transform.position = new Vector3(0, 60, 0); // out of the turret's reach

		m_local.equipUtility(UtilityCreator.getInstance().getUtility("Mines"));
		run("press Mouse2", "wait 5", "press Mouse2", "wait 5"); // the cooldown (1 s) lets no second mine out yet
		Assert.Single(mines());
		run("wait 50", "press Mouse2", "wait 55", "press Mouse2", "wait 55", "press Mouse2", "wait 5"); // three at most
		Assert.Equal(3, mines().Length);
		Assert.Equal(100, m_local.getCurrentHealth()); // its owner does not set it off
		float health = m_target.getCurrentHealth();
		m_target.transform.position = mines()[0].transform.position;
		run("wait 5");
		Assert.True(m_target.getCurrentHealth() <= health - 40, "mine");
	}

	[Fact]
	public void aSoundTheMasterPlaysOnAPlayerPlaysOnTheClientAndIsRemovedAfterwards()
	{
		spawn("ChainGun", "", "");
		// what a client receives when the master plays a weapon's sound on a player with network sync
		PhotonNetwork.hostRpcFrom(PhotonNetwork.masterClient, m_local.m_weaponSystem.getLeft().photonView, "playSoundWithParentId", "ChainGunShot", m_target.photonView.viewID);
		Assert.True(m_target.transform.Find("ChainGunShot") != null);
		run("wait 2");
		Assert.True(m_target.transform.Find("ChainGunShot") == null);
	}

	static Projectile[] mines()
	{
		return UnityEngine.Object.FindObjectsOfType<Projectile>().Where(p => p.name == "Mine").ToArray();
	}

	[Fact]
	public void buffsChangeStatsWhileTheyLastAndSpawnProtectionBlocksDamageAndShooting()
	{
		run("scene " + DeathmatchLevel.NAME, "wait 1", "player target", "wait 1");
		m_local = Main.getInstance().getLocalPlayer();
		m_target = ServerData.getInstance().getPlayerList().First(p => p != m_local);
		m_local.spawnCall("ChainGun", "", "Booster");
		m_local.setIsDead(false, false);
		run("wait 110"); // spawned, protected
		Assert.Equal(0, m_local.receiveDamage(50, m_target, "test"));
		Assert.Equal(100, m_local.getCurrentHealth());
		Assert.False(m_local.m_weaponSystem.getLeft().aimAndShoot(m_local.transform.position, 0));
		run("wait 150");
		Assert.True(m_local.m_weaponSystem.getLeft().aimAndShoot(m_local.transform.position, 0));
		Assert.Equal(10, m_local.receiveDamage(10, m_target, "test"));

		Stats stats = m_local.GetComponent<Stats>();
		run("press Mouse2", "wait 2"); // Booster: relative, constant and Lua buffs for 3 s
		Assert.Equal(16 * 1.75f, stats.getStat("maxRunningSpeed"), 3);
		Assert.Equal(20, stats.getStat("jumpStrength"), 3);
		Assert.Equal(36, stats.getStat("airAcceleration"), 3);
		run("wait 150");
		Assert.Equal(16, stats.getStat("maxRunningSpeed"), 3);
		Assert.Equal(15, stats.getStat("jumpStrength"), 3);
		Assert.Equal(24, stats.getStat("airAcceleration"), 3);
	}

	[Fact]
	public void killerAndAssistsScoreAndTheDeadRespawn()
	{
		spawn("ChainGun", "", "");
		Deathmatch mode = (Deathmatch)Main.getInstance().getCurrentGameMode();
		mode.setScoreLimit(5); // the match goes on after the first kill
		run("player helper", "wait 120");
		Player helper = ServerData.getInstance().getPlayerList().First(p => p.name == "helper");
		m_target.receiveDamage(30, helper, "test");
		fire("Mouse0", 100);
		Assert.True(m_target.getIsDead());
		Assert.Equal(1, mode.m_scoreScreen.getScoreFor(m_local).getStatInt(PlayerScore.Stat.Kills));
		Assert.Equal(1, mode.m_scoreScreen.getScoreFor(helper).getStatInt(PlayerScore.Stat.Assists));
		Assert.Equal(1, mode.m_scoreScreen.getScoreFor(m_target).getStatInt(PlayerScore.Stat.Deaths));

		m_local.receiveDamage(200, helper, "test");
		Assert.True(m_local.getIsDead());
		m_local.spawnCall("ChainGun", "", "");
		m_local.setIsDead(false, false);
		run("wait 110");
		Assert.False(m_local.getIsDeadOrInactive());
		Assert.Equal(100, m_local.getCurrentHealth());
	}
}
