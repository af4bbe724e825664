/*
 * Sizes a view to span its parent Grid's full width and the summed height of the Grid's absolute
 * rows plus row spacing, padded one point above and below.
 */
using Pelberia.Client.Skia.Layout;
using SkiaSharp;
using System.Linq;

namespace Pelberia.Client.Controls.Timeline.Views;

internal abstract class ContentFillViewBase : View
{
    Grid Host => Parent as Grid;

    protected override SKRect GetAbsoluteFrame()
    {
        var hostFrame = Parent?.AbsoluteFrame ?? SKRect.Empty;
        var height = Host.RowDefinitions
            .Where(x => x.Unit == Grid.Unit.Absolute)
            .Sum(x => x.Size) + Host.RowSpacing * (Host.RowDefinitions.Count() - 1);
        return SKRect.Create(hostFrame.Left, hostFrame.Top - 1, hostFrame.Width, height + 2);
    }
}
