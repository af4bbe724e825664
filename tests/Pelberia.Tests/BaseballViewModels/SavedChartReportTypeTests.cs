/*
 * Builds the multi-game data panel view model on one message bus, with empty proxies for the
 * services it does not use. It then assigns a chart stored with the report type Game and checks
 * which report the panel selects afterwards. The chart's filter is new and in data panel mode, and
 * no report data has been loaded before the assignment.
 */
using System.Reflection;
using Avalonia.Headless.XUnit;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Scouting;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.Data.Offline;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Security;
using Pelberia.Common.Services;
using Pelberia.Tests.Baseball;
using ReactiveUI;
using Empty = Pelberia.Tests.BaseballApp.ApplicationControllerTests.NoOffline;

namespace Pelberia.Tests.BaseballViewModels;

// A multi-game chart saved before any report was loaded is stored with the report type Game; picked
// in the data panel after Load, it keeps the panel's selected report, which the report factory makes.
public class SavedChartReportTypeTests
{
    /// <summary>
    /// Returns an implementation of interface T whose every call goes to the Empty proxy.
    /// </summary>
    static T None<T>() where T : class => DispatchProxy.Create<T, Empty>();

    [AvaloniaFact]
    public void A_loaded_chart_saved_without_report_data_keeps_the_panels_report()
    {
        // The constants fake answers each division name with a Division numbered 1 to 8 in list
        // order.
        var dbConstants = FakeOf.Create<IDbConstantsService>(
            new[] { "AmericanLeagueEast", "AmericanLeagueCentral", "AmericanLeagueWest", "NationalLeagueEast", "NationalLeagueCentral", "NationalLeagueWest", "NpbCnt", "NpbPac" }
                .Select((name, i) => (name, (object?)new Division(new EntityId($"64e7000000000000000001{i:00}", (uint)i + 1), name, name, null!)))
                .ToArray());
        var bus = new MessageBus();
        // The controller's data provider lazy returns null, so nothing that runs here may need it.
        var appState = new ApplicationController(new Lazy<IBaseballDataProvider>(() => null!), None<IBaseballAuthenticationService>(), None<IOfflineConfiguration>());
        var vm = new MultiGameDataPanelViewModel(None<IDataService>(), new MessageBusMultiGameDataFilterStateProvider(bus), new MessageBusNavigationStateProvider(bus),
            None<IZoneSprayChartNamingService>(), None<INotificationService>(), new ChartsSettingsService(_ => Avalonia.Media.Brushes.Red, _ => Avalonia.Media.Brushes.Blue),
            new MessageBusMainMenuStateProvider(bus), new MessageBusMultiGameStateProvider(bus), new MessageBusDataPanelStateProvider(bus), new MessageBusSavedReportStateProvider(bus),
            None<IMultiGameViewModelFactory>(), dbConstants, appState, None<IConfigurationProvider>(), None<IScoutingContextBuilder>());
        var filter = DataFilter.CreateNew(dbConstants, DataSourceType.MultiGame, DataFilterMode.DataPanel);

        // The chart is made with the report type Game and the multi-game server reload mode; the
        // two trailing flags are both true.
        vm.SelectedChart = new ZoneSprayChart(new ZoneSprayChartReport("Walsh", true, DataFilterMode.MultiGame), filter, ZoneSprayChartReloadMode.LoadFromServerForMultiGame, DataPanelReports.Game, true, true);

        // The panel stays on BasicStats instead of switching to the chart's Game.
        Assert.Equal(DataPanelReports.BasicStats, vm.SelectedDataReport);
    }
}
