using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers for arrays and other collections, called as static methods or as extension methods.
/// </summary>
public static class CollHelper
{
    /// <summary>
    /// Creates a new array holding the converted element of each element of the given array.
    /// </summary>
    public static R[] convert<T, R>(this T[] a_array, Func<T, R> a_converter)
    {
        R[] result = new R[a_array.Length];
        for (int i = 0; i < a_array.Length; i++)
            result[i] = a_converter(a_array[i]);
        return result;
    }

    /// <summary>
    /// Converts the elements of a sequence one by one, as they are enumerated.
    /// </summary>
    public static IEnumerable<TOut> convertEnumerable<TIn, TOut>(this IEnumerable<TIn> a_sequence, Func<TIn, TOut> a_converter)
    {
        foreach (TIn item in a_sequence)
            yield return a_converter(item);
    }

    /// <summary>
    /// Creates an array of the given length with every element set to the given value.
    /// </summary>
    public static T[] createArray<T>(int a_length, T a_value)
    {
        T[] result = new T[a_length];
        for (int i = 0; i < a_length; i++)
            result[i] = a_value;
        return result;
    }

    /// <summary>
    /// Resizes the array; the GameObjects of the components that drop out of it are destroyed.
    /// </summary>
    public static void resizeAndDestroyGameObjects<T>(ref T[] a_array, int a_size) where T : Component
    {
        for (int i = a_size; a_array != null && i < a_array.Length; i++)
            if (a_array[i] != null)
                UnityEngine.Object.Destroy(a_array[i].gameObject);
        Array.Resize(ref a_array, a_size);
    }

    /// <summary>
    /// Returns the array resized; the GameObjects of the components that drop out of it are destroyed.
    /// </summary>
    public static T[] resizeAndDestroyGameObjects<T>(T[] a_array, int a_size) where T : Component
    {
        resizeAndDestroyGameObjects(ref a_array, a_size);
        return a_array;
    }

    /// <summary>
    /// Number of values an enum type declares.
    /// </summary>
    public static int countEnum<TEnum>()
    {
        return Enum.GetValues(typeof(TEnum)).Length;
    }

    /// <summary>
    /// Removes the element at the index, shrinking the array by one, and returns the removed element.
    /// </summary>
    public static T removeAndResize<T>(ref T[] a_array, int a_index)
    {
        T removed = a_array[a_index];
        Array.Copy(a_array, a_index + 1, a_array, a_index, a_array.Length - a_index - 1);
        Array.Resize(ref a_array, a_array.Length - 1);
        return removed;
    }

    /// <summary>
    /// New array of the elements that satisfy the condition, in order.
    /// </summary>
    public static T[] whereArray<T>(this T[] a_array, Func<T, bool> a_condition)
    {
        return Array.FindAll(a_array, x => a_condition(x));
    }

    /// <summary>
    /// The key/value pairs of a Lua table, converted to the given types.
    /// </summary>
    public static IEnumerable<KeyValuePair<K, V>> pairs<K, V>(LuaTable a_table)
    {
        foreach (object key in a_table.Keys)
            yield return new KeyValuePair<K, V>(convertValue<K>(key), convertValue<V>(a_table[key]));
    }

    private static T convertValue<T>(object a_value)
    {
        return a_value is T || a_value == null ? (T)a_value : (T)Convert.ChangeType(a_value, typeof(T));
    }

    /// <summary>
    /// Index of the first element that satisfies the condition, -1 if none does.
    /// </summary>
    public static int getIndexOfFirst<T>(this T[] a_array, Func<T, bool> a_condition)
    {
        return Array.FindIndex(a_array, x => a_condition(x));
    }

    /// <summary>
    /// A random element of the array; the default value for a null or empty array.
    /// </summary>
    public static T randomElement<T>(this T[] a_array)
    {
        return a_array == null || a_array.Length == 0 ? default(T) : a_array[UnityEngine.Random.Range(0, a_array.Length)];
    }

    /// <summary>
    /// The element for which the given function returns the smallest value.
    /// </summary>
    public static T getMin<T>(this IEnumerable<T> a_sequence, Func<T, float> a_value)
    {
        float min;
        return getMin(a_sequence, a_value, out min);
    }

    /// <summary>
    /// The element for which the given function returns the smallest key; the key is given out.
    /// </summary>
    public static T getMin<T, K>(this IEnumerable<T> a_sequence, Func<T, K> a_key, out K a_minKey) where K : IComparable<K>
    {
        T result = default(T);
        a_minKey = default(K);
        bool found = false;
        foreach (T item in a_sequence)
        {
            K key = a_key(item);
            if (!found || key.CompareTo(a_minKey) < 0)
            {
                result = item;
                a_minKey = key;
                found = true;
            }
        }
        if (!found)
            throw new InvalidOperationException("The sequence is empty");
        return result;
    }

    /// <summary>
    /// Whether the array is null or has no elements.
    /// </summary>
    public static bool isNullOrEmpty<T>(this T[] a_array)
    {
        return a_array == null || a_array.Length == 0;
    }

    /// <summary>
    /// Swaps two elements of the array.
    /// </summary>
    public static void swap<T>(this T[] a_array, int a_first, int a_second)
    {
        T first = a_array[a_first];
        a_array[a_first] = a_array[a_second];
        a_array[a_second] = first;
    }

    /// <summary>
    /// Sets every element equal to the given value to the default value; returns how many were set.
    /// </summary>
    public static int setAllToDefault<T>(this T[] a_array, T a_value)
    {
        int count = 0;
        for (int i = 0; i < a_array.Length; i++)
        {
            if (EqualityComparer<T>.Default.Equals(a_array[i], a_value))
            {
                a_array[i] = default(T);
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Whether the array holds the given value.
    /// </summary>
    public static bool Contains<T>(this T[] a_array, T a_value)
    {
        return Array.IndexOf(a_array, a_value) >= 0;
    }
}
