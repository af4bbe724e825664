/*
 * Builds the quick-select panel state for one game team by turning the game's pitch events into
 * player view models in up to five categories (pitchers, hitters, catchers, fielders,
 * baserunners), limited by the practice session type. The lists are rebuilt whenever the model
 * changes. The instance coordinates with other team view models through three state-provider
 * channels: SelectedTeam collapses the other teams, TabChanged clears a player selection, and
 * SelectedPlayer highlights a player. Each player view model gets PlayVideo as its callback, which
 * gathers matching video assets, either opens the video panel or shows a no-video message, and
 * then logs the click.
 */
using Humanizer;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;
using Pelberia.Common.Services;
using System.Collections;
using System.Reactive;
using System.Reactive.Linq;
using Pelberia.Baseball.Resources.Core;

namespace Pelberia.Baseball.Core.ViewModels.Games.QuickSelect;

public sealed partial class QuickSelectTeamViewModel<T> : ViewModelBase<GameTeam>
        where T : Game
{
    /// <summary>
    /// Category expansion flags; the setters below keep at most one of the five true at a time.
    /// </summary>
    private bool _isExpandedPitcher;
    private bool _isExpandedHitter;
    private bool _isExpandedFielder;
    private bool _isExpandedBaserunner;
    private bool _isExpandedCatcher;
    /// <summary>
    /// Whole-team expansion, published to other teams through SelectedTeam when set from the public
    /// property.
    /// </summary>
    private bool _isExpanded;
    /// <summary>
    /// Currently highlighted player; the SelectedPlayer setter keeps each player's IsSelected in
    /// step with this field.
    /// </summary>
    private QuickSelectPlayerViewModel<T> _selectedPlayer;

    /// <summary>
    /// Null means a regular game; the value decides which categories InitializePlayerViewModels
    /// fills.
    /// </summary>
    private readonly PracticeSessionType? _practiceSessionType;
    private readonly ICommonGameStateProvider<T> _stateProvider;
    private readonly INavigationStateProvider _navigation;
    private readonly INotificationService _notification;
    private readonly ISingleGameTelemetry _singleGameTelemetry;

    /// <summary>
    /// These lists own their items: DisposeViewModels disposes and clears them before each rebuild
    /// and on disposal.
    /// </summary>
    private readonly ReactiveList<QuickSelectPlayerViewModel<T>> _pitchers = [];
    private readonly ReactiveList<QuickSelectPlayerViewModel<T>> _hitters = [];
    private readonly ReactiveList<QuickSelectPlayerViewModel<T>> _fielders = [];
    private readonly ReactiveList<QuickSelectPlayerViewModel<T>> _baserunners = [];
    private readonly ReactiveList<QuickSelectPlayerViewModel<T>> _catchers = [];

    public QuickSelectTeamViewModel(
        ICommonGameStateProvider<T> stateProvider,
        INavigationStateProvider navigation,
        INotificationService notification,
        ISingleGameTelemetry singleGameTelemetry,
        PracticeSessionType? practiceSessionType)
    {
        // practiceSessionType is not checked because null is a meaningful value.
        ArgumentNullException.ThrowIfNull(stateProvider);
        ArgumentNullException.ThrowIfNull(navigation);
        ArgumentNullException.ThrowIfNull(notification);
        ArgumentNullException.ThrowIfNull(singleGameTelemetry);

        _stateProvider = stateProvider;
        _navigation = navigation;
        _notification = notification;
        _singleGameTelemetry = singleGameTelemetry;
        _practiceSessionType = practiceSessionType;

        // When another team (or null) is announced as expanded, this team collapses locally
        // without sending SelectedTeam again, then publishes a non-nested TabChanged for the
        // announced team.
        stateProvider.QuickSelect.SelectedTeam
            .Listen(this, expandedTeam =>
            {
                if (expandedTeam != Model)
                {
                    SetIsExpanded(false, false);
                    _stateProvider.QuickSelect.TabChanged.Send(expandedTeam, false);
                }
            })
            .DisposeWith(this);

        // A nested tab switch in any team, or any tab change for another team, clears this team's
        // selection; only a non-nested change for this team keeps it.
        stateProvider.QuickSelect.TabChanged
                .ListenIncludeLatest(this, (team, isNested) =>
                {
                    if (isNested || team != Model)
                    {
                        SelectedPlayer = null;
                    }
                })
                .DisposeWith(this);

        stateProvider.QuickSelect.SelectedPlayer
            .Listen(
                this,
                (selectedPlayer, filterType) =>
                {
                    // Maps the broadcast player model to this team's view model in the given
                    // category; if the team differs or the player is absent from that list, the
                    // result is null and the previous player is unhighlighted.
                    SelectedPlayer = selectedPlayer.GameTeam == Model
                        ? this[filterType].FirstOrDefault(p => p.Model == selectedPlayer)
                        : null;
                })
            .DisposeWith(this);
    }

    public IEnumerable<QuickSelectPlayerViewModel<T>> Pitchers => _pitchers;
    public IEnumerable<QuickSelectPlayerViewModel<T>> Hitters => _hitters;
    public IEnumerable<QuickSelectPlayerViewModel<T>> Fielders => _fielders;
    public IEnumerable<QuickSelectPlayerViewModel<T>> Baserunners => _baserunners;
    public IEnumerable<QuickSelectPlayerViewModel<T>> Catchers => _catchers;

    public PracticeSessionType? PracticeType => _practiceSessionType;

    /// <summary>
    /// Unknown filter values throw ArgumentOutOfRangeException, including when they arrive through
    /// the SelectedPlayer listener.
    /// </summary>
    public IEnumerable<QuickSelectPlayerViewModel<T>> this[QuickSelectFilterType type]
        => type switch
        {
            QuickSelectFilterType.Pitcher => Pitchers,
            QuickSelectFilterType.Hitter => Hitters,
            QuickSelectFilterType.Fielder => Fielders,
            QuickSelectFilterType.Baserunner => Baserunners,
            QuickSelectFilterType.Catcher => Catchers,
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
        };

    /// <summary>
    /// Same steps in all five category setters: nothing happens if unchanged; if another category
    /// was open, a nested TabChanged clears the selected player; then the other flags are cleared
    /// and notified before this one is set. Example: Hitter open, Pitcher set true gives one
    /// TabChanged, Hitter false, Pitcher true.
    /// </summary>
    public bool IsExpandedPitcher
    {
        get => _isExpandedPitcher;
        set
        {
            if (_isExpandedPitcher == value)
            {
                return;
            }

            if (_isExpandedHitter || _isExpandedFielder || _isExpandedBaserunner || _isExpandedCatcher)
            {
                _stateProvider.QuickSelect.TabChanged.Send(Model, true);
            }

            // The other flags are cleared even when value is false, though they are already false
            // in that case unless the send above fired.
            _isExpandedHitter = _isExpandedFielder = _isExpandedBaserunner = _isExpandedCatcher = false;

            this.RaisePropertyChanged(nameof(IsExpandedHitter));
            this.RaisePropertyChanged(nameof(IsExpandedFielder));
            this.RaisePropertyChanged(nameof(IsExpandedBaserunner));
            this.RaisePropertyChanged(nameof(IsExpandedCatcher));

            _isExpandedPitcher = value;
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Mirrors IsExpandedPitcher with Hitter as the exclusive category.
    /// </summary>
    public bool IsExpandedHitter
    {
        get => _isExpandedHitter;
        set
        {
            if (_isExpandedHitter == value)
            {
                return;
            }

            if (_isExpandedPitcher || _isExpandedFielder || _isExpandedBaserunner || _isExpandedCatcher)
            {
                _stateProvider.QuickSelect.TabChanged.Send(Model, true);
            }

            _isExpandedPitcher = _isExpandedFielder = _isExpandedBaserunner = _isExpandedCatcher = false;

            this.RaisePropertyChanged(nameof(IsExpandedPitcher));
            this.RaisePropertyChanged(nameof(IsExpandedFielder));
            this.RaisePropertyChanged(nameof(IsExpandedBaserunner));
            this.RaisePropertyChanged(nameof(IsExpandedCatcher));

            _isExpandedHitter = value;
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Mirrors IsExpandedPitcher with Fielder as the exclusive category.
    /// </summary>
    public bool IsExpandedFielder
    {
        get => _isExpandedFielder;
        set
        {
            if (_isExpandedFielder == value)
            {
                return;
            }

            if (_isExpandedHitter || _isExpandedPitcher || _isExpandedBaserunner || _isExpandedCatcher)
            {
                _stateProvider.QuickSelect.TabChanged.Send(Model, true);
            }

            _isExpandedHitter = _isExpandedPitcher = _isExpandedBaserunner = _isExpandedCatcher = false;

            this.RaisePropertyChanged(nameof(IsExpandedPitcher));
            this.RaisePropertyChanged(nameof(IsExpandedHitter));
            this.RaisePropertyChanged(nameof(IsExpandedBaserunner));
            this.RaisePropertyChanged(nameof(IsExpandedCatcher));

            _isExpandedFielder = value;
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Mirrors IsExpandedPitcher with Baserunner as the exclusive category.
    /// </summary>
    public bool IsExpandedBaserunner
    {
        get => _isExpandedBaserunner;
        set
        {
            if (_isExpandedBaserunner == value)
            {
                return;
            }

            if (_isExpandedHitter || _isExpandedFielder || _isExpandedPitcher || _isExpandedCatcher)
            {
                _stateProvider.QuickSelect.TabChanged.Send(Model, true);
            }

            _isExpandedHitter = _isExpandedFielder = _isExpandedPitcher = _isExpandedCatcher = false;

            this.RaisePropertyChanged(nameof(IsExpandedPitcher));
            this.RaisePropertyChanged(nameof(IsExpandedHitter));
            this.RaisePropertyChanged(nameof(IsExpandedFielder));
            this.RaisePropertyChanged(nameof(IsExpandedCatcher));

            _isExpandedBaserunner = value;
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Mirrors IsExpandedPitcher with Catcher as the exclusive category.
    /// </summary>
    public bool IsExpandedCatcher
    {
        get => _isExpandedCatcher;
        set
        {
            if (_isExpandedCatcher == value)
            {
                return;
            }

            if (_isExpandedHitter || _isExpandedFielder || _isExpandedPitcher || _isExpandedBaserunner)
            {
                _stateProvider.QuickSelect.TabChanged.Send(Model, true);
            }

            _isExpandedHitter = _isExpandedFielder = _isExpandedPitcher = _isExpandedBaserunner = false;

            this.RaisePropertyChanged(nameof(IsExpandedPitcher));
            this.RaisePropertyChanged(nameof(IsExpandedHitter));
            this.RaisePropertyChanged(nameof(IsExpandedFielder));
            this.RaisePropertyChanged(nameof(IsExpandedBaserunner));

            _isExpandedCatcher = value;
            this.RaisePropertyChanged();
        }
    }

    public bool IsExpanded
    {
        get => _isExpanded;
        // The public setter always broadcasts; internal callers go through SetIsExpanded with
        // false so that reacting to a message does not send another one.
        set => SetIsExpanded(value, true);
    }

    /// <summary>
    /// Expanding sends this Model on SelectedTeam and collapsing sends null; other teams compare
    /// the value against their own Model and collapse.
    /// </summary>
    private void SetIsExpanded(bool value, bool notifyMessageBus)
    {
        if (_isExpanded == value)
        {
            return;
        }

        _isExpanded = value;
        this.RaisePropertyChanged(nameof(IsExpanded));

        if (notifyMessageBus)
        {
            _stateProvider.QuickSelect.SelectedTeam.Send(value ? Model : null);
        }
    }

    /// <summary>
    /// Setting a player deselects the old one, selects the new one and collapses the team locally;
    /// setting null only deselects.
    /// </summary>
    public QuickSelectPlayerViewModel<T> SelectedPlayer
    {
        get => _selectedPlayer;
        set
        {
            if (_selectedPlayer == value)
            {
                return;
            }

            if (_selectedPlayer != null)
            {
                _selectedPlayer.IsSelected = false;
            }

            _selectedPlayer = value;

            if (value != null)
            {
                value.IsSelected = true;
                // The collapse does not notify the bus, so other teams keep their expansion state.
                SetIsExpanded(false, false);
            }

            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Rebuilds every category list from the new model, which must expose a Game with PitchEvents.
    /// </summary>
    protected override void OnModelChanged()
    {
        base.OnModelChanged();
        InitializePlayerViewModels();
    }

    /// <summary>
    /// Child view models are disposed only on an explicit dispose, not from a finalizer path.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            DisposeViewModels();
        }

        base.Dispose(disposing);
    }

    private void InitializePlayerViewModels()
    {
        // Old player view models are disposed before new ones are created, so a model change
        // leaves no stale items.
        DisposeViewModels();

        var events = Model.Game.PitchEvents;

        // Pitchers are the pitcher-shift players of events where this team is on defense. Distinct
        // keeps the first-appearance order, so events by P1, P2, P1 give view models for P1 and
        // P2.
        var pitchers = events
                .Where(p => p.AtBat.InningHalf.DefenseTeam == Model)
                .Select(p => p.PitcherShift.GamePlayer)
                .Where(p => p != null)
                .Distinct()
                .Select(p => CreateViewModel(p, QuickSelectFilterType.Pitcher));

        _pitchers.AddRange(pitchers);

        // Hitters come from the batter shifts of events where this team is on offense.
        var hitters = events
                .Where(p => p.AtBat.InningHalf.OffenseTeam == Model)
                .Select(p => p.BatterShift.GamePlayer)
                .Where(p => p != null)
                .Distinct()
                .Select(p => CreateViewModel(p, QuickSelectFilterType.Hitter));

        _hitters.AddRange(hitters);

        // A null session type means a regular game, which shows every category. Fielding and
        // Baserunning practice also show catchers.
        if (_practiceSessionType is null or PracticeSessionType.Fielding or PracticeSessionType.Baserunning)
        {
            // CatcherShift may be null, so the null-conditional result is removed by the following
            // Where.
            var catchers = events
                .Where(p => p.AtBat.InningHalf.DefenseTeam == Model)
                .Select(p => p.CatcherShift?.GamePlayer)
                .Where(p => p != null)
                .Distinct()
                .Select(p => CreateViewModel(p, QuickSelectFilterType.Catcher));

            _catchers.AddRange(catchers);
        }

        // Fielders and baserunners appear only in games and in Fielding practice.
        if (_practiceSessionType is null or PracticeSessionType.Fielding)
        {
            // Every fielder action on defensive events is flattened, so a player appears once even
            // after many plays.
            var fielders = events
                .Where(p => p.AtBat.InningHalf.DefenseTeam == Model)
                .SelectMany(p => p.FielderActions)
                .Select(p => p.FielderShift.GamePlayer)
                .Where(p => p != null)
                .Distinct()
                .Select(p => CreateViewModel(p, QuickSelectFilterType.Fielder));

            _fielders.AddRange(fielders);
            
            // Baserunners are the runners already on base at the start of offensive events, not
            // the batter.
            var baserunners = events
                .Where(p => p.AtBat.InningHalf.OffenseTeam == Model)
                .SelectMany(p => p.StartRunnersOnBase.Runners.Select(r => r.GamePlayer))
                .Where(p => p != null)
                .Distinct()
                .Select(p => CreateViewModel(p, QuickSelectFilterType.Baserunner));

            _baserunners.AddRange(baserunners);
        }
    }

    /// <summary>
    /// Each player view model calls back into PlayVideo with its own player and category.
    /// </summary>
    private QuickSelectPlayerViewModel<T> CreateViewModel(GamePlayer player, QuickSelectFilterType type)
    {
        return new(
            _stateProvider,
            _singleGameTelemetry,
            player,
            type,
            PlayVideo,
            false);
    }

    /// <summary>
    /// Members are disposed before the lists are cleared, while they are still reachable through
    /// the lists.
    /// </summary>
    private void DisposeViewModels()
    {
        _pitchers.DisposeCollectionMembers<QuickSelectPlayerViewModel<T>>();
        _hitters.DisposeCollectionMembers<QuickSelectPlayerViewModel<T>>();
        _fielders.DisposeCollectionMembers<QuickSelectPlayerViewModel<T>>();
        _baserunners.DisposeCollectionMembers<QuickSelectPlayerViewModel<T>>();
        _catchers.DisposeCollectionMembers<QuickSelectPlayerViewModel<T>>();

        _pitchers.Clear();
        _hitters.Clear();
        _fielders.Clear();
        _baserunners.Clear();
        _catchers.Clear();
    }

    /// <summary>
    /// Selects events by the player's role, optionally drops non-pitch events, then flattens their
    /// assets. Except for fielders, the role filters match the player across all of the game's
    /// events, not only this team's halves.
    /// </summary>
    private IEnumerable<VideoAsset> GetAssets(GamePlayer player, QuickSelectFilterType type)
    {
        var events = Model.Game.PitchEvents;

        switch (type)
        {
            case QuickSelectFilterType.Pitcher:
                events = events
                    .Where(p => p.PitcherShift.GamePlayer == player);
                break;
            case QuickSelectFilterType.Hitter:
                events = events
                    .Where(p => p.BatterShift.GamePlayer == player);
                break;
            case QuickSelectFilterType.Baserunner:
                events = events
                    .Where(p => p.StartRunnersOnBase.HasRunner(player));
                break;
            case QuickSelectFilterType.Fielder:
                // Fielder video is limited to Pitch events whose result is a hit and in which the
                // player made a fielder action.
                events = events
                    .OfType<Pitch>()
                    .Where(p => p.Result.IsHit() && p.FielderActions.Any(f => f.FielderShift.GamePlayer == player));
                break;
            case QuickSelectFilterType.Catcher:
                events = events
                    .Where(p => p.CatcherShift?.GamePlayer == player);

                break;
        }

        // When the setting is off or unset, only Pitch events remain, so other event kinds
        // contribute no assets.
        if (!_stateProvider.DisplayPickoffAttempts.GetCurrentOrDefault())
        {
            events = events.Where(p => p is Pitch);
        }

        // ToArray materializes the query once, so Any and the navigation send work on the same
        // snapshot.
        return events.SelectMany(p => p.Assets).ToArray();
    }

    private async void PlayVideo(GamePlayer player, QuickSelectFilterType type)
    {
        var assets = GetAssets(player, type);

        if (assets.Any())
        {
            // A practice session maps to PracticeGame with its own practice type; any other game
            // becomes SingleGame, with Hitting as the fallback practice type.
            var usg = _stateProvider.Game.GetCurrentOrDefault();
            var options = new ShowVideoOptions
            {
                PlaylistName = Model?.Game?.GetPlaylistName() ?? string.Empty,
                GameType = usg is PracticeSession ? GameType.PracticeGame : GameType.SingleGame,
                PracticeType = (usg as PracticeSession)?.PracticeType ?? PracticeSessionType.Hitting
            };

            _navigation.GoToDataPanelVideo.Send(assets, null, options);
            
        }
        else
        {
            // The no-video message is awaited, so logging runs only after the notification call
            // completes.
            await _notification.ShowCustomMessage(
                   global::Pelberia.Baseball.Resources.Core.DataPanel.NoVideoAssets,
                   string.Empty);
        }

        // Logging runs in both branches, whether video opened or not.
        if (player != null)
        {
            var psg = _stateProvider.UserSelectedGame.GetCurrentOrDefault();
            var selectedTeam = _stateProvider.QuickSelect.SelectedTeam.GetCurrentOrDefault();
            LogPlayVideoDetails(psg, selectedTeam, player, type);
        }
    }
    
    /// <summary>
    /// Null-conditional access means that a missing game tuple, team or player logs null ids rather
    /// than throwing.
    /// </summary>
    internal void LogPlayVideoDetails(Tuple<Team, Team, T> usg, GameTeam team, GamePlayer player, QuickSelectFilterType type)
    {
        this.LogInformation(LogAreaBaseballClient.Single, "TeamId: {@teamId}, OpponentId: {@OpponentId}, GameId: {@gameid}, Clicked on video button on RightPanel: Selected team: {@SelectedTeam}, Selected player: {@SelectedPlayer}, QuickSelectFilterType: {@QuickSelectFilterType}",
                                        usg?.Item1?.Id.Id, usg?.Item2?.Id.Id, usg?.Item3?.Id.Id, team?.Team?.Id.Id, player?.Id.Id, type);
    }
}
