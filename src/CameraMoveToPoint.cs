/*
 * Moves the camera from its current position to a goal over a set time. PlayerCamera is disabled
 * during the move and re-enabled when this component removes itself. AddAndSet reuses an existing
 * instance, so a new call restarts the move from wherever the camera is now.
 */
using UnityEngine;

public class CameraMoveToPoint : MonoBehaviour {
	
	public enum Interpolation { lerp, slerp, exp }
	
	private Vector3 goalPosition;
	private float duration = 1f;
	private Interpolation interpolation = Interpolation.slerp;
	
	private Vector3 startPosition;
	private float startTime;
	private float expValue = 3;
	private PlayerCamera prevScript;
	
	// 3D version
	public static void AddAndSet(GameObject camObj, Vector2 endPos, float time, Interpolation interpol = Interpolation.exp)
	{
		Vector3 v = endPos;
		v.z = camObj.transform.position.z; // Trusts that the height is correct
		AddAndSet3D(camObj, v, time, interpol);
	}
	public static void AddAndSet3D(GameObject camObj, Vector3 endPos, float time, Interpolation interpol = Interpolation.exp)
	{
		// Tries to find it and will add if not found
		CameraMoveToPoint moveScript;
		moveScript = camObj.GetOrAddComponent<CameraMoveToPoint>();
		moveScript.goalPosition = endPos;
		moveScript.duration = time;
		moveScript.interpolation = interpol;
		moveScript.startPosition = camObj.transform.position;
		moveScript.startTime = Time.time;
        if (moveScript.prevScript != null || (moveScript.prevScript = camObj.GetComponent<PlayerCamera>()) != null)
        {
            moveScript.prevScript.enabled = false;
        }
	}
	
	public void Start()
	{
		startPosition = transform.position;
		startTime = Time.time;
        if (prevScript != null || (prevScript = GetComponent<PlayerCamera>()) != null)
        {
            prevScript.enabled = false;
        }
	}
	
	public void Update()
	{
		var endPosition = goalPosition;
		if(prevScript != null || (prevScript = GetComponent<PlayerCamera>()) != null)
		{
			// The PlayerCamera aim offset is added every frame, so the goal follows the player's
			// aiming during the move.
			endPosition += prevScript.calculateAimDiff();
		}
		
		if(Time.time > startTime + duration)
		{
			transform.position = endPosition;
			// Destroy takes effect at the end of the frame, so PlayerCamera is still re-enabled
			// below.
			Destroy(this);
			if(prevScript != null)
			{
				prevScript.enabled = true;
			}
		}
		else if(interpolation == Interpolation.lerp)
		{	
			transform.position = Vector3.Lerp(startPosition, endPosition, (Time.time - startTime)/duration);
		}
		else if(interpolation == Interpolation.slerp)
		{
			// Vector3.Slerp treats both positions as directions from the world origin, so this
			// path arcs around the origin instead of running straight.
			transform.position = Vector3.Slerp(startPosition, endPosition, (Time.time - startTime)/duration);
		}
		else if(interpolation == Interpolation.exp)
		{
			// This is the ease-out curve 1 - (1 - t)^3: halfway through the time, at t = 0.5, the
			// camera has covered 0.875 of the distance.
			transform.position = startPosition + (endPosition - startPosition) * (1f - Mathf.Pow((1 - (Time.time - startTime)/(duration)), expValue));
		}
		
	}
}
