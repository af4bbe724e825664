/*
 * Builds four fill-related properties for the selected shapes. The fill colour and its
 * transparency are editable and are written back to each shape's fill configuration, while
 * FillIsCustomColor and FillOriginalColor are only read from the shapes. Setting the fill colour
 * raises a change notification for FillIsCustomColor so that views read it again.
 * FillOriginalColor is derived from the shape factory's default fill colour for each shape, looked
 * up through TryGetFillDefaultColor.
 */
using ReactiveUI;
using SkiaSharp;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;

public class FillPropertiesViewModel : PropertyGroupViewModel<IShapeConfigurationWithFill>
{
    /// <summary>
    /// Used only by TryGetFillDefaultColor to look up default fill colours by shape type.
    /// </summary>
    private readonly IShapeFactory _shapeFactory;

    public ConfigPropertyViewModel<SKColor?> Fill { get; }

    public ConfigPropertyViewModel<float?> FillTransparency { get; }

    public ConfigPropertyViewModel<bool> FillIsCustomColor { get; }

    public ConfigPropertyViewModel<SKColor?> FillOriginalColor { get; }

    protected override bool CanEditMultipleShapesProperties(IEnumerable<IShape> shapes, ShapeType newShapeType)
    {
        return AllShapesMatch(shapes, newShapeType);
    }

    public FillPropertiesViewModel(
        IObservable<IEnumerable<IShape>> selectedShapesObservable,
        IObservable<ShapeType> newShapeTypeObservable,
        IHistoryActionsRecorder historyActionsRecorder,
        ISchedulerProvider schedulerProvider,
        IShapeFactory shapeFactory)
        : base(selectedShapesObservable, newShapeTypeObservable, historyActionsRecorder, schedulerProvider)
    {
        _shapeFactory = shapeFactory;

        Fill = CreatePropertyViewModel(
            canEdit: CanEditMultipleShapesProperties,
            getValueFromShape: shape => shape.ShapeConfigurationWithFill()?.Fill,
            setValueInShape: (shape, color) =>
            {
                if (color is not null)
                {
                    shape.ShapeConfigurationWithFill()!.Fill = color.Value;
                    // FillIsCustomColor has a no-op setter and is read from the shape, so this
                    // notification is what prompts bindings to query it again after the fill
                    // changes.
                    this.RaisePropertyChanged(nameof(FillIsCustomColor));

                }
            },
            null,
            null,
            null,
            null,
            null,
            true,
            nameof(Fill),
            "FillWithTransparency");

        FillTransparency = CreatePropertyViewModel(
            canEdit: CanEditMultipleShapesProperties,
            getValueFromShape: shape => shape.ShapeConfigurationWithFill()?.FillTransparency,
            setValueInShape: (shape, transparency) =>
            {
                // A null transparency is skipped and the shape's existing value is kept.
                if (transparency is not null)
                {
                    shape.ShapeConfigurationWithFill()!.FillTransparency = transparency.Value;
                }
            },
            null,
            null,
            null,
            null,
            null,
            true,
            nameof(FillTransparency),
            "FillWithTransparency");

        FillIsCustomColor = CreatePropertyViewModel(
            canEdit: (shapes, _) => shapes.All(shape => shape.Configuration is IExtendedShapeConfiguration),
            getValueFromShape: shape => shape.ExtendedConfiguration()?.FillIsCustomColor ?? false,
            setValueInShape: (shape, isCustom) => { },
            null,
            null,
            false,
            null,
            null,
            false,
            nameof(FillIsCustomColor),
            null);

        FillOriginalColor = CreatePropertyViewModel(
            canEdit: CanEditMultipleShapesProperties,
            getValueFromShape: shape =>
                {
                    SKColor? fillDefaultColor = TryGetFillDefaultColor(shape);
                    // Returns null when there is no default, or when the default is black, white
                    // or a predefined variant colour, so only an unusual default is reported; for
                    // example, a button whose factory default is white yields null.
                    if (fillDefaultColor is null
                        || fillDefaultColor == SKColors.Black
                        || fillDefaultColor == SKColors.White
                        || VariantsViewModel.IsPredefinedColor(fillDefaultColor.Value))
                    {
                        return null;
                    }

                    return fillDefaultColor;
                },
            setValueInShape: (shape, isCustom) => { },
            null,
            null,
            null,
            null,
            null,
            false,
            nameof(FillOriginalColor),
            null);
    }
    
    /// <summary>
    /// Buttons use their own ShapeType, shell shapes always use ShapeType.Shell, and any other
    /// shape has no default fill colour.
    /// </summary>
    private SKColor? TryGetFillDefaultColor(IShape shape) =>
        shape switch
        {
            ButtonShape buttonShape => _shapeFactory.GetDefaultFillColor(buttonShape.ShapeType),
            ShellShape _ => _shapeFactory.GetDefaultFillColor(ShapeType.Shell),
            _ => null,
        };
}
