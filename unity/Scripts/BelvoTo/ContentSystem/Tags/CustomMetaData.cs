namespace BelvoTo.ContentSystem.Tags
{
    /// <summary>
    /// What the user gave a file on upload, kept with it by the backend: its title and
    /// description, a link for more information, and the memory it takes once loaded.
    /// </summary>
    public class CustomMetaData
    {
        public string Title;
        public string Description;
        public string InfoUrl;
        public long MemoryUsage;
    }
}
