// Stand-in for QuestPDF's layout elements (QuestPDF is not served here): a small engine that
// measures and draws the elements the fluent calls build, on a SkiaSharp canvas.
using System;
using System.Collections.Generic;
using System.Linq;
using QuestPDF.Infrastructure;
using QuestPDF.Elements.Table;
using SkiaSharp;

namespace QuestPDF.Elements
{
    internal sealed class LayoutContext
    {
        public TextStyle Style = TextStyle.Default.FontSize(12);
        public int PageNumber;
        public int TotalPages;

        public LayoutContext With(TextStyle style) => new LayoutContext { Style = style, PageNumber = PageNumber, TotalPages = TotalPages };

        private static readonly Dictionary<(string, bool), SKTypeface> Typefaces = new();

        public static SKFont Font(TextStyle style)
        {
            var key = (style.Family ?? "", style.IsBold ?? false);
            SKTypeface typeface;
            lock (Typefaces)
            {
                if (!Typefaces.TryGetValue(key, out typeface))
                {
                    typeface = SKTypeface.FromFamilyName(style.Family, key.Item2 ? SKFontStyle.Bold : SKFontStyle.Normal) ?? SKTypeface.Default;
                    Typefaces[key] = typeface;
                }
            }
            return new SKFont(typeface, style.Size ?? 12);
        }

        public static SKColor Color(string value, SKColor fallback) =>
            value != null && SKColor.TryParse(value, out var color) ? color : fallback;
    }

    /// <summary>One node of the layout: it tells the height it needs at a width, and draws itself in a rectangle.</summary>
    public abstract class Element
    {
        internal abstract float Measure(float width, LayoutContext context);

        /// <summary>The width the content takes when nothing narrows it.</summary>
        internal virtual float NaturalWidth(LayoutContext context) => float.PositiveInfinity;

        internal abstract void Draw(SKCanvas canvas, SKRect rect, LayoutContext context);
    }

    public class Container : Element, IContainer
    {
        public Element Child { get; set; }
        internal override float Measure(float width, LayoutContext context) => Child?.Measure(width, context) ?? 0;
        internal override float NaturalWidth(LayoutContext context) => Child?.NaturalWidth(context) ?? 0;
        internal override void Draw(SKCanvas canvas, SKRect rect, LayoutContext context) => Child?.Draw(canvas, rect, context);
    }

    internal sealed class Padding : Container
    {
        public float Left, Top, Right, Bottom;
        internal override float Measure(float width, LayoutContext context) => base.Measure(Math.Max(0, width - Left - Right), context) + Top + Bottom;
        internal override float NaturalWidth(LayoutContext context) => base.NaturalWidth(context) + Left + Right;
        internal override void Draw(SKCanvas canvas, SKRect rect, LayoutContext context) =>
            base.Draw(canvas, new SKRect(rect.Left + Left, rect.Top + Top, Math.Max(rect.Left + Left, rect.Right - Right), Math.Max(rect.Top + Top, rect.Bottom - Bottom)), context);
    }

    internal sealed class Border : Container
    {
        public float Left, Top, Right, Bottom;
        public string Color = "#000000";

        internal override void Draw(SKCanvas canvas, SKRect rect, LayoutContext context)
        {
            base.Draw(canvas, rect, context);
            using var paint = new SKPaint { Color = LayoutContext.Color(Color, SKColors.Black), Style = SKPaintStyle.Fill };
            if (Left > 0) canvas.DrawRect(new SKRect(rect.Left - Left / 2, rect.Top, rect.Left + Left / 2, rect.Bottom), paint);
            if (Right > 0) canvas.DrawRect(new SKRect(rect.Right - Right / 2, rect.Top, rect.Right + Right / 2, rect.Bottom), paint);
            if (Top > 0) canvas.DrawRect(new SKRect(rect.Left, rect.Top - Top / 2, rect.Right, rect.Top + Top / 2), paint);
            if (Bottom > 0) canvas.DrawRect(new SKRect(rect.Left, rect.Bottom - Bottom / 2, rect.Right, rect.Bottom + Bottom / 2), paint);
        }
    }

