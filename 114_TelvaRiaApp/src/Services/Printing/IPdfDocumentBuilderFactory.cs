/*
 * Creates a base PDF document builder configured from document settings.
 */
using Pelberia.Pdf;

namespace TelvaRia.App.Services.Printing;

public interface IPdfDocumentBuilderFactory
{
    IPdfDocumentBuilder GetDocumentBuilder(PdfDocumentSettings settings);
}
