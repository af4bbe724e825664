namespace Pelberia.Themes.Avalonia
{
    /// <summary>
    /// The settings of one theme, as an IThemeConfigProvider loads them by theme name.
    /// </summary>
    public class ThemeConfig
    {
        public string Name { get; set; } = string.Empty;
    }
}
