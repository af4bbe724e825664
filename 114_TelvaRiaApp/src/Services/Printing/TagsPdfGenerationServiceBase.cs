/*
 * Shared save path for tag PDFs: Save gets a page builder, assembles full pages from the title,
 * team selection and page contexts, lays out every page at the default page size, then writes them
 * inside the base class's exception handling and returns its bool result.
 */
using Pelberia;
using System;
using TelvaRia.Core.ViewModels.Filters.Team;
using Pelberia.Common;
using System.Threading.Tasks;
using Avalonia.Controls;
using TelvaRia.App.Extensions;
using Pelberia.Pdf;

namespace TelvaRia.App.Services.Printing;

public abstract class TagsPdfGenerationServiceBase : PdfGenerationServiceBase
{
    private readonly ITagsPdfBuildersFactory _pdfBuildersFactory;

    protected TagsPdfGenerationServiceBase(ITagsPdfBuildersFactory pdfBuildersFactory, IMessageBoxService messageBoxService)
        : base(messageBoxService)
    {
        _pdfBuildersFactory = pdfBuildersFactory;
    }

    protected async Task<bool> Save(
        string printTitle,
        string path,
        TeamFilterSelection teamFilterSelection,
        PagePrintContext[] tagReportTables)
    {
        var pageBuilder = _pdfBuildersFactory.GetPageBuilder();
        var allPages = pageBuilder
            .WithTitle(printTitle)
            .WithTeamSelectionInfo(teamFilterSelection)
            .WithPages(tagReportTables)
            .Build();

        // Only the page size is taken from the defaults; that same size drives both the layout
        // pass and the document.
        var settings = new PdfDocumentSettings { PageSize = PdfDocumentSettings.Default.PageSize };

        allPages.DoNow(c => PdfRenderingServiceExtensions.SetLayout(settings.PageSize, c));

        return await ExecuteWithExceptionHandling(
            () =>
            {
                SavePdfDocument(path, settings, allPages);
            });
    }

    private void SavePdfDocument(string path, PdfDocumentSettings settings, Control[] pages)
    {
        // The document is created before any page is added, and the builder is disposed when the
        // method ends, after all pages have been added.
        using var documentBuilder = _pdfBuildersFactory.GetDocumentBuilder(settings);
        documentBuilder.CreateDocument(path, settings, GetPdfDocumentMetadata());

        pages.DoNow(page => documentBuilder.AddPage(page));
    }
}
