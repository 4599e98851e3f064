/*
 * Holds a level's name and description as editable component fields.
 */
using UnityEngine;

public class LevelDetailsSaver : MonoBehaviour {

    public string m_levelName;
    public string m_levelDescription;
}
