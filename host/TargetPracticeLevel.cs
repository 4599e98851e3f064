using UnityEngine;

/// <summary>
/// The target practice level "tp_Range" (MainMenu's Target Practice lists the levels named tp_): what every Deathmatch
/// level holds, one planet with a spawn point above it, three targets (damageable entities) around it and circular
/// level bounds. The player plays it alone, in Main's offline test mode.
/// </summary>
public static class TargetPracticeLevel
{
	/// <summary>
	/// The scene's name.
	/// </summary>
	public const string NAME = "tp_Range";

	/// <summary>
	/// Registers the level with the engine stand-in.
	/// </summary>
	public static void register()
	{
		EngineHost.registerScene(NAME, build);
	}

	static void build()
	{
		DeathmatchLevel.buildMatch();
		DeathmatchLevel.planet("Planet", Vector3.zero, 8, 24, 3);
		Prefabs.child(new GameObject("PlayerSpawnPoints"), "PlayerSpawnPoint", new Vector3(0, 10, 0)).AddComponent<PlayerSpawnPoint>();

		Vector3[] targets = { new Vector3(-14, 6, 0), new Vector3(14, 6, 0), new Vector3(0, -14, 0) };
		for (int i = 0; i < targets.Length; i++)
		{
			GameObject target = new GameObject("Target" + (i + 1));
			target.transform.position = targets[i];
			target.tag = "Building"; // hit by the weapons as the Siege buildings are
			target.layer = LayerMask.NameToLayer("Building");
			target.AddComponent<PhotonView>().viewID = 10 + i;
			target.AddComponent<SphereCollider>().radius = 1;
			Scenes.set(target.AddComponent<DamageableEntity>(), "m_maxHealth", 50f);
			Prefabs.quad(target, "Picture", Vector3.zero, new Vector3(2, 2, 1));
		}

		LevelBoundsCircle bounds = new GameObject("LevelBoundsCircle").AddComponent<LevelBoundsCircle>();
		bounds.radius = 40;
		bounds.particleWarning = Prefabs.asset("Particles/OutOfBoundsWarning");
	}
}
