/*
 * Factory contract that creates a PDF document for a file path, with optional settings and
 * metadata, and builds Avalonia FormattedText from text and font options.
 */
using Avalonia;
using Avalonia.Media;

namespace Pelberia.Pdf;

public interface IPdfFactory
{
    IPdfDocument CreateDocument(string path, PdfDocumentSettings? settings = null, PdfDocumentMetadata? metadata = null);

    public FormattedText CreateFormattedText(string text, Typeface typeface, double fontSize, TextAlignment textAlignment = TextAlignment.Left,
              TextWrapping wrapping = TextWrapping.Wrap, Size constraint = default(Size));
}
