/*
 * Lays out visuals for PDF pages and draws them stacked in a row or a column. SetLayout measures
 * and arranges controls before rendering and returns a disposable that puts previously laid-out
 * controls back. RenderUIStacked walks the visuals, drawing each through RenderUI at a running
 * offset and summing their sizes. MeasureUIStacked runs the same walk with no service or drawing
 * context to get only the bounding rectangle.
 */
using System.Reactive.Disposables;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using TelvaRia.App.Services.Printing;
using Pelberia.Pdf;
using Avalonia.VisualTree;

namespace TelvaRia.App.Extensions;

public static class PdfRenderingServiceExtensions
{
    public static IDisposable SetLayout(Size pageSize, PdfRenderablePage renderablePage)
    {
        Visual[] visuals = renderablePage.RenderableItems
            .Select(c => c.Visual)
            .ToArray();

        return SetLayout(pageSize, visuals);
    }

    public static IDisposable SetLayout(Size pageSize, params Visual[] visuals)
    {
        Dictionary<Control, Rect> originalBoundsDict = new();

        // The closure captures the dictionary, so the entries added in the loop below are the ones
        // restored on dispose; controls that started with default bounds are not recorded and are
        // not restored.
        IDisposable disposable = Disposable.Create(() =>
        {
            foreach (KeyValuePair<Control, Rect> pair in originalBoundsDict)
            {
                Control control = pair.Key;
                Rect oldBounds = pair.Value;
                control.Measure(oldBounds.Size);
                control.Arrange(new Rect(oldBounds.TopLeft, oldBounds.BottomRight));
            }
        });

        // Visuals that are not Controls are ignored. A control that is already laid out is
        // re-arranged at its own size with its top-left at the origin; an unlaid control gets the
        // full page size.
        foreach (Control control in visuals.OfType<Control>().ToArray())
        {
            if (control.Bounds != default)
            {
                originalBoundsDict.Add(control, control.Bounds);
                control.Measure(control.Bounds.Size);
                control.Arrange(new Rect(control.Bounds.Size));
            }
            else
            {
                control.Measure(new Size(pageSize.Width, pageSize.Height));
                control.Arrange(new Rect(new Size(pageSize.Width, pageSize.Height)));
            }
        }

        return disposable;
    }

    public static PdfRenderableItem ToRenderableItem(this Visual visual)
        => PdfRenderableItem.Create(visual);

    public static Rect MeasureUIStacked(this PdfRenderableItem renderableItem)
    {
        // Passing a null service and drawing context makes RenderUI skip drawing and only return
        // the scaled bounds.
        Rect result = RenderUIStacked(null, null, visuals: [renderableItem.Visual],
            renderableItem.Horizontal, renderableItem.StartOffset, renderableItem.Scale, renderableItem.Margin);

        return result;
    }

    public static Rect RenderUIStacked(this IPdfRenderingService? renderingService, DrawingContext? dc, IEnumerable<Visual> visuals, bool horizontal, Point startOffset, Vector scale = default, double margin = 0)
    {
        Size accSize = default;
        Point currentOffset = startOffset;
        foreach (Visual visual in visuals)
        {
            Rect renderRect = renderingService.RenderUI(dc, visual, currentOffset, scale);

            if (horizontal)
            {
                // 1. Offset for next control in horizontal mode is equal to
                //    current control width plus predefined margin
                currentOffset = currentOffset.WithX(renderRect.Right + margin);

                // 2. Rendering "stacked" in horizontal mode is width of control plus margin here
                if (renderRect.Width > 0)
                {
                    accSize = accSize.WithWidth(accSize.Width + renderRect.Width + margin);
                }

                // 3. Control height with the biggest height within the set of controls determines height of the whole set
                if (renderRect.Height > accSize.Height)
                {
                    accSize = accSize.WithHeight(renderRect.Height);
                }
            }
            else
            {
                // 1. Offset for next control in vertical mode is equal to
                //    current control height plus predefined margin
                currentOffset = currentOffset.WithY(renderRect.Bottom + margin);

                // 2. Rendering "stacked" in vertical mode is height of control plus margin here
                if (renderRect.Height > 0)
                {
                    accSize = accSize.WithHeight(accSize.Height + renderRect.Height + margin);
                }

                // 3. Control width with the biggest width within the set of controls determines width of the whole set
                if (renderRect.Width > accSize.Width)
                {
                    accSize = accSize.WithWidth(renderRect.Width);
                }
            }
        }

        // Example, horizontal, start (10,0), margin 5, visuals 100x20 and 50x30: the result is
        // Rect(10,0,160,30), with the width including a trailing margin. No visuals give a
        // zero-size rect at startOffset.
        return new(startOffset, accSize);
    }

    /// <summary>
    /// A null service is allowed because this is called as an extension method; in that case it
    /// only reports the size.
    /// </summary>
    private static Rect RenderUI(this IPdfRenderingService? renderingService, DrawingContext? dc, Visual visual, Point offset, Vector scale = default)
    {
        // Drawing needs both service and context. The translation is pushed before the scale, and
        // the usings pop them in reverse order at block end; a default scale vector means no
        // scaling.
        if (dc != null && renderingService != null)
        {
            using IDisposable _ = dc.MoveTo(offset);
            using IDisposable __ = scale.Equals(default(Vector))
                ? Disposable.Empty
                : dc.PushPreTransform(Matrix.CreateScale(scale));

            renderingService.Render(visual, dc);
        }

        // Bounds of 200x100 with scale (0.5,0.5) report 100x50.
        Size resultSize = scale.Equals(default(Vector))
            ? visual.Bounds.Size
            : visual.Bounds.Size * scale;

        return new(offset, resultSize);
    }

    private static IDisposable MoveTo(this DrawingContext dc, Point offset, bool pretransform = true)
    {
        // A zero offset pushes nothing and returns an empty disposable, so callers can dispose it
        // either way.
        if (offset == default(Point))
        {
            return Disposable.Empty;
        }

        Matrix translateMatrix = Matrix.CreateTranslation(offset);
        return pretransform
            ? dc.PushPreTransform(translateMatrix)
            : dc.PushPostTransform(translateMatrix);
    }
}
