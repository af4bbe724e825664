/*
 * Edits the fill style of the selected shapes whose configuration supports a fill style, through
 * one property view model and a command that sets its value. Selections are accepted only when
 * every shape's configuration has a fill style.
 */
using System;
using System.Collections.Generic;
using ReactiveUI;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;

public class FillStylePropertiesViewModel : PropertyGroupViewModel<IShapeConfigurationWithFillStyle>
{
    public ConfigPropertyViewModel<FillStyle?> FillStyle { get; }

    public FillStylePropertiesViewModel(IObservable<IEnumerable<IShape>> selectedShapesObservable,
        IObservable<ShapeType> newShapeTypeObservable, IHistoryActionsRecorder historyActionsRecorder, ISchedulerProvider schedulerProvider)
        : base(selectedShapesObservable, newShapeTypeObservable, historyActionsRecorder, schedulerProvider)
    {
        // The getter yields null for a shape with no fill-style configuration. The setter ignores
        // a null value and any shape without such a configuration.
        FillStyle = CreatePropertyViewModel(CanEditMultipleShapesProperties, shape => shape.ShapeConfigurationWithFillStyle()?.FillStyle, (shape, fillStyle) =>
        {
            if (fillStyle.HasValue && shape.ShapeConfigurationWithFillStyle() != null)
            {
                shape.ShapeConfigurationWithFillStyle()!.FillStyle = fillStyle.Value;
            }
        }, description: nameof(FillStyle));
        // The command sets FillStyle.Value, so the change goes through the property view model
        // rather than into the shapes directly.
        SetFillStyleCommand = ReactiveCommand.Create<FillStyle>(fillStyle => FillStyle.Value = fillStyle);
    }

    protected override bool CanEditMultipleShapesProperties(IEnumerable<IShape> shapes, ShapeType newShapeType) =>
        AllShapesMatch(shapes, newShapeType, null);

    public ReactiveCommand<FillStyle, System.Reactive.Unit> SetFillStyleCommand { get; }
}
