/*
 * Factory that Lua code reaches through one lazily created instance, used to build buff timers and
 * constant, relative or Lua-table-driven buffs. Amounts arrive from Lua as double and are narrowed
 * to float before the buff is built.
 */
using LuaInterface;
using UnityEngine;

public class BuffWrapper
{
    #region Private Variables
    static BuffWrapper instance;
    #endregion
    #region public Methods

    private BuffWrapper()
    {
      instance = this;
    }

    public static BuffWrapper getInstance()
    {
        // The constructor stores itself in instance, so only the first call allocates and later
        // calls get that same object back.
        return instance == null ? new BuffWrapper() : instance;
    }

    /**
     * Creates a new buff timer with the given lifetime.
     */
    public BuffTimer newBuffTimer(float lifeTime)
    {
        return new BuffTimer(lifeTime);
    }

    public ConstantBuff newConstantBuff(string statName, double amount, IBuffCondition bc)
    {
        return new ConstantBuff(statName, (float)amount, bc);
    }

    public RelativeBuff newRelativeBuff(string statName, double amount, IBuffCondition bc)
    {
        return new RelativeBuff(statName, (float)amount, bc);
    }

    /**
     * Creates a new LuaBuff that uses the given Lua table to create its buff functions.
     */
    public LuaBuff newLuaBuff(LuaTable table)
    {
        return new LuaBuff(table);
    }

    #endregion

    #region private Methods

    private static bool luaAnswerToBool(object[] luaObjects)
    {
        // Length is tested first so index 0 is never read on an empty array; only no result, a
        // null first value or boolean false gives false, so 0 or a string counts as true.
        return !(luaObjects.Length < 1
                        || (luaObjects[0] is bool && !(bool)luaObjects[0])
                        || luaObjects[0] == null);
    }
    #endregion
}
