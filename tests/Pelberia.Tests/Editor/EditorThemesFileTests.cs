/*
 * Checks that the Themes.json shipped with the editor can be read, and that the config provider
 * built on it returns the first listed theme when asked for it by name.
 */
using Pelberia.Editor.Infrastructure;
using Pelberia.Themes;

namespace Pelberia.Tests.Editor;

public class EditorThemesFileTests
{
    [Fact]
    public void The_shipped_themes_file_gives_the_config_of_the_theme_the_themes_view_model_starts_with()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        // Walks up from the test's output folder until it reaches the folder that holds
        // apps/Editor/Themes.json.
        while (!File.Exists(Path.Combine(dir!.FullName, "apps", "Editor", "Themes.json")))
        {
            dir = dir.Parent;
        }
        var themes = new LocalFileProvider(Path.Combine(dir.FullName, "apps", "Editor", "Themes.json"));

        var first = themes.LoadAll().First();

        Assert.Equal(first.Name, new ThemesFileConfigProvider(themes).LoadConfig(first.Name).Name);
    }
}
