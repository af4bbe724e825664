/*
 * Edits, for one player role, the set of other players whose seasons are compared in a full-screen
 * data filter editor. On navigation the role comes from the menu item, a players filter for that
 * role is added to the model if it has none, and the main player's name is copied in. Loading
 * fetches the secondary players for the role, stores them on the filter and rebuilds its facets
 * from every season of each player, then restarts editing. Building the view data hands the shared
 * control the facets, sorted and grouped per player, and that control's buttons run this view
 * model's apply and cancel commands.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using JetBrains.Annotations;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Common;
using Pelberia.Common.Services;
using Pelberia.Filtering;
using CoreErrors = Pelberia.Baseball.Resources.Core.Errors;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public partial class MultiplePlayersFilterViewModel : LoadableFacetDataFilterViewModelBase
{
    readonly IDataService _dataProvider;
    readonly INotificationService _notificationService;

    /// <summary>
    /// Backing field for PlayerType; assign through the property so the shared control and the
    /// bindings stay in step.
    /// </summary>
    PlayerFilterType _currentPlayerType;

    [Reactive]
    public partial string MainPlayerName { get; [UsedImplicitly] set; }

    public MultiplePlayersSharedFilterControlViewModel MultiplePlayersSharedFilterControlViewModel { get; }

    public ICommand ChangePlayerCommand { get; }

    public MultiplePlayersFilterViewModel(IDataFilterStateProvider stateProvider,
        INotificationService notificationService,
        IDataService dataProvider,
        IMultiEntityStateProvider multiGameStateProvider) :
        base(stateProvider)
    {
        _dataProvider = dataProvider ?? throw new ArgumentNullException(nameof(dataProvider));
        _notificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
        // The shared control's buttons drive this view model's apply and cancel commands.
        MultiplePlayersSharedFilterControlViewModel = new MultiplePlayersSharedFilterControlViewModel();
        MultiplePlayersSharedFilterControlViewModel.Initialize(multiGameStateProvider, ApplyCommand, CancelCommand);
        // Changing the player reopens the main player editor.
        ChangePlayerCommand = ReactiveCommandFactory.Create(() => _stateProvider.ChangePlayer.Send());
    }

    /// <summary>
    /// Null while Model is unset or before OnNavigated has added a filter for the current role.
    /// </summary>
    public MultiplePlayersFilter PlayersFilter => Model?.GetMultiplePlayersFilterByType(PlayerType);

    public override IDataFilter Filter => PlayersFilter;

    public PlayerFilterType PlayerType
    {
        get => _currentPlayerType;
        set
        {
            // An equal value returns early, so reopening the same role raises no change
            // notifications.
            if (_currentPlayerType != value)
            {
                _currentPlayerType = value;

                MultiplePlayersSharedFilterControlViewModel.PlayerType = value;

                this.RaisePropertyChanged(nameof(PlayerType));
                // PlayersFilter and Filter are computed from PlayerType, so they are raised by
                // hand to rebind to the other role's filter.
                this.RaisePropertyChanged(nameof(PlayersFilter));
                this.RaisePropertyChanged(nameof(Filter));
            }
        }
    }

    internal override bool IsFullScreen => true;

    internal override DataFilterMenuItem MenuItem => PlayerType.GetMenuItem();

    /// <summary>
    /// Once the model token has changed, all facets are offered rather than only the visible ones;
    /// null when Filter is not a facet group of multi-game at-bat events.
    /// </summary>
    IReadOnlyReactiveList<IFilterFacet<Baseball.Model.MultiGame.IMultiGameAtBatEvent>> FilterVisibleFacets =>
        IsModelTokenChanged
            ? (Filter as IFilterFacetGroup<Baseball.Model.MultiGame.IMultiGameAtBatEvent>)?.AllFacets
            : (Filter as IFilterFacetGroup<Baseball.Model.MultiGame.IMultiGameAtBatEvent>)?.VisibleFacets;

    protected override void OnModelChanged()
    {
        MainPlayerName = Model?.MainPlayerFilter.Name ?? string.Empty;
    }

    protected override void ResetFilter()
    {
        base.ResetFilter();

        // Season entries in the shared control are deselected after the base reset.
        MultiplePlayersSharedFilterControlViewModel.PlayerSeasons.DoNow(s => { s.IsSelected = false; });
    }

    protected override async Task LoadServerData()
    {
        // Old seasons are cleared before awaiting, so entries from an earlier load do not linger.
        MultiplePlayersSharedFilterControlViewModel.ClearAllPlayerSeasons();

        var pf = PlayersFilter;

        using (MakeBusy(Master.LoadingPlayers))
        {
            // The name is fetched only when none is known; if the lookup finds no player, it
            // becomes null.
            if (string.IsNullOrWhiteSpace(MainPlayerName))
            {
                var mainPlayers = await _dataProvider.Players.GetPlayers(new[] { Model.MainPlayerFilter.PlayerId });
                MainPlayerName = mainPlayers.FirstOrDefault()?.FullName;
            }

            var players = await LoadPlayersAsync();
            // Two players with three and two seasons give five season ids for the facets.
            var playerSeasons = players.SelectMany(player => player.History.Seasons)
                                       .Select(s => PlayerSeasonId.From(s))
                                       .ToArray();

            pf.LoadedData = players;
            pf.CreateFacets(playerSeasons, true);
            // Ending and then beginning the edit commits the rebuilt facets and reopens editing on
            // top of them.
            pf.EndEdit();
            pf.BeginEdit();
        }
    }

    protected override void InitAfterNavigated()
    {
        // Falls back to the model's main player name, which stays null when Model is null.
        if (string.IsNullOrEmpty(MainPlayerName))
        {
            MainPlayerName = Model?.MainPlayerFilter.Name;
        }

        base.InitAfterNavigated();
    }

    protected override void InitViewModelData()
    {
        base.InitViewModelData();

        // Selected seasons sort first, then by player name and newest season, and are grouped per
        // player; none while the filter has no facet group.
        var playerSeasons = FilterVisibleFacets?.Cast<ISelectableModel<PlayerSeasonId>>()
                                                .OrderByDescending(v => v.IsSelected)
                                                .ThenBy(v => v.Model.Name)
                                                .ThenByDescending(v => v.Model.Season.Iid)
                                                .GroupBy(v => v.Model.Player);

        MultiplePlayersSharedFilterControlViewModel.InitPlayerSeasonViewModels(playerSeasons ?? []);
    }

    internal override void OnNavigated(DataFilterMenuItem menuItem)
    {
        // The role is set first, because the null check and PlayersFilter below both depend on it.
        PlayerType = menuItem.GetPlayerFilterType();
        // The data filter holds a players filter per role once that role's editor first opens; its
        // facets are the role's players in the events already loaded.
        if (Model.GetMultiplePlayersFilterByType(PlayerType) is null)
        {
            ((IApplyableToPitcherOrBatter)Model.AddMultiplePlayersFilter()).ApplyToPlayerType = PlayerType;
            PlayersFilter.CreateFacets(Model.Pitches.Source);
        }
        MainPlayerName = Model.MainPlayerFilter.Name;

        base.OnNavigated(menuItem);
    }

    [SuppressMessage("ReSharper", "MultipleOrderBy", Justification = "Order by logic is more complex.")]
    async Task<IEnumerable<Player>> LoadPlayersAsync()
    {
        try
        {
            return await _dataProvider.Historical.GetSecondaryPlayers(Model, PlayerType);
        }
        catch (Exception ex)
        {
            // A failure is shown to the user and logged with the role, then an empty list is
            // returned, so loading finishes with no facets.
            _notificationService.ShowMessage(ex.Message, CoreErrors.ErrorCaption);

            this.LogError("PelberiaData", ex, "Load players of type {PlayerType} failed.", PlayerType);
        }

        return [];
    }
}
