/*
 * Holds the page size and DPI for new documents, with A4 sizes derived from its millimetre
 * dimensions.
 */
using Avalonia;

namespace Pelberia.Pdf;

public class PdfDocumentSettings
{
    public const int DefaultDPI = 72;

    // A4
    private const double width = 210;
    private const double height = 297;

    /// <summary>
    /// Every millimetre becomes 5 units, so A4 portrait is 1050 by 1485 and landscape is 1485 by
    /// 1050.
    /// </summary>
    private const double k = 5;

    public static readonly Size A4Portrait = new Size(width * k, height * k);
    public static readonly Size A4LandScape = new Size(height * k, width * k);

    public Size PageSize { get; set; } = DefaultPageSize;
    public int DPI { get; set; } = DefaultDPI;

    public static readonly Size A4 = A4Portrait;
    public static readonly Size DefaultPageSize = A4;
    /// <summary>
    /// Static fields initialise in textual order, so DefaultPageSize already holds A4 when this
    /// instance is built; declared earlier, its PageSize would be an empty Size.
    /// </summary>
    public static readonly PdfDocumentSettings Default = new();
}
