using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Deathmatch level "dm_Orbit": a planet with a moon, the Main object, the player camera with the loadout screen,
/// the Deathmatch mode with its score screen, spawn points and level bounds, with the inspector values the Unity editor
/// would have saved.
/// Opened directly (host command `scene dm_Orbit`) it starts Main's offline test mode.
/// </summary>
public static class DeathmatchLevel
{
	/// <summary>
	/// The scene's name.
	/// </summary>
	public const string NAME = "dm_Orbit";

	/// <summary>
	/// Registers the level with the engine stand-in.
	/// </summary>
	public static void register()
	{
		EngineHost.registerScene(NAME, build);
	}

	// Main, the player camera with the loadout screen, the Deathmatch mode with its score screen: what every Deathmatch level holds
	internal static void buildMatch()
	{
		GameObject cam = buildMainAndCamera();
		DeathmatchHud.build(cam);

		GameObject mode = new GameObject("Deathmatch");
		mode.AddComponent<PhotonView>().viewID = 2;
		Deathmatch dm = mode.AddComponent<Deathmatch>();
		dm.scoreForKill = 1;
		dm.scoreForSuicide = -1;
		dm.m_scoreScreen = scoreScreen();
		SteamObject.add();
	}

	// Main with its menus and the player camera with the loadout screen, what every level holds; returns the camera
	internal static GameObject buildMainAndCamera()
	{
		// Main first: its Awake starts the test mode before the game mode wakes (Main.Awake -> GameMode.Awake)
		GameObject main = new GameObject("Main");
		main.AddComponent<PhotonView>().viewID = 1;
		main.AddComponent<Main>();
		main.AddComponent<CameraHandler>();
		Prefabs.child(main, "HurtIndicator", Vector3.zero).AddComponent<HurtIndicator>();

		// the player camera: at +z looking back at the level plane (screen left is +x, as FreeControl's keys have it)
		GameObject cam = new GameObject("PlayerCamera") { tag = "MainCamera" };
		cam.transform.position = new Vector3(0, 0, 40);
		cam.transform.eulerAngles = new Vector3(0, 180, 0);
		cam.AddComponent<Camera>().fieldOfView = 60;
		cam.AddComponent<AudioListener>();
		cam.AddComponent<PlayerCamera>().staticOffset = new Vector3(0, 0, 40);
		Prefabs.quad(cam, "ImageColor", new Vector3(0, 0, 0.5f), new Vector3(1.2f, 0.7f, 1)).gameObject.AddComponent<ImageColor>();
		loadoutScreen(cam);
		GameMenus.add(main, cam);
		return cam;
	}

	internal static void build()
	{
		buildMatch();

		planet("Planet", new Vector3(0, 0, 0), 10, 30, 3);
		planet("Moon", new Vector3(0, 26, 0), 4, 8, 4);

		GameObject spawns = new GameObject("PlayerSpawnPoints");
		foreach (Vector3 p in new[] { new Vector3(12, 0, 0), new Vector3(-12, 0, 0), new Vector3(0, -12, 0) })
			Prefabs.child(spawns, "PlayerSpawnPoint", p).AddComponent<PlayerSpawnPoint>();

		LevelBoundsCircle bounds = new GameObject("LevelBoundsCircle").AddComponent<LevelBoundsCircle>();
		bounds.radius = 60;
		bounds.particleWarning = Prefabs.asset("Particles/OutOfBoundsWarning");
	}

	// the score table; ScoreScreen.Awake binds it to the active camera at its localPosition
	static DMScoreScreen scoreScreen()
	{
		GameObject g = new GameObject("ScoreScreen");
		DMScoreScreen screen = g.AddComponent<DMScoreScreen>();
		screen.localPosition = new Vector3(-7, 3.5f, 9);
		screen.table = Prefabs.scoreTable(g, new float[] { 0, 6, 8, 10, 12, 14 }, 0.06f, 0.05f, 0.5f);
		return screen;
	}

