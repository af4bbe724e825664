/*
 * Text box configuration that gathers text, rectangle, border, fill and fill style settings, with
 * read-only flags for whether text and stroke can be edited.
 */
namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface ITextBoxConfiguration : IShapeTextConfiguration, IRectangleBaseConfiguration, IShapeConfigurationWithBorder, IShapeConfigurationWithBorderThickness, IShapeConfigurationWithFill, IShapeConfigurationWithFillStyle
{
    bool IsTextEditable { get; }
    bool IsStrokeEditable { get; }
}
