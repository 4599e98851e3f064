using UnityEngine;

/// <summary>
/// Contains some helper functions for the Transform class.
/// </summary>
public class TransformHelper
{
    static TransformHelper instance = null;


    TransformHelper() { }

    /// <summary>
    /// Returns the singleton instance of TransformHelper that will be created if not existing.
    /// </summary>
    /// <returns>the singleton instance of TransformHelper</returns>
    public static TransformHelper getInstance()
    {
        return instance != null ? instance : (instance = new TransformHelper());
    }

    /// <summary>
    /// Returns a transform of a game object in the children of the transform of the calling object.
    /// </summary>
    /// <param name="transform">the transform of the calling object</param>
    /// <param name="name">the name of the game object to search for</param>
    /// <returns>the transform of the game object if found, null otherwise</returns>
    public Transform GetChildByName(Transform transform, string name)
    {
        foreach (Transform child in transform)
        {
            if (child.name == name)
            {
                return child;
            }
        }
        return null;
    }

    public void SetEnabledOfAllSubRenderers(Transform transform, bool enable)
    {
        if (transform.renderer != null)
        {
            transform.renderer.enabled = enable;
        }

        foreach (Transform child in transform)
        {
            SetEnabledOfAllSubRenderers(child, enable);
        }
    }
}
