/*
 * Template-based counterpart of the text header description, with the same alignment and
 * background brush.
 */
using Avalonia.Layout;
using Avalonia.Media;

namespace TelvaRia.App.Views.Shared;

public class GridHeaderTemplateDescriptor : TemplateContent, IGridHeaderDescriptor
{
    public HorizontalAlignment HorizontalAlignment { get; set; }
    public IBrush Background { get; set; }
}
