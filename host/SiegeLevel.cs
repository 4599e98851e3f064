using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The Siege (Orbital Warfare) level "os_Siege": the Cube planet (screen left) and the Prism planet (screen right), each
/// with two buildings, a main base with its cannon, and spawn points; the SiegeMode with the win banners and the two
/// score screens, the siege HUD and the spectating grids, with the inspector values the Unity editor would have saved.
/// Opened directly (host command `scene os_Siege`) it starts Main's offline test mode.
/// </summary>
public static class SiegeLevel
{
	/// <summary>
	/// The scene's name.
	/// </summary>
	public const string NAME = "os_Siege";

	/// <summary>
	/// Registers the level and its prefabs with the engine stand-in.
	/// </summary>
	public static void register()
	{
		EngineHost.registerPrefab("Particles/BuildingExplosion", () => new GameObject("BuildingExplosion", typeof(ParticleSystem)));
		EngineHost.registerPrefab("Prefabs/BuildingHealthIndicator", () => Prefabs.quad(null, "BuildingHealthIndicator", Vector3.zero, new Vector3(0.5f, 0.5f, 1)).gameObject);
		EngineHost.registerScene(NAME, build);
		Scenes.addScreenLines(hudLines);
	}

	// what the siege HUD's building marks show (a shader bar each): `Buildings of Cube: 100% 76%`
	static IEnumerable<string> hudLines()
	{
		SiegeTopGui gui = Object.FindObjectOfType<SiegeTopGui>();
		if (gui == null)
			yield break;
		MeshRenderer[] marks = gui.GetComponentsInChildren<MeshRenderer>().Where(r => r.enabled && r.name.StartsWith("BuildingHealthIndicator"))
			.OrderBy(r => Mathf.Abs(r.transform.localPosition.x)).ToArray();
		foreach (string team in new[] { "Cube", "Prism" })
			yield return "Buildings of " + team + ": " + string.Join(" ", marks.Where(r => r.transform.localPosition.x < 0 == (team == "Cube"))
				.Select(r => Mathf.RoundToInt(r.material.GetFloat("_health") * 100) + "%"));
	}

	static void build()
	{
		GameObject cam = DeathmatchLevel.buildMainAndCamera();
		GameObject spectate = Prefabs.child(cam.transform.Find("LoadoutScreen").gameObject, "SpectateButton", new Vector3(4.6f, -4.6f, 0));
		spectate.AddComponent<BoxCollider>().size = new Vector3(3, 1, 0.1f);
		spectate.AddComponent<Button>().clickSound = Prefabs.clips("click")[0];
		Prefabs.text(spectate, "Label", Vector3.zero, "Spectate", 0.08f, TextAnchor.MiddleCenter);
		Prefabs.setLayer(spectate, LayerMask.NameToLayer("UI"));

		GameObject mode = new GameObject("SiegeMode");
		mode.AddComponent<PhotonView>().viewID = 2;
		SiegeMode siege = mode.AddComponent<SiegeMode>();
		siege.m_maxNumberOfCores = 5;
		siege.m_coreDeliverSound = Prefabs.clips("core_deliver")[0];
		siege.m_buildingRepairSound = Prefabs.clips("building_repair")[0];
		siege.m_colorFadeTime = 2;
		siege.m_colorFadeDelay = 1;
		siege.m_fadeFrom = new Color(0, 0, 0, 0);
		siege.m_fadeTo = new Color(0, 0, 0, 0.6f);
		siege.m_spectateButton = spectate.GetComponent<Button>();
		siege.m_cubeWins = Prefabs.text(cam, "CubeWins", new Vector3(0, 2, 10), "Cube Wins!", 0.2f, TextAnchor.MiddleCenter).gameObject;
		siege.m_prismWins = Prefabs.text(cam, "PrismWins", new Vector3(0, 2, 10), "Prism Wins!", 0.2f, TextAnchor.MiddleCenter).gameObject;
		siege.m_cubeScoreScreen = scoreScreen("CubeScoreScreen", new Vector3(-8.5f, 1.5f, 9), "Cube");
		siege.m_prismScoreScreen = scoreScreen("PrismScoreScreen", new Vector3(-8.5f, -1.5f, 9), "Prism");
		topGui(cam);
		spectating(cam);

		DeathmatchLevel.planet("CubePlanet", new Vector3(13, 0, 0), 8, 30, 3);
		DeathmatchLevel.planet("PrismPlanet", new Vector3(-13, 0, 0), 8, 30, 4);
		teamBase(Team.Cube, new Vector3(13, 0, 0), 1, 10);
		teamBase(Team.Prism, new Vector3(-13, 0, 0), -1, 20);

		LevelBoundsCircle bounds = new GameObject("LevelBoundsCircle").AddComponent<LevelBoundsCircle>();
		bounds.radius = 60;
		bounds.particleWarning = Prefabs.asset("Particles/OutOfBoundsWarning");
	}

