using UnityEngine;

/// <summary>
/// Buff condition that holds for a number of seconds of game time from its creation or last refresh.
/// </summary>
public class BuffTimer : IBuffCondition
{
    private readonly float m_lifeTime;
    private float m_startTime;

    /// <summary>
    /// Creates a timer that runs for a_lifeTime seconds from now.
    /// </summary>
    public BuffTimer(float a_lifeTime)
    {
        m_lifeTime = a_lifeTime;
        m_startTime = Time.time;
    }

    /// <summary>
    /// Whether the time has not run out yet.
    /// </summary>
    public bool isActive()
    {
        return Time.time < m_startTime + m_lifeTime;
    }

    /// <summary>
    /// Starts the full time again from now.
    /// </summary>
    public void refresh()
    {
        m_startTime = Time.time;
    }
}
