/*
 * Turns event rows into a MultiGameGame model. BuildGame makes the game header from either a
 * stored game or a game reference. A builder made with that game and its rows then runs
 * BuildGameDetails, which walks every row: it finds or adds the inning, the half-inning and the
 * at-bat, adds one event of the row's type, and fills in details, outs and base running. The
 * builder's only shared state is the game being filled. TryToBuildVideoEvents groups mixed rows by
 * data source and game, runs one builder per group and gathers the events of all games.
 */
using System.Runtime.CompilerServices;

using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Configuration;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;

using BatballEventEntity = Pelberia.Baseball.DataContracts.BatballEventEntity;
using GameRef = Pelberia.Baseball.DataContracts.GameRef;
using LineupEntry = Pelberia.Baseball.DataContracts.Source.LineupEntry;

using Pelberia.Baseball.DataBuilders;

using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.DataContracts.Source;
using bcsp = LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Baseball.Consolidated;
using Pelberia.Baseball.DataContracts.Baseball;
using Splat;
using Pelberia.Baseball.Model;

namespace Pelberia.Baseball.Data;

/// <summary>
/// Builds one game's innings, at-bats, events and base running from its event rows. Each failing
/// step is logged in the game's Errors as a Warning and the build goes on with the next step or
/// row.
/// </summary>
internal sealed class MultiGameBuilder : GameBuilderBase
{
    /// <summary>
    /// Enumerated once per BuildGameDetails call, in the order the sequence yields its rows.
    /// </summary>
    private readonly IEnumerable<BatballEventEntity> _rEvents;
    private readonly MultiGameGame _game;
    /// <summary>
    /// Passed to both at-bat and event detail building. In TryToBuildVideoEvents it comes from the
    /// user's TrackMan access for the game.
    /// </summary>
    private readonly bool _includeTrackManFields;
    /// <summary>
    /// Building does not happen here; BuildGameDetails must be called afterwards to fill the game.
    /// </summary>
    internal MultiGameBuilder(DataSourceType dataSource, MultiGameGame game, IEnumerable<BatballEventEntity> rEvents, bool includeTrackManFields) : base(dataSource)
    {
        _game = game;
        _rEvents = rEvents;

        _includeTrackManFields = includeTrackManFields;
    }

    internal static MultiGameGame BuildGame(BatballGame dbGame)
    {
        // A null game yields null rather than throwing. The enum fields below are cast straight
        // from stored integers, so their numeric values must match.
        if (dbGame is null) return null;

        MultiGameGame game = new MultiGameGame(
            dbGame.BuildEntityId(),
            dbGame.Sport.BuildEntityId(),
            ModelBuilder.BuildGameDate(dbGame.Date),
            ModelBuilder.BuildTeam(dbGame.AwayTeam, dbGame.League),
            ModelBuilder.BuildTeam(dbGame.HomeTeam, dbGame.League),
            ModelBuilder.BuildSeason(dbGame.Season, dbGame.League),
            ModelBuilder.BuildCompetition(dbGame.Competition),
            ModelBuilder.BuildOwner(dbGame.Owner),
            dbGame.AwayScore,
            dbGame.HomeScore,
            ModelBuilder.BuildTrainingWorkoutLabelsFlat(dbGame.Labels).ToList())
        {
            DoubleHeader = (DoubleHeader)dbGame.DoubleHeader,
            LogPhase = (LoggingPhase)dbGame.Phase,
            OpsPhase = (Model.Games.OpsPhase)dbGame.OpsPhase,
        };

        // ScheduledInningsCount is set only for a positive innings number; zero or a negative
        // value keeps whatever the game already holds.
        if (dbGame.InningsNumber > 0)
            game.ScheduledInningsCount = dbGame.InningsNumber;

        return game;
    }

    /// <summary>
    /// A game reference has no sport or owner, so the caller supplies them. Scores start at 0 and
    /// labels start empty, and the game number is cast to DoubleHeader.
    /// </summary>
    internal static MultiGameGame BuildGame(GameRef dbGame, DocumentRef sportId, OwnerRef owner)
    {
        if (dbGame is null) return null;

        MultiGameGame game = new MultiGameGame(
            dbGame.BuildEntityId(),
            sportId.BuildEntityId(),
            ModelBuilder.BuildGameDate(dbGame.Date),
            ModelBuilder.BuildTeam(dbGame.AwayTeam, dbGame.League),
            ModelBuilder.BuildTeam(dbGame.HomeTeam, dbGame.League),
            ModelBuilder.BuildSeason(dbGame.SeasonRef, dbGame.League),
            ModelBuilder.BuildCompetition(dbGame.Competition),
            ModelBuilder.BuildOwner(owner),
            0, 0, new List<TrainingWorkoutLabel>())
        {
            DoubleHeader = (DoubleHeader)dbGame.GameNumber,
            LogPhase = (LoggingPhase)dbGame.Phase,
            OpsPhase = (Model.Games.OpsPhase)dbGame.OpsPhase,
        };

        if (dbGame.InningsNumber > 0)
            game.ScheduledInningsCount = dbGame.InningsNumber;

        return game;
    }

