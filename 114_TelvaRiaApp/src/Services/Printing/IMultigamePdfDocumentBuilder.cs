using Avalonia;
using Avalonia.VisualTree;
using Pelberia.Pdf;

namespace TelvaRia.App.Services.Printing;

public interface IMultigamePdfDocumentBuilder : IPdfDocumentBuilder
{
    /// <summary>
    /// Has the same parameters as the base CreateDocument but returns this interface instead of
    /// PdfDocumentBuilder, so a chain that starts here can keep calling the multigame page methods.
    /// </summary>
    IMultigamePdfDocumentBuilder CreateDocument(string path, PdfDocumentSettings settings, PdfDocumentMetadata metadata);
    IMultigamePdfDocumentBuilder WithTitle(string title);
    IMultigamePdfDocumentBuilder AddFilteringSummaryPage(Size pageSize, string pageNumberingLabel);
    IMultigamePdfDocumentBuilder AddHeatMapPage(Visual heatMap, Size pageSize, string pageNumberingLabel);
    IMultigamePdfDocumentBuilder AddShootingZones11Page(Visual heatMap, Size pageSize, string pageNumberingLabel);
    IMultigamePdfDocumentBuilder AddShootingZones16Page(Visual heatMap, Size pageSize, string pageNumberingLabel);
    IMultigamePdfDocumentBuilder AddShootingZones40Page(Visual heatMap, Size pageSize, string pageNumberingLabel);
    IMultigamePdfDocumentBuilder AddShotsMapPage(Visual heatMap, Size pageSize, string pageNumberingLabel);
    IMultigamePdfDocumentBuilder AddDataTablePages(PagePrintPromise dataPagesPromise, Size pageSize, string title);
}
