using UnityEngine;

/// <summary>
/// The prefabs that Main's test mode and the Deathmatch level load (Resources paths as the game names them), built in
/// code as the Unity editor would have saved them; plus small helpers for building objects, shared with the levels.
/// </summary>
public static class Prefabs
{
	/// <summary>
	/// Registers every prefab with the engine stand-in, and the project's layer collision matrix that they rely on.
	/// </summary>
	public static void registerAll()
	{
		// the player body passes through planets: the planets land it through its "PlayerPlanet" trigger (Ignore Raycast layer)
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Environment"));
		EngineHost.registerPrefab("Prefabs/ServerDataPrefab", () => new GameObject("ServerDataPrefab", typeof(PhotonView), typeof(ServerData)));
		EngineHost.registerPrefab("Prefabs/Avatar", avatar);
		EngineHost.registerPrefab("Prefabs/Mech_01", mech);
		EngineHost.registerPrefab("Prefabs/Weapons/WeaponPrefab", () => new GameObject("WeaponPrefab", typeof(PhotonView), typeof(WeaponScriptAdder)));
		EngineHost.registerPrefab("Prefabs/Utilities/UtilityPrefab", () => new GameObject("UtilityPrefab", typeof(PhotonView), typeof(Utility)));
		EngineHost.registerPrefab("Prefabs/Nameplate", () => text(null, "Nameplate", Vector3.zero, "", 0.15f, TextAnchor.MiddleCenter).gameObject);
		EngineHost.registerPrefab("Prefabs/DefaultSoundSource", () => new GameObject("DefaultSoundSource", typeof(AudioSource)));
		EngineHost.registerPrefab("Prefabs/Explosion", explosion);
		EngineHost.registerPrefab("Particles/energy_core", energyCore);
		EngineHost.registerPrefab("Prefabs/SelectionButton", selectionButton);
		EngineHost.registerPrefab("Particles/PlayerExplosion", () => particles("PlayerExplosion", true));
		EngineHost.registerPrefab("Particles/OutOfBoundsWarning", () => particles("OutOfBoundsWarning", false));
	}

	static GameObject avatar()
	{
		GameObject g = new GameObject("Avatar") { tag = "Player", layer = LayerMask.NameToLayer("Player") };
		PhotonView view = g.AddComponent<PhotonView>();
		Rigidbody body = g.AddComponent<Rigidbody>();
		body.useGravity = false;
		body.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
		SphereCollider general = g.AddComponent<SphereCollider>();
		general.radius = 0.5f;
		g.AddComponent<AudioSource>().playOnAwake = false;
		g.AddComponent<GravityBody>().onlyLocalUpdate = true;
		g.AddComponent<TwoWeaponSystem>();
		g.AddComponent<PlayerInputs>();
		Player player = g.AddComponent<Player>();
		Scenes.set(player, "m_maxHealth", 100f);
		DamageableEntitySounds sounds = g.AddComponent<DamageableEntitySounds>();
		sounds.m_hurtCooldown = 1;
		sounds.m_highHealth = clips("hurt_high");
		sounds.m_medHighHealth = clips("hurt_medhigh");
		sounds.m_medLowHealth = clips("hurt_medlow");
		sounds.m_lowHealth = clips("hurt_low");
		view.observed = player;
		view.synchronization = ViewSynchronization.UnreliableOnChange;

		// the trigger sphere the planets land the player with (AbstractPlanet.OnTriggerStay)
		GameObject planetSensor = child(g, "PlayerPlanet", Vector3.zero);
		planetSensor.tag = AbstractPlanet.PLAYER_PLANET_TAG;
		planetSensor.layer = LayerMask.NameToLayer("Ignore Raycast");
		SphereCollider sensor = planetSensor.AddComponent<SphereCollider>();
		sensor.radius = 0.8f;
		sensor.isTrigger = true;
		child(g, "ZRotation", Vector3.zero).layer = g.layer;

		player.m_generalCollider = general;
		player.m_planetColllider = sensor;
		player.m_shootPoint = new Vector3(0, 0.3f, 0);
		player.m_planetKnockbackGrip = 5;
		player.m_maxStandingAngle = 45;
		player.m_explosion = asset("Particles/PlayerExplosion");
		player.m_jumpSounds = clips("jump");
		player.m_landSounds = clips("land");
		GameMenus.addToAvatar(g);
		return g;
	}

