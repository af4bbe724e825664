using Avalonia.Controls;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Controls;

internal static class ClassesExtensions
{
    /// <summary>
    /// Adds the style classes of this set that the target lacks (pseudo-classes are left out).
    /// </summary>
    public static void CopyClasses(this Classes source, Classes target)
    {
        foreach (var styleClass in source)
        {
            if (!styleClass.StartsWith(':') && !target.Contains(styleClass))
                target.Add(styleClass);
        }
    }
}
