/*
 * Visual settings for one event item: fill, border, optional right-side text, a circle's brush and
 * visibility, and text colour. Static brushes are shared among all instances. The text colour
 * defaults to a shared black brush. The selection border is one static black border of size 1.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Client.Skia.Layout.Interfaces;

namespace Pelberia.Client.Controls.Timeline.Styles;

public class EventViewStyle
{
    public static readonly ColorBrush ItemBackground = new ColorBrush(SKColor.Parse("EBEBEB"));
    public static readonly ColorBrush DisabledFill = new ColorBrush(SKColors.Gray);
    private static readonly ColorBrush _defaultEventTextColor = new ColorBrush(SKColors.Black);
    private static readonly BorderStyle _selectionBorder = new BorderStyle
    {
        Brush = new ColorBrush(SKColors.Black), 
        Size = 1
    };

    public IBrush Fill { get; set; }

    public BorderStyle Border { get; set; }

    /// <summary>
    /// Every instance returns the same BorderStyle object, so changing its Brush or Size changes
    /// the selection border of all events.
    /// </summary>
    public BorderStyle SelectionBorder => _selectionBorder;

    public string? EventRightSideText { get; set; }

    public IBrush CircleBrush { get; set; }
        
    public bool IsCircleVisible { get; set; } 

    public IBrush EventTextColor { get; set; } = _defaultEventTextColor;

    /// <summary>
    /// Returns the static ItemBackground brush, shared by all instances.
    /// </summary>
    public IBrush SynergyItemBackground => ItemBackground;
}
