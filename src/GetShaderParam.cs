using UnityEngine;

/// <summary>
/// Applies a level's shader parameters to a material.
/// </summary>
public class GetShaderParam
{
    /// <summary>
    /// Sets every parameter of a_data on a_material.
    /// </summary>
    public static void setParams(Material a_material, LevelShaderData a_data)
    {
        for (int i = 0; i < a_data.m_floatNames.Length && i < a_data.m_floatValues.Length; i++)
        {
            a_material.SetFloat(a_data.m_floatNames[i], a_data.m_floatValues[i]);
        }
        for (int i = 0; i < a_data.m_colorNames.Length && i < a_data.m_colorValues.Length; i++)
        {
            a_material.SetColor(a_data.m_colorNames[i], a_data.m_colorValues[i]);
        }
    }
}
