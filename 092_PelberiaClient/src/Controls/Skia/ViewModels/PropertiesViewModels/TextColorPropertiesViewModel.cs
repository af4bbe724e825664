/*
 * Edits the text color of selected shapes that have a text configuration. A selected default shape
 * is accepted only when the new shape type is Ellipse or OutlinedRectangle.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;

public class TextColorPropertiesViewModel : PropertyGroupViewModel<IShapeTextConfiguration>
{
    /// <summary>
    /// Feeds the valid-type check in AllShapesMatch, so a selected default shape fails when the new
    /// shape type is any other type.
    /// </summary>
    protected override IEnumerable<ShapeType> ValidNewShapeTypes => [ShapeType.Ellipse, ShapeType.OutlinedRectangle];

    public ConfigPropertyViewModel<SKColor?> TextColor { get; }

    public TextColorPropertiesViewModel(IObservable<IEnumerable<IShape>> selectedShapesObservable, IObservable<ShapeType> newShapeTypeObservable,
        IHistoryActionsRecorder historyActionsRecorder, ISchedulerProvider schedulerProvider)
        : base(selectedShapesObservable, newShapeTypeObservable, historyActionsRecorder, schedulerProvider)
    {
        // The setter ignores null colors, and changes are recorded under a history batch id equal
        // to the property name.
        TextColor = CreatePropertyViewModel(CanEditMultipleShapesProperties, shape => shape.TextConfiguration()?.Color, (shape, color) =>
        {
            if (color.HasValue)
            {
                shape.TextConfiguration()!.Color = color.Value;
            }
        }, description: nameof(TextColor), historyBatchId: nameof(TextColor));
    }
}