	static GameObject mech()
	{
		GameObject g = new GameObject("Mech_01") { layer = LayerMask.NameToLayer("Player") };
		g.AddComponent<Animator>();
		g.AddComponent<PlayerIK>().runningSpeedFeetIKLimit = 8;
		g.AddComponent<GraphicalChildComponents>().m_shaderRenderer = quad(g, "Body", new Vector3(0, 0, 0), new Vector3(1, 1.4f, 1));
		MeshRenderer teamRing = quad(g, "TeamIndicator", new Vector3(0, -0.7f, 0), new Vector3(1.2f, 0.2f, 1));
		teamRing.enabled = false;
		teamRing.gameObject.AddComponent<TeamVisual>();
		// the humanoid bones that the game asks the Animator for (GetBoneTransform finds them by name)
		GameObject hips = child(g, "Hips", new Vector3(0, -0.1f, 0));
		child(child(hips, "Spine", new Vector3(0, 0.2f, 0)), "Chest", new Vector3(0, 0.25f, 0));
		foreach (string foot in new[] { "LeftFoot", "RightFoot" })
		{
			GameObject f = child(hips, foot, new Vector3(foot == "LeftFoot" ? 0.2f : -0.2f, -0.55f, 0));
			f.AddComponent<AudioSource>().playOnAwake = false;
			f.AddComponent<RandomAudioSource>().clips = clips("step");
		}
		setLayer(g, g.layer);
		return g;
	}

	static GameObject explosion()
	{
		GameObject g = new GameObject("Explosion", typeof(Explosion));
		g.AddComponent<Rigidbody>().isKinematic = true;
		SphereCollider c = g.AddComponent<SphereCollider>();
		c.isTrigger = true;
		c.radius = 1;
		return g;
	}

	static GameObject energyCore()
	{
		GameObject g = new GameObject("energy_core", typeof(PhotonView));
		Rigidbody body = g.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;
		SphereCollider c = g.AddComponent<SphereCollider>();
		c.isTrigger = true;
		c.radius = 0.5f;
		g.AddComponent<EnergyCore>();
		quad(g, "Glow", Vector3.zero, new Vector3(0.5f, 0.5f, 1));
		return g;
	}

	// the button of the loadout grids: a picture, its background, an idle and a pressed frame and a label
	static GameObject selectionButton()
	{
		GameObject g = new GameObject("SelectionButton");
		g.AddComponent<BoxCollider>().size = new Vector3(1.8f, 1.1f, 0.1f);
		SelectionButton button = g.AddComponent<SelectionButton>();
		quad(g, "Picture", new Vector3(0, 0.1f, 0), new Vector3(1.2f, 0.6f, 1));
		quad(g, "Background", new Vector3(0, 0.1f, 0.01f), new Vector3(1.6f, 0.8f, 1));
		GameObject idle = quad(g, "Idle", new Vector3(0, 0, 0.02f), new Vector3(1.8f, 1.1f, 1)).gameObject;
		GameObject pressed = quad(g, "Pressed", new Vector3(0, 0, 0.02f), new Vector3(1.8f, 1.1f, 1)).gameObject;
		pressed.SetActive(false);
		button.activeOnIdle = new[] { idle };
		button.activeOnPressed = new[] { pressed };
		text(g, "Label", new Vector3(0, -0.4f, -0.01f), "", 0.05f, TextAnchor.MiddleCenter);
		setLayer(g, LayerMask.NameToLayer("UI"));
		return g;
	}

	static GameObject particles(string a_name, bool a_cleanUp)
	{
		GameObject g = new GameObject(a_name);
		ParticleSystem p = g.AddComponent<ParticleSystem>();
		p.duration = p.startLifetime = 1;
		p.loop = !a_cleanUp;
		if (a_cleanUp)
			g.AddComponent<PrefabCleaner>();
		return g;
	}

