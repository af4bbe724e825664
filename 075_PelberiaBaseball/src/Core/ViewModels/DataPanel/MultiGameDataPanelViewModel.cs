/*
 * Adapts the shared data panel to multi-game data. It declares which filter modes the panel
 * handles, sets MultiGame as the default data source, and sends event and game loading to the data
 * provider's Games service. The constructor passes all its services unchanged to
 * DataPanelViewModel.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Core.Services.Scouting;
using Pelberia.Baseball.App;
using Pelberia.Common.Services;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel;

public class MultiGameDataPanelViewModel : DataPanelViewModel
{
    /// <summary>
    /// Only session-based and game-based multi-game filtering are listed as supported by this
    /// panel.
    /// </summary>
    protected override DataFilterMode[] SupportedReportTypes { get; } = [DataFilterMode.MultipleGamesBySession, DataFilterMode.MultipleGamesByGame];

    public MultiGameDataPanelViewModel(
        IDataService dataProvider,
        IMultiGameDataFilterStateProvider dataFilterState,
        INavigationStateProvider navigationState,
        IZoneSprayChartNamingService namingService,
        INotificationService notificationService,
        IChartsSettingsService chartSettings,
        IMainMenuStateProvider menuState,
        IMultiGameStateProvider chartState,
        IDataPanelStateProvider dataPanelState,
        ISavedReportStateProvider savedReportsState,
        IMultiGameViewModelFactory viewModelsFactory,
        IDbConstantsService dbConstantsService,
        IApplicationStateProvider appState,
        IConfigurationProvider configurationProvider,
        IScoutingContextBuilder scoutingContextBuilder)
        : base(dataProvider, dataFilterState, navigationState, namingService, notificationService, chartSettings, menuState, chartState, dataPanelState, savedReportsState, viewModelsFactory, dbConstantsService, appState, configurationProvider, scoutingContextBuilder)
    {
    }

    public override DataSourceType DefaultDataSource => DataSourceType.MultiGame;

    protected override Task<IReadOnlyDictionary<DataFilter, IEnumerable<IMultiGameGame>>> GetMultiEntityEvents(
        DataFilter[] filters, IProgress<String>? progressReporter = null, CancellationToken cancellation = default)
    {
        // Each filter is mapped to its games; progress text and cancellation are passed through to
        // the service unchanged.
        return _dataProvider.Games.GetMultiGameEvents(filters, progressReporter, cancellation);
    }

    protected override Task<IEnumerable<IMultiGameGame>> GetMultiEntityGames(String[] gameOrSessionIds, CancellationToken cancellation = default)
    {
        // A single array holds both game and session ids, which are handed to the service as they
        // are.
        return _dataProvider.Games.GetMultiGameGames(gameOrSessionIds, cancellation);
    }
}