	// a round planet of the given world radius: scaled unit sphere collider, gravity, scene photon view
	internal static void planet(string a_name, Vector3 a_position, float a_radius, float a_strength, int a_viewId)
	{
		GameObject g = new GameObject(a_name) { tag = "Planet", layer = LayerMask.NameToLayer("Environment") };
		g.transform.position = a_position;
		g.transform.localScale = Vector3.one * (2 * a_radius);
		g.AddComponent<PhotonView>().viewID = a_viewId;
		g.AddComponent<SphereCollider>().radius = 0.5f;
		GravityPoint gravity = g.AddComponent<GravityPoint>();
		gravity.strength = a_strength;
		gravity.shift = 1;
		g.AddComponent<RoundPlanet>();
	}

	// the loadout screen, in front of the camera (camera-local units; 10 ahead the view is about 20.5 x 11.5)
	static void loadoutScreen(GameObject a_camera)
	{
		GameObject g = Prefabs.child(a_camera, "LoadoutScreen", new Vector3(0, 0, 10));
		g.AddComponent<AudioSource>().playOnAwake = false;
		LoadoutScreen screen = g.AddComponent<LoadoutScreen>();
		screen.textureParamName = "_MainTex";
		screen.deploySuccess = Prefabs.clips("deploy_success")[0];
		screen.deployFailure = Prefabs.clips("deploy_failure")[0];
		// its legacy clips: the disappear clip ends by deactivating the screen (Start hides it the same way)
		Animation animation = g.AddComponent<Animation>();
		screen.appearAnimation = "LoadoutAppear";
		screen.disappearAnimation = "LoadoutDisappear";
		animation.AddClip(activeClip(1), screen.appearAnimation);
		animation.AddClip(activeClip(0), screen.disappearAnimation);
		screen.m_instructionText = Prefabs.text(g, "Instructions", new Vector3(0, 5, 0), "", 0.06f, TextAnchor.MiddleCenter);

		screen.m_weaponGrid = grid<WeaponGrid>(g, "WeaponGrid", new Vector3(-9.2f, 3.8f, 0), 4);
		screen.m_weaponGrid.m_clickSound = Prefabs.clips("click")[0];
		SingleSelectionGrid utilities = grid<SingleSelectionGrid>(g, "UtilityGrid", new Vector3(5.5f, 3.8f, 0), 2);
		utilities.m_clickSound = Prefabs.clips("click")[0];
		Scenes.set(utilities, "allowZeroSelections", true);
		screen.m_utilityGrid = utilities;

		foreach (string side in new[] { "primary", "secondary" })
		{
			GameObject panel = Prefabs.child(g, side == "primary" ? "LeftWeapon" : "RightWeapon", new Vector3(side == "primary" ? -9.5f : -3.5f, -1.3f, 0));
			Scenes.set(screen, "m_" + side + "WeaponName", Prefabs.text(panel, "Name", Vector3.zero, "", 0.06f, TextAnchor.MiddleLeft));
			Scenes.set(screen, "m_" + side + "WeaponFrontRenderer", Prefabs.quad(panel, "Picture", new Vector3(1.5f, -1, 0), new Vector3(2.4f, 1.2f, 1)));
			Scenes.set(screen, "m_" + side + "WeaponBackRenderer", Prefabs.quad(panel, "Background", new Vector3(1.5f, -1, 0.01f), new Vector3(2.8f, 1.4f, 1)));
			string[] stats = { "Damage", "FireRate", "Range", "Ammo" };
			for (int i = 0; i < stats.Length; i++)
				Scenes.set(screen, "m_" + side + "Weapon" + stats[i], statBar(panel, stats[i], new Vector3(0, -2 - 0.5f * i, 0)));
			Scenes.set(screen, "m_" + side + "WeaponNotificationParticle", notification(panel));
		}

		GameObject utility = Prefabs.child(g, "Utility", new Vector3(2.5f, -1.3f, 0));
		screen.m_utilityName = Prefabs.text(utility, "Name", Vector3.zero, "", 0.06f, TextAnchor.MiddleLeft);
		screen.m_utilityFrontRenderer = Prefabs.quad(utility, "Picture", new Vector3(1.5f, -1, 0), new Vector3(2.4f, 1.2f, 1));
		screen.m_utilityBackRenderer = Prefabs.quad(utility, "Background", new Vector3(1.5f, -1, 0.01f), new Vector3(2.8f, 1.4f, 1));
		TextMesh description = Prefabs.text(utility, "Description", new Vector3(0, -2, 0), "", 0.04f, TextAnchor.UpperLeft);
		screen.m_utilityDescription = description.gameObject.AddComponent<TextMeshLineWrapper>();
		Scenes.set(screen.m_utilityDescription, "maxWidth", 5f);
		screen.m_utilityNotificationParticle = notification(utility);

		GameObject deploy = Prefabs.child(g, "DeployButton", new Vector3(8.2f, -4.6f, 0));
		deploy.AddComponent<BoxCollider>().size = new Vector3(3, 1, 0.1f);
		screen.m_deployButton = deploy.AddComponent<Button>();
		screen.m_deployButton.clickSound = Prefabs.clips("click")[0];
		Prefabs.quad(deploy, "Frame", new Vector3(0, 0, 0.01f), new Vector3(3, 1, 1));
		Prefabs.text(deploy, "Label", Vector3.zero, "Deploy", 0.08f, TextAnchor.MiddleCenter);

		Prefabs.setLayer(g, LayerMask.NameToLayer("UI"));
	}

