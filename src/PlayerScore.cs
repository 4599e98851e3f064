using System;

/// <summary>
/// The score statistics of one player in a match. Scores sort best first.
/// </summary>
public class PlayerScore : IComparable<PlayerScore>
{
    /// <summary>
    /// The statistics kept for a player; EnergyCharged, BuildingDamage and BuildingRepaired are floats.
    /// </summary>
    public enum Stat
    {
        Score,
        Kills,
        Deaths,
        Assists,
        Suicides,
        EnergyCharged,
        BuildingDamage,
        BuildingRepaired
    }

    private Player m_player;
    private float[] m_stats = new float[Enum.GetValues(typeof(Stat)).Length];

    /// <summary>
    /// Creates an empty score for a player.
    /// </summary>
    public PlayerScore(Player a_player)
    {
        m_player = a_player;
    }

    /// <summary>
    /// Whether a stat holds a float value rather than an int.
    /// </summary>
    public static bool statIsFloat(Stat a_stat)
    {
        return a_stat == Stat.EnergyCharged || a_stat == Stat.BuildingDamage || a_stat == Stat.BuildingRepaired;
    }

    /// <summary>
    /// The player this score belongs to.
    /// </summary>
    public Player getPlayer()
    {
        return m_player;
    }

    /// <summary>
    /// The value of a stat as a float.
    /// </summary>
    public float getStatFloat(Stat a_stat)
    {
        return m_stats[(int)a_stat];
    }

    /// <summary>
    /// The value of a stat as an int.
    /// </summary>
    public int getStatInt(Stat a_stat)
    {
        return (int)Math.Round(m_stats[(int)a_stat]);
    }

    /// <summary>
    /// Sets an int stat.
    /// </summary>
    public void setStat(Stat a_stat, int a_value)
    {
        m_stats[(int)a_stat] = a_value;
    }

    /// <summary>
    /// Sets a float stat.
    /// </summary>
    public void setStat(Stat a_stat, float a_value)
    {
        m_stats[(int)a_stat] = a_value;
    }

    /// <summary>
    /// Adds to an int stat and returns its new value.
    /// </summary>
    public int addStat(Stat a_stat, int a_number)
    {
        setStat(a_stat, getStatInt(a_stat) + a_number);
        return getStatInt(a_stat);
    }

    /// <summary>
    /// Adds the stats of another score (e.g. of a player who left and rejoined) to this one.
    /// </summary>
    public void addPlayerScoreToThis(PlayerScore a_other)
    {
        for (int i = 0; i < m_stats.Length; i++)
            m_stats[i] += a_other.m_stats[i];
    }

    /// <summary>
    /// Orders scores best first: higher score, then more kills, then fewer deaths.
    /// </summary>
    public int CompareTo(PlayerScore a_other)
    {
        if (a_other == null)
            return -1;
        int result = a_other.getStatInt(Stat.Score).CompareTo(getStatInt(Stat.Score));
        if (result == 0)
            result = a_other.getStatInt(Stat.Kills).CompareTo(getStatInt(Stat.Kills));
        return result != 0 ? result : getStatInt(Stat.Deaths).CompareTo(a_other.getStatInt(Stat.Deaths));
    }

    /// <summary>
    /// Two scores are equal when they belong to the same player.
    /// </summary>
    public override bool Equals(object a_other)
    {
        PlayerScore other = a_other as PlayerScore;
        return other != null && other.m_player == m_player;
    }

    /// <summary>
    /// Hash of the score's player, matching Equals.
    /// </summary>
    public override int GetHashCode()
    {
        return m_player == null ? 0 : m_player.GetHashCode();
    }
}
