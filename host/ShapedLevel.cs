using UnityEngine;

/// <summary>
/// The Deathmatch level "dm_Block": a square ShapedPlanet (pulled toward by its LinearShapedGravity) with a round moon
/// above it, one spawn point below the square and rectangular level bounds. Like dm_Orbit, opened directly it starts
/// Main's offline test mode.
/// </summary>
public static class ShapedLevel
{
	/// <summary>
	/// The scene's name.
	/// </summary>
	public const string NAME = "dm_Block";

	/// <summary>
	/// Half the side of the square planet.
	/// </summary>
	public const float HALF_SIDE = 6;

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

		// the square, its outline counter-clockwise; ShapedPlanet.Start builds its mesh collider
		Vector2[] square = { new Vector2(HALF_SIDE, -HALF_SIDE), new Vector2(HALF_SIDE, HALF_SIDE), new Vector2(-HALF_SIDE, HALF_SIDE), new Vector2(-HALF_SIDE, -HALF_SIDE) };
		GameObject block = new GameObject("Block") { tag = "Planet", layer = LayerMask.NameToLayer("Environment") };
		block.AddComponent<PhotonView>().viewID = 3;
		block.AddComponent<ShapedPlanet>().setPositions(square);
		LinearShapedGravity gravity = block.AddComponent<LinearShapedGravity>();
		Scenes.set(gravity, "vertexes", square);
		Scenes.set(gravity, "edges", new[] { 0, 1, 1, 2, 2, 3, 3, 0 });
		gravity.innerRadius = 1;
		gravity.outerRadius = 8;
		gravity.strength = gravity.innerStrength = 1;

		DeathmatchLevel.planet("Moon", new Vector3(0, 14, 0), 3, 12, 4);

		Prefabs.child(new GameObject("PlayerSpawnPoints"), "PlayerSpawnPoint", new Vector3(0, -9, 0)).AddComponent<PlayerSpawnPoint>();

		GameObject boundsObject = new GameObject("LevelBoundsRectangle");
		boundsObject.transform.position = new Vector3(0, 4, 0);
		LevelBoundsRectangle bounds = boundsObject.AddComponent<LevelBoundsRectangle>();
		bounds.halfSize = new Vector2(30, 25);
		bounds.particleWarning = Prefabs.asset("Particles/OutOfBoundsWarning");
	}
}
