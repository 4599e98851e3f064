/// <summary>
/// Options that hold for the coming round only: set by the option grids (SingleOptionGrid) whose
/// m_saveOptionsOnChange is off, found by property name; never saved, and back to their defaults at each start.
/// </summary>
public static class TemporaryOptions
{
    /// <summary>
    /// Whether the host starts the match by hand.
    /// </summary>
    public static bool ManualGameStart { get; set; }

    /// <summary>
    /// Whether players may change team before the match starts.
    /// </summary>
    public static bool AllowTeamChangeIntro { get; set; }

    /// <summary>
    /// Whether players may change team during the match.
    /// </summary>
    public static bool AllowTeamChangeMatch { get; set; }

    /// <summary>
    /// Sets every temporary option to its default.
    /// </summary>
    public static void loadDefaultOptions()
    {
        ManualGameStart = false;
        AllowTeamChangeIntro = true;
        AllowTeamChangeMatch = true;
    }
}
