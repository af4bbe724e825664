/*
 * Represents one event inside a multi-game at-bat: who pitched, batted and caught, the ball-strike
 * count and score before it, the runners at its start and end, and any base-running moves recorded
 * for it. The constructor binds the event to its at-bat and index and creates two empty runner
 * sets tied to this event. A BuildEventDetails overload, for either a game event entity or a
 * practice event entity, then fills the shifts, count, score and both runner sets; AddBaseRunning
 * appends runner moves. Properties with private setters stay unset until one of the build
 * overloads runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.DataContracts.Baseball.Practice;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Baseball.Practice;
using PracticeEventEntity = Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeEventEntity;

namespace Pelberia.Baseball.Model.MultiGame;

internal abstract class MultiGameAtBatEventBase : IMultiGameAtBatEventBase
{
    /// <summary>
    /// Base-running moves in the order AddBaseRunning added them; callers see this list only
    /// through the read-only interface collection.
    /// </summary>
    private readonly List<ReadOnlyBaseRunning> _baseRunnings = [];
    private readonly ReadOnlyRunnersOnBases _startRunnersOnBase;
    private readonly ReadOnlyRunnersOnBases _endRunnersOnBase;

    internal MultiGameAtBatEventBase(MultiGameAtBat ab, int atBatEventIndex)
    {
        AtBat = ab;
        AtBatEventIndex = atBatEventIndex;

        // Both runner sets start empty and receive runners only when a BuildEventDetails overload
        // calls BuildRunners on them.
        _startRunnersOnBase = new ReadOnlyRunnersOnBases(this);
        _endRunnersOnBase = new ReadOnlyRunnersOnBases(this);
    }

    public abstract AtBatEventType AtBatEventType { get; }

    public bool IsAutomaticallyCreated { get; set; }
    internal MultiGameAtBat AtBat { get; }

    IReadOnlyAtBat IReadOnlyAtBatEvent.AtBat => AtBat;

    public int AtBatEventIndex { get; }

    public IReadOnlyGamePlayerShift PitcherShift { get; private set; }

    public IReadOnlyGamePlayerShift BatterShift { get; private set; }

    public IReadOnlyGamePlayerShift CatcherShift { get; private set; }

    public IReadOnlyScore ScoreBefore { get; private set; }

    /// <summary>
    /// Neither build overload sets this, so it keeps its default unless other code in the assembly
    /// assigns it.
    /// </summary>
    public int OutsCountBefore { get; internal set; }

    /// <summary>
    /// Stays unset when the source entity carries no count.
    /// </summary>
    public IReadOnlyAtBatCount CountBefore { get; private set; }

    public IReadOnlyRunnersOnBases StartRunnersOnBase => _startRunnersOnBase;

    IReadOnlyRunnersOnBases IReadOnlyAtBatEvent.EndRunnersOnBase => _endRunnersOnBase;

    IReadOnlyCollection<IReadOnlyBaseRunning> IReadOnlyAtBatEvent.BaseRunnings => _baseRunnings;

    /// <summary>
    /// Both CompareTo overloads use the same shared comparer, so event ordering is defined in one
    /// place.
    /// </summary>
    public int CompareTo(IReadOnlyAtBatEvent other) => AtBatEventBase.Comparer.Compare(this, other);
    public int CompareTo(IMultiGameAtBatEventBase other) => AtBatEventBase.Comparer.Compare(this, other);

    IMultiGameAtBat IMultiGameAtBatEventBase.AtBat => AtBat;

    /// <summary>
    /// Overrides pass includeTrackManFields down unchanged; this base build does not read it.
    /// </summary>
    internal virtual void BuildEventDetails(BatballEventEntity dbEvent, bool includeTrackManFields = true)
    {
        var pitcherAbbr = (FieldPosition.Pitcher).GetAbbreviation();
        // The defense lineup's pitcher is used when present; otherwise the first non-null event
        // lineup entry matching the pitcher by position value, fixed position reference id or
        // abbreviation is taken, and null is passed on when nothing matches.
        var pitcherLineupEntry = dbEvent.Defense.Lineup.Pitcher ??
            dbEvent.EventLineup.Where(e => e != null).FirstOrDefault(e => e.Position == Position.Pitcher ||
                                                                          e.PositionRef?.Id == "573d688d080cc2cbe8aecbb7" || // Position/Pitcher
                                                                          e.PositionRef?.Abbr == pitcherAbbr);

        // Pitcher and catcher shifts belong to the defense team and the batter shift to the
        // offense team.
        PitcherShift = ReadOnlyGamePlayerShift.Create(AtBat.InningHalf.DefenseTeam, pitcherLineupEntry);
        BatterShift = ReadOnlyGamePlayerShift.Create(AtBat.InningHalf.OffenseTeam, dbEvent.Batter);

        var catcherAbbr = (FieldPosition.Catcher).GetAbbreviation();
        var catcherLineupEntry = dbEvent.Defense.Lineup.Catcher ??
            dbEvent.EventLineup.Where(e => e != null).FirstOrDefault(e => e.Position == Position.Catcher ||
                                                                          e.PositionRef?.Id == "573d688d080cc2cbe8aecbb6" || // Position/Catcher
                                                                          e.PositionRef?.Abbr == catcherAbbr);
        CatcherShift = ReadOnlyGamePlayerShift.Create(AtBat.InningHalf.DefenseTeam, catcherLineupEntry);

        if (dbEvent.Count != null)
        {
            CountBefore = new ReadOnlyAtBatCount(dbEvent.Count.Balls, dbEvent.Count.Strikes);
        }
        ScoreBefore = new ReadOnlyScore(dbEvent.AwayTeamScore, dbEvent.HomeTeamScore);

        // Start and end runners come from separate configurations on the same entity.
        _startRunnersOnBase.BuildRunners(dbEvent.Runners.RunnerConfigurationStart);
        _endRunnersOnBase.BuildRunners(dbEvent.Runners.RunnerConfigurationEnd);
    }

    /// <summary>
    /// Follows the game overload step for step, except for the batter's team and the pitch-velocity
    /// batting-order reset.
    /// </summary>
    internal virtual void BuildEventDetails(PracticeEventEntity dbSessionEvent)
    {
        var pitcherAbbr = (FieldPosition.Pitcher).GetAbbreviation();
        var pitcherLineupEntry = dbSessionEvent.Defense.Lineup.Pitcher ??
            dbSessionEvent.EventLineup.Where(e => e != null).FirstOrDefault(e => e.Position == Position.Pitcher ||
                                                                                 e.PositionRef?.Id == "573d688d080cc2cbe8aecbb7" || // Position/Pitcher
                                                                                 e.PositionRef?.Abbr == pitcherAbbr);

        PitcherShift = ReadOnlyGamePlayerShift.Create(AtBat.InningHalf.DefenseTeam, pitcherLineupEntry);

        // Only batting practice files the batter under the offense team; every other session type
        // puts the batter under the defense team, the same team as pitcher and catcher.
        var team = dbSessionEvent.Session.Type == PracticeSessionType.BattingPractice
            ? AtBat.InningHalf.OffenseTeam
            : AtBat.InningHalf.DefenseTeam;
        // The reset writes to the entity itself before the shift is created, so later readers of
        // that entity also see batting order 0.
        if (dbSessionEvent.Session.Type == PracticeSessionType.PitchVelocity)
        {
            dbSessionEvent.Batter.BattingOrder = 0;
        }
        BatterShift = ReadOnlyGamePlayerShift.Create(team, dbSessionEvent.Batter);

        var catcherAbbr = (FieldPosition.Catcher).GetAbbreviation();
        var catcherLineupEntry = dbSessionEvent.Defense.Lineup.Catcher ??
           dbSessionEvent.EventLineup.Where(e => e != null).FirstOrDefault(e => e.Position == Position.Catcher ||
                                                                                e.PositionRef?.Id == "573d688d080cc2cbe8aecbb6" || // Position/Catcher
                                                                                e.PositionRef?.Abbr == catcherAbbr);

        CatcherShift = ReadOnlyGamePlayerShift.Create(AtBat.InningHalf.DefenseTeam, catcherLineupEntry);

        if (dbSessionEvent.Count != null)
        {
            CountBefore = new ReadOnlyAtBatCount(dbSessionEvent.Count.Balls, dbSessionEvent.Count.Strikes);
        }
        ScoreBefore = new ReadOnlyScore(dbSessionEvent.AwayTeamScore, dbSessionEvent.HomeTeamScore);

        _startRunnersOnBase.BuildRunners(dbSessionEvent.Runners.RunnerConfigurationStart);
        _endRunnersOnBase.BuildRunners(dbSessionEvent.Runners.RunnerConfigurationEnd);
    }

    /// <summary>
    /// Appends one runner move without checking the base numbers, so repeated calls with the same
    /// values add duplicate entries.
    /// </summary>
    internal void AddBaseRunning(int startBase, int endBase, BaseRunningType result, IReadOnlyGamePlayer runner)
    {
        _baseRunnings.Add(new ReadOnlyBaseRunning(startBase, endBase, result, runner));
    }
}
