/*
 * Backs a single row of a data panel report. It classifies the row as a player, total or
 * pitch-type result and as a main row or first/second sub-row. It tracks expand state and two
 * groups of selections: zone side, and average/slugging/BABIP. Each row holds its parent
 * ReportViewModel and uses that report's services, filter and panel state. The video command asks
 * the concrete subclass whether a column has plays and what their assets are. It then opens the
 * video player with those assets or shows an error, raising the panel's loading flag while the
 * fetch runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.Baseball.Model.DatePanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.DataFilters;
using DataFilter = Pelberia.Baseball.Model.DataFilters.DataFilter;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel;

/// <summary>
/// Subclasses supply CanShowVideo and GetPitchAssets for their own column type, and TModel is the
/// row's result data.
/// </summary>
public abstract class ReportLineViewModel<TReport,TModel> : ViewModelBase<TModel>
    where TReport : IReportData
    where TModel : DataPanelReportResult
{
    protected readonly ReportViewModel<TReport> Report;
    /// <summary>
    /// Selections start as InZone and Avg, matching _avg being initialised to true.
    /// </summary>
    private ZoneAvg _isSelectedZone = ZoneAvg.InZone;
    private ZoneAvg _isSelectedAvgSlgBabip = ZoneAvg.Avg;
    private bool _isExpanded;
    private bool _isSubExpanded;
    private bool _outOfZone;
    private bool _inZone;
    private bool _avg = true;
    private bool _slg;
    private bool _babip;

    internal ReportLineViewModel(ReportViewModel<TReport> report, TModel model)
        : base(model)
    {
        Report = report;
        VideoCommand = new VideoCommand(ShowVideo, CanShowVideo);
        // Only InZone and OutOfZone set a flag here; any other SelectedZone leaves both flags
        // false while _isSelectedZone keeps its InZone default.
        switch (model.SelectedZone)
        {
            case ZoneAvg.InZone:
                InZone = true;
                break;
            case ZoneAvg.OutOfZone:
                OutOfZone = true;
                break;
        }
    }

    /// <summary>
    /// PitchType is tested as a bit flag, so this and IsPitchType are always opposites; e.g. a
    /// ResultType of Player without the PitchType bit makes this true.
    /// </summary>
    public bool IsPlayerOrTotal => (Model.ResultType & PlayerPitchTypeReportResult.PitchType) == 0;
    public bool IsPitchType => (Model.ResultType & PlayerPitchTypeReportResult.PitchType) > 0;
    /// <summary>
    /// True for None, MajorRow, MajorRowHidden and Total; sub-rows are identified instead by
    /// IsFirstSubRow and IsSecondSubRow.
    /// </summary>
    public bool IsRow => (Model.MyResultType == MajorRowAndSubRow.None)
                         | (Model.MyResultType == MajorRowAndSubRow.MajorRow)
                         | (Model.MyResultType == MajorRowAndSubRow.MajorRowHidden)
                         | (Model.MyResultType == MajorRowAndSubRow.Total);
    public bool IsFirstSubRow => (Model.MyResultType == MajorRowAndSubRow.Major_FirstRow);
    public bool IsSecondSubRow => (Model.MyResultType == MajorRowAndSubRow.Major_SecondRow);
    public bool IsEmpty => Model.IsEmpty;
    public ICommand VideoCommand { get; }
    public bool IsExpanded
    {
        get => _isExpanded;
        set => this.RaiseAndSetIfChanged(ref _isExpanded, value);
    }
    public bool IsSubExpanded
    {
        get => _isSubExpanded;
        set => this.RaiseAndSetIfChanged(ref _isSubExpanded, value);
    }

    protected virtual void UpdateReportTabTelemetryForPlay(object column) { }

    /// <summary>
    /// Runs the telemetry hook first, then raises the panel's loading flag before fetching; each
    /// exit path below sends false again.
    /// </summary>
    private async void ShowVideo(object column)
    {
        UpdateReportTabTelemetryForPlay(column);
        Report.DataPanelState.LoadingVideoAssets.Send(true);
        IEnumerable<VideoAsset> videoAssets;
        try
        {
            videoAssets = await GetPitchAssets(Report.Model.DataFilter, column);
        }
        catch (Exception ex)
        {
            // On a failed fetch it logs, shows the exception message, clears the loading flag and
            // returns without navigating.
            this.LogWarning(LogAreaBaseballClient.Reports, ex, "GetPitchAssets failed.");
            await Report.NotificationService.ShowCustomMessage(ex.Message, global::Pelberia.Baseball.Resources.Core.Master.Error, global::Pelberia.Common.Services.MessageButtons.OK);
            Report.DataPanelState.LoadingVideoAssets.Send(false);
            return;
        }
        // Materialises the sequence once, so the emptiness check and the navigation use the same
        // items.
        var playList = videoAssets.ToArray();
        if (playList.Any())
        {
            // Pickoff display is enabled only when the current report type is pickoff attempts or baserunning.
            var curReport = Report.DataPanelState.SelectedReportType.GetCurrentOrDefault();
            var isPickoffOrBaserunnersReport = curReport is DataPanelReports.PickoffAttempt or DataPanelReports.Baserunning;
            ShowVideoOptions showOptions = new()
            {
                PlaylistName = Report.Model.DataFilter.GetPlaylistName(),
                ShowPickoff = isPickoffOrBaserunnersReport,
                IsPickoffOrBaserunnersReport = isPickoffOrBaserunnersReport,
                OpenedFromReports = true,
            };
            Report.NavigationService.GoToDataPanelVideo.Send(playList, null, showOptions);
        }
        else
        {
            // An empty result is reported as an error instead of opening the player with no plays.
            await Report.NotificationService.ShowCustomMessage(global::Pelberia.Baseball.Resources.Core.DataPanel.NoVideoAssets, Master.Error, Pelberia.Common.Services.MessageButtons.OK);
        }
        // Clears the loading flag after both the navigation and the no-assets branch.
        Report.DataPanelState.LoadingVideoAssets.Send(false);
    }

    protected abstract bool CanShowVideo(object column);
    protected abstract Task<IEnumerable<VideoAsset>> GetPitchAssets(DataFilter filter, object column);

    /// <summary>
    /// Player rows show the row's player. Total rows pick a label from the main player filter's
    /// type, and a missing filter or another type gives an empty string. Any other result type also
    /// gives an empty string.
    /// </summary>
    public string PlayerName
    {
        get
        {
            switch (Model.ResultType)
            {
                case PlayerPitchTypeReportResult.Player:
                    return Model.Player.FullName;
                case PlayerPitchTypeReportResult.Total:
                    switch (Report.Model.DataFilter.MainPlayerFilter?.PlayerType)
                    {
                        case PlayerFilterType.Batter:
                            return Master.AllBatters;
                        case PlayerFilterType.Pitcher:
                            return Master.AllPitchers;
                        default:
                            return string.Empty;
                    }
            }
            return string.Empty;
        }
    }
    /// <summary>
    /// Complementary pair: Model.ZoneAvg integer values below 3 show the zone selector, and 3 and
    /// above show the average selector.
    /// </summary>
    public bool VisibleZone => (int)Model.ZoneAvg < 3;
    public bool VisibleAVG => (int)Model.ZoneAvg >= 3;

    public ZoneAvg IsSelectedZone
    {
        get => _isSelectedZone;
        set
        {
            this.RaiseAndSetIfChanged(ref _isSelectedZone, value);
            // Also notifies IsSelectedAvgSlgBabip, so bindings on the second selection re-read it
            // when the zone changes.
            this.RaisePropertyChanged(nameof(IsSelectedAvgSlgBabip));
        }
    }
    public bool OutOfZone
    {
        get => _outOfZone;
        set
        {
            // Writes the backing field directly instead of using the IsSelectedZone setter, then
            // announces IsSelectedZone explicitly after the flag changes.
            _isSelectedZone = ZoneAvg.OutOfZone;
            this.RaiseAndSetIfChanged(ref _outOfZone, value);
            this.RaisePropertyChanged(nameof(IsSelectedZone));
        }
    }
    public bool InZone
    {
        get => _inZone;
        set
        {
            _isSelectedZone = ZoneAvg.InZone;
            this.RaiseAndSetIfChanged(ref _inZone, value);
            this.RaisePropertyChanged(nameof(IsSelectedZone));
        }
    }

    public ZoneAvg IsSelectedAvgSlgBabip
    {
        get => _isSelectedAvgSlgBabip;
        set => this.RaiseAndSetIfChanged(ref _isSelectedAvgSlgBabip, value);
    }
    public bool Avg
    {
        get => _avg;
        set
        {
            // Same pattern as the zone flags: set the selection field, update the flag, then
            // notify IsSelectedAvgSlgBabip.
            _isSelectedAvgSlgBabip = ZoneAvg.Avg;
            this.RaiseAndSetIfChanged(ref _avg, value);
            this.RaisePropertyChanged(nameof(IsSelectedAvgSlgBabip));
        }
    }
    public bool Slg
    {
        get => _slg;
        set
        {
            _isSelectedAvgSlgBabip = ZoneAvg.Slg;
            this.RaiseAndSetIfChanged(ref _slg, value);
            this.RaisePropertyChanged(nameof(IsSelectedAvgSlgBabip));
        }
    }
    public bool Babip
    {
        get => _babip;
        set
        {
            _isSelectedAvgSlgBabip = ZoneAvg.Babip;
            this.RaiseAndSetIfChanged(ref _babip, value);
            this.RaisePropertyChanged(nameof(IsSelectedAvgSlgBabip));
        }
    }

    public override string ToString()
    {
        // Null-safe: returns null when no model is set.
        return Model?.ToString();
    }
}
