using UnityEngine;

/// <summary>
/// On the root of a mech model: points the player at the parts it needs.
/// </summary>
public class GraphicalChildComponents : MonoBehaviour
{
    /// <summary>
    /// The body renderer whose material gets the level's shader parameters.
    /// </summary>
    public Renderer m_shaderRenderer;
}
