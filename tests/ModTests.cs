using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ModTests : GameTest, IDisposable
{
	public ModTests() { freshCreators(); }

	public void Dispose() { freshCreators(); }

	// the creators load the built-ins and the mods under Application.dataPath on first use, as a fresh start does
	static void freshCreators()
	{
		foreach (Type t in new[] { typeof(WeaponCreator), typeof(UtilityCreator), typeof(ProjectileCreator) })
			t.GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	// a mod folder <kind>/<name>/ under Application.dataPath: its script and one-colour pictures beside it
	static void mod(string a_kind, string a_name, string a_lua, params (string file, Color colour)[] a_pictures)
	{
		string dir = Path.Combine(EngineHost.dataPath, a_kind, a_name);
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, a_name + ".lua"), a_lua);
		foreach (var p in a_pictures)
		{
			Texture2D t = new Texture2D(4, 2);
			t.SetPixels(Enumerable.Repeat(p.colour, 8).ToArray());
			File.WriteAllBytes(Path.Combine(dir, p.file), t.EncodeToPNG());
		}
	}

	// a weapon firing its own projectile, and a utility
	static void blasterAndJetpack(string a_comment = "")
	{
		mod("Weapons", "Blaster", @"-- " + a_comment + @"
Blaster.WeaponName = 'Blaster'
Blaster.WeaponType = 'Projectile'
Blaster.PrefabName = 'BlasterModel'
Blaster.Projectile = 'BlasterBolt'
Blaster.InitialVelocity = 40
Blaster.MaxAmmo = 8
Blaster.StartAmmo = 8
Blaster:includeProjectile('BlasterBolt')
Blaster:bindLoad(function()
    Blaster:setUiPicture('Blaster.png')
    Blaster:setBgPicture('BlasterBg.png')
end)
Blaster:bindConstructor(function(weapon) return { this = weapon } end)", ("Blaster.png", Color.red), ("BlasterBg.png", Color.blue));
		mod("Projectiles", "BlasterBolt", @"
BlasterBolt.ProjectileType = 'Bullet'
BlasterBolt.Damage = 20
BlasterBolt.Lifetime = 1
BlasterBolt:addCollideWith('Player')
BlasterBolt:bindConstructor(function(bullet)
    bullet.rigidbody.constraints = 0
    bullet:createSphereCollider(0.2)
    return { this = bullet }
end)");
		mod("Utilities", "Jetpack", @"
Jetpack.UtilityName = 'Jetpack'
Jetpack:bindLoad(function() Jetpack:setUiPicture('Jetpack.png') Jetpack:setBgPicture('JetpackBg.png') end)
Jetpack:bindConstructor(function(utility) return { this = utility } end)", ("Jetpack.png", Color.green), ("JetpackBg.png", Color.blue));
	}

	// the middle of the last screen line that shows the text
	static string at(string a_text)
	{
		string line = EngineHost.screen().Last(l => l.StartsWith("Text \"" + a_text + "\" ("));
		int[] r = line.Substring(line.LastIndexOf('(') + 1).TrimEnd(')').Split(',').Select(int.Parse).ToArray();
		return (r[0] + r[2] / 2) + " " + (r[1] + r[3] / 2);
	}

	[Fact]
	public void modWeaponAndUtilityAreInTheLoadoutAndTheWeaponFires()
	{
		blasterAndJetpack();
		EngineHost.registerPrefab(LoadedWeapon.PREFAB_PATH + "BlasterModel", () => new GameObject("BlasterModel"));
		run("scene " + DeathmatchLevel.NAME, "wait 401");
		Assert.Contains("Text \"Jetpack\"", screen());
		Assert.Equal(Color.red, ((LoadedWeapon)LuaVM.getInstance().getNamespaceObject("Blaster")).UiPicture.GetPixel(0, 0));
		run("click " + at("Blaster"), "wait 2", "click " + at("Pulse Rifle") + " right", "wait 2", "click " + at("Jetpack"), "wait 2",
			"press Space", "wait 260"); // spawn delay and spawn protection
		Player player = Main.getInstance().getLocalPlayer();
		Assert.Equal("Jetpack", player.Utility.getLuaFileName());
		Weapon blaster = player.m_weaponSystem.getLeft();
		Assert.Equal("Blaster", blaster.getLuaFileName());
		Assert.NotNull(blaster.transform.Find("BlasterModel(Clone)")); // the model the script names
		run("mouse 900 300", "hold Mouse0", "wait 5");
		Assert.Equal(7, blaster.CurrentAmmo);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<Projectile>(), p => p.getLuaFileName() == "BlasterBolt");
	}

	// a mod weapon of that type firing its own projectile, whose script is given
	static void weaponWithProjectile(string a_weapon, string a_type, string a_projectile, string a_lua)
	{
		mod("Weapons", a_weapon, a_weapon + ".WeaponType = '" + a_type + "'\n" + a_weapon + ".Projectile = '" + a_projectile + @"'
" + a_weapon + @".InitialVelocity = 30
" + a_weapon + @".HitScanLength = 10
" + a_weapon + ":includeProjectile('" + a_projectile + "')\n" + a_weapon + ":bindConstructor(function(weapon) return { this = weapon } end)");
		mod("Projectiles", a_projectile, a_lua, (a_projectile + ".png", Color.white));
	}

	[Fact]
	public void modProjectilesFlyBurnAlongTheirLineAndStrikeBesideTheirOwner()
	{
		// a dart that says nothing of its rigidbody, a beam whose collider burns along the line, a punch not at the mouse,
		// a hitscan weapon whose script does all (no projectile) with a hundred shots at once
		weaponWithProjectile("DartGun", "Projectile", "Dart", @"
Dart.ProjectileType = 'Bullet'
Dart.Damage = 20
Dart.Lifetime = 1
Dart:addCollideWith('Player')
Dart:bindConstructor(function(dart) dart:createSphereCollider(0.2) return { this = dart } end)");
		weaponWithProjectile("Beamer", "HitScan", "Beam", @"
Beam.ProjectileType = 'Line'
Beam.Dps = 40
Beam.Lifetime = 0.5
Beam.HasCollider = true
Beam.RayWidth = 0.3
Beam.Texture = 'Beam.png'
Beam:addCollideWith('Player')
Beam:bindConstructor(function(beam)
    local self = { this = beam }
    function self.OnRaycastHit(startPoint, hitPoint, collider) return true end
    return self
end)");
		weaponWithProjectile("Fist", "Melee", "Punch", @"
Punch.ProjectileType = 'Melee'
Punch.Damage = 15
Punch.Lifetime = 0.2
Punch.FollowSource = false
Punch:addCollideWith('Player')
Punch:bindConstructor(function(punch) punch:createSphereCollider(1) return { this = punch } end)");
		mod("Weapons", "Zapper", @"
Zapper.WeaponType = 'HitScan'
Zapper.ProjectilesPerShot = 100
Zapper.Automatic = true
Zapper:bindConstructor(function(weapon) return { this = weapon } end)");
		run("scene " + DeathmatchLevel.NAME, "wait 1", "player target", "wait 1");
		Player local = Main.getInstance().getLocalPlayer();
		Player target = ServerData.getInstance().getPlayerList().First(p => p != local);
		local.spawnCall("DartGun", "Beamer", "");
		local.setIsDead(false, false);
		run("wait 260");
		target.transform.position = local.transform.position + local.transform.rotation * new Vector3(4, 0.4f, 0);

		fire("Mouse0", target, 1);
		run("wait 20");
		Assert.Equal(80, target.getCurrentHealth());
		fire("Mouse1", target, 1);
		run("wait 30");
		Assert.InRange(target.getCurrentHealth(), 55, 65); // 40 a second for the half second the beam lasts

		// a hitscan weapon without projectile fires its ten shots; the dart still gets its view id
		local.m_weaponSystem.equipWeapon(WeaponCreator.getInstance().getWeapon("Zapper"), true);
		run("wait 30"); // a new weapon's first cooldown
		fire("Mouse1", target, 12);
		Assert.Equal(0, local.m_weaponSystem.getRight().CurrentAmmo);
		float health = target.getCurrentHealth();
		fire("Mouse0", target, 1);
		run("wait 20");
		Assert.Equal(health - 20, target.getCurrentHealth());

		local.m_weaponSystem.equipWeapon(WeaponCreator.getInstance().getWeapon("Fist"), false);
		run("wait 30");
		health = target.getCurrentHealth();
		target.transform.position = local.transform.position + local.transform.rotation * new Vector3(1.2f, 0.4f, 0);
		fire("Mouse0", target, 1);
		run("wait 5");
		Assert.Equal(health - 15, target.getCurrentHealth());
	}

	[Fact]
	public void brokenModsAreReportedByNameAndTheOthersStillLoad()
	{
		mod("Weapons", "Broken", "Broken.WeaponName = 'Broken' this is no Lua");
		mod("Utilities", "Faulty", "Faulty.UtilityName = nil .. 'x'");
		blasterAndJetpack();
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		try { run("scene " + DeathmatchLevel.NAME, "wait 401"); }
		finally { Console.SetOut(console); }
		Assert.Contains("Error while creating weapon \"Broken\"", log.ToString());
		Assert.Contains("Error while creating Utility \"Faulty\"", log.ToString());
		string s = screen();
		Assert.Contains("Text \"Failed to load Broken\"", s);
		Assert.Contains("Text \"Blaster\"", s);
		Assert.Contains("Text \"Jetpack\"", s);
	}

	[Fact]
	public void aJoinedPlayersUtilityKeyReachesTheActivationOnTheHost()
	{
		// a mod utility whose activation runs only on the host, activated by the local fire-down
		string lua = @"
Beacon.UtilityName = 'Beacon'
Beacon.MaxAmmo = 1
Beacon:bindConstructor(function(utility)
    local self = { this = utility }
    utility.ActivationEnabled = true
    function self.OnLocalFireDown(source, target) utility:activateIfAble(source, target) end
    function self.OnActivate(source, target) end
    return self
end)";
		mod("Utilities", "Beacon", lua);
		PhotonPlayer master = join();
		// the host hands the mod over, creates the utility and equips the joined player with it
		PhotonNetwork.hostRpcFrom(master, ServerData.getInstance().photonView, "addUtility", "Beacon", lua, "Beacon");
		PhotonView utility = PhotonNetwork.hostInstantiateFor(master, "Prefabs/Utilities/UtilityPrefab", Vector3.zero, Quaternion.identity, null).GetComponent<PhotonView>();
		PhotonNetwork.hostRpcFrom(master, utility, "setLuaFileName", "Beacon");
		PhotonNetwork.hostRpcFrom(master, Main.getInstance().getLocalPlayer().photonView, "setUtility", utility.viewID);
		List<string> sent = new List<string>();
		PhotonNetwork.hostRpcTo = (to, view, method, args) => { if (view == utility && to == master) sent.Add(method); };
		run("press Mouse2", "wait 2");
		Assert.Equal(new[] { "activateRPC" }, sent);
	}

	[Fact]
	public void aMissingBuiltInWeaponIsLeftOutAndTheOthersLoad()
	{
		// the game's resources, in the working directory, without the Shredder's script
		DirectoryInfo root = new DirectoryInfo(AppContext.BaseDirectory);
		while (!Directory.Exists(Path.Combine(root.FullName, "Resources")))
			root = root.Parent;
		string resources = Path.Combine(root.FullName, "Resources");
		foreach (string file in Directory.GetFiles(resources, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine("Resources", Path.GetRelativePath(resources, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			if (!copy.Contains(Path.Combine("Weapons", "Shredder")))
				File.Copy(file, copy);
		}
		run("scene " + DeathmatchLevel.NAME, "wait 401");
		string s = screen();
		Assert.Contains("Text \"Pulse Rifle\"", s);
		Assert.DoesNotContain("Shredder", s);
	}

	// what the main menu holds once someone is logged in and what its host page does (PageHost.Start, startServer,
	// OnCreatedRoom): the offered weapons' projectiles, the offered weapons and utilities, a room, the first level
	static void host()
	{
		new GameObject("Profile").AddComponent<LocalPlayerProfile>().loginPlayer("Host");
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/ServerDataPrefab"));
		run("wait 2"); // connected to Photon
		ProjectileCreator.getInstance();
		ServerData.getInstance().setAvailableWeapons(WeaponCreator.getInstance().getWeaponList());
		ServerData.getInstance().setAvailableUtilities(UtilityCreator.getInstance().getUtilityList());
		PhotonNetwork.CreateRoom("Host's game", new RoomOptions { maxPlayers = 8 }, null);
		run("wait 1");
		PhotonNetwork.LoadLevel(DeathmatchLevel.NAME);
	}

	// the joining player's game, another process: logged in, its own creators without the mods, in the host's room
	// and level; returns the host
	static PhotonPlayer join()
	{
		EngineHost.reset();
		Scenes.registerAll();
		Directory.Delete(EngineHost.dataPath, true);
		freshCreators();
		foreach (string name in new[] { "Blaster", "BlasterBolt", "Jetpack" })
			LuaVM.getInstance().rmNamespace(name);
		new GameObject("Profile").AddComponent<LocalPlayerProfile>().loginPlayer("Bob");
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/ServerDataPrefab"));
		run("wait 2"); // connected to Photon
		PhotonNetwork.hostAddRoom("Host's game", 0, 1, 8);
		PhotonNetwork.JoinRoom("Host's game");
		run("wait 1");
		PhotonNetwork.LoadLevel(DeathmatchLevel.NAME);
		run("wait 1");
		return PhotonNetwork.masterClient;
	}

	[Fact]
	public void hostHandsModContentToAJoiningPlayer()
	{
		blasterAndJetpack(new string('x', 4096));
		List<(int view, bool serverData, string method, object[] args)> sent = new List<(int, bool, string, object[])>();
		PhotonNetwork.hostRpcTo = (to, view, method, args) => sent.Add((view.viewID, view.GetComponent<ServerData>() != null, method, args));
		host();
		run("wait 400", "player Bob", "wait 1");
		// built-ins by name, the mods' Lua (as UTF-16 bytes above 4096 characters), their pictures as PNG
		Assert.Contains(sent, s => s.method == "addNightNodeWeapon" && (string)s.args[0] == "PulseRifle");
		Assert.Contains(sent, s => s.method == "addNightNodeProjectile" && (string)s.args[0] == "PulseBeam");
		Assert.Contains(sent, s => s.method == "addNightNodeUtility" && (string)s.args[0] == "Booster");
		Assert.Contains(sent, s => s.method == "addWeaponFromByteArray" && (string)s.args[0] == "Blaster" && ((byte[])s.args[1]).Length > 8192);
		Assert.Contains(sent, s => s.method == "addProjectile" && (string)s.args[0] == "BlasterBolt" && ((string)s.args[1]).Contains("bindConstructor"));
		Assert.Contains(sent, s => s.method == "addUtility" && (string)s.args[0] == "Jetpack");
		Assert.Equal(4, sent.Count(s => s.method.StartsWith("receive") && ((byte[])s.args[2]).Take(4).SequenceEqual(new byte[] { 137, 80, 78, 71 })));

		PhotonPlayer master = join();
		// the same scripts from a player who is not the master are not loaded
		PhotonPlayer other = PhotonNetwork.hostAddPlayer("Eve");
		foreach (var s in sent.Where(s => s.method == "addWeaponFromByteArray" || s.method == "addProjectile" || s.method == "addUtility"))
			PhotonNetwork.hostRpcFrom(other, ServerData.getInstance().photonView, s.method, s.args);
		Assert.Null(LuaVM.getInstance().getNamespaceObject("Blaster"));
		Assert.Null(LuaVM.getInstance().getNamespaceObject("Jetpack"));
		Assert.DoesNotContain("BlasterBolt", ProjectileCreator.getInstance().getProjectileList());
		foreach (var s in sent)
		{
			PhotonView view = s.serverData ? ServerData.getInstance().photonView : PhotonView.Find(s.view);
			if (view != null)
				PhotonNetwork.hostRpcFrom(master, view, s.method, s.args);
		}
		run("wait 2");
		string screenNow = screen();
		Assert.Contains("Text \"Pulse Rifle\"", screenNow);
		Assert.Contains("Text \"Blaster\"", screenNow);
		Assert.Contains("Text \"Jetpack\"", screenNow);
		LoadedWeapon blaster = (LoadedWeapon)LuaVM.getInstance().getNamespaceObject("Blaster");
		Assert.Equal(Color.red, blaster.UiPicture.GetPixel(0, 0));
		Assert.Equal(LoadedWeapon.WeaponTypes.Projectile, blaster.getWeaponType());
		Assert.Equal(Color.green, ((LoadedUtility)LuaVM.getInstance().getNamespaceObject("Jetpack")).UiPicture.GetPixel(0, 0));
		Assert.Contains("BlasterBolt", ProjectileCreator.getInstance().getProjectileList());
	}
}
