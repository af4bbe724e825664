/*
 * Configuration that holds a fill style from the layout namespace.
 */
using Pelberia.Client.Skia.Layout;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IShapeConfigurationWithFillStyle
{
    FillStyle FillStyle { get; set; }
}
