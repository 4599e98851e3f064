/*
 * Turns this object each frame, after other updates, to point at the main camera, with the up axis
 * chosen by upOrientation.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour
{
	public UpOrientation upOrientation;
	
	public enum UpOrientation {worldUp, cameraUp, previousUp};

	
	Transform cam;
	
	void LateUpdate () 
	{
		// Caches the main camera on first use.
		if(cam == null)
			cam = Camera.main.transform;
		
        switch(upOrientation)
		{
		case UpOrientation.worldUp:
			transform.LookAt(cam.position);
			break;
		case UpOrientation.cameraUp:
			transform.LookAt(cam.position, cam.up);
			break;
		case UpOrientation.previousUp:
			transform.LookAt(cam.position, transform.up);
			break;
		}
	}
}
