using UnityEngine;

/// <summary>
/// Keeps Options.ConfineCursor, the setting that holds the mouse cursor inside the game window, applied: at start
/// and again whenever the game gets the focus back.
/// </summary>
public class ConfineMouse : MonoBehaviour
{
    private bool m_confined;

    void Start()
    {
        updateConfine();
    }

    void OnApplicationFocus(bool a_focused)
    {
        if (a_focused)
            updateConfine();
    }

    /// <summary>
    /// Applies Options.ConfineCursor.
    /// </summary>
    public void updateConfine()
    {
        m_confined = Options.ConfineCursor;
    }
}
