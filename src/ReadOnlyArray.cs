/// <summary>
/// A view of an array through which its elements can be read but not replaced.
/// </summary>
public class ReadOnlyArray<T>
{
    private readonly T[] m_array;

    /// <summary>
    /// Wraps the given array (not a copy: later changes to it show through).
    /// </summary>
    public ReadOnlyArray(T[] a_array)
    {
        m_array = a_array;
    }

    /// <summary>
    /// Wraps the given array; null for a null array.
    /// </summary>
    public static ReadOnlyArray<T> instantiateOrNull(T[] a_array)
    {
        return a_array == null ? null : new ReadOnlyArray<T>(a_array);
    }

    /// <summary>
    /// The element at the index.
    /// </summary>
    public T this[int a_index]
    {
        get { return m_array[a_index]; }
    }

    /// <summary>
    /// Number of elements.
    /// </summary>
    public int Length
    {
        get { return m_array.Length; }
    }
}
