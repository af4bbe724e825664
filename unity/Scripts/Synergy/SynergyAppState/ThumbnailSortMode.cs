namespace Synergy.SynergyAppState
{
    /// <summary>
    /// How a browser sorts its entries (the scripts' older names are the same values).
    /// </summary>
    public enum ThumbnailSortMode
    {
        Name,
        Date,
        Size,
        HostName,
        Title = Name,
        ByTitle = Name,
        SortAlphabetical = Name,
        LastModified = Date,
        ByDate = Date,
        SortDate = Date,
        FileSize = Size,
        BySize = Size,
        SortHostName = HostName,
    }
}