    internal sealed class Background : Container
    {
        public string Color;

        internal override void Draw(SKCanvas canvas, SKRect rect, LayoutContext context)
        {
            using var paint = new SKPaint { Color = LayoutContext.Color(Color, SKColors.Transparent) };
            canvas.DrawRect(rect, paint);
            base.Draw(canvas, rect, context);
        }
    }

    internal sealed class Alignment : Container
    {
        public HorizontalAlignment? Horizontal;
        public bool? Middle, Bottom;

        internal override float Measure(float width, LayoutContext context) => base.Measure(Math.Min(width, base.NaturalWidth(context)), context);

        internal override void Draw(SKCanvas canvas, SKRect rect, LayoutContext context)
        {
            var width = Math.Min(rect.Width, base.NaturalWidth(context));
            var height = Math.Min(rect.Height, base.Measure(width, context));
            var left = Horizontal switch
            {
                HorizontalAlignment.Center => rect.Left + (rect.Width - width) / 2,
                HorizontalAlignment.Right => rect.Right - width,
                HorizontalAlignment.Left => rect.Left,
                _ => rect.Left,
            };
            if (Horizontal == null) width = rect.Width;
            var top = Bottom == true ? rect.Bottom - height : Middle == true ? rect.Top + (rect.Height - height) / 2 : rect.Top;
            base.Draw(canvas, new SKRect(left, top, left + width, top + height), context);
        }
    }

    internal sealed class Constrained : Container
    {
        public float? Width, MaxHeight;

        internal override float Measure(float width, LayoutContext context)
        {
            var height = base.Measure(Width ?? width, context);
            return MaxHeight.HasValue ? Math.Min(height, MaxHeight.Value) : height;
        }

        internal override float NaturalWidth(LayoutContext context) => Width ?? base.NaturalWidth(context);

        internal override void Draw(SKCanvas canvas, SKRect rect, LayoutContext context)
        {
            canvas.Save();
            if (Width.HasValue) rect = new SKRect(rect.Left, rect.Top, rect.Left + Math.Min(Width.Value, rect.Width), rect.Bottom);
            if (MaxHeight.HasValue) rect = new SKRect(rect.Left, rect.Top, rect.Right, rect.Top + Math.Min(MaxHeight.Value, rect.Height));
            canvas.ClipRect(rect);
            base.Draw(canvas, rect, context);
            canvas.Restore();
        }
    }

    /// <summary>A quarter turn to the left: the content's length becomes the element's height.</summary>
    internal sealed class RotateLeft : Container
    {
        private float Length(LayoutContext context)
        {
            var natural = base.NaturalWidth(context);
            // Content with no natural width gets a fixed length of 100 points here, whatever space
            // is offered; QuestPDF instead lays the turned content out along the available height.
            return float.IsInfinity(natural) ? 100 : natural;
        }

        internal override float Measure(float width, LayoutContext context) => Length(context);
        internal override float NaturalWidth(LayoutContext context) => base.Measure(Length(context), context);

        internal override void Draw(SKCanvas canvas, SKRect rect, LayoutContext context)
        {
            canvas.Save();
            canvas.Translate(rect.Left, rect.Bottom);
            canvas.RotateDegrees(-90);
            base.Draw(canvas, new SKRect(0, 0, rect.Height, rect.Width), context);
            canvas.Restore();
        }
    }

    /// <summary>Turns or moves the drawing only; the layout keeps the unturned size.</summary>
    internal sealed class Transform : Container
    {
        public float Degrees, OffsetX, OffsetY;

