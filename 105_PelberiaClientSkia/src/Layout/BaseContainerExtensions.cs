/*
 * Extension helpers that query a container's children by type and hit-test them. A direct hit is
 * preferred over one that only lands in a child's inflated hit area.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using SkiaSharp;

namespace Pelberia.Client.Skia.Layout;

public static class BaseContainerExtensions
{
    public static IEnumerable<T> GetChildren<T>(this BaseContainer container)
    {
        return container.Children.OfType<T>();
    }

    public static T? HitTestChildFirstOrDefault<T>(this BaseContainer container, SKPoint location, out ShapePartHit partHit) where T : IHitTestable
    {
        partHit = ShapePartHit.None;
        T? inflatedMatch = default;
        var inflatedFound = false;

        foreach (var child in container.GetChildren<T>())
        {
            // Each call overwrites partHit. A direct hit returns at once, while an inflated-area
            // hit is remembered and the search goes on.
            if (child.HitTest(location, out partHit))
            {
                if (partHit != ShapePartHit.InflatedHitArea)
                {
                    return child;
                }

                inflatedMatch ??= child;
                inflatedFound = true;
            }
        }

        if (inflatedFound)
        {
            // Restores the inflated result, since later children that missed may have overwritten
            // partHit.
            partHit = ShapePartHit.InflatedHitArea;
        }

        return inflatedMatch;
    }
}
