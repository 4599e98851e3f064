/*
 * Reads and sets which player the active camera's PlayerCamera follows, finding that component
 * lazily through the main instance's camera handler.
 */
using UnityEngine;

public class Spectating : MonoBehaviour
{
	private PlayerCamera playerCamera;
	
	public Player FollowingPlayer
	{
		get{
			PlayerCamera pc = getCamera();
			return pc == null ? null : pc.playerToFollow;
		}
		set{
			PlayerCamera pc = getCamera();
			if (pc != null)
				pc.playerToFollow = value;
		}
	}
	
	private PlayerCamera getCamera()
	{
		// Only a found camera is cached, so while any step returns null each access retries, reads
		// give null and writes are dropped.
		if (playerCamera == null)
		{
			Main main = Main.getInstance();
			if (main != null)
			{
				CameraHandler ch = main.getCameraHandler();
				if (ch != null)
				{
					Camera cam = ch.getActiveCamera();
					if (cam != null)
						playerCamera = cam.GetComponent<PlayerCamera>();
				}
			}
		}
		
		return playerCamera;
	}
}
