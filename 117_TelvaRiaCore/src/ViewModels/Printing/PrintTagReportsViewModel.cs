/*
 * Modal that saves a tag report to PDF. The base class stores the navigation args and builds a
 * file name; this class stamps the current team selection onto the args and, on save, asks the
 * user for a path, generates the PDF and opens the saved file.
 */
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services;
using TelvaRia.Core.Services.Printing;
using TelvaRia.Core.Utilities;
using TelvaRia.Core.ViewModels.Filters.Team;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels.Printing;

[CacheableViewModel(IsCached = false, AllowDispose = true)]
public class PrintTagReportsViewModel : PrintViewModelBase<TagReportPdfArgs>
{
    private readonly IPdfGenerationService<TagReportPdfArgs> _pdfGenerationService;
    private readonly ILinksNavigator _linksNavigator;
    private readonly IAppFileDialogService _fileDialogService;
    private readonly IMessageBoxService _messageBoxService;

    public PrintTagReportsViewModel(IPdfGenerationService<TagReportPdfArgs> pdfGenerationService,
        ILinksNavigator linksNavigator, IAppFileDialogService fileDialogService, IMessageBoxService messageBoxService, ITeamFilterSelectionProvider teamSelectionProvider)
        : base("Save report to Pdf", teamSelectionProvider)
    {
        _pdfGenerationService = pdfGenerationService;
        _linksNavigator = linksNavigator;
        _fileDialogService = fileDialogService;
        _messageBoxService = messageBoxService;

        // Starts empty so the base class keeps the Yes action disabled until the user types a
        // title.
        PrintTitle = string.Empty;
    }

    public override Task OnNavigatedTo(TagReportPdfArgs pdfArgs)
    {
        // Replaces any team selection the caller put in the args with the provider's current one
        // before the base class stores them, so the report summary matches the active filters.
        pdfArgs.TeamFilterSelection = TeamSelectionProvider.GetFilterSelection();
        return base.OnNavigatedTo(pdfArgs);
    }

    protected override async Task ExecuteSave(TagReportPdfArgs args, string fileName)
    {
        using (MakeBusy("Generating Basketball Report Pdf..."))
        {
            var filePath = await _fileDialogService.ShowPdfFileDialog(fileName, "Basketball Report");
            // When the dialog returns null, no PDF is generated, but the busy scope still ends and
            // the modal still closes.
            if (filePath != null)
            {
                try
                {
                    var saved = await _pdfGenerationService.SaveToPdfWithLogging(PrintTitle, args, filePath);
                    if (saved)
                    {
                        _linksNavigator.OpenLocalLink(filePath);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and shown to the user instead of propagating out of
                    // the save.
                    await _messageBoxService.LogErrorAndNotify(ex, "Failed to generate Report Pdf");
                }
            }
        }

        CloseModal();
    }
}
