using System;

/// <summary>
/// A stat buff written in Lua. The table's function GetIncreasement(statName, baseValue) returns what the buff adds
/// to a stat; it lasts while its optional IsActive() returns true and its optional Condition (an IBuffCondition,
/// e.g. Buff.newBuffTimer(3)) holds.
/// </summary>
public class LuaBuff : StatBuff
{
    private readonly LuaFunction m_increasementFunc;
    private readonly LuaFunction m_isActiveFunc;

    /// <summary>
    /// Creates the buff from the functions of the Lua table.
    /// </summary>
    public LuaBuff(LuaTable a_table) : base(a_table["Condition"] as IBuffCondition)
    {
        m_increasementFunc = a_table["GetIncreasement"] as LuaFunction;
        m_isActiveFunc = a_table["IsActive"] as LuaFunction;
    }

    /// <summary>
    /// Whether the condition holds and IsActive, if given, returns true.
    /// </summary>
    public override bool isActive()
    {
        if (!base.isActive())
            return false;
        if (m_isActiveFunc == null)
            return true;
        object[] answer = m_isActiveFunc.Call();
        return answer.Length > 0 && answer[0] != null && !false.Equals(answer[0]);
    }

    /// <summary>
    /// What GetIncreasement returns for the stat; 0 if it returns no number.
    /// </summary>
    public override float getIncreasement(string a_name, float a_baseValue, BuffHandler a_buffHandler)
    {
        if (m_increasementFunc == null)
            return 0.0f;
        object[] answer = m_increasementFunc.Call(a_name, a_baseValue);
        return answer.Length > 0 && (answer[0] is double || answer[0] is long) ? Convert.ToSingle(answer[0]) : 0.0f;
    }
}
