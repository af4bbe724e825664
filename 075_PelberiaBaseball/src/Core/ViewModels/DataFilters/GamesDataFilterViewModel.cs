using System.Collections.Generic;
using System.ComponentModel;
using System;
using System.Threading.Tasks;
using DynamicData;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;
using System.Reactive.Linq;
using Avalonia.Controls.Selection;
using Avalonia.Threading;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// Games Data Filter
/// </summary>
public sealed class GamesDataFilterViewModel : LoadableFacetDataFilterViewModelBase
{
    /// <summary>
    /// Prevents re-entrant selection-changed events.
    /// </summary>
    private static bool _ignoreNextSelection;

    /// <summary>
    /// Maps each GamesFilterOptions value to its exclusive counterpart.
    /// </summary>
    private static readonly Dictionary<GameFilterOptions, GameFilterOptions> MutuallyExclusive = new()
    {
        { GameFilterOptions.Wins, GameFilterOptions.Losses },
        { GameFilterOptions.Losses, GameFilterOptions.Wins },
        { GameFilterOptions.Home, GameFilterOptions.Away },
        { GameFilterOptions.Away, GameFilterOptions.Home },
    };

    /// <summary>
    /// Data provider.
    /// </summary>
    private readonly IDataService _dataProvider;

    /// <summary>
    /// Listed filter options
    /// </summary>
    private readonly ReactiveUI.ReactiveList<SelectableModel<GameFilterOptions>> _filterOptions =
        new ReactiveUI.ReactiveList<SelectableModel<GameFilterOptions>>(Enum.GetValues<GameFilterOptions>()
            .Except(new[] { GameFilterOptions.None, GameFilterOptions.Neutral }).Select(x => new SelectableModel<GameFilterOptions>(x))) { ChangeTrackingEnabled = true };

    /// <summary>
    /// Filter title
    /// </summary>
    public string Title =>
        GamesFilter.DataFilter.Mode == DataFilterMode.MultiPractice ? Pelberia.Baseball.Resources.Core.DataFilter.Practices : Pelberia.Baseball.Resources.Core.DataFilter.Games;

    /// <summary>
    /// Gets the games.
    /// </summary>
    public ReactiveUI.ReactiveList<GameFilterGameViewModel> Games { get; } =
        new ReactiveUI.ReactiveList<GameFilterGameViewModel>() { ChangeTrackingEnabled = true };

    /// <summary>
    /// Selection model for batching UI updates.
    /// </summary>
    public SelectionModel<GameFilterGameViewModel> SelectionModel { get; } = new();

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="dataProvider"></param>
    /// <param name="stateProvider"></param>
    public GamesDataFilterViewModel(IDataService dataProvider, IDataFilterStateProvider stateProvider)
        : base(stateProvider)
    {
        _dataProvider = dataProvider ?? throw new ArgumentNullException(nameof(dataProvider));
        // All is kept out of FilterOptions and exposed on its own through AllFilterOption. None
        // and Neutral were already left out of the list that _filterOptions is built from.
        FilterOptions = _filterOptions.Where(f => f.Model != GameFilterOptions.All).ToArray();
        AllFilterOption = _filterOptions.First(v => v.Model == GameFilterOptions.All);

        _stateProvider.CompleteFilter.Listen(this, (menuItem, _) =>
        {
            if (menuItem != DataFilterMenuItem.Games) return;

            // Both the view model property and the filter are reset. The property setter writes
            // nothing while Model is null, so the direct write to GamesFilter still clears the
            // value in that case.
            GameFilterOptions = GameFilterOptions.None;
            GamesFilter.GameFilterOptions = GameFilterOptions.None;
        });

        ApplyOptionCommand = ReactiveCommand.Create<ISelectableModel<GameFilterOptions>>(ApplyFilterOptionFromUI);
        SelectionModel.SingleSelect = false;
        InitSubscriptionsForSelection();
    }

    /// <summary>
    /// Games Filter Workspace
    /// </summary>
    public GamesFilter GamesFilter => Filter as GamesFilter;

