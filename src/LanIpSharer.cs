/*
 * An empty Unity component with no behaviour beyond a parameterless constructor.
 */
using UnityEngine;

public class LanIpSharer : MonoBehaviour {
	public LanIpSharer ()
	{
	}
}
