/*
 * Turns a stored practice session and its events into a MultiGameGame model. The static
 * BuildPracticeSession creates the game from the session record. An instance holding that game and
 * its events then fills it when BuildSessionDetails is called. Each event is placed in an inning
 * half and an at-bat, added as the matching event type, and then given details, outs and base
 * running. Each stage catches its own exceptions and records a warning in the game's Errors, so
 * one bad event does not stop the others.
 */
using System.Linq;
using Splat;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.DataContracts.Baseball.Practice;
using Pelberia.Baseball.DataContracts.Source;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using EventType = LanvaLix.Baseball.Consolidated.Source.EventType;
using PracticeSessionType = LanvaLix.Baseball.Practice.PracticeSessionType;
using PracticeSession = Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeSession;
using RunnerLocation = LanvaLix.Baseball.Consolidated.Source.RunnerLocation;
using LineupEntry = Pelberia.Baseball.DataContracts.Source.LineupEntry;

namespace Pelberia.Baseball.Data;

internal sealed class MultiSessionBuilder : GameBuilderBase
{
    /// <summary>
    /// Resolved through Splat's locator the first time Value is read, which happens during the
    /// first landing-location build, not when the class loads.
    /// </summary>
    private readonly static Lazy<IConfigurationProvider> ConfigurationProvider = new(() => Locator.Current.GetService<IConfigurationProvider>());

	/// <summary>
	/// Enumerated once, in order, by BuildSessionDetails; every built event is added into _game,
	/// which this builder changes in place.
	/// </summary>
	private readonly IEnumerable<PracticeEventEntity> _rEvents;
    private readonly MultiGameGame _game;


    internal MultiSessionBuilder(DataSourceType dataSource, MultiGameGame game, IEnumerable<PracticeEventEntity> rEvents)
        : base(dataSource)
    {
		_game = game;
		_rEvents = rEvents;
    }

    /// <summary>
    /// Returns null for a null session. Away and home runs are taken from the line score only for
    /// sim-game sessions that have one; otherwise both are 0.
    /// </summary>
    internal static MultiGameGame BuildPracticeSession(PracticeSession dbSession, PracticeSessionGroup[] groups = null)
    {
        if (dbSession == null) return null;

        // The session type is mapped to the model enum by name, so the two PracticeSessionType
        // enums must share member names; DoubleHeader is set by a numeric cast, and groups stays
        // null unless passed.
        var game = new MultiGameGame(
            ModelBuilder.BuildEntityId(dbSession),
            ModelBuilder.BuildEntityId(dbSession.Sport),
            ModelBuilder.BuildGameDate(dbSession.Date),
            ModelBuilder.BuildTeam(dbSession.AwayTeam, dbSession.League),
            ModelBuilder.BuildTeam(dbSession.HomeTeam, dbSession.League),
            ModelBuilder.BuildSeason(dbSession.Season, dbSession.League),
            null,
            ModelBuilder.BuildOwner(dbSession.Owner),
            dbSession.Type == PracticeSessionType.SimGame && dbSession.LineScore != null ? dbSession.LineScore.Runs.Away : 0,
            dbSession.Type == PracticeSessionType.SimGame && dbSession.LineScore != null ? dbSession.LineScore.Runs.Home : 0,
            ModelBuilder.BuildTrainingWorkoutLabelsFlat(dbSession.Labels).ToList(),
            dbSession.PitchComAwayTeam,
            dbSession.PitchComHomeTeam,
            dbSession.Type.ToEnumByName<Model.Practice.PracticeSessionType>(),
            null)
        {
            DoubleHeader = (DoubleHeader)dbSession.DoubleHeader,
            SessionGroups = groups,
        };

        return game;
    }

