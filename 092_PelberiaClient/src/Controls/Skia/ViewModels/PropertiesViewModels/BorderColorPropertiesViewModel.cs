/*
 * Exposes the border colour and border transparency of the selected shapes as two editable
 * properties, each built through the base class's CreatePropertyViewModel. Each property reads its
 * value through the shape's border configuration and writes back only non-null values. Whether
 * either can be edited is decided by AllShapesMatch against the selected shapes and the new shape
 * type. Both pass the same final argument, "BorderWithTransparency".
 */
using SkiaSharp;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;

public class BorderColorPropertiesViewModel : PropertyGroupViewModel<IShapeConfigurationWithBorder>
{
    public ConfigPropertyViewModel<SKColor?> BorderColor { get; }

    public ConfigPropertyViewModel<float?> BorderColorTransparency { get; }

    protected override bool CanEditMultipleShapesProperties(IEnumerable<IShape> shapes, ShapeType newShapeType)
    {
        return AllShapesMatch(shapes, newShapeType);
    }
    
    public BorderColorPropertiesViewModel(IObservable<IEnumerable<IShape>> selectedShapesObservable, IObservable<ShapeType> newShapeTypeObservable, IHistoryActionsRecorder historyActionsRecorder, ISchedulerProvider schedulerProvider)
        : base(selectedShapesObservable, newShapeTypeObservable, historyActionsRecorder, schedulerProvider)
    {
        BorderColor = CreatePropertyViewModel(
            canEdit: CanEditMultipleShapesProperties,
            getValueFromShape: shape => shape.ShapeConfigurationWithBorder()?.BorderColor,
            setValueInShape: (shape, color) =>
            {
                // A null colour is ignored, so the shape keeps its current colour; the
                // null-forgiving access assumes the shape carries a border configuration whenever
                // this setter runs.
                if (color is not null)
                {
                    shape.ShapeConfigurationWithBorder()!.BorderColor = color.Value;
                }
            },
            null,
            null,
            null,
            null,
            null,
            true,
            nameof(BorderColor),
            "BorderWithTransparency");

        BorderColorTransparency = CreatePropertyViewModel(
            canEdit: CanEditMultipleShapesProperties,
            getValueFromShape: shape => shape.ShapeConfigurationWithBorder()?.BorderColorTransparency,
            setValueInShape: (shape, transparency) =>
            {
                // The transparency setter follows the same rule: a null value is skipped and the
                // existing value kept.
                if (transparency is not null)
                {
                    shape.ShapeConfigurationWithBorder()!.BorderColorTransparency = transparency.Value;
                }
            },
            null,
            null,
            null,
            null,
            null,
            true,
            nameof(BorderColorTransparency),
            "BorderWithTransparency");
    }
}
