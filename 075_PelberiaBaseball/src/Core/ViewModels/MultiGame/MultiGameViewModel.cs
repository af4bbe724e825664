/*
 * Multi-game screen view model. It fixes the mode to MultiGame, defaults to server data, and
 * routes event and game loading through the data service's Games API. Tab, chart and filter
 * handling all come from MultiEntityViewModel.
 */
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Common;
using Pelberia.Common.Services;
using Avalonia.Threading;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Core.Services.Scouting;
using Pelberia.Infrastructure.Logger;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame;

public sealed class MultiGameViewModel : MultiEntityViewModel, IMultiGameViewModel
{
    /// <summary>
    /// This screen handles two report types: multi-game and multi-opponent.
    /// </summary>
    protected override DataFilterMode[] SupportedReportTypes { get; } =
    [
        DataFilterMode.MultiGame,
        DataFilterMode.MultiOpponent
    ];

    public MultiGameViewModel(IDataService dataProvider,
                              IMultiGameDataFilterStateProvider dataFilterState,
                              INavigationStateProvider navigationState,
                              IMultiGameStateProvider chartState,
                              IMainMenuStateProvider menuState,
                              IZoneSprayChartNamingService namingService,
                              IChartsSettingsService chartSettings,
                              ISavedReportStateProvider savedReportsState,
                              INotificationService notification,
                              IDbConstantsService dbConstantsService,
                              IApplicationStateProvider appState,
                              IConfigurationProvider configurationProvider,
                              IScoutingContextBuilder scoutingContextBuilder) :
        base(dataProvider,
                dataFilterState,
                navigationState,
                chartState,
                namingService,
                chartSettings,
                menuState,
                savedReportsState,
                notification,
                dbConstantsService,
                appState,
                configurationProvider,
                scoutingContextBuilder)
    {
    }

    /// <summary>
    /// CompleteDataFilterInternal compares each filter's mode with this value, so filters in any
    /// other mode are ignored here.
    /// </summary>
    public override DataFilterMode DataFilterMode => DataFilterMode.MultiGame;

    /// <summary>
    /// New filters created by the base class use this as their data source.
    /// </summary>
    public override DataSourceType DefaultDataSource => DataSourceType.Server;

    /// <summary>
    /// One call fetches events for a whole batch of filters, with results keyed by the filter
    /// instance; progress messages and cancellation are passed through unchanged.
    /// </summary>
    protected override Task<IReadOnlyDictionary<DataFilter, IEnumerable<IMultiGameGame>>> GetMultiEntityEvents(DataFilter[] filters, IProgress<string>? progressReporter = null, 
        CancellationToken cancellation = default)
    {
        return _dataProvider.Games.GetMultiGameEvents(filters, progressReporter, cancellation);
    }

    /// <summary>
    /// Loads game records for the given ids with a single call.
    /// </summary>
    protected override Task<IEnumerable<IMultiGameGame>> GetMultiEntityGames(string[] gameOrSessionIds, CancellationToken cancellation = default)
    {
        return _dataProvider.Games.GetMultiGameGames(gameOrSessionIds, cancellation);
    }
}
