using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MovementTests : GameTest
{
	const float STANDING = 0.7f;

	// opens the level, waits for the match to start and deploys the local player with no weapons, as the deploy button
	// does, then waits until it has spawned and landed
	static Player spawn(string a_level)
	{
		run("scene " + a_level, "wait 255");
		Main.getInstance().getCurrentGameMode().spawnLocalPlayer();
		run("wait 120");
		Player player = Main.getInstance().getLocalPlayer();
		Assert.False(player.getIsDeadOrInactive());
		Assert.NotNull(player.CurrentPlanet);
		return player;
	}

	static Vector2 at(Player a_player)
	{
		return a_player.transform.position;
	}

	[Fact]
	public void runningKeysMoveThePlayerAroundARoundPlanetAtItsRadius()
	{
		Player player = spawn(DeathmatchLevel.NAME);
		Assert.Equal("Planet", player.CurrentPlanet.name);
		Vector2 start = at(player);
		Assert.Equal(10 + STANDING, start.magnitude, 3);

		// up is across the surface at the spawn point: no running
		run("hold W", "wait 20", "release W");
		Assert.Equal(start, at(player));

		run("hold D");
		float angle = 0;
		for (int i = 0; i < 10; i++)
		{
			Vector2 before = at(player);
			run("wait 10");
			Assert.Equal(10 + STANDING, at(player).magnitude, 3);
			Assert.Equal("Planet", player.CurrentPlanet.name);
			angle += Vector2.Angle(before, at(player));
		}
		// 100 frames at up to 16 units/s: more than 60 degrees round, never faster than the top speed
		Assert.InRange(angle * Mathf.Deg2Rad * (10 + STANDING), 20, 2 * 16);
		// the right key runs toward screen right
		Assert.True(Camera.main.WorldToScreenPoint(at(player)).x > Camera.main.WorldToScreenPoint(start).x);
		Assert.Contains("Player \"" + player.name + "\"", screen());

		// let go: friction stops it within a few frames; the left key runs back
		run("release D", "wait 20");
		Vector2 stopped = at(player);
		run("wait 10");
		Assert.Equal(stopped, at(player));
		run("hold A", "wait 20");
		Assert.True(Camera.main.WorldToScreenPoint(at(player)).x < Camera.main.WorldToScreenPoint(stopped).x);
	}

	[Fact]
	public void aShapedPlanetsGravityLandsThePlayerOnAnEdgeAndItRunsOverTheCorner()
	{
		Player player = spawn(ShapedLevel.NAME);
		// fell from the spawn point below the square onto its bottom edge, upside down
		Assert.Equal("Block", player.CurrentPlanet.name);
		Assert.Equal(new Vector2(0, -ShapedLevel.HALF_SIDE - STANDING), at(player));
		Assert.Equal(180, player.transform.eulerAngles.z, 1);

		run("hold D", "wait 25");
		Assert.Equal(-ShapedLevel.HALF_SIDE - STANDING, at(player).y, 3);
		Assert.True(at(player).x < 0);
		// over the corner: standing on the left edge, turned a quarter round
		run("wait 10");
		Assert.Equal("Block", player.CurrentPlanet.name);
		Assert.Equal(-ShapedLevel.HALF_SIDE - STANDING, at(player).x, 3);
		Assert.InRange(at(player).y, -ShapedLevel.HALF_SIDE, ShapedLevel.HALF_SIDE);
		Assert.Equal(90, player.transform.eulerAngles.z, 1);
	}

	[Fact]
	public void theJumpKeyJumpsOffThePlanetHigherWhileHeldAndThePlayerLandsAgain()
	{
		Player player = spawn(DeathmatchLevel.NAME);
		float tapped = jumpHeight(player, 1);
		float held = jumpHeight(player, 25);
		Assert.InRange(tapped, 0.5f, held - 0.5f);

		// air control: the right key in the air steers the jump toward screen right (-x), off the straight line up
		Vector2 start = at(player);
		run("press Space", "wait 2", "hold D", "wait 20");
		Assert.Null(player.CurrentPlanet);
		Assert.True(at(player).x < start.x - 1);
	}

	[Fact]
	public void aCrateThatHeldThePlayerUpAfterAJumpLetsItFallWhenDestroyed()
	{
		Player player = spawn(DeathmatchLevel.NAME);
		// a crate just above the head: the jump ends against it, and while touching it the player feels no gravity
		GameObject crate = new GameObject("Crate");
		crate.transform.position = at(player).normalized * (10 + STANDING + 1.5f);
		crate.AddComponent<BoxCollider>();
		run("hold Space", "wait 30", "release Space", "wait 30");
		Assert.Null(player.CurrentPlanet);
		// its body (radius 0.5) rests against the crate's underside
		run("wait 20");
		Assert.Equal(10 + STANDING + 0.5f, at(player).magnitude, 3);

		UnityEngine.Object.Destroy(crate);
		run("wait 60");
		Assert.NotNull(player.CurrentPlanet);
		Assert.Equal(10 + STANDING, at(player).magnitude, 3);
	}

	// jumps from standing, holds the jump key for a_frames, returns how high it rose; checks that it lands on the planet
	static float jumpHeight(Player a_player, int a_frames)
	{
		AbstractPlanet planet = a_player.CurrentPlanet;
		Vector2 centre = planet.transform.position;
		float top = 0;
		run("hold Space", "wait 1");
		Assert.Null(a_player.CurrentPlanet);
		for (int frame = 1; a_player.CurrentPlanet == null && frame < 150; frame++)
		{
			if (frame == a_frames)
				run("release Space");
			run("wait 1");
			top = Mathf.Max(top, (at(a_player) - centre).magnitude);
		}
		Assert.Equal(planet, a_player.CurrentPlanet);
		Assert.Equal(10 + STANDING, (at(a_player) - centre).magnitude, 3);
		return top - 10 - STANDING;
	}

	[Fact]
	public void aJumpFromTheSquareLandsOnTheMoonAbove()
	{
		Player player = spawn(ShapedLevel.NAME);
		// round two corners onto the top edge, stop, jump
		run("hold D", "wait 90", "release D", "wait 20");
		Assert.Equal(ShapedLevel.HALF_SIDE + STANDING, at(player).y, 3);
		run("press Space", "wait 10");
		Assert.Null(player.CurrentPlanet);
		run("wait 40");
		Assert.Equal("Moon", player.CurrentPlanet.name);
		Assert.Equal(3 + STANDING, (at(player) - new Vector2(0, 14)).magnitude, 3);
		Assert.Contains(") on Moon", screen());
	}

	[Fact]
	public void aVelocitySetAwayFromThePlanetThrowsTheStandingPlayerOffAtThatSpeed()
	{
		Player player = spawn(DeathmatchLevel.NAME);
		Vector2 up = at(player).normalized;
		player.set2dVelocity(up * 20);
		Assert.Null(player.CurrentPlanet);
		Assert.Equal(20, Vector2.Dot(player.getVelocity(), up), 3);
		run("wait 10");
		Assert.True(at(player).magnitude > 10 + STANDING + 2);
	}

	[Fact]
	public void outsideTheCircleBoundsTheMasterDrainsHealthUntilThePlayerDies()
	{
		Player player = spawn(DeathmatchLevel.NAME);
		List<string> reasons = new List<string>();
		player.onDamageReceived += (amount, by, entity, source) => reasons.Add(source);
		run("wait 150");  // the spawn protection wears off

		// knocked away from the planet: it flies toward the edge
		player.applyForce(at(player).normalized * 60);
		run("wait 40");
		Assert.True(at(player).magnitude < 60);
		Assert.Equal(100, player.getCurrentHealth());
		Assert.NotNull(GameObject.Find("OutOfBoundsWarning(Clone)"));

		run("wait 20");
		Assert.True(at(player).magnitude > 60);
		float health = player.getCurrentHealth();
		Assert.InRange(health, 1, 99);
		run("wait 10");
		Assert.Equal(health - 10 * 0.02f * LevelBounds.DAMAGE_PER_SECOND, player.getCurrentHealth(), 2);
		run("wait 60");
		Assert.True(player.getIsDeadOrInactive());
		Assert.All(reasons, r => Assert.Equal(LevelBounds.OUT_OF_BOUNDS_DEATH_REASON, r));
	}

	[Fact]
	public void theRectangleBoundsHurtOnlyOutsideTheRectangle()
	{
		Player player = spawn(ShapedLevel.NAME);
		run("wait 150");
		// knocked down and sideways: past the bottom edge (y = -21) while still within the sides
		player.applyForce(new Vector3(-10, -40, 0));
		run("wait 15");
		Assert.True(at(player).y > -21 && at(player).x > -30);
		Assert.Equal(100, player.getCurrentHealth());
		run("wait 20");
		Assert.True(at(player).y < -21 && at(player).x > -30);
		Assert.True(player.getCurrentHealth() < 100);
	}

	[Fact]
	public void theCameraFliesToTheSpawnPointThenFollowsThePlayerWithTheMouse()
	{
		run("scene " + DeathmatchLevel.NAME, "wait 255");
		Camera camera = Camera.main;
		PlayerCamera follow = camera.GetComponent<PlayerCamera>();
		Assert.True(camera.enabled);
		Assert.Same(camera, Main.getInstance().getCameraHandler().getActiveCamera());

		Main.getInstance().getCurrentGameMode().spawnLocalPlayer();
		Player player = Main.getInstance().getLocalPlayer();
		Vector2 spawnPoint = at(player);
		run("wait 2");
		Assert.NotNull(camera.GetComponent<CameraMoveToPoint>());
		Assert.False(follow.enabled);
		run("wait 60");
		Assert.Null(camera.GetComponent<CameraMoveToPoint>());
		Assert.True(follow.enabled);
		Vector2 offset = (Vector2)camera.transform.position - spawnPoint;
		Assert.True(offset.magnitude < 5);

		// once alive it follows the player: the mouse pulls the view toward itself (screen right is -x)
		run("mouse 640 360", "wait 120");
		Assert.Equal((Vector2)player.transform.position, (Vector2)camera.transform.position, new Vec2Comparer(0.3f));
		run("mouse 1000 360", "wait 2");
		Assert.True(camera.transform.position.x < player.transform.position.x - 2);
		Assert.Equal(40, camera.transform.position.z - player.transform.position.z, 3);
	}

	class Vec2Comparer : IEqualityComparer<Vector2>
	{
		readonly float m_tolerance;
		public Vec2Comparer(float a_tolerance) { m_tolerance = a_tolerance; }
		public bool Equals(Vector2 a, Vector2 b) { return (a - b).magnitude <= m_tolerance; }
		public int GetHashCode(Vector2 v) { return 0; }
	}
}
