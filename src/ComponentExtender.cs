using UnityEngine;

/// <summary>
/// Extension methods for finding components on GameObjects and their parents.
/// </summary>
public static class ComponentExtender
{
    /// <summary>
    /// The component of the given type on the component's GameObject; added first if there is none.
    /// </summary>
    public static T GetOrAddComponent<T>(this Component a_component) where T : Component
    {
        return a_component.gameObject.GetOrAddComponent<T>();
    }

    /// <summary>
    /// The component of the given type on the GameObject; added first if there is none.
    /// </summary>
    public static T GetOrAddComponent<T>(this GameObject a_gameObject) where T : Component
    {
        T component = a_gameObject.GetComponent<T>();
        return component != null ? component : a_gameObject.AddComponent<T>();
    }

    /// <summary>
    /// The component of the given type on the component's own GameObject or else on its nearest ancestor; null if none has it.
    /// </summary>
    public static T GetComponentFromParent<T>(this Component a_component) where T : Component
    {
        for (Transform current = a_component.transform; current != null; current = current.parent)
        {
            T found = current.GetComponent<T>();
            if (found != null)
                return found;
        }
        return null;
    }
}
