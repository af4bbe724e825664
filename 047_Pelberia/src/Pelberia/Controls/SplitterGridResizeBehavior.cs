namespace Pelberia.Controls
{
    /// <summary>
    /// Which columns a DataGridColumnSplitter resizes: only the column before it, or that column
    /// and the one after it (the second giving up what the first gains).
    /// </summary>
    public enum SplitterGridResizeBehavior
    {
        Current,
        PreviousAndCurrent
    }
}
