using SkiaSharp;

namespace Pelberia.Client.Skia.Interfaces;
/// <summary>
/// A base interface GUI controls that support canvas palette theme color.
/// </summary>
public interface ICanvasBaseControl
{
    /// <summary>
    /// Gets or sets the background color of the current view.
    /// </summary>
    /// <remarks>Recommended for use in <see cref="System.Windows.UIElement">wpf elements</see>.</remarks>
    public SKColor BackgroundColor { get; set; }
}
