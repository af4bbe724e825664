/*
 * Configures the shared data-filter view model for multi-game analysis. At construction it drops
 * the practice-only filters through the base class's RemoveFilter. When the menu is built, those
 * filters are left out again, and softball-hidden filters are left out unless the sport is
 * baseball. The source list offers Games, Practice and, when the user has shared access, Shared.
 * On initialization it loads that list and then selects Games.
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

public sealed class MultiGameDataFilterViewModel : DataFilterViewModel
{
    /// <summary>
    /// Lists the filters excluded from game analysis; both RemoveHiddenPracticeSessionFilters and
    /// FilteredViewModelsByMenu read this one array.
    /// </summary>
    private static readonly DataFilterMenuItem[] PracticeSessionsOnlyFilters =
    [
        DataFilterMenuItem.PracticeType,
        DataFilterMenuItem.PitchExecution,
        DataFilterMenuItem.IntendedPitchZone,
        DataFilterMenuItem.BatterSwingResult
    ];

    public MultiGameDataFilterViewModel(IMultiGameDataFilterStateProvider stateProvider,
        ILocalizationService localizationService,
        ILocalizationStateProvider localizationStateProvider,
        IDataPanelStateProvider dataPanelState,
        INavigationStateProvider navigationStateProvider,
        IMultiGameStateProvider multiGameStateProvider,
        IConfigurationProvider configurationProvider,
        IMultiGameViewModelFactory viewModelFactory,
        App.IApplicationStateProvider appState,
        IDispatcher dispatcher)
        : base(stateProvider, localizationService, localizationStateProvider, dataPanelState, navigationStateProvider, multiGameStateProvider, configurationProvider,
            viewModelFactory, appState, dispatcher)
    {
        // Runs after the base constructor, so it acts on whatever filters the base set up.
        RemoveHiddenPracticeSessionFilters();
    }

    protected override async Task OnInitializeAsync(CancellationToken cancellation = default)
    {
        await Sources.Load(cancellation);

        // Sources must be loaded first, because First throws InvalidOperationException when no
        // Games entry is present.
        Sources.Selected = Sources.First(s => s.Model == DataSourceType.Games);
    }

    protected override Dictionary<DataFilterMenuItem, Type> FilteredViewModelsByMenu(
        bool isBaseball,
        Dictionary<DataFilterMenuItem, Type> viewModelsByMenu)
    {
        // Keeps an entry only if both tests pass: for softball (isBaseball false), a key in
        // HiddenSoftballFilters is dropped, and PracticeType is dropped whatever the sport.
        return viewModelsByMenu
            .Where(w => (isBaseball || HiddenSoftballFilters.Contains(w.Key) == false) &&
                        PracticeSessionsOnlyFilters.Contains(w.Key) == false)
            .ToDictionary(key => key.Key, value => value.Value);
    }

    protected override IEnumerable<DataSourceType> GetDataSources()
    {
        yield return DataSourceType.Games;
        yield return DataSourceType.Practice;

        // Shared is offered only with shared access, so users without it see just Games and
        // Practice.
        if (CurrentUser.HasSharedAccess())
            yield return DataSourceType.Shared;
    }

    private void RemoveHiddenPracticeSessionFilters()
    {
        foreach (var filter in PracticeSessionsOnlyFilters)
        {
            RemoveFilter(filter);
        }
    }
}
