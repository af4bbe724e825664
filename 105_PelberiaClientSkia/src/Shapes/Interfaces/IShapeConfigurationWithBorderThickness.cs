/*
 * Border thickness stored as an unsigned 16-bit integer.
 */
namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IShapeConfigurationWithBorderThickness
{
    ushort BorderThickness { get; set; }
}
