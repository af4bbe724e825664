// Stand-in for Topten.RichTextKit (not served here): RichString, a block of styled text runs laid out
// with word wrap, line and height limits and an ellipsis, then painted on a Skia canvas. Only the
// members the project calls.
using SkiaSharp;

namespace Topten.RichTextKit;

public enum TextAlignment { Auto, Left, Center, Right }

public enum TextDirection { LTR, RTL, Auto }

public enum UnderlineStyle { None, Gapped, Solid, ImeInput, ImeConverted, ImeTargetConverted, ImeTargetNonConverted }

public enum StrikeThroughStyle { None, Solid }

public class RichString
{
    private readonly List<(string Text, RunStyle Style)> _runs = new();
    private RunStyle _style = new();
    private TextAlignment _alignment = TextAlignment.Auto;
    private List<Line>? _lines;
    private float? _maxWidth;
    private float? _maxHeight;
    private int? _maxLines;
    private bool _ellipsisEnabled;

    public float? MaxWidth { get => _maxWidth; set { _maxWidth = value; _lines = null; } }
    public float? MaxHeight { get => _maxHeight; set { _maxHeight = value; _lines = null; } }
    public int? MaxLines { get => _maxLines; set { _maxLines = value; _lines = null; } }
    public bool EllipsisEnabled { get => _ellipsisEnabled; set { _ellipsisEnabled = value; _lines = null; } }

    /// <summary>Characters added.</summary>
    public int Length => _runs.Sum(r => r.Text.Length);

    /// <summary>Characters that fit the limits.</summary>
    public int MeasuredLength => Layout().Sum(l => l.Length);

    public float MeasuredWidth => Layout().Select(l => l.Width).DefaultIfEmpty(0).Max();

    public float MeasuredHeight => Layout().Sum(l => l.Height);

    public RichString FontFamily(string family) => Set(s => s with { Family = family });
    public RichString FontSize(float size) => Set(s => s with { Size = size });
    public RichString TextColor(SKColor color) => Set(s => s with { Color = color });
    public RichString FontWeight(int weight) => Set(s => s with { Weight = weight });
    public RichString FontItalic(bool italic) => Set(s => s with { Italic = italic });
    public RichString HaloColor(SKColor color) => Set(s => s with { Halo = color });
    public RichString HaloWidth(float width) => Set(s => s with { HaloWidth = width });
    public RichString HaloBlur(float blur) => Set(s => s with { HaloBlur = blur });
    public RichString Underline(UnderlineStyle style) => Set(s => s with { Underline = style });
    public RichString StrikeThrough(StrikeThroughStyle style) => Set(s => s with { StrikeThrough = style });
    /// <summary>
    /// The direction is ignored and lines are always laid out left to right, unlike RichTextKit,
    /// which uses it as the paragraph's base direction for bidirectional text; so
    /// TextAlignment.Auto is always drawn as left-aligned in Paint.
    /// </summary>
    public RichString BaseDirection(TextDirection direction) => this;

    public RichString Alignment(TextAlignment alignment)
    {
        _alignment = alignment;
        _lines = null;
        return this;
    }

    /// <summary>Adds text in the style set so far.</summary>
    public RichString Add(string text)
    {
        if (!string.IsNullOrEmpty(text)) _runs.Add((text, _style));
        _lines = null;
        return this;
    }

    public void Paint(SKCanvas canvas, SKPoint position)
    {
        var lines = Layout();
        var boxWidth = _maxWidth ?? MeasuredWidth;
        var y = position.Y;
        using var paint = new SKPaint { IsAntialias = true };
        foreach (var line in lines)
        {
            var x = position.X + _alignment switch
            {
                TextAlignment.Center => (boxWidth - line.Width) / 2,
                TextAlignment.Right => boxWidth - line.Width,
                _ => 0,
            };
            var baseline = y + line.Ascent;
            foreach (var piece in line.Pieces)
            {
                using var font = piece.Style.CreateFont();
                if (piece.Style.HaloWidth > 0 && piece.Style.Halo.Alpha > 0)
                {
                    paint.Style = SKPaintStyle.Stroke;
                    paint.StrokeWidth = piece.Style.HaloWidth * 2;
                    paint.Color = piece.Style.Halo;
                    paint.MaskFilter = piece.Style.HaloBlur > 0 ? SKMaskFilter.CreateBlur(SKBlurStyle.Normal, piece.Style.HaloBlur) : null;
                    canvas.DrawText(piece.Text, x + piece.X, baseline, font, paint);
                    paint.MaskFilter = null;
                }

                paint.Style = SKPaintStyle.Fill;
                paint.Color = piece.Style.Color;
                canvas.DrawText(piece.Text, x + piece.X, baseline, font, paint);

                var thickness = Math.Max(1f, piece.Style.Size / 14);
                if (piece.Style.Underline != UnderlineStyle.None)
                {
                    // Gapped and the IME styles are drawn as the same solid bar here, whereas
                    // RichTextKit's Gapped underline leaves gaps where descenders cross it.
                    canvas.DrawRect(x + piece.X, baseline + thickness, piece.Width, thickness, paint);
                }

                if (piece.Style.StrikeThrough != StrikeThroughStyle.None)
                {
                    canvas.DrawRect(x + piece.X, baseline - (line.Ascent / 3), piece.Width, thickness, paint);
                }
            }

            y += line.Height;
        }
    }

