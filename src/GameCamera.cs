/*
 * Holds only a public camera index for other code to read.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour
{
    public int m_cameraIndex;
}
