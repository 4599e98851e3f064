/*
 * Turns this object toward objectToFace every frame, and does nothing while it is unassigned.
 */
using UnityEngine;

public class FaceObject : MonoBehaviour
{
	public Transform objectToFace;

	public void Update()
	{
		if (objectToFace)
		{
            transform.LookAt(objectToFace);
		}
	}
}
