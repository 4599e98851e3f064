/*
 * Spins the object about rotationAxis, speeding up by acceleration each second until the speed
 * reaches topRotationSpeed.
 */
using UnityEngine;

public class StaticRotationSpeed : MonoBehaviour
{
	private float rotationSpeed;
	
	public float acceleration = 1.0f;
	public float topRotationSpeed = 90.0f;
	public Vector3 rotationAxis = Vector3.right;
	
	void Update ()
	{
		// Speed starts at 0, so with the defaults it reaches 90 degrees per second after 90
		// seconds and stays there.
		transform.Rotate (rotationAxis, (rotationSpeed = Mathf.Min(rotationSpeed + acceleration * Time.deltaTime, 
		                                                           topRotationSpeed)) * Time.deltaTime);
	}
}
