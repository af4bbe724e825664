/*
 * Mirrors the multi-game filter view model for practice sessions. It removes the game-only
 * GameType filter at construction and again when filtering the menu, and it hides
 * softball-excluded filters for non-baseball sports. The sources offered are Practice and, only
 * with shared access, Shared. Initialization loads those sources and then selects Practice.
 */
using System.Collections;
using System.Collections.Concurrent;
using Avalonia.Threading;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public sealed class MultiPracticeDataFilterViewModel : DataFilterViewModel
{
    /// <summary>
    /// GameType is the only game-only filter, and this array drives both the removal at
    /// construction and the menu filtering.
    /// </summary>
    private static readonly DataFilterMenuItem[] GamesOnlyFilters =
    [
        DataFilterMenuItem.GameType
    ];

    public MultiPracticeDataFilterViewModel(IMultiPracticeDataFilterStateProvider stateProvider,
        ILocalizationService localizationService,
        ILocalizationStateProvider localizationStateProvider,
        IDataPanelStateProvider dataPanelState,
        INavigationStateProvider navigationStateProvider,
        IMultiPracticeStateProvider multiGameStateProvider,
        IConfigurationProvider configurationProvider,
        IMultiPracticeViewModelFactory viewModelFactory,
        App.IApplicationStateProvider appState,
        IDispatcher dispatcher)
        : base(stateProvider, localizationService, localizationStateProvider, dataPanelState, navigationStateProvider, multiGameStateProvider, configurationProvider,
               viewModelFactory, appState, dispatcher)
    {
        // Executes once the base constructor has finished building its filters.
        RemoveHiddenGamesFilters();
    }

    protected override async Task OnInitializeAsync(CancellationToken cancellation = default)
    {
        await Sources.Load(cancellation);

        // Load must finish before this line, since First throws if the loaded sources contain no
        // Practice entry.
        Sources.Selected = Sources.First(s => s.Model == DataSourceType.Practice);
    }

    protected override Dictionary<DataFilterMenuItem, Type> FilteredViewModelsByMenu(
        bool isBaseball,
        Dictionary<DataFilterMenuItem, Type> viewModelsByMenu)
    {
        // For softball, keys in HiddenSoftballFilters are dropped, and GameType is dropped for
        // every sport.
        return viewModelsByMenu
            .Where(w => (isBaseball || HiddenSoftballFilters.Contains(w.Key) == false) &&
                        GamesOnlyFilters.Contains(w.Key) == false)
            .ToDictionary(key => key.Key, value => value.Value);

    }

    protected override IEnumerable<DataSourceType> GetDataSources()
    {
        yield return DataSourceType.Practice;

        // Shared comes after Practice and appears only when the current user has shared access.
        if (CurrentUser.HasSharedAccess())
            yield return DataSourceType.Shared;
    }

    private void RemoveHiddenGamesFilters()
    {
        foreach (var filter in GamesOnlyFilters)
        {
            RemoveFilter(filter);
        }
    }
}
