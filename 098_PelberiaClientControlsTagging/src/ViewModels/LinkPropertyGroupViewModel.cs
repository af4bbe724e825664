/*
 * Exposes the curve-point settings of the selected link shapes to a property panel. The selection
 * stream feeds two derived properties: the current shapes, and whether any of them has a curve
 * point. That second property in turn enables the clear command. Each coordinate is edited as text
 * through a property view model that reads and writes one axis of the point. Clearing records a
 * history entry whose two delegates put the old points back or clear them again, and each of them
 * refreshes both coordinate fields.
 */
namespace Pelberia.Client.Controls.Tagging.ViewModels;

using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;

using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Pelberia.Client.Skia.Primitives;
using System.Linq;
using System.Windows.Input;

using SkiaSharp;

using ReactiveUI;

public class LinkPropertyGroupViewModel : PropertyGroupViewModel<ILinkShapeConfiguration>
{
    /// <summary>
    /// All points are in same scale as shape, whole numbers are actually fine, describe same accuracy as shape by other properties
    /// </summary>
    private const string NumberFormat = "n0";

    private readonly IHistoryActionsRecorder _historyActionsRecorder;

    /// <summary>
    /// Starts as an empty sequence, so SelectedShapes is not null before the first selection
    /// arrives.
    /// </summary>
    private ObservableAsPropertyHelper<IEnumerable<IShape>> _selectedShapes = null!;

    /// <summary>
    /// Has no initial value, so it reads false until the selection stream emits. It is true when at
    /// least one selected shape carries a curve point.
    /// </summary>
    private ObservableAsPropertyHelper<bool> _isClearCurvePointAvailable = null!;

    public IEnumerable<IShape> SelectedShapes => _selectedShapes.Value;

    public bool IsClearCurvePointAvailable => _isClearCurvePointAvailable.Value;

    public ICommand ClearCurvePointCommand { get; }

    public LinkPropertyGroupViewModel(IObservable<IEnumerable<IShape>> selectedShapesObservable,
        IObservable<ShapeType> newShapeTypeObservable, IHistoryActionsRecorder historyActionsRecorder,
        ISchedulerProvider schedulerProvider)
        : base(selectedShapesObservable, newShapeTypeObservable, historyActionsRecorder, schedulerProvider)
    {
        _historyActionsRecorder = historyActionsRecorder;
        _selectedShapes = selectedShapesObservable
            .ToProperty(this, x => x.SelectedShapes, Enumerable.Empty<IShape>())
            .DisposeWith(Disposables);
        _isClearCurvePointAvailable = selectedShapesObservable
            .Select(shapes => shapes.Any(shape => shape.LinkConfiguration()?.CurvePoint != null))
            .ToProperty(this, x => x.IsClearCurvePointAvailable)
            .DisposeWith(Disposables);
        // The command is enabled only while IsClearCurvePointAvailable is true.
        ClearCurvePointCommand = ReactiveCommand.Create(DoClearCurvePointCommand,
            this.WhenAnyValue(x => x.IsClearCurvePointAvailable));

        // Each setter replaces one axis and keeps the other: setting X to 40 on the point (10, 20)
        // yields (40, 20).
        CurvePointX = CreateCurvePointProperty(point => point.X, (point, x) => new SKPoint(x, point.Y), nameof(CurvePointX));
        CurvePointY = CreateCurvePointProperty(point => point.Y, (point, y) => new SKPoint(point.X, y), nameof(CurvePointY));
    }

    /// <summary>
    /// One coordinate of the curve point as text; empty for a straight link, whose coordinate
    /// cannot be typed in.
    /// </summary>
    private ConfigPropertyViewModel<string> CreateCurvePointProperty(Func<SKPoint, float> getCoordinate,
        Func<SKPoint, float, SKPoint> setCoordinate, string name) =>
        CreatePropertyViewModel<string>(CanEditMultipleShapesProperties,
            shape => shape.LinkConfiguration()?.CurvePoint is { } point ? getCoordinate(point).ToString(NumberFormat) : string.Empty,
            (shape, text) =>
            {
                // Shapes without a curve point are skipped, so typing cannot turn a straight link
                // into a curved one, and text that does not parse as a number is ignored. Values
                // are shown with the n0 format, so 1234.6 becomes 1,235 in an English culture.
                // NumberStyles.Number accepts that group separator when the text is parsed back.
                if (shape.LinkConfiguration() is not { CurvePoint: { } point } configuration ||
                    !float.TryParse(text, System.Globalization.NumberStyles.Number, null, out var value))
                    return;
                configuration.CurvePoint = setCoordinate(point, value);
            },
            configPropertyChangedName: nameof(ILinkShapeConfiguration.CurvePoint), description: name);

    private void DoClearCurvePointCommand()
    {
        // ToList takes the snapshot now. A lazy query would only be read after the next line has
        // set every point to null, and the values to restore would be lost.
        var selectedShapesOldState = SelectedShapes.Select(shape => (shape, shape.LinkConfiguration().CurvePoint))
                                                   .ToList();

        SelectedShapes.ForEach(k => k.LinkConfiguration().CurvePoint = null);
        OnPropertySet();

        // The coordinate fields are refreshed here so they show empty text after the clear.
        CurvePointX.RefreshValue();
        CurvePointY.RefreshValue();

        // The first delegate restores each captured shape's own point, and the second clears the
        // captured shapes again. Both work on the captured list rather than on whatever is
        // selected later.
        _historyActionsRecorder.Snapshot(() =>
                                         {
                                             selectedShapesOldState.ForEach(shapeState => shapeState.shape.LinkConfiguration().CurvePoint = shapeState.CurvePoint);
                                             OnPropertySet();

                                             CurvePointX.RefreshValue();
                                             CurvePointY.RefreshValue();
                                         },
                                         () =>
                                         {
                                             selectedShapesOldState.ForEach(shapeState => shapeState.shape.LinkConfiguration().CurvePoint = null);
                                             OnPropertySet();
                                             CurvePointX.RefreshValue();
                                             CurvePointY.RefreshValue();
                                         });
    }

    public ConfigPropertyViewModel<string> CurvePointX { get; }

    public ConfigPropertyViewModel<string> CurvePointY { get; }
}
