/*
 * Holds the latest selection in scroll-independent coordinates and the visible drawing area, and
 * maps the selection back to view coordinates for rendering.
 */
using System.Linq;
using ReactiveUI.SourceGenerators;
using SkiaSharp;
using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Skia.Extensions;

namespace Pelberia.Client.Controls.Timeline;

public partial class RectangularSelectionViewModel : ReactiveUI.ReactiveObject
{
    private readonly IScrollContext _scrollContext;

    [Reactive]
    public partial SKRect DrawingArea { get; set; }

    /// <summary>Gets the absolute position and size of the selection.</summary>
    [Reactive]
    public partial SelectionData Selection { get; set; } = new SelectionData(false, SKRect.Empty);

    public RectangularSelectionViewModel(IScrollContext scrollContext)
    {
        _scrollContext = scrollContext;
    }
    /// <summary>
    /// Adds the current scroll offset back onto the stored rectangle, then intersects the result
    /// with DrawingArea to get the part to draw.
    /// </summary>
    public SKRect GetDrawingSelection()
    {
        return Selection.GetSelectionArea(_scrollContext.ToScrollOffset())
            .IntersectBy(DrawingArea);
    }

}
