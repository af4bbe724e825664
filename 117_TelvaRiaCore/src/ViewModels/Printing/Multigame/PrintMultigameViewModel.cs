/*
 * Drives the dialog that saves a multigame shot chart to PDF, where nine checkbox properties
 * choose the sections to print. The save command is enabled only while the title is non-blank and
 * at least one section is checked. On navigation the incoming shot list is cut to at most 500
 * entries, and the caption and warning are set from the untrimmed count. On save it asks for a
 * path, turns the checked boxes into flags on the args, generates the PDF and opens the file when
 * generation reports success.
 */
using Pelberia;
using System.Reactive.Linq;
using ReactiveUI;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services;
using TelvaRia.Core.Services.Printing;
using TelvaRia.Core.ViewModels.Filters.Team;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels.Printing.Multigame;

[CacheableViewModel(IsCached = false, AllowDispose = true)]
public class PrintMultigameViewModel : PrintViewModelBase<MultigamePdfArgs>
{
    private const string DefaultTitle = "Pelberia Multigame Shot Chart";
    /// <summary>
    /// Upper bound on shot rows handed to the PDF. Longer lists are cut to their first 500 entries,
    /// and ShotsWarning says so.
    /// </summary>
    private const int MaxShotDataEntries = 500;

    private readonly IPdfGenerationService<MultigamePdfArgs> _pdfGenerationService;
    private readonly ILinksNavigator _linksNavigator;
    private readonly IAppFileDialogService _fileDialogService;
    private readonly IMessageBoxService _messageBoxService;

    private bool _printHeatMap;
    private bool _print11Zones;
    private bool _print16Zones;
    private bool _print40Zones;
    private bool _printShotsMap;
    private bool _printPlayersData;
    private bool _printDefendersData;
    private bool _printTypesData;
    private bool _printShotsData;

    private string _printShotsDataCaption;
    private string _shotsWarning;

    public PrintMultigameViewModel(
        IPdfGenerationService<MultigamePdfArgs> pdfGenerationService,
        ILinksNavigator linksNavigator,
        IAppFileDialogService fileDialogService,
        IMessageBoxService messageBoxService,
        ITeamFilterSelectionProvider teamSelectionProvider)
        : base("Save Shot Chart to Pdf", teamSelectionProvider)
    {
        _pdfGenerationService = pdfGenerationService;
        _linksNavigator = linksNavigator;
        _fileDialogService = fileDialogService;
        _messageBoxService = messageBoxService;

        // With heat map and players data checked and a non-blank default title, the save command
        // is enabled as soon as the dialog opens.
        PrintTitle = DefaultTitle;
        PrintHeatMap = true;
        PrintPlayersData = true;
    }

    #region printing flags

    public bool PrintHeatMap
    {
        get => _printHeatMap;
        set => this.RaiseAndSetIfChanged(ref _printHeatMap, value);
    }

    public bool Print11Zones
    {
        get => _print11Zones;
        set => this.RaiseAndSetIfChanged(ref _print11Zones, value);
    }

    public bool Print16Zones
    {
        get => _print16Zones;
        set => this.RaiseAndSetIfChanged(ref _print16Zones, value);
    }

    public bool Print40Zones
    {
        get => _print40Zones;
        set => this.RaiseAndSetIfChanged(ref _print40Zones, value);
    }

    public bool PrintShotsMap
    {
        get => _printShotsMap;
        set => this.RaiseAndSetIfChanged(ref _printShotsMap, value);
    }

    public bool PrintPlayersData
    {
        get => _printPlayersData;
        set => this.RaiseAndSetIfChanged(ref _printPlayersData, value);
    }

    public bool PrintDefendersData
    {
        get => _printDefendersData;
        set => this.RaiseAndSetIfChanged(ref _printDefendersData, value);
    }

    public bool PrintTypesData
    {
        get => _printTypesData;
        set => this.RaiseAndSetIfChanged(ref _printTypesData, value);
    }

    public bool PrintShotsData
    {
        get => _printShotsData;
        set => this.RaiseAndSetIfChanged(ref _printShotsData, value);
    }

    #endregion

    /// <summary>
    /// Shows the count from before trimming. For example, 720 shots give "Shots (720)" even though
    /// only 500 are printed.
    /// </summary>
    public string PrintShotsDataCaption
    {
        get => _printShotsDataCaption;
        private set => this.RaiseAndSetIfChanged(ref _printShotsDataCaption, value);
    }

    public string ShotsWarning
    {
        get => _shotsWarning;
        private set => this.RaiseAndSetIfChanged(ref _shotsWarning, value);
    }

