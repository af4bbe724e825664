/*
 * Provides the shared CSV export steps for the exporters: a save dialog seeded with `FileName` and
 * the configured CSV folder, loading events by id from either the game or the practice store in
 * date order, and writing events or stats through the export helper with a logged, user-facing
 * result message. Subclasses set `FileName` in their constructors and override `ExportToCsvFile`.
 * A caller first gets a path from `SelectFilePath`, then passes it to `ExportToCsvFile`. The
 * parameterless constructor leaves every dependency unset.
 */
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using Pelberia.Baseball.Configuration;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Telemetry;
using Pelberia.Baseball.Data.DataExport;
using Pelberia.Baseball.Data.DataExport.PlayerStats;
using Pelberia.Baseball.Data.Mapper;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.UIModel;
using Pelberia.Common.Services;
using Pelberia.Controls.Wrappers;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Practice;

namespace Pelberia.Baseball.Core.Export;

public class GameCsvExporterBase : IGameCsvExporter
{
    private readonly IWindowWrapper _window;
    private readonly IDataService _dataService;
    private readonly IConfigurationProvider _configurationProvider;
    private readonly INotificationService _notificationService;
    /// <summary>
    /// Unlike the other dependencies, the helper is stored without a null check, and `WriteToCsv`
    /// dereferences it with the null-forgiving operator.
    /// </summary>
    private readonly ICsvExportHelper? _csvExportHelper;

    /// <summary>
    /// Suggested name for the save dialog; the exporters shown skip writing when it is null, empty
    /// or whitespace.
    /// </summary>
    public string FileName { get; protected set; } = null!;

    /// <summary>
    /// Leaves all injected fields null, so members that touch the window, data service,
    /// configuration or notifications cannot be used on such an instance.
    /// </summary>
    protected GameCsvExporterBase()
    {
    }

    protected GameCsvExporterBase(IWindowWrapper window, IDataService dataService, ICsvExportHelper csvExportHelper, IConfigurationProvider configurationProvider, INotificationService notificationService)
    {
        _window = window ?? throw new ArgumentNullException(nameof(window));
        _dataService = dataService ?? throw new ArgumentNullException(nameof(dataService));
        _configurationProvider = configurationProvider ?? throw new ArgumentNullException(nameof(configurationProvider));
        _notificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
        _csvExportHelper = csvExportHelper;
    }

    /// <summary>
    /// Avalonia's `SaveFileDialog.ShowAsync` yields null when the user cancels, so callers must
    /// handle a null path.
    /// </summary>
    public virtual async Task<string?> SelectFilePath()
    {
        return await CreateSaveFileDialog().ShowAsync(_window.Window);
    }

    internal SaveFileDialog CreateSaveFileDialog()
    {
        // The configured folder is used only if it exists on disk; otherwise `Directory` stays
        // null and the dialog picks its own starting folder.
        var documents = _configurationProvider.CsvDocumentsFolder;

        var fileDialog = new SaveFileDialog
        {
            InitialFileName = FileName,
            DefaultExtension = "csv",
            Title = Resources.Core.Master.CsvExportCaption,
            Directory = Directory.Exists(documents) ? documents : null,
            Filters = [new FileDialogFilter { Name = "csv", Extensions = ["csv"] }],
        };

        return fileDialog;
    }

    /// <summary>
    /// The base export writes nothing and completes at once; each concrete exporter overrides it.
    /// </summary>
    public virtual Task ExportToCsvFile(string csvFilePath)
        => Task.CompletedTask;

    /// <summary>
    /// Null here means "no events to export"; `MultiGameCsvExporter` overrides it to load events by
    /// pitch id.
    /// </summary>
    protected virtual Task<IEnumerable<IEventEntity>?> GetEventsForExport()
        => Task.FromResult<IEnumerable<IEventEntity>?>(null);

    /// <summary>
    /// `isPractice` decides which store the whole id array is looked up in; both branches return
    /// the events already sorted by date and then by event number.
    /// </summary>
    protected async Task<IEnumerable<IEventEntity>> GetEventsByIds(string[] eventIds, bool isPractice)
    {
        var events = isPractice
            ? await GetPracticeEventsByIds(eventIds)
            : await GetGameEventsByIds(eventIds);

        return events;
    }