    /// <summary>
    /// Inning and at-bat are found or created, so all events of one plate appearance land in the
    /// same MultiGameAtBat; at-bat details and landing location are rebuilt for every such event.
    /// </summary>
    private void AddAtBatEvent(PracticeEventEntity dbSessionEvent)
    {
        var inning = _game.GetOrAddInning(dbSessionEvent.Inning);
        // InningTop selects the top half, otherwise the bottom; the at-bat is looked up by EventId
        // and the plate appearance number within that half.
        var ab = (dbSessionEvent.InningTop ? inning.Top : inning.Bottom).GetOrAddAtBat(dbSessionEvent.EventId, dbSessionEvent.InningHalfPlateAppearanceNumber);

        TryToBuildAtBatDetails(ab, dbSessionEvent);
        TryToBuildLandingLocation(ab, dbSessionEvent.Contact);

        MultiGameAtBatEventBase abEventBase;
        // Pickoff is the only case added without a pitch number. An unlisted type throws here and
        // is reported by TryToAddAtBatEvent, so the at-bat may already exist with details but
        // without this event.
        switch (dbSessionEvent.EventType)
        {
            case EventType.Pitch:
                abEventBase = ab.AddPitch(dbSessionEvent.IndexInPlateAppearance, dbSessionEvent.PitchNumInPlateAppearance);
                break;
            case EventType.Pickoff:
                abEventBase = ab.AddPickOffEvent(dbSessionEvent.IndexInPlateAppearance);
                break;
            case EventType.Balk:
                abEventBase = ab.AddBalk(dbSessionEvent.IndexInPlateAppearance, dbSessionEvent.PitchNumInPlateAppearance);
                break;
            case EventType.RunnerLeftEarly:
                abEventBase = ab.AddRunnerLeftEarly(dbSessionEvent.IndexInPlateAppearance, dbSessionEvent.PitchNumInPlateAppearance);
                break;
            case EventType.Challenge:
                abEventBase = ab.AddChallenge(dbSessionEvent.IndexInPlateAppearance, dbSessionEvent.PitchNumInPlateAppearance);
                break;
            case EventType.InterruptionOfPlay:
                abEventBase = ab.AddInterruptionOfPlay(dbSessionEvent.IndexInPlateAppearance, dbSessionEvent.PitchNumInPlateAppearance);
                break;
            case EventType.Other:
                abEventBase = ab.AddOther(dbSessionEvent.IndexInPlateAppearance, dbSessionEvent.PitchNumInPlateAppearance);
                break;
            default:
                throw new NotSupportedException<EventType>(dbSessionEvent.EventType);
        }

        // Set after the switch because the event object exists only once its type has been chosen.
        abEventBase.IsAutomaticallyCreated = dbSessionEvent.IsAutomaticallyCreated;

        TryToBuildEventDetails(abEventBase, dbSessionEvent);
        TryToBuildEventOuts(abEventBase, dbSessionEvent);

        // Only MultiGameEvent instances carry base running; other event kinds stop after outs are
        // set.
        if (abEventBase is MultiGameEvent mge)
        {
            TryToBuildBaseRunnings(mge, dbSessionEvent);
        }
    }

    private void TryToBuildEventDetails(MultiGameAtBatEventBase abEventBase, PracticeEventEntity dbSessionEvent)
    {
        try
        {
            abEventBase.BuildEventDetails(dbSessionEvent);
        }
        catch (Exception ex)
        {
            ReportError(_game.Errors, GameErrorSeverity.Warning, "Failed to build multi-session at bat details.", ex, dbSessionEvent);
        }
    }

    private void TryToBuildAtBatDetails(MultiGameAtBat ab, PracticeEventEntity dbSessionEvent)
    {
        try
        {
            ab.BuildAtBatDetails(dbSessionEvent);
        }
        catch (Exception ex)
        {
            ReportError(_game.Errors, GameErrorSeverity.Warning, "Failed to build multi-session at bat details.", ex, dbSessionEvent);
        }
    }

    private void TryToBuildLandingLocation(MultiGameAtBat ab, Contact dbContact)
    {
        try
        {
            // Reading Value here triggers the lazy locator lookup, and the IsBaseball flag it
            // returns is passed into the landing-location build.
            ab.BuildLandingLocation(ConfigurationProvider.Value.IsBaseball, dbContact);
        }
        catch (Exception ex)
        {
            ReportError(_game.Errors, GameErrorSeverity.Warning, "Failed to build at bat landing locations.", ex, dbContact);
        }
    }

    /// <summary>
    /// Each event goes through its own try block, so a failure on one event is reported and the
    /// loop continues with the next.
    /// </summary>
    private void TryToBuildAtBatEvents()
    {
        foreach (var dbSessionEvent in _rEvents)
        {
            TryToAddAtBatEvent(dbSessionEvent);
        }
    }

	private void TryToAddAtBatEvent(PracticeEventEntity dbSessionEvent)
	{
		try
		{
			AddAtBatEvent(dbSessionEvent);
		}
		catch (Exception ex)
		{
			ReportError(_game.Errors, GameErrorSeverity.Warning, "Failed to build multi-session event.", ex, dbSessionEvent);
		}
	}

