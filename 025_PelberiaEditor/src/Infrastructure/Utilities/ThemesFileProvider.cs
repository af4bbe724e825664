/*
 * Points a local file provider at Themes.json in the folder of the executing assembly. The path is
 * computed once, when the provider is constructed.
 */
using System.Reflection;
using Pelberia.Themes;

namespace Pelberia.Editor.Infrastructure.Utilities;

internal class ThemesFileProvider : LocalFileProvider
{
    public ThemesFileProvider() : base(GetFileName())
    {
    }

    private static string GetFileName()
    {
        var assemblyLocation = new FileInfo(Assembly.GetExecutingAssembly().Location);
        return System.IO.Path.Combine(assemblyLocation.Directory!.FullName, "Themes.json");
    }
}
