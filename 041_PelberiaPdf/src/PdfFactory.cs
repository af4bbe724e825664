/*
 * Creates documents and formatted text for the PDF layer. CreateDocument clears or probes the
 * target path before passing it to PdfDocument. CreateFormattedText maps the wrapping and
 * constraint settings onto Avalonia's FormattedText.
 */
using System.Globalization;
using System.IO;
using Avalonia;
using Avalonia.Media;

namespace Pelberia.Pdf;

internal sealed class PdfFactory : IPdfFactory
{
    public IPdfDocument CreateDocument(
        string path,
        PdfDocumentSettings settings = null,
        PdfDocumentMetadata metadata = null)
    {
        // An existing file is deleted. Otherwise a throwaway file is written and then removed, so
        // an unwritable path throws here, before any Skia objects are created.
        if (File.Exists(path))
            File.Delete(path);
        else
        {
            using (var tw = File.CreateText(path))
            {
                tw.WriteLine("pdf test probe for permission");
            }
            File.Delete(path);
        }

        return new PdfDocument(path, settings, metadata);
    }
    public FormattedText CreateFormattedText(string text, Typeface typeface, double fontSize, TextAlignment textAlignment = TextAlignment.Left, TextWrapping wrapping = TextWrapping.Wrap, Size constraint = default)
    {
        // Text is always laid out left to right in black, using the current culture.
        var ft = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize, Brushes.Black)
        {
            TextAlignment = textAlignment
        };

        // NoWrap is expressed as a one-line limit. A zero or negative constraint dimension leaves
        // that dimension unbounded.
        if (wrapping == TextWrapping.NoWrap)
            ft.MaxLineCount = 1;

        if (constraint.Width > 0)
            ft.MaxTextWidth = constraint.Width;

        if (constraint.Height > 0)
            ft.MaxTextHeight = constraint.Height;

        return ft;
    }
}
