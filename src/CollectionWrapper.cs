/*
 * Lets Lua callers walk any .NET IEnumerable with a Lua callback through one lazily created
 * instance. Null arguments and script errors are logged rather than thrown.
 */
using System.Collections;
using LuaInterface;
using UnityEngine;

public class CollectionWrapper
{
    #region private variables
    private static CollectionWrapper instance;
    #endregion
    #region public variables
    private CollectionWrapper()
    {

    }

    public static CollectionWrapper getInstance()
    {
        // The ??= pattern creates the instance on the first call and returns the cached one
        // afterwards.
        return instance ?? (instance = new CollectionWrapper());
    }
    /**
     * Iterates over every element in "collection" and for every element calls
     * lf with the current element as the argument.
     */
    public void forEach(IEnumerable collection, LuaFunction lf)
    {
        if (collection == null)
        {
            Debug.Log("Bad argument #1: expected IEnumerable, got null");
            return;
        }

        if (lf == null)
        {
            Debug.Log("Bad argument #2: expected function, got null");
            return;
        }

        foreach (object item in collection)
        {
            try
            {
                // A LuaException from one element is printed and the loop moves on, so one failing
                // callback does not stop the remaining elements.
                lf.Call(item);
            }
            catch (LuaException e)
            {
                LuaVM.printLuaError("CollectionWrapper::forEach()", e, true);
            }
        }
    }
    #endregion
}
