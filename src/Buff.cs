/// <summary>
/// An effect on an entity, kept by the entity's BuffHandler. It lasts while its condition holds;
/// a buff without a condition lasts until it is removed.
/// </summary>
public abstract class Buff
{
    protected readonly IBuffCondition m_condition;

    /// <summary>
    /// Creates a buff that lasts while the condition holds (null: until removed).
    /// </summary>
    public Buff(IBuffCondition a_condition)
    {
        m_condition = a_condition;
    }

    /// <summary>
    /// Whether the buff is still in effect.
    /// </summary>
    public virtual bool isActive()
    {
        return m_condition == null || m_condition.isActive();
    }

    /// <summary>
    /// Starts the buff's condition over.
    /// </summary>
    public virtual void refresh()
    {
        if (m_condition != null)
            m_condition.refresh();
    }
}
