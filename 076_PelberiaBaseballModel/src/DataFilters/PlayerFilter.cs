#nullable enable

using System;
using ModelContract = System.ModelContract;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.Serialization;

using ReactiveUI;

using Newtonsoft.Json;

using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// Represents a data filter that selects a player based on their player type.
/// </summary>
/// <remarks>
/// A player filter consists of a single facet that encapsulates the player
/// type logic. The <see cref="Name"/> property is passed to the encapsulated
/// facet but has no special behavior.
/// </remarks>
[DataContract(Name = "PlayerFilter", Namespace = "http://pelberia.example/PelberiaSystem")]
public sealed class PlayerFilter : PlayerFilterBase<PlayerFilter.PlayerFilterFacet>, IDataFilter
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PlayerFilter"/> class.
    /// </summary>
    /// <param name="parent">Reference to the parent <see cref="DataFilter"/>.</param>
    public PlayerFilter(DataFilter parent)
    {
        DataFilter = parent;
        // The facet reads the parent's mode while filtering, so it must share the same parent as
        // the filter.
        Facet.DataFilter = parent;

        // The facet's own changes can alter both the name shown in ShortSummary and IsEmpty, so
        // both are re-raised for bindings.
        Facet.Changed.Subscribe(f => { this.RaisePropertyChanged(nameof(ShortSummary)); this.RaisePropertyChanged(nameof(IsEmpty)); });
    }

    /// <inheritdoc/>
    public override PlayerFilterType PlayerType
    {
        get => Facet.PlayerType;
        set
        {
            if (Facet.PlayerType == value)
            {
                return;
            }

            // Setting the facet directly keeps the facet and this property in step; IsEmpty and
            // IsValid both depend on it, so they are raised too.
            Facet.PlayerType = value;
            this.RaisePropertyChanged();
            this.RaisePropertyChanged(nameof(IsEmpty));
            this.RaisePropertyChanged(nameof(IsValid));
        }
    }

    /// <summary>
    /// Gets the reference to the parent <see cref="DataFilter"/>.
    /// </summary>
    public DataFilter DataFilter { get; }

    /// <summary>
    /// Gets the data source type of the parent <see cref="DataFilter"/>.
    /// </summary>
    internal DataSourceType DataSourceType => DataFilter.DataSourceType;

    /// <summary>
    /// Gets the mode of the parent <see cref="DataFilter"/>.
    /// </summary>
    internal DataFilterMode Mode => DataFilter.Mode;

    /// <summary>
    /// The player name of the selected player.
    /// </summary>
    /// <remarks>
    /// This property does not control which player is selected; it is stored
    /// in the contained facet with no special behavior.
    /// </remarks>
    public string? Name { get => Facet.Name; set => Facet.Name = value; }

    /// <inheritdoc/>
    public override void CancelEdit()
    {
        base.CancelEdit();
        // After the base rollback, a filter left selecting everything also drops its player type,
        // so it does not count as valid with a type but no selection.
        if (IsEmpty)
        {
            // IsValid also needs PlayerType to be something other than None, so this makes the
            // cancelled empty filter invalid.
            PlayerType = PlayerFilterType.None;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the filter is invalid because of
    /// overriding rules.
    /// </summary>
    public bool ForceInvalid
    {
        get => _forceInvalid;
        set
        {
            if (_forceInvalid != value)
            {
                _forceInvalid = value;
                this.RaisePropertyChanged();
                this.RaisePropertyChanged(nameof(IsValid));
            }
        }
    }
    private bool _forceInvalid;

    /// <summary>
    /// Gets a value indicating whether the filter is empty, i.e. it selects everything.
    /// </summary>
    public override bool IsEmpty => base.IsEmpty || !Facet.IsSelected;

    /// <summary>
    /// Gets a value indicating whether this is a valid filter.
    /// </summary>
    public override bool IsValid => !ForceInvalid && base.IsValid && PlayerType != PlayerFilterType.None;

    /// <inheritdoc/>
    public override void BeginEdit()
    {
        base.BeginEdit();

        // Any change to league, season, team, player type, player or display mode during an edit
        // re-raises IsChanged, so bindings compare again against the state captured at BeginEdit.
        _editDisposables.Add(
            this.WhenAnyValue(vm => vm.LeagueId,
                              vm => vm.SeasonId,
                              vm => vm.TeamId,
                              vm => vm.Facet.PlayerType,
                              vm => vm.Facet.PlayerId,
                              vm => vm.DisplayMode)
                .Subscribe(_ =>
                {
                    this.RaisePropertyChanged(nameof(IsChanged));
                }));
    }

    /// <inheritdoc/>
    public override IFilterFacetGroupState<IMultiGameAtBatEvent> GetState() => new PlayerFilterState(this);

    /// <inheritdoc/>
    public override void SaveSelectionState(DataFilterSelectionState selectionState)
    {
        ArgumentNullException.ThrowIfNull(selectionState);

        // An empty filter writes nothing, so the selection state's Player entry keeps whatever it
        // held before.
        if (IsEmpty)
        {
            return;
        }

        // The name is set here because the base SaveSelection does not know about it; the subclass
        // call then adds type and display mode.
        selectionState.Player = new PlayerFilterSelectionState { Name = Name };
        SaveSelection(selectionState.Player);
    }

    /// <inheritdoc/>
    public override void Reset()
    {
        // The facet is cleared before the base reset, so the filter is already empty while the
        // base reset runs.
        Facet.IsSelected = false;
        Facet.Name = string.Empty;
        base.Reset();
    }

    /// <inheritdoc/>
    protected override void SaveSelection(PlayerFilterSelectionStateBase state)
    {
        // Only a PlayerFilterSelectionState carries PlayerType and DisplayMode; any other state
        // type is ignored.
        if (IsEmpty)
        {
            return;
        }

        if (state is not PlayerFilterSelectionState playerState)
        {
            return;
        }

        base.SaveSelection(playerState);

        playerState.PlayerType = PlayerType;
        playerState.DisplayMode = DisplayMode;
    }

    /// <inheritdoc/>
    public override void LoadFrom(IDataFilterSelectionSource source)
    {
        ArgumentNullException.ThrowIfNull(source);
        // No stored player selection leaves the current selection as it is instead of resetting
        // it.
        if (source.State.Player is null)
        {
            return;
        }
        RestoreSelection(source.State.Player);
    }

    /// <inheritdoc/>
    protected override void RestoreSelection(PlayerFilterSelectionStateBase state)
    {
        if (state is not PlayerFilterSelectionState playerState)
        {
            return;
        }

        base.RestoreSelection(playerState);

        // Type, display mode and name are set after the base restore, so the base restore cannot
        // overwrite them.
        PlayerType = playerState.PlayerType;
        DisplayMode = playerState.DisplayMode;
        Name = playerState.Name;
    }

    public string FilterKeyword
    {
        get
        {
            // An empty filter or an unlisted player type gives an empty keyword.
            if (!IsEmpty)
            {
                switch (PlayerType)
                {
                    case PlayerFilterType.Pitcher: return "pitcher";
                    case PlayerFilterType.Batter: return "batter";
                    case PlayerFilterType.Baserunner: return "baserunner";
                    case PlayerFilterType.Fielder: return "fielder";
                    case PlayerFilterType.Catcher: return "catcher";
                }
            }
            return string.Empty;
        }
    }

    /// <inheritdoc/>
    public override string? Summary
    {
        get
        {
            if (!IsEmpty)
            {
                switch (PlayerType)
                {
                    case PlayerFilterType.Pitcher:
                    case PlayerFilterType.Batter:
                    case PlayerFilterType.Fielder:
                    case PlayerFilterType.Baserunner:
                    case PlayerFilterType.Catcher:
                        // Every known role gives text such as "<role label>: <name>"; None or
                        // other values fall back to ShortSummary, so GetPlayerTypeToString never
                        // sees an unsupported type here.
                        return GetPlayerTypeToString(PlayerType) + ": " + Facet.Name;
                }
            }
            return ShortSummary;
        }
    }

    /// <inheritdoc/>
    public override string? ShortSummary => Facet.Name ?? "";

    public string OpponentKeyWord
    {
        get
        {
            // Gives the opposing role: fielding roles face the batter, batting roles face the
            // pitcher; None gives an empty string.
            switch (PlayerType)
            {
                case PlayerFilterType.Pitcher:
                case PlayerFilterType.Fielder:
                case PlayerFilterType.Catcher:
                    return "batter";
                case PlayerFilterType.Batter:
                case PlayerFilterType.Baserunner:
                    return "pitcher";
                default: return "";
            }
        }
    }
    public static bool IsPlayerAhead(string playerKeyword)
    {
        // Exact, case-sensitive comparison against the same keywords that FilterKeyword returns.
        return playerKeyword.Equals("pitcher") || playerKeyword.Equals("baserunner") || playerKeyword.Equals("batter") || playerKeyword.Equals("fielder") || playerKeyword.Equals("catcher");
    }

    public bool IsFielderOrBaserunner()
    {
        return IsFielder() || IsBaserunner();
    }

    public bool IsCatcher()
    {
        return PlayerType == PlayerFilterType.Catcher;
    }

    public bool IsPitcher()
    {
        return PlayerType == PlayerFilterType.Pitcher;
    }

    public bool IsBatter()
    {
        return PlayerType == PlayerFilterType.Batter;
    }

    public bool IsFielder()
    {
        return PlayerType == PlayerFilterType.Fielder;
    }

    public bool IsBaserunner()
    {
        return PlayerType == PlayerFilterType.Baserunner;
    }

    private static string GetPlayerTypeToString(PlayerFilterType playerType)
    {
        switch (playerType)
        {
            case PlayerFilterType.Pitcher:
                return DataFilterResources.Pitcher;
            case PlayerFilterType.Batter:
                return DataFilterResources.Batter;
            case PlayerFilterType.Baserunner:
                return DataFilterResources.Baserunner;
            case PlayerFilterType.Fielder:
                return DataFilterResources.Fielder;
            case PlayerFilterType.Catcher:
                return DataFilterResources.Catcher;
            default:
                // Reached for None or any value not listed above.
                throw new NotSupportedException<PlayerFilterType>(playerType);
        }
    }

    /// <summary>
    /// The display mode of the plot data.
    /// </summary>
    public DisplayMode DisplayMode { get => _displayMode; set => this.RaiseAndSetIfChanged(ref _displayMode, value); }
    private DisplayMode _displayMode;

    /// <summary>
    /// Represents a player filter that selects a player based on the player type.
    /// </summary>
    /// <remarks>
    /// Player filters consist of the player name and a player type.
    /// </remarks>
    public sealed class PlayerFilterFacet: PlayerFilterFacetBase
    {
        /// <summary>
        /// Gets or sets the type of player.
        /// </summary>
        public PlayerFilterType PlayerType
        {
            get => _playerType;
            set => this.RaiseAndSetIfChanged(ref _playerType, value);
        }
        private PlayerFilterType _playerType;

        /// <summary>
        /// Reference to the parent <see cref="DataFilter"/>.
        /// </summary>
        [IgnoreDataMember]
        public DataFilter DataFilter { get; set; } = null!;

        /// <inheritdoc/>
        public override bool IsFiltered(IMultiGameAtBatEvent atBatEvent)
        {
            ArgumentNullException.ThrowIfNull(atBatEvent);

            // Practice sessions whose type does not fit the role are filtered out before any
            // player check, so they stay hidden even when no specific player is selected.
            if (CheckIfPracticeFilteredByPlayerType(atBatEvent))
            {
                return true;
            }

            Player? player;
            // With no specific player, only the role is checked: fielder events need at least one
            // fielder and baserunner events need runners on base at the start; every other role
            // keeps the event.
            if (PlayerId.IsEmpty)
            {
                switch (_playerType)
                {
                    case PlayerFilterType.Fielder:
                        return !atBatEvent.Fielders.Any();
                    case PlayerFilterType.Baserunner:
                        return atBatEvent.StartRunnersOnBase.IsEmpty;
                    default:
                        return false;
                }
            }
            switch (_playerType)
            {
                case PlayerFilterType.Pitcher:
                    player = atBatEvent.PitcherShift?.Player;
                    break;
                case PlayerFilterType.Batter:
                    player = atBatEvent.BatterShift?.Player;
                    break;
                case PlayerFilterType.Baserunner:
                    return IsBaseRunnerFiltered(atBatEvent.StartRunnersOnBase.Runners, atBatEvent.BaseRunnings, PlayerId);
                case PlayerFilterType.Fielder:
                    // An event is kept only when at least one fielder entry belongs to the player;
                    // null entries or null fielders count as non-matching.
                    return atBatEvent.Fielders.IsEmpty() || atBatEvent.Fielders.All(f => f?.Fielder?.Player.Id != PlayerId);
                case PlayerFilterType.Catcher:
                    player = atBatEvent.CatcherShift?.Player;
                    break;
                default:
                    return false;
            }
            // Reached only for pitcher, batter and catcher; a missing shift or player yields null,
            // which never equals a non-empty PlayerId, so the event is filtered out.
            return player?.Id != PlayerId;
        }

        private bool CheckIfPracticeFilteredByPlayerType(IMultiGameAtBatEvent atBatEvent)
        {
            // Each role lists the practice session types that can still show it, e.g. a batter is
            // hidden in a fielding or baserunning session and a catcher in a fielding or batting
            // session; pitcher events are never hidden here.
            switch (_playerType)
            {
                case PlayerFilterType.Pitcher:
                    return false;
                case PlayerFilterType.Batter:
                    return DataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType, PracticeSessionType.Fielding, PracticeSessionType.Baserunning);
                case PlayerFilterType.Fielder:
                    return false;
                case PlayerFilterType.Baserunner:
                    return DataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType, PracticeSessionType.Fielding);
                case PlayerFilterType.Catcher:
                    return DataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType, PracticeSessionType.Fielding, PracticeSessionType.BattingPractice);
                default:
                    return false;
            }
        }

        internal static bool IsBaseRunnerFiltered(IEnumerable<IReadOnlyGamePlayerShift> runners, IEnumerable<IReadOnlyBaseRunning> baseRunnings, EntityId playerId)
        {
            // The runner is kept when they are on base at the start of the at-bat or appear in any
            // base running of it; null entries never match.
            return runners.All(r => r is null || r.Player.Id != playerId)
                            && baseRunnings.All(r => r?.Runner?.Player.Id != playerId);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the facet (playerType or playerName) is selected i.e. it matches anything currently on the screen.
        /// </summary>
        /// <value>
        /// Default value is <see langword="true"/> to don't change the behavior of the filter when reading from old files.
        /// </value>
        public override bool IsSelected
        {
            get => _isSelected;
            set => this.RaiseAndSetIfChanged(ref _isSelected, value);
        }
        /// <summary>
        /// Starts as true so a filter restored from a state that never stored this flag keeps
        /// filtering as before instead of turning empty.
        /// </summary>
        private bool _isSelected = true;
    };
    private sealed class PlayerFilterState : PlayerFilterStateBase<PlayerFilterFacet>
    {
        internal PlayerFilterState(PlayerFilter filter) : base(filter)
        {
            PlayerType = filter.PlayerType;
            DisplayMode = filter.DisplayMode;
        }

        private PlayerFilterType PlayerType { get; }

        private DisplayMode DisplayMode { get; }

        public override bool IsChanged(IFilterFacetGroup<IMultiGameAtBatEvent> group)
        {
            var playerFilter = (PlayerFilter)group;
            // Display mode and player type are compared here because the base state does not hold
            // them.
            return DisplayMode != playerFilter.DisplayMode
                || base.IsChanged(group)
                || PlayerType != playerFilter.PlayerType;
        }

        public override void RestoreState(IFilterFacetGroup<IMultiGameAtBatEvent> group)
        {
            ModelContract.RequiresArgumentNotNull(group != null, nameof(group));
            var playerFilter = (PlayerFilter)group;
            // Display mode and player type are set before the base restore, so any notifications
            // it raises see the restored type.
            playerFilter.DisplayMode = DisplayMode;
            playerFilter.PlayerType = PlayerType;
            base.RestoreState(group);
        }
    }
}