    private RichString Set(Func<RunStyle, RunStyle> change)
    {
        _style = change(_style);
        return this;
    }

    private List<Line> Layout()
    {
        if (_lines != null) return _lines;

        var lines = new List<Line>();
        var current = new Line();
        var truncated = false;
        float height = 0;

        bool Commit()
        {
            current.TrimEnd();
            if (_maxLines.HasValue && lines.Count >= _maxLines.Value) return false;
            if (_maxHeight.HasValue && lines.Count > 0 && height + current.Height > _maxHeight.Value) return false;
            lines.Add(current);
            height += current.Height;
            current = new Line();
            return true;
        }

        foreach (var (text, style) in _runs)
        {
            using var font = style.CreateFont();
            current.Grow(font);
            foreach (var token in Tokens(text))
            {
                if (truncated) break;
                if (token == "\n")
                {
                    current.Length++;
                    if (!Commit()) { truncated = true; break; }
                    current.Grow(font);
                    continue;
                }

                // Width comes from SkiaSharp's MeasureText on the run's single typeface, with no
                // HarfBuzz shaping or font fallback as RichTextKit applies, so characters missing
                // from that font are not taken from another one.
                var width = font.MeasureText(token);
                if (_maxWidth.HasValue && current.Width + width > _maxWidth.Value && current.Pieces.Count > 0 && !string.IsNullOrWhiteSpace(token))
                {
                    if (!Commit()) { truncated = true; break; }
                    current.Grow(font);
                }

                if (string.IsNullOrWhiteSpace(token) && current.Pieces.Count == 0 && lines.Count > 0)
                {
                    current.Length += token.Length;
                    continue;
                }

                current.Add(token, style, width);
            }
        }

        if (!truncated && (current.Pieces.Count > 0 || lines.Count == 0) && !Commit()) truncated = true;

        if (truncated && _ellipsisEnabled && lines.Count > 0)
        {
            lines[^1].AddEllipsis(_maxWidth);
        }

        return _lines = lines;
    }

    /// <summary>
    /// Text splits only at spaces and '\n', unlike RichTextKit, which finds line-break
    /// opportunities by the Unicode line-breaking rules.
    /// </summary>
    private static IEnumerable<string> Tokens(string text)
    {
        var start = 0;
        for (var i = 0; i < text.Length; i++)
        {
            var c = text[i];
            if (c == '\n' || c == ' ')
            {
                if (i > start) yield return text[start..i];
                yield return c.ToString();
                start = i + 1;
            }
        }

        if (start < text.Length) yield return text[start..];
    }

    private sealed record RunStyle
    {
        public string Family { get; init; } = SKTypeface.Default.FamilyName;
        public float Size { get; init; } = 16;
        public SKColor Color { get; init; } = SKColors.Black;
        public int Weight { get; init; } = 400;
        public bool Italic { get; init; }
        public SKColor Halo { get; init; } = SKColors.Transparent;
        public float HaloWidth { get; init; }
        public float HaloBlur { get; init; }
        public UnderlineStyle Underline { get; init; }
        public StrikeThroughStyle StrikeThrough { get; init; }

        public SKFont CreateFont() => new(
            SKTypeface.FromFamilyName(Family, new SKFontStyle(Weight, (int)SKFontStyleWidth.Normal, Italic ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright)) ?? SKTypeface.Default,
            Size);
    }

    private sealed record Piece(string Text, RunStyle Style, float X, float Width);

    private sealed class Line
    {
        public List<Piece> Pieces { get; } = new();
        public float Width { get; private set; }
        public float Ascent { get; private set; }
        public float Height { get; private set; }
        public int Length { get; set; }

        public void Grow(SKFont font)
        {
            font.GetFontMetrics(out var metrics);
            Ascent = Math.Max(Ascent, -metrics.Ascent);
            Height = Math.Max(Height, font.Spacing);
        }

        public void Add(string text, RunStyle style, float width)
        {
            Pieces.Add(new Piece(text, style, Width, width));
            Width += width;
            Length += text.Length;
        }

        public void TrimEnd()
        {
            while (Pieces.Count > 0 && string.IsNullOrWhiteSpace(Pieces[^1].Text))
            {
                Width -= Pieces[^1].Width;
                Pieces.RemoveAt(Pieces.Count - 1);
            }
        }

        /// <summary>Ends the line with "…", dropping characters until it fits.</summary>
        public void AddEllipsis(float? maxWidth)
        {
            var style = Pieces.Count > 0 ? Pieces[^1].Style : new RunStyle();
            using var font = style.CreateFont();
            var ellipsis = font.MeasureText("…");
            while (Pieces.Count > 0 && maxWidth.HasValue && Width + ellipsis > maxWidth.Value)
            {
                var last = Pieces[^1];
                Pieces.RemoveAt(Pieces.Count - 1);
                Width -= last.Width;
                if (last.Text.Length > 1)
                {
                    using var lastFont = last.Style.CreateFont();
                    var text = last.Text[..^1];
                    var width = lastFont.MeasureText(text);
                    Pieces.Add(last with { Text = text, Width = width });
                    Width += width;
                }
            }

            Pieces.Add(new Piece("…", style, Width, ellipsis));
            Width += ellipsis;
        }
    }
}
