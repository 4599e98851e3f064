/*
 * Debug panel for tuning the player camera while the game runs. Outside the editor it destroys
 * itself unless the check in Awake passes. A key opens the panel, and OnGUI redraws it every frame
 * with GUILayout, writing edited values straight back to the Camera, its transform and
 * PlayerCamera. References and starting values are cached the first time the panel opens, and
 * those starting values drive the Revert buttons. F7 or the Show GUI toggle calls toggle3dGui,
 * whose Gui3d snapshot is static and shared.
 */
using UnityEngine;

// Debugging components
[RequireComponent(typeof(PlayerCamera))]
public class CameraDebugControls : MonoBehaviour 
{
	public KeyCode openGUIKey;
	public bool GUIOpen = false;
    public static bool Show3DGUI { get; private set; }

	float zDiff;
	float startingZDiff;
	float startingFOV;
	float startingMouseInfluence;
	Camera cam;
	PlayerCamera playerCam;
	Transform trans;

    private static Gui3d[] m_disabledGuis;

    public void Awake()
    {
        if (!Application.isEditor && !"beta20140807-RC5".EndsWith("e"))
        {
            // Destroy is deferred to the end of the frame, so the next line still runs and
            // Show3DGUI is set even when the component is being removed.
            Destroy(this);
        }
        Show3DGUI = true;
    }

	public void Update () 
	{
		if (Input.GetKeyDown(openGUIKey))
		{
			GUIOpen = !GUIOpen;
		}

        if (Input.GetKeyDown(KeyCode.F7))
        {
            Show3DGUI = !Show3DGUI;
            toggle3dGui();
        }
	}

	public void OnGUI()
	{
		if (GUIOpen)
		{
			if (cam == null)
			{
				cam = camera;
				startingFOV = cam.fieldOfView;
			}

			if (playerCam == null)
			{
				playerCam = GetComponent<PlayerCamera>();
				startingZDiff = zDiff = playerCam.staticOffset.z;
				startingMouseInfluence = playerCam.mouseInfluence;
			}

			if (trans == null)
			{
				trans = transform;
			}

			GUILayout.BeginVertical();

			cam.fieldOfView = horizontalField("FOV", cam.fieldOfView, startingFOV);
			zDiff = horizontalField("Camera distance", zDiff, startingZDiff);
            
			// Rotation
			Vector3 eulerAngles = trans.eulerAngles;
			for (int i = 0; i < 3; i++)
			{
				eulerAngles[i] = horizontalField("Rotation axis " + i, eulerAngles[i]);
			}
			trans.eulerAngles = eulerAngles;

			// The offset is rebuilt along the camera's current rotation, so any x or y it held is
			// dropped; with no rotation and zDiff 10 it becomes (0, 0, -10).
			playerCam.staticOffset = trans.rotation * (Vector3.back * zDiff);

			// Misc options

			playerCam.setRotation = horizontalField("Rotate with player", playerCam.setRotation);
			playerCam.mouseInfluence = horizontalField("Mouse influence", playerCam.mouseInfluence, startingMouseInfluence);
            bool show = GUILayout.Toggle(Show3DGUI, "Show GUI");
            if (show != Show3DGUI)
            {
                Show3DGUI = show;
                toggle3dGui();
            }

            GUILayout.EndVertical();
		}
	}

	public int horizontalField(string label, int prevNumber)
	{
		GUILayout.BeginHorizontal();
		GUILayout.Label(label);
		int result;
		// The field shows prevNumber again every frame, so text that fails to parse, such as an
		// empty box or a lone minus sign, is discarded and the old value kept.
		if (!int.TryParse(GUILayout.TextField(prevNumber.ToString()), out result))
		{
			result = prevNumber;
		}
		GUILayout.EndHorizontal();
		return result;
	}

	public int horizontalField(string label, int prevNumber, int revertValue)
	{
		GUILayout.BeginHorizontal();
		GUILayout.Label(label);
		int result;
		if (!int.TryParse(GUILayout.TextField(prevNumber.ToString()), out result))
		{
			result = prevNumber;
		}
		// The Revert button is drawn only while the value differs from revertValue; for floats
		// this comparison is exact.
		if (result != revertValue  && GUILayout.Button("Revert to " + revertValue))
		{
			result = revertValue;
		}
		GUILayout.EndHorizontal();
		return result;
	}

	public float horizontalField(string label, float prevNumber)
	{
		GUILayout.BeginHorizontal();
		GUILayout.Label(label);
		float result;
		if (!float.TryParse(GUILayout.TextField(prevNumber.ToString()), out result))
		{
			result = prevNumber;
		}
		GUILayout.EndHorizontal();
		return result;
	}

	public float horizontalField(string label, float prevNumber, float revertValue)
	{
		GUILayout.BeginHorizontal();
		GUILayout.Label(label);
		float result;
		if (!float.TryParse(GUILayout.TextField(prevNumber.ToString()), out result))
		{
			result = prevNumber;
		}
		if (result != revertValue  && GUILayout.Button("Revert to " + revertValue))
		{
			result = revertValue;
		}
		GUILayout.EndHorizontal();
		return result;
	}

	public bool horizontalField(string label, bool prevBool)
	{
		return GUILayout.Toggle(prevBool, label);
	}

    public static void toggle3dGui()
    {
        ServerData.ShowFragScroller = Show3DGUI;

        if (!Show3DGUI)
        {
            // The snapshot is taken only when hiding, and showing reuses it, so Gui3d objects
            // created while hidden are left untouched.
            m_disabledGuis = FindObjectsOfType<Gui3d>();
        }
        
        // The array is null until the first hide, so showing before then only updates the frag
        // scroller.
        if(m_disabledGuis != null)
        foreach (var gui in m_disabledGuis)
        {
            gui.ElementDisabled = !Show3DGUI;
        }
    }
}
