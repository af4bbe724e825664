namespace BelvoTo.InternalBackend.Analytics
{
    /// <summary>
    /// A content browser's settings as the user's backend settings keep them between sessions.
    /// </summary>
    public class ContentBrowserSetting
    {
        public int ContentTypeAsInt;
        public string SearchString;
        public int SortMode;
        public bool SortSmallestFirst;
    }
}