    public override async Task OnNavigatedTo(MultigamePdfArgs pdfArgs)
    {
        // The base handling runs first. Then the shot list on the passed-in pdfArgs is trimmed in
        // place, which changes the caller's object.
        await base.OnNavigatedTo(pdfArgs);
        HandleShotsData(pdfArgs);
    }

    protected override IObservable<bool> CanExecuteYes()
    {
        // Re-evaluated whenever any of these ten properties changes. For example, title "Game 3"
        // with all flags false yields false, and checking Print40Zones turns it true.
        return this.WhenAnyValue(
            vm => vm.PrintTitle,
            vm => vm.PrintHeatMap,
            vm => vm.Print11Zones,
            vm => vm.Print16Zones,
            vm => vm.Print40Zones,
            vm => vm.PrintShotsMap,
            vm => vm.PrintPlayersData,
            vm => vm.PrintDefendersData,
            vm => vm.PrintTypesData,
            vm => vm.PrintShotsData,
            (title, p1, p2, p3, p4, p5, p6, p7, p8, p9) => !string.IsNullOrWhiteSpace(title) && (p1 || p2 || p3 || p4 || p5 || p6 || p7 || p8 || p9));
    }

    protected override async Task ExecuteSave(MultigamePdfArgs args, string fileName)
    {
        // The busy indicator stays up through the file dialog, generation and any error message.
        // The using block clears it on every exit, including the early return.
        using (MakeBusy("Generating Basketball Shot Chart Pdf..."))
        {
            var filePath = await _fileDialogService.ShowPdfFileDialog(fileName, "Basketball Shot Chart");
            // A null path ends the save without generating anything.
            if (filePath == null)
                return;

            try
            {
                // Flags are built at save time, so they reflect the checkbox state at the moment
                // of saving.
                args.PrintOption = GetPrintOption();
                // The file is opened only when the service returns true; a false result ends the
                // save with no message.
                if (await _pdfGenerationService.SaveToPdfWithLogging(PrintTitle, args, filePath))
                {
                    _linksNavigator.OpenLocalLink(filePath);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from generation or from opening the file are logged and shown to the
                // user instead of propagating.
                await _messageBoxService.LogErrorAndNotify(ex, "Failed to generate Shot Chart Pdf");
            }
        }
    }

    private void HandleShotsData(MultigamePdfArgs pdfArgs)
    {
        int originalEntries;
        // Selected shots take precedence. If any exist, only that list is trimmed and
        // PrintSelectedShots is set; otherwise the full ShotsData list is used.
        if (Helpers.Any(pdfArgs.SelectedShotsData))
        {
            pdfArgs.PrintSelectedShots = true;
            // Counted before Take, so the caption and warning reflect the untrimmed total.
            originalEntries = Helpers.Count(pdfArgs.SelectedShotsData);
            pdfArgs.SelectedShotsData = pdfArgs.SelectedShotsData.Take(MaxShotDataEntries);
            PrintShotsDataCaption = $"Selected Shots ({originalEntries})";
        }
        else
        {
            pdfArgs.PrintSelectedShots = false;
            originalEntries = Helpers.Count(pdfArgs.ShotsData);
            pdfArgs.ShotsData = pdfArgs.ShotsData.Take(MaxShotDataEntries);
            PrintShotsDataCaption = $"Shots ({originalEntries})";
        }

        // The test is strictly greater than the limit. For example, 720 entries give the warning,
        // while exactly 500 give an empty string.
        ShotsWarning = originalEntries > MaxShotDataEntries ? $"Shot entries have been limited to {MaxShotDataEntries}" : string.Empty;
    }

    private MultigamePrintOption GetPrintOption()
    {
        // Starts from None and ORs in one flag per checked box. For example, heat map plus players
        // data yields HeatMap | PlayersData. With nothing checked it stays None, a case the
        // CanExecuteYes condition excludes.
        var printOption = MultigamePrintOption.None;

        if (PrintHeatMap)
            printOption |= MultigamePrintOption.HeatMap;

        if (Print11Zones)
            printOption |= MultigamePrintOption.Zones11;

        if (Print16Zones)
            printOption |= MultigamePrintOption.Zones16;

        if (Print40Zones)
            printOption |= MultigamePrintOption.Zones40;

        if (PrintShotsMap)
            printOption |= MultigamePrintOption.ShotsMap;

        if (PrintPlayersData)
            printOption |= MultigamePrintOption.PlayersData;

        if (PrintDefendersData)
            printOption |= MultigamePrintOption.DefendersData;

        if (PrintTypesData)
            printOption |= MultigamePrintOption.TypesData;

        if (PrintShotsData)
            printOption |= MultigamePrintOption.ShotsData;
            
        return printOption;
    }
}
