using UnityEngine;
using System.Collections.Generic;

public class CameraHandler : MonoBehaviour 
{
	private Dictionary<int,Camera> m_cameraDict;
	private Camera m_playerCamera;
    private Camera m_activeCamera;
	
	private void Awake()
	{
		// Initialize dictionary
		
		m_cameraDict = new Dictionary<int, Camera>();
		
		// Parse through all scene objects and find cameras
		
		foreach (Camera c in FindObjectsOfType<Camera>())
		{
			if (c.gameObject.GetComponent<PlayerCamera>() != null)
			{
				addCameraOfType<PlayerCamera>(c);
			}
			if (c.gameObject.GetComponent<SpectateCamera>() != null)
			{
				addCameraOfType<SpectateCamera>(c);
			}
		}
		
		// Set current camera
		
		if (m_playerCamera == null)
		{
			if (m_cameraDict.Count > 0)
			{
				setActiveCamera(0);
			}
			else
			{
				UnityEngine.Debug.Log("CameraHandler::Awake() No cameras were found in the scene!");
			}
		}
		else
		{
			activatePlayerCamera();
		}
	}
	
	/// <summary>
	/// Helper method called by the Awake() function. It adds a reference in the camera dictionary
	/// based off the camera's index, which was manually typed into the scene.
	/// If that index is taken, the next free index is used.
	/// </summary>
	/// <typeparam name="T">
	/// Camera component type. Used to determine if the object being added is the player camera.
	/// </typeparam>
	/// <param name='c'>
	/// <see cref="Camera"/>
	/// Camera to be added to the camera dictionary.
	/// </param>
	
	private void addCameraOfType<T>(Camera c) where T : GameCamera
	{
		if (c.gameObject.GetComponent<T>() != null)
		{
			// Ensure that index is free
			
			int index = c.gameObject.GetComponent<T>().m_cameraIndex;
			
			while (m_cameraDict.ContainsKey(index))
			{
				index++;
			}
			
			c.name = "Camera " + index;
			m_cameraDict[index] = c;
        }

        if (typeof(T) == typeof(PlayerCamera) && m_playerCamera == null)
        {
            m_playerCamera = c;
        }
	}
	
	/// <summary>
	/// Enables the camera with the matching index passed as a param.
	/// All other cameras are disabled in the process.
	/// </summary>
	/// <param name='a_cameraIndex'>
	/// Camera index.
	/// </param>
	
	public void setActiveCamera(int a_cameraIndex)
	{
		// Check if proper index passed in
		
		if (!m_cameraDict.ContainsKey(a_cameraIndex))
		{
			return;
		}
		
		// Set all cameras in the list disabled
		
		foreach (Camera camToChange in m_cameraDict.Values)
		{
			camToChange.enabled = false;
		}
		
		// Disable the player camera
		
		if (m_playerCamera != null)
		{
			m_playerCamera.enabled = false;
		}
		
		// Enable the specified camera
		
		m_cameraDict[a_cameraIndex].enabled = true;
        m_activeCamera = m_cameraDict[a_cameraIndex];
	}
	
	/// <summary>
	/// Callback when the player enters a new state, or their camera is destroyed.
	/// This makes the player camera the active camera.
	/// </summary>
	
	public void activatePlayerCamera()
	{
		// Set all cameras in the list disabled
		
		foreach (Camera camToChange in m_cameraDict.Values)
		{
			camToChange.enabled = false;
		}
		
		m_playerCamera.enabled = true;
        m_activeCamera = m_playerCamera;
	}

    public Camera getActiveCamera()
    {
        return m_activeCamera;
    }
}
