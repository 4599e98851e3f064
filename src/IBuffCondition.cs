/// <summary>
/// Decides how long a buff lasts.
/// </summary>
public interface IBuffCondition
{
    /// <summary>
    /// Whether the buffs under this condition are still in effect.
    /// </summary>
    bool isActive();

    /// <summary>
    /// Starts the condition over, as when its buff is given again.
    /// </summary>
    void refresh();
}