	// a team's buildings, main base with its cannon, and spawn points around its planet (a_side: +1 screen left, -1 right)
	static void teamBase(Team a_team, Vector3 a_planet, float a_side, int a_viewId)
	{
		GameObject root = new GameObject(a_team + "Base");
		foreach (Vector3 up in new[] { Vector3.up, Vector3.down })
		{
			GameObject b = Prefabs.child(root, a_team + (up.y > 0 ? "Generator" : "Factory"), a_planet + up * 8.5f);
			b.tag = "Building"; // what the projectiles collide with
			b.layer = LayerMask.NameToLayer("Building");
			b.AddComponent<PhotonView>().viewID = a_viewId++;
			BoxCollider box = b.AddComponent<BoxCollider>();
			box.size = new Vector3(2, 1.5f, 2);
			box.isTrigger = true;
			Building building = b.AddComponent<Building>();
			Scenes.set(building, "m_maxHealth", 500f);
			Scenes.set(building, "m_currentTeam", a_team);
			Scenes.set(building, "m_healthPerCore", 20f);
			building.destructionEffect = Prefabs.asset("Particles/BuildingExplosion");
			building.m_destroySound = Prefabs.clips("building_destroyed")[0];
			Prefabs.quad(b, "Model", Vector3.zero, new Vector3(2, 1.5f, 1));
			ParticleSystem smoke = Prefabs.child(b, "DamageParticles", Vector3.zero).AddComponent<ParticleSystem>();
			building.damageParticles = smoke;
		}

		GameObject baseObject = Prefabs.child(root, a_team + "MainBase", a_planet + Vector3.right * (a_side * 9));
		baseObject.layer = LayerMask.NameToLayer("Building");
		baseObject.AddComponent<PhotonView>().viewID = a_viewId++;
		SphereCollider sphere = baseObject.AddComponent<SphereCollider>();
		sphere.radius = 1.5f;
		sphere.isTrigger = true;
		MainBase mainBase = baseObject.AddComponent<MainBase>();
		mainBase.team = a_team;
		Scenes.set(mainBase, "m_maxCharge", 1000f);
		Scenes.set(mainBase, "m_chargePerCore", 20f);
		mainBase.chargePerBuilding = 5;
		mainBase.chargeSpeed = 1;
		mainBase.shaderRenderer = Prefabs.quad(baseObject, "Model", Vector3.zero, new Vector3(3, 3, 1));

		// the cannon: its parts appear at 25, 50 and 75 % charge; the barrel turns from 25 %
		GameObject cannon = Prefabs.child(baseObject, "Cannon", Vector3.zero);
		MainBaseObjectEnabler enabler = cannon.AddComponent<MainBaseObjectEnabler>();
		enabler.m_mainBaseTeam = a_team;
		enabler.m_chargePercentages = new float[] { 25, 50, 75 };
		enabler.m_objectsToEnable = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			enabler.m_objectsToEnable[i] = Prefabs.quad(cannon, "CannonPart" + (i + 1), new Vector3(a_side * (1 + i), 0, 0), new Vector3(1, 0.5f, 1)).gameObject;
			enabler.m_objectsToEnable[i].SetActive(false);
		}
		Prefabs.quad(cannon, "Barrel", new Vector3(a_side * 2, 0.5f, 0), new Vector3(2, 0.3f, 1)).gameObject.AddComponent<MainCannonVisuals>();

