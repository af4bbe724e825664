/*
 * Loads the configuration for a theme, looked up by the theme's name.
 */
namespace Pelberia.Themes.Avalonia
{
    public interface IThemeConfigProvider
    {

        ThemeConfig LoadConfig(string themeName);
    }
}
