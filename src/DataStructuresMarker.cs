namespace DataStructures
{
    /// <summary>
    /// Keeps the namespace DataStructures, which files import, in existence; the data structures themselves
    /// (Pair, ReadOnlyArray, EdgeCollection) are global, because most of their callers do not import it.
    /// </summary>
    internal static class DataStructuresMarker
    {
    }
}
