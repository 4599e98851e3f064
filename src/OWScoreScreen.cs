/*
 * Fills the score table with one column per TableColumns value. Awake sets the headers, and
 * scoreToRowOfStrings builds each row indexed by the enum's integer values, showing float stats as
 * rounded integers.
 */
using UnityEngine;

public class OWScoreScreen : ScoreScreen {
    public enum TableColumns {
        Name = 0,
        EnergyCharged,
        BuildingDamage,
        BuildingRepaired,
        Kills,
        Assists,
        Deaths,
        Suicide
    }

    /// <summary>
    /// Row length follows the number of TableColumns values, so adding an enum member also needs a
    /// matching header and cell.
    /// </summary>
    private readonly int numberOfColumns = CollHelper.countEnum<TableColumns>();

	/// <summary>
    /// Sets up the base screen and the column headers of the table.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        // Header order must match TableColumns order, since cells are placed by enum value.
        setColumnHeaders(new string[] {"Name", "Energy\nCharged", "Building\nDamage", "Building\nrepaired", "Kills", "Assists", "Deaths", "Suicide"});
    }

    /// <summary>
    /// Converts a player score into a row of strings for the table.
    /// </summary>
    protected override string[] scoreToRowOfStrings(PlayerScore score, int rank) {
        string[] result = new string[numberOfColumns];
        result[(int)TableColumns.Name] = score.getPlayer().name;

        result[(int)TableColumns.EnergyCharged] = statToString(PlayerScore.Stat.EnergyCharged, score);
        result[(int)TableColumns.BuildingDamage] = statToString(PlayerScore.Stat.BuildingDamage, score);
        result[(int)TableColumns.BuildingRepaired] = statToString(PlayerScore.Stat.BuildingRepaired, score);
        result[(int)TableColumns.Kills] = statToString(PlayerScore.Stat.Kills, score);
        result[(int)TableColumns.Assists] = statToString(PlayerScore.Stat.Assists, score);
        result[(int)TableColumns.Deaths] = statToString(PlayerScore.Stat.Deaths, score);
        result[(int)TableColumns.Suicide] = statToString(PlayerScore.Stat.Suicides, score);

        return result;
    }

    private static string statToString(PlayerScore.Stat stat, PlayerScore score) {
        if(PlayerScore.statIsFloat(stat)) {
            // Mathf.RoundToInt sends halves to the even integer, e.g. 12.5 shows as 12 and 13.5 as
            // 14.
            return Mathf.RoundToInt(score.getStatFloat(stat)).ToString();
        }
        else {
            return score.getStatInt(stat).ToString();
        }
    }
}
