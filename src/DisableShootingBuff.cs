/// <summary>
/// Stops a player's weapons from shooting while it holds. It raises the player's "shootingDisabled" stat.
/// </summary>
public class DisableShootingBuff : StatBuff
{
    public const string STAT_NAME = "shootingDisabled";

    public DisableShootingBuff(IBuffCondition a_condition) : base(a_condition)
    {
    }

    public override float getIncreasement(string a_name, float a_baseValue, BuffHandler a_buffHandler)
    {
        return a_name == STAT_NAME ? 1.0f : 0.0f;
    }
}
