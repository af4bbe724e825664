/*
 * Supplies the multigame page builder and a document builder configured from document settings.
 */
using Pelberia.Pdf;

namespace TelvaRia.App.Services.Printing;

public interface IMultigamePdfBuildersFactory
{
    IMultigamePdfPageBuilder GetPageBuilder();
    IMultigamePdfDocumentBuilder GetDocumentBuilder(PdfDocumentSettings settings);
}
