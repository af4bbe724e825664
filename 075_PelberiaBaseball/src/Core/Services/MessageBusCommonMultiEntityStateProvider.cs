/*
 * Declares a shared set of named message-bus channels for a multi-entity screen (charts, report
 * tabs, filters, saving, video), so view models can exchange state without holding references to
 * each other. The abstract class only builds and exposes the channels. It has no behaviour of its
 * own. Each channel is created once in the constructor with the name prefix that the subclass
 * passes, and it never changes afterwards. Two channels get a first value as soon as they are
 * built. A few channels are given an immediate scheduler so that their deliveries run
 * synchronously.
 */
using ReactiveUI;
using Pelberia.Baseball.Core.Services.StateProvider;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.MultiGame.VisualFilters;
using Pelberia.Baseball.Model.MultiGame.VisualSettings;
using Pelberia.Common;
using Pelberia.Common.Collections;
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using Pelberia.Baseball.Core.ViewModels;

namespace Pelberia.Baseball.Core.Services
{
    public abstract class MessageBusCommonMultiEntityStateProvider : IMultiEntityStateProvider
    {
        /// <summary>
        /// The contract string is joined to each channel name with no separator, so each subclass
        /// must pass its own prefix. For example, a contract of "MessageBusMultiGameStateProvider"
        /// and the name "DataLoaded" give "MessageBusMultiGameStateProviderDataLoaded". Two
        /// providers with the same prefix would share channel names on the same bus.
        /// </summary>
        protected MessageBusCommonMultiEntityStateProvider(IMessageBus bus, string contract)
        {
            // ImmediateScheduler runs scheduled work at once on the calling thread; it does not
            // marshal to a UI thread. Only the channels that receive this argument use it.
            var mainThreadScheduler = ImmediateScheduler.Instance;

            ViewFilterSummary = bus.CreateStateMessage<ZoneSprayChart>(this, $"{contract}ViewFilterSummary");
            CloseFilterSummary = bus.CreateStateMessage<ZoneSprayChart>(this, $"{contract}CloseFilterSummary");
            IsQuickSelectOpened = bus.CreateStateMessage<bool>(this, $"{contract}IsQuickSelectOpened");
            IsDeleteMode = bus.CreateStateMessage<bool>(this, $"{contract}IsDeleteMode");
            DeleteChart = bus.CreateStateMessage<ZoneSprayChart>(this, $"{contract}DeleteChart", mainThreadScheduler);
            DataLoaded = bus.CreateStateMessage<ZoneSprayChart>(this, $"{contract}DataLoaded");
            DataFilterApplied = bus.CreateStateMessage<ZoneSprayChart>(this, $"{contract}DataFilterApplied");
            VisualFilterChanged = bus.CreateStateMessage<VisualFilter>(this, $"{contract}VisualFilterChanged");
            VisualFilterApplied = bus.CreateStateMessage<ZoneSprayChart>(this, $"{contract}VisualFilterApplied");
            VisualSettingsChanged = bus.CreateStateMessage<ZoneSprayChartVisualSettings, ZoneSprayChartVisualSettings>(bus, $"{contract}VisualSettingsChanged");
            DuplicateChart = bus.CreateStateMessage<ZoneSprayChart>(this, $"{contract}DuplicateChart");
            SelectedReport = bus.CreateStateMessage<ZoneSprayChartReport>(this, $"{contract}SelectedReport");
            AddNewReportTab = bus.CreateStateMessage(this, $"{contract}AddNewReportTab", mainThreadScheduler);
            ReportTabAdded = bus.CreateStateMessage<ZoneSprayChartReport>(this, $"{contract}ReportTabAdded", mainThreadScheduler);
            ReportsWithSelectedChart = bus.CreateStateMessage<IReactiveDictionary<ZoneSprayChartReport, ZoneSprayChart>>(bus, $"{contract}ReportsWithSelectedChart");
            CloseReportTab = bus.CreateStateMessage<ZoneSprayChartReport>(this, $"{contract}CloseReportTab", mainThreadScheduler);

            // An empty dictionary is sent right after the channel is created. Code that reads or
            // subscribes later will find a dictionary value already sent, not an empty channel.
            // Replacing this with a later send would change what early readers see.
            ReportsWithSelectedChart.Send(new ReactiveDictionary<ZoneSprayChartReport, ZoneSprayChart>());

            PitchesSelectionChanged = bus.CreateStateMessage<object, ZoneSprayChart>(this, $"{contract}PitchesSelectionChanged");
            DuplicateReportTab = bus.CreateStateMessage<ZoneSprayChartReport>(this, $"{contract}DuplicateReportTab");

            MultipleDuplicateReportTab = bus.CreateStateMessage<IEnumerable<DataFilterSelectionState>>(this, $"{contract}MultipleDuplicateReportTab");
            RevertToSaved = bus.CreateStateMessage<ZoneSprayChartReport>(this, $"{contract}RevertToSaved");
            // This channel carries three values together: the report, a list of string pairs, and
            // a flag.
            RequestToSaveReport = bus.CreateStateMessage<ZoneSprayChartReport, List<Tuple<string, string>>, bool>(this, $"{contract}RequestToSaveReport");
            UpdateRequestToSaveReport = bus.CreateStateMessage<ZoneSprayChartReport>(this, $"{contract}UpdateRequestToSaveReport");
            ToSaveReport = bus.CreateStateMessage<ZoneSprayChartReport>(this, $"{contract}ToSaveReport");
            CancelRenameReport = bus.CreateStateMessage<ZoneSprayChartReport>(this, $"{contract}CancelRenameReport");
            LoadingAndSavingReport = bus.CreateStateMessage<bool, string>(this, $"{contract}LoadingAndSavingReport");
            CalculatePitchAtBat = bus.CreateStateMessage<IReadOnlyAtBatVideoEvent, IEnumerable<VideoAsset>>(this, $"{contract}CalculatePitchAtBat");
            ShowAtBatVideo = bus.CreateStateMessage<AtBatInfo>(this, $"{contract}ShowAtBatVideo");
            DataFilterLoadingState = bus.CreateStateMessage<bool, bool>(this, $"{contract}DataFilterLoadingState");
            SelectedChartToPlayVideo = bus.CreateStateMessage<ZoneSprayChart>(this, $"{contract}SelectedChartToPlayVideo");
            LoadedSavedReportsRestoreSelection = bus.CreateStateMessage<ZoneSprayChart>(this, $"{contract}LoadedSavedReportsRestoreSelection");
            UpdatePlayListName = bus.CreateStateMessage<Dictionary<VideoCompareMode, String>>(this, $"{contract}UpdatePlayListName");
            CurrentVideoMode = bus.CreateStateMessage<VideoMode>(this, $"{contract}CurrentVideoMode");
            // VideoMode.None is sent at construction, so the channel starts from an explicit mode
            // value rather than having no value sent.
            CurrentVideoMode.Send(VideoMode.None);

            MultiplePlayersSavedOrdering = bus.CreateStateMessage<SavedMultiplePlayersColumnsOrdering>(this, $"{contract}MultiplePlayersSavedOrdering", mainThreadScheduler);
            // This channel pairs the previously selected report with an optional double. It is
            // delivered through the immediate scheduler, like the other tab-related channels.
            PrevSelectedReport = bus.CreateStateMessage<ZoneSprayChartReport, double?>(this, $"{contract}PrevSelectedReport", mainThreadScheduler);

            ClearTableFilters = bus.CreateStateMessage(this, $"{contract}ClearTableFilters");
        }

