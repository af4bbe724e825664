/*
 * Exports either the events or the statistics currently shown in a multi-game or multi-practice
 * view to CSV. The constructor builds `FileName` once from the view model's data filter.
 * `ExportToCsvFile` does nothing when no name could be built. Otherwise it collects the chosen
 * pitches' events through the base id lookup, or the stat tables converted from the stats view
 * model, and hands them to `WriteToCsv`. Multi-practice mode changes the name suffix, the event
 * store and the `isGame` flag.
 */
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Data.DataExport.PlayerStats;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.UIModel;
using Pelberia.Common.Services;
using Pelberia.Controls.Wrappers;
using Pelberia.Baseball.Core.ViewModels.MultiGame;

namespace Pelberia.Baseball.Core.Export;

public class MultiGameCsvExporter : GameCsvExporterBase
{
    private readonly IMultiVisualizationViewModel _multiGameViewModel;
    private readonly MultiGameCsvExportType _exportType;

    /// <summary>
    /// Leaves the view model null; `SetFileName` and the export methods cannot run on such an
    /// instance.
    /// </summary>
    public MultiGameCsvExporter()
    {
    }

    public MultiGameCsvExporter(IWindowWrapper window, IMultiVisualizationViewModel multiGameViewModel, MultiGameCsvExportType exportType) 
        : base(window, multiGameViewModel.DataService, multiGameViewModel.CsvExportHelper, multiGameViewModel.ConfigurationProvider, multiGameViewModel.NotificationService)
    {
        _multiGameViewModel = multiGameViewModel;
        _exportType = exportType;

        // The name is fixed at construction, so filter changes made afterwards are not reflected
        // in it.
        SetFileName(exportType);
    }

    private void SetFileName(MultiGameCsvExportType exportType)
    {
        // With no main player name, `FileName` stays null, and `ExportToCsvFile` later returns
        // without writing.
        if (_multiGameViewModel.Model?.DataFilter?.MainPlayerFilter?.Name == null)
        {
            FileName = null;
            return;
        }

        var practiceSuffix = string.Empty;
        if (_multiGameViewModel.Model.DataFilter.Mode == DataFilterMode.MultiPractice)
        {
            // Hyphens in the tooltip text become underscores, so a text such as "A-B" yields the
            // suffix "_A_B".
            practiceSuffix = $"_{Resources.Core.Master.MultiPracticeToolTip}".Replace("-", "_");
        }

        // With an empty player id the name has no seasons part, for example "Doe_J_Events".
        if (_multiGameViewModel.Model.DataFilter.MainPlayerFilter.PlayerId.IsEmpty)
        {
            FileName = $"{GetPlayerFilterName()}{practiceSuffix}_{exportType}";
            return;
        }

        var playerName = GetPlayerFilterName();
        // Distinct season ids are joined with "_": selected ids 7, 7 and 9 give "7_9", and the
        // full name becomes "Doe_J_7_9_Events".
        var seasons = string.Join("_", _multiGameViewModel.Model.DataFilter.PlayerSeasonsFilter.Selected.Select(s => s.Season.Iid).Distinct());
        FileName =  $"{playerName}_{seasons}{practiceSuffix}_{exportType}";
    }

    private string GetPlayerFilterName()
    {
        // Spaces are dropped and commas become underscores, so "Doe, J" becomes "Doe_J".
        return _multiGameViewModel.Model.DataFilter.MainPlayerFilter.Name.Replace(" ", string.Empty).Replace(",", "_");
    }

    public override async Task ExportToCsvFile(string csvFilePath)
    {
        // The check uses `FileName`, not the given path, so an exporter that built no name writes
        // nothing even when a path was chosen.
        if (string.IsNullOrWhiteSpace(FileName))
        {
            return;
        }

        IEnumerable<IEventEntity>? events = null;
        BatballPlayerStatsEntity? stats = null;

        switch (_exportType)
        {
            case MultiGameCsvExportType.Events:
                events = await GetEventsForExport();
                break;
            case MultiGameCsvExportType.Stats:
                stats = GetStatsForExport();
                break;
            default:
                throw new ArgumentOutOfRangeException($"Not supported {_exportType}.");
        }

        // `isGame` is false only in multi-practice mode, which matches the practice store used to
        // load the events.
        await WriteToCsv(csvFilePath, events, stats, _exportType, isSingleGame: false, isGame: _multiGameViewModel.Model.DataFilter.Mode != DataFilterMode.MultiPractice);
    }

    protected override Task<IEnumerable<IEventEntity>?> GetEventsForExport()
    {
        var pitchIds = GetExportedPitchIds(_multiGameViewModel.Model.Pitches.ToArray());

        // When no pitch passes the filter, null is returned instead of querying the store.
        if (!pitchIds.IsEmpty())
        {
            return GetEventsByIds(pitchIds, _multiGameViewModel.Model.DataFilter.Mode == DataFilterMode.MultiPractice);
        }

        return Task.FromResult<IEnumerable<IEventEntity>?>(null);
    }

    /// <summary>
    /// A pitch is kept only if it is visible. If any pitch is selected, it must also be selected,
    /// and if any pitch is disabled, it must also be enabled. Example: A is visible and selected, B
    /// is visible and unselected, C is visible, selected and disabled; only A's id is returned.
    /// With nothing selected or disabled, every visible pitch is returned.
    /// </summary>
    internal static string[] GetExportedPitchIds(IAtBatEventEx[] pitches)
    {
        var anySelected = pitches.Any(p => p.IsSelected);
        var anyDisabled = pitches.Any(p => p.IsDisabled);

        var pitchIds = pitches.Where(p => p.IsVisible &&
                                          ((anySelected && p.IsSelected) || (!anySelected)) &&
                                          ((anyDisabled && !p.IsDisabled) || (!anyDisabled)))
                              .Select(p => p.AtBatEvent.Id.Id)
                              .ToArray();

        return pitchIds;
    }

    private Data.DataExport.PlayerStats.BatballPlayerStatsEntity GetStatsForExport()
    {
        // Only the first plate-appearance row is exported, with empty stats when there are none.
        // The other tables are deferred `Select` sequences, converted when the helper enumerates
        // them.
        var exportEntity = new Data.DataExport.PlayerStats.BatballPlayerStatsEntity
        {
            BasicPlayerStats = _multiGameViewModel.StatsViewModel.PlateAppearanceStats.Select(s => s.Convert())
                .FirstOrDefault() ?? new Data.DataExport.PlayerStats.BasicPlayerStats(),
            PitchTypeStats = _multiGameViewModel.StatsViewModel.PitchTypeStats.Select(s => s.Convert()),
            PitchResultStats = _multiGameViewModel.StatsViewModel.PitchResultStats.Select(s => s.Convert()),
            BipTypeStats = _multiGameViewModel.StatsViewModel.BipTypeStats.Select(s => s.Convert()),
            BipResultStats = _multiGameViewModel.StatsViewModel.BipResultStats.Select(s => s.Convert()),
            NonBipResultStats = _multiGameViewModel.StatsViewModel.NonBipResultStats.Select(s => s.Convert())
        };

        return exportEntity;
    }
}
