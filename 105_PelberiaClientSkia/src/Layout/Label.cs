/*
 * Draws one line of text. The text comes from Text, or from TextTemplate when Text is empty, and
 * is fitted to LayoutFrame with horizontal padding. It is then placed in AbsoluteFrame by the
 * horizontal and vertical alignment. A single SKPaint is kept in _foregroundPaint, reconfigured by
 * GetRenderForegroundPaint, and cached as "foregroundPaint". RenderCache also holds fitted text
 * for each source string and a fade-out shader, which is drawn when the text had to be cut.
 * Setters clear the cache so paint and fitting are redone. Measure and CalculateRenderedTextWidth
 * report widths for layout.
 */
using System;
using System.Drawing;
using SkiaSharp;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Client.Skia.Layout.Interfaces;
using Pelberia.Client.Skia.Utilities;

namespace Pelberia.Client.Skia.Layout;

public class Label : View, ILabel, IMeasurable
{
    public const float DefaultTextSize = 20f;
    public static readonly IBrush DefaultForegroundBrush = new ColorBrush(SKColors.White);
    public const float RoundingFix = 0.5f;
    /// <summary>
    /// Applied by the TextSize setter when IsSizeInPoints is true. For example, 15 becomes about
    /// 20, and the getter then returns that scaled value.
    /// </summary>
    public const float PointsConversionFactor = 1.3333334f;

    private string _text;
    /// <summary>
    /// Holds the brush, typeface and text size that the properties read and write; text size starts
    /// at 20 and the brush at white.
    /// </summary>
    private readonly Span _style = new()
    {
        TextSize = DefaultTextSize,
        Foreground = DefaultForegroundBrush
    };

    /// <summary>
    /// The same paint instance is reused and mutated on every render, so any state set on it, such
    /// as Shader, persists until changed.
    /// </summary>
    private SKPaint _foregroundPaint;
    /// <summary>
    /// Position and fitted text the cached fade-out shader was built for; comparing them decides
    /// when it must be rebuilt.
    /// </summary>
    private SKPoint _fadeOutShaderLocation;
    private string _fadeOutShaderText;

    public float HorizontalPadding { get; set; } = 2;
    public IBrush ForegroundBrush
    {
        get => _style.Foreground;
        set
        {
            RenderCache.Clear();
            SetAndInvalidate(
                () => ForegroundBrush, 
                v => _style.Foreground = v, value);
        } 
    }
    public SKTypeface Typeface
    {
        get => _style.Typeface;
        set
        {
            RenderCache.Clear();
            SetAndInvalidate(
                () => Typeface,
                v => _style.Typeface = v, value);
        }
    }

    // ReSharper disable once UnusedAutoPropertyAccessor.Global
    public bool IsSizeInPoints { get; set; } = true;

    // ReSharper disable once UnusedMember.Global
    public bool IsTextTruncated { get; private set; }

    public float TextSize
    {
        get => _style.TextSize;
        set
        {
            RenderCache.Clear();
            // The flag is read when the size is set, so changing IsSizeInPoints afterwards does
            // not rescale an existing size.
            if (IsSizeInPoints)
            {
                value *= PointsConversionFactor;
            }
            SetAndInvalidate(
                () => TextSize,
                v => _style.TextSize = v, value);
        } 
    }

    public string Text
    {
        get => _text;
        set
        {
            RenderCache.Clear();
            SetAndInvalidate(ref _text, value);
        }
    }

    public Func<string> TextTemplate { get; set; }

    public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Center;
    public Alignment HorizontalAlignment { get; set; }
    
    // ReSharper disable once MemberCanBePrivate.Global
    public bool HideIfTruncated { get; set; }
    // The area the label would like to take up.
    public SKSize DesiredSize => LayoutFrame.Size;

    public SKColor? Background { get; set; } = null;

