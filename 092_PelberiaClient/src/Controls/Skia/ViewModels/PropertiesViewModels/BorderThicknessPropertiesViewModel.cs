/*
 * Exposes the border thickness of the selected shapes as a single nullable ushort property. It
 * reads the value through each shape's border-thickness configuration and writes back only
 * non-null values, with editability decided by AllShapesMatch.
 */
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;

public class BorderThicknessPropertiesViewModel : PropertyGroupViewModel<IShapeConfigurationWithBorderThickness>
{
    public ConfigPropertyViewModel<ushort?> BorderThickness { get; }

    protected override bool CanEditMultipleShapesProperties(IEnumerable<IShape> shapes, ShapeType newShapeType)
    {
        return AllShapesMatch(shapes, newShapeType);
    }

    public BorderThicknessPropertiesViewModel(IObservable<IEnumerable<IShape>> selectedShapesObservable, IObservable<ShapeType> newShapeTypeObservable, IHistoryActionsRecorder historyActionsRecorder, ISchedulerProvider schedulerProvider) 
        : base(selectedShapesObservable, newShapeTypeObservable, historyActionsRecorder, schedulerProvider)
    {
        BorderThickness = CreatePropertyViewModel(
            canEdit: CanEditMultipleShapesProperties,
            getValueFromShape: shape => shape.ShapeConfigurationWithBorderThickness()?.BorderThickness,
            setValueInShape: (shape, thickness) =>
            {
                // A null thickness leaves the shape untouched; the null-forgiving access relies on
                // the shape having a border-thickness configuration when the setter is called.
                if (thickness is not null)
                {
                    shape.ShapeConfigurationWithBorderThickness()!.BorderThickness = thickness.Value;
                }
            },
            null,
            null,
            null,
            null,
            null,
            true,
            nameof(BorderThickness),
            null);
    }
}
