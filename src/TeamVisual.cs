using UnityEngine;

/// <summary>
/// A part of a mech shown only on teammates of the local player (a team marker).
/// </summary>
public class TeamVisual : MonoBehaviour
{
    /// <summary>
    /// Shows the part if its player is a teammate of the local player, hides it otherwise.
    /// </summary>
    public void enableRenderer(bool a_isTeammate)
    {
        if (renderer != null)
        {
            renderer.enabled = a_isTeammate;
        }
    }
}
