namespace BelvoTo.InternalBackend
{
    /// <summary>
    /// The selected workspace's application settings, loaded after the workspace is chosen.
    /// </summary>
    public class ApplicationSettings
    {
        public bool? lmsEnabled;
        public string customerName;
    }
}
