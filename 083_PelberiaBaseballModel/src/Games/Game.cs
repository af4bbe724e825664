/*
 * Models one baseball game as the aggregate root: its date, season, competition, two GameTeam
 * wrappers, a 1-based list of innings and many reactive properties that raise change notifications
 * through RaiseAndSetIfChanged. Innings are created on demand, and the derived sequences of
 * halves, at-bats, events and pitches are lazy LINQ chains over them; each reversed variant walks
 * from the end, so each "last" accessor is simply the first element of its reversed chain. Dotted
 * abbreviation strings are split by ParseAbbreviation and resolved against the innings by Get.
 * SwapTeams exchanges the two team slots, runs a player swap pass over every inning and either
 * reverts or commits it, then calls ValidateAndFixIntegrity. That method walks the innings in
 * order and shares one at-bat counter across all of them.
 */
namespace Pelberia.Baseball.Model.Games
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Reflection;
    using Pelberia.Baseball.Model.Practice;
    using Humanizer;
    using ReactiveUI;
    using ReactiveUI.SourceGenerators;
    using Pelberia.Common;
    
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Root aggregate shall be coupled.")]
    public partial class Game : Entity, IReadOnlyGame, IAggregateRoot
    {
        /// <summary>
        /// Serves only as the starting value of ScheduledInningsCount; nothing in this class adds
        /// innings to reach that count.
        /// </summary>
        public const int DefaultInningsCount = 9;

        /// <summary>
        /// AddInning gives each new inning the display index Count + 1, which is why the indexer
        /// and GetOrAddInning map display index n to slot n - 1.
        /// </summary>
        private readonly ReactiveList<Inning> _innings = new ReactiveList<Inning>();

        /// <summary>
        /// Written without validation only in the constructors, and only after ValidateGameDate has
        /// accepted the value; the Date setter validates on every assignment.
        /// </summary>
        private DateTime _date;

        private DoubleHeader doubleHeader;

        private Season season;

        private Competition competition;

        private GameTeam homeTeam;

        private GameTeam awayTeam;

        private Stadium stadium;

        private Umpire umpire;

        private DateTime? logDate;

        private GameLogStatus logStatus;

        /// <summary>
        /// Recomputed from all pitches by UpdateFlagsCount and assigned through the property, so a
        /// change notification fires only when the count differs.
        /// </summary>
        private int flagsCount;

        /// <summary>
        /// Recomputed by UpdateNotesCount in the same way as flagsCount.
        /// </summary>
        private int notesCount;
        
        private InningHalf lastLoggedInningHalf;

        private EntityId linkedGameId;

        private OwnerInfo ownerInfo;

        private TimeZoneInfo timeZone;

        private EntityId sportId;
        public int ScheduledInningsCount { get; set; } = DefaultInningsCount;
        public GameErrorInfo Errors { get; } = new GameErrorInfo();
        public IScore Score { get; } = new Score();
        public bool IsPublished { get; set; } = true;
        /// <summary>
        /// Being a HashSet, an item that is equal to one already present by the item type's
        /// equality is stored only once.
        /// </summary>
        public ICollection<DatabaseIdEventInfo> DatabaseEventsToDelete { get; } = new HashSet<DatabaseIdEventInfo>();
        /// <summary>
        /// Starts as GameLoggingConfiguration.Default and is replaced only through
        /// SetLoggingConfiguration; IsInP3OrMlbP2Phase and IsNonD1 read its workflow.
        /// </summary>
        public IGameLoggingConfiguration LoggingConfiguration { get; private set; } = GameLoggingConfiguration.Default;
        public List<TrainingWorkoutLabel> Labels { get; set; } = new List<TrainingWorkoutLabel>();
        public IEnumerable<string> PitchComAwayTeam { get; set; } = Array.Empty<string>();
        public IEnumerable<string> PitchComHomeTeam { get; set; } = Array.Empty<string>();

        /// <summary>
        /// Both team wrappers exist but carry no Team, so HomeTeam and AwayTeam are non-null while
        /// any Team lookup through them yields null.
        /// </summary>
        public Game()
        {
            this.AwayTeam = new GameTeam(this, GameTeamType.Away, null);
            this.HomeTeam = new GameTeam(this, GameTeamType.Home, null);
        }

        /// <summary>
        /// The date is checked before any game state is set, so a rejected date throws before
        /// season, competition or teams are assigned. It is written to _date directly, which skips
        /// the setter's second validation and its change notification.
        /// </summary>
        public Game(EntityId id, DateTime date, Team awayTeam, Team homeTeam, Season season, Competition competition, DoubleHeader doubleHeader = DoubleHeader.None)
            : base(id)
        {
            ModelContract.RequiresArgumentNotNull(homeTeam, "homeTeam");
            ModelContract.RequiresArgumentNotNull(awayTeam, "awayTeam");
            ModelContract.RequiresArgumentNotNull(season, "season");
            ModelContract.RequiresArgumentNotNull(competition, "competition");

            ValidateGameDate(date, "date");

            _date = date;

            this.Season = season;
            this.Competition = competition;

            this.AwayTeam = new GameTeam(this, GameTeamType.Away, awayTeam);
            this.HomeTeam = new GameTeam(this, GameTeamType.Home, homeTeam);

            this.DoubleHeader = doubleHeader;
        }

        /// <summary>
        /// AwayTeam is created only for a sim game; for every other practice type it stays null,
        /// which is why many members below reach it through "?.".
        /// </summary>
        protected Game(PracticeSessionType practiceType)
        {
            if (practiceType == PracticeSessionType.SimGame)
            {
                this.AwayTeam = new GameTeam(this, GameTeamType.Away, null);
            }
            this.HomeTeam = new GameTeam(this, GameTeamType.Home, null);
        }

        /// <summary>
        /// Unlike the public constructor, this one accepts a null away team (the AwayTeam slot is
        /// then left null) and sets no competition.
        /// </summary>
        protected Game(EntityId id, DateTime date, Team awayTeam, Team homeTeam, Season season, DoubleHeader doubleHeader = DoubleHeader.None)
            : base(id)
        {
            ModelContract.RequiresArgumentNotNull(homeTeam, "homeTeam");
            ModelContract.RequiresArgumentNotNull(season, "season");

            ValidateGameDate(date, "date");

            _date = date;

            this.Season = season;

            this.AwayTeam = awayTeam == null ? null : new GameTeam(this, GameTeamType.Away, awayTeam);
            this.HomeTeam = new GameTeam(this, GameTeamType.Home, homeTeam);

            this.DoubleHeader = doubleHeader;
        }

        /// <summary>
        /// Explicit implementations expose the teams through read-only interfaces without widening
        /// the public GameTeam properties.
        /// </summary>
        IReadOnlyGameTeam IReadOnlyGame.AwayTeam => this.AwayTeam;

        IReadOnlyGameTeam IReadOnlyGame.HomeTeam => this.HomeTeam;

        public DateTime Date
        {
            get
            {
                return _date;
            }
            set
            {
                ValidateGameDate(value, "value");

                this.RaiseAndSetIfChanged(ref _date, value, "Date");
            }
        }

        [Reactive]
        public DoubleHeader DoubleHeader
        {
            get
            {
                return doubleHeader;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref doubleHeader, value, "DoubleHeader");
            }
        }

        public LoggingPhase LogPhase { get; set; }

        /// <summary>
        /// True in phase three under any workflow, but in phase two only when the workflow is MLB;
        /// for example, phase two with the NonD1College workflow gives false.
        /// </summary>
        public bool IsInP3OrMlbP2Phase => LogPhase == LoggingPhase.PhaseThree ||
                                          (LogPhase == LoggingPhase.PhaseTwo && LoggingConfiguration.LoggingWorkflow == LoggingWorkflow.MLB);

        public OpsPhase OpsPhase { get; set; }

        [Reactive]
        public Season Season
        {
            get
            {
                return season;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref season, value, "Season");
            }
        }

        [Reactive]
        public Competition Competition
        {
            get
            {
                return competition;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref competition, value, "Competition");
            }
        }

        /// <summary>
        /// Virtual, so a derived game type can report a different aggregate root type.
        /// </summary>
        public virtual AggregateRootType AggregateRootType => AggregateRootType.Game;

        Game IAggregateRoot.Game => this;

        public uint Ids { get; set; }

        public PitchCameraLocation PitchCameraLocation { get; set; }

        /// <summary>
        /// Display indices are 1-based: with three innings, this[3] returns slot 2 and this[4]
        /// returns null rather than throwing, while this[0] throws.
        /// </summary>
        public Inning this[int inningDisplayIndex]
        {
            get
            {
                if (inningDisplayIndex < 1)
                {
                    throw new ArgumentOutOfRangeException("inningDisplayIndex", inningDisplayIndex, "Value must be positive.");
                }

                return inningDisplayIndex <= _innings.Count ? _innings[inningDisplayIndex - 1] : null;
            }
        }

        /// <summary>
        /// Any value other than Home or Away, None included, throws. The Away case can return null
        /// for practice games that have no away team.
        /// </summary>
        public GameTeam this[GameTeamType teamType]
        {
            get
            {
                switch (teamType)
                {
                    case GameTeamType.Home:
                        return this.HomeTeam;
                    case GameTeamType.Away:
                        return this.AwayTeam;
                    default:
                        throw new NotSupportedException<GameTeamType>(teamType);
                }
            }
        }

        [Reactive]
        public GameTeam HomeTeam
        {
            get
            {
                return homeTeam;
            }
            private set
            {
                this.RaiseAndSetIfChanged(ref homeTeam, value, "HomeTeam");
            }
        }

        [Reactive]
        public GameTeam AwayTeam
        {
            get
            {
                return awayTeam;
            }
            private set
            {
                this.RaiseAndSetIfChanged(ref awayTeam, value, "AwayTeam");
            }
        }

        public EntityId AnnotationId { get; set; }

        public IReadOnlyReactiveList<Inning> Innings => _innings;

        /// <summary>
        /// Picks the inning with the highest DisplayIndex rather than the last list slot; it
        /// returns null when there are no innings.
        /// </summary>
        public Inning LastInning => _innings.OrderByDescending(i => i.DisplayIndex).FirstOrDefault();

        /// <summary>
        /// Always yields two entries, away first, and the away entry may be null, so callers such
        /// as StartingLineups and ChangeStartingLineups filter out nulls.
        /// </summary>
        public IEnumerable<GameTeam> Teams
        {
            get
            {
                yield return this.AwayTeam;
                yield return this.HomeTeam;
            }
        }

        [Reactive]
        public Stadium Stadium
        {
            get
            {
                return stadium;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref stadium, value, "Stadium");
            }
        }

        [Reactive]
        public Umpire Umpire
        {
            get
            {
                return umpire;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref umpire, value, "Umpire");
            }
        }

        [Reactive]
        public DateTime? LogDate
        {
            get
            {
                return logDate;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref logDate, value, "LogDate");
            }
        }

        [Reactive]
        public GameLogStatus LogStatus
        {
            get
            {
                return logStatus;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref logStatus, value, "LogStatus");
            }
        }

        /// <summary>
        /// Counts at-bats in the top and bottom halves, so every batter appearance counts, even
        /// when the same player comes up again.
        /// </summary>
        public int TotalBattersCount => this.Innings.Sum(i => i.Top.AtBats.Count + i.Bottom.AtBats.Count);

        public int TotalPitchesCount => this.Innings.SelectMany(i => i.Halves).SelectMany(h => h.AtBats).Sum(bt => bt.Pitches.Count);

        [Reactive]
        public int FlagsCount
        {
            get
            {
                return flagsCount;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref flagsCount, value, "FlagsCount");
            }
        }

        [Reactive]
        public int NotesCount
        {
            get
            {
                return notesCount;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref notesCount, value, "NotesCount");
            }
        }

        [Reactive]
        public InningHalf LastLoggedInningHalf
        {
            get
            {
                return lastLoggedInningHalf;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref lastLoggedInningHalf, value, "LastLoggedInningHalf");
            }
        }

        public bool IsTrainingGame { get; set; }

        public bool IsPracticeGame { get; set; }

        public VideoSource VideoSource { get; set; }

        public string Comment { get; set; }

        public string Name { get; set; }

        [Reactive]
        public EntityId LinkedGameId
        {
            get
            {
                return linkedGameId;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref linkedGameId, value, "LinkedGameId");
            }
        }

        [Reactive]
        public OwnerInfo Owner
        {
            get
            {
                return ownerInfo;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref ownerInfo, value, "Owner");
            }
        }

        [Reactive]
        public TimeZoneInfo TimeZone
        {
            get
            {
                return timeZone;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref timeZone, value, "TimeZone");
            }
        }

        public string JobId { get; set; }

        [Reactive]
        public EntityId SportId
        {
            get
            {
                return sportId;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref sportId, value, "SportId");
            }
        }

        public bool SynergyPitchChartsMapperMode { get; set; }

        public IEnumerable<InningHalf> InningHalves => _innings.SelectMany(i => i.Halves);

        /// <summary>
        /// Innings run from last to first, and within each one the bottom half comes before the
        /// top, so the sequence is in reverse game order.
        /// </summary>
        public IEnumerable<InningHalf> InningHalvesReversed => _innings.Reverse().SelectMany(i => new[] { i.Bottom, i.Top });

        public IEnumerable<AtBat> AtBats => InningHalves.SelectMany(h => h.AtBats);

        /// <summary>
        /// At-bats are also reversed inside each half, so the first element is the most recent
        /// at-bat of the game.
        /// </summary>
        public IEnumerable<AtBat> AtBatsReversed => InningHalvesReversed.SelectMany(h => h.AtBats.Reverse());

        public AtBat FirstAtBat => AtBats.FirstOrDefault();

        /// <summary>
        /// Taking the first element of the reversed chain stops after the newest at-bat instead of
        /// enumerating the whole game.
        /// </summary>
        public AtBat LastAtBat => AtBatsReversed.FirstOrDefault();

        public IEnumerable<IAtBatEvent> Events => AtBats.SelectMany(ab => ab.Events);

        public IEnumerable<IAtBatEvent> EventsReversed => AtBatsReversed.SelectMany(ab => ab.Events.Reverse());

        public IAtBatEvent FirstEvent => Events.FirstOrDefault();

        public IAtBatEvent LastEvent => EventsReversed.FirstOrDefault();

        public IEnumerable<IPitchEvent> PitchEvents => AtBats.SelectMany(ab => ab.PitchEvents);

        public IEnumerable<IPitchEvent> PitchEventsReversed => AtBatsReversed.SelectMany(ab => ab.PitchEvents.Reverse());

        public IPitchEvent FirstPitchEvent => PitchEvents.FirstOrDefault();

        public IPitchEvent LastPitchEvent => PitchEventsReversed.FirstOrDefault();

        public IEnumerable<Pitch> Pitches => AtBats.SelectMany(ab => ab.Pitches);

        public IEnumerable<Pitch> PitchesReversed => AtBatsReversed.SelectMany(ab => ab.Pitches.Reverse());

        public Pitch FirstPitch => Pitches.FirstOrDefault();

        public Pitch LastPitch => PitchesReversed.FirstOrDefault();

        /// <summary>
        /// False when the game has no at-bats at all; true only when the latest at-bat exists and
        /// holds no events.
        /// </summary>
        public bool EndsWithEmptyAtBat => LastAtBat?.Events.IsEmpty ?? false;

        /// <summary>
        /// Returns 0 if there are no events, or if no video event has an EventOnly asset. Otherwise
        /// it returns the largest number of qualifying angle clips on any one asset, where a clip
        /// qualifies when its angle is above zero and is not the as-logged angle. For example,
        /// assets with 0, 2 and 3 qualifying clips give 3, and assets that all have 0 give 1.
        /// </summary>
        public int NumberOfAvailableEventAngles
        {
            get
            {
                if (!Events.Any())
                {
                    return 0;
                }

                var maxChildrenCount = 0;

                var eventAngleVideos = Events.OfType<IAtBatVideoEvent>()
                    .Select(videoEvent => videoEvent.Assets[VideoAssetType.EventOnly])
                    .Where(asset => asset != null)
                    .ToArray();

                if (!eventAngleVideos.Any())
                {
                    return 0;
                }

                // Each asset becomes its own filtered sequence of angle clips, so the Max below
                // compares the counts per asset, not a total across assets.
                var assetsWithClips = eventAngleVideos
                    .Select(asset => asset.AngleVideos.Where(v => v.Angle?.Angle > 0 && !v.Angle.IsAsLogged))
                    .ToArray();

                if (assetsWithClips.Any())
                {
                    maxChildrenCount = assetsWithClips.Max(angles => angles.Count());
                }

                // At least one EventOnly asset exists by this point, so the result is at least 1
                // even when no extra angle qualifies.
                return maxChildrenCount > 0 ? maxChildrenCount : 1;
            }
        }

        public bool IsNonD1 => LoggingConfiguration.LoggingWorkflow == LoggingWorkflow.NonD1College;

        public List<PlayerNote> PlayerNotes { get; private set; }

        public IReadOnlyDictionary<string, string> LocalRawVideoFiles { get; private set; }

        public IEnumerable<IGamePlayerShift> StartingLineups => Teams.Where(team => team != null).SelectMany(t => t.StartingLineup);

        public DateTime? Created { get; set; }

        public string ExternalGameId { get; set; }

        public string ExternalStadium { get; set; }

        public int NonBipClipLength { get; set; }

        public int BipClipLength { get; set; }

        public DataFieldsToCopy CopiedExternalDataFields { get; set; }

        public FileTypeVersion ExternalFileType { get; set; }

        public bool ForceSaveEvents { get; set; }

        public Dictionary<DataSourceType, Game> AdditionalDataSourceGames { get; set; }

        public SourceInfo SourceInfo { get; set; }

        public SharedGame Shared { get; set; }
        /// <summary>
        /// The new inning's display index is the current count plus one, so with two innings the
        /// added one becomes inning 3.
        /// </summary>
        public Inning AddInning()
        {
            var inning = new Inning(this, this._innings.Count + 1);

            this._innings.Add(inning);

            return inning;
        }

        /// <summary>
        /// Fills any gap by appending innings: with two innings, a request for 5 adds innings 3, 4
        /// and 5 and returns inning 5. Values below 1 throw.
        /// </summary>
        public Inning GetOrAddInning(int displayIndex)
        {
            if (displayIndex < 1)
            {
                throw new ArgumentOutOfRangeException("displayIndex", displayIndex, "Value must be positive.");
            }

            while (displayIndex > _innings.Count)
            {
                this.AddInning();
            }

            return _innings[displayIndex - 1];
        }

        /// <summary>
        /// A null argument is ignored. An inning that still holds data throws instead of being
        /// removed, so only empty innings can leave the list.
        /// </summary>
        public void RemoveInning(Inning inningToRemove)
        {
            if (inningToRemove == null)
            {
                return;
            }

            if (!inningToRemove.IsEmpty)
            {
                throw new InvalidOperationException("Only empty innings can be removed to prevent data loss.");
            }

            this._innings.Remove(inningToRemove);
        }

        /// <summary>
        /// Counts pitches whose annotation carries any flag reason other than None, recomputed over
        /// the whole game on each call.
        /// </summary>
        internal void UpdateFlagsCount() => this.FlagsCount = this.Innings.SelectMany(i => i.Halves).SelectMany(h => h.AtBats).SelectMany(ab => ab.Pitches).Count(p => p.Annotation.FlagReason != FlagReason.None);

        /// <summary>
        /// Counts pitches whose annotation notes contain something other than whitespace.
        /// </summary>
        internal void UpdateNotesCount() => this.NotesCount = this.Innings.SelectMany(i => i.Halves).SelectMany(h => h.AtBats).SelectMany(ab => ab.Pitches).Count(p => !string.IsNullOrWhiteSpace(p.Annotation.Notes));

        /// <summary>
        /// The same optional totals object goes to both teams; the away team is skipped when it is
        /// absent.
        /// </summary>
        public void CalculateStatistics(ScoreAndStatistics scoreWithStats = null)
        {
            this.AwayTeam?.CalculateStatistics(scoreWithStats);
            this.HomeTeam.CalculateStatistics(scoreWithStats);
        }

        /// <summary>
        /// Returns an empty array only when both team slots are null. The first pass over the
        /// innings runs with the flag set to false and only collects messages; the player-position
        /// dictionary is passed by ref so it accumulates across innings. Any message restores the
        /// original sides, and those messages are returned. With no messages, lineup-change events
        /// are deleted and a second pass with the flag set to true runs with the same dictionary.
        /// ValidateAndFixIntegrity runs in both cases, and its own messages are not returned.
        /// </summary>
        public string[] SwapTeams()
        {
            if (this.HomeTeam == null && this.AwayTeam == null)
            {
                return new string[0];
            }

            (HomeTeam, AwayTeam) = (AwayTeam, HomeTeam);

            var messages = new List<string>();
            var updatedPlayerGamePositions = new Dictionary<Player, IGamePlayerShift>();
            foreach (var inning in _innings)
            {
                var inningMessages = inning.SwapPlayersInEvents(false, ref updatedPlayerGamePositions);
                messages.AddRange(inningMessages);
            }

            if (messages.Any())
            {
                (HomeTeam, AwayTeam) = (AwayTeam, HomeTeam);
            }
            else
            {
                // ToArray takes a snapshot first, because RemoveEvent changes the same event lists
                // that Events is enumerating.
                foreach (var lineupChange in this.Events.Where(e => e.AtBatEventType == AtBatEventType.LineupChange).ToArray())
                {
                    lineupChange.AtBat.RemoveEvent(lineupChange);
                }

                foreach (var inning in _innings)
                {
                    inning.SwapPlayersInEvents(true, ref updatedPlayerGamePositions);
                }
            }

            ValidateAndFixIntegrity();

            return messages.ToArray();
        }

        /// <summary>
        /// Only DateTimeKind.Unspecified is accepted: DateTime.Now (Local) or DateTime.UtcNow (Utc)
        /// would throw. The caller's parameter name is passed through so that the exception names
        /// the right argument.
        /// </summary>
        private void ValidateGameDate(DateTime value, string parameter)
        {
            if (value.Kind != DateTimeKind.Unspecified)
            {
                throw new ArgumentException($"Game date kind must be {DateTimeKind.Unspecified}.", parameter);
            }
        }

        /// <summary>
        /// Every composite lineup change reported by either team is collected in a HashSet, so each
        /// is checked once. RemoveIfEmpty runs only after both teams have applied the new starting
        /// lineups.
        /// </summary>
        public void ChangeStartingLineups(IEnumerable<IGamePlayerShiftInfo> lineups)
        {
            ModelContract.RequiresArgumentNotNull(lineups != null, nameof(lineups));
            
            var changesToCheckIfEmpty = new HashSet<CompositeLineupChange>();

            foreach (var teamOperand in this.Teams.Where(t => t != null))
            {
                teamOperand.ChangeLineup(lineups, ChangeLineupMode.Start, null,
                    c => changesToCheckIfEmpty.Add(c));
            }

            foreach (var change in changesToCheckIfEmpty)
            {
                change.RemoveIfEmpty();
            }
        }

        /// <summary>
        /// With None, the away team is searched first and the home team only when that yields null
        /// (or there is no away team). Away returns null when the game has no away team, and any
        /// other enum value throws.
        /// </summary>
        public GamePlayer FindGamePlayerById(string playerId, GameTeamType gameTeamType = GameTeamType.None)
        {
            ModelContract.RequiresArgumentNotNull(playerId, nameof(playerId));

            switch (gameTeamType)
            {
                case GameTeamType.None:
                    return this.AwayTeam?.FindGamePlayerById(playerId) ?? this.HomeTeam.FindGamePlayerById(playerId);
                case GameTeamType.Home:
                    return this.HomeTeam.FindGamePlayerById(playerId);
                case GameTeamType.Away:
                    return this.AwayTeam?.FindGamePlayerById(playerId);
                default:
                    throw new ArgumentOutOfRangeException(nameof(gameTeamType), gameTeamType, null);
            }
        }

        /// <summary>
        /// Returns null both when the player is not found and when the game has no away team.
        /// </summary>
        public GamePlayer FindAwayTeamPlayerById(string playerId)
        {
            ModelContract.RequiresArgumentNotNull(playerId, nameof(playerId));

            return this.AwayTeam?.FindGamePlayerById(playerId);
        }

        public GamePlayer FindHomeTeamPlayerById(string playerId)
        {
            ModelContract.RequiresArgumentNotNull(playerId, nameof(playerId));

            return this.HomeTeam?.FindGamePlayerById(playerId);
        }

        /// <summary>
        /// Formats the date with the current culture's short date pattern, and shows "-" for a side
        /// that has no team or no Team set.
        /// </summary>
        public override string ToString() => $"{Date:d} {this.AwayTeam?.Team?.ShortName ?? "-"} @ {this.HomeTeam?.Team?.ShortName ?? "-"}";

        /// <summary>
        /// dh1 is used only for Game1 and dh2 for any other non-None value; for example, a Game2
        /// doubleheader produces "&lt;date&gt; - Away @ Home / &lt;dh2&gt;".
        /// </summary>
        public string GetFullName(string dh1, string dh2)
        {
            var result =
                $"{Date:d} - {AwayTeam?.Team?.Name ?? "-"} @ {HomeTeam.Team?.Name ?? "-"}";
            if (DoubleHeader == DoubleHeader.None)
                return result;

            var dhName = DoubleHeader == DoubleHeader.Game1 ? dh1 : dh2;
            return $"{result} / {dhName}";
        }

        /// <summary>
        /// Removes every inning and clears both teams, skipping the away team when it is absent.
        /// </summary>
        public void Clear()
        {
            this._innings.Clear();
            this.AwayTeam?.Clear();
            this.HomeTeam.Clear();
        }

        /// <summary>
        /// Unlike Clear, the teams are not cleared; only their starting lineups are reset and their
        /// line scores cleared, after all innings are dropped.
        /// </summary>
        public void ClearGameForImport()
        {
            this._innings.Clear();

            this.AwayTeam?.ResetStartingLineup();
            this.HomeTeam.ResetStartingLineup();

            this.AwayTeam?.ClearLineScore();
            this.HomeTeam.ClearLineScore();
        }

        /// <summary>
        /// Throws when any pitch event exists anywhere in the game, so only a game with no pitch
        /// events can lose its innings this way.
        /// </summary>
        public void ClearLineScore()
        {
            if (this.PitchEvents.Any())
            {
                throw new InvalidOperationException("Cannot clear linescore for not empty game.");
            }

            this._innings.Clear();

            this.AwayTeam?.ClearLineScore();
            this.HomeTeam.ClearLineScore();
        }

        public void SetLoggingConfiguration(IGameLoggingConfiguration loggingConfiguration)
        {
            this.LoggingConfiguration = loggingConfiguration;
        }

        /// <summary>
        /// Copies the sequence into a new list, so later changes to the caller's collection do not
        /// affect the game.
        /// </summary>
        public void SetPlayerNotes(IEnumerable<PlayerNote> playerNotes)
        {
            this.PlayerNotes = playerNotes.ToList();
        }

        /// <summary>
        /// The list is created on first use. A note that is equal to one already stored, by
        /// PlayerNote equality, throws instead of being added twice.
        /// </summary>
        public void AddPlayerNote(PlayerNote playerNote)
        {
            if (this.PlayerNotes == null)
            {
                this.PlayerNotes = new List<PlayerNote>();
            }

            if (this.PlayerNotes.Contains(playerNote))
            {
                throw new InvalidOperationException("Player Note already exists, should be updated instead.");
            }

            this.PlayerNotes.Add(playerNote);
        }
        
        public void SetLocalRawVideoFiles(IReadOnlyDictionary<string, string> localRawVideoFiles)
        {
            this.LocalRawVideoFiles = localRawVideoFiles;
        }

        /// <summary>
        /// Matches on the id value inside playerId. It returns null when no notes were ever set or
        /// no note matches, and otherwise the pitcher or hitter text selected by isPitcher.
        /// </summary>
        public string GetPlayerNotes(bool isPitcher, EntityId playerId)
        {
            var playerNote = this.PlayerNotes?.FirstOrDefault(n => n.PlayerId == playerId.Id);
            if (playerNote == null)
            {
                return null;
            }

            return isPitcher
                ? playerNote.PitcherNote
                : playerNote.HitterNote;
        }

        /// <summary>
        /// With createIfNotExists the inning is created through GetOrAddInning; otherwise the
        /// indexer returns null for an inning beyond the current count. The "??" binds before the
        /// conditional, so the PreviousAtBats fallback applies only when the abbreviation has no
        /// at-bat number and the first or last at-bat is null. The event number is 1-based: Skip(n
        /// - 1) returns the nth event of the matching type.
        /// </summary>
        public TResult Get<TResult>(string abbreviation, bool createIfNotExists = false, bool returnLastByDefault = false)
            where TResult : class
        {
            var parsed = ParseAbbreviation(abbreviation);
            var inning = createIfNotExists ? this.GetOrAddInning(parsed.Item1) : this[parsed.Item1];

            if (inning == null)
            {
                return null;
            }

            var inningHalf = inning[parsed.Item2];

            if (typeof(TResult) == typeof(InningHalf))
            {
                return inningHalf as TResult;
            }

            var atBat = parsed.Item3.HasValue
                ? inningHalf[parsed.Item3.Value]
                : (returnLastByDefault
                    ? inningHalf.LastAtBat
                    : inningHalf.FirstAtBat) ?? inningHalf.PreviousAtBats.Last();

            if (typeof(TResult) == typeof(AtBat))
            {
                return atBat as TResult;
            }

            // A type prefix parsed from the abbreviation takes precedence over TResult. The final
            // "as" cast makes a mismatch between that type and TResult yield null rather than
            // throw.
            var abbrTypeInfo = (parsed.Item5 ?? typeof(TResult)).GetTypeInfo();

            if (parsed.Item4.HasValue)
            {
                return atBat.Events
                    .Where(e => abbrTypeInfo.IsAssignableFrom(e.GetType()))
                    .Skip(parsed.Item4.Value - 1)
                    .FirstOrDefault() as TResult;
            }

            if (returnLastByDefault)
            {
                return atBat.Events.Reverse().FirstOrDefault(e => abbrTypeInfo.IsAssignableFrom(e.GetType())) as TResult;
            }

            return atBat.Events.FirstOrDefault(e => abbrTypeInfo.IsAssignableFrom(e.GetType())) as TResult;
        }

        /// <summary>
        /// Splits on dots and drops empty segments. The first part goes to InningHalf.Parse for the
        /// inning index and half, the second is the at-bat number, and any parts after the third
        /// are ignored. In the third part, the letters before the first digit pick the event type
        /// and the digits after them give the event number. For example, a third part "PE2" gives
        /// IPitchEvent and 2, "P1" gives Pitch and 1, and an unknown prefix leaves the type null.
        /// </summary>
        public static Tuple<int, InningHalfKind, int?, int?, Type> ParseAbbreviation(string abbreviation)
        {
            var parts = abbreviation.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            var inningAbbreviation = InningHalf.Parse(parts[0]);

            Type abbrType = null;
            int? atBatSerialNumber = null;
            int? eventSerialNumber = null;

            if (parts.Length > 1)
            {
                atBatSerialNumber = int.Parse(parts[1]);

                if (parts.Length > 2)
                {
                    var prefixLength = parts[2].IndexOf(c => char.IsDigit(c));

                    switch (parts[2].Substring(0, prefixLength))
                    {
                        case "P":
                            abbrType = typeof(Pitch);
                            break;
                        case "E":
                            abbrType = typeof(IAtBatEvent);
                            break;
                        case "PE":
                        case "#":
                            abbrType = typeof(IPitchEvent);
                            break;
                    }

                    eventSerialNumber = int.Parse(parts[2].Substring(prefixLength));
                }
            }
            
            return Tuple.Create(inningAbbreviation.Item1, inningAbbreviation.Item2, atBatSerialNumber, eventSerialNumber, abbrType);
        }

        /// <summary>
        /// The at-bat counter is passed by ref and the player dictionary is shared, so numbering
        /// and position tracking continue from one inning into the next. Messages from all innings
        /// are returned together.
        /// </summary>
        public IReadOnlyList<string> ValidateAndFixIntegrity()
        {
            var messages = new List<string>();
            var atBatNumber = 0;
            var playerDataByPositions = new Dictionary<GamePlayer, int>();
            foreach (var inning in this.Innings)
            {
                messages.AddRange(inning.ValidateIntegrity(ref atBatNumber, playerDataByPositions));
            }

            return messages;
        }
    }
}