    private void AddAtBatEvent(BatballEventEntity dbEvent)
    {
        // The inning is looked up or added by number. InningTop then picks the top or bottom half,
        // where the at-bat is looked up or added with the event id and the plate appearance number
        // within that half.
        var inning = _game.GetOrAddInning(dbEvent.Inning);

        var ab = (dbEvent.InningTop ? inning.Top : inning.Bottom).GetOrAddAtBat(
            dbEvent.EventId,
            dbEvent.InningHalfPlateAppearanceNumber);

        // At-bat details and the landing location are built for every row of the at-bat, so an
        // at-bat with three pitch rows runs both steps three times.
        TryToBuildAtBatDetails(ab, dbEvent);

        TryToBuildLandingLocation(ab, dbEvent.Contact);

        // An unknown event type throws. TryToAddAtBatEvent catches it and reports the row, but the
        // inning and at-bat found or added above remain in the game. A pickoff is the only type
        // added without a pitch number.
        MultiGameAtBatEventBase abEventBase = dbEvent.EventType switch
        {
            bcsp::EventType.Pitch => ab.AddPitch(dbEvent.IndexInPlateAppearance, dbEvent.PitchNumInPlateAppearance),
            bcsp::EventType.Pickoff => ab.AddPickOffEvent(dbEvent.IndexInPlateAppearance),
            bcsp::EventType.AutomaticIntentionalWalk => ab.AddIntentionalWalk(dbEvent.IndexInPlateAppearance, dbEvent.PitchNumInPlateAppearance),
            bcsp::EventType.Balk => ab.AddBalk(dbEvent.IndexInPlateAppearance, dbEvent.PitchNumInPlateAppearance),
            bcsp::EventType.RunnerLeftEarly => ab.AddRunnerLeftEarly(dbEvent.IndexInPlateAppearance, dbEvent.PitchNumInPlateAppearance),
            bcsp::EventType.Challenge => ab.AddChallenge(dbEvent.IndexInPlateAppearance, dbEvent.PitchNumInPlateAppearance),
            bcsp::EventType.InterruptionOfPlay => ab.AddInterruptionOfPlay(dbEvent.IndexInPlateAppearance, dbEvent.PitchNumInPlateAppearance),
            bcsp::EventType.Other => ab.AddOther(dbEvent.IndexInPlateAppearance, dbEvent.PitchNumInPlateAppearance),
            _ => throw new NotSupportedException<bcsp::EventType>(dbEvent.EventType),
        };

        abEventBase.IsAutomaticallyCreated = dbEvent.IsAutomaticallyCreated;
        
        TryToBuildEventDetails(abEventBase, dbEvent);

        TryToBuildEventOuts(abEventBase, dbEvent);

        // Base running is built only for events that are MultiGameEvent; other event kinds stop
        // after their outs are set.
        if (abEventBase is MultiGameEvent eBase)
            TryToBuildBaseRunnings(eBase, dbEvent);
    }

    private void TryToBuildEventDetails(MultiGameAtBatEventBase abEventBase, BatballEventEntity dbEvent)
    {
        try
        {
            abEventBase.BuildEventDetails(dbEvent, _includeTrackManFields);
        }
        catch (Exception ex)
        {
            ReportError(_game.Errors, GameErrorSeverity.Warning, "Failed to build multi-game at bat details.", ex, dbEvent);
        }
    }

    private void TryToBuildAtBatDetails(MultiGameAtBat ab, BatballEventEntity dbPitch)
    {
        try
        {
            ab.BuildAtBatDetails(dbPitch, _includeTrackManFields);
        }
        catch (Exception ex)
        {
            ReportError(_game.Errors, GameErrorSeverity.Warning, "Failed to build multi-game at bat details.", ex, dbPitch);
        }
    }
    
    private void TryToBuildLandingLocation(MultiGameAtBat ab, Contact contact)
    {
        try
        {
            // Whether the sport is baseball comes from configuration and is read on each call.
            ab.BuildLandingLocation(ConfigurationProvider.Value.IsBaseball, contact);
        }
        catch (Exception ex)
        {
            ReportError(_game.Errors, GameErrorSeverity.Warning, "Failed to build at bat landing locations.", ex, contact);
        }
    }
    
    /// <summary>
    /// A row that fails does not stop the loop; the next row is still added.
    /// </summary>
    private void TryToBuildAtBatEvents()
    {
        foreach (BatballEventEntity dbEvent in _rEvents)
            TryToAddAtBatEvent(dbEvent);
    }

    private void TryToAddAtBatEvent(BatballEventEntity dbEvent)
    {
        try
        {
            AddAtBatEvent(dbEvent);
        }
        catch (Exception ex)
        {
            ReportError(_game.Errors, GameErrorSeverity.Warning, "Failed to build multi-game event.", ex, dbEvent);
        }
    }

    /// <summary>
    /// A plain copy of the outs before the event, so no catch is needed.
    /// </summary>
    private static void TryToBuildEventOuts(MultiGameAtBatEventBase abEventBase, BatballEventEntity dbEvent)
    {
        abEventBase.OutsCountBefore = dbEvent.PrevOuts;
    }

