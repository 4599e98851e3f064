/*
 * Marks a spawn location and the team it belongs to.
 */
using UnityEngine;

public class PlayerSpawnPoint : MonoBehaviour {

	public Team team;
}
