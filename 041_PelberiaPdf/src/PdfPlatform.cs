/*
 * Registers PdfFactory in Splat's locator as the IPdfFactory implementation, so later resolutions
 * of IPdfFactory return it.
 */
using Splat;

namespace Pelberia.Pdf;

public static class PdfPlatform
{
    public static void Register()
    {
        Locator.CurrentMutable.Register<IPdfFactory, PdfFactory>();
    }
}
