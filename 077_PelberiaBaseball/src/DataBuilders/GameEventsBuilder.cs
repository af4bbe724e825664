/*
 * Turns a game's stored event records into the in-memory game model: at-bats, pitch events, lineup
 * changes, base running, fielder actions, advanced tags and video clips. BuildEvents sorts the
 * records and walks them once. For each record it finds or builds the at-bat, flushes pending
 * lineup-change records, builds the event, and then completes the previous pitch event's base
 * running, outs and ending runners from the current record. State shared across the walk is the
 * game's last at-bat and pitch event, an at-bat cache keyed by event id, and a front-consumed
 * queue of lineup-change records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.DataContracts.Assets;
using Pelberia.Baseball.DataContracts.Source;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;
using Pelberia.Baseball.Model.Practice;
using Source = Pelberia.Baseball.DataContracts.Source;
using PitchResult = Pelberia.Baseball.Model.Games.PitchResult;
using PitchResultModifier = Pelberia.Baseball.Model.Games.PitchResultModifier;
using PelberiaPitchResult = LanvaLix.Baseball.Consolidated.Source.PitchResult;
using PelberiaPitchResultModifier = LanvaLix.Baseball.Consolidated.Source.PitchResultModifier;
using FlagReason = Pelberia.Baseball.Model.Games.FlagReason;
using VideoCameraAngle = Pelberia.Baseball.Model.Games.VideoCameraAngle;
using PitchType = Pelberia.Baseball.Model.Games.PitchType;
using SwingType = Pelberia.Baseball.Model.Games.SwingType;
using PitchDelivery = Pelberia.Baseball.Model.Games.PitchDelivery;
using BatterLegKick = Pelberia.Baseball.Model.Games.BatterLegKick;
using ThrowAccuracy = Pelberia.Baseball.Model.Games.ThrowAccuracy;
using VideoVariant = Pelberia.Baseball.Model.Games.VideoVariant;
using TouchAttribute = LanvaLix.Baseball.Consolidated.Source.TouchAttribute;
using Position = LanvaLix.Baseball.Consolidated.Source.Position;
using PitchKind = LanvaLix.Baseball.Consolidated.Source.PitchKind;
using BatterInfo = Pelberia.Baseball.DataContracts.Source.BatterInfo;
using CatcherAction = Pelberia.Baseball.Model.Games.CatcherAction;
using CatcherInfo = Pelberia.Baseball.DataContracts.Source.CatcherInfo;
using Challenge = Pelberia.Baseball.Model.Games.Challenge;
using Contact = Pelberia.Baseball.DataContracts.Source.Contact;
using FieldPosition = Pelberia.Baseball.Model.Games.FieldPosition;
using FieldedExtraEffort = Pelberia.Baseball.DataContracts.Source.FieldedExtraEffort;
using FieldedMovement = Pelberia.Baseball.DataContracts.Source.FieldedMovement;
using Game = Pelberia.Baseball.Model.Games.Game;
using GamePlayer = Pelberia.Baseball.Model.Games.GamePlayer;
using LineupEntry = Pelberia.Baseball.DataContracts.Source.LineupEntry;
using Pitch = Pelberia.Baseball.Model.Games.Pitch;
using PitcherInfo = Pelberia.Baseball.DataContracts.Source.PitcherInfo;
using Player = Pelberia.Baseball.Model.Games.Player;
using RunnerAdvancedTags = Pelberia.Baseball.DataContracts.Source.RunnerAdvancedTags;
using RunnerConfiguration = Pelberia.Baseball.DataContracts.Source.RunnerConfiguration;
using RunnerLocation = LanvaLix.Baseball.Consolidated.Source.RunnerLocation;
using ChallengeResult = Pelberia.Baseball.Model.Games.ChallengeResult;
using VideoComponent = Pelberia.Baseball.DataContracts.Assets.VideoComponent;
using VideoTrack = Pelberia.Baseball.DataContracts.Source.VideoTrack;
using RunnerMovement = Pelberia.Baseball.DataContracts.Source.RunnerMovement;
using Runners = Pelberia.Baseball.DataContracts.Source.Runners;
using Touch = Pelberia.Baseball.DataContracts.Source.Touch;
using VideoAnalysisInfo = Pelberia.Baseball.Model.Games.VideoAnalysisInfo;
using VideoTrackSegment = Pelberia.Baseball.DataContracts.Source.VideoTrackSegment;

namespace Pelberia.Baseball.DataBuilders
{
    public abstract partial class GameEventsBuilder<TGame, TDbEvent> : GameBuilderBase
        where TGame : Game
        where TDbEvent : EventEntityBase
    {
        /// <summary>
        /// Tolerance for treating a stored coordinate as zero. A fielding or landing value whose
        /// magnitude is 0.001 or less counts as "not recorded" and is not converted.
        /// </summary>
        private const double FloatingPointPrecision = 0.001;

        /// <summary>
        /// An empty configuration meaning "no runners". It ends the previous event's runners when a
        /// new half inning starts, and it is the last fallback when neither the current nor the
        /// previous record gives an ending configuration.
        /// </summary>
        private RunnerConfiguration EmptyRunnerConfiguration { get; } = new RunnerConfiguration();

        protected readonly TGame _game;
        /// <summary>
        /// Every stored record for the game, in storage order. BuildGameEventsInternal sorts its
        /// own copy before walking it.
        /// </summary>
        protected readonly IReadOnlyList<TDbEvent> _rEvents;
        /// <summary>
        /// Queue of lineup-change substitution records, sorted by in-game event number.
        /// BuildLineupChanges takes from the front every record numbered before a given event and
        /// removes them, so each record is turned into a lineup change at most once.
        /// </summary>
        private readonly List<TDbEvent> _rSubstitutionEvents;

        private readonly bool _isBaseball;
        private readonly bool _includeTrackManFields;
        /// <summary>
        /// At-bats already built in this run, keyed by the event id of the record that created
        /// them. GetOrBuildAtBat checks this first so that later records with the same event id
        /// update the same at-bat.
        /// </summary>
        private readonly Dictionary<string, AtBat> _atBatsById = new Dictionary<string, AtBat>();
        /// <summary>
        /// True for DataSourceType.Pelberia and for any source that IsTeamDataSource accepts. Such
        /// sources keep their stored outs-before value instead of carrying forward the previous
        /// event's outs-after.
        /// </summary>
        private readonly bool _isPelberiaOrTeamDataSource;

        /// <summary>
        /// Called once at the start of BuildGameEventsInternal, before any event is built.
        /// Implementations decide how the line score is filled.
        /// </summary>
        protected abstract void TryToBuildLineScore();

        /// <summary>
        /// Records of the sport flag and the source kind, and builds the substitution queue. The
        /// queue holds only Substitution records whose action is a lineup change. They are ordered
        /// by event number, then inning, then top half before bottom.
        /// </summary>
        protected GameEventsBuilder(DataSourceType dataSource, TGame game, IReadOnlyList<TDbEvent> rEvents, bool includeTrackManFields = true)
            : base(dataSource)
        {
            CommonContract.RequiresArgumentNotNull(game != null, nameof(game));
            CommonContract.RequiresArgumentNotNull(rEvents != null, nameof(rEvents));
            this._game = game;
            this._rEvents = rEvents;
            this._isBaseball = game.IsBaseball();
            this._includeTrackManFields = includeTrackManFields;
            this._isPelberiaOrTeamDataSource = dataSource == DataSourceType.Pelberia || dataSource.IsTeamDataSource();
            // The event number is the primary key, so the queue follows game order. The inning and
            // half-inning keys only break ties between records with equal event numbers.
            this._rSubstitutionEvents = rEvents
                .Where(e => e.EventType == EventType.Substitution && e.ActionResult.IsLineupChange())
                .OrderBy(e => e.EventNumInGame)
                .ThenBy(e => e.Inning)
                .ThenBy(e => e.InningTop ? 0 : 1)
                .ToList();
        }

        /// <summary>
        /// Returns true, so a missing pitcher or batter is replaced by a fake shift from
        /// CreateFakeGamePlayerShift rather than failing the event.
        /// </summary>
        private bool AllowFakePlayers => true;
        private GameErrorSeverity ErrorSeverityOnParseEventFailure => GameErrorSeverity.Fatal;

        #region Static Methods

        /// <summary>
        /// Maps the source position enum one-to-one onto the model's field positions. Any value not
        /// listed, including a none or unset value, gives FieldPosition.Unknown.
        /// </summary>
        public static FieldPosition GetFieldPosition(Position position)
        {
            switch (position)
            {
                case Position.Pitcher:
                    return FieldPosition.Pitcher;
                case Position.Catcher:
                    return FieldPosition.Catcher;
                case Position.FirstBase:
                    return FieldPosition.FirstBaseman;
                case Position.SecondBase:
                    return FieldPosition.SecondBaseman;
                case Position.ThirdBase:
                    return FieldPosition.ThirdBaseman;
                case Position.ShortStop:
                    return FieldPosition.ShortStop;
                case Position.LeftField:
                    return FieldPosition.LeftFielder;
                case Position.CenterField:
                    return FieldPosition.CenterFielder;
                case Position.RightField:
                    return FieldPosition.RightFielder;
                case Position.DesignatedHitter:
                    return FieldPosition.DesignatedHitter;
                case Position.DesignatedPlayer:
                    return FieldPosition.DesignatedPlayer;
                case Position.Flex:
                    return FieldPosition.Flex;
                default:
                    return FieldPosition.Unknown;
            }
        }

        /// <summary>
        /// Resolves a lineup entry's position in three steps. A pinch runner, pinch hitter or
        /// pitcher-or-DH attribute wins outright. Otherwise the entry's Position is mapped. If that
        /// gives Unknown, the entry's PositionRef is converted using the sport flag. A null entry
        /// gives Unknown.
        /// </summary>
        public static FieldPosition GetFieldPosition(LineupEntry dbPlayer, bool isBaseball)
        {
            if (dbPlayer == null)
                return FieldPosition.Unknown;

            switch (dbPlayer.PositionAttribute)
            {
                case PositionAttribute.PinchRunner:
                    return FieldPosition.PinchRunner;
                case PositionAttribute.PinchHitter:
                    return FieldPosition.PinchHitter;
                case PositionAttribute.PitcherOrDh:
                    return FieldPosition.PitcherOrDesignatedHitter;
            }

            FieldPosition result = GetFieldPosition(dbPlayer.Position);
            return result == FieldPosition.Unknown ? dbPlayer.PositionRef.ToFieldPosition(isBaseball) : result;
        }

        private Player BuildPlayer(LineupEntry dbPlayer)
        {
            return BuildPlayer(dbPlayer, _isBaseball);
        }

        /// <summary>
        /// Builds a bare player from a lineup entry. Only the entity id, the sport (baseball or
        /// softball), the first and last name and the jersey number come from the entry. Both hands
        /// start as None, and the other biographical fields are left empty or zero.
        /// BuildLineupChange sets the hands afterwards for substitutes.
        /// </summary>
        public static Player BuildPlayer(LineupEntry dbPlayer, bool isBaseball)
        {
            if (dbPlayer == null)
                throw new ArgumentNullException(nameof(dbPlayer));

            EntityId id = dbPlayer.BuildEntityId();
            EntityId sport = isBaseball ? DbConstants.Sports.Baseball : DbConstants.Sports.Softball;

            string nameFirst = dbPlayer.NameFirst;
            string nameLast = dbPlayer.NameLast;
            Hand pitcherHand = Hand.None;
            Hand batterHand = Hand.None;

            DateTime? birthDate = null;
            int? heightInInches = 0;
            int? weightLbs = 0;
            string positions = null;
            string team = null;
            string bats = null;
            Country birthCountry = null;
            FieldPosition position = FieldPosition.Unknown;
            int? jerseyNumber = dbPlayer.JerseyNumber;

            return new Player(id, sport, nameFirst, nameLast, pitcherHand, batterHand, birthDate, heightInInches, weightLbs, positions, team, bats, birthCountry, position, jerseyNumber);
        }
	    
	    /// <summary>
	    /// Gets the team's game player for the entry's game-player reference, or adds one. The
	    /// player is built from the entry and the position is resolved with the sport flag.
	    /// </summary>
	    private GamePlayer BuildGamePlayer(GameTeam team, LineupEntry dbPlayer)
        {
            FieldPosition position = GetFieldPosition(dbPlayer, _isBaseball);
            return team.GetOrAddGamePlayer(dbPlayer.GamePlayerRef.BuildEntityId(), BuildPlayer(dbPlayer), dbPlayer.JerseyNumber, position);
        }

        /// <summary>
        /// Wraps BuildGamePlayer. On any exception the error is reported against the game and the
        /// out value is null, so callers must accept a null game player.
        /// </summary>
        private void TryToBuildGamePlayer(GameTeam team, LineupEntry dbPlayer, out GamePlayer result)
        {
            try
            {
                result = BuildGamePlayer(team, dbPlayer);
            }
            catch (Exception ex)
            {
                ReportError(team.Game, "Failed to build game player from event player.", ex, team, dbPlayer);
                result = null;
            }
        }

        /// <summary>
        /// Looks the player up on the team by the entry's Id first. A new game player is built only
        /// when none is found. Returns null for a null entry or when building fails.
        /// </summary>
        private GamePlayer FindOrCreateGamePlayer(GameTeam team, LineupEntry dbPlayer)
        {
            if (dbPlayer == null)
                return null;

            GamePlayer result = team.FindGamePlayerById(dbPlayer.Id);
            if (result == null)
                TryToBuildGamePlayer(team, dbPlayer, out result);

            return result;
        }

        /// <summary>
        /// Finds the shift in the team's latest lineup whose player id matches the entry's Id, or
        /// whose game player id matches the entry's game-player reference. When matchByBatOrder is
        /// set and nothing matched, the lineup slot at the entry's batting order is taken. If that
        /// is still empty, a new shift is made that is not part of the lineup, with the entry's
        /// batting order and resolved position. Null comes back only for a null entry.
        /// </summary>
        private IGamePlayerShift FindGamePlayerShift(GameTeam team, LineupEntry dbPlayer, bool matchByBatOrder = false)
        {
            if (dbPlayer == null)
                return null;

            var result = team.LastLineup.FirstOrDefault(sh => sh.Player.Id == dbPlayer.Id || sh.GamePlayer.Id == dbPlayer.GamePlayerRef?.Id);
            if (result == null && matchByBatOrder)
                result = team.LastLineup[dbPlayer.BattingOrder];

            return result ?? new GamePlayerShift(dbPlayer.BattingOrder, FindOrCreateGamePlayer(team, dbPlayer), GetFieldPosition(dbPlayer, _isBaseball));
        }

        /// <summary>
        /// Resolves the pitcher in order: the defense lineup's pitcher record, matched by bat order
        /// too for DataSourceType.Pelberia; then the first pitcher shift in the defense's latest
        /// lineup; then a fake pitcher shift. An event with no pitcher record throws before any
        /// lookup.
        /// </summary>
        private IGamePlayerShift FindPitcherShift(AtBat ab, TDbEvent dbEvent)
        {
            if (dbEvent?.Defense?.Lineup?.Pitcher == null)
                throw new Exception($"{dbEvent.GetDebugData()} has no pitcher.");

            IGamePlayerShift result = FindGamePlayerShift(ab.InningHalf.DefenseTeam, dbEvent.Defense.Lineup.Pitcher, DataSource == DataSourceType.Pelberia);
            if (result == null)
                result = ab.InningHalf.DefenseTeam.LastLineup[FieldPosition.Pitcher].FirstOrDefault();

            if (result != null)
                return result;

            if (AllowFakePlayers)
            {
                return CreateFakeGamePlayerShift(ab.InningHalf.DefenseTeam, FieldPosition.Pitcher);
            }

            throw new ArgumentException($"{dbEvent.GetDebugData()} has no pitcher.", nameof(dbEvent));
        }

        /// <summary>
        /// For Pelberia, a batter who is not found is inferred. The batter of the at-bat's last
        /// pitch comes first; failing that, the batter after the previous at-bat of this kind, or
        /// the first batter with a positive bat order. When the found batter repeats the previous
        /// at-bat's batter after an earlier substitution, the next batter in the lineup is used.
        /// </summary>
        private IGamePlayerShift FindBatterShift(AtBat ab, TDbEvent dbEvent)
        {
            // FindGamePlayerShift returns null only when the event names no batter. Only in that
            // case does the inference described above run.
            var result = FindGamePlayerShift(ab.InningHalf.OffenseTeam, dbEvent.Batter);
            if (result == null)
            {
                if (DataSource == DataSourceType.Pelberia)
                {
                    // The last pitch's batter is re-read from the at-bat's ending offense lineup
                    // by bat order. This way a substitute who took that slot since the last pitch
                    // is returned instead of the replaced player.
                    result = ab.LastPitchEvent?.BatterShift;
                    if (result != null)
                        result = ab.EndOffenseLineup[result.BatOrder];

                    if (result == null)
                    {
                        IPitchEvent prevPitchEventOfSameAtBatType = ab.PreviousPitchEventOfSameInningHalfKind;
                        result = prevPitchEventOfSameAtBatType != null
                            ? ab.EndOffenseLineup.GetNextBatter(prevPitchEventOfSameAtBatType.BatterShift.BatOrder)
                            : ab.EndOffenseLineup.FirstOrDefault(sh => sh.BatOrder > 0);
                    }
                }

                if (result == null)
                {
                    if (AllowFakePlayers)
                    {
                        result = CreateFakeGamePlayerShift(ab.InningHalf.OffenseTeam, FieldPosition.Unknown);
                    }
                    else
                    {
                        throw new Exception($"{dbEvent.GetDebugData()} has no batter.");
                    }
                }
            }
            else if (DataSource == DataSourceType.Pelberia
                && object.Equals(result.Player, ab.PreviousAtBatInInningHalf?.BatterShift.Player)
                && _rSubstitutionEvents.Any(e => e.EventNumInGame < ab.EventNum))
            {
                // When the found batter is the same player who batted in the previous at-bat of
                // this half inning, and a lineup change happened earlier in the game, the next
                // batter after that bat order is used instead.
                result = ab.EndOffenseLineup.GetNextBatter(result.BatOrder);
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Builds runners on base and reports any failure without rethrowing, leaving the
        /// collection as far as it was filled.
        /// </summary>
        private void TryToBuildRunnersOnBase(RunnersOnBasesCollection runners, RunnerConfiguration dbRunners)
        {
            try
            {
                BuildRunnersOnBase(runners, dbRunners);
            }
            catch (Exception ex)
            {
                ReportError("Failed to build runners on base.", ex, runners, dbRunners);
            }
        }

        /// <summary>
        /// Sets bases 1 to 3 from the configuration's three runner records. An empty base gets
        /// null, because FindGamePlayerShift returns null for a null entry. A null configuration
        /// leaves the collection unchanged.
        /// </summary>
        private void BuildRunnersOnBase(RunnersOnBasesCollection runners, RunnerConfiguration dbRunners)
        {
            if (dbRunners == null)
                return;

            runners[1] = FindGamePlayerShift(runners.GameTeam, dbRunners.RunnerOn1b);
            runners[2] = FindGamePlayerShift(runners.GameTeam, dbRunners.RunnerOn2b);
            runners[3] = FindGamePlayerShift(runners.GameTeam, dbRunners.RunnerOn3b);
        }

        /// <summary>
        /// Maps a runner location to a base index where Batting and Home are both 0, First to Third
        /// are 1 to 3, and anything else is null. The shared 0 means a run from third ending at
        /// Home closes at base 0.
        /// </summary>
        private static int? GetRunnerBaseIndex(RunnerLocation value)
        {
            switch (value)
            {
                case RunnerLocation.Batting: return 0;
                case RunnerLocation.First: return 1;
                case RunnerLocation.Second: return 2;
                case RunnerLocation.Third: return 3;
                case RunnerLocation.Home: return 0;
            }
            return null;
        }

        /// <summary>
        /// Returns the start and end base of a runner movement. A start that maps to null throws.
        /// An end of Batting, or an end that maps to null, is inferred. A pickoff keeps the runner
        /// on the start base. Otherwise the runner moves up one base, and third wraps to 0. For
        /// example, a start of Second with an end of Batting gives (2, 3), and a start of Third
        /// gives (3, 0).
        /// </summary>
        public static Tuple<int, int> GetRunBases(RunnerMovement dbRun, bool isPickOff)
        {
            int? baseIndexStart = GetRunnerBaseIndex(dbRun.LocationStart);
            if (baseIndexStart == null)
                throw new Exception($"{dbRun.GetType().Name}.{nameof(dbRun.LocationStart)} is {dbRun.LocationStart}.");

            int? baseIndexEnd = null;
            if (dbRun.LocationEnd != RunnerLocation.Batting)
                baseIndexEnd = GetRunnerBaseIndex(dbRun.LocationEnd);

            if (baseIndexEnd == null)
            {
                if (isPickOff)
                    baseIndexEnd = baseIndexStart;
                else
                    baseIndexEnd = baseIndexStart == 3 ? 0 : (baseIndexStart + 1);
            }

            return Tuple.Create(baseIndexStart.Value, baseIndexEnd.Value);
        }

        /// <summary>
        /// Adds one base running to the pitch event unless GetBaseRunningResult gives None. The
        /// runner is matched in the offense lineup. The bases use the pickoff rule when the result
        /// is PickOff. Lead distances and top speed are copied from the stored movement.
        /// </summary>
        private void BuildBaseRunning(IPitchEvent pitchEvent, RunnerMovement dbRun, Func<LineupEntry, bool> findRunnerOnEndBaseCallback)
        {
            BaseRunningType baseRunningResult = GetBaseRunningResult(pitchEvent, dbRun, findRunnerOnEndBaseCallback);
            if (baseRunningResult == BaseRunningType.None)
                return;

            IGamePlayerShift playerShift = FindGamePlayerShift(pitchEvent.AtBat.InningHalf.OffenseTeam, dbRun.Player);
            Tuple<int, int> bases = GetRunBases(dbRun, baseRunningResult == BaseRunningType.PickOff);
            var baseRunning = pitchEvent.AddBaseRunning(playerShift, bases.Item1, bases.Item2, baseRunningResult);
            baseRunning.LeadDistanceFeetPrimary = dbRun.LeadDistanceFeetPrimary;
            baseRunning.LeadDistanceFeetSecondary = dbRun.LeadDistanceFeetSecondary;
            baseRunning.MaxSpeedMph = dbRun.MaxSpeedMph;
        }

        /// <summary>
        /// Isolates a failure to one runner movement: the error names both event numbers and the
        /// other movements of the event are still built.
        /// </summary>
        private void TryToBuildBaseRunning(IPitchEvent pitchEvent, RunnerMovement dbRun, Func<LineupEntry, bool> findRunnerOnEndBaseCallback)
        {
            try
            {
                BuildBaseRunning(pitchEvent, dbRun, findRunnerOnEndBaseCallback);
            }
            catch (Exception ex)
            {
                ReportError($"Failed to build run (Event Num = {dbRun.EventNumInGame}) in {pitchEvent} (Event Num = {pitchEvent.EventNum}).", ex, pitchEvent, dbRun);
            }
        }

        /// <summary>
        /// Wraps BuildBaseRunnings so a failure is reported and the walk over records continues
        /// with the next event.
        /// </summary>
        private void TryToBuildBaseRunnings(IPitchEvent pitchEvent, Runners dbRuns, RunnerConfiguration endRunnersOnBase)
        {
            try
            {
                BuildBaseRunnings(pitchEvent, dbRuns, endRunnersOnBase);
            }
            catch (Exception ex)
            {
                ReportError($"Failed to build base running for {pitchEvent} Event Num = {pitchEvent.EventNum}.", ex, pitchEvent, dbRuns);
            }
        }

        /// <summary>
        /// Returns true to build, false to delete the stored event for this source, and null to
        /// skip it while keeping it.
        /// </summary>
        /// <summary>
        /// Builds one base running per stored runner movement; a runner found on a base of the
        /// ending configuration has reached it.
        /// </summary>
        private void BuildBaseRunnings(IPitchEvent pitchEvent, Runners dbRuns, RunnerConfiguration endRunnersOnBase)
        {
            // An event with no runner data or no movements gets no base runnings.
            if (dbRuns?.AllMovements == null)
                return;

            foreach (RunnerMovement dbRun in dbRuns.AllMovements)
            {
                // The callback lets GetBaseRunningResult ask whether a runner appears on a base in
                // the ending configuration chosen by the caller. That configuration comes from the
                // next record, not from this event's own stored end.
                TryToBuildBaseRunning(pitchEvent, dbRun, runner => endRunnersOnBase.HasRunnerOnBase(runner));
            }
        }

        /// <summary>
        /// Builds an event that has a pitcher and a batter: the shifts are found first, then the
        /// event is created and filled, and its count, fielders and runner tags are read.
        /// </summary>
        private TEvent BuildPitchEvent<TEvent>(AtBat ab, TDbEvent dbEvent, Func<IGamePlayerShift, IGamePlayerShift, TEvent> createCallback) where TEvent : IPitchEvent
        {
            // The pitcher is resolved before the batter, and both before the event is added.
            // FindBatterShift reads the at-bat's last pitch event and previous pitch events, which
            // must not yet include the new event.
            IGamePlayerShift pitcherShift = FindPitcherShift(ab, dbEvent);
            IGamePlayerShift batterShift = FindBatterShift(ab, dbEvent);

            var result = BuildEvent(ab, dbEvent, () => createCallback(pitcherShift, batterShift));
            // The count is set before fielders and runner tags. BuildFielder reads the at-bat
            // result, which UpdateAtBat has already set inside BuildEvent.
            BuildAtBatCount(result, dbEvent);
            TryToBuildFielders(result, dbEvent.Touches);
            TryToBuildAdvancedTags(result.AdvancedRunnerTags, dbEvent.Runners?.AdvancedTags);
            return result;
        }

        /// <summary>
        /// Decides per record: true to build it, false to delete its stored event, and null to skip
        /// it while keeping it. All records of the listed types are built. Replays are built only
        /// when Replay.IsSeparateEvent is set.
        /// </summary>
        private bool? IsGameEventToProcess(TDbEvent dbEvent)
        {
            switch (dbEvent.EventType)
            {
                case EventType.Pitch:
                case EventType.Pickoff:
                case EventType.Balk:
                case EventType.Other:
                case EventType.InterruptionOfPlay:
                case EventType.Challenge:
                case EventType.AutomaticIntentionalWalk:
                case EventType.RunnerLeftEarly:
                case EventType.Annotation:
                    return true;
                case EventType.Replay:
                    return Replay.IsSeparateEvent;
                case EventType.Substitution:
                    // A LeadRunner substitution is built only for DataSourceType.Pelberia. For
                    // other sources it falls through to the source rule below, like any unlisted
                    // type.
                    if (dbEvent.ActionResult == ActionType.LeadRunner)
                    {
                        if (DataSource == DataSourceType.Pelberia)
                            return true;
                    }
                    else if (dbEvent.ActionResult.IsLineupChange())
                    {
                        // Lineup-change substitutions are not events of their own. The walk skips
                        // them, and BuildLineupChanges handles them from the substitution queue.
                        return null;
                    }

                    break;
            }

            // Records not handled above are kept but skipped for the Schedule, Teams and Pelberia
            // sources. For the Mlb and Team sources they are deleted. Any other source throws,
            // which BuildEvents reports as a failed build.
            switch (DataSource)
            {
                case DataSourceType.Schedule:
                case DataSourceType.Teams:
                case DataSourceType.Pelberia:
                    return null;
                case DataSourceType.Mlb:
                case DataSourceType.Team:
                    return false;
                default:
                    throw new NotSupportedException<DataSourceType>(DataSource);
            }
        }

        /// <summary>
        /// Entry point. Returns true when a substitution record without an event id had to borrow
        /// one from a following record, and false otherwise. Any uncaught exception is reported
        /// against the game and also returns false.
        /// </summary>
        public bool BuildEvents()
        {
            try
            {
                return BuildGameEventsInternal();
            }
            catch (Exception ex)
            {
                ReportError("Failed to build game events.", ex, _game, _rEvents);
                return false;
            }
        }

        /// <summary>
        /// Performs the whole walk. Each pitch event's base running and ending runners are
        /// completed only when the next pitch event is reached, because they depend on that
        /// record's starting runners. The loop is followed by a final step for the last pitch
        /// event, a flush of the remaining lineup changes, a strikeout correction and the publish
        /// flag.
        /// </summary>
        private bool BuildGameEventsInternal()
        {
            IPitchEvent lastPitchEvent;
            // Runs before any event so that implementations see the game before at-bats are added.
            TryToBuildLineScore();

            // Events are sorted by inning, then top half before bottom. For the Pelberia source
            // the in-game event number comes before the plate appearance number, and for other
            // sources it comes after. A Pelberia stream therefore follows event order even when
            // plate appearance numbers are out of step, while other sources group each plate
            // appearance together first.
            var orderBy = _rEvents.OrderBy(e => e.Inning).ThenBy(e => e.InningTop ? 0 : 1);

            if (DataSource == DataSourceType.Pelberia)
                orderBy = orderBy.ThenBy(e => e.EventNumInGame);
            orderBy = orderBy.ThenBy(e => e.InningHalfPlateAppearanceNumber);
            if (DataSource != DataSourceType.Pelberia)
                orderBy = orderBy.ThenBy(e => e.EventNumInGame);
            orderBy = orderBy.ThenBy(e => e.IndexInPlateAppearance);
            TDbEvent[] permittedEvents = orderBy.ToArray();

            // Set once any substitution record borrows an event id. This is the method's return
            // value.
            bool isWarning = false;

            AtBat atBat;

            // The last record that produced a pitch event. Its runner data completes that pitch
            // event when the next pitch event is built.
            TDbEvent previousEvent = null;
            // Lineup-change substitution records skipped since the last built pitch event.
            // GetMidAtBatRunners reads them. The list is cleared whenever a record is deleted,
            // ignored or built.
            List<TDbEvent> unknownEvents = new List<TDbEvent>();

            bool hasImplicitPickOffAttempts = HasImplicitPickOffAttempts(_game);

            for (int i = 0; i < permittedEvents.Length; i++)
            {
                TDbEvent dbEvent = permittedEvents[i];

                // A substitution record without an event id borrows the first non-blank id among
                // up to 10 following records. For example, with index 5 of 8 records, only indexes
                // 6 and 7 are tried. If every tried id is blank, the record keeps the last one
                // tried.
                if (dbEvent.EventType == EventType.Substitution && dbEvent.EventId == null)
                {
                    for (int j = 1; i < permittedEvents.Length - j && j <= 10; j++)
                    {
                        dbEvent.EventId = permittedEvents[i + j].EventId;
                        if (!string.IsNullOrWhiteSpace(dbEvent.EventId))
                        {
                            isWarning = true;
                            break;
                        }
                    }
                }

                // Skipped lineup changes are remembered for GetMidAtBatRunners, while other
                // skipped types are ignored. Deleting a record resets the remembered
                // substitutions.
                bool? shouldProcess = IsGameEventToProcess(dbEvent);
                if (shouldProcess == null)
                {
                    if (dbEvent.EventType == EventType.Substitution)
                        unknownEvents.Add(dbEvent);
                    continue;
                }

                if (shouldProcess == false)
                {
                    _game.DatabaseEventsToDelete.Add(dbEvent.ToDatabaseIdEvent(dbEvent.GetDatabaseEventType()));
                    unknownEvents.Clear();
                    continue;
                }

                // A substitution with plate appearance number 0 takes the first positive number
                // among the records after it. If there is none, FirstOrDefault leaves it at 0.
                if (dbEvent.EventType == EventType.Substitution && dbEvent.InningHalfPlateAppearanceNumber == 0)
                {
                    dbEvent.InningHalfPlateAppearanceNumber = permittedEvents.Skip(i + 1)
                        .Select(e => e.InningHalfPlateAppearanceNumber)
                        .FirstOrDefault(v => v > 0);
                }

                // Both values are read before this record is built, so lastPitchEvent is the
                // previous pitch event that this iteration completes.
                atBat = _game.LastAtBat;
                lastPitchEvent = _game.LastPitchEvent;

                // For the Pelberia source, a LeadRunner lineup change is built as a balk (see
                // BuildEvent). Its at-bat comes from the next event in the same half inning that
                // is not a lineup change, because the change itself carries no at-bat identity.
                // GetOrBuildAtBat rejects lineup changes.
                bool isAdvancedRunnerTagsActionEvent = DataSource == DataSourceType.Pelberia && dbEvent.EventType == EventType.Substitution && dbEvent.ActionResult == ActionType.LeadRunner;
                // Only a LeadRunner event that is not yet covered by the current at-bat looks
                // ahead. That means no at-bat exists yet, or its event number is beyond the
                // at-bat's. The search stays inside the same half inning and skips substitutions.
                // If nothing is found, the game's last at-bat is used.
                if (isAdvancedRunnerTagsActionEvent && (atBat == null || dbEvent.EventNumInGame > atBat.EventNum))
                {
                    TDbEvent nextAtBatEvent = permittedEvents.Skip(i + 1)
                        .TakeWhile(e => e.Inning == dbEvent.Inning && e.InningTop == dbEvent.InningTop)
                        .FirstOrDefault(e => e.EventType != EventType.Substitution);
                    if (nextAtBatEvent != null)
                        TryToGetOrBuildAtBat(nextAtBatEvent, ref atBat);
                }
                else if (!(atBat != null && atBat.InningHalf.Inning.DisplayIndex == dbEvent.Inning
                                          && atBat.InningHalf.IsTop == dbEvent.InningTop
                                          && (dbEvent.EventType == EventType.Substitution || (atBat.EventNum == dbEvent.LegacyEntityEventNumInGame && atBat.DisplayIndex == dbEvent.InningHalfPlateAppearanceNumber))))
                {
                    // The current at-bat is reused when it is in the same inning and half and
                    // either the record is a substitution or both its legacy event number and
                    // plate appearance number match. In any other case the at-bat is looked up or
                    // built. If that fails, atBat keeps its earlier value.
                    TryToGetOrBuildAtBat(dbEvent, ref atBat);
                }

                // A pickoff attempt directly followed by a pickoff or pickoff error at the same
                // base is not built on its own. Its id is attached to the at-bat when the
                // following pickoff is built.
                if (hasImplicitPickOffAttempts && i < permittedEvents.Length - 1)
                {
                    TDbEvent nextEvent = permittedEvents[i + 1];
                    if (GameEventsBuilder<TGame, TDbEvent>.IsImplicitPickOffAttempt(dbEvent, nextEvent))
                    {
                        unknownEvents.Clear();
                        continue;
                    }
                }

                // Lineup changes numbered before this record are built first, so they land in the
                // at-bat ahead of this event.
                TryToBuildLineupChanges(dbEvent.EventNumInGame);

                IAtBatEvent gameEvent;
                TryToBuildEvent(atBat, dbEvent, out gameEvent);

                // Video analysis is attached only to events derived from PitchEventBase. A null
                // event fails this cast and is skipped.
                var eventBase = gameEvent as PitchEventBase;
                if (eventBase != null)
                {
                    TryToBuildVideoAnalysis(eventBase, dbEvent);
                }

                // A null event comes from an annotation, a failed build, or a catcher pickoff
                // folded into the previous pitch. previousEvent is left unchanged, so the next
                // pitch event still completes the earlier one.
                if (gameEvent == null)
                {
                    unknownEvents.Clear();
                    continue;
                }

                var pitchEvent = gameEvent as IPitchEvent;
                if (pitchEvent != null)
                {
                    // The skipped pickoff attempt's id is kept on the at-bat as a PickOffAttempt
                    // event, so it is not lost from the at-bat's stored events.
                    if (hasImplicitPickOffAttempts && i > 0)
                    {
                        TDbEvent prevEvent = permittedEvents[i - 1];
                        if (prevEvent != null && GameEventsBuilder<TGame, TDbEvent>.IsImplicitPickOffAttempt(prevEvent, dbEvent))
                        {
                            gameEvent.AtBat.DatabaseEventIds.Add(prevEvent.ToDatabaseIdEvent(DatabaseEventType.PickOffAttempt));
                        }
                    }

                    // The stored outs counts and score are set first. For the same half inning the outs
                    // may be replaced later from the previous event's outs-after.
                    pitchEvent.OutsCountBefore = dbEvent.PrevOuts;
                    pitchEvent.OutsCountAfter = dbEvent.Outs;
                    pitchEvent.ScoreBefore.Set(dbEvent.AwayTeamScore, dbEvent.HomeTeamScore);

                    if (lastPitchEvent != null)
                    {
                        // Pitch events are numbered consecutively from the previous one. The first
                        // pitch event of the game keeps whatever number it was created with.
                        pitchEvent.PitchEventNumberInGame = lastPitchEvent.PitchEventNumberInGame + 1;

                        RunnerConfiguration endRunnerConfiguration;
                        // Picks the configuration the previous pitch event ended in. Across half
                        // innings it is the previous record's stored end when the game's aggregate
                        // root type is GameEventStreamForPelberiaTagging, and empty otherwise.
                        // Across at-bats it is the current record's previous-event runners. Within
                        // an at-bat it is the current record's start, adjusted for skipped
                        // substitutions under that root type.
                        if (!object.ReferenceEquals(lastPitchEvent.AtBat.InningHalf, gameEvent.AtBat.InningHalf))
                        {
                            // The first event in new inning!
                            endRunnerConfiguration = _game.AggregateRootType == AggregateRootType.GameEventStreamForPelberiaTagging
                                ? previousEvent?.Runners?.RunnerConfigurationEnd
                                : EmptyRunnerConfiguration;
                        }
                        else if (!object.ReferenceEquals(lastPitchEvent.AtBat, gameEvent.AtBat))
                        {
                            // The first event in new at bat!
                            endRunnerConfiguration = dbEvent.Runners?.PrevEventRunners;
                        }
                        else
                        {
                            //Runner state BEFORE "inserted" substitutes/lineup changes!
                            endRunnerConfiguration = _game.AggregateRootType == AggregateRootType.GameEventStreamForPelberiaTagging
                                ? GetMidAtBatRunners(previousEvent?.Runners?.RunnerConfigurationEnd, unknownEvents, dbEvent.Runners?.RunnerConfigurationStart)
                                : dbEvent.Runners?.RunnerConfigurationStart;
                        }

                        // Fallback chain for the previous event's base runnings: the chosen
                        // configuration, then the previous record's stored end, then empty.
                        TryToBuildBaseRunnings(lastPitchEvent, previousEvent.Runners, endRunnerConfiguration ?? previousEvent.Runners?.RunnerConfigurationEnd ?? EmptyRunnerConfiguration);

                        // A Pelberia balk takes its base running from its own calculation rather
                        // than from the stored runners.
                        if (DataSource == DataSourceType.Pelberia && lastPitchEvent is Balk lastBalk)
                        {
                            lastBalk.CalculateBaseRunnings();
                        }

                        // When a new at-bat starts after a pitch, the previous batter's own base
                        // running is built from the base the batter occupies in the chosen ending
                        // configuration.
                        if (!object.ReferenceEquals(lastPitchEvent.AtBat, gameEvent.AtBat))
                        {
                            var lastPitch = lastPitchEvent as Pitch;
                            if (lastPitch != null)
                            {
                                int runnerOnBaseIndex = endRunnerConfiguration.FindRunnerOnBase(previousEvent.Batter, true);
                                TryToBuildBatterBaseRunning(lastPitch, runnerOnBaseIndex);
                            }
                        }

                        // For Pelberia pickoff events the previous pitch event's outs-after is
                        // worked out again as its outs-before plus the number of base runnings
                        // that ended in an out. For example, 1 out before with 1 runner out gives
                        // 2.
                        if (DataSource == DataSourceType.Pelberia
                            && lastPitchEvent != null
                            && pitchEvent.AtBatEventType.IsPickOffEvent())
                        {
                            int outsCountAfter = lastPitchEvent.OutsCountBefore + lastPitchEvent.BaseRunnings.Count(r => r.IsOut);
                            lastPitchEvent.OutsCountAfter = outsCountAfter;
                        }

                        // Within the same half inning the outs carry forward. A LeadRunner event
                        // that starts a new at-bat uses the stored post-event outs instead.
                        // Pelberia and team sources keep their stored outs-before.
                        if (gameEvent.AtBat.InningHalf == lastPitchEvent.AtBat.InningHalf)
                        {
                            // Example: a LeadRunner event that opens a new at-bat after an event
                            // ending with 2 outs takes its stored outs, not the 2 carried forward.
                            if (isAdvancedRunnerTagsActionEvent && !object.ReferenceEquals(lastPitchEvent.AtBat, gameEvent.AtBat))
                            {
                                pitchEvent.OutsCountBefore = dbEvent.Outs;
                            }
                            else if (!_isPelberiaOrTeamDataSource)
                            {
                                pitchEvent.OutsCountBefore = lastPitchEvent.OutsCountAfter;
                            }
                        }

                        // A Pelberia balk works out the previous event's ending runners instead of
                        // trusting the stored configuration.
                        if (DataSource == DataSourceType.Pelberia && pitchEvent is Balk)
                        {
                            lastPitchEvent.CalculateEndPlayersOnBase();
                        }
                        else if (endRunnerConfiguration != null)
                        {
                            // Otherwise the previous event's ending runners come from the chosen
                            // configuration when there is one, and are calculated from the event
                            // itself when there is not.
                            TryToBuildRunnersOnBase(lastPitchEvent.EndRunnersOnBase, endRunnerConfiguration);
                        }
                        else
                        {
                            lastPitchEvent.CalculateEndPlayersOnBase();
                        }
                    }

                    // The start runners come from the stored start configuration. Without one,
                    // they are copied from the previous event's end, but only inside the same half
                    // inning, so a new half inning with no data starts empty.
                    if (dbEvent.Runners?.RunnerConfigurationStart != null)
                    {
                        //Runner state AFTER "inserted" substitutes/lineup changes!
                        TryToBuildRunnersOnBase(pitchEvent.StartRunnersOnBase, dbEvent.Runners.RunnerConfigurationStart);
                    }
                    else if (pitchEvent.AtBat.InningHalf == lastPitchEvent?.AtBat.InningHalf)
                    {
                        lastPitchEvent.EndRunnersOnBase.CopyTo(pitchEvent.StartRunnersOnBase, true);
                    }

                    // A balk with the bases empty is scored as an extra ball in the count after.
                    // For example, a 1-1 count becomes 2-1.
                    if (pitchEvent is Balk && pitchEvent.StartRunnersOnBase.IsEmpty)
                    {
                        pitchEvent.CountAfter.Balls++;
                    }

                    // A Pelberia OtherEvent with no change in outs is counted as one out.
                    if (DataSource == DataSourceType.Pelberia && pitchEvent.AtBatEventType == AtBatEventType.Other && pitchEvent.OutsCountBefore == pitchEvent.OutsCountAfter)
                    {
                        pitchEvent.OutsCountAfter++;
                    }

                    unknownEvents.Clear();
                    // previousEvent advances only on pitch events, so its runner data always
                    // belongs to lastPitchEvent at the next iteration.
                    previousEvent = dbEvent;
                }
            }

            // The final pitch event has no following record, so its base runnings and ending
            // runners come from its own stored ending configuration.
            lastPitchEvent = _game.LastPitchEvent;
            if (lastPitchEvent != null && previousEvent != null)
            {
                TryToBuildBaseRunnings(lastPitchEvent, previousEvent.Runners, previousEvent.Runners?.RunnerConfigurationEnd);

                TryToBuildRunnersOnBase(lastPitchEvent.EndRunnersOnBase, previousEvent.Runners?.RunnerConfigurationEnd);
            }

            //Handles substitutes/lineup changes of the last at-bat.
            TryToBuildLineupChanges(int.MaxValue);

            // Corrects strikeouts where the batter reached base. When the at-bat's last pitch
            // event has a base running by the batter whose result is a strikeout-safe kind, the
            // at-bat's secondary result is mapped from it.
            foreach (AtBat ab in _game.AtBats)
            {
                if (ab.Result != AtBatResult.Strikeout)
                    continue;

                var baseRunning = ab.LastPitchEvent?.BaseRunnings.FirstOrDefault(br => br.PlayerShift.GamePlayer == ab.LastPitchEvent?.BatterShift.GamePlayer && br.Result.IsStrikeoutSafe());
                if (baseRunning != null)
                {
                    ab.Result2 = baseRunning.Result.MapToAtBatResult2();
                }
            }

            // A game from DataSourceType.Mlb is published only when it has at-bats and none is
            // marked internal. Every other source is always published.
            switch (DataSource)
            {
                case DataSourceType.Mlb:
                    _game.IsPublished = _game.AtBats.Any() && _game.AtBats.All(ab => !ab.Internal);
                    break;
                case DataSourceType.Pelberia:
                case DataSourceType.Team:
                default:
                    _game.IsPublished = true;
                    break;
            }
            // The returned value says only whether substitution event ids were borrowed. Build
            // errors are recorded on the game, not returned.
            return isWarning;
        }

        /// <summary>
        /// Chooses the runners to treat as the previous event's end when lineup changes were
        /// skipped inside an at-bat. If any substituted-out player still stands on a base in the
        /// previous end configuration, that configuration is returned, so the run is closed with
        /// the runner who was on base. Otherwise, or with no substitutions or no previous
        /// configuration, the next event's start is returned.
        /// </summary>
        private static RunnerConfiguration GetMidAtBatRunners(
            RunnerConfiguration prevEndRunners,
            List<TDbEvent> prevDbSubstitutions,
            RunnerConfiguration nextEventRunnerConfigurationStart)
        {
            if (prevDbSubstitutions.IsEmpty() || prevEndRunners == null)
                return nextEventRunnerConfigurationStart;

            var substitutedPlayers = prevDbSubstitutions
                .Where(s => s.ActionSubstitutedPlayer != null).Select(s => s.ActionSubstitutedPlayer)
                .ToArray();

            if (substitutedPlayers.IsEmpty())
                return nextEventRunnerConfigurationStart;

            // FindRunnerOnBase returns 0 when the player is not on any base, so any nonzero value
            // means the substituted player is a runner.
            bool prevEndRunnersContainsSubstitutedPlayer = substitutedPlayers.Any(substitutedPlayer => prevEndRunners.FindRunnerOnBase(substitutedPlayer, false) != 0);
            if (prevEndRunnersContainsSubstitutedPlayer)
            {
                return prevEndRunners;
            }

            return nextEventRunnerConfigurationStart;
        }

        private void TryToBuildVideoAnalysis(IAtBatEvent eventBase, TDbEvent dbEvent)
        {
            try
            {
                eventBase.VideoAnalysis = BuildVideoAnalysis(dbEvent);
            }
            catch (Exception ex)
            {
                ReportError("Failed to build video analysis info from " + dbEvent.GetDebugData() + ".", ex, eventBase, dbEvent);
            }
        }

        /// <summary>
        /// Copies the video-analysis confidences from the record, together with the record's event
        /// number. Returns null when the record has none.
        /// </summary>
        private static VideoAnalysisInfo BuildVideoAnalysis(TDbEvent dbEvent)
        {
            if (dbEvent.VideoAnalysis == null)
                return null;

            return new VideoAnalysisInfo(
                dbEvent.VideoAnalysis.ModelVersion,
                dbEvent.VideoAnalysis.VideoAnalysisEventId,
                dbEvent.EventNumInGame,
                dbEvent.VideoAnalysis.IsWarmup,
                dbEvent.VideoAnalysis.EventConfidence,
                dbEvent.VideoAnalysis.EventTypeConfidence,
                dbEvent.VideoAnalysis.PitcherSideConfidence,
                dbEvent.VideoAnalysis.BatterSideConfidence,
                dbEvent.VideoAnalysis.PitchDeliveryConfidence,
                dbEvent.VideoAnalysis.ArmAngleConfidence
            );
        }

        /// <summary>
        /// Builds the event and stamps it with the record's UTC time. On failure the error is
        /// reported and null comes back, which the caller treats like an event that was never
        /// built.
        /// </summary>
        private void TryToBuildEvent(AtBat ab, TDbEvent dbEvent, out IAtBatEvent result)
        {
            try
            {
                result = BuildEvent(ab, dbEvent);
                if (result != null)
                {
                    result.Utc = dbEvent.Utc;
                }
            }
            catch (Exception ex)
            {
                result = null;
                ReportError("Failed to build event " + dbEvent.GetDebugData() + ".", ex, ab, dbEvent);
            }
        }

        /// <summary>
        /// Dispatches on the record's event type. Automatic intentional walks, balks,
        /// runner-left-early events and pickoffs go through BuildPitchEvent, so they resolve a
        /// pitcher and batter. Replays, challenges, interruptions and Other events do not.
        /// </summary>
        private IAtBatEvent BuildEvent(AtBat ab, TDbEvent dbEvent)
        {
            switch (dbEvent.EventType)
            {
                case EventType.Pitch:
                    return BuildPitch(ab, dbEvent);
                case EventType.Pickoff:
                    return BuildPickOffEvent(ab, dbEvent);
                case EventType.Balk:
                    return BuildBalk(ab, dbEvent);
                case EventType.RunnerLeftEarly:
                    return BuildRunnerLeftEarly(ab, dbEvent);
                case EventType.AutomaticIntentionalWalk:
                    return this.BuildPitchEvent(ab, dbEvent, (pitcher, batter) => ab.AddIntentionalWalk(pitcher, batter, true));
                case EventType.InterruptionOfPlay:
                    return BuildInterruptionOfPlay(ab, dbEvent);
                case EventType.Challenge:
                    return BuildChallenge(ab, dbEvent);
                case EventType.Replay:
                    var replay = BuildEvent(ab, dbEvent, () => ab.AddReplay());
                    // The replay record's id is added to the at-bat's stored events separately
                    // from the generic id handling in BuildEvent.
                    ab.DatabaseEventIds.Add(dbEvent.ToDatabaseIdEvent(dbEvent.GetDatabaseEventType()));
                    return replay;
                case EventType.Other:
                    return BuildEvent(ab, dbEvent, () => ab.AddOtherEvent());
                case EventType.Substitution:
                    // A LeadRunner substitution is built as a balk only for
                    // DataSourceType.Pelberia. Any other substitution reaching here throws.
                    if (dbEvent.ActionResult == ActionType.LeadRunner && DataSource == DataSourceType.Pelberia)
                        return BuildBalk(ab, dbEvent);

                    throw new NotSupportedException<ActionType>(dbEvent.ActionResult);
                case EventType.Annotation:
                    // An annotation produces no model event. Its id is kept on the at-bat as an
                    // Annotation event, and null comes back.
                    ab.DatabaseEventIds.Add(dbEvent.ToDatabaseIdEvent(DatabaseEventType.Annotation));
                    return null;

                default:
                    throw new NotSupportedException<EventType>(dbEvent.EventType);
            }
        }

        /// <summary>
        /// Common build step for every event. The callback adds the event to the at-bat. Database
        /// ids are set when the event carries them. Flag reason, notes, hands and pitcher, batter
        /// and catcher tags follow. Video clips are added, and replays copy the event's hands and
        /// tags. Finally the at-bat is updated from the record and the source info is set.
        /// </summary>
        protected virtual TEvent BuildEvent<TEvent>(AtBat ab, TDbEvent dbEvent, Func<TEvent> createCallback) where TEvent : IAtBatEvent
        {
            var result = createCallback();
            var databaseIdEvent = result as IDatabaseIdEvent;
            if (databaseIdEvent != null)
            {
                databaseIdEvent.Id = new EntityId(dbEvent.Id, dbEvent.Iid);
                databaseIdEvent.EventNum = dbEvent.EventNumInGame;
                ab.DatabaseEventIds.Add(dbEvent.ToDatabaseIdEvent(dbEvent.GetDatabaseEventType()));
            }

            // The flag reason is cast by numeric value. A record with no reason but with Flag set
            // is marked Other; a null Flag counts as not flagged.
            result.Annotation.FlagReason = (FlagReason)dbEvent.FlagReason;
            if (dbEvent.FlagReason == LanvaLix.Baseball.Consolidated.Source.FlagReason.None && (dbEvent.Flag ?? false))
                result.Annotation.FlagReason = FlagReason.Other;
            result.Annotation.Notes = dbEvent.Notes;
            if (dbEvent.PitcherInfo != null)
                result.PitchHand = dbEvent.PitcherInfo.PitchingSide.ConvertHand();
            if (dbEvent.BatterInfo != null)
                result.BatHand = dbEvent.BatterInfo.BattingSide.ConvertHand();

            BuildAdvancedTags(result.AdvancedTags.Pitcher, dbEvent.PitcherInfo);
            BuildAdvancedTags(result.AdvancedTags.Batter, dbEvent.BatterInfo);
            BuildAdvancedTags(result.AdvancedTags.Catcher, dbEvent.CatcherInfo);

            var videoEvent = result as IAtBatVideoEvent;
            if (videoEvent != null)
            {
                TryToBuildVideoAssets(videoEvent, dbEvent);
                // Replays copy the parent's hands and tags after the video assets are built, so
                // replays created from replay segments also receive them.
                foreach (var replay in videoEvent.Replays)
                {
                    replay.PitchHand = result.PitchHand;
                    replay.BatHand = result.BatHand;
                    replay.AdvancedTags.CopyFrom(result.AdvancedTags);
                }
            }
            
            // Runs for every built event, so the at-bat ends up with the last non-empty values
            // seen among its records.
            UpdateAtBat(ab, dbEvent);
            result.SourceInfo = ModelBuilder.BuildSourceInfo(dbEvent.SourceInfo);

            return result;
        }

        /// <summary>
        /// Only a Pitch with a stored count takes that count as the count before. Every other case,
        /// including a Pitch without a count, is calculated as a pickoff-style count, with the
        /// catcher flag from the pickoff data.
        /// </summary>
        private static void BuildAtBatCount(IPitchEvent pitchEvent, TDbEvent dbEvent)
        {
            if (dbEvent.Count != null && pitchEvent is Pitch)
            {
                pitchEvent.CountBefore.Balls = dbEvent.Count.Balls;
                pitchEvent.CountBefore.Strikes = dbEvent.Count.Strikes;
            }
            else
            {
                pitchEvent.CalculatePickOffEventCount(dbEvent.PickoffAttempt?.IsCatcher == true);
            }
        }

        private InterruptionOfPlay BuildInterruptionOfPlay(AtBat ab, TDbEvent dbEvent)
        {
            var result = BuildEvent(ab, dbEvent, () => ab.AddInterruptionOfPlay());
            if (dbEvent.Interruption != null)
            {
                // The interruption reason is combined from the stored timeouts and mound visits.
                // Without interruption data the reason stays at its default.
                result.Reason = dbEvent.Interruption.Timeouts.Convert(dbEvent.Interruption.MoundVisits);
            }
            return result;
        }

        /// <summary>
        /// The result comes from the record's challenge result cast by value. When that is None,
        /// the challenge's call type is used instead.
        /// </summary>
        private Challenge BuildChallenge(AtBat ab, TDbEvent dbEvent)
        {
            var result = BuildEvent(ab, dbEvent, () => ab.AddChallenge());
            result.Result = (ChallengeResult)dbEvent.ChallengeResult;
            if (result.Result == ChallengeResult.None && dbEvent.Challenge != null)
            {
                result.Result = (ChallengeResult)dbEvent.Challenge.CallType;
            }

            return result;
        }

        /// <summary>
        /// Both callbacks pass true to the add methods, as every pitch event built here does.
        /// </summary>
        private Balk BuildBalk(AtBat ab, TDbEvent dbEvent)
        {
            return this.BuildPitchEvent(ab, dbEvent, (pitcher, batter) => ab.AddBalk(pitcher, batter, true));
        }

        private RunnerLeftEarly BuildRunnerLeftEarly(AtBat ab, TDbEvent dbEvent)
        {
            return this.BuildPitchEvent(ab, dbEvent, (pitcher, batter) => ab.AddRunnerLeftEarly(pitcher, batter, true));
        }

        /// <summary>
        /// A non-None legacy pitch type wins and is cast to the result by numeric value. Otherwise
        /// the result is mapped with its modifier. A Ball with modifier InPlay gives BallInPlay, a
        /// Foul with FoulTip gives FoulTip, and an unlisted result with modifier Automatic gives
        /// Automatic. A null pitch or any other combination gives Unknown.
        /// </summary>
        public static PitchResult BuildPitchResult(IPitchBase dbPitch)
        {
            if (dbPitch == null)
                return PitchResult.Unknown;

            if (dbPitch.LegacyEvent != LanvaLix.Baseball.PitchType.None)
                return (PitchResult)dbPitch.LegacyEvent;

            switch (dbPitch.PitchResult)
            {
                case PelberiaPitchResult.Ball:
                    if (dbPitch.PitchResultModifier == PelberiaPitchResultModifier.InPlay)
                        return PitchResult.BallInPlay;
                    return PitchResult.Ball;
                case PelberiaPitchResult.Foul:
                    if (dbPitch.PitchResultModifier == PelberiaPitchResultModifier.FoulTip)
                        return PitchResult.FoulTip;
                    return PitchResult.FoulBall;
                case PelberiaPitchResult.Strike:
                    return PitchResult.Strike;
                case PelberiaPitchResult.OutOfPlay:
                    return PitchResult.OutOfPlay;
                case PelberiaPitchResult.Bip:
                    return PitchResult.HitIntoPlay;
                default:
                    if (dbPitch.PitchResultModifier == PelberiaPitchResultModifier.Automatic)
                        return PitchResult.Automatic;
                    return PitchResult.Unknown;
            }
        }

        /// <summary>
        /// Casts the source kind by value. Only when returnUnknownForNone is set does None become
        /// PitchType.Unknown.
        /// </summary>
        public static PitchType ConvertPitchType(PitchKind pitchKind, bool returnUnknownForNone = false)
        {
            return pitchKind == LanvaLix.Baseball.Consolidated.Source.PitchKind.None && returnUnknownForNone
                ? PitchType.Unknown
                : (PitchType)pitchKind;
        }

        /// <summary>
        /// Prefers the release speed when it is positive and the record's datasource is not Pitchf,
        /// or when the record's league id equals the literal below. In every other case the pitch
        /// speed is used. For example, a release speed of 0 always falls back to the pitch speed.
        /// The record's Pitch must not be null.
        /// </summary>
        public static double BuildPitchSpeed(TDbEvent dbPitch)
        {
            if (dbPitch == null)
                throw new ArgumentNullException(nameof(dbPitch));

            if (dbPitch.Pitch.ReleaseSpeedMph > 0 &&
                (dbPitch.Datasource != LanvaLix.Baseball.Consolidated.Source.Datasource.Pitchf || dbPitch.GetLeagueId() == "573d688d080cc2cbe8aecba2") 
            )
            {
                return dbPitch.Pitch.ReleaseSpeedMph;
            }
            return dbPitch.Pitch.PitchSpeedMph;
        }

        /// <summary>
        /// Builds a Pitch through BuildPitchEvent and fills it from the record's pitch, contact,
        /// batter, catcher and optional tracking data. The count after is calculated last, once the
        /// result, modifier and swing fields are set.
        /// </summary>
        protected virtual Pitch BuildPitch(AtBat ab, TDbEvent dbPitch)
        {
            var pitch = BuildPitchEvent(ab, dbPitch, (p, b) => ab.AddPitch(p, b, true));

            if (dbPitch.Pitch != null)
            {
                // Converted through ushort: the break is kept in whole units.
                pitch.Break = (ushort)dbPitch.Pitch.BreakLength;
                pitch.PitchType = ConvertPitchType(dbPitch.Pitch.PitchKind);
                pitch.Result = BuildPitchResult(dbPitch.Pitch);
                // The modifier is built after the result because it depends on whether the result
                // is Unknown.
                pitch.Modifier = BuildPitchResultModifier(dbPitch, pitch);
                pitch.Zone = dbPitch.Pitch.PitchZone;
                pitch.Speed = BuildPitchSpeed(dbPitch);
                pitch.ReleaseSpeedMph = dbPitch.Pitch.ReleaseSpeedMph;
                // The plate location is converted using the record's strike zone top and bottom.
                CoordinatesHelper.Pitch.FromMLB(dbPitch.Pitch.Px, dbPitch.Pitch.Pz, dbPitch.Pitch.StrikeZoneInchesTop, dbPitch.Pitch.StrikeZoneInchesBottom, out double x, out double y);
                pitch.PositionX = x;
                pitch.PositionY = y;
            }

            if (dbPitch.Contact != null)
            {
                pitch.BrokenBat = dbPitch.Contact.BrokenBat;
                pitch.HitQuality = (HitQuality)dbPitch.Contact.ContactImpact;
                // A HangingChanger contact impact is stored as Standard.
                if (pitch.HitQuality == HitQuality.HangingChanger)
                    pitch.HitQuality = HitQuality.Standard;

                // The at-bat's trajectory is set only when it is still unknown, or when it is a
                // bunt and the record's datasource is not Pitchf. A contact with no trajectory
                // never overwrites it.
                if ((ab.HitTrajectory == HitTrajectory.Unknown || (dbPitch.Datasource != LanvaLix.Baseball.Consolidated.Source.Datasource.Pitchf && ab.HitTrajectory == HitTrajectory.Bunt)) && dbPitch.Contact.ContactType != Trajectory.None)
                {
                    ab.HitTrajectory = (HitTrajectory)dbPitch.Contact.ContactType;
                }

                // Zone time and ground-ball time are stored in milliseconds and become TimeSpan
                // values, so 1250 becomes 1.25 seconds.
                pitch.FieldZone = (Model.Games.FieldZone)dbPitch.Contact.FieldZone;
                pitch.ZoneTime = TimeSpan.FromMilliseconds(dbPitch.Contact.ZoneTimeMillis);
                pitch.GroundBallTime = TimeSpan.FromMilliseconds(dbPitch.Contact.GroundBallTimeMillis);
            }

            // Without a stored pitch count, the count of pitches the game player has as pitcher is
            // used.
            pitch.TotalPitcherPitchesAfter = dbPitch.PitcherInfo?.PitchesCount ?? pitch.PitcherShift.GamePlayer.PitchesAsPitcher.Count();

            if (dbPitch.BatterInfo != null)
            {
                // A swing is a check swing if either the flag is set or the swing type says so. A
                // check swing then overrides the stored swing type.
                pitch.CheckedSwing = dbPitch.BatterInfo.CheckSwing || dbPitch.BatterInfo.SwingType == LanvaLix.Baseball.SwingType.CheckSwing;
                pitch.BuntType = (Model.Games.BuntType)dbPitch.BatterInfo.BuntType;
                pitch.SwingType = pitch.CheckedSwing ? SwingType.CheckSwing : (SwingType)dbPitch.BatterInfo.SwingType;
            }

            if (dbPitch.CatcherInfo != null)
            {
                pitch.CatcherAction = BuildCatcherAction(dbPitch.CatcherInfo);
            }

            // Tracking details are copied only when the builder was constructed with
            // includeTrackManFields set, which is the default.
            if (_includeTrackManFields)
            {
                pitch.BuildTrackManDetails(dbPitch);
            }

            pitch.CalculateCountAfter();

            BuildFieldAlignments(pitch, dbPitch);

            return pitch;
        }

        /// <summary>
        /// NoPitch is always kept. Any other modifier is kept only when the result stayed Unknown,
        /// because known results such as BallInPlay or FoulTip already carry it. For example, Ball
        /// with InPlay gives the result BallInPlay and the modifier None.
        /// </summary>
        private static PitchResultModifier BuildPitchResultModifier(TDbEvent dbPitch, Pitch result)
        {
            if (dbPitch.Pitch.PitchResultModifier == PelberiaPitchResultModifier.NoPitch)
                return dbPitch.Pitch.PitchResultModifier.ToModel();

            return result.Result != PitchResult.Unknown ? PitchResultModifier.None : dbPitch.Pitch.PitchResultModifier.ToModel();
        }

        /// <summary>
        /// The four alignment and depth values are cast from the record by numeric value.
        /// </summary>
        private static void BuildFieldAlignments(Pitch pitch, TDbEvent dbEvent)
        {
            if (dbEvent == null)
                return;

            pitch.InfieldAlignment = (InfieldAlignment)dbEvent.PitchInfieldAlignment;
            pitch.InfieldDepth = (InfieldDepth)dbEvent.PitchInfieldDepth;
            pitch.OutfieldAlignment = (OutfieldAlignment)dbEvent.PitchOutfieldAlignment;
            pitch.OutfieldDepth = (OutfieldDepth)dbEvent.PitchOutfieldDepth;
        }

        /// <summary>
        /// Combines the catcher's four flags into one flag value. For example, block and throw both
        /// set give Block | Throw, and no flags give None.
        /// </summary>
        private static CatcherAction BuildCatcherAction(CatcherInfo source)
        {
            CatcherAction result = CatcherAction.None;
            if (source.CatcherBlock)
            {
                result |= CatcherAction.Block;
            }
            if (source.CatcherThrow)
            {
                result |= CatcherAction.Throw;
            }
            if (source.CatcherFrame)
            {
                result |= CatcherAction.Frame;
            }
            if (source.CatcherDrop)
            {
                result |= CatcherAction.Drop;
            }
            return result;
        }

        /// <summary>
        /// True when the first record is a pickoff attempt, the second is a pickoff or a pickoff
        /// error, both are Pickoff records with attempt data, and both target the same base.
        /// </summary>
        private static bool IsImplicitPickOffAttempt(TDbEvent pickOffAttempt, TDbEvent pickOffEvent)
        {
            return pickOffAttempt.EventType == EventType.Pickoff && pickOffEvent.EventType == EventType.Pickoff
                && pickOffAttempt.PickoffAttempt != null && pickOffEvent.PickoffAttempt != null
                && pickOffAttempt.PickoffAttempt.Event.IsPickOffAttempt()
                && (pickOffEvent.PickoffAttempt.Event.IsPickOff() || pickOffEvent.PickoffAttempt.Event.IsPickOffError())
                && pickOffAttempt.PickoffAttempt.Event.GetPickOffEventBase() == pickOffEvent.PickoffAttempt.Event.GetPickOffEventBase();
        }

        /// <summary>
        /// Maps the pickoff kind to an event type and base. Unlisted kinds are treated as a pickoff
        /// at the base given by ToLocation, then LegacyToLocation. Because Home and Batting map to
        /// 0, such a pickoff can get base 0. A missing base throws.
        /// </summary>
        private IPickOffEvent BuildPickOffEvent(AtBat ab, TDbEvent dbEvent)
        {
            if (dbEvent.PickoffAttempt == null)
            {
                throw new Exception($"{dbEvent.GetDebugData()} {dbEvent.EventType} but PickoffAttempt property is null.");
            }

            PickOffEventType eventType;
            int? baseIndex;
            switch (dbEvent.PickoffAttempt.Event)
            {
                case PickoffType.Pickoff1B:
                    eventType = PickOffEventType.PickOff;
                    baseIndex = 1;
                    break;
                case PickoffType.Pickoff2B:
                    eventType = PickOffEventType.PickOff;
                    baseIndex = 2;
                    break;
                case PickoffType.Pickoff3B:
                    eventType = PickOffEventType.PickOff;
                    baseIndex = 3;
                    break;
                case PickoffType.PickoffError1B:
                    eventType = PickOffEventType.PickOffError;
                    baseIndex = 1;
                    break;
                case PickoffType.PickoffError2B:
                    eventType = PickOffEventType.PickOffError;
                    baseIndex = 2;
                    break;
                case PickoffType.PickoffError3B:
                    eventType = PickOffEventType.PickOffError;
                    baseIndex = 3;
                    break;
                case PickoffType.PickoffAttempt1B:
                    eventType = PickOffEventType.PickOffAttempt;
                    baseIndex = 1;
                    break;
                case PickoffType.PickoffAttempt2B:
                    eventType = PickOffEventType.PickOffAttempt;
                    baseIndex = 2;
                    break;
                case PickoffType.PickoffAttempt3B:
                    eventType = PickOffEventType.PickOffAttempt;
                    baseIndex = 3;
                    break;
                default:
                    eventType = PickOffEventType.PickOff;
                    baseIndex = GetRunnerBaseIndex(dbEvent.PickoffAttempt.ToLocation) ?? GetRunnerBaseIndex(dbEvent.PickoffAttempt.LegacyToLocation);
                    break;
            }

            if (baseIndex == null)
            {
                throw new Exception("Cannot determine " + dbEvent.GetDebugData() + " base index.");
            }

            var result = this.BuildPitchEvent(ab, dbEvent, (p, b) => ab.AddPickOffEvent(eventType, baseIndex.Value, p, b, true));
            // IsCatcher is set before the check below, which depends on it.
            result.IsCatcher = dbEvent.PickoffAttempt.IsCatcher;

            // A catcher pickoff after an earlier pitch in the at-bat is not kept as its own event.
            // It marks the previous pitch and removes itself, and then null is returned.
            if (result.IsCatcher && result.PreviousPitchInAtBat != null)
            {
                result.PreviousPitchInAtBat.IsCatcherPickOffEvent = true;
                result.Remove();
                return null;
            }
            return result;
        }

        /// <summary>
        /// The pitcher's arm angle, mound position and leg kick are cast by value. A delivery of
        /// None is stored as null rather than cast.
        /// </summary>
        private static void BuildAdvancedTags(IPitcherAdvancedTags target, PitcherInfo source)
        {
            if (source == null)
                return;

            target.ArmReleaseAngle = (Model.Games.ArmReleaseAngle)source.ArmAngle;
            target.MoundPosition = (Model.Games.MoundPosition)source.MoundPosition;
            target.PitchDelivery = source.Delivery == LanvaLix.Baseball.PitchDelivery.None ? null : (PitchDelivery)source.Delivery;
            target.PitcherLegKick = (Model.Games.PitcherLegKick)source.Step;
        }

        private static void BuildAdvancedTags(IBatterAdvancedTags target, BatterInfo source)
        {
            if (source == null)
                return;

            target.BatterHandsPosition = (BatterHandsPosition)source.Hands;
            // A StandardDrift leg kick is stored as None, and any other kick is cast by value.
            target.BatterLegKick = source.Step == LanvaLix.Baseball.BatterLegKick.StandardDrift ? BatterLegKick.None : (BatterLegKick)source.Step;
            // A set Stride flag wins. Otherwise the legacy value decides, and a legacy value other
            // than Yes or No leaves Stride as it was.
            if (source.Stride)
            {
                target.Stride = true;
            }
            else switch (source.LegacyStride)
            {
                case Stride.Yes:
                    target.Stride = true;
                    break;
                case Stride.No:
                    target.Stride = false;
                    break;
            }
        }

        /// <summary>
        /// Only blocks and throws are copied to the catcher tags. Frame and drop are used only in
        /// BuildCatcherAction.
        /// </summary>
        private static void BuildAdvancedTags(ICatcherAdvancedTags target, CatcherInfo source)
        {
            if (source == null)
                return;

            target.Blocks = source.CatcherBlock;
            target.Throws = source.CatcherThrow;
        }

        private void TryToBuildAdvancedTags(AdvancedRunnerTagsCollection target, IEnumerable<RunnerAdvancedTags> runnersTags)
        {
            try
            {
                BuildAdvancedTags(target, runnersTags);
            }
            catch (Exception ex)
            {
                ReportError($"Failed to build advanced runner tags for event num {target.PitchEvent.EventNum}.", ex, target, runnersTags);
            }
        }

        /// <summary>
        /// Adds tags per runner in the offense team. The runner is found or created as a game
        /// player, and tags are stored under that runner. A later record for the same runner
        /// overwrites the earlier values. Entries without a runner are skipped.
        /// </summary>
        private void BuildAdvancedTags(AdvancedRunnerTagsCollection target, IEnumerable<RunnerAdvancedTags> runnersTags)
        {
            if (runnersTags == null)
                return;

            foreach (RunnerAdvancedTags dbTags in runnersTags)
            {
                if (dbTags.Runner == null)
                    continue;

                GamePlayer runner = this.FindOrCreateGamePlayer(target.PitchEvent.AtBat.InningHalf.OffenseTeam, dbTags.Runner);
                var runnerAdvancedTags = target.GetOrCreate(runner);

                runnerAdvancedTags.RunnerGoing = dbTags.RunnerGoing;
                runnerAdvancedTags.Slide = (Model.Games.Slide)dbTags.RawSlide;
                runnerAdvancedTags.DelayedSteal = dbTags.DelayedSteal;
            }
        }

        /// <summary>
        /// Returns the substituted player's own batting order when it is positive. Otherwise it
        /// returns the bat order of that player's shift in the team's latest lineup. Returns null
        /// when there is no player or no shift.
        /// </summary>
        private static int? FindSubstitutionBatOrderFromActionEventSubstitutionProperty(GameTeam team, LineupEntry player)
        {
            return player == null ? null : player.BattingOrder > 0 ? player.BattingOrder : team.LastLineup.FindGamePlayerShift(player.Id)?.BatOrder;
        }

        /// <summary>
        /// Compares a lineup from the record with the team's latest lineup, slot by slot. A record
        /// entry with batting order 0 that is the action player returns 0 at once. Slots still held
        /// by the same player are ignored, except in a defensive substitution whose position
        /// changed. Exactly one differing slot gives its bat order. Two or more give null as
        /// ambiguous, so if only slot 7 differs the result is 7.
        /// </summary>
        private int? FindSubstitutionBatOrderFromDefenceLineup(GameTeam team, TDbEvent dbEvent, IEnumerable<LineupEntry> defenceLineup)
        {
            int? result = null;
            foreach (LineupEntry player in defenceLineup)
            {
                if (player.BattingOrder == 0 && player.EqualsTo(dbEvent.ActionPlayer, false))
                {
                    return player.BattingOrder;
                }

                var gamePlayerShift = team.LastLineup[player.BattingOrder];
                if (gamePlayerShift == null)
                    continue;
                // A slot is the same player when either the game-player reference or the player id
                // matches.
                bool isPlayerFound = gamePlayerShift.GamePlayer.Id == player.GamePlayerRef?.Id || gamePlayerShift.Player.Id == player.Id;
                if (isPlayerFound)
                {
                    if (dbEvent.ActionResult != ActionType.DefensiveSubstitution)
                        continue;

                    if (gamePlayerShift.Position == GetFieldPosition(player, _isBaseball))
                        continue;
                }

                if (result != null)
                {
                    result = null;
                    break;
                }

                result = gamePlayerShift.BatOrder;
            }

            return result;
        }

        /// <summary>
        /// Finds the bat order for a substitution through ordered fallbacks, throwing when all
        /// fail. The fallbacks are: a positive action-player order, or a substituted player with
        /// order 0; the substituted player when this is the only substitution in the batch; the
        /// defense and event lineups for the defending team; the substituted player again; the
        /// single pitcher slot for a pitching change; and order 0 for an offensive substitution
        /// without a substituted player.
        /// </summary>
        private int FindSubstitutionBatOrder(GameTeam team, TDbEvent dbEvent, int substitutionsCountInLineupChange)
        {
            // If the substituted player bats at 0, the action player's own order is returned even
            // when it is 0.
            if (dbEvent.ActionPlayer.BattingOrder > 0 || dbEvent.ActionSubstitutedPlayer?.BattingOrder == 0)
                return dbEvent.ActionPlayer.BattingOrder;

            int? substitutionsBatOrder = null;

            if (substitutionsCountInLineupChange == 1)
            {
                substitutionsBatOrder = GameEventsBuilder<TGame, TDbEvent>.FindSubstitutionBatOrderFromActionEventSubstitutionProperty(team, dbEvent.ActionSubstitutedPlayer);
            }

            // Only the defending team compares lineups, first the defense lineup and then the
            // record's event lineup.
            if (substitutionsBatOrder == null && team.Team.Id.Id == dbEvent.DefenseTeam.Id)
            {
                substitutionsBatOrder = FindSubstitutionBatOrderFromDefenceLineup(team, dbEvent, dbEvent.Defense.Lineup.AsEnumerable());

                if (substitutionsBatOrder == null)
                    substitutionsBatOrder = FindSubstitutionBatOrderFromDefenceLineup(team, dbEvent, dbEvent.EventLineup);
            }

            if (substitutionsBatOrder == null)
                substitutionsBatOrder = GameEventsBuilder<TGame, TDbEvent>.FindSubstitutionBatOrderFromActionEventSubstitutionProperty(team, dbEvent.ActionSubstitutedPlayer);

            if (substitutionsBatOrder == null && dbEvent.ActionResult == ActionType.PitchingSubstitution)
            {
                // A pitching change with no other answer uses the pitcher's slot, but only when
                // exactly one shift in the latest lineup is at Pitcher.
                var pitcherOrPinchHitter = team.LastLineup.Where(sh => sh.Position == FieldPosition.Pitcher).ToArray();
                if (pitcherOrPinchHitter.Length == 1)
                {
                    return pitcherOrPinchHitter[0].BatOrder;
                }
            }

            if (dbEvent.ActionPlayer.BattingOrder == 0 && dbEvent.ActionSubstitutedPlayer == null && dbEvent.ActionResult == ActionType.OffensiveSubstitution)
            {
                return dbEvent.ActionPlayer.BattingOrder;
            }

            if (substitutionsBatOrder != null)
            {
                return substitutionsBatOrder.Value;
            }

            throw new Exception("Cannot determine substitution bat order.");
        }

        /// <summary>
        /// Applies one substitution record to the lineup-change container. It picks the team,
        /// repairs a missing or self-referencing action player from the record's lineups, and then
        /// either changes a field position, moves a non-batter into the batting order, or adds a
        /// new player at the resolved bat order. This method can overwrite dbEvent.ActionPlayer.
        /// </summary>
        protected virtual void BuildLineupChange(CompositeLineupChange container, TDbEvent dbEvent, int substitutionsCountInLineupChange)
        {
            // Substitution, defensive and pitching changes belong to the defending team, which is
            // home in the top half. An offensive substitution belongs to the away team in the top
            // half. A practice session whose HasAwayTeam is false uses the home team. Any other
            // action throws.
            GameTeam team =
                dbEvent.ActionResult == ActionType.Substitution || dbEvent.ActionResult == ActionType.DefensiveSubstitution || dbEvent.ActionResult == ActionType.PitchingSubstitution
                ? (dbEvent.InningTop ? _game.HomeTeam : _game.AwayTeam)
                : dbEvent.ActionResult == ActionType.OffensiveSubstitution
                    ? (dbEvent.InningTop && (_game as PracticeSession)?.HasAwayTeam != false ? _game.AwayTeam : _game.HomeTeam)
                    : throw new NotSupportedException<ActionType>(dbEvent.ActionResult);

            IGamePlayerShift oldShift = null;
            // An action player that is missing, or equal to the substituted player outside a
            // defensive substitution, is replaced. For the defending team with a positive batting
            // order, the entry at that order in the defense lineup (then the event lineup) is
            // used. A pitching change uses the defense lineup's pitcher.
            if (dbEvent.ActionPlayer == null || (dbEvent.ActionPlayer.EqualsTo(dbEvent.ActionSubstitutedPlayer, false) && dbEvent.ActionResult != ActionType.DefensiveSubstitution))
            {
                if (dbEvent.ActionSubstitutedPlayer != null && team == container.AtBat.InningHalf.DefenseTeam && dbEvent.ActionSubstitutedPlayer.BattingOrder > 0)
                {
                    var substitutedPlayerFromDefenceLineup = dbEvent.Defense.Lineup.AsEnumerable().FirstOrDefault(p => p.BattingOrder == dbEvent.ActionSubstitutedPlayer.BattingOrder);
                    if (substitutedPlayerFromDefenceLineup == null)
                    {
                        substitutedPlayerFromDefenceLineup = dbEvent.EventLineup.FirstOrDefault(p => p.BattingOrder == dbEvent.ActionSubstitutedPlayer.BattingOrder);
                    }
                    if (substitutedPlayerFromDefenceLineup != null)
                    {
                        dbEvent.ActionPlayer = substitutedPlayerFromDefenceLineup;
                    }
                }
                else if (dbEvent.ActionResult == ActionType.PitchingSubstitution)
                {
                    dbEvent.ActionPlayer = dbEvent.Defense.Lineup.Pitcher;
                }
            }
            else if (dbEvent.ActionPlayer != null)
            {
                // The old shift is looked up with the original action player's id before any
                // replacement, and it decides the move-to-batting-order case below.
                oldShift = team.LastLineup.FindGamePlayerShift(dbEvent.ActionPlayer.Id);
                if (oldShift != null && dbEvent.ActionResult == ActionType.PitchingSubstitution && DataSource == DataSourceType.Pelberia)
                {
                    dbEvent.ActionPlayer = dbEvent.Defense.Lineup.Pitcher;
                }
            }

            // When no action player could be found, DataSourceType.Team and DataSourceType.Mlb
            // accept one case. The substituted player bats at 0 and holds lineup slot 0, so that
            // non-batter is removed from the team. All other cases throw.
            if (dbEvent.ActionPlayer == null)
            {
                if ((DataSource == DataSourceType.Team || DataSource == DataSourceType.Mlb) && dbEvent.ActionSubstitutedPlayer != null && dbEvent.ActionSubstitutedPlayer.BattingOrder == 0 && team.LastLineup[0] is { } shift && (shift.GamePlayer.Id == dbEvent.ActionSubstitutedPlayer.GamePlayerRef?.Id || shift.GamePlayer.Player.Id == dbEvent.ActionSubstitutedPlayer.Id))
                {
                    container.RemoveNonBatter(team);
                    return;
                }

                throw new ArgumentException($"{dbEvent.GetType().Name}.{nameof(dbEvent.ActionPlayer)} is null.", nameof(dbEvent));
            }

            FieldPosition eventPosition = GetFieldPosition(dbEvent.ActionPlayer, _isBaseball);
            int batOrder;
            switch (dbEvent.ActionResult)
            {
                // A pitching change always places the player at Pitcher. The offensive case below
                // repeats the pinch attributes that GetFieldPosition already applies.
                case ActionType.PitchingSubstitution:
                    eventPosition = FieldPosition.Pitcher;
                    break;
                case ActionType.OffensiveSubstitution:
                    switch (dbEvent.ActionPlayer.PositionAttribute)
                    {
                        case PositionAttribute.PinchRunner:
                            eventPosition = FieldPosition.PinchRunner;
                            break;
                        case PositionAttribute.PinchHitter:
                            eventPosition = FieldPosition.PinchHitter;
                            break;
                        case PositionAttribute.PitcherOrDh:
                            eventPosition = FieldPosition.PitcherOrDesignatedHitter;
                            break;
                    }
                    break;
                // A defensive substitution moves an existing player instead of adding one. The
                // player's current bat order is used, or it is computed when the player has no
                // shift. DataSourceType.Pelberia takes the position from the record's lineups,
                // ignoring pinch attributes. The method returns without adding anyone.
                case ActionType.DefensiveSubstitution:
                    IGamePlayerShift lastShift = team.LastLineup.FindGamePlayerShift(dbEvent.ActionPlayer.Id);
                    batOrder = lastShift != null
                        ? lastShift.BatOrder
                        : this.FindSubstitutionBatOrder(team, dbEvent, substitutionsCountInLineupChange);

                    if (DataSource == DataSourceType.Pelberia)
                    {
                        var fromDefenceTeamLineup = dbEvent.Defense.Lineup.AsEnumerable().FirstOrDefault(p => p.EqualsTo(dbEvent.ActionPlayer, false));
                        if (fromDefenceTeamLineup == null)
                        {
                            fromDefenceTeamLineup = dbEvent.EventLineup.FirstOrDefault(p => p.EqualsTo(dbEvent.ActionPlayer, false));
                        }
                        if (fromDefenceTeamLineup != null)
                        {
                            eventPosition = GetFieldPosition(fromDefenceTeamLineup.Position);
                        }
                    }

                    container.ChangeFieldPosition(team, batOrder, eventPosition);
                    return;
                // A plain substitution takes its position from the action player's lineup entry,
                // when one can be found.
                case ActionType.Substitution:
                    var substituteFromLineup = dbEvent.Defense.Lineup.AsEnumerable().FirstOrDefault(p => p.EqualsTo(dbEvent.ActionPlayer, false));
                    if (substituteFromLineup == null)
                    {
                        substituteFromLineup = dbEvent.EventLineup.FirstOrDefault(p => p.EqualsTo(dbEvent.ActionPlayer, false));
                    }
                    if (substituteFromLineup != null)
                    {
                        eventPosition = GetFieldPosition(substituteFromLineup, _isBaseball);
                    }
                    break;
            }

            // A player already in the lineup as a non-batter (order 0) who now has a positive
            // order is moved into the batting order rather than added again.
            if (oldShift != null && oldShift.BatOrder == 0 && dbEvent.ActionPlayer.BattingOrder > 0)
            {
                container.MovePlayerToBattingLineup(oldShift, dbEvent.ActionPlayer.BattingOrder, eventPosition);
            }
            else
            {
                var newPlayer = this.BuildPlayer(dbEvent.ActionPlayer);
                newPlayer.PitchHand = dbEvent.ActionPlayer.Throws.ConvertHand();
                newPlayer.BatHand = dbEvent.ActionPlayer.Bats.ConvertHand();

                batOrder = this.FindSubstitutionBatOrder(team, dbEvent, substitutionsCountInLineupChange);

                // An unknown position takes over the position of the slot being filled. When that
                // slot is the pitcher's, the substitute is treated as a pinch runner.
                if (eventPosition == FieldPosition.Unknown)
                {
                    IGamePlayerShift lastLineupPosition = team.LastLineup[batOrder];
                    if (lastLineupPosition != null)
                    {
                        if (lastLineupPosition.Position == FieldPosition.Pitcher)
                        {
                            eventPosition = FieldPosition.PinchRunner;
                        }
                        else
                        {
                            eventPosition = lastLineupPosition.Position;
                        }
                    }
                }

                container.AddSubstitution(team, batOrder,
                    dbEvent.ActionPlayer.BuildEntityId(),
                    newPlayer, dbEvent.ActionPlayer.JerseyNumber, eventPosition);

                container.HiddenSubstitution = dbEvent.ActionIsHidden;
            }
        }

        private void TryToBuildLineupChange(CompositeLineupChange container, TDbEvent dbEvent, int substitutionsCountInLineupChange)
        {
            try
            {
                BuildLineupChange(container, dbEvent, substitutionsCountInLineupChange);
            }
            catch (Exception ex)
            {
                ReportError("Failed to build lineup change from " + dbEvent.GetDebugData() + ".", ex, container, dbEvent);
            }
        }

        /// <summary>
        /// Turns every queued lineup-change record numbered before beforeEventNum into one
        /// composite lineup change on the game's last at-bat. If the at-bat's last event is already
        /// a lineup change, it is reused. The batch size is passed on as the substitution count.
        /// The records are dequeued whether or not each one built.
        /// </summary>
        private void BuildLineupChanges(int beforeEventNum)
        {
            TDbEvent[] unprocessedDbSubstitutions = _rSubstitutionEvents.TakeWhile(e => e.EventNumInGame < beforeEventNum).ToArray();
            if (unprocessedDbSubstitutions.Length == 0)
                return;

            // With no at-bat yet, such as substitutions before the first event, the records are
            // marked for deletion and dequeued instead of being built.
            AtBat ab = _game.LastAtBat;
            if (ab == null)
            {
                foreach (TDbEvent dbEvent in unprocessedDbSubstitutions)
                {
                    _game.DatabaseEventsToDelete.Add(dbEvent.ToDatabaseIdEvent(dbEvent.GetDatabaseEventType()));
                }

                _rSubstitutionEvents.RemoveRange(0, unprocessedDbSubstitutions.Length);
                return;
            }

            CompositeLineupChange container = ab.LastEvent as CompositeLineupChange ?? ab.AddLineupChange();

            foreach (TDbEvent dbEvent in unprocessedDbSubstitutions)
            {
                TryToBuildLineupChange(container, dbEvent, unprocessedDbSubstitutions.Length);
                // Ids are recorded even when building the change failed, so the stored records
                // stay linked to the at-bat.
                container.DatabaseIds.Add(dbEvent.ToDatabaseIdEvent(DatabaseEventType.LineupChange));
                container.AtBat.DatabaseEventIds.Add(dbEvent.ToDatabaseIdEvent(DatabaseEventType.LineupChange));
            }

            // A container that ended up with no changes is removed from the at-bat.
            container.RemoveIfEmpty();

            _rSubstitutionEvents.RemoveRange(0, unprocessedDbSubstitutions.Length);
            // In live-at-bat and batting-practice sessions, the container also names the session's
            // batter, and the pitcher only in live at-bats. Both are resolved from the first
            // record of the batch. The at-bat takes them only when it has no pitcher or batter of
            // its own.
            if (container.LineupChanges.Any()
                && this._game is PracticeSession practiceSession
                && (practiceSession.PracticeType == PracticeSessionType.LiveAtBats || practiceSession.PracticeType == PracticeSessionType.BattingPractice))
            {
                if (practiceSession.PracticeType == PracticeSessionType.LiveAtBats)
                {
                    IGamePlayerShift pitcherShift = FindPitcherShift(ab, unprocessedDbSubstitutions[0]);
                    container.SessionPitcher = pitcherShift;
                    if (ab.PitcherShift == null)
                        ab.SessionPitcher = pitcherShift;
                }

                IGamePlayerShift batterShift = FindBatterShift(ab, unprocessedDbSubstitutions[0]);
                container.SessionBatter = batterShift;
                if (ab.BatterShift == null)
                    ab.SessionBatter = batterShift;
            }
        }

        /// <summary>
        /// Wraps BuildLineupChanges. A failure is reported together with the remaining queue, and
        /// the walk continues. BuildGameEventsInternal calls this with int.MaxValue after the walk
        /// to flush every remaining record.
        /// </summary>
        private void TryToBuildLineupChanges(int beforeEventNum)
        {
            try
            {
                BuildLineupChanges(beforeEventNum);
            }
            catch (Exception ex)
            {
                ReportError($"Failed to build lineup changes before Event Num {beforeEventNum}.", ex, _rSubstitutionEvents, beforeEventNum);
            }
        }

        /// <summary>
        /// Static, so the error goes to the at-bat's game reached through its inning.
        /// </summary>
        private static void TryToBuildLandingLocation(AtBat atBat, Contact dbContact)
        {
            try
            {
                BuildLandingLocation(atBat, dbContact);
            }
            catch (Exception ex)
            {
                ReportError(atBat.InningHalf.Inning.Game, $"Failed to build at bat (Event Num {atBat.EventNum}) fielding and/or landing location.", ex, atBat, dbContact);
            }
        }

        /// <summary>
        /// Sets the fielding location only when either coordinate is beyond the tolerance. For
        /// example, (0.0005, 0) leaves the at-bat's fielding position unchanged. The landing
        /// location is always written, and it is (0, 0) when not recorded.
        /// </summary>
        private static void BuildLandingLocation(AtBat atBat, Contact dbContact)
        {
            if (dbContact == null)
                return;

            bool isBaseball = atBat.IsBaseball();

            if (Math.Abs(dbContact.FieldingLocationX) > FloatingPointPrecision || Math.Abs(dbContact.FieldingLocationY) > FloatingPointPrecision)
            {
                double fieldPositionX = 0, fieldPositionY = 0;
                CoordinatesHelper.Field.FromMLB(isBaseball, dbContact.FieldingLocationX, dbContact.FieldingLocationY, out fieldPositionX, out fieldPositionY);
                atBat.FieldPositionX = fieldPositionX;
                atBat.FieldPositionY = fieldPositionY;
            }

            GetLandingLocations(isBaseball, dbContact, out var x, out var y);
            atBat.HitFallPositionX = x;
            atBat.HitFallPositionY = y;
        }

        /// <summary>
        /// Converts the landing point unless both the X value and the Y value shifted by the
        /// sport's logged offset are within the tolerance, in which case both outputs stay 0.
        /// </summary>
        public static void GetLandingLocations(bool isBaseball, Contact dbContact, out double hfx, out double hfy)
        {
            hfx = hfy = 0;
            if (Math.Abs(dbContact.LandingLocationX) > GameEventsBuilder<TGame, TDbEvent>.FloatingPointPrecision || Math.Abs(dbContact.LandingLocationY + CoordinatesHelper.Field.YLoggedOffset(isBaseball)) > GameEventsBuilder<TGame, TDbEvent>.FloatingPointPrecision)
            {
                CoordinatesHelper.Field.FromMLB(isBaseball, dbContact.LandingLocationX, dbContact.LandingLocationY, out hfx, out hfy);
            }
        }

        /// <summary>
        /// On failure the error is reported and the caller's at-bat is left as it was.
        /// </summary>
        private void TryToGetOrBuildAtBat(TDbEvent dbEvent, ref AtBat result)
        {
            try
            {
                result = GetOrBuildAtBat(dbEvent);
            }
            catch (Exception ex)
            {
                ReportError("Failed to build at bat from " + dbEvent.GetDebugData() + ".", ex, dbEvent);
            }
        }

        /// <summary>
        /// Finds the at-bat in the record's half inning, adding the inning if needed. Plate
        /// appearance number 0 means the half's last at-bat, or the game's last if the half has
        /// none. A missing at-bat is created with the record's event id and cached.
        /// </summary>
        private AtBat BuildAtBat(TDbEvent dbEvent)
        {
            AtBat result;
            Inning inning = _game.GetOrAddInning(dbEvent.Inning);
            InningHalf inningHalf = dbEvent.InningTop ? inning.Top : inning.Bottom;

            if (dbEvent.InningHalfPlateAppearanceNumber == 0)
            {
                result = inningHalf.LastAtBat ?? _game.LastAtBat;
            }
            else
            {
                result = inningHalf[dbEvent.InningHalfPlateAppearanceNumber];
            }

            if (result == null)
            {
                result = inningHalf.AddAtBat(new EntityId(dbEvent.EventId, dbEvent.EventIid));
                _atBatsById.Add(result.Id.Id, result);
            }

            return result;
        }

        /// <summary>
        /// Casts the plate-appearance result by value. OtherOut is stored as InPlayOut.
        /// </summary>
        public static AtBatResult BuildAtBatResult(TDbEvent dbEvent)
        {
            AtBatResult result = (AtBatResult)dbEvent.PlateAppearanceResult;

            if (result == AtBatResult.OtherOut)
            {
                result = AtBatResult.InPlayOut;
            }

            return result;
        }

        /// <summary>
        /// Copies to the at-bat only values that are set: a positive event number and RBI count, a
        /// non-empty description, non-None results, and landing data for a ball hit into play. A
        /// later record therefore cannot clear what an earlier one set.
        /// </summary>
        protected virtual void UpdateAtBat(AtBat result, TDbEvent dbEvent)
        {
            if (dbEvent.LegacyEntityEventNumInGame > 0)
            {
                result.EventNum = dbEvent.LegacyEntityEventNumInGame;
            }

            if (dbEvent.Rbi > 0)
            {
                result.RunsBattedIn = dbEvent.Rbi;
            }

            if (!string.IsNullOrEmpty(dbEvent.EventDescription))
            {
                result.Description = dbEvent.EventDescription;
            }

            if ((AtBatResult)dbEvent.PlateAppearanceResult != AtBatResult.None)
            {
                result.Result = BuildAtBatResult(dbEvent);
            }

            if ((AtBatResult2)dbEvent.PlateAppearanceExtraResult != AtBatResult2.None)
            {
                result.Result2 = (AtBatResult2)dbEvent.PlateAppearanceExtraResult;
            }

            if (dbEvent.Pitch != null && dbEvent.Pitch.PitchResult == PelberiaPitchResult.Bip)
                TryToBuildLandingLocation(result, dbEvent.Contact);
        }

        /// <summary>
        /// Substitution records never get an at-bat of their own and throw here. That is how a
        /// LeadRunner record falls back to the current at-bat in the walk. Otherwise the cache is
        /// checked by event id before building, and the at-bat is then updated from the record.
        /// </summary>
        private AtBat GetOrBuildAtBat(TDbEvent dbEvent)
        {
            if (dbEvent.EventType == EventType.Substitution)
            {
                throw new NotSupportedException<EventType>(dbEvent.EventType);
            }

            if (!_atBatsById.TryGetValue(dbEvent.EventId, out AtBat result))
            {
                result = BuildAtBat(dbEvent);
            }

            UpdateAtBat(result, dbEvent);
            return result;
        }

        /// <summary>
        /// Resolves a camera angle from the reference and the enum. A known enum fills a missing id
        /// or name. An unknown enum is derived from the name. An id still missing is looked up by
        /// name. Without any id, the shared Unknown angle is returned.
        /// </summary>
        private static VideoAngle BuildVideoAngle(BasicMonikerRef angleRef, LanvaLix.Baseball.Consolidated.Source.VideoCameraAngle dbAngle)
        {
            string angleId = angleRef?.Id;
            string angleName = angleRef?.Name;
            VideoCameraAngle angleEnum = (VideoCameraAngle)dbAngle;
            if (angleEnum == VideoCameraAngle.Unknown)
            {
                if (!string.IsNullOrEmpty(angleName))
                    angleEnum = VideoAngles.GetEnum(angleName);
            }
            else
            {
                if (string.IsNullOrEmpty(angleId))
                    angleId = DbConstants.Video.Angles.GetId(angleEnum);
                if (string.IsNullOrEmpty(angleName))
                    angleName = VideoAngles.GetName(angleEnum);
            }
            if (string.IsNullOrEmpty(angleId) && !string.IsNullOrEmpty(angleName))
                angleId = DbConstants.Video.Angles.GetId(angleName);

            if (string.IsNullOrEmpty(angleId))
                return DbConstants.Video.Angles.Unknown;

            return new VideoAngle(angleId, angleRef?.Iid ?? 0, angleName, angleEnum);
        }

        /// <summary>
        /// Adds one clip for a segment. Ondeck and Standard segments go on the event itself. A
        /// replay segment creates a new replay on the at-bat, which is stored as an Ondeck clip
        /// with the as-logged angle. Other asset types, or a replay whose event has no AtBat, add
        /// nothing.
        /// </summary>
        private static void BuildVideoSegment(IReadOnlyAtBatVideoEvent videoEvent, VideoAngle angle, VideoTrackSegment segment)
        {
            IReadOnlyAtBatVideoEvent eventForAdding;
            VideoAssetType assetType;
            switch (segment.Video.EventAssetType)
            {
                case EventAssetType.Ondeck:
                    eventForAdding = videoEvent;
                    assetType = VideoAssetType.Ondeck;
                    break;

                case EventAssetType.Standard:
                    eventForAdding = videoEvent;
                    assetType = VideoAssetType.Standard;
                    break;

                case EventAssetType.Replay:
                    if (!(videoEvent.AtBat is AtBat atBat))
                        return;

                    var replay = atBat.AddReplay();
                    eventForAdding = replay;
                    assetType = VideoAssetType.Ondeck;
                    angle = DbConstants.Video.Angles.AsLogged;
                    break;
                default:
                    return;
            }

            string videoId = segment.Video.AngleVideoId;
            TimeSpan offset = TimeSpan.FromMilliseconds(segment.Video.InterestedMillisOffsetStart);
            // Offsets are milliseconds: a start of 1500 and an end of 4000 give an offset of 1.5 s
            // and a duration of 2.5 s.
            TimeSpan duration = TimeSpan.FromMilliseconds(segment.Video.InterestedMillisOffsetEnd - segment.Video.InterestedMillisOffsetStart);

            DateTime? utcTimeStart = null;
            DateTime? utcTimeEnd = null;
            // Without a video id, but with both UTC times, the clip is marked with the no-asset id
            // and placed by its UTC window, with a zero offset and duration.
            if (videoId == null && segment.Video.UtcTimeStart.HasValue && segment.Video.UtcTimeEnd.HasValue)
            {
                videoId = DbConstants.Video.NoVideoAssetId;
                offset = TimeSpan.Zero;
                duration = TimeSpan.Zero;
                utcTimeStart = segment.Video.UtcTimeStart.Value;
                utcTimeEnd = segment.Video.UtcTimeEnd.Value;
            }

            var clip = eventForAdding.Assets.AddClip(assetType, angle, utcTimeStart, utcTimeEnd);
            // Stored components take priority. Otherwise one component is built from the video id
            // and the offset window, except for the no-asset marker.
            if (segment.Video.VideoComponents.Any())
            {
                foreach (VideoComponent videoComponent in segment.Video.VideoComponents)
                {
                    clip.AddComponent(videoComponent.AssetId, videoComponent.Offset, videoComponent.PositionStart, videoComponent.PositionEnd, videoComponent.AssetDuration);
                }
            }
            else if (videoId != null && videoId != DbConstants.Video.NoVideoAssetId)
            {
                clip.AddComponent(videoId, null, offset, offset + duration);
            }

            OwnerInfo owner = ModelBuilder.BuildOwner(segment.Video.Owner);
            var render = segment.Video.VideoVariants?.Select(BuildVideoVariant).ToList();

            clip.UpdateExtendedProperties(segment.Video.Updated, owner, (Model.Games.VideoFileType)segment.Video.VideoFileType, (Model.Games.VideoLocationType)segment.Video.VideoLocationType, render);
        }

        /// <summary>
        /// The quality is cast by value. The endpoint path is copied unchanged.
        /// </summary>
        private static VideoVariant BuildVideoVariant(Source.VideoVariant videoVariant)
        {
            return new VideoVariant()
            {
                EndpointRelativePath = videoVariant.EndpointRelativePath,
                VideoQuality = (SegmentVideoQuality)videoVariant.VideoQuality
            };
        }

        /// <summary>
        /// Video failures are reported at fatal severity to the game's errors. The other segments
        /// are still built.
        /// </summary>
        private static void TryToBuildVideoSegment(IReadOnlyAtBatVideoEvent videoEvent, VideoAngle angle, VideoTrackSegment segment)
        {
            try
            {
                BuildVideoSegment(videoEvent, angle, segment);
            }
            catch (Exception ex)
            {
                ReportError(videoEvent.AtBat.InningHalf.Inning.Game.Errors, GameErrorSeverity.Fatal, $"Failed to build video segment for event num {(videoEvent as IDatabaseIdEvent)?.EventNum}.", ex, videoEvent, angle, segment);
            }
        }

        /// <summary>
        /// Segments without video are skipped, and the rest are added in order of their event video
        /// number, so clips follow their numbering. The as-logged camera angle is set after all
        /// tracks.
        /// </summary>
        private static void BuildVideoAssets(IReadOnlyAtBatVideoEvent videoEvent, TDbEvent dbEvent)
        {
            if (dbEvent.VideoGroup?.VideoTracks == null)
                return;

            foreach (VideoTrack videoTrack in dbEvent.VideoGroup.VideoTracks)
            {
                VideoAngle angle = BuildVideoAngle(videoTrack.AngleRef, videoTrack.VideoCameraAngle);
                foreach (VideoTrackSegment segment in videoTrack.Segments.Where(s => s.Video != null).OrderBy(s => s.Video.EventVideoNumber))
                {
                    TryToBuildVideoSegment(videoEvent, angle, segment);
                }
            }

            videoEvent.Assets.AsLoggedCameraAngle = (VideoCameraAngle)dbEvent.VideoGroup.VideoCameraAngleModifier;
        }

        public static void TryToBuildVideoAssets(IReadOnlyAtBatVideoEvent videoEvent, TDbEvent dbEvent)
        {
            try
            {
                BuildVideoAssets(videoEvent, dbEvent);
            }
            catch (Exception ex)
            {
                ReportError(videoEvent.AtBat.InningHalf.Inning.Game.Errors, GameErrorSeverity.Fatal, $"Failed to build video assets for event num {dbEvent.EventNumInGame}.", ex, videoEvent, dbEvent);
            }
        }

        /// <summary>
        /// Returns null after reporting a failure, so one bad touch does not stop the other
        /// fielders.
        /// </summary>
        private FielderAction TryToBuildFielder(IPitchEvent pitchEvent, Touch dbTouch, int numOfFielderActions)
        {
            try
            {
                return BuildFielder(pitchEvent, dbTouch, numOfFielderActions);
            }
            catch (Exception ex)
            {
                ReportError($"Failed to build fielder for event num {pitchEvent.EventNum}.", ex, pitchEvent, dbTouch);
                return null;
            }
        }

        /// <summary>
        /// Adds a fielder action for one touch. The touch attributes combine the current and legacy
        /// values. In a strikeout whose only touch is a catcher catch, the action also becomes the
        /// event's catcher action. Outside practice sessions, such a touch with no other data is
        /// added with false and returned with only Caught set.
        /// </summary>
        private FielderAction BuildFielder(IPitchEvent pitchEvent, Touch dbTouch, int numOfFielderActions)
        {
            IGamePlayerShift fielderShift = FindGamePlayerShift(pitchEvent.AtBat.InningHalf.DefenseTeam, dbTouch.Fielder);

            TouchAttributes touchresult = BuildTouchAttributes(dbTouch.TouchAttribute) | dbTouch.LegacyTouchAttributes.Convert();

            FielderAction result;
            // The count includes touches later skipped in BuildFielders, so a strikeout listing a
            // null touch beside the catcher's is not treated as caught.
            bool wasCaught = numOfFielderActions == 1 && pitchEvent.AtBat.Result == AtBatResult.Strikeout && fielderShift.Position == FieldPosition.Catcher && touchresult == TouchAttributes.Caught;
            if (_game is PracticeSession)
            {
                if (wasCaught)
                {
                    pitchEvent.CatcherFielderAction = pitchEvent.AddFielderAction(fielderShift);
                    pitchEvent.CatcherFielderAction.TouchAttributes = TouchAttributes.Caught;
                    result = pitchEvent.CatcherFielderAction;
                }
                else
                {
                    result = pitchEvent.AddFielderAction(fielderShift);
                }
            }
            else
            {
                if (wasCaught && dbTouch.IsEmpty())
                {
                    pitchEvent.CatcherFielderAction = pitchEvent.AddFielderAction(fielderShift, false);
                    pitchEvent.CatcherFielderAction.TouchAttributes = TouchAttributes.Caught;
                    return pitchEvent.CatcherFielderAction;
                }

                result = pitchEvent.AddFielderAction(fielderShift);
            }

            // Runs for every non-early path, so the practice-session catcher action also receives
            // the remaining touch details.
            result.TouchAttributes = touchresult;
            result.NearestLocation = GetFieldPosition(dbTouch.NearPosition);
            result.FielderErrors = dbTouch.Error.Convert();

            if (dbTouch.Fielded != null)
            {
                result.FielderExtraEfforts = BuildFielderExtraEffort(dbTouch.Fielded.ExtraEffort);
                result.FieldingType = (Model.Games.FieldingType)dbTouch.Fielded.Type;
                result.FielderMovements = BuildFielderMovement(dbTouch.Fielded.Movement);
                result.CutOff = dbTouch.Fielded.Cutoff ?? false;
                result.MaxSpeed = dbTouch.Fielded.Movement.MaxSpeedMph;
                result.TotalDistanceCoveredFeet = dbTouch.Fielded.Movement.TotalDistanceCoveredFeet;
            }

            if (dbTouch.Thrown != null)
            {
                result.PickOffAttemptThrowType = (Model.Games.PickOffAttemptThrowType)dbTouch.Thrown.PickOffAttemptThrowType;
                result.ThrowTypes = dbTouch.Thrown.ThrowTypes.Convert();
                result.ThrowAccuracies = dbTouch.Thrown.LegacyThrowAccuracies.Convert();
                // Throw targets use 1 to 4 with Home as 4, unlike runner bases where Home is 0. An
                // unmapped target leaves ThrowToBase unchanged.
                int? baseIndex = GetFielderBaseIndex(dbTouch.Thrown.ThrowToBase);
                if (baseIndex != null)
                {
                    result.ThrowToBase = baseIndex.Value;
                }
                result.ThrowSpeed = dbTouch.Thrown.ThrowSpeedMph;
            }

            if (dbTouch.Received != null)
            {
                result.ReceiveTypes = dbTouch.Received.ReceiveTypes.Convert();
            }

            if (dbTouch.Tagged != null)
            {
                result.TaggedType = (Model.Games.TaggedType)dbTouch.Tagged.Type;
            }
            return result;
        }

        /// <summary>
        /// Maps a throw target to a base index: First to Third are 1 to 3, Home is 4, and anything
        /// else is null.
        /// </summary>
        private static int? GetFielderBaseIndex(RunnerLocation value)
        {
            switch (value)
            {
                case RunnerLocation.First: return 1;
                case RunnerLocation.Second: return 2;
                case RunnerLocation.Third: return 3;
                case RunnerLocation.Home: return 4;
            }
            return null;
        }

        /// <summary>
        /// Only Caught and Dropped map to a touch attribute. Every other value gives None.
        /// </summary>
        internal static TouchAttributes BuildTouchAttributes(TouchAttribute value)
        {
            switch (value)
            {
                case TouchAttribute.Caught:
                    return TouchAttributes.Caught;
                case TouchAttribute.Dropped:
                    return TouchAttributes.Dropped;
            }
            return TouchAttributes.None;
        }

        /// <summary>
        /// Combines an accuracy record into flags. For example, on target and high gives OnTarget |
        /// High. A null record, or one with nothing set, stays Unknown.
        /// </summary>
        private static ThrowAccuracy BuildThrowAccuracy(Source.ThrowAccuracy value)
        {
            ThrowAccuracy result = ThrowAccuracy.Unknown;
            if (value == null)
                return result;

            if (value.OnTarget)
            {
                result |= ThrowAccuracy.OnTarget;
            }
            switch (value.LeftRight)
            {
                case LeftRight.Right:
                    result |= ThrowAccuracy.WideRight;
                    break;
                case LeftRight.Left:
                    result |= ThrowAccuracy.WideLeft;
                    break;
            }
            switch (value.HighLow)
            {
                case HighLow.High:
                    result |= ThrowAccuracy.High;
                    break;
                case HighLow.Low:
                    result |= ThrowAccuracy.Low;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Each extra-effort flag set on the record adds its model flag, so diving and sliding give
        /// Diving | Sliding. A null record gives None.
        /// </summary>
        public static FieldingExtraEfforts BuildFielderExtraEffort(FieldedExtraEffort value)
        {
            FieldingExtraEfforts result = FieldingExtraEfforts.None;
            if (value == null)
            {
                return result;
            }

            if (value.Barehanded)
            {
                result |= FieldingExtraEfforts.Barehanded;
            }
            if (value.Diving)
            {
                result |= FieldingExtraEfforts.Diving;
            }
            if (value.Jumping)
            {
                result |= FieldingExtraEfforts.Jumping;
            }
            if (value.Lunging)
            {
                result |= FieldingExtraEfforts.Lunging;
            }
            if (value.Sliding)
            {
                result |= FieldingExtraEfforts.Sliding;
            }
            return result;
        }

        /// <summary>
        /// Each movement flag adds a direction, so moving in and left gives ComingIn | GoingLeft.
        /// Nothing set stays Unknown.
        /// </summary>
        public static FieldingDirections BuildFielderMovement(FieldedMovement value)
        {
            FieldingDirections result = FieldingDirections.Unknown;

            if (value.MovingIn)
            {
                result |= FieldingDirections.ComingIn;
            }
            if (value.MovingBack)
            {
                result |= FieldingDirections.GoingBack;
            }
            if (value.MovingLeft)
            {
                result |= FieldingDirections.GoingLeft;
            }
            if (value.MovingRight)
            {
                result |= FieldingDirections.GoingRight;
            }
            if (value.Comebacker)
            {
                result |= FieldingDirections.AtDefenderCombacker;
            }

            return result;
        }

        private void TryToBuildFielders(IPitchEvent pitchEvent, IEnumerable<Touch> dbFielders)
        {
            try
            {
                BuildFielders(pitchEvent, dbFielders);
            }
            catch (Exception ex)
            {
                ReportError($"Failed to build fielders for event num {pitchEvent.EventNum}.", ex, pitchEvent, dbFielders);
            }
        }

        /// <summary>
        /// Builds fielder actions in touch order. Touches without a fielder, or without both a
        /// fielder id and a game-player reference id, are skipped. A touch by the same fielder as
        /// the touch before only adds its errors to the last action.
        /// </summary>
        private void BuildFielders(IPitchEvent pitchEvent, IEnumerable<Touch> dbFielders)
        {
            if (dbFielders == null)
                return;

            Touch lastFielder = null;
            // Counted over all touches, including ones skipped below.
            int numOfFielderActions = dbFielders.Count();
            foreach (Touch dbTouch in dbFielders.OrderBy(f => f.TouchOrder))
            {
                if (dbTouch?.Fielder == null)
                    continue;

                if (!string.IsNullOrEmpty(dbTouch.Fielder.Id) && !string.IsNullOrEmpty(dbTouch.Fielder.GamePlayerRef?.Id))
                {
                    // Merges a repeat touch by the same fielder into the previous action instead
                    // of adding a second one.
                    if (lastFielder?.Fielder?.Id == dbTouch.Fielder.Id && pitchEvent.FielderActions.Any())
                    {
                        pitchEvent.FielderActions.Last().FielderErrors |= dbTouch.Error.Convert();
                    }
                    else
                    {
                        TryToBuildFielder(pitchEvent, dbTouch, numOfFielderActions);
                    }
                }
                lastFielder = dbTouch;
            }
        }

        /// <summary>
        /// Instance shortcut that reports every builder error against this game at fatal severity.
        /// </summary>
        protected void ReportError(string message, Exception error = null, params object[] data)
        {
            GameBuilderBase.ReportError(_game, GameErrorSeverity.Fatal, message, error, data);
        }
    }
}