		foreach (Vector3 p in new[] { new Vector3(0, 10, 0), new Vector3(0, -10, 0), new Vector3(a_side * 10, 0, 0) })
			Prefabs.child(root, a_team + "SpawnPoint", a_planet + p).AddComponent<PlayerSpawnPoint>().team = a_team;
	}

	// a team's score table: OWScoreScreen's 8 columns; ScoreScreen.Awake binds it to the active camera at its localPosition
	static OWScoreScreen scoreScreen(string a_name, Vector3 a_position, string a_title)
	{
		GameObject g = new GameObject(a_name);
		OWScoreScreen screen = g.AddComponent<OWScoreScreen>();
		screen.localPosition = a_position;
		screen.table = Prefabs.scoreTable(g, new float[] { 0, 4, 6, 8, 10, 12, 14, 16 }, 0.04f, 0.04f, 0.4f);
		Prefabs.text(screen.table.gameObject, "Title", new Vector3(0, 0.6f, 0), a_title, 0.05f, TextAnchor.MiddleLeft);
		return screen;
	}

	// the siege HUD at the top of the view: building health marks and base charge, Cube on the left, Prism on the right
	static void topGui(GameObject a_camera)
	{
		GameObject g = Prefabs.child(a_camera, "SiegeTopGui", new Vector3(0, 5, 10));
		SiegeTopGui gui = g.AddComponent<SiegeTopGui>();
		gui.firstHealth = new Vector3(-1.5f, 0, 0);
		gui.healthDiff = new Vector3(-0.7f, 0, 0);
		gui.buildingHealthIndicator = Prefabs.asset("Prefabs/BuildingHealthIndicator").GetComponent<MeshRenderer>();
		gui.cubeChargeIndicator = Prefabs.quad(g, "CubeCharge", new Vector3(-5, 0, 0), new Vector3(3, 0.4f, 1));
		gui.prismChargeIndicator = Prefabs.quad(g, "PrismCharge", new Vector3(5, 0, 0), new Vector3(3, 0.4f, 1));
		gui.cubeTimer = Prefabs.text(g, "CubeTimer", new Vector3(-5, -0.5f, 0), "", 0.05f, TextAnchor.MiddleCenter);
		gui.prismTimer = Prefabs.text(g, "PrismTimer", new Vector3(5, -0.5f, 0), "", 0.05f, TextAnchor.MiddleCenter);
		Prefabs.text(g, "CubeLabel", new Vector3(-7.5f, 0, 0), "Cube", 0.05f, TextAnchor.MiddleCenter);
		Prefabs.text(g, "PrismLabel", new Vector3(7.5f, 0, 0), "Prism", 0.05f, TextAnchor.MiddleCenter);
		Prefabs.setLayer(g, LayerMask.NameToLayer("UI"));
	}

	// the spectating grids: one column of player buttons per team, shown while the local player spectates
	static void spectating(GameObject a_camera)
	{
		GameObject g = Prefabs.child(a_camera, "SiegeSpectating", new Vector3(0, 0, 10));
		SiegeSpectating spectating = g.AddComponent<SiegeSpectating>();
		spectating.cubePlayerGrid = DeathmatchLevel.grid<SingleSelectionGrid>(g, "CubePlayerGrid", new Vector3(-9, 3, 0), 1);
		spectating.prismPlayerGrid = DeathmatchLevel.grid<SingleSelectionGrid>(g, "PrismPlayerGrid", new Vector3(9, 3, 0), 1);
		foreach (SingleSelectionGrid grid in new[] { spectating.cubePlayerGrid, spectating.prismPlayerGrid })
		{
			Scenes.set(grid, "allowZeroSelections", true);
			// the inspector saves the default button's arrays empty, not null
			ButtonProp empty = new ButtonProp { textures = new Texture[0], isExpression = new bool[0], floatShaderParams = new float[0] };
			empty.setTexts(new string[0]);
			Scenes.set(grid, "defaultProp", empty);
			grid.gameObject.SetActive(false);
		}
		Prefabs.setLayer(g, LayerMask.NameToLayer("UI"));
	}
}
