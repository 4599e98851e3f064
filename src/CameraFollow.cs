/*
 * Each frame, in edit mode too, centres the camera on the followed transforms and raises z with
 * their spread, never below minZ.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CameraFollow : MonoBehaviour 
{
	public List<Transform> objectsToFollow = new List<Transform>();
	public const float zoomScaler = 1.00f;
	public float minZ;
	
	public void Update () 
	{
		if(objectsToFollow.Count > 1)
		{
			// The zero-size rect is placed on the first object and stretched to include each other
			// one; objects at (0,0) and (4,2) give centre (2,1) and z = max(minZ, 4, 2).
			Rect frame = new Rect();
			frame.center = objectsToFollow[0].position;
			for(int i = 1; i < objectsToFollow.Count; i ++)
			{
				frame.xMin = Mathf.Min(frame.xMin,objectsToFollow[i].position.x);
				frame.xMax = Mathf.Max(frame.xMax,objectsToFollow[i].position.x);
				frame.yMin = Mathf.Min(frame.yMin,objectsToFollow[i].position.y);
				frame.yMax = Mathf.Max(frame.yMax,objectsToFollow[i].position.y);
			}
			Vector3 newPosition = frame.center;
			newPosition.z = Mathf.Max(new float[]{minZ, zoomScaler*frame.width,zoomScaler*frame.height });
			transform.position = newPosition;
		}
		else if(objectsToFollow.Count == 1 && objectsToFollow[0] != null)
		{
			transform.position = new Vector3(
				objectsToFollow[0].position.x,
				objectsToFollow[0].position.y,
				minZ
			);
		}
	}
}