    /// <summary>
    /// Filter option that represents "All"
    /// </summary>
    public SelectableModel<GameFilterOptions> AllFilterOption { get; }

    /// <summary>
    /// Options that can be selected in the UI.
    /// </summary>
    public SelectableModel<GameFilterOptions>[] FilterOptions { get; }

    /// <summary>
    /// The Games Filter Options.
    /// </summary>
    public GameFilterOptions GameFilterOptions
    {
        get => GamesFilter?.GameFilterOptions ?? GameFilterOptions.None;
        set
        {
            if (Model != null) GamesFilter.GameFilterOptions = value;
        }
    }

    /// <summary>
    /// Applies a filter option from UI
    /// </summary>
    public ReactiveCommand<ISelectableModel<GameFilterOptions>, System.Reactive.Unit> ApplyOptionCommand { get; }

    /// <inheritdoc />
    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.Games;

    /// <inheritdoc />
    protected override void OnModelChanged()
    {
        base.OnModelChanged();

        // The list is cleared before the null check, so a filter with no model shows no games
        // rather than the games from the previous model.
        Games.Clear();

        if (Model == null) return;

        // Two subscriptions watch the same property: one refreshes bindings to GameFilterOptions,
        // the other re-ticks the option checkboxes from the model's flags.
        GamesFilter
            .WhenAnyValue(m => m.GameFilterOptions)
            .Subscribe(_ => this.RaisePropertyChanged(nameof(GameFilterOptions)))
            .DisposeWithModel(this);
        GamesFilter
            .WhenAnyValue(m => m.GameFilterOptions)
            .Subscribe(_ => UpdateGameFilterOptionsFromModel())
            .DisposeWithModel(this);
    }

    /// <inheritdoc />
    protected override void InitViewModelData()
    {
        base.InitViewModelData();

        InitializeGamesViewModels();

        // Games already marked IsSelected are copied into SelectionModel on the UI thread. This is
        // skipped when no view has set a Source yet.
        Dispatcher.UIThread.InvokeAsync(() =>
        {
            if (SelectionModel.Source == null) return;
            _ignoreNextSelection = true;

            using (var update = SelectionModel.BatchUpdate())
            {
                for (var i = Games.Count - 1; i >= 0; i--)
                {
                    if (Games[i].IsSelected)
                        SelectionModel.Select(i);
                }
            }

            _ignoreNextSelection = false;
        });
    }

    /// <inheritdoc />
    protected override async Task LoadServerData()
    {
        using (MakeBusy(BusyIndicator.PleaseWait))
        {
            var games = await _dataProvider.Games.SearchGames(Model);

            GamesFilter.CreateFacets(games);
            // The facets are committed by ending the edit, and a new edit is opened straight away
            // so later selection changes land in an open edit.
            GamesFilter.EndEdit();
            GamesFilter.BeginEdit();
        }
    }

    /// <summary>
    /// Subscribes selection change events to keep items toggled.
    /// </summary>
    private void InitSubscriptionsForSelection()
    {
        Observable
            .FromEventPattern<SelectionModelSelectionChangedEventArgs<GameFilterGameViewModel>>(SelectionModel, "SelectionChanged")
            .Subscribe(OnSelectionModelSelectionChanged)
            .DisposeWith(this);
        Games.ItemChanged
            .Where(args => args.PropertyName == nameof(GameFilterGameViewModel.IsSelected))
            .Subscribe(OnIsSelectedChanged)
            .DisposeWith(this);
        Observable
            .FromEventPattern<PropertyChangedEventArgs>(SelectionModel, "PropertyChanged")
            .Where(eventPattern => eventPattern.EventArgs.PropertyName == nameof(SelectionModel.Source))
            .Subscribe(_ => InvokeHighlightSynchronization())
            .DisposeWith(this);
    }

