using UnityEngine;

/// <summary>
/// A tutorial text that is hidden while tutorials are disabled (F1 toggles them).
/// </summary>
public class TutorialText : MonoBehaviour
{
    private static bool m_disableTutorials;

    /// <summary>
    /// Whether tutorials are hidden; changing it updates every tutorial text.
    /// </summary>
    public static bool DisableTutorials
    {
        get { return m_disableTutorials; }
        set
        {
            if (m_disableTutorials == value)
                return;
            m_disableTutorials = value;
            foreach (TutorialText text in FindObjectsOfType<TutorialText>())
                text.toggleTutorialText();
        }
    }

    /// <summary>
    /// Shows or hides this text according to DisableTutorials.
    /// </summary>
    public virtual void toggleTutorialText()
    {
        if (renderer != null)
            renderer.enabled = !DisableTutorials;
    }
}