        internal override void Draw(SKCanvas canvas, SKRect rect, LayoutContext context)
        {
            canvas.Save();
            canvas.Translate(rect.Left + OffsetX, rect.Top + OffsetY);
            canvas.RotateDegrees(Degrees);
            base.Draw(canvas, new SKRect(0, 0, rect.Width, rect.Height), context);
            canvas.Restore();
        }
    }

    internal sealed class StyleScope : Container
    {
        public Func<TextStyle, TextStyle> Style;
        private LayoutContext Scoped(LayoutContext context) => context.With(Style(TextStyle.Default).Over(context.Style));
        internal override float Measure(float width, LayoutContext context) => base.Measure(width, Scoped(context));
        internal override float NaturalWidth(LayoutContext context) => base.NaturalWidth(Scoped(context));
        internal override void Draw(SKCanvas canvas, SKRect rect, LayoutContext context) => base.Draw(canvas, rect, Scoped(context));
    }

    internal enum SpanKind { Text, PageNumber, TotalPages }

    internal sealed class Span
    {
        public SpanKind Kind;
        public string Text;
        public TextStyle Style = TextStyle.Default;
    }

    internal sealed class TextBlock : Element
    {
        public readonly List<Span> Spans = new();

        private List<List<(string word, SKFont font, SKColor color, float width)>> Lines(float width, LayoutContext context)
        {
            var lines = new List<List<(string, SKFont, SKColor, float)>> { new() };
            var x = 0f;
            foreach (var span in Spans)
            {
                var style = span.Style.Over(context.Style);
                var font = LayoutContext.Font(style);
                var color = LayoutContext.Color(style.ColorValue, SKColors.Black);
                var text = span.Kind switch
                {
                    SpanKind.PageNumber => context.PageNumber.ToString(),
                    SpanKind.TotalPages => context.TotalPages.ToString(),
                    _ => span.Text ?? "",
                };
                var paragraphs = text.Replace("\r\n", "\n").Split('\n');
                for (var p = 0; p < paragraphs.Length; p++)
                {
                    if (p > 0) { lines.Add(new()); x = 0; }
                    foreach (var word in System.Text.RegularExpressions.Regex.Split(paragraphs[p], @"(?<= )"))
                    {
                        if (word.Length == 0) continue;
                        var w = font.MeasureText(word);
                        if (x > 0 && x + w > width + 0.01f && word.Trim().Length > 0) { lines.Add(new()); x = 0; }
                        lines[^1].Add((word, font, color, w));
                        x += w;
                    }
                }
            }
            return lines;
        }

        private static float LineHeight(List<(string word, SKFont font, SKColor color, float width)> line, LayoutContext context) =>
            (line.Count > 0 ? line.Max(w => w.font.Size) : context.Style.Size ?? 12) * 1.2f;

        internal override float Measure(float width, LayoutContext context) => Lines(width, context).Sum(l => LineHeight(l, context));

        internal override float NaturalWidth(LayoutContext context) => Lines(float.PositiveInfinity, context).Max(l => l.Sum(w => w.width));

        internal override void Draw(SKCanvas canvas, SKRect rect, LayoutContext context)
        {
            var y = rect.Top;
            foreach (var line in Lines(rect.Width, context))
            {
                var height = LineHeight(line, context);
                var x = rect.Left;
                foreach (var (word, font, color, width) in line)
                {
                    using var paint = new SKPaint { Color = color, IsAntialias = true };
                    canvas.DrawText(word, x, y + height * 0.8f, SKTextAlign.Left, font, paint);
                    x += width;
                }
                y += height;
            }
        }
    }

    internal sealed class Picture : Element
    {
        public SKBitmap Bitmap;
        public ImageScaling Scaling;

        /// <summary>
        /// The height comes from the bitmap's own width when the space is wider, and Scaling is not
        /// looked at; QuestPDF's default FitWidth scales the image up to the full available width.
        /// </summary>
        internal override float Measure(float width, LayoutContext context) =>
            Bitmap == null || Bitmap.Width == 0 ? 0 : Math.Min(width, Bitmap.Width) * Bitmap.Height / Bitmap.Width;