        /// <summary>
        /// Every property is read-only and set exactly once in the constructor. Subscribers can
        /// therefore keep references to these channel objects for the provider's lifetime.
        /// </summary>
        public IStateMessage<ZoneSprayChart> ViewFilterSummary { get; }
        public IStateMessage<ZoneSprayChart> CloseFilterSummary { get; }
        public IStateMessage<bool> IsQuickSelectOpened { get; }
        public IStateMessage<bool> IsDeleteMode { get; }
        public IStateMessage<ZoneSprayChart> DeleteChart { get; }
        public IStateMessage<ZoneSprayChart> DataLoaded { get; }
        public IStateMessage<ZoneSprayChart> DataFilterApplied { get; }
        public IStateMessage<VisualFilter> VisualFilterChanged { get; }
        public IStateMessage<ZoneSprayChart> VisualFilterApplied { get; }
        public IStateMessage<ZoneSprayChartVisualSettings, ZoneSprayChartVisualSettings> VisualSettingsChanged { get; }
        public IStateMessage<ZoneSprayChart> DuplicateChart { get; }
        public IStateMessage<ZoneSprayChartReport> DuplicateReportTab { get; }
        public IStateMessage<IEnumerable<DataFilterSelectionState>> MultipleDuplicateReportTab { get; }
        public IStateMessage<object, ZoneSprayChart> PitchesSelectionChanged { get; }
        public IStateMessage<ZoneSprayChartReport> SelectedReport { get; }
        /// <summary>
        /// These channels take no type argument and carry no payload; they only signal that
        /// something happened.
        /// </summary>
        public IStateMessage AddNewReportTab { get; }
        public IStateMessage<ZoneSprayChartReport> ReportTabAdded { get; }
        public IStateMessage<IReactiveDictionary<ZoneSprayChartReport, ZoneSprayChart>> ReportsWithSelectedChart { get; }
        public IStateMessage<ZoneSprayChartReport> CloseReportTab { get; }
        public IStateMessage<ZoneSprayChartReport> RevertToSaved { get; }
        public IStateMessage<ZoneSprayChartReport, List<Tuple<string, string>>, bool> RequestToSaveReport { get; }
        public IStateMessage<ZoneSprayChartReport> UpdateRequestToSaveReport { get; }
        public IStateMessage<ZoneSprayChartReport> ToSaveReport { get; }
        public IStateMessage<ZoneSprayChartReport> CancelRenameReport { get; }
        public IStateMessage<bool, string> LoadingAndSavingReport { get; }
        public IStateMessage<IReadOnlyAtBatVideoEvent, IEnumerable<VideoAsset>> CalculatePitchAtBat { get; }
        public IStateMessage<AtBatInfo> ShowAtBatVideo { get; }
        public IStateMessage<bool, bool> DataFilterLoadingState { get; }
        public IStateMessage<ZoneSprayChart> SelectedChartToPlayVideo { get; }
        public IStateMessage<ZoneSprayChart> LoadedSavedReportsRestoreSelection { get; }
        public IStateMessage<Dictionary<VideoCompareMode, String>> UpdatePlayListName { get; }
        public IStateMessage<VideoMode> CurrentVideoMode { get; }
        public IStateMessage<SavedMultiplePlayersColumnsOrdering> MultiplePlayersSavedOrdering { get; }
        public IStateMessage<ZoneSprayChartReport, double?> PrevSelectedReport { get; }
        public IStateMessage ClearTableFilters { get; }
    }
}
