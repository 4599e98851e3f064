/*
 * Holds inspector-set arrays of scene names and level data.
 */
using UnityEngine;

public class ReadSceneNames : MonoBehaviour {
    public string[] m_scenes;
    public LevelData[] m_levelData;
}
