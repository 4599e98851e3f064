/// <summary>
/// Stops a player's weapons from shooting while it holds. It raises the player's "shootingDisabled" stat.
/// </summary>
public class DisableShootingBuff : StatBuff
{
    /// <summary>
    /// Name of the stat the buff raises.
    /// </summary>
    public const string STAT_NAME = "shootingDisabled";

    /// <summary>
    /// A buff that lasts while a_condition holds (null: until removed).
    /// </summary>
    public DisableShootingBuff(IBuffCondition a_condition) : base(a_condition)
    {
    }

    /// <summary>
    /// Raises the "shootingDisabled" stat by 1, other stats not at all.
    /// </summary>
    public override float getIncreasement(string a_name, float a_baseValue, BuffHandler a_buffHandler)
    {
        return a_name == STAT_NAME ? 1.0f : 0.0f;
    }
}
