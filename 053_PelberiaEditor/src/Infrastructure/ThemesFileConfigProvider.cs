using System.Linq;
using Pelberia.Themes;
using Pelberia.Themes.Avalonia;

namespace Pelberia.Editor.Infrastructure;

/// <summary>
/// The theme settings by theme name, from the themes the theme provider reads (Themes.json beside
/// the program).
/// </summary>
public class ThemesFileConfigProvider : IThemeConfigProvider
{
    private readonly IThemeProvider _themeProvider;

    public ThemesFileConfigProvider(IThemeProvider themeProvider)
    {
        _themeProvider = themeProvider;
    }

    public ThemeConfig LoadConfig(string themeName)
    {
        var theme = _themeProvider.LoadAll().First(t => t.Name == themeName);
        return new ThemeConfig { Name = theme.Name };
    }
}