    /// <summary>
    /// A non-empty Text takes priority. Otherwise the template is invoked on every call, and with
    /// neither set the result is an empty string.
    /// </summary>
    private string GetText()
    {
        if (!string.IsNullOrEmpty(Text))
        {
            return Text;
        }

        if (TextTemplate != null)
        {
            return TextTemplate();
        }

        return string.Empty;
    }

    /// <summary>
    /// Width of the Text field itself, not of the template output, plus padding on both sides and
    /// RoundingFix. For example, 100 + 2·2 + 0.5 = 104.5.
    /// </summary>
    public float Measure()
    {
        var paint = RenderCache.GetOrCreateItem("foregroundPaint", GetRenderForegroundPaint);
        var dim = default(SKRect);
        return SkiaTextUtils.MeasureTextSafe(paint, _text, ref dim) + 2 * HorizontalPadding + RoundingFix;
    }

    public static View Create(string text, int textSize, Alignment horizontalAlignment)
    {
        // In the initializer TextSize is set before Text, and with IsSizeInPoints true by default
        // the given size is converted from points.
        return new Label { TextSize = textSize, Text = text, HorizontalAlignment = horizontalAlignment };
    }

    protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
    {
        var foregroundPaint = RenderCache.GetOrCreateItem("foregroundPaint", GetRenderForegroundPaint);
        // Keeps the cached paint's color in step with the brush. The fade-out shader is dropped
        // because it was built from the old color.
        if (foregroundPaint.Color != ForegroundBrush.FillColor)
        {
            foregroundPaint.Color = ForegroundBrush.FillColor;
            RenderCache.InvalidateItem("fadeOutShader");
        }
        
        var xLoc = 0f;
        var yLoc = 0f;

        // The x anchor matches the TextAlign that GetRenderForegroundPaint sets, so DrawText
        // aligns the text to the left edge, middle or right edge.
        switch (HorizontalAlignment)
        {
            case Alignment.Start:
                xLoc = AbsoluteFrame.Left;
                break;
            case Alignment.Center:
                xLoc = AbsoluteFrame.MidX;
                break;
            case Alignment.End:
                xLoc = AbsoluteFrame.Right;
                break;
        }

        var text = GetText();
        // Get a special font, if Display won't have that glyph
        SkiaTextUtils.FallbackTypefaceForSpecialChars(text, foregroundPaint);
        // Cached per source string, so each distinct template result gets its own entry. The
        // padding is cast to ushort, so 2.7 becomes 2.
        var fittingText = RenderCache.GetOrCreateItem($"fittingText-{text}",
            () => SkiaTextUtils.FitTextToBounds(text, foregroundPaint, LayoutFrame,
                new(
                    horizontal:(ushort) HorizontalPadding,
                    vertical:0), false));
        
        // The comparison ignores case, so a fitted result that differs only in letter case does
        // not count as truncated.
        IsTextTruncated = !string.Equals(fittingText, text, StringComparison.OrdinalIgnoreCase);
        if (HideIfTruncated && IsTextTruncated)
        {
            return;
        }
        
        // Nothing is drawn when the text is empty or fitting left nothing to draw.
        if (string.IsNullOrEmpty(fittingText))
        {
            return;
        }
        
        // yLoc is a baseline. For Center, ascent is negative, so with midY 50, ascent -15 and
        // descent 5 the baseline is 50 - (-10)/2 = 55, which centers the glyph box. Bottom puts
        // the baseline on the edge, so descenders extend below it.
        switch (VerticalAlignment)
        {
            case VerticalAlignment.Top:
                yLoc = AbsoluteFrame.Top + foregroundPaint.TextSize;
                break;
            case VerticalAlignment.Center:
                var midY = AbsoluteFrame.MidY;
                var descent = foregroundPaint.FontMetrics.Descent;
                yLoc = midY - (descent + foregroundPaint.FontMetrics.Ascent) / 2;
                break;
            case VerticalAlignment.Bottom:
                yLoc = AbsoluteFrame.Bottom;
                break;
        }

        if (Background.HasValue)
        {
            // The background is anchored at the frame's top-left whatever the alignment. It is
            // Measure() wide and the text bounds' height plus 3 tall.
            var bounds = SkiaTextUtils.MeasureTextSafeToRect(foregroundPaint, fittingText);
            var rec = new SKRect
            {
                Location = new SKPoint(AbsoluteFrame.Location.X, AbsoluteFrame.Location.Y),
                Size = new SKSize(Measure(), bounds.Height + 3)
            };
            using var rectPaint = new SKPaint
            {
                Color = Background.Value,
                Style = SKPaintStyle.StrokeAndFill,
                StrokeWidth = 1,
                IsAntialias = true
            };
            canvas.DrawRect(rec, rectPaint);
        }

        if (IsTextTruncated)
        {
            // The fade-out shader is cached once for the current position and the fitted text.
            // It is invalidated when the color, the position or the fitted text changes.
            var shaderLocation = new SKPoint(xLoc, yLoc);
            if (shaderLocation != _fadeOutShaderLocation || fittingText != _fadeOutShaderText)
            {
                RenderCache.InvalidateItem("fadeOutShader");
                _fadeOutShaderLocation = shaderLocation;
                _fadeOutShaderText = fittingText;
            }
            // Built from the current color, the baseline point and the fitted text's bounds; it is
            // replaced on the paint's Shader for this draw.
            var fadeOutShader = RenderCache.GetOrCreateItem("fadeOutShader",
                () => SkiaTextUtils.GetFadeOutShader(foregroundPaint.Color, new SKPoint(xLoc, yLoc),
                    SkiaTextUtils.MeasureTextSafeToRect(foregroundPaint, fittingText)));
            foregroundPaint.Shader = fadeOutShader;
        }
        else
        {
            // The paint is shared across renders, so a shader left from an earlier truncated draw
            // must be removed here.
            foregroundPaint.Shader = null;
        }
        
        canvas.DrawText(fittingText, new SKPoint(xLoc, yLoc), foregroundPaint);
    }

