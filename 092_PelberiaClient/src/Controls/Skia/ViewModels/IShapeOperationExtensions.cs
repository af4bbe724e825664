/*
 * Small queries over a shape operation: whether it is still running and which shapes it currently
 * selects, returned as an array.
 */
using System;
using System.Linq;
using Pelberia.Client.Skia.Operations;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.Skia.ViewModels;

public static class IShapeOperationExtensions
{
    /// <summary>
    /// A null operation counts as inactive rather than throwing.
    /// </summary>
    public static bool IsActive(this IShapeOperation operation)
    {
        return operation != null && !operation.IsFinished;
    }

    /// <summary>
    /// A multi-select operation's list takes precedence; otherwise the result holds one shape or
    /// none. Unlike IsActive, this throws on a null operation.
    /// </summary>
    public static IShape[] GetSelectedShapes(this IShapeOperation operation)
    {
        if (operation is IMultiSelectShapeOperation multiSelectOperation)
        {
            return multiSelectOperation.SelectedShapes.ToArray<IShape>();
        }
        if (operation.SelectedShape == null)
        {
            return Array.Empty<IShape>();
        }
        return new[] { operation.SelectedShape };
    }
}
