using System;
using UnityEngine;

/// <summary>
/// A level offered in the host menu (ReadSceneNames.m_levelData).
/// </summary>
[Serializable]
public class LevelData
{
    /// <summary>
    /// The scene to load; "dm" starts Deathmatch levels, "os" Orbital Siege levels.
    /// </summary>
    public string m_sceneName;
    /// <summary>
    /// The name on the level's button.
    /// </summary>
    public string m_name;
    /// <summary>
    /// The button's background picture.
    /// </summary>
    public Texture m_background;
    /// <summary>
    /// The button's picture of the level's shape.
    /// </summary>
    public Texture m_shape;
}