    private async Task<IEnumerable<IEventEntity>> GetGameEventsByIds(string[] eventIds)
    {
        // Each stored event is mapped to the contract type so its game date and event number are
        // available for sorting.
        var baseballEvents = (await _dataService.Events.GetById(eventIds))
            .Select(e => DataMapper.Instance.Map<Pelberia.Baseball.DataContracts.BatballEventEntity>(e));

        // Ordered by game date and then by the event's number in its game, so the rows of two
        // games follow each other game by game.
        var eventsInOrder = baseballEvents.OrderBy(e => e.Game.Date)
            .ThenBy(e => e.EventNumInGame)
            .Select(e => (IEventEntity)e);

        return eventsInOrder;
    }

    private async Task<IEnumerable<IEventEntity>> GetPracticeEventsByIds(string[] eventIds)
    {
        var baseballEvents = (await _dataService.PracticeSessionEvents.GetById(eventIds))
            .Select(e => DataMapper.Instance.Map<Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeEventEntity>(e));

        // Practice events are ordered by session date in place of game date, then by their number
        // in the session the same way.
        var eventsInOrder = baseballEvents.OrderBy(e => e.Session.Date)
            .ThenBy(e => e.EventNumInGame)
            .Select(e => (IEventEntity)e);

        return eventsInOrder;
    }

    /// <summary>
    /// `type` selects both the label used in messages and which helper call runs: only `events` is
    /// read for Events, and only `stats` for Stats. `isSingleGame` changes only the log text, while
    /// `isGame` is passed through to the helper.
    /// </summary>
    protected async Task WriteToCsv(string filePath, IEnumerable<IEventEntity>? events, BatballPlayerStatsEntity? stats, MultiGameCsvExportType type, bool isSingleGame, bool isGame)
    {
        // An unknown `type` throws here, before the try block, so it reaches the caller with no
        // log entry or message box.
        var exportType = type switch
        {
            MultiGameCsvExportType.Events => Resources.Core.Master.CsvExportEvents,
            MultiGameCsvExportType.Stats => Resources.Core.Master.CsvExportStats,
            _ => throw new ArgumentOutOfRangeException(nameof(type))
        };

        // The suffix is appended to log lines only; the messages shown to the user stay the same
        // for single- and multi-game exports.
        var singleGameSuffix = isSingleGame ? " (Single Game)" : string.Empty;

        try
        {
            switch (type)
            {
                case MultiGameCsvExportType.Events:
                    await _csvExportHelper!.WriteEventsToCsv(filePath, events!, includeVideoFields: false, isGame);
                    break;
                case MultiGameCsvExportType.Stats:
                    await _csvExportHelper!.WriteStatsToCsv(filePath, stats!, _configurationProvider.IsBaseball);
                    break;
            }

            var messageSuccess = string.Format(Resources.Core.Master.CsvExportSuccessful, exportType);
            this.LogInformation(LogAreaBaseballClient.CSVSendTo, messageSuccess + singleGameSuffix);

            await _notificationService.ShowMessage(messageSuccess, Resources.Core.Master.CsvExportCaption, MessageButtons.OK, MessageIcon.Information);
        }
        catch (IOException e)
        {
            var messageError = string.Format(Resources.Core.Master.CsvExportFileAlreadyOpenError, exportType);
            this.LogError(LogAreaBaseballClient.CSVSendTo, e, $"Failed to export {exportType} to CSV {singleGameSuffix}.");

            await _notificationService.ShowMessage(messageError, Resources.Core.Master.CsvExportCaption, MessageButtons.OK, MessageIcon.Error);
        }
        catch (Exception e)
        {
            var messageFailure = string.Format(Resources.Core.Master.CsvExportFailed, exportType);
            this.LogError(LogAreaBaseballClient.CSVSendTo, e, $"Failed to export {exportType} to CSV {singleGameSuffix}.");

            await _notificationService.ShowMessage(messageFailure, Resources.Core.Master.CsvExportCaption, MessageButtons.OK, MessageIcon.Error);
        }
    }
}
