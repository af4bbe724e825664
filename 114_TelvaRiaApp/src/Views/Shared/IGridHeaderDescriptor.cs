/*
 * Settable horizontal alignment and optional background brush for a grid header.
 */
using Avalonia.Layout;
using Avalonia.Media;

namespace TelvaRia.App.Views.Shared;

public interface IGridHeaderDescriptor
{
    HorizontalAlignment HorizontalAlignment { get; set; }
    IBrush? Background { get; set; }
}