    private static void BuildBatterBaseRunning(MultiGamePitch pitch, BatballEventEntity dbEvent)
    {
        // Only the last pitch of an at-bat adds a batter movement, since only then is the at-bat
        // result known.
        if (!pitch.IsLastPitchInAtBat)
            return;

        if (dbEvent.Runners == null)
            return;

        // The batter's move is skipped when the movement list already has the batter or has a
        // runner who starts at bat. This keeps a second batter movement from being added.
        if (dbEvent.Runners.AllMovements != null && dbEvent.Runners.AllMovements.Any(r => r.LocationStart == bcsp::RunnerLocation.Batting || r.Player.EqualsTo(dbEvent.Batter, false)))
            return;

        BaseRunningType baseRunning = ConvertBaseRunningType(pitch.AtBat.Result);
        // Returns the base the batter holds in the ending runner configuration, with 0 meaning not
        // found. For example, a batter found on second gives end = 2. A batter who is not found
        // and whose result names no base falls back to first (1). Start base 0 stands for the
        // batter's box.
        int end = dbEvent.Runners.RunnerConfigurationEnd.FindRunnerOnBase(dbEvent.Batter, true);
        if (end == 0)
            end = pitch.AtBat.Result.GetBatterEndBase() ?? 1;

        pitch.AddBaseRunning(0, end, baseRunning, pitch.AtBat.InningHalf.DefenseTeam.GetOrCreatePlayer(dbEvent.Batter));
    }

    private void BuildBaseRunnings(MultiGameEvent @event, BatballEventEntity dbEvent)
    {
        if (dbEvent.Runners?.AllMovements != null)
        {
            // Lets GetBaseRunningResult ask whether a runner is on some base at the end of the
            // event.
            var findRunnerOnEndBaseCallback = GetFindRunnerOnEndBaseCallback(dbEvent);
            foreach (RunnerMovement dbRunner in dbEvent.Runners.AllMovements)
            {
                var baseRunning = GetBaseRunningResult(@event, dbRunner, findRunnerOnEndBaseCallback);
                // The start and end bases come back as a pair; the flag tells GetRunBases that the
                // result is UnknownOut.
                var basesOfMovement = GameEventsBuilder<Game, BatballEventEntity>.GetRunBases(dbRunner, baseRunning == BaseRunningType.UnknownOut);

                @event.AddBaseRunning(
                    basesOfMovement.Item1,
                    basesOfMovement.Item2,
                    baseRunning,
                    @event.AtBat.InningHalf.DefenseTeam.GetOrCreatePlayer(dbRunner.Player));
            }
        }
        
        // The batter's own movement is added after the listed runners, and only for pitches.
        if (@event is MultiGamePitch pitch)
            BuildBatterBaseRunning(pitch, dbEvent);
    }

    private static Func<LineupEntry, bool> GetFindRunnerOnEndBaseCallback(BatballEventEntity dbEvent)
        => runner => dbEvent.Runners.RunnerConfigurationEnd.HasRunnerOnBase(runner);

    private void TryToBuildBaseRunnings(MultiGameEvent @event, BatballEventEntity dbEvent)
    {
        try
        {
            BuildBaseRunnings(@event, dbEvent);
        }
        catch (Exception ex)
        {
            ReportError(_game.Errors, GameErrorSeverity.Warning, "Failed to build pitch base running results.", ex, dbEvent);
        }
    }

    /// <summary>
    /// Entry point after construction; at present it only adds the at-bat events from the rows.
    /// </summary>
    internal void BuildGameDetails()
    {
        TryToBuildAtBatEvents();
    }

    internal static IEnumerable<IReadOnlyAtBatVideoEvent> TryToBuildVideoEvents(IEnumerable<BatballEventEntity> dbEntities, User loggedInUser)
    {
        var result = new List<IReadOnlyAtBatVideoEvent>();

        // The sport of the first row is used for every group. Empty input gives a null sport and
        // no groups, so an empty list is returned.
        var sportId = dbEntities.FirstOrDefault()?.Sport;

        // Rows without a game are dropped. Grouping on both data source and game id means the same
        // id from two sources builds two separate games.
        var groups = dbEntities
            .Where(e => e.Game != null)
            .GroupBy(g => (g.Datasource.ToBaseballConsolidated(), g.Game.Id));

        foreach (var items in groups)
        {
            var game = BuildGame(items.First().Game, sportId, items.First().Owner);
            // Each builder gets only the rows of its own group.
            var builder = new MultiGameBuilder(items.Key.Item1, game, items, loggedInUser.HasTrackManAccess(game));
            builder.BuildGameDetails();

            result.AddRange(game.Events);
        }

        return result;
    }

    /// <summary>
    /// Resolved from the Splat locator on first use and then reused for every builder.
    /// </summary>
    private static readonly Lazy<IConfigurationProvider> ConfigurationProvider = new(() => Locator.Current.GetService<IConfigurationProvider>()!);
}
