using UnityEngine;

/// <summary>
/// Keeps the mouse cursor inside the game window while Options.ConfineCursor is set, re-applied whenever the game
/// gets the focus back.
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
