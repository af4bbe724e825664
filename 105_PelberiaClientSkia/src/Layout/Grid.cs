/*
 * Lays out children on a grid of row and column definitions. LayoutChildren measures both axes
 * with Measure, keeps the starts and sizes in fields and gives each child the span that CellSpan
 * computes from its Position. GetGridlines reads the same fields when RenderSelf rebuilds the
 * cached gap path, which each layout pass invalidates. Render clips everything to
 * GetRenderClipBounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Skia.Layout.Interfaces;
using SkiaSharp;

namespace Pelberia.Client.Skia.Layout;

/// <summary>
/// Container that places each child in a cell (column, row, spans) of rows and columns sized in
/// points or in star shares of the space the point-sized ones and the spacing leave.
/// </summary>
public class Grid : Container
{
    public enum Unit
    {
        Star,
        Pixel,
        /// <summary>
        /// Absolute is another name for Pixel, so both select point sizing.
        /// </summary>
        Absolute = Pixel
    }

    public sealed class Definition
    {
        /// <summary>
        /// Private, so definitions are made only through Stars and Points.
        /// </summary>
        private Definition(Unit unit, float size, string name)
        {
            Unit = unit;
            Size = size;
            Name = name;
        }

        public Unit Unit { get; }
        public float Size { get; }
        public string Name { get; }

        public static Definition Stars(float stars = 1, string name = null) => new(Unit.Star, stars, name);
        public static Definition Points(float points, string name = null) => new(Unit.Pixel, points, name);
    }

    /// <summary>
    /// Row, column and spans are settable; a change is used when LayoutChildren next runs.
    /// </summary>
    public sealed class Position(View view, int column, int row, int columnSpan, int rowSpan)
    {
        public View View { get; } = view;
        public int Column { get; set; } = column;
        public int Row { get; set; } = row;
        public int ColumnSpan { get; set; } = columnSpan;
        public int RowSpan { get; set; } = rowSpan;
    }

    private readonly List<Position> _positions = new();
    /// <summary>
    /// With one star row and one star column every index clamps to that single cell, so all
    /// children fill the grid until definitions are set.
    /// </summary>
    private Definition[] _rows = [Definition.Stars()];
    private Definition[] _columns = [Definition.Stars()];
    private float _rowSpacing;
    private float _columnSpacing;
    /// <summary>
    /// Filled by Measure in each layout pass and read by GetGridlines, so the drawn gaps follow the
    /// last layout.
    /// </summary>
    private float[] _rowStarts = [], _rowSizes = [], _columnStarts = [], _columnSizes = [];

    protected readonly object SyncLayoutChildren = new();

    public IEnumerable<Definition> RowDefinitions
    {
        get => _rows;
        // Null becomes an empty array; with no definitions CellSpan gives every child zero size at
        // the grid origin.
        set { _rows = value?.ToArray() ?? []; InvalidateLayout(); }
    }

    public IEnumerable<Definition> ColumnDefinitions
    {
        get => _columns;
        set { _columns = value?.ToArray() ?? []; InvalidateLayout(); }
    }

    public float RowSpacing
    {
        get => _rowSpacing;
        set => SetAndInvalidate(ref _rowSpacing, value);
    }

    public float ColumnSpacing
    {
        get => _columnSpacing;
        set => SetAndInvalidate(ref _columnSpacing, value);
    }

    /// <summary>Outer sides drawn with <see cref="LinesBrush"/>; the spacing between cells is filled with it too.</summary>
    public BorderSides Borders { get; set; } = BorderSides.None;

    public IBrush LinesBrush { get; set; }

    public IEnumerable<Position> Positions
    {
        // Returns a copy, so layout and GetColumnForChild can walk it while views are added or
        // removed under the same lock.
        get { lock (_positions) return _positions.ToArray(); }
    }

    public override void AddView(View subview) => AddView(subview, 0, 0);

    /// <summary>The column the child stands in, or null when it is not a child of this grid.</summary>
    public int? GetColumnForChild(View child) => Positions.FirstOrDefault(p => p.View == child)?.Column;

    /// <summary>
    /// Column, row and spans are stored as given; indexes out of range are clamped only at layout
    /// time by CellSpan.
    /// </summary>
    public virtual void AddView(View subview, int column = 0, int row = 0, int columnSpan = 1, int rowSpan = 1)
    {
        lock (_positions)
        {
            _positions.Add(new Position(subview, column, row, columnSpan, rowSpan));
        }
        base.AddView(subview);
    }

    public override void RemoveView(View subview)
    {
        lock (_positions)
        {
            // Removes every position held for the view, so a view added twice leaves no cell
            // behind.
            _positions.RemoveAll(p => p.View == subview);
        }
        base.RemoveView(subview);
    }

    /// <summary>
    /// Point sizes are taken as they are; the rest of the length, less the spacing between
    /// definitions, is shared among the star definitions by their weights (never below zero).
    /// </summary>
    private static void Measure(Definition[] definitions, float length, float spacing, out float[] starts, out float[] sizes)
    {
        starts = new float[definitions.Length];
        sizes = new float[definitions.Length];
        var fixedSize = definitions.Where(d => d.Unit == Unit.Pixel).Sum(d => d.Size);
        var stars = definitions.Where(d => d.Unit == Unit.Star).Sum(d => d.Size);
        // Width 300, columns Points(100), Stars(1), Stars(2), spacing 10: left = 300 - 100 - 2 *
        // 10 = 180, sizes 100, 60, 120, starts 0, 110, 180.
        var left = Math.Max(0, length - fixedSize - spacing * Math.Max(0, definitions.Length - 1));
        var offset = 0f;
        for (var i = 0; i < definitions.Length; i++)
        {
            var d = definitions[i];
            // When there is no star weight, a star definition gets 0 rather than a division by
            // zero.
            sizes[i] = d.Unit == Unit.Pixel ? d.Size : stars > 0 ? left * d.Size / stars : 0;
            starts[i] = offset;
            offset += sizes[i] + spacing;
        }
    }

    private static (float Start, float Size) CellSpan(float[] starts, float[] sizes, int index, int span)
    {
        if (starts.Length == 0)
            return (0, 0);
        // Indexes past the definitions clamp to the last one and a span counts as at least one; in
        // the example above, column 1 spanning 2 starts at 110 and is 180 + 120 - 110 = 190 wide,
        // the gap included.
        var first = Math.Clamp(index, 0, starts.Length - 1);
        var last = Math.Clamp(index + Math.Max(1, span) - 1, first, starts.Length - 1);
        return (starts[first], starts[last] + sizes[last] - starts[first]);
    }

    protected override void LayoutChildren(SKRect available)
    {
        // Held for the whole pass, so the stored starts and sizes are not replaced by another pass
        // while children are placed.
        lock (SyncLayoutChildren)
        {
            Measure(_columns, available.Width, ColumnSpacing, out _columnStarts, out _columnSizes);
            Measure(_rows, available.Height, RowSpacing, out _rowStarts, out _rowSizes);

            foreach (var position in Positions)
            {
                var (x, width) = CellSpan(_columnStarts, _columnSizes, position.Column, position.ColumnSpan);
                var (y, height) = CellSpan(_rowStarts, _rowSizes, position.Row, position.RowSpan);
                // A child's frame is relative to the grid, as in Padding.
                position.View.LayoutIfNeeded(SKRect.Create(x, y, width, height));
            }

            // The gaps depend on the new starts and sizes, so the cached path is dropped and
            // rebuilt at the next RenderSelf.
            InvalidateGridlines();
        }
    }

    /// <summary>Point sizes and the spacing between definitions; a star counts its weight.</summary>
    public SKSize DesiredSize => new(
        _columns.Sum(c => c.Size) + ColumnSpacing * (_columns.Length - 1),
        _rows.Sum(r => r.Size) + RowSpacing * (_rows.Length - 1));

    protected void InvalidateGridlines() => RenderCache.InvalidateItem("gridlinesPath");

    /// <summary>Children and lines are clipped to this area; by default the grid's frame.</summary>
    protected virtual SKRect GetRenderClipBounds() => AbsoluteFrame;

    /// <summary>The path of the gaps between cells, given relative to the grid's frame.</summary>
    protected virtual SKPath? ComposeGridlinesPath(List<SKRect> gridlines)
    {
        var path = new SKPath();
        foreach (var gridline in gridlines)
        {
            // The gap rectangles are relative to the grid, so each one is moved by the grid's
            // absolute location.
            path.AddRect(SKRect.Create(AbsoluteFrame.Location + gridline.Location, gridline.Size));
        }

        return path;
    }

    private List<SKRect> GetGridlines()
    {
        var gridlines = new List<SKRect>();
        var size = LayoutFrame.Size;
        // One gap follows each column except the last, and there are none when the spacing is 0.
        for (var i = 0; i + 1 < _columnStarts.Length && ColumnSpacing > 0; i++)
        {
            gridlines.Add(SKRect.Create(_columnStarts[i] + _columnSizes[i], 0, ColumnSpacing, size.Height));
        }

        for (var i = 0; i + 1 < _rowStarts.Length && RowSpacing > 0; i++)
        {
            gridlines.Add(SKRect.Create(0, _rowStarts[i] + _rowSizes[i], size.Width, RowSpacing));
        }

        return gridlines;
    }

    public override void Render(SKCanvas canvas, SKImageInfo info, RenderLayerType layerType)
    {
        canvas.Save();
        canvas.ClipRect(GetRenderClipBounds());
        try
        {
            base.Render(canvas, info, layerType);
        }
        finally
        {
            // Restore runs in finally, so the clip is removed from the canvas even when rendering
            // throws.
            canvas.Restore();
        }
    }

    protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
    {
        if (LinesBrush == null)
            return;

        // Built once and kept in RenderCache under the key that InvalidateGridlines clears.
        var gridlinesPath = RenderCache.GetOrCreateItem("gridlinesPath", () => ComposeGridlinesPath(GetGridlines()));
        if (gridlinesPath != null)
        {
            LinesBrush.Fill(canvas, gridlinesPath);
        }

        var frame = AbsoluteFrame;
        // Each border is a strip 1 unit wide lying just inside that edge of the frame.
        if (Borders.HasFlag(BorderSides.Left)) LinesBrush.FillRect(canvas, new SKRect(frame.Left, frame.Top, frame.Left + 1, frame.Bottom));
        if (Borders.HasFlag(BorderSides.Right)) LinesBrush.FillRect(canvas, new SKRect(frame.Right - 1, frame.Top, frame.Right, frame.Bottom));
        if (Borders.HasFlag(BorderSides.Top)) LinesBrush.FillRect(canvas, new SKRect(frame.Left, frame.Top, frame.Right, frame.Top + 1));
        if (Borders.HasFlag(BorderSides.Bottom)) LinesBrush.FillRect(canvas, new SKRect(frame.Left, frame.Bottom - 1, frame.Right, frame.Bottom));
    }
}