	// a selection grid of a_columns buttons a row, 4 rows (button centres 2 apart, rows 1.25 apart), no buttons yet
	internal static T grid<T>(GameObject a_parent, string a_name, Vector3 a_position, int a_columns) where T : SelectionButtonGrid
	{
		T grid = Prefabs.child(a_parent, a_name, a_position).AddComponent<T>();
		Scenes.set(grid, "buttonPrefab", Prefabs.asset("Prefabs/SelectionButton").GetComponent<SelectionButton>());
		Scenes.set(grid, "buttonSeparation", 2f);
		Scenes.set(grid, "rowSeparation", 1.25f);
		Scenes.set(grid, "buttonArea", new Rect(0, -3.75f, 2f * (a_columns - 1), 3.75f));
		Scenes.set(grid, "m_buttons", new SelectionButton[a_columns * 4]);
		Scenes.set(grid, "buttonProps", new List<ButtonProp>());
		return grid;
	}

	// a stat bar: label, the bar (NumberBarShader on a quad) and its number
	static NumberBarShader statBar(GameObject a_panel, string a_stat, Vector3 a_position)
	{
		Prefabs.text(a_panel, a_stat + "Label", a_position, a_stat == "FireRate" ? "Fire rate" : a_stat, 0.04f, TextAnchor.MiddleLeft);
		NumberBarShader bar = Prefabs.quad(a_panel, a_stat + "Bar", a_position + new Vector3(2.4f, 0, 0), new Vector3(2, 0.3f, 1)).gameObject.AddComponent<NumberBarShader>();
		bar.numberText = Prefabs.text(a_panel, a_stat + "Number", a_position + new Vector3(3.6f, 0, 0), "", 0.04f, TextAnchor.MiddleLeft);
		return bar;
	}

	// a legacy clip of half a second that keys the object's active state from shown to a_end
	static AnimationClip activeClip(float a_end)
	{
		AnimationClip clip = new AnimationClip();
		clip.SetCurve("", typeof(GameObject), "m_IsActive", AnimationCurve.Linear(0, 1, 0.5f, a_end));
		return clip;
	}

	static ParticleSystem notification(GameObject a_panel)
	{
		ParticleSystem p = Prefabs.child(a_panel, "NotificationParticles", new Vector3(1.5f, -1, -0.1f)).AddComponent<ParticleSystem>();
		p.playOnAwake = p.loop = false;
		return p;
	}
}
