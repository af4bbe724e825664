namespace Pelberia.Client.Controls.Tagging.ViewModels;

using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;

using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using SkiaSharp;

using ReactiveUI;

/// <summary>
/// Link properties for the current selection, including clearing the curve point with undo and
/// redo.
/// </summary>
public class LinkPropertyGroupViewModel : PropertyGroupViewModel<ILinkShapeConfiguration>
{
    /// <summary>
    /// All points are in same scale as shape, whole numbers are actually fine, describe same accuracy as shape by other properties
    /// </summary>
    private const string NumberFormat = "n0";

    private readonly IHistoryActionsRecorder _historyActionsRecorder;

    private ObservableAsPropertyHelper<IEnumerable<IShape>> _selectedShapes = null!;

    private ObservableAsPropertyHelper<bool> _isClearCurvePointAvailable = null!;

    public IEnumerable<IShape> SelectedShapes => _selectedShapes.Value;

    public bool IsClearCurvePointAvailable => _isClearCurvePointAvailable.Value;

    public ICommand ClearCurvePointCommand { get; }

    /// <summary>
    /// Clears the curve point on every selected shape and records one history step that covers all
    /// of them.
    /// </summary>
    private void DoClearCurvePointCommand()
    {
        // Takes the old points before clearing, materialised with ToList, so undo restores each
        // shape's own value even if the selection changes later.
        var selectedShapesOldState = SelectedShapes.Select(shape => (shape, shape.LinkConfiguration().CurvePoint))
                                                   .ToList();

        SelectedShapes.ForEach(k => k.LinkConfiguration().CurvePoint = null);
        // Commits the change before the X and Y editors re-read their values, so they show the
        // cleared state.
        OnPropertySet();

        CurvePointX.RefreshValue();
        CurvePointY.RefreshValue();

        // The first delegate restores the captured points (undo). The second clears the same
        // captured shapes again (redo), not the current selection.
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
