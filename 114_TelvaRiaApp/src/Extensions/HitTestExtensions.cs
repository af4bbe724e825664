using System.Collections.Generic;
using System.Linq;
using Avalonia;

namespace TelvaRia.App;

public static class HitTestExtensions
{
    /// <summary>
    /// True when the point (in the coordinates of the children's parent) falls on a visible child,
    /// so an overlay layer takes input only where it shows something.
    /// </summary>
    public static bool HitTestCustom(this IEnumerable<Visual> children, Point point)
    {
        return children.Any(child => child.IsVisible && child.Bounds.Contains(point));
    }
}
