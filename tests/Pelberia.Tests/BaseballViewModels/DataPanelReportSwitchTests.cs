/*
 * Wires a multi-game data panel view model to message-bus state providers that all share one bus.
 * Services the report switch does not touch are empty proxies. The test then sets
 * SelectedDataReport and reads the result from the data panel state. The data filter is assigned
 * before the report is picked, so the switch happens with a filter in place.
 */
using System.Reflection;
using Avalonia.Headless.XUnit;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Scouting;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.Data.Offline;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Security;
using Pelberia.Common.Services;
using Pelberia.Tests.Baseball;
using ReactiveUI;
using Empty = Pelberia.Tests.BaseballApp.ApplicationControllerTests.NoOffline;

namespace Pelberia.Tests.BaseballViewModels;

// Picking another report in the data panel's drop-down runs the panel's report-change handler,
// which hands the new report type on to the data panel state.
public class DataPanelReportSwitchTests
{
    /// <summary>
    /// DispatchProxy.Create returns an implementation of the interface T whose every call goes to
    /// the Empty proxy's Invoke.
    /// </summary>
    static T None<T>() where T : class => DispatchProxy.Create<T, Empty>();

    [AvaloniaFact]
    public void Picking_another_report_sends_its_type_to_the_data_panel_state()
    {
        // For each division name, the constants fake answers with a Division whose numeric id runs
        // from 1 to 8 by position in the list.
        var dbConstants = FakeOf.Create<IDbConstantsService>(
            new[] { "AmericanLeagueEast", "AmericanLeagueCentral", "AmericanLeagueWest", "NationalLeagueEast", "NationalLeagueCentral", "NationalLeagueWest", "NpbCnt", "NpbPac" }
                .Select((name, i) => (name, (object?)new Division(new EntityId($"64e7000000000000000001{i:00}", (uint)i + 1), name, name, null!)))
                .ToArray());
        // Every provider is built on this one bus. The test keeps the same dataPanelState instance
        // it passes in, so it can read what the view model publishes.
        var bus = new MessageBus();
        var dataPanelState = new MessageBusDataPanelStateProvider(bus);
        // The controller's data provider is a lazy that returns null, so nothing in this path may
        // need it.
        var appState = new ApplicationController(new Lazy<IBaseballDataProvider>(() => null!), None<IBaseballAuthenticationService>(), None<IOfflineConfiguration>());
        var vm = new MultiGameDataPanelViewModel(None<IDataService>(), new MessageBusMultiGameDataFilterStateProvider(bus), new MessageBusNavigationStateProvider(bus),
            None<IZoneSprayChartNamingService>(), None<INotificationService>(), new ChartsSettingsService(_ => Avalonia.Media.Brushes.Red, _ => Avalonia.Media.Brushes.Blue),
            new MessageBusMainMenuStateProvider(bus), new MessageBusMultiGameStateProvider(bus), dataPanelState, new MessageBusSavedReportStateProvider(bus),
            None<IMultiGameViewModelFactory>(), dbConstants, appState, None<IConfigurationProvider>(), None<IScoutingContextBuilder>());
        vm.DataFilter = DataFilter.CreateNew(dbConstants, DataSourceType.MultiGame, DataFilterMode.DataPanel);

        // Assigning this property is what runs the report-change handler.
        vm.SelectedDataReport = DataPanelReports.Count;

        // GetCurrentOrDefault reads the latest value published on the state's SelectedReportType.
        Assert.Equal(DataPanelReports.Count, dataPanelState.SelectedReportType.GetCurrentOrDefault());
    }
}
