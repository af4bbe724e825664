/*
 * Lets the user pick several players and their seasons, then turns each picked player into one
 * duplicated report tab. On navigation it resets state, restores any saved sort order and starts
 * loading players with their season histories; the seasons are grouped per player into the shared
 * control's rows. On apply it groups the selected rows by player and builds one selection state
 * per player holding all of that player's selected seasons. It then clears the selection, calls
 * CancelFilter, records telemetry in multi-entity modes and sends the states through
 * MultipleDuplicateReportTab.
 */
#nullable enable
using DynamicData.Binding;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Core.ViewModels.DataFilters.Players;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Baseball.Resources.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Common.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public class MultiplePlayersFilterDuplicateViewModel : DataFilterViewModelBase
{
    private readonly IDataService _dataProvider;
    private readonly IMultiEntityStateProvider _multiGameStateProvider;
    private readonly INotificationService _notificationService;
    /// <summary>
    /// Players from the last load; emptied on navigation and again at the start of each load, so
    /// rows never mix two loads.
    /// </summary>
    private readonly ReactiveList<Player> _players = [];

    public MultiplePlayersSharedFilterControlViewModel MultiplePlayersSharedFilterControlViewModel { get; } = new();

    public MultiplePlayersFilterDuplicateViewModel(IDataFilterStateProvider stateProvider, 
        INotificationService notificationService, 
        IDataService dataProvider, 
        IMultiEntityStateProvider multiGameStateProvider) :
        base(stateProvider)
    {
        _dataProvider = dataProvider ?? throw new ArgumentNullException(nameof(dataProvider));
        _notificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
        _multiGameStateProvider = multiGameStateProvider ?? throw new ArgumentNullException(nameof(multiGameStateProvider));
        // Gives the shared control the multi-game state provider and this view model's apply and
        // cancel commands; the null checks above run first, so a missing dependency throws before
        // this call.
        MultiplePlayersSharedFilterControlViewModel.Initialize(multiGameStateProvider, ApplyCommand, CancelCommand);
    }

    /// <summary>
    /// Computed from the current report, with an empty string when none is selected; OnNavigated
    /// raises its change notice by hand.
    /// </summary>
    public string SelectedReportName => _multiGameStateProvider.SelectedReport.GetCurrentOrDefault()?.Name ?? string.Empty;
    
    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.MultiPlayersForDuplicate;

    internal override bool IsFullScreen => true;

    /// <summary>
    /// Whether apply is enabled is decided entirely by the shared control.
    /// </summary>
    protected override IObservable<bool> CreateCanApplyFilterObservable() => 
        MultiplePlayersSharedFilterControlViewModel.CreateCanApplyFilterObservable();

    protected override void ApplyFilter()
    {
        List<DataFilterSelectionState> states = [];
        
        // Only selected season rows count, grouped by PlayerId: two rows for player A and one for
        // B give two states, with two and one seasons. With nothing selected the empty list is
        // still sent.
        foreach (var playerSeasonVm in MultiplePlayersSharedFilterControlViewModel.AllPlayerSeasons
                     .OfType<SeasonLineViewModel>().Where(w => w.IsSelected)
                     .GroupBy(g => g.PlayerId))
        {
            // Each state starts from a fresh snapshot from Model.GetSelectionState(); Model is
            // taken as non-null here.
            DataFilterSelectionState state = Model!.GetSelectionState();
            var first = playerSeasonVm.First();
            // The tab's player league, season, team and name come from the group's first row.
            var seasonId = first.GetFilterFacet<ISelectableModel<PlayerSeasonId>>()?.Model!; //Игрок
            List<PlayerSeasonId> seasons = [];

            state.Player = new PlayerFilterSelectionState
            {
                League = seasonId.League,
                Season = seasonId.Season,
                Team = seasonId.Team,
                Player = seasonId.Player,
                Name = seasonId.Name,
                DisplayMode = Model.MainPlayerFilter.DisplayMode,
                PlayerType = Model.MainPlayerFilter.PlayerType,
            };

            // Every selected row of this player becomes a new PlayerSeasonId copy in the state's
            // season list.
            foreach(var season in playerSeasonVm)
            {
                var id = (season.GetFilterFacet<ISelectableModel<PlayerSeasonId>>()?.Model!); //Сезоны
                seasons.Add(new PlayerSeasonId
                {
                    League = id.League,
                    LeagueName = id.LeagueName,
                    Name = !id.Player.IsEmpty ? string.Join(Pelberia.Baseball.Resources.Model.MultiGame.DataFilter.NameTeamSeparator, id.Name, id.SeasonName) : 
                    id.SeasonName,
                    Player = id.Player,
                    Season = id.Season,
                    SeasonName = id.SeasonName,
                    Team = id.Team,
                    TeamName = id.TeamName,
                });
            }
            
            state.PlayerSeasons = seasons.ToArray();
            states.Add(state);
        }

        // Selection is cleared before CancelFilter and before sending, so the list comes back
        // empty next time.
        MultiplePlayersSharedFilterControlViewModel.AllPlayerSeasons.DoNow(d => d.IsSelected = false);
        CancelFilter();

        // Telemetry is sent only in multi-entity modes, with the tab count formatted from the
        // number of states.
        if (Model != null && MultiEntityTelemetryHelper.IsMultiEntityMode(Model.Mode))
        {
            MultiEntityTelemetryHelper.TrackTabAction(
                Model.Mode,
                "duplicateTabMultiple",
                "User duplicated search result tab for multiple players",
                MultiEntityTelemetryHelper.FormatTabCount(states.Count));
        }
        
        // The states go out last, after the selection is cleared and the filter is cancelled.
        _multiGameStateProvider.MultipleDuplicateReportTab.Send(states);
    }

    internal override void OnNavigated(DataFilterMenuItem menuItem)
    {
        // Old players and season rows are dropped before base.OnNavigated, so the previous
        // filter's rows are not shown while the reload runs.
        _players.Clear();
        MultiplePlayersSharedFilterControlViewModel.ClearAllPlayerSeasons();

        base.OnNavigated(menuItem);

        SavedMultiplePlayersColumnsOrdering savedOrdering = _multiGameStateProvider.MultiplePlayersSavedOrdering.GetCurrentOrDefault();
        // Saved sort orders are applied only when saved columns are not None; otherwise the
        // control keeps its current sorting.
        if (savedOrdering.MultiplePlayersColumns != MultiplePlayersColumns.None)
        {
            MultiplePlayersSharedFilterControlViewModel.SortOrderByPlayerName = savedOrdering.SortOrderByPlayerName;
            MultiplePlayersSharedFilterControlViewModel.SortOrderByTeamName = savedOrdering.SortOrderByTeamName;
        }

        // Falls back to the enum default when the model or its main player filter is null.
        MultiplePlayersSharedFilterControlViewModel.PlayerType = Model?.MainPlayerFilter?.PlayerType ?? default;
        // The load is not awaited; LoadPlayersAsync catches its own errors and returns an empty
        // list.
        _ = LoadServerData();
        this.RaisePropertyChanged(nameof(SelectedReportName));
    }

    private async Task LoadServerData()
    {
        // The busy scope shows the loading-players message and ends when the rows are built,
        // including on an exception.
        using (MakeBusy(Master.LoadingPlayers))
        {
            _players.Clear();
            _players.AddRange(await LoadPlayersAsync());

            // Flattens every player's season history into unselected entries, sorted by name and
            // then season Iid descending, and groups them by player id: seasons with Iid 3 and 5
            // for one player list 5 first.
            var playersByName =
                from sm in _players
                from s in sm.History.Seasons
                select new SelectableModel<PlayerSeasonId>(PlayerSeasonId.From(s), false)
                into v
                orderby v.Model.Name, v.Model.Season.Iid descending
                group v by v.Model.Player;

            MultiplePlayersSharedFilterControlViewModel.InitPlayerSeasonViewModels(playersByName);
        }
    }

    private async Task<IEnumerable<Player>> LoadPlayersAsync()
    {
        try
        {
            // Without a model nothing is requested and the list stays empty.
            if (Model == null)
                return[];

            var players = (await _dataProvider.Players.GetPlayers(Model.MainPlayerFilter.SeasonId, 
                Model.MainPlayerFilter.LeagueId, Model.MainPlayerFilter.TeamId, Model.DataSourceType, 
                Model.MainPlayerFilter.PlayerType, Model.Mode)).ToArray();

            // History is loaded onto the same player array, because LoadServerData reads each
            // player's History.Seasons.
            await _dataProvider.Historical.LoadPlayersHistory(
                players, Model.MainPlayerFilter.PlayerType, Model.DataSourceType, Model.Mode);

            return players;
        }
        catch (Exception ex)
        {
            // A failure is shown to the user and logged with the player type, and an empty list is
            // returned.
            _notificationService.ShowMessage(ex.Message, Errors.ErrorCaption);
            this.LogError("PelberiaData", ex, "Load players of type {PlayerType} failed.", Model?.MainPlayerFilter?.PlayerType ?? default);
        }

        return [];
    }
}
