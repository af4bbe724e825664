using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace Pelberia.Client.Reporting.Extensions;

public static class PageSizesExtensions
{
    /// <summary>
    /// Calculates the target image size in pixels based on the report's <see cref="PageSize"/> orientation
    /// and the desired raster DPI setting.
    /// </summary>
    /// <param name="pageSize">The physical page size of the report.</param>
    /// <param name="isLandscape">A boolean indicating whether the page should be rotated to landscape orientation.</param>
    /// <param name="rasterDpi">The target resolution in dots per inch (e.g., 72, 96, 120, or 144) for image generation.</param>
    /// <returns>A <see cref="Size"/> struct containing the calculated width and height in pixels, ready for output.</returns>
    public static Size GetOutputImageSize(this PageSize pageSize, bool isLandscape, int rasterDpi)
    {
        pageSize = isLandscape ? pageSize.Landscape() : pageSize;

        // PDF points are 1/72 inch, so pixels = points × dpi / 72. For A4 portrait (595.4 × 841.9
        // pt) at 96 dpi: about 793 × 1122 px.
        const int inchToPointRatio = 72;
        var dpiToPointRatio = (float)rasterDpi / inchToPointRatio;

        // Casting truncates, so fractional pixels are dropped rather than rounded.
        return new Size((int)(pageSize.Width * dpiToPointRatio), (int)(pageSize.Height * dpiToPointRatio));
    }
}
