using System.Collections.Generic;

/// <summary>
/// The buffs on one entity. Buffs whose condition no longer holds are dropped when the stats are next read.
/// </summary>
public class BuffHandler
{
    private readonly List<Buff> m_buffs = new List<Buff>();

    /// <summary>
    /// Adds a buff (the same buff added twice counts twice).
    /// </summary>
    public void add(Buff a_buff)
    {
        m_buffs.Add(a_buff);
    }

    /// <summary>
    /// Adds the buff, or starts its condition over if the buff is already on.
    /// </summary>
    public void addOrRefresh(Buff a_buff)
    {
        if (m_buffs.Contains(a_buff))
            a_buff.refresh();
        else
            add(a_buff);
    }

    /// <summary>
    /// Removes the buff.
    /// </summary>
    public void remove(Buff a_buff)
    {
        m_buffs.Remove(a_buff);
    }

    /// <summary>
    /// Removes every buff.
    /// </summary>
    public void clearAllBuffs()
    {
        m_buffs.Clear();
    }

    /// <summary>
    /// What the buffs in effect add to the named stat of the given base value.
    /// </summary>
    public float getIncreasement(string a_name, float a_baseValue)
    {
        m_buffs.RemoveAll(buff => !buff.isActive());
        float increasement = 0.0f;
        foreach (Buff buff in m_buffs.ToArray())
        {
            StatBuff statBuff = buff as StatBuff;
            if (statBuff != null)
                increasement += statBuff.getIncreasement(a_name, a_baseValue, this);
        }
        return increasement;
    }
}