    /// <summary>
    /// Prevent re-firing by handling only real SelectionModel events.
    /// </summary>
    private void OnSelectionModelSelectionChanged(EventPattern<SelectionModelSelectionChangedEventArgs<GameFilterGameViewModel>> eventPattern)
    {
        // The flag is static, so this guard is shared by every instance of this view model, not
        // just this one.
        if (_ignoreNextSelection) return;

        _ignoreNextSelection = true;

        // Null entries are skipped, because the event's item lists can hold nulls.
        eventPattern.EventArgs.SelectedItems.Where(i => i is not null).DoNow(i => i.IsSelected = true);
        eventPattern.EventArgs.DeselectedItems.Where(i => i is not null).DoNow(i => i.IsSelected = false);

        OnGameSelected();

        _ignoreNextSelection = false;
    }

    /// <summary>
    /// Triggered when the collection changes and updates game filter options.
    /// </summary>
    private void OnGameSelected()
    {
        // Selecting every game by hand switches the option to All. Any partial selection resets
        // the option to None, so the quick options never disagree with a hand-picked set.
        if (Games.All(g => g.IsSelected))
        {
            // All games selected
            GameFilterOptions = GameFilterOptions.All;
        }
        else if (GameFilterOptions != GameFilterOptions.None)
        {
            // Not all games selected
            GameFilterOptions = GameFilterOptions.None;
        }
    }

    /// <summary>
    /// Syncs the SelectionModel with IsSelected changes from code.
    /// </summary>
    private void OnIsSelectedChanged(IReactivePropertyChangedEventArgs<GameFilterGameViewModel> r)
    {
        if (_ignoreNextSelection) return;
        _ignoreNextSelection = true;

        if (r.Sender.IsSelected)
        {
            // IndexOf returns -1 if the sender is no longer in Games.
            SelectionModel.Select(Games.IndexOf(r.Sender));
        }
        else
        {
            SelectionModel.Deselect(Games.IndexOf(r.Sender));
        }

        OnGameSelected();
        _ignoreNextSelection = false;
    }
    
    /// <summary>
    /// Repaints the selection.
    /// </summary>
    private void InvokeHighlightSynchronization()
    {
        // The repaint is posted to the UI thread, so it runs after the current handler has
        // returned and the flag has been reset.
        Dispatcher.UIThread.InvokeAsync(() =>
        {
            if (_ignoreNextSelection) return;
            _ignoreNextSelection = true;

            using (var update = SelectionModel.BatchUpdate())
            {
                // The loop runs from the last index down to zero inside BatchUpdate, so listeners
                // see one combined change instead of one event per game.
                for (var i = Games.Count - 1; i >= 0; i--)
                {
                    if (Games[i].IsSelected)
                        SelectionModel.Select(i);
                    else
                        SelectionModel.Deselect(i);
                }
            }

            _ignoreNextSelection = false;
        });
    }

    /// <summary>
    /// Applies a filter option from UI
    /// </summary>
    /// <param name="opt"></param>
    private void ApplyFilterOptionFromUI(ISelectableModel<GameFilterOptions> opt)
    {
        // Deselects AllView if selected
        if (AllFilterOption.IsSelected && opt != AllFilterOption) AllFilterOption.IsSelected = false;

        // Deselects all views if AllView is selected
        if (opt == AllFilterOption && opt.IsSelected)
            _filterOptions.Where(o => o != opt).DoNow(o => o.IsSelected = false);

        // Deselects its opposite if one is selected
        if (opt.IsSelected && MutuallyExclusive.TryGetValue(opt.Model, out var exc))
            _filterOptions.First(v => v.Model == exc).IsSelected = false;

        // The options are written to the model before games are picked, because
        // IsSelectedFromFilterOptions reads the updated GameFilterOptions.
        UpdateGameFilterOptionsToModel();

        SelectGamesFromFilterOptions();
    }

