/*
 * Keeps the camera at the followed player's position plus a fixed offset plus a shift toward the
 * aim point. When no player is set, it takes the local player from Main.
 */
using UnityEngine;

public class PlayerCamera : GameCamera
{
	public Vector3 staticOffset;
	public bool setRotation;
	public Player playerToFollow;
	public float mouseInfluence = 0.01f;
	public float joystickConstantSpeed = 10;
	public float joystickRelativeSpeed = 10;
	private Vector3 previousRelative = Vector3.zero;

	void Update ()
	{
		Main main = Main.getInstance ();
		if (main == null || (playerToFollow == null && (playerToFollow = main.getLocalPlayer ()) == null))
			return;
		Transform transformToUse;
		if (playerToFollow.m_graphicalChild == null) {
			transformToUse = playerToFollow.transform;
		} else {
			transformToUse = playerToFollow.m_graphicalChild.transform.parent;
		}

		Vector3 relative = calculateAimDiff ();
		if (main.getControlMethod () != null && main.getControlMethod ().joystickAim) {
			// Joystick aim eases toward the target at a speed that grows with the gap: with both
			// speeds at 10 and a 2-unit gap, it moves 30 units per second.
			previousRelative = Vector3.MoveTowards(previousRelative, relative, (joystickConstantSpeed + joystickRelativeSpeed * (relative - previousRelative).magnitude) * Time.deltaTime);
			transform.position = previousRelative + staticOffset + transformToUse.position;

		} else {
			transform.position = staticOffset + transformToUse.position + relative;
			// Stores the applied shift so that a later switch to joystick aim eases from here.
			previousRelative = transform.position - staticOffset - transformToUse.position;
		}

		if (setRotation) {
			Vector3 eulerAngles = transform.eulerAngles;
			eulerAngles.z = -transformToUse.transform.eulerAngles.z;
			transform.eulerAngles = eulerAngles;
		}
	}

	public Vector3 calculateAimDiff ()
	{
		
		Main main = Main.getInstance ();
		Vector2 mousePosition = playerToFollow.getIsDeadOrInactive () && !main.getControlMethod ().joystickAim ?  (Vector2)Input.mousePosition : main.getControlMethod ().getAimingAt ();
		mousePosition -= new Vector2 (Screen.width, Screen.height)/2;
		// Clamps the vector to half the smaller screen side. On 1920x1080, a pointer 800 px right
		// of centre becomes 540, is mirrored to -540, and times 0.01 gives -5.4.
		float maxDistance = Mathf.Min (Screen.width, Screen.height)/2;
		if (mousePosition.magnitude > maxDistance) {
			mousePosition = mousePosition.normalized * maxDistance;
		}
		mousePosition.x = -mousePosition.x;
		return (Vector3)mousePosition * mouseInfluence;
	}
}
