using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The named stats of an entity (running speed, gravity mass, ...): base values plus what its active buffs add.
/// </summary>
public class Stats : MonoBehaviour
{
    private Dictionary<string, float> m_baseStats = new Dictionary<string, float>();
    private BuffHandler m_buffs = new BuffHandler();

    /// <summary>
    /// The buffs on the entity.
    /// </summary>
    public BuffHandler Buffs
    {
        get { return m_buffs; }
        set { m_buffs = value ?? new BuffHandler(); }
    }

    /// <summary>
    /// Sets the base value of a stat.
    /// </summary>
    public void setBaseStat(string a_name, float a_value)
    {
        m_baseStats[a_name] = a_value;
    }

    /// <summary>
    /// The value of a stat: its base value (0 if unset) plus what the active buffs add to it.
    /// </summary>
    public float getStat(string a_name)
    {
        float baseValue;
        m_baseStats.TryGetValue(a_name, out baseValue);
        return baseValue + m_buffs.getIncreasement(a_name, baseValue);
    }
}
