using UnityEngine;

/// <summary>
/// Checks if the player is within bounds specified by the level layout, damages the player if they're out of bounds
/// </summary>
public abstract class LevelBounds : MonoBehaviour
{
	public const string OUT_OF_BOUNDS_DEATH_REASON = "Out of bounds";
	public const float DAMAGE_PER_SECOND = 100;
	public GameObject particleWarning;

	// Shows when the user is close to out of bounds
	public float warningDistance = 10;

	// The player this is bound to
	private Player localPlayer;

	// Particle warning instance
	GameObject instantiatedParticleWarning;

	/// <summary>
	/// Returns the closest local point on the edge of the bounds
	/// </summary>
	/// <param name="localPoint">The point to check on</param>
	/// <param name="distance">The distance to the closest point</param>
	public abstract Vector2 getClosestPointLocal(Vector2 localPoint, out float distance);

	/// <summary>
	/// Checks whether or not a local point is contained within the bounds, 
	/// suffix of "local" will be added to functions that describes that they are performed in local transform space
	/// </summary>
	/// <param name="localPoint">The point that should be checked</param>
	public abstract bool localContains(Vector2 localPoint);

	public void Update()
    {
		// The master client does server updates
		if (PhotonNetwork.isMasterClient)
        {
			serverUpdate();
        }

		// Always do local update
		localUpdate();
	}

	// Only the local player does things on local update
	private void localUpdate()
    {
		// If the local player is null make sure we try to find it through main
		if(localPlayer == null)
        {

			// Grab main
			Main main = Main.getInstance();

			// Probably happens when the scene is reloading
			if (main == null)
			{
				Debug.LogError("Bounds could not find main");
				return;
			}

			// Grab the local player from main
			localPlayer = main.getLocalPlayer();

			// If the local player still is null, skip this update
			if (localPlayer == null)
				return;
		}

		// A local player was found, start by assuming it is fine with warnings
		bool disableWarning = false;

		// If this player is already dead, don't spawn annoying particles
		if (localPlayer.getIsDeadOrInactive())
			disableWarning = true;
		else
		{
			// Grab the local player
			Vector2 playerPosition = localPlayer.transform.position;

			// Grab the local point
			Vector2 localPoint = transform.InverseTransformPoint(playerPosition);

			// The point to place the particle at, will either be the position of the player (if the player is out of bounds) or 
			// the closest point on the edge of the bounds
			Vector2 outOfBoundsPoint = Vector2.zero;

			// The rotation to spawn the particle with
			Quaternion? particleRotation = null;

			// Check if the player global position is contained within the bounds
			if (localContains(localPoint))
			{
				// Grab the closest local point outside the bounds and see how far out it is
				float distance;
				outOfBoundsPoint = transform.TransformPoint(getClosestPointLocal(localPoint, out distance));

				// Face the particle away from the bounds with the negative Z axis pointing to the Level (the bounds)
				particleRotation = Quaternion.LookRotation(playerPosition - outOfBoundsPoint, Vector3.back);

				// If the distance is bigger than the warning distance, remove the warning
				disableWarning = distance > warningDistance;

			}
			// No need to do a bunch of calculations if the player is out of bounds anyway
			else
				outOfBoundsPoint = playerPosition;

			// If the warning is true, just instantiate it where ever the player was
			if (!disableWarning)
			{
				// If this warning doesn't yet exist, create it
				if (instantiatedParticleWarning == null)
					instantiatedParticleWarning = Instantiate(particleWarning, outOfBoundsPoint, particleRotation.HasValue ? particleRotation.Value : Quaternion.Euler(Vector3.zero)) as GameObject;
				else
				{
					// Otherwise just move it to its new location
					instantiatedParticleWarning.transform.position = outOfBoundsPoint;

					// Set the rotation if it exists
					if (particleRotation.HasValue)
						instantiatedParticleWarning.transform.rotation = particleRotation.Value;
				}
			}
		}

		// If the warning is supposed to be disabled and it exists
		if (disableWarning && instantiatedParticleWarning != null)
		{
			// Prepare the warning for deletion
			instantiatedParticleWarning.AddComponent<PrefabCleaner>();

			// Don't hold on to the particle anymore
			instantiatedParticleWarning = null;
		}
    }

	// Only the master client does server updates
	private void serverUpdate()
    {
		// Grab main
		Main main = Main.getInstance();

		// Probably happens when the scene is reloading
		if(main == null)
        {
			Debug.LogError("Bounds could not find main");
			return;
        }

		// Go through each player
		foreach(Player player in main.getAllPlayers())
        {
			// Skip null players or dead players
			if (player == null || player.getIsDeadOrInactive())
				continue;

			// Grab the player
			Vector2 playerPosition = player.transform.position;

			// Check if the player global position is contained within the bounds
			if (!contains(playerPosition))
			{
				// The player is out of bounds, damage it at a constant rate
				player.receiveDamage(Time.deltaTime * DAMAGE_PER_SECOND, player, OUT_OF_BOUNDS_DEATH_REASON);
			}
		}
    }

	/// <summary>
	/// A global space checker which transforms a position to local space first
	/// </summary>
	/// <param name="globalPoint">The global point that should be transformed to local space before checking if it is contained</param>
	/// <returns>Whether or not the local point is within bounds</returns>
	public virtual bool contains(Vector2 globalPoint)
    {
		return localContains(transform.InverseTransformPoint(globalPoint));
    }
}
