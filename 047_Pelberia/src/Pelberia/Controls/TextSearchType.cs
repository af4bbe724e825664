namespace Pelberia.Controls
{
    /// <summary>
    /// How typed text is matched against an item's text: anywhere in it, only at its start, or
    /// (Mixed) anywhere, with start matches usable first.
    /// </summary>
    public enum TextSearchType
    {
        Contains,
        StartsWith,
        Mixed
    }
}
