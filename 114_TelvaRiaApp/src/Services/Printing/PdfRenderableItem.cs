/*
 * Describes one visual to be drawn on a PDF page, with its orientation, start offset, scale and
 * margin. Create sets only the visual and leaves the other properties at their defaults.
 */
using Avalonia;
using Avalonia.VisualTree;

namespace TelvaRia.App.Services.Printing;

public class PdfRenderableItem
{
    public bool Horizontal { get; set; }

    public Point StartOffset { get; set; }

    public Vector Scale { get; set; }

    public double Margin { get; set; }

    public Visual Visual { get; set; }

    public static PdfRenderableItem Create(Visual visual)
    {
        return new PdfRenderableItem
        {
            Visual = visual
        };
    }
}
