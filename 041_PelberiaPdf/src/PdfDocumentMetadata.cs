/*
 * Plain holder for PDF document information fields, which PdfDocument copies into Skia's PDF
 * metadata whenever an instance is supplied.
 */
using System;

namespace Pelberia.Pdf;

public class PdfDocumentMetadata
{
    public string Author { get; set; }
    public DateTime? Creation { get; set; }
    public string Creator { get; set; }
    public string Keywords { get; set; }
    public DateTime? Modified { get; set; }
    public string Producer { get; set; }
    public string Subject { get; set; }
    public string Title { get; set; }
}
