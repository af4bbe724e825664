/*
 * Draws the header strip of a matrix: a vertical divider at each column edge and each column title
 * turned 90° so it reads bottom to top, centred on its column. Pointer positions are mapped to a
 * column by walking the columns left to right and subtracting widths. The result drives hover
 * flags on the column view models, tooltips, sort toggling through the two halves of a band at the
 * bottom of a column, selection through the shared SelectionManager, and double-click activation.
 * The hover flags that MouseMove writes are read back by the paint choices when drawing and by
 * MouseDown, so a click on a sort icon depends on an earlier move over it. Horizontal scrolling
 * only moves the absolute frame, and drawing and hit mapping both measure from that frame.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using SkiaSharp;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Client.Skia;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Utilities;

using MathHelpers = Pelberia.Client.Controls.Timeline.MathHelpers;
using static Pelberia.Client.Controls.Timeline.Styles.Style;

namespace Pelberia.Client.Controls.Matrix.Views;

internal class MatrixColumnsView : View, IHScrollable, IHitTestable, IMouseInteractive, IDragInteractive
{

    /// <summary>
    /// Supplies the column list, sort toggling and activation, and subclasses read it directly.
    /// </summary>
    protected MatrixViewModel _dataContext;

    private readonly SelectionManager _selectionManager;

    protected float _hScrollOffset = 0.0f;

    private readonly INativeHost _host;

    /// <summary>
    /// X is the parent's absolute origin plus the scroll offset, in place of the layout frame's own
    /// X, and Y comes from the layout frame; with no parent the origin is (0,0).
    /// </summary>
    protected override SKRect GetAbsoluteFrame()
        => SKRect.Create((Parent?.AbsoluteFrame ?? SKRect.Empty).Location + new SKPoint(_hScrollOffset, LayoutFrame.Location.Y), LayoutFrame.Size);

    public MatrixColumnsView(
        INativeHost host,
        MatrixViewModel dataContext,
        SelectionManager selectionManager)
    {
        _host = host;
        _dataContext = dataContext;
        _selectionManager = selectionManager;
    }

    protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
    {
        RenderHeaders(canvas);
    }

    protected virtual void RenderHeaders(SKCanvas canvas)
    {
        // The grid paint comes from the render cache and is reused, so unlike the per-column
        // paints it is not disposed here.
        var gridLinesPaint = GetGridLinesPaint();
        var offset = AbsoluteFrame.Location;
        // Leading divider on the left edge of the first column; every later divider is drawn on a
        // column's right edge after the offset advances.
        canvas.DrawLine(offset + new SKPoint(0, AbsoluteFrame.Height), offset, gridLinesPaint);
        foreach (var column in _dataContext.Columns)
        {
            // These paints are built fresh for each column from its hover and selection state and
            // are disposed at the end of the iteration.
            using var foregroundPaint = GetForegroundPaint(column);
            using var backgroundPaint = GetBackgroundPaint(column);
            // The cache key is built from the title, the fit bounds and the boldness, so each
            // distinct combination gets its own fitted string.
            string fittingText = RenderCache.GetOrCreateItem(
                $"fittingText-{column.Title}-{column.Width}-{AbsoluteFrame.Height}-{column.IsTitleBold}",
                () => SkiaTextUtils.FitTextToBounds(column.Title, foregroundPaint, SKRect.Create(0, 0, AbsoluteFrame.Height, column.Width), new Thickness(4, 0)));
            // The fit call above passes height by width because the text runs vertically; an empty
            // result skips the title, but the divider below is still drawn.
            if (string.IsNullOrEmpty(fittingText) == false)
            {
                // The baseline starts one padding above the bottom so the rotated text grows
                // upward; the X part set here is replaced two lines below.
                var location = offset + new SKPoint(-Sizing.Content.ColumnTitleTopBottomPadding, AbsoluteFrame.Height - Sizing.Content.ColumnTitleTopBottomPadding);
                SKRect textBounds = new();
                // Measured on the full title, not the fitted string, to get the glyph box relative
                // to the baseline.
                SkiaTextUtils.MeasureTextSafe(foregroundPaint, column.Title, ref textBounds);
                // Though named y, this is a screen X: after a −90° turn the text's vertical axis
                // points right, so subtracting the glyph box midpoint centres the glyphs on the
                // column. Example: offset.X 100, width 40, Top −8, Bottom 2 gives 100 + 20 + 3 =
                // 123.
                float y = offset.X + (column.Width / 2f) - ((textBounds.Bottom + textBounds.Top) / 2);
                location = new(y, location.Y);
                // Rotating about the baseline point and then back by the same angle leaves the
                // canvas unrotated for the next column.
                canvas.RotateDegrees(-90, location.X, location.Y);
                canvas.DrawText(fittingText, location, foregroundPaint);
                canvas.RotateDegrees(90, location.X, location.Y);
            }
            offset += new SKPoint(column.Width, 0);
            canvas.DrawLine(offset + new SKPoint(0, AbsoluteFrame.Height), offset, gridLinesPaint);
        }
    }

    /// <summary>
    /// Cached under one key and reused on every draw; the subclass override stores a stroke variant
    /// under the same key.
    /// </summary>
    protected virtual SKPaint GetGridLinesPaint()
    {
        return RenderCache.GetOrCreateItem("gridLinesPaint", () =>
        {
            return new SKPaint()
            {
                Color = TimelineStyles.GridLinesColor,
                IsAntialias = true
            };
        });
    }

    /// <summary>
    /// Hover takes precedence over selection, and a hovered selected column gets its own colour. A
    /// selected column without hover is dimmed when keyboard focus is outside the host. Returns a
    /// new paint that the caller disposes.
    /// </summary>
    protected SKPaint GetBackgroundPaint(MatrixColumnViewModel column)
    {
        var color = TimelineStyles.ActiveRowPaint;
        if (column.IsMouseOver)
        {
            color = column.IsSelected
                ? TimelineStyles.HoveredSelectedRowPaint
                : TimelineStyles.HoveredRowPaint;
        }
        else if (column.IsSelected)
        {
            color = _host.IsKeyboardFocusWithin
                ? TimelineStyles.SelectedRowPaint
                : TimelineStyles.InactiveSelectedRowPaint;
        }

        return new SKPaint
        {
            Color = color.FillColor,
            IsAntialias = true
        };
    }

    /// <summary>
    /// Same precedence as the background, except that hover ignores selection. The typeface follows
    /// IsTitleBold, which is why the fitted-text cache key includes it.
    /// </summary>
    protected SKPaint GetForegroundPaint(MatrixColumnViewModel column)
    {
        var color = TimelineStyles.ActiveForeground;
        if (column.IsMouseOver)
        {
            color = TimelineStyles.HoveredForeground;
        }
        else if (column.IsSelected)
        {
            color = _host.IsKeyboardFocusWithin
                ? TimelineStyles.SelectedForeground
                : TimelineStyles.InactiveSelectedRowForeground;
        }
        // 10 × 4/3 ≈ 13.33 px.
        return new SKPaint
        {
            TextSize = 10.0f * (4.0f / 3.0f), // 10pt at 96dpi
            Typeface = column.IsTitleBold
                               ? TimelineStyles.MainTypefaceBold
                               : TimelineStyles.MainTypeface,
            Color = color.FillColor,
            IsAntialias = true,
            SubpixelText = true,
        };
    }

    /// <summary>
    /// Returns paints for the ascending (first) and descending (second) sort icons, or null where
    /// an icon is not drawn. While the column is hovered, both icons get a paint, the one under the
    /// pointer is highlighted, and the active sort direction overrides with the selected colour.
    /// Without hover only the active direction gets a paint, so an unsorted, unhovered column gets
    /// (null, null). Non-null paints are new, and the caller disposes them.
    /// </summary>
    protected (SKPaint?, SKPaint?) GetSortingIconPaints(MatrixColumnViewModel column)
    {
        SKPaint? firstPaint;
        SKPaint? secondPaint;
        ColorBrush? firstColor = null;
        ColorBrush? secondColor = null;
        var hoverColor = TimelineStyles.HoveredColumnUnhoveredIconForeground;
        var hoveredHoverColor = TimelineStyles.HoveredColumnHoveredIconForeground;
        var hoveredSelectedHoverColor = TimelineStyles.HoveredColumnSelectedIconForeground;
        var unhoveredSelectedHoverColor = TimelineStyles.UnhoveredColumnSelectedIconForeground;

        if (column.IsMouseOver)
        {
            firstColor = (column.IsMouseOverAscendingOrderIcon) ? hoveredHoverColor : hoverColor;
            secondColor = (column.IsMouseOverDescendingOrderIcon) ? hoveredHoverColor : hoverColor;
            if (column.OrderByValuesDescriptor?.IsAscending == true)
            {
                firstColor = hoveredSelectedHoverColor;
            }
            else if (column.OrderByValuesDescriptor?.IsAscending == false)
            {
                secondColor = hoveredSelectedHoverColor;
            }
        }
        else if (column.OrderByValuesDescriptor?.IsAscending == true)
        {
            firstColor = unhoveredSelectedHoverColor;
        }
        else if (column.OrderByValuesDescriptor?.IsAscending == false)
        {
            secondColor = unhoveredSelectedHoverColor;
        }

        if (firstColor != null)
        {
            firstPaint = new SKPaint
            {
                Color = firstColor.FillColor,
                IsAntialias = true
            };
        }
        else
        {
            firstPaint = null;
        }

        if (secondColor != null)
        {
            secondPaint = new SKPaint
            {
                Color = secondColor.FillColor,
                IsAntialias = true
            };
        }
        else
        {
            secondPaint = null;
        }

        return (firstPaint, secondPaint);
    }

    /// <summary>
    /// Stores the offset as an absolute value, not an increment, and drops the cached frame so the
    /// next AbsoluteFrame read recomputes X.
    /// </summary>
    public void ScrollHorizontallyByOffset(double offset)
    {
        _hScrollOffset = (float)offset;
        ResetAbsoluteFrame();
    }

    public override void MouseMove(MouseEventData eventData)
    {
        // Cleared on every move and set again at the end only when a column is under the pointer;
        // during a drag the hover state is left as it was.
        _host.SetToolTip(this, null);
        if (eventData.IsDragging)
            return;

        var (matrixColumnViewModel, isAscending, isDescending) = GetMouseOverColumn(eventData.Location);
        var previouslyMouseOverViewModel = _dataContext.Columns.FirstOrDefault(x => x.IsMouseOver);

        // Change of mouse over column
        if (matrixColumnViewModel != previouslyMouseOverViewModel)
        {
            // All flags are cleared first so at most one column stays hovered; a null hit leaves
            // none hovered.
            _dataContext.Columns.ForEach(x => x.ResetIsMouseOver());
            matrixColumnViewModel?.SetIsMouseOver(isAscending, isDescending);
            Invalidate();
        }
        // No change of mouse over column, but change of mouse over ascending/descending icon
        else if (matrixColumnViewModel != null)
        {
            // For the same column, redraw only when the pointer has moved between the icon halves
            // or into or out of the icon band.
            if (matrixColumnViewModel.IsMouseOverAscendingOrderIcon != isAscending ||
                matrixColumnViewModel.IsMouseOverDescendingOrderIcon != isDescending)
            {
                matrixColumnViewModel.SetIsMouseOver(isAscending, isDescending);
                Invalidate();
            }
        }

        if (matrixColumnViewModel == null)
            return;

        // The description lines are joined into one multi-line tooltip.
        _host.SetToolTip(this, string.Join(Environment.NewLine, matrixColumnViewModel.MultilineDescription), 400);
    }

    public override void MouseDown(MouseEventData eventData)
    {
        var selectionState = GetHitViewSelectionState(eventData);
        // Reads the icon flags set by the last MouseMove rather than the click point; a click on
        // an icon toggles sorting and skips selection.
        if (selectionState.DataItem is MatrixColumnViewModel viewModel &&
            (viewModel.IsMouseOverAscendingOrderIcon || viewModel.IsMouseOverDescendingOrderIcon))
        {
            _dataContext.ToggleSorting(viewModel, viewModel.IsMouseOverAscendingOrderIcon);
            return;
        }

        // A click outside any column still reaches the selection manager, with a null data item.
        _selectionManager.MouseDown(selectionState);
    }

#pragma warning disable CA1822 // Mark members as static
    protected virtual SelectionState GetHitViewSelectionState(MouseEventData eventData)
    {
        var matrixColumnViewModel = GetMouseOverColumn(eventData.Location).Item1;
#pragma warning restore CA1822 // Mark members as static

        return new SelectionState(this, matrixColumnViewModel, eventData);
    }

    /// <summary>
    /// Subtracts each column's width from the distance to the frame's left edge until the distance
    /// falls inside a column. The right boundary is inclusive, so a point exactly on a divider
    /// belongs to the left column. Points left of the frame or past the last column give null.
    /// </summary>
    public (MatrixColumnViewModel?, bool AscendingIconClicked, bool DescendingIconClicked) GetMouseOverColumn(SKPoint location)
    {
        // Virtual hook: the reclined subclass shifts X back to the bottom edge before the walk.
        var x = GetColumnXLocation(location);

        if (x < AbsoluteFrame.Location.X)
            return (null, false, false);

        // Rounded to whole pixels to match the integer column widths.
        int offsetCenter = Convert.ToInt32(x - AbsoluteFrame.Location.X);
        if (offsetCenter < 0)
            return (null, false, false);

        foreach (var column in _dataContext.Columns)
        {
            if (0 <= offsetCenter && offsetCenter <= column.Width)
            {
                Boolean isAscending = false;
                Boolean isDescending = false;
                // The icon band is Y strictly within 20 px above the frame height. The left half
                // is ascending and the rest descending: with width 40, offsets 0–19 hit ascending
                // and 20–40 hit descending.
                if (GetAbsoluteFrame().Height - 20 < location.Y && location.Y < GetAbsoluteFrame().Height)
                {
                    if (offsetCenter < column.Width / 2)
                    {
                        isAscending = true;
                    }
                    else
                    {
                        isDescending = true;
                    }
                }
                return (column, isAscending, isDescending);
            }
            offsetCenter -= column.Width;
        }
        return (null, false, false);
    }

    protected virtual float GetColumnXLocation(SKPoint location)
    {
        return location.X;
    }

    public override void MouseUp(MouseEventData eventData)
    {
        _selectionManager.MouseUp();
    }

    public override void MouseDoubleClick(MouseEventData eventData)
    {
        // A double-click on empty space leaves ActivatedColumn unchanged.
        var column = GetMouseOverColumn(eventData.Location).Item1;
        if (column != null)
            _dataContext.ActivatedColumn = column;
    }

    public override void MouseLeave(MouseEventData eventData)
    {
        // Clears every hover flag and the tooltip and redraws, so no header stays highlighted
        // after the pointer exits.
        _dataContext.Columns.ForEach(x => x.ResetIsMouseOver());
        _host.SetToolTip(this, null);
        Invalidate();
    }

    public virtual bool HitTest(SKPoint location, out ShapePartHit partHit)
    {
        // Plain rectangle test on the scrolled absolute frame; the reclined subclass replaces it.
        if (AbsoluteFrame.Contains(location))
        {
            partHit = ShapePartHit.Inside;
            return true;
        }
        partHit = ShapePartHit.None;
        return false;
    }

    public bool CanInitiateDrag(DragEventData args)
    {
        // A drag can start only from a selected column; empty space gives false.
        return GetMouseOverColumn(args.Location).Item1?.IsSelected ?? false;
    }

    public void DragEnter(DragEventData args)
    {
    }

    public DropData? DragOver(DragEventData mouseData)
    {
        return null;
    }

    public void Drop(DragEventData mouseData)
    {
    }

    public void DragLeave()
    {
    }
}
