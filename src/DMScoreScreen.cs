using System;

/// <summary>
/// The score screen of Deathmatch: one row per player with kills, deaths, assists, suicides and score.
/// </summary>
public class DMScoreScreen : ScoreScreen {
    /// <summary>
    /// The table's columns, in order; their names are the column headers.
    /// </summary>
    public enum TableColumns {
        Name = 0,
        Kills,
        Deaths,
        Assists,
        Suicides,
        Score
    }

    private static readonly PlayerScore.Stat[] COLUMN_STATS = {
        PlayerScore.Stat.Kills, PlayerScore.Stat.Deaths, PlayerScore.Stat.Assists, PlayerScore.Stat.Suicides, PlayerScore.Stat.Score
    };

    /// <summary>
    /// Sets up the base screen and the column headers of the table.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        setColumnHeaders(Enum.GetNames(typeof(TableColumns)));
    }

    /// <summary>
    /// Converts a player score into a row of strings for the table.
    /// </summary>
    protected override string[] scoreToRowOfStrings(PlayerScore score, int rank) {
        string[] result = new string[COLUMN_STATS.Length + 1];
        result[(int)TableColumns.Name] = score.getPlayer().name;
        for(int i = 0; i < COLUMN_STATS.Length; i++) {
            result[i + 1] = score.getStatInt(COLUMN_STATS[i]).ToString();
        }
        return result;
    }
}
