/// <summary>
/// Two values kept together.
/// </summary>
public class Pair<T1, T2>
{
    /// <summary>
    /// The first value.
    /// </summary>
    public readonly T1 first;

    /// <summary>
    /// The second value.
    /// </summary>
    public readonly T2 second;

    /// <summary>
    /// Creates a pair of the two values.
    /// </summary>
    public Pair(T1 a_first, T2 a_second)
    {
        first = a_first;
        second = a_second;
    }
}
