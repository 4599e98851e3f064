using UnityEngine;

/// <summary>
/// Convenient way to remember what the original prefab name is of the object.
/// </summary>
public class PrefabNameSaver : MonoBehaviour {
    public string m_prefabName;

    /// <summary>
    /// Saves the name of the game object (removing any "(Clone)").
    /// </summary>
    public void Awake() {
        if (m_prefabName == null || m_prefabName == string.Empty) {
            m_prefabName = name;
            if (m_prefabName.EndsWith("(Clone)")) {
                m_prefabName = m_prefabName.Remove(m_prefabName.Length - "(Clone)".Length);
            }
        }
    }
}