	// ---- helpers for building objects (prefabs and scenes)

	/// <summary>
	/// A score screen's TextTable under a_parent: a left-aligned name column, then centred stat columns at a_columnX.
	/// </summary>
	public static TextTable scoreTable(GameObject a_parent, float[] a_columnX, float a_headerSize, float a_size, float a_rowHeight)
	{
		TextTable table = child(a_parent, "Table", Vector3.zero).AddComponent<TextTable>();
		Scenes.set(table, "columnX", a_columnX);
		TextAlignment[] alignments = new TextAlignment[a_columnX.Length];
		for (int i = 1; i < alignments.Length; i++)
			alignments[i] = TextAlignment.Center;
		Scenes.set(table, "columnAlignments", alignments);
		Scenes.set(table, "headerTexts", new TextMesh[0]);
		Font font = Resources.Load<Font>("Fonts/VERDANA");
		Scenes.set(table, "headerFont", font);
		Scenes.set(table, "containingFont", font);
		Scenes.set(table, "headerFontSize", 40);
		Scenes.set(table, "containingFontSize", 40);
		Scenes.set(table, "headerCharacterSize", a_headerSize);
		Scenes.set(table, "containingCharacterSize", a_size);
		Scenes.set(table, "rowHeight", a_rowHeight);
		return table;
	}

	/// <summary>
	/// A new GameObject under a_parent (or at the root when null) at the local position, unrotated, unscaled.
	/// </summary>
	public static GameObject child(GameObject a_parent, string a_name, Vector3 a_localPosition)
	{
		GameObject g = new GameObject(a_name);
		if (a_parent != null)
			g.transform.parent = a_parent.transform;
		g.transform.localPosition = a_localPosition;
		g.transform.localRotation = Quaternion.identity;
		g.transform.localScale = Vector3.one;
		return g;
	}

	/// <summary>
	/// A TextMesh (with its MeshRenderer) in the game's font.
	/// </summary>
	public static TextMesh text(GameObject a_parent, string a_name, Vector3 a_localPosition, string a_text, float a_characterSize, TextAnchor a_anchor)
	{
		TextMesh t = child(a_parent, a_name, a_localPosition).AddComponent<TextMesh>();
		t.text = a_text;
		t.font = Resources.Load<Font>("Fonts/VERDANA");
		t.fontSize = 40;
		t.characterSize = a_characterSize;
		t.anchor = a_anchor;
		return t;
	}

	/// <summary>
	/// A textured quad: MeshFilter and MeshRenderer with its own material.
	/// </summary>
	public static MeshRenderer quad(GameObject a_parent, string a_name, Vector3 a_localPosition, Vector3 a_scale)
	{
		GameObject g = child(a_parent, a_name, a_localPosition);
		g.transform.localScale = a_scale;
		g.AddComponent<MeshFilter>().sharedMesh = Resources.Load<Mesh>("Meshes/Quad");
		MeshRenderer r = g.AddComponent<MeshRenderer>();
		r.sharedMaterial = new Material(Shader.Find("Unlit/Transparent")) { name = a_name };
		return r;
	}

	/// <summary>
	/// A registered prefab (as an inspector field referencing a prefab asset holds it).
	/// </summary>
	public static GameObject asset(string a_path)
	{
		return (GameObject)Resources.Load(a_path);
	}

	/// <summary>
	/// One sound clip (a placeholder asset) as an AudioClip[] inspector field holds it.
	/// </summary>
	public static AudioClip[] clips(string a_name)
	{
		return new[] { Resources.Load<AudioClip>("Sounds/" + a_name) };
	}

	/// <summary>
	/// Puts the object and all its children on the layer.
	/// </summary>
	public static void setLayer(GameObject a_root, int a_layer)
	{
		foreach (Transform t in a_root.GetComponentsInChildren<Transform>(true))
			t.gameObject.layer = a_layer;
	}
}
