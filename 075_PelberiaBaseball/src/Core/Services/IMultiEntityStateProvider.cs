/*
 * Shared set of state messages for multi-entity chart views. View models publish and observe
 * chart, report-tab, filter, save, video and ordering events through it. Each property is an
 * IStateMessage typed by its payload, which is most often a ZoneSprayChart or a
 * ZoneSprayChartReport. Several messages carry two values, and RequestToSaveReport carries three,
 * so publishers and subscribers must agree on the argument order.
 */
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.MultiGame.VisualFilters;
using Pelberia.Baseball.Model.MultiGame.VisualSettings;
using Pelberia.Common;
using Pelberia.Common.Collections;
using Pelberia.Baseball.Core.ViewModels;

namespace Pelberia.Baseball.Core.Services;

public interface IMultiEntityStateProvider
{
    IStateMessage<ZoneSprayChart> ViewFilterSummary { get; }
    IStateMessage<ZoneSprayChart> CloseFilterSummary { get; }
    IStateMessage<bool> IsQuickSelectOpened { get; }
    IStateMessage<ZoneSprayChart> DeleteChart { get; }
    IStateMessage<bool> IsDeleteMode { get; }
    IStateMessage<ZoneSprayChart> DataLoaded { get; }
    IStateMessage<ZoneSprayChart> DataFilterApplied { get; }
    IStateMessage<VisualFilter> VisualFilterChanged { get; }
    IStateMessage<ZoneSprayChart> VisualFilterApplied { get; }
    /// <summary>
    /// Both payload values have the same settings type, so their order is the only thing that tells
    /// them apart.
    /// </summary>
    IStateMessage<ZoneSprayChartVisualSettings, ZoneSprayChartVisualSettings> VisualSettingsChanged { get; }
    IStateMessage<ZoneSprayChart> DuplicateChart { get; }
    IStateMessage<ZoneSprayChartReport> DuplicateReportTab { get; }
    IStateMessage<IEnumerable<DataFilterSelectionState>> MultipleDuplicateReportTab { get; }
    /// <summary>
    /// The first payload is typed as object, so receivers must cast it. The second is the chart.
    /// </summary>
    IStateMessage<object, ZoneSprayChart> PitchesSelectionChanged { get; }
    IStateMessage<ZoneSprayChartReport> SelectedReport { get; }
    IStateMessage<ZoneSprayChartReport> RevertToSaved { get; }
    /// <summary>
    /// Carries no payload, unlike ReportTabAdded below, which carries a report.
    /// </summary>
    IStateMessage AddNewReportTab { get; }
    IStateMessage<ZoneSprayChartReport> ReportTabAdded { get; }
    /// <summary>
    /// The payload is a reactive dictionary keyed by report, mapping each report to one chart.
    /// </summary>
    IStateMessage<IReactiveDictionary<ZoneSprayChartReport, ZoneSprayChart>> ReportsWithSelectedChart { get; }
    IStateMessage<ZoneSprayChartReport> CloseReportTab { get; }
    /// <summary>
    /// Carries three values: the report, a list of string pairs and a bool flag.
    /// </summary>
    IStateMessage<ZoneSprayChartReport, List<Tuple<string, string>>, bool> RequestToSaveReport { get; }
    IStateMessage<ZoneSprayChartReport> UpdateRequestToSaveReport { get; }
    IStateMessage<ZoneSprayChartReport> ToSaveReport { get; }
    IStateMessage<ZoneSprayChartReport> CancelRenameReport { get; }
    /// <summary>
    /// Pairs a bool with a string.
    /// </summary>
    IStateMessage<bool, string> LoadingAndSavingReport { get; }
    /// <summary>
    /// Pairs an at-bat video event with the video assets.
    /// </summary>
    IStateMessage<IReadOnlyAtBatVideoEvent, IEnumerable<VideoAsset>> CalculatePitchAtBat { get; }
    IStateMessage<AtBatInfo> ShowAtBatVideo { get; }
    IStateMessage<bool, bool> DataFilterLoadingState { get; }
    IStateMessage<ZoneSprayChart> SelectedChartToPlayVideo { get; }
    IStateMessage<ZoneSprayChart> LoadedSavedReportsRestoreSelection { get; }
    IStateMessage<Dictionary<VideoCompareMode, string>> UpdatePlayListName { get; }
    IStateMessage<VideoMode> CurrentVideoMode { get; }
    IStateMessage<SavedMultiplePlayersColumnsOrdering> MultiplePlayersSavedOrdering { get; }
    /// <summary>
    /// The double value is nullable, so subscribers must handle a report that arrives without one.
    /// </summary>
    IStateMessage<ZoneSprayChartReport, double?> PrevSelectedReport { get; }
    /// <summary>
    /// A payload-free signal.
    /// </summary>
    IStateMessage ClearTableFilters { get; }
}
