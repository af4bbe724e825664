/*
 * Paints the current rectangular selection as an outlined, filled box, and redraws whenever the
 * selection changes. Both paints are created once and disposed with the view.
 */
using System.Reactive.Disposables;
using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Skia.Layout;
using SkiaSharp;
using System;
using ReactiveUI;

namespace Pelberia.Client.Controls.Timeline.Views;

internal class RectangularSelectionView : View
{
    readonly RectangularSelectionViewModel _rectangularSelection;
    readonly SKPaint _selectionStrokePaint;
    readonly SKPaint _selectionFillPaint;

    public RectangularSelectionView(RectangularSelectionViewModel rectangularSelection, SKColor strokeColor, SKColor fillColor)
    {
        _rectangularSelection = rectangularSelection;

        _selectionStrokePaint = new SKPaint
        {
            Color = strokeColor,
            Style = SKPaintStyle.Stroke
        }.DisposeWith(Disposables);

        _selectionFillPaint = new SKPaint
        {
            Color = fillColor,
            Style = SKPaintStyle.Fill
        }.DisposeWith(Disposables);

        // Reacts to replacement of the Selection value; the rectangle itself comes from
        // GetDrawingSelection at render time.
        _rectangularSelection.WhenAnyValue(x => x.Selection)
            .Subscribe(_ => Invalidate())
            .DisposeWith(Disposables);
    }

    protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
    {
        // An inactive selection draws nothing; the same rectangle is stroked first and then
        // filled.
        if (_rectangularSelection.Selection.IsActive)
        {
            var selection = _rectangularSelection.GetDrawingSelection();
            canvas.DrawRect(selection, _selectionStrokePaint);
            canvas.DrawRect(selection, _selectionFillPaint);
        }
    }
}