    /// <summary>
    /// Updates the Games Filter Options from the model
    /// </summary>
    private void UpdateGameFilterOptionsFromModel()
    {
        // An option counts as selected only when all of its bits are present in the model value. A
        // composite All value therefore lights up only when every one of its bits is set.
        foreach (var opt in _filterOptions)
            opt.IsSelected = (opt.Model & GameFilterOptions) == opt.Model;
    }

    /// <summary>
    /// Updates the Games Filter Options to the model
    /// </summary>
    private void UpdateGameFilterOptionsToModel()
    {
        var gameFilterOptions = GameFilterOptions.None;

        foreach (var opt in _filterOptions)
            if (opt.IsSelected)
                gameFilterOptions |= opt.Model;

        GameFilterOptions = gameFilterOptions;
    }

    /// <summary>
    /// Inits the Games Filter
    /// </summary>
    private void InitializeGamesViewModels()
    {
        // With no player chosen, a single season is built from the main filter's team, season and
        // league. Otherwise every player-season facet is used.
        var selectedPlayerHistory = Model.MainPlayerFilter.PlayerId.IsEmpty
            ? new[] { new PlayerSeasonId { Team = Model.MainPlayerFilter.TeamId, Season = Model.MainPlayerFilter.SeasonId, League = Model.MainPlayerFilter.LeagueId } }
            : Model?.PlayerSeasonsFilter.AllFacets.Cast<SelectableModel<PlayerSeasonId>>().Select(m => m.Model).ToArray();

        Games.Clear();

        if (Filter != null)
        {
            // After a model token change, all facets are listed; otherwise only the ones currently
            // visible are.
            var col = IsModelTokenChanged ? Filter.AllFacets : Filter.VisibleFacets;
            // Newest games come first, and games on the same date are ordered by their
            // DoubleHeader value, highest first.
            Games.AddRange(col.Cast<SelectableModel<IMultiGameGame>>()
                .Select(f => new GameFilterGameViewModel(f, selectedPlayerHistory))
                .OrderByDescending(v => v.Model.Date)
                .ThenByDescending(t => (int)t.Model.DoubleHeader));
        }
    }

    /// <summary>
    /// Returns whether a game should be shown based on the selected games filter options
    /// </summary>
    /// <param name="game"></param>
    /// <returns></returns>
    private bool IsSelectedFromFilterOptions(GameFilterGameViewModel game)
    {
        // The options are ANDed together: with Wins and Home set, a game is picked only if
        // it is both a win and a home game. With None, nothing is picked. All overrides every
        // other flag.
        var anyOptionIsSelected = GameFilterOptions != GameFilterOptions.None;

        if ((GameFilterOptions & GameFilterOptions.Wins) == GameFilterOptions.Wins) 
            anyOptionIsSelected &= game.IsWin != null && game.IsWin.Value;
        if ((GameFilterOptions & GameFilterOptions.Losses) == GameFilterOptions.Losses)
            anyOptionIsSelected &= game.IsLoss;
        if ((GameFilterOptions & GameFilterOptions.Away) == GameFilterOptions.Away) anyOptionIsSelected &= game.IsAwayTeam;
        if ((GameFilterOptions & GameFilterOptions.Home) == GameFilterOptions.Home) anyOptionIsSelected &= game.IsHomeTeam;
        if ((GameFilterOptions & GameFilterOptions.All) == GameFilterOptions.All) anyOptionIsSelected = true;

        return anyOptionIsSelected;
    }

    /// <summary>
    /// Selects the games if appropriate games filter option is set.
    /// </summary>
    private void SelectGamesFromFilterOptions()
    {
        if (Model == null) return;

        // Raising the flag here keeps the IsSelected handler from pushing each game into
        // SelectionModel one at a time; InvokeHighlightSynchronization below repaints the whole
        // selection in one batch instead.
        _ignoreNextSelection = true;

        foreach (var g in Games) g.SelectableModel.IsSelected = IsSelectedFromFilterOptions(g);

        _ignoreNextSelection = false;
        // This call runs only after the flag is cleared, because the posted callback returns early
        // while the flag is still raised.
        InvokeHighlightSynchronization();
    }
}
