/*
 * Links two button shapes with a LinkShape whose configuration holds the curve point (120, 30). A
 * CurvePointViewModel is then built over a LinkPropertyGroupViewModel that gets the selection and
 * shape type from single-value observables. A stub history keeps the undo action that the clear
 * command records, and the test runs that action to check the restore.
 */
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Pelberia.Client;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;

namespace Pelberia.Tests.Controls;

// The curve point editor's clear button straightens the selected link, and one undo step bends it
// back to the point it had.
public class CurvePointEditorTests
{
    private sealed class History : IHistoryActionsRecorder
    {
        public Action? Undo;
        /// <summary>
        /// Keeps only the latest undo action; the redo and batch id are dropped.
        /// </summary>
        public void Snapshot(Action undo, Action redo, string? batchId = null) => Undo = undo;
        /// <summary>
        /// Transactions do nothing, so each snapshot arrives here directly.
        /// </summary>
        public IDisposable BeginTransaction(string? batchId = null) => Disposable.Empty;
    }

    [Fact]
    public void ClearStraightensTheLinkAndUndoRestoresItsCurvePoint()
    {
        var from = new ButtonShape(new ExtendedShapeConfigurationViewModel(), Guid.NewGuid(), ShapeType.Action, new SKRect(0, 0, 100, 40));
        var to = new ButtonShape(new ExtendedShapeConfigurationViewModel(), Guid.NewGuid(), ShapeType.Action, new SKRect(200, 100, 300, 140));
        // The link reads this same configuration, so the test checks the curve point on it
        // afterwards.
        var configuration = new LinkShapeConfigurationViewModel(from, to) { CurvePoint = new SKPoint(120, 30) };
        var link = new LinkShape<LinkShapeConfigurationViewModel>(configuration, Guid.NewGuid());
        var history = new History();

        var editor = new CurvePointViewModel(new LinkPropertyGroupViewModel(
            Observable.Return<IEnumerable<IShape>>(new IShape[] { link }), Observable.Return(ShapeType.Link), history, new ImmediateSchedulers()));

        // Clearing is offered because the link has a curve point.
        Assert.True(editor.Point.IsClearCurvePointAvailable);
        editor.Point.ClearCurvePointCommand.Execute(null);
        Assert.Null(configuration.CurvePoint);

        // Running the recorded undo puts back the point (120, 30).
        history.Undo!();
        Assert.Equal(new SKPoint(120, 30), configuration.CurvePoint);
    }
}