    private static void TryToBuildEventOuts(MultiGameAtBatEventBase abEventBase, PracticeEventEntity dbSessionEvent)
    {
        // A plain copy of the outs recorded before the event, so unlike the other stages it has no
        // try block.
        abEventBase.OutsCountBefore = dbSessionEvent.PrevOuts;
    }

    /// <summary>
    /// Adds the batter's own movement only on the last pitch of the at-bat, and only when the event
    /// lists no movement that starts at Batting or belongs to the batter, so it never duplicates
    /// one added from AllMovements.
    /// </summary>
    internal static void BuildBatterBaseRunning(MultiGamePitch pitch, PracticeEventEntity dbSessionEvent)
    {
        if (!pitch.IsLastPitchInAtBat) return;
        if (dbSessionEvent.Runners == null) return;
        if (dbSessionEvent.Runners.AllMovements != null
            && dbSessionEvent.Runners.AllMovements.Any(r => r.LocationStart == RunnerLocation.Batting
            || r.Player.EqualsTo(dbSessionEvent.Batter, false))) return;

        var baseRunningType = ConvertBaseRunningType(pitch.AtBat.Result);

        var batterEndBase = dbSessionEvent.Runners.RunnerConfigurationEnd.FindRunnerOnBase(dbSessionEvent.Batter, matchByBatOrder: true);
        // 0 means the batter was not found on the end configuration by batting order. The base
        // implied by the at-bat result is used instead, and 1 when the result gives none. For
        // example, a result with no end base puts the batter on first.
        if (batterEndBase == 0) batterEndBase = pitch.AtBat.Result.GetBatterEndBase() ?? 1;

        // The batter's player is fetched or created through the inning half's DefenseTeam, the
        // same lookup BuildBaseRunnings uses for listed runners.
        pitch.AddBaseRunning((int)RunnerLocation.Batting, batterEndBase, baseRunningType,
            pitch.AtBat.InningHalf.DefenseTeam.GetOrCreatePlayer(dbSessionEvent.Batter));
    }

    /// <summary>
    /// The predicate reads Runners only when it is invoked, so it is built only inside
    /// BuildBaseRunnings' null check on Runners.
    /// </summary>
    private static Func<LineupEntry, bool> GetFindRunnerOnEndBaseCallback(PracticeEventEntity dbSessionEvent)
        => runner => dbSessionEvent.Runners.RunnerConfigurationEnd.HasRunnerOnBase(runner);

    private void BuildBaseRunnings(MultiGameEvent @event, PracticeEventEntity dbSessionEvent)
    {
        if (dbSessionEvent.Runners?.AllMovements != null)
        {
            var findRunnerOnEndBaseCallback = GetFindRunnerOnEndBaseCallback(dbSessionEvent);

            foreach (var baseRun in dbSessionEvent.Runners.AllMovements)
            {
                // The result type is worked out first because an advance on an error changes how
                // GetRunBases derives the start and end bases.
                var baseRunningType = GetBaseRunningResult(@event, baseRun, findRunnerOnEndBaseCallback);
                var (item1, item2) = GameEventsBuilder<Game, BatballEventEntity>.GetRunBases(baseRun, baseRunningType == BaseRunningType.AdvanceUponAnError);
                @event.AddBaseRunning(
                    item1, /* RunnerLocationStart */
                    item2, /* RunnerLocationEnd */
                    baseRunningType /* BaseRunningType */,
                    @event.AtBat.InningHalf.DefenseTeam.GetOrCreatePlayer(baseRun.Player)
                );
            }
        }

        // This runs even when AllMovements is null. If Runners exists but lists no movements, the
        // batter still gets a movement on the last pitch.
        if (@event is MultiGamePitch mgPitch)
        {
            BuildBatterBaseRunning(mgPitch, dbSessionEvent);
        }
    }

    private void TryToBuildBaseRunnings(MultiGameEvent @event, PracticeEventEntity dbSessionEvent)
    {
        try
        {
            BuildBaseRunnings(@event, dbSessionEvent);
        }
        catch (Exception ex)
        {
            ReportError(_game.Errors, GameErrorSeverity.Warning, "Failed to build pitch base running results.", ex, dbSessionEvent);
        }
    }

    internal void BuildSessionDetails()
    {
        // The only step of building details. Errors end up in _game.Errors rather than being
        // thrown to the caller.
        TryToBuildAtBatEvents();
    }
}
