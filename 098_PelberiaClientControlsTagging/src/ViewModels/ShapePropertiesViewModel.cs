using DynamicData;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

/// <summary>
/// Panel showing an element's position and size as text.
/// </summary>
public class ShapePropertiesViewModel : PropertyGroupViewModel<ITextBoxConfiguration>
{
    /// <summary>
    /// Standard numeric format with no decimals, for example 1234.6 → "1,235" under an en-US
    /// culture.
    /// </summary>
    private const string NumberFormat = "n0";

    public ConfigPropertyViewModel<string> X { get; }

    public ConfigPropertyViewModel<string> Y { get; }

    public ConfigPropertyViewModel<string> Width { get; }

    public ConfigPropertyViewModel<string> Height { get; }
}