        internal override float NaturalWidth(LayoutContext context) => Bitmap?.Width ?? 0;

        internal override void Draw(SKCanvas canvas, SKRect rect, LayoutContext context)
        {
            if (Bitmap == null || Bitmap.Width == 0 || Bitmap.Height == 0) return;
            var target = rect;
            if (Scaling != ImageScaling.Resize)
            {
                var scale = Scaling switch
                {
                    ImageScaling.FitWidth => rect.Width / Bitmap.Width,
                    ImageScaling.FitHeight => rect.Height / Bitmap.Height,
                    _ => Math.Min(rect.Width / Bitmap.Width, rect.Height / Bitmap.Height),
                };
                target = SKRect.Create(rect.Left, rect.Top, Bitmap.Width * scale, Bitmap.Height * scale);
            }
            canvas.DrawBitmap(Bitmap, target);
        }
    }

    internal sealed class CanvasElement : Element
    {
        public Fluent.DrawOnCanvas Handler;
        /// <summary>
        /// The height is always three quarters of the width here; QuestPDF's canvas takes all the
        /// space it is given.
        /// </summary>
        internal override float Measure(float width, LayoutContext context) => width * 0.75f;
        internal override void Draw(SKCanvas canvas, SKRect rect, LayoutContext context)
        {
            canvas.Save();
            canvas.Translate(rect.Left, rect.Top);
            canvas.ClipRect(new SKRect(0, 0, rect.Width, rect.Height));
            Handler(canvas, new Size(rect.Width, rect.Height));
            canvas.Restore();
        }
    }

    internal sealed class RowElement : Element
    {
        public readonly List<(float? constant, float relative, Container item)> Items = new();
        public float Spacing;

        private float[] Widths(float width)
        {
            var fixedSum = Items.Sum(i => i.constant ?? 0) + Spacing * Math.Max(0, Items.Count - 1);
            var relativeSum = Items.Where(i => i.constant == null).Sum(i => i.relative);
            return Items.Select(i => i.constant ?? (relativeSum > 0 ? Math.Max(0, width - fixedSum) * i.relative / relativeSum : 0)).ToArray();
        }

        internal override float Measure(float width, LayoutContext context)
        {
            var widths = Widths(width);
            return Items.Count == 0 ? 0 : Items.Select((i, n) => i.item.Measure(widths[n], context)).Max();
        }

        internal override void Draw(SKCanvas canvas, SKRect rect, LayoutContext context)
        {
            var widths = Widths(rect.Width);
            var x = rect.Left;
            for (var n = 0; n < Items.Count; n++)
            {
                Items[n].item.Draw(canvas, new SKRect(x, rect.Top, x + widths[n], rect.Bottom), context);
                x += widths[n] + Spacing;
            }
        }
    }

    internal sealed class ColumnElement : Element
    {
        public readonly List<Container> Items = new();
        public float Spacing;

        internal override float Measure(float width, LayoutContext context) =>
            Items.Sum(i => i.Measure(width, context)) + Spacing * Math.Max(0, Items.Count - 1);

        /// <summary>
        /// Every item is drawn in this one pass, with no page break; QuestPDF moves items that do
        /// not fit onto the next page.
        /// </summary>
        internal override void Draw(SKCanvas canvas, SKRect rect, LayoutContext context)
        {
            var y = rect.Top;
            foreach (var item in Items)
            {
                var height = item.Measure(rect.Width, context);
                item.Draw(canvas, new SKRect(rect.Left, y, rect.Right, y + height), context);
                y += height + Spacing;
            }
        }
    }

    public class TableCell : Container, ITableCellContainer
    {
        internal uint? RowIndex, ColumnIndex;
        internal uint Span = 1;
        internal int PlacedRow, PlacedColumn;
    }


