using UnityEngine;

/// <summary>
/// The shader parameters of a level (e.g. its light colours), which the mechs' materials take over. One per level, if any.
/// </summary>
public class LevelShaderData : MonoBehaviour
{
    private static LevelShaderData m_instance;

    /// <summary>
    /// Names of the float parameters.
    /// </summary>
    public string[] m_floatNames = new string[0];
    /// <summary>
    /// Values of the float parameters, by index of m_floatNames.
    /// </summary>
    public float[] m_floatValues = new float[0];
    /// <summary>
    /// Names of the colour parameters.
    /// </summary>
    public string[] m_colorNames = new string[0];
    /// <summary>
    /// Values of the colour parameters, by index of m_colorNames.
    /// </summary>
    public Color[] m_colorValues = new Color[0];

    /// <summary>
    /// Returns the level's shader data, or null if the level has none.
    /// </summary>
    public static LevelShaderData getInstance()
    {
        if (m_instance == null)
        {
            m_instance = FindObjectOfType<LevelShaderData>();
        }
        return m_instance;
    }
}
