namespace TorvoLia.Localization
{
    /// <summary>The localisation module's shared parts: the manager the translation elements read, and the log.</summary>
    public static class Core
    {
        public static ILocalizationManager LocalizationManager { get; set; }

        public static ILog Log { get; set; }
    }

    public interface ILocalizationManager
    {
        string GetLocalizedText(string key);
    }
}
