namespace CollectionHelper
{
    /// <summary>
    /// Keeps the namespace CollectionHelper, which files import, in existence; the collection helpers themselves are
    /// the global CollHelper, because most of their callers do not import it.
    /// </summary>
    internal static class CollectionHelperMarker
    {
    }
}