    /// <summary>
    /// Fits the resolved text, template included, into the given rectangle and returns its width
    /// plus padding on both sides, without RoundingFix. Nothing is cached, but it does reconfigure
    /// the shared paint.
    /// </summary>
    public float CalculateRenderedTextWidth(SKRect available)
    {
        var foregroundPaint = GetRenderForegroundPaint();
        var fittingText = SkiaTextUtils.FitTextToBounds(GetText(), foregroundPaint, available, new((ushort) HorizontalPadding, 0), true);
        var dim = default(SKRect);
        return SkiaTextUtils.MeasureTextSafe(foregroundPaint, fittingText, ref dim) + HorizontalPadding * 2f;
    }
    
    /// <summary>
    /// Creates the paint on first use, then overwrites its size, typeface and alignment on each
    /// call. An alignment outside the three cases keeps the previous TextAlign.
    /// </summary>
    private SKPaint GetRenderForegroundPaint()
    {
        _foregroundPaint ??= new SKPaint();
        _foregroundPaint.TextSize = TextSize;
        _foregroundPaint.Typeface = Typeface;
        _foregroundPaint.SubpixelText = true;
        _foregroundPaint.IsAntialias = true;

        switch (HorizontalAlignment)
        {
            case Alignment.Start:
                _foregroundPaint.TextAlign = SKTextAlign.Left;
                break;
            case Alignment.Center:
                _foregroundPaint.TextAlign = SKTextAlign.Center;
                break;
            case Alignment.End:
                _foregroundPaint.TextAlign = SKTextAlign.Right;
                break;
        }
        return _foregroundPaint;
    }

    public SKSize Measure(SKSize area)
    {
        // Returns an empty size whatever area is passed.
        return SKSize.Empty;
    }
}
