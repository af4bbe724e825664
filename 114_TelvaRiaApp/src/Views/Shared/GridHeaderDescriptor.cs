/*
 * Describes a grid header as text content, with a horizontal alignment and a background brush.
 */
using Avalonia.Layout;
using Avalonia.Media;

namespace TelvaRia.App.Views.Shared;

public class GridHeaderDescriptor : TextContent, IGridHeaderDescriptor
{
    public HorizontalAlignment HorizontalAlignment { get; set; }
    public IBrush Background { get; set; }
}
