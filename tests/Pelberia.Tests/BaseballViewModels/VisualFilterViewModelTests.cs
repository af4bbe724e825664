/*
 * Builds a multi-game zone spray chart over a data-panel filter and attaches a multi-game visual
 * filter view model to the chart's visual filter. It then selects one pitcher-arm facet and checks
 * that the state provider's current visual filter is that same object. The ReactiveUI main-thread
 * scheduler is swapped for the whole test and put back afterwards.
 */
using System.Reactive.Concurrency;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Core.ViewModels.MultiGame.VisualFilters;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Tests.Baseball;
using ReactiveUI;

namespace Pelberia.Tests.BaseballViewModels;

// A visual filter the user picks on a chart is applied and sent to the chart's screen.
public class VisualFilterViewModelTests
{
    // The multi-game data panel's chart keeps the panel's filter, whose mode is none that telemetry names.
    [Fact]
    public void A_picked_pitcher_hand_reaches_the_chart_of_the_data_panels_filter()
    {
        var mainThread = RxApp.MainThreadScheduler;
        // Any work scheduled on RxApp.MainThreadScheduler now runs inline, so the assertion can
        // read the result right after the selection.
        RxApp.MainThreadScheduler = ImmediateScheduler.Instance;
        try
        {
            var bus = new MessageBus();
            // The state provider publishes over this bus, and the view model's localization
            // provider shares it.
            var chartState = new MessageBusMultiGameStateProvider(bus);
            var filter = DataFilter.CreateNew(DataFilterTests.DbConstants(), DataSourceType.MultiGame, DataFilterMode.DataPanel);
            var chart = new ZoneSprayChart(new ZoneSprayChartReport("Walsh", true, DataFilterMode.MultiGame), filter,
                ZoneSprayChartReloadMode.LoadFromServerForMultiGame, DataPanelReports.HR, true, true);
            // Only constructing the view model and setting Model matter here; the reference is
            // discarded.
            _ = new MultiGameVisualFilterViewModel(chartState, FakeOf.Create<ILocalizationService>(), new MessageBusLocalizationStateProvider(bus)) { Model = chart.VisualFilter };

            // Selecting the first pitch-arm facet stands for the user's pick.
            chart.VisualFilter.PitchArm.AllFacets[0].IsSelected = true;

            // Assert.Same checks reference identity, so the provider must hold the chart's own
            // visual filter object.
            Assert.Same(chart.VisualFilter, chartState.VisualFilterChanged.GetCurrentOrDefault());
        }
        finally
        {
            // Restored in finally so a failing assertion cannot leave the immediate scheduler in
            // the static RxApp for other tests.
            RxApp.MainThreadScheduler = mainThread;
        }
    }
}
