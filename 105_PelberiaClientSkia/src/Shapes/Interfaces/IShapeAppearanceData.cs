/*
 * Sets and collects a shape's appearance from a source configuration, and restores it onto a
 * shape.
 */
namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IShapeAppearanceData
{
    void SetAndCollectAppearance(IShape shape, IShapeConfiguration sourceConfig);
    void RestoreAppearance(IWithShapeConfiguration shape);
}
