/*
 * Drives the view-by-player quick-select panel for a game of type T. The constructor subscribes to
 * the shared state provider. A game change rebuilds the team view models and clears the player.
 * Player selection, deselection, tab changes and filter changes update Model and FilterType, and
 * any later change of either rebuilds the player's at-bat view models through AtBatsByFilterType.
 * At-bat selection flows both ways: incoming selections are matched by reference to the built view
 * models, and user selections are sent back only while the panel is expanded. Subscriptions and
 * child view models are disposed with this instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Core.ViewModels.Games.QuickSelect.ViewByPlayer;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;
using Pelberia.Common.Services;

namespace Pelberia.Baseball.Core.ViewModels.Games.QuickSelect;

public sealed class QuickSelectViewByPlayerViewModel<T> : ViewModelBase<GamePlayer>
    where T : Game
{
    #region Fields

    private bool _expanded;
    private QuickSelectPlayerAtBatViewModel<T>? _selectedAtBat;
    private QuickSelectFilterType _filterType;
    private QuickSelectTeamViewModel<T>[]? _teamViewModels;
    private QuickSelectPlayerAtBatViewModel<T>[]? _atBatViewModels;
    private readonly PracticeSessionType? _practiceSessionType;
    private readonly ICommonGameStateProvider<T> _stateProvider;
    private readonly INavigationStateProvider _navigationStateProvider;
    private readonly INotificationService _notificationService;
    private readonly ISingleGameTelemetry _singleGameTelemetry;

    #endregion

    private QuickSelectViewByPlayerViewModel()
    {
        // For designer
    }

    public QuickSelectViewByPlayerViewModel(
        ICommonGameStateProvider<T> stateProvider,
        INavigationStateProvider navigationStateProvider,
        INotificationService notificationService,
        ISingleGameTelemetry singleGameTelemetry,
        PracticeSessionType? practiceSessionType)
    {
        ArgumentNullException.ThrowIfNull(stateProvider);
        ArgumentNullException.ThrowIfNull(navigationStateProvider);
        ArgumentNullException.ThrowIfNull(notificationService);
        ArgumentNullException.ThrowIfNull(singleGameTelemetry);

        _stateProvider = stateProvider;
        _navigationStateProvider = navigationStateProvider;
        _notificationService = notificationService;
        _singleGameTelemetry = singleGameTelemetry;
        _practiceSessionType = practiceSessionType;

        // A player selection carries its own filter type, so both are applied together.
        stateProvider.QuickSelect.SelectedPlayer.ListenIncludeLatest(this, (selectedPlayer, filterType) =>
        {
            Model = selectedPlayer;
            FilterType = filterType;
        }).DisposeWith(this);

        // Only the exact instance currently shown is cleared; deselecting another player leaves
        // this panel unchanged.
        stateProvider.QuickSelect.DeselectedPlayer.ListenIncludeLatest(this, deselectedPlayer =>
        {
            if (ReferenceEquals(Model, deselectedPlayer))
            {
                Model = null;
            }
        }).DisposeWith(this);

        stateProvider.QuickSelect.TabChanged.ListenIncludeLatest(this, (team, isNested) =>
        {
            // Switching to a nested tab, or to a tab for a team other than the current player's,
            // clears the player.
            if (isNested || !ReferenceEquals(Model?.GameTeam, team))
            {
                Model = null;
            }
        }).DisposeWith(this);

        stateProvider.QuickSelect.FilterType.ListenIncludeLatest(this, filterType => FilterType = filterType).DisposeWith(this);

        // Skip(1) ignores the value WhenAnyValue emits on subscription, so at-bat view models are
        // built only on a later change of Model or FilterType.
        this.WhenAnyValue(x => x.Model, x => x.FilterType).Skip(1).Subscribe(_ =>
        {
            RecreatePlayerAtBatViewModels();
            this.RaisePropertyChanged(nameof(PlayerAtBatViewModels));
        }).DisposeWith(this);

        stateProvider.SelectedAtBat.ListenIncludeLatest(this, selectedAtBat =>
        {
            // Matching is by reference against the current at-bat view models, so an at-bat not
            // among them clears the selection. Passing false avoids sending this selection back
            // onto the bus.
            QuickSelectPlayerAtBatViewModel<T>? selectedViewModel =
                _atBatViewModels?.FirstOrDefault(x => ReferenceEquals(x.Model, selectedAtBat.GetModelOrDefault()));
            SetSelectedAtBat(selectedViewModel, false);
        }).DisposeWith(this);

        stateProvider.QuickSelect.SelectedPlayerAtBat.Listen(this, selectedAtBat =>
        {
            QuickSelectPlayerAtBatViewModel<T>? selectedViewModel =
                _atBatViewModels?.FirstOrDefault(x => ReferenceEquals(x.Model, selectedAtBat));
            // Unlike the game-wide selection above, this selection is re-sent with the player and
            // filter type when the panel is expanded.
            SetSelectedAtBat(selectedViewModel, true);
        }).DisposeWith(this);

        // Caches the expansion state that gates outgoing messages in SetSelectedAtBat.
        stateProvider.QuickSelect.IsExpanded.Listen(this, v => _expanded = v).DisposeWith(this);

        stateProvider.Game.ListenIncludeLatest(this, game =>
        {
            // Game is assigned before RecreateTeamViewModels because that method builds teams from
            // Game. Clearing Model also clears the selected at-bat through OnModelChanged.
            Game = game;
            Model = null;

            this.RaisePropertyChanged(nameof(Game));

            RecreateTeamViewModels();
            this.RaisePropertyChanged(nameof(TeamViewModels));
        }).DisposeWith(this);
    }

    /// <summary>
    /// This is null when no player is selected; a filter value without a case in AtBatsByFilterType
    /// throws.
    /// </summary>
    public IEnumerable<AtBat>? FilteredCollection => Model?.AtBatsByFilterType(FilterType);

    public IEnumerable<QuickSelectTeamViewModel<T>>? TeamViewModels => _teamViewModels;

    public IEnumerable<QuickSelectPlayerAtBatViewModel<T>>? PlayerAtBatViewModels => _atBatViewModels;

    public QuickSelectPlayerAtBatViewModel<T>? SelectedAtBat
    {
        get => _selectedAtBat;
        // Assignments from bindings go through SetSelectedAtBat with notification enabled, unlike
        // the internal resets.
        set => SetSelectedAtBat(value, true);
    }

    public QuickSelectFilterType FilterType
    {
        get => _filterType;
        set
        {
            _filterType = value;
            // The change notification fires on every assignment, even when the value is unchanged.
            this.RaisePropertyChanged();
        }
    }

    public Game? Game { get; private set; }

    public PracticeSessionType? PracticeType => _practiceSessionType;

    protected override void OnModelChanged()
    {
        base.OnModelChanged();
        // Any player change drops the at-bat selection without notifying the bus.
        SetSelectedAtBat(null, false);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            DisposeTeamViewModels();
            DisposeAtBatViewModels();
        }

        base.Dispose(disposing);
    }

    private void SetSelectedAtBat(QuickSelectPlayerAtBatViewModel<T>? value, bool notifyMessageBus)
    {
        // Property notification fires only on an actual change, but the bus message below is sent
        // whenever notification is requested and the panel is expanded, even if the value is
        // unchanged.
        this.RaiseAndSetIfChanged(ref _selectedAtBat, value);

        if (notifyMessageBus && _expanded)
        {
            _stateProvider.QuickSelect.SelectedPlayerAtBatFilterType.Send(Model, value?.Model, FilterType);
        }
    }

    private QuickSelectTeamViewModel<T>[]? RecreateTeamViewModels()
    {
        DisposeTeamViewModels();

        // Null teams are skipped, and a null Game leaves the array null.
        _teamViewModels = Game?.Teams.Where(t => t != null)
            .Select(t => new QuickSelectTeamViewModel<T>(_stateProvider, _navigationStateProvider, _notificationService, _singleGameTelemetry, _practiceSessionType)
            {
                Model = t
            }).ToArray();

        return _teamViewModels;
    }

    private QuickSelectPlayerAtBatViewModel<T>[]? RecreatePlayerAtBatViewModels()
    {
        // Old at-bat view models are disposed before new ones are built, so references to them
        // held elsewhere point at disposed objects.
        DisposeAtBatViewModels();

        _atBatViewModels = FilteredCollection?.Select(atBat => new QuickSelectPlayerAtBatViewModel<T>(_stateProvider, _singleGameTelemetry, _practiceSessionType)
        {
            Model = atBat
        }).ToArray();

        return _atBatViewModels;
    }

    private void DisposeTeamViewModels()
    {
        _teamViewModels.DisposeCollectionMembers();
        // Resetting to null makes TeamViewModels report nothing until the next rebuild.
        _teamViewModels = null;
    }

    private void DisposeAtBatViewModels()
    {
        _atBatViewModels.DisposeCollectionMembers();
        _atBatViewModels = null;
    }
}