    internal sealed class TableElement : Element
    {
        public readonly List<(float? constant, float relative)> Columns = new();
        public readonly List<TableCell> HeaderCells = new(), BodyCells = new(), FooterCells = new();

        private float[] Widths(float width)
        {
            var fixedSum = Columns.Sum(c => c.constant ?? 0);
            var relativeSum = Columns.Where(c => c.constant == null).Sum(c => c.relative);
            return Columns.Select(c => c.constant ?? (relativeSum > 0 ? Math.Max(0, width - fixedSum) * c.relative / relativeSum : 0)).ToArray();
        }

        /// <summary>Gives each cell its row and column: its own when set (1-based; 0 reads as 1), else the next free place.</summary>
        private int Place(List<TableCell> cells)
        {
            var taken = new HashSet<(int, int)>();
            int row = 1, column = 1, lastRow = 0;
            var columns = Math.Max(1, Columns.Count);
            foreach (var cell in cells)
            {
                if (cell.RowIndex.HasValue || cell.ColumnIndex.HasValue)
                {
                    cell.PlacedRow = (int)Math.Max(1, cell.RowIndex ?? (uint)row);
                    cell.PlacedColumn = (int)Math.Max(1, cell.ColumnIndex ?? 1);
                }
                else
                {
                    while (taken.Contains((row, column))) { if (++column > columns) { column = 1; row++; } }
                    cell.PlacedRow = row;
                    cell.PlacedColumn = column;
                }
                for (var s = 0; s < cell.Span; s++) taken.Add((cell.PlacedRow, cell.PlacedColumn + s));
                row = cell.PlacedRow;
                column = cell.PlacedColumn;
                lastRow = Math.Max(lastRow, cell.PlacedRow);
            }
            return lastRow;
        }

        private float CellWidth(float[] widths, TableCell cell) =>
            widths.Skip(cell.PlacedColumn - 1).Take((int)cell.Span).Sum();

        private float CellLeft(float[] widths, TableCell cell) => widths.Take(cell.PlacedColumn - 1).Sum();

        /// <summary>The rows of one section (header, body or footer), each with its height.</summary>
        internal List<(float height, List<TableCell> cells)> Rows(List<TableCell> cells, float width, LayoutContext context)
        {
            var widths = Widths(width);
            var count = Place(cells);
            var rows = new List<(float, List<TableCell>)>();
            for (var r = 1; r <= count; r++)
            {
                var inRow = cells.Where(c => c.PlacedRow == r).ToList();
                rows.Add((inRow.Count == 0 ? 0 : inRow.Max(c => c.Measure(CellWidth(widths, c), context)), inRow));
            }
            return rows;
        }

        internal void DrawRow(SKCanvas canvas, float left, float top, float width, (float height, List<TableCell> cells) row, LayoutContext context)
        {
            var widths = Widths(width);
            foreach (var cell in row.cells)
            {
                var x = left + CellLeft(widths, cell);
                cell.Draw(canvas, new SKRect(x, top, x + CellWidth(widths, cell), top + row.height), context);
            }
        }

        internal override float Measure(float width, LayoutContext context) =>
            new[] { HeaderCells, BodyCells, FooterCells }.Sum(s => Rows(s, width, context).Sum(r => r.height));

        internal override void Draw(SKCanvas canvas, SKRect rect, LayoutContext context)
        {
            var y = rect.Top;
            // The header and footer rows are drawn once, in order with the body; QuestPDF repeats
            // them on each page the table spans.
            foreach (var section in new[] { HeaderCells, BodyCells, FooterCells })
                foreach (var row in Rows(section, rect.Width, context))
                {
                    DrawRow(canvas, rect.Left, y, rect.Width, row, context);
                    y += row.height;
                }
        }
    }
}

namespace QuestPDF.Elements.Table
{
    public interface ITableCellContainer : IContainer
    {
    }
}
