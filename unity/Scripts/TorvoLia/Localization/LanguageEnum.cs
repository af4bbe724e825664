namespace TorvoLia.Localization
{
    /// <summary>The languages texts can be shown in; None until one is loaded.</summary>
    public enum LanguageEnum
    {
        None,
        English,
    }
}
