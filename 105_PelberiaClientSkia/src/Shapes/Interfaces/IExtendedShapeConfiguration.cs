/*
 * Aggregate configuration that inherits the action, text, text box, tagging, border, fill, fill
 * style and image background contracts. Beyond these it adds only a read-only flag for a custom
 * fill color. IShapeFactory.CopyConfiguration takes this type as its source.
 */
namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IExtendedShapeConfiguration : IActionableShapeConfiguration, IShapeActionConfiguration, IElementActionConfiguration,
                                                ITaggableTextBoxConfiguration, ITextBoxConfiguration, IShapeTextConfiguration, IRectangleBaseConfiguration, IShapeConfiguration,
                                                IShapeConfigurationWithBorder, IShapeConfigurationWithBorderThickness, IShapeConfigurationWithFill, IShapeConfigurationWithFillStyle,
                                                IShapeImageBackgroundConfiguration
{
    bool FillIsCustomColor { get; }
}
