/*
 * Models one at bat as an ordered reactive list of events (pitches, pick-offs, balks, lineup
 * changes, replays and others) inside an inning half. Two derived views of that list keep only the
 * pitch events and only the pitches, sorted by their own counters. Game state such as score, outs,
 * runners, pitcher, batter and lineups is computed on demand from the first or last pitch event
 * here, or by walking to neighbouring at bats through the inning half when this one has none.
 * Every add, insert, remove, replace, merge and split keeps the events' AtBatEventIndex,
 * NumberInAtBat and Pitch.DisplayIndex in step with list order. They also adjust the game-wide
 * PitchEventNumberInGame and TotalPitcherPitchesAfter on later events, and the order of those
 * steps relative to the list change matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reflection;
using System.Threading.Tasks;
using Pelberia.Common;
using Pelberia.Baseball.Model.Practice;
using ReactiveUI;

namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// Identity comes from Entity, while ordering comes from the shared Comparer: inning half
    /// first, then DisplayIndex within it.
    /// </summary>
    public sealed class AtBat : Entity, IComparable<AtBat>, IReadOnlyAtBat, IComparable<IReadOnlyAtBat>
    {
        /// <summary>
        /// Both CompareTo overloads delegate here, so AtBat and read-only views of it sort the same
        /// way.
        /// </summary>
        public static readonly IComparer<IReadOnlyAtBat> Comparer = new AtBatComparer();

        /// <summary>
        /// Cutoff for CheckIsOldFieldPositionFormat: only games dated strictly before it report the
        /// old field position format.
        /// </summary>
        private static readonly DateTime OldFieldPositionDate = new DateTime(2018, 1, 1);
        /// <summary>
        /// The one owned store of events; each event's AtBatEventIndex is expected to equal its
        /// position here, and the derived PitchEvents and Pitches collections follow every change
        /// to it.
        /// </summary>
        private readonly ReactiveList<IAtBatEvent> _events = new ReactiveList<IAtBatEvent>();

        /// <summary>
        /// DisplayIndex is the 1-based position of this at bat in InningHalf.AtBats; the navigation
        /// properties use Take and Skip with it, so it must match that position.
        /// </summary>
        internal AtBat(EntityId id, InningHalf inningHalf, int displayIndex)
            : base(id)
        {
            InningHalf = inningHalf;
            DisplayIndex = displayIndex;

            // Filters to pitch events and orders them by NumberInAtBat, so that counter has to be
            // correct when an event enters the list or the view will sort it into the wrong place.
            PitchEvents = _events.CreateDerivedCollection(
                e => (IPitchEvent)e,
                e => e is IPitchEvent,
                (a, b) => a.NumberInAtBat.CompareTo(b.NumberInAtBat));

            // Only concrete Pitch events appear here, ordered by DisplayIndex; pick-offs, balks
            // and other pitch events count in PitchEvents but not here.
            Pitches = _events.CreateDerivedCollection(
                e => (Pitch)e,
                e => e is Pitch,
                (a, b) => a.DisplayIndex.CompareTo(b.DisplayIndex));
        }

        /// <summary>
        /// Looks a pitch up by its 1-based DisplayIndex, not by list position, and returns null
        /// when no pitch has that index.
        /// </summary>
        public Pitch this[int pitchDisplayIndex]
        {
            get
            {
                if (pitchDisplayIndex < 1)
                    throw new ArgumentOutOfRangeException(nameof(pitchDisplayIndex), pitchDisplayIndex, "Value must be positive.");

                // Fast path for contiguous numbering 1..n: with 5 pitches, index 3 checks
                // Pitches[2] and returns it when its DisplayIndex is 3.
                if (pitchDisplayIndex <= Pitches.Count)
                {
                    var pitchAt = Pitches[pitchDisplayIndex - 1];

                    if (pitchAt.DisplayIndex == pitchDisplayIndex)
                        return pitchAt;
                }

                // Falls back to a linear search when numbering has gaps or the index is beyond the
                // count.
                return Pitches.FirstOrDefault(p => p.DisplayIndex == pitchDisplayIndex);
            }
        }

        public InningHalf InningHalf { get; private set; }
        public int DisplayIndex { get; internal set; }
        public string Description { get; set; }
        public double ExitVelocity { get; set; }
        public AtBatResult Result { get; set; }
        public AtBatResult2 Result2 { get; set; }
        /// <summary>
        /// Backed by a HashSet, so adding the same id twice keeps one entry; MergeEventsToAsync
        /// moves these ids to the target at bat.
        /// </summary>
        public ICollection<DatabaseIdEventInfo> DatabaseEventIds { get; } = new HashSet<DatabaseIdEventInfo>();
        /// <summary>
        /// Coordinates of exactly (0, 0) count as absent, as HasHitFallPosition shows; the same
        /// holds for FieldPosition.
        /// </summary>
        public double HitFallPositionX { get; set; }
        public double HitFallPositionY { get; set; }

        public double FieldPositionX { get; set; }
        public double FieldPositionY { get; set; }
        public HitTrajectory HitTrajectory { get; set; }
        public HitTrajectory HitTrajectoryAuto { get; set; }
        public int RunsBattedIn { get; set; }
        public int EventNum { get; set; }
        public bool Internal { get; set; }

        public IReadOnlyReactiveList<IAtBatEvent> Events => _events;
        public IReadOnlyReactiveList<IPitchEvent> PitchEvents { get; }
        public IReadOnlyReactiveList<Pitch> Pitches { get; }

        public IAtBatEvent FirstEvent => Events.FirstOrDefault();
        public IAtBatEvent LastEvent => Events.LastOrDefault();
        public IPitchEvent FirstPitchEvent => PitchEvents.FirstOrDefault();
        public IPitchEvent LastPitchEvent => PitchEvents.LastOrDefault();
        public Pitch FirstPitch => Pitches.FirstOrDefault();
        public Pitch LastPitch => Pitches.LastOrDefault();

        /// <summary>
        /// Base runnings of all pitch events, flattened in NumberInAtBat order.
        /// </summary>
        public IEnumerable<BaseRunning> BaseRunnings => PitchEvents.SelectMany(p => p.BaseRunnings);

        /// <summary>
        /// Takes the ScoreBefore of the first pitch event in this at bat or any later one in the
        /// game, so an at bat without pitch events borrows the next recorded score; failing that,
        /// the ScoreAfter of the latest earlier pitch event, and finally an empty score.
        /// </summary>
        public IReadOnlyScore ScoreBefore
        {
            get
            {
                // Concatenation is lazy, so later at bats are only walked when this at bat has no
                // pitch events.
                var pitchEvent = PitchEvents.Concat(NextAtBatsInGame.SelectMany(ab => ab.PitchEvents)).FirstOrDefault();
                if (pitchEvent != null)
                    return pitchEvent.ScoreBefore;

                pitchEvent = PreviousPitchEventInGame;
                if (pitchEvent != null)
                    return pitchEvent.ScoreAfter;

                return ReadOnlyScore.Empty;
            }
        }

        /// <summary>
        /// Prefers the next at bat's ScoreBefore, which is the first pitch event found from there
        /// on; only the last at bat of the game uses its own last pitch event, and an empty last at
        /// bat falls back to its own ScoreBefore.
        /// </summary>
        public IReadOnlyScore ScoreAfter
        {
            get
            {
                var nextAtBat = NextAtBatInGame;
                if (nextAtBat != null)
                    return nextAtBat.ScoreBefore;

                var pitchEvent = LastPitchEvent;
                if (pitchEvent != null)
                    return pitchEvent.ScoreAfter;

                return ScoreBefore;
            }
        }

        /// <summary>
        /// Distinct pitch types are sorted by their sort index before grouping; GroupBy keeps
        /// source order inside each group, so types stay sorted within a category and the groups
        /// are then ordered by category.
        /// </summary>
        public IEnumerable<IGrouping<PitchCategory, PitchType>> PitchTypesByCategory
        {
            get
            {
                return Pitches.Select(p => p.PitchType).Distinct()
                    .OrderBy(pt => pt.GetTypeSortIndex(this.IsBaseball())).GroupBy(pt => pt.GetCategory())
                    .OrderBy(g => g.Key);
            }
        }

        /// <summary>
        /// First hand in pitch event order that is not Hand.None; with no such event the default
        /// Hand value is returned.
        /// </summary>
        public Hand PitchHand => PitchEvents.Select(p => p.PitchHand).FirstOrDefault(p => p != Hand.None);
        public Hand BatHand => PitchEvents.Select(p => p.BatHand).FirstOrDefault(p => p != Hand.None);

        /// <summary>
        /// An at bat without pitch events inherits the outs of the previous at bat in the same
        /// half, which itself may recurse back through empty at bats; the first at bat of a half
        /// starts at 0.
        /// </summary>
        public int OutsCountBefore => PitchEvents.IsEmpty ? PreviousAtBatInInningHalf?.OutsCountAfter ?? 0 : FirstPitchEvent.OutsCountBefore;
        /// <summary>
        /// Outs added during this at bat; for example 1 out before the first pitch event and 3
        /// after the last gives 2.
        /// </summary>
        public int OutsCountInAtBat => PitchEvents.IsEmpty ? 0 : LastPitchEvent.OutsCountAfter - FirstPitchEvent.OutsCountBefore;

        /// <summary>
        /// Same inheritance rule as OutsCountBefore when empty, so an empty at bat reports equal
        /// outs before and after.
        /// </summary>
        public int OutsCountAfter
        {
            get
            {
                if (PitchEvents.IsEmpty)
                    return PreviousAtBatInInningHalf?.OutsCountAfter ?? 0;

                return LastPitchEvent.OutsCountAfter;
            }
        }

        /// <summary>
        /// Counts base runnings marked IsScore across all pitch events, including runners other
        /// than the batter.
        /// </summary>
        public int ScoresEarned => PitchEvents.SelectMany(p => p.BaseRunnings).Count(br => br.IsScore);

        public AtBat PreviousAtBatOfSameInningHalfKind => PreviousAtBatsOfSameInningHalfKindReversed.FirstOrDefault();
        /// <summary>
        /// Earlier at bats of this half in order, relying on DisplayIndex being 1-based;
        /// DisplayIndex 3 takes the first two.
        /// </summary>
        public IEnumerable<AtBat> PreviousAtBatsInInningHalf => InningHalf.AtBats.Take(DisplayIndex - 1);

        public IEnumerable<AtBat> PreviousAtBatsInInningHalfReversed
        {
            get
            {
                // Starts at DisplayIndex - 2, the list index of the previous at bat, and stops if
                // that index is outside the list, so a DisplayIndex larger than the list yields
                // nothing instead of throwing.
                for (int i = DisplayIndex - 2; i >= 0 && InningHalf.AtBats.Count > i; i--)
                    yield return InningHalf.AtBats[i];
            }
        }

        public AtBat PreviousAtBatInInningHalf => PreviousAtBatsInInningHalfReversed.FirstOrDefault();

        /// <summary>
        /// Chronological order: all at bats of earlier halves, then earlier at bats of this half.
        /// </summary>
        public IEnumerable<AtBat> PreviousAtBatsInGame =>
            InningHalf.PreviousInningHalves.SelectMany(h => h.AtBats).Concat(PreviousAtBatsInInningHalf);

        /// <summary>
        /// Nearest first: this half backwards, then each earlier half backwards; being an iterator,
        /// FirstOrDefault stops after the first hit.
        /// </summary>
        public IEnumerable<AtBat> PreviousAtBatsInGameReversed
        {
            get
            {
                foreach (var atBat in PreviousAtBatsInInningHalfReversed)
                    yield return atBat;

                foreach (var half in InningHalf.PreviousInningHalvesReversed)
                {
                    foreach (var atBat in half.AtBats.Reverse())
                        yield return atBat;
                }
            }
        }

        /// <summary>
        /// Latest pitch event before this at bat within the same half, skipping earlier at bats
        /// that have none.
        /// </summary>
        public IPitchEvent PreviousPitchEventInInningHalf => PreviousAtBatsInInningHalfReversed
            .SelectMany(ab => ab.PitchEvents.Reverse()).FirstOrDefault();

        /// <summary>
        /// First pitch event in a later at bat of this half, or null.
        /// </summary>
        public IPitchEvent NextPitchEventInInningHalf => NextAtBatsInInningHalf.SelectMany(ab => ab.PitchEvents).FirstOrDefault();

        public AtBat PreviousAtBatInGame => PreviousAtBatsInGameReversed.FirstOrDefault();

        public bool HasHitFallPosition => HitFallPositionX != 0 || HitFallPositionY != 0;

        public bool HasFieldPosition => FieldPositionX != 0 || FieldPositionY != 0;

        /// <summary>
        /// Flags and Notes read the annotations of every event, not only pitch events.
        /// </summary>
        public bool HasFlags => _events.Any(p => p.Annotation.FlagReason != FlagReason.None);

        public IEnumerable<FlagReason> Flags => _events.Where(p => p.Annotation.FlagReason != FlagReason.None)
            .Select(p => p.Annotation.FlagReason);

        public bool HasNotes => _events.Any(p => !string.IsNullOrWhiteSpace(p.Annotation.Notes));
        public IEnumerable<string> Notes => _events.Where(p => !string.IsNullOrWhiteSpace(p.Annotation.Notes)).Select(p => p.Annotation.Notes);

        /// <summary>
        /// Skip(DisplayIndex) drops this at bat and earlier ones, then every at bat of the later
        /// halves follows in order.
        /// </summary>
        public IEnumerable<AtBat> NextAtBatsInGame =>
            InningHalf.AtBats.Skip(DisplayIndex).Concat(InningHalf.NextInningHalves.SelectMany(h => h.AtBats));

        public AtBat NextAtBatInGame => NextAtBatsInGame.FirstOrDefault();

        public IEnumerable<AtBat> NextAtBatsInInningHalf => InningHalf.AtBats.Skip(DisplayIndex);
        public AtBat NextAtBatInInningHalf => NextAtBatsInInningHalf.FirstOrDefault();

        /// <summary>
        /// Inning half abbreviation and DisplayIndex joined by a dot; ParseInfo splits this format
        /// back apart.
        /// </summary>
        public string Abbreviation => String.Join(".", InningHalf.Abbreviation, DisplayIndex);

        /// <summary>
        /// Lineups after the last event of this at bat for whichever team is batting or fielding in
        /// this half.
        /// </summary>
        public IGameTeamLineup EndOffenseLineup => GetEndLineup(InningHalf.OffenseTeam.GameTeamType);
        public IGameTeamLineup EndDefenseLineup => GetEndLineup(InningHalf.DefenseTeam.GameTeamType);

        /// <summary>
        /// Draws only on earlier halves of the same kind as this one plus earlier at bats of this
        /// half; BatterShift and the add methods use it to find the previous batter of the same
        /// kind.
        /// </summary>
        public IEnumerable<AtBat> PreviousAtBatsOfSameInningHalfKind =>
            InningHalf.PreviousInningHalvesOfSameKind.SelectMany(h => h.AtBats).Concat(PreviousAtBatsInInningHalf);

        public IEnumerable<IPitchEvent> PreviousPitchEventsInGame => PreviousAtBatsInGame.SelectMany(ab => ab.PitchEvents);

        public IEnumerable<IPitchEvent> PreviousPitchEventsInGameReversed
            => PreviousAtBatsInGameReversed.SelectMany(ab => ab.PitchEvents.Reverse());

        public IEnumerable<IAtBatEvent> PreviousEventsInGameReversed
            => PreviousAtBatsInGameReversed.SelectMany(ab => ab.Events.Reverse());

        /// <summary>
        /// Latest pitch event anywhere before this at bat in the game.
        /// </summary>
        public IPitchEvent PreviousPitchEventInGame => PreviousPitchEventsInGameReversed.FirstOrDefault();

        /// <summary>
        /// Reverse counterpart of PreviousAtBatsOfSameInningHalfKind;
        /// PreviousAtBatOfSameInningHalfKind takes its first item.
        /// </summary>
        public IEnumerable<AtBat> PreviousAtBatsOfSameInningHalfKindReversed =>
            PreviousAtBatsInInningHalfReversed.Concat(InningHalf.PreviousInningHalvesOfSameKindReversed.SelectMany(h => h.AtBats.Reverse()));

        public IEnumerable<IPitchEvent> PreviousPitchEventsOfSameInningHalfKind =>
            PreviousAtBatsOfSameInningHalfKind.SelectMany(ab => ab.PitchEvents);

        public IEnumerable<IPitchEvent> PreviousPitchEventsOfSameInningHalfKindReversed =>
            PreviousAtBatsOfSameInningHalfKindReversed.SelectMany(ab => ab.PitchEvents.Reverse());

        public IPitchEvent PreviousPitchEventOfSameInningHalfKind =>
            PreviousPitchEventsOfSameInningHalfKindReversed.FirstOrDefault();

        public IEnumerable<Pitch> PreviousPitchesInGame => PreviousAtBatsInGame.SelectMany(ab => ab.Pitches);
        public IEnumerable<Pitch> PreviousPitchesInGameReversed => PreviousAtBatsInGameReversed.SelectMany(ab => ab.Pitches.Reverse());

        public IEnumerable<Pitch> PreviousPitchesOfSameInningHalfKind =>
            PreviousAtBatsOfSameInningHalfKind.SelectMany(ab => ab.Pitches);

        public IEnumerable<Pitch> PreviousPitchesOfSameInningHalfKindReversed =>
            PreviousAtBatsOfSameInningHalfKindReversed.SelectMany(ab => ab.Pitches.Reverse());

        /// <summary>
        /// 1-based ordinal across the game: with earlier halves holding 4 and 3 at bats,
        /// DisplayIndex 2 gives 9.
        /// </summary>
        public int NumberInGame =>
            DisplayIndex + InningHalf.PreviousInningHalves.Sum(h => h.AtBats.Count);

        /// <summary>
        /// When the pitcher changed during the at bat, ShouldCreditFirstPitcher on the count after
        /// the first pitcher's last event, together with Result, decides between the first and the
        /// last pitcher. With no pitch events, bullpen sessions use SessionPitcher and others use
        /// the starting pitcher after initial substitutions, then the previous same-kind at bat's
        /// pitcher; the result can be null.
        /// </summary>
        public IGamePlayerShift PitcherShift
        {
            get
            {
                if (!PitchEvents.IsEmpty)
                {
                    // Shortcut for the common case where no pitch event has a different pitcher
                    // shift from the first one.
                    if (PitchEvents.Count(pe => pe.PitcherShift != FirstPitchEvent.PitcherShift) == 0) // Optimization: Check PitchEvents.Count(pitcher changed) first
                        return FirstPitchEvent.PitcherShift;

                    if (PitchEvents.Last(pe => pe.PitcherShift == FirstPitchEvent.PitcherShift)
                        .CountAfter.ShouldCreditFirstPitcher(Result))
                    {
                        //Credit to start pitcher when his last event already decided the at bat (e.g. a sacrifice)
                        //before the pitching change
                        return FirstPitchEvent.PitcherShift;
                    }
                    else
                    {
                        return LastPitchEvent.PitcherShift;
                    }
                }
                else if (InningHalf.Inning.Game.IsPracticeSessionOfType(PracticeSessionType.Bullpen))
                {
                    return SessionPitcher;
                }
                else
                {
                    // The start lineup is taken after any leading lineup changes of this at bat,
                    // so a pitching change made before the first pitch is included.
                    var startPitcher = GetStartLineup(InningHalf.DefenseTeam.GameTeamType, true)[FieldPosition.Pitcher]
                        .FirstOrDefault(); // Assuming that the start pitcher cannot be edited.
                    if (startPitcher == null)
                    {
                        // Edge case: replace all may remove all pitches in af away at bat
                        var pitcher = PreviousAtBatOfSameInningHalfKind?.PitcherShift;
                        return pitcher;
                    }
                    return startPitcher;
                }
            }
        }

        /// <summary>
        /// Mirrors PitcherShift: a mid at bat batter change credits the first batter only for a
        /// strikeout whose deciding count ShouldCreditStrikeoutToFirstBatter accepts, and every
        /// other result goes to the last batter. Without pitch events the batter is derived from
        /// the previous same-kind at bat and the lineup order.
        /// </summary>
        public IGamePlayerShift BatterShift
        {
            get
            {
                if (!PitchEvents.IsEmpty)
                {
                    // No pitch event has a different batter shift from the first, so there is
                    // nothing to choose.
                    if (PitchEvents.Count(pe => pe.BatterShift != FirstPitchEvent.BatterShift) == 0)
                        return FirstPitchEvent.BatterShift;

                    if (Result == AtBatResult.Strikeout)
                    {
                        if (PitchEvents.Last(pe => pe.BatterShift == FirstPitchEvent.BatterShift)
                            .CountAfter.ShouldCreditStrikeoutToFirstBatter())
                        {
                            //Credit to start batter when last pitch "first" event is such where strikeout should be credited
                            return FirstPitchEvent.BatterShift;
                        }
                        return LastPitchEvent.BatterShift;
                    }
                    return LastPitchEvent.BatterShift;
                }

                var prevAtBat = PreviousAtBatOfSameInningHalfKind;

                // First at bat of its kind: the first starting lineup shift with a positive
                // BatOrder.
                if (prevAtBat == null)
                    return InningHalf.OffenseTeam.StartingLineup.FirstOrDefault(sh => sh.BatOrder > 0);

                // When the previous at bat ended the half on a pick-off whose base runnings
                // include a PickOff result, the same batter is returned instead of advancing the
                // order; this check runs before the practice session check.
                if (prevAtBat.OutsCountAfter >= 3)
                {
                    // Exit on pick off at third resulting to third out
                    if (prevAtBat.LastPitchEvent is IPickOffEvent pickOff && pickOff.PickOffType == PickOffEventType.PickOff)
                    {
                        if (pickOff.BaseRunnings.Any(br => br.Result == BaseRunningType.PickOff))
                        {
                            return prevAtBat.LastPitchEvent.BatterShift;
                        }
                    }
                }

                // Practice sessions do not follow the batting order and use SessionBatter, which
                // may be null.
                if (InningHalf.Inning.Game.IsPracticeSessionOfType(PracticeSessionType.BattingPractice, PracticeSessionType.Bullpen))
                {
                    return SessionBatter;
                }

                // Otherwise the batter after the previous at bat's batter in the start lineup of
                // this at bat.
                return GetStartLineup(InningHalf.OffenseTeam.GameTeamType, true).GetNextBatter(prevAtBat.BatterShift.BatOrder);
            }
        }

        /// <summary>
        /// The catcher comes from the first pitch event, then from the start lineup after initial
        /// substitutions, then from the previous same-kind at bat, which recurses through empty at
        /// bats; the result may be null.
        /// </summary>
        public IGamePlayerShift StartCatcherShift
        {
            get
            {
                var startCatcher = FirstPitchEvent?.CatcherShift;
                // Assuming that the start catcher cannot be edited.
                if (startCatcher == null)
                {
                    startCatcher = GetStartLineup(InningHalf.DefenseTeam.GameTeamType, true)[FieldPosition.Catcher].FirstOrDefault();
                }
                if (startCatcher == null)
                {
                    // Edge case: replace all may remove all pitches in af away at bat
                    startCatcher = PreviousAtBatOfSameInningHalfKind?.StartCatcherShift;
                }
                return startCatcher;
            }
        }

        /// <summary>
        /// An empty at bat starts with the runners the previous at bat of this half left on base;
        /// the first at bat of a half without pitch events starts with empty bases, without
        /// crossing into other halves.
        /// </summary>
        public IReadOnlyRunnersOnBases StartRunnersOnBase
        {
            get
            {
                if (!PitchEvents.IsEmpty)
                {
                    return FirstPitchEvent.StartRunnersOnBase;
                }
                var prevAtBat = PreviousAtBatInInningHalf;

                return prevAtBat?.EndRunnersOnBase ?? RunnersOnBasesCollection.Empty;
            }
        }

        /// <summary>
        /// An empty at bat ends with the runners it started with.
        /// </summary>
        public IReadOnlyRunnersOnBases EndRunnersOnBase
        {
            get
            {
                if (PitchEvents.IsEmpty)
                {
                    return StartRunnersOnBase;
                }
                return LastPitchEvent.EndRunnersOnBase;
            }
        }

        /// <summary>
        /// Ordinal of the at bat within the whole inning: in the bottom half the top half's count
        /// is added, so DisplayIndex 2 after a top half of 5 at bats gives 7.
        /// </summary>
        public int CountInning
        {
            get
            {
                var count = DisplayIndex;
                if (InningHalf.Kind == InningHalfKind.Bottom)
                {
                    count += InningHalf.Inning.Top.AtBats.Count;
                }

                return count;
            }
        }

        /// <summary>
        /// Skips leading lineup changes and the first event after them, then looks for any later
        /// lineup change: [change, pitch, change] is true, [change, change, pitch] is false,
        /// [pitch, change] is true.
        /// </summary>
        public bool HasMidAtBatSubstitutions => _events.SkipWhile(e => e is CompositeLineupChange).Skip(1).Any(e => e is CompositeLineupChange);

        IReadOnlyInningHalf IReadOnlyAtBat.InningHalf => InningHalf;

        public int PitchesCount => Pitches.Count;

        /// <summary>
        /// Counts pitch events, including pick-offs and balks, rather than all events.
        /// </summary>
        public int EventsCount => PitchEvents.Count;

        /// <summary>
        /// Group id of the earliest event that has a non-empty one, or null.
        /// </summary>
        public string PracticeSessionGroupId => _events
            .Select(e => e.PracticeSessionGroupId)
            .FirstOrDefault(id => !string.IsNullOrEmpty(id));

        /// <summary>
        /// Null when the batter cannot be resolved or has no player.
        /// </summary>
        public string BatterName => BatterShift?.Player?.FullName;

        /// <summary>
        /// If the at bat belongs to a batting practice returns the group by id.
        /// </summary>
        /// <param name="groupId">Group identifier</param>
        public PracticeSessionGroup GetSessionGroupById(string groupId)
        {
            // Returns null for any game that is not a batting practice session, and when no group
            // has this id.
            if (InningHalf.Inning.Game is PracticeSession session && session.PracticeType == PracticeSessionType.BattingPractice)
            {
                return session.Groups.FirstOrDefault(g => g.Id == groupId);
            }

            return null;
        }

        public Player Pitcher => PitcherShift.Player;

        /// <summary>
        /// Players are taken from the inning half's pitches; Distinct keeps the first appearance of
        /// each.
        /// </summary>
        public IEnumerable<Player> InningHalfPitchers
        {
            get
            {
                return InningHalf.Pitches.Select(x => x.PitcherShift.Player).Distinct();
            }
        }

        /// <summary>
        /// Collects the at bats of this half whose pitcher has the same BatOrder as this one's, in
        /// DisplayIndex order, and returns this at bat's position among them.
        /// </summary>
        public int GetCurrentAtBatIndexInInningHalf()
        {
            var currentPitcherBatOrder = PitcherShift.BatOrder;

            return InningHalf.AtBats
                .Where(x => x.PitcherShift.BatOrder == currentPitcherBatOrder)
                .OrderBy(x => x.DisplayIndex)
                .ToArray().IndexOf(this);
        }

        /// <summary>
        /// Inserts a new Pitch at event position atBatEventIndex, in front of the event now there.
        /// Pitcher, batter and catcher come from the lineups before that event, except in practice
        /// sessions. Later counters are shifted before the insert so the derived views sort
        /// correctly, and game-wide counters are shifted afterwards.
        /// </summary>
        internal Pitch InsertPitchBefore(int atBatEventIndex)
        {
            var eventToInsertBefore = _events[atBatEventIndex];
            // A new Score is used when no earlier event exists in the game.
            var scoreBefore = eventToInsertBefore.PreviousEventInGame?.ScoreAfter ?? new Score();
            var defenseLineup = eventToInsertBefore.GetLineupBefore(InningHalf.DefenseTeam.GameTeamType);

            var pitcher = InningHalf.Inning.Game.IsPracticeSessionOfType(PracticeSessionType.Bullpen)
                ? (SessionPitcher ?? PitcherShift)
                : defenseLineup[FieldPosition.Pitcher].FirstOrDefault();

            // Throws when no pitcher can be found, before anything is changed.
            if (pitcher == null)
            {
                throw new InvalidOperationException($"Cannot add pitch because there is no pitcher in {InningHalf.DefenseTeam.Team} lineup.");
            }

            IPitchEvent nextPitchEvent;

            // The pitch event at or after the insertion point decides the new pitch's numbering
            // and batter.
            var pitchEvent = eventToInsertBefore as IPitchEvent;
            if (pitchEvent != null)
                nextPitchEvent = pitchEvent;
            else
                nextPitchEvent = eventToInsertBefore.NextPitchEventInAtBat;

            Pitch refPitch = null;
            int? newBatterOrder = null;

            if (nextPitchEvent != null)
            {
                // The batter's order slot comes from the following pitch event, so the new pitch
                // belongs to the same batter as the pitch it precedes.
                newBatterOrder = nextPitchEvent.BatterShift.BatOrder;

                if (eventToInsertBefore is Pitch)
                    refPitch = (Pitch)eventToInsertBefore;
                else
                    refPitch = eventToInsertBefore.NextPitchInAtBat;
            }
            else
            {
                // When nothing follows, the previous pitch event in this at bat, or failing that
                // in an earlier same-kind at bat, provides the order slot.
                var prevPitchEvent = eventToInsertBefore.PreviousPitchEventInAtBat ?? PreviousPitchEventOfSameInningHalfKind;

                if (prevPitchEvent != null)
                    newBatterOrder = prevPitchEvent.BatterShift.BatOrder;
            }

            IGamePlayerShift batter;

            // The slot is resolved in the end lineup, so a substitute now in that slot is chosen;
            // with no slot at all, GetNextBatter(0) picks the first batter.
            if (newBatterOrder.HasValue)
                batter = InningHalf.Inning.Game.IsPracticeSessionOfType(
                    PracticeSessionType.BattingPractice, PracticeSessionType.Bullpen)
                    ? (SessionBatter ?? BatterShift)
                    : EndOffenseLineup[newBatterOrder.Value];
            else
                batter = EndOffenseLineup.GetNextBatter(0);

            // The constructor receives the number of pitch events and pitches that precede the new
            // one, as AddPitch does with PitchEvents.Count and Pitches.Count: inserting before the
            // pitch event with NumberInAtBat 3 passes 2. NaN positions mean no location recorded
            // yet.
            var newPitchEvent = new Pitch(
                this,
                atBatEventIndex,
                nextPitchEvent != null ? nextPitchEvent.NumberInAtBat - 1 : PitchEvents.Count,
                refPitch != null ? refPitch.DisplayIndex - 1 : Pitches.Count, pitcher, batter)
            {
                PositionX = Double.NaN,
                PositionY = Double.NaN,
                CatcherShift = defenseLineup[FieldPosition.Catcher].FirstOrDefault()
            };

            // Starts with the event being displaced, so it and every later event move up one slot,
            // and the new pitch takes over the displaced pitch's old numbers.
            foreach (AtBatEventBase e in _events.Skip(atBatEventIndex))
            {
                e.AtBatEventIndex++;
                if (e is PitchEventBase p)
                {
                    p.NumberInAtBat++;

                    if (p is Pitch pitch)
                    {
                        pitch.DisplayIndex++;
                    }
                }
            }

            // The score is set before UpdateFromPreviousEvents runs on the inserted event.
            newPitchEvent.ScoreBefore.Set(scoreBefore);
            _events.Insert(atBatEventIndex, newPitchEvent);

            newPitchEvent.UpdateFromPreviousEvents();

            // Runs after the insert, so only events after the new pitch are renumbered, and only
            // pitches by the same player have their running pitch total raised.
            foreach (var e in newPitchEvent.NextPitchEventsInGame)
            {
                e.PitchEventNumberInGame++;

                if (e is Pitch nextPitch)
                {
                    if (Equals(nextPitch.PitcherShift.Player, pitcher.Player))
                    {
                        nextPitch.TotalPitcherPitchesAfter++;
                    }
                }
            }

            // The new pitch joins the same batting practice group as the event it was inserted
            // before.
            if (InningHalf.Inning.Game.IsPracticeSessionOfType(PracticeSessionType.BattingPractice))
            {
                newPitchEvent.PracticeSessionGroupId = eventToInsertBefore.PracticeSessionGroupId;
            }

            return newPitchEvent;
        }

        /// <summary>
        /// Appends a lineup change at the end; EnsurePracticePitcherAndBatterShift runs before it
        /// joins the list, so the at bat's PitcherShift and BatterShift are computed without it.
        /// </summary>
        public CompositeLineupChange AddLineupChange()
        {
            var lineupChange = new CompositeLineupChange(this, _events.Count);
            EnsurePracticePitcherAndBatterShift(lineupChange);
            _events.Add(lineupChange);
            return lineupChange;
        }

        /// <summary>
        /// Lineup changes are not pitch events, so only AtBatEventIndex of the following events is
        /// shifted; NumberInAtBat and DisplayIndex stay as they are.
        /// </summary>
        internal CompositeLineupChange InsertLineupChange(int atBatEventIndex)
        {
            var lineupChange = new CompositeLineupChange(this, atBatEventIndex);
            EnsurePracticePitcherAndBatterShift(lineupChange);

            foreach (AtBatEventBase e in _events.Skip(atBatEventIndex))
            {
                e.AtBatEventIndex++;
            }

            _events.Insert(atBatEventIndex, lineupChange);
            return lineupChange;
        }

        /// <summary>
        /// Bullpen sessions copy the at bat's current pitcher into a change that has none, and any
        /// practice session copies the current batter, so the change keeps the session players.
        /// </summary>
        private void EnsurePracticePitcherAndBatterShift(CompositeLineupChange lineupChange)
        {
            if (lineupChange.PitcherShift == null && InningHalf.Inning.Game.IsPracticeSessionOfType(PracticeSessionType.Bullpen))
            {
                lineupChange.SessionPitcher = PitcherShift;
            }

            if (lineupChange.BatterShift == null && InningHalf.Inning.Game.AggregateRootType == AggregateRootType.PracticeSession)
            {
                lineupChange.SessionBatter = BatterShift;
            }
        }

        /// <summary>
        /// Chooses players for an event appended at the end. The pitcher and catcher come from the
        /// end defense lineup. The batter is taken from the last pitch event's order slot in the
        /// end lineup, which picks up a substitute in that slot; in an empty at bat it is the next
        /// batter after the previous same-kind at bat's batter, or the first batter.
        /// </summary>
        private void GetPitcherBatterCatcher(out IGamePlayerShift pitcher, out IGamePlayerShift batter, out IGamePlayerShift catcher)
        {
            var practiceBullpenSession = InningHalf.Inning.Game.IsPracticeSessionOfType(PracticeSessionType.Bullpen);

            pitcher = practiceBullpenSession
                ? (SessionPitcher ?? PitcherShift)
                : EndDefenseLineup[FieldPosition.Pitcher].FirstOrDefault();

            var prevEvent = LastPitchEvent;
            if (prevEvent != null)
            {
                // The practice session branch applies only when this at bat already has a pitch
                // event.
                batter = InningHalf.Inning.Game.IsPracticeSessionOfType(
                    PracticeSessionType.BattingPractice, PracticeSessionType.Bullpen)
                    ? (SessionBatter ?? BatterShift)
                    : EndOffenseLineup[prevEvent.BatterShift.BatOrder];
            }
            else
            {
                prevEvent = PreviousPitchEventOfSameInningHalfKind;
                batter = (prevEvent != null ? EndOffenseLineup.GetNextBatter(prevEvent.BatterShift.BatOrder) : EndOffenseLineup.GetNextBatter(0));
            }
            catcher = EndDefenseLineup[FieldPosition.Catcher].FirstOrDefault();
        }

        /// <summary>
        /// Appends a pitch with players from GetPitcherBatterCatcher; UpdateFromPreviousEvents runs
        /// only on request, after catcher and NaN positions are set.
        /// </summary>
        public Pitch AddPitch(bool initializeFromPreviousEvents)
        {
            GetPitcherBatterCatcher(out var pitcher, out var batter, out var catcher);

            var pitch = AddPitch(pitcher, batter);
            pitch.CatcherShift = catcher;
            pitch.PositionX = Double.NaN;
            pitch.PositionY = Double.NaN;
            if (initializeFromPreviousEvents)
            {
                pitch.UpdateFromPreviousEvents();
            }

            return pitch;
        }

        /// <summary>
        /// Both shifts are required; the constructor receives the current event, pitch event and
        /// pitch counts, so the pitch is numbered after everything already present.
        /// </summary>
        public Pitch AddPitch(IGamePlayerShift pitcherShift, IGamePlayerShift batterShift,
            bool shouldUpdateTotalPitcherPitchesAfter = true)
        {
            ModelContract.RequiresArgumentNotNull(pitcherShift != null, nameof(pitcherShift));
            ModelContract.RequiresArgumentNotNull(batterShift != null, nameof(batterShift));

            return AddPitch(() => new Pitch(this, _events.Count, PitchEvents.Count, Pitches.Count, pitcherShift,
                batterShift), shouldUpdateTotalPitcherPitchesAfter);
        }

        private Pitch AddPitch(Func<Pitch> createPitchCallback, bool shouldUpdateTotalPitcherPitchesAfter = true)
        {
            var pitch = createPitchCallback.Invoke();
            AddPitchEvent(pitch, shouldUpdateTotalPitcherPitchesAfter);
            return pitch;
        }

        /// <summary>
        /// The event is added to the list first so that PreviousPitchEventInGame and
        /// NextPitchEventsInGame are resolved from its position. It gets number 1 or the previous
        /// number plus one, and inherits the previous event's ScoreAfter only when one exists.
        /// </summary>
        private void AddPitchEvent(IPitchEvent pitchEvent, bool shouldUpdateTotalPitcherPitchesAfter = true)
        {
            _events.Add(pitchEvent);

            var prevPitchEvent = pitchEvent.PreviousPitchEventInGame;

            if (prevPitchEvent == null)
            {
                pitchEvent.PitchEventNumberInGame = 1;
            }
            else
            {
                pitchEvent.PitchEventNumberInGame = prevPitchEvent.PitchEventNumberInGame + 1;

                pitchEvent.ScoreBefore.Set(prevPitchEvent.ScoreAfter);
            }

            // Later pitch events exist only when this at bat is not the last one in the game; each
            // of them moves up one number.
            foreach (var e in pitchEvent.NextPitchEventsInGame)
            {
                e.PitchEventNumberInGame++;

                // Pick-offs, balks and other non-pitch events still renumber later events but
                // never raise pitch totals.
                if (pitchEvent.PitchEventType != PitchEventType.Pitch)
                    continue; // Only position based on pitches

                if (e is Pitch pitch)
                {
                    // This will means additional heavy calculations (0,05-0,4s) for every pitch - update changed pitches manually
                    if (shouldUpdateTotalPitcherPitchesAfter && Equals(pitch.PitcherShift.Player, pitchEvent.PitcherShift.Player))
                    {
                        pitch.TotalPitcherPitchesAfter++;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same player choice as AddPitch; the chosen catcher is not applied to the
        /// pick-off.
        /// </summary>
        public IPickOffEvent AddPickOffEvent(PickOffEventType eventType, int baseIndex)
        {
            GetPitcherBatterCatcher(out var pitcher, out var batter, out var catcher);

            return AddPickOffEvent(eventType, baseIndex, pitcher, batter);
        }

        /// <summary>
        /// With initialize false the event is only appended: PitchEventNumberInGame and ScoreBefore
        /// are not set and later events are not renumbered.
        /// </summary>
        public IPickOffEvent AddPickOffEvent(PickOffEventType eventType, int baseIndex, IGamePlayerShift pitcherShift, IGamePlayerShift batterShift,
            bool initialize = true)
        {
            ModelContract.RequiresArgumentNotNull(pitcherShift != null, nameof(pitcherShift));
            ModelContract.RequiresArgumentNotNull(batterShift != null, nameof(batterShift));

            // A pick-off type of None and a base outside 1 to 3 are rejected before any change.
            if (eventType == PickOffEventType.None)
                throw new ArgumentOutOfRangeException(nameof(eventType), eventType, $"Value cannot be {PickOffEventType.None}.");
            if (baseIndex < 1 || baseIndex > 3)
                throw new ArgumentOutOfRangeException(nameof(baseIndex), baseIndex,
                    "Value must be between 1 and 3.");

            PickOffEvent pickOffEvent = new PickOffEvent(this, _events.Count, PitchEvents.Count, eventType,
                baseIndex, pitcherShift, batterShift);

            if (initialize)
            {
                AddPitchEvent(pickOffEvent);
            }
            else
            {
                _events.Add(pickOffEvent);
            }

            return pickOffEvent;
        }

        /// <summary>
        /// Same contract as AddPickOffEvent: initialize false skips numbering and score setup.
        /// </summary>
        public Balk AddBalk(IGamePlayerShift pitcherShift, IGamePlayerShift batterShift, bool initialize = true)
        {
            ModelContract.RequiresArgumentNotNull(pitcherShift != null, nameof(pitcherShift));
            ModelContract.RequiresArgumentNotNull(batterShift != null, nameof(batterShift));

            Balk balk = new Balk(this, _events.Count, PitchEvents.Count, pitcherShift, batterShift);

            if (initialize)
            {
                AddPitchEvent(balk);
            }
            else
            {
                _events.Add(balk);
            }

            return balk;
        }

        /// <summary>
        /// Uses the current end-of-at-bat pitcher and batter.
        /// </summary>
        public Balk AddBalk()
        {
            GetPitcherBatterCatcher(out var pitcher, out var batter, out var catcher);

            return AddBalk(pitcher, batter);
        }

        /// <summary>
        /// Same contract as AddBalk for a runner-left-early event.
        /// </summary>
        public RunnerLeftEarly AddRunnerLeftEarly(IGamePlayerShift pitcherShift, IGamePlayerShift batterShift, bool initialize = true)
        {
            ModelContract.RequiresArgumentNotNull(pitcherShift != null, nameof(pitcherShift));
            ModelContract.RequiresArgumentNotNull(batterShift != null, nameof(batterShift));

            RunnerLeftEarly runnerLeftEarly = new RunnerLeftEarly(this, _events.Count, PitchEvents.Count, pitcherShift, batterShift);

            if (initialize)
            {
                AddPitchEvent(runnerLeftEarly);
            }
            else
            {
                _events.Add(runnerLeftEarly);
            }

            return runnerLeftEarly;
        }

        public RunnerLeftEarly AddRunnerLeftEarly()
        {
            GetPitcherBatterCatcher(out var pitcher, out var batter, out var catcher);

            return AddRunnerLeftEarly(pitcher, batter);
        }

        /// <summary>
        /// Same contract as AddBalk for an intentional walk.
        /// </summary>
        public IntentionalWalk AddIntentionalWalk(IGamePlayerShift pitcherShift, IGamePlayerShift batterShift, bool initialize = true)
        {
            ModelContract.RequiresArgumentNotNull(pitcherShift != null, nameof(pitcherShift));
            ModelContract.RequiresArgumentNotNull(batterShift != null, nameof(batterShift));

            IntentionalWalk intentionalWalk = new IntentionalWalk(this, _events.Count, PitchEvents.Count, pitcherShift, batterShift);

            if (initialize)
            {
                AddPitchEvent(intentionalWalk);
            }
            else
            {
                _events.Add(intentionalWalk);
            }

            return intentionalWalk;
        }

        public IntentionalWalk AddIntentionalWalk()
        {
            GetPitcherBatterCatcher(out var pitcher, out var batter, out var catcher);

            return AddIntentionalWalk(pitcher, batter);
        }

        /// <summary>
        /// Replays, challenges, interruptions and other events only take the next event index; no
        /// pitch counter is touched.
        /// </summary>
        public Replay AddReplay()
        {
            Replay replay = new Replay(this, _events.Count);
            _events.Add(replay);
            return replay;
        }

        public Challenge AddChallenge()
        {
            Challenge challenge = new Challenge(this, _events.Count);
            _events.Add(challenge);
            return challenge;
        }

        public InterruptionOfPlay AddInterruptionOfPlay()
        {
            InterruptionOfPlay interruptionOfPlay = new InterruptionOfPlay(this, _events.Count);
            _events.Add(interruptionOfPlay);
            return interruptionOfPlay;
        }

        public OtherEvent AddOtherEvent()
        {
            OtherEvent otherEvent = new OtherEvent(this, _events.Count);
            _events.Add(otherEvent);
            return otherEvent;
        }

        /// <summary>
        /// Removes an event and restores the counters around it. A lineup change first has its
        /// effect reverted; a pitch event with a later pitch event in the half is first
        /// neutralised, so its outs, count and runners stop affecting what follows. Later events in
        /// this at bat are renumbered and recounted, and later at bats have their game-wide numbers
        /// lowered.
        /// </summary>
        internal void RemoveEvent(IAtBatEvent eventToRemove)
        {
            var isLineupChange = false;

            if (eventToRemove.AtBatEventType == AtBatEventType.LineupChange)
            {
                isLineupChange = true;

                // Only a change that actually holds lineup changes is reverted, by reapplying the
                // combined offense and defense lineups from before it.
                if (((eventToRemove as CompositeLineupChange)?.LineupChanges?.Any()).GetValueOrDefault())
                {
                    var lineups = new List<IGamePlayerShiftInfo>();
                    lineups.AddRange(
                        eventToRemove.GetLineupBefore(InningHalf.OffenseTeam.GameTeamType).Concat(eventToRemove.GetLineupBefore(InningHalf.DefenseTeam.GameTeamType)));

                    eventToRemove.ChangeLineupsBefore(lineups);
                }
            }

            var removedPitchEvent = eventToRemove as IPitchEvent;

            if (removedPitchEvent != null && removedPitchEvent.NextPitchEventInInningHalf != null)
            {
                // Snapshots of the old outcome are taken before the event is reset to its starting
                // state, so AutoFixNextPitchEventsAfterUpdate can compare old and new results for
                // the following events.
                var countAfterClone = removedPitchEvent.CountAfter.Clone();
                var outsAfter = removedPitchEvent.OutsCountAfter;
                var runnerShifts = removedPitchEvent.EndRunnersOnBase.Bases.ToDictionary(b => b, b => (IReadOnlyGamePlayerShift)removedPitchEvent.EndRunnersOnBase[b]);

                removedPitchEvent.StartRunnersOnBase.CopyTo(removedPitchEvent.EndRunnersOnBase);

                removedPitchEvent.ClearBaseRunnings();

                removedPitchEvent.OutsCountAfter = removedPitchEvent.OutsCountBefore;
                removedPitchEvent.CountAfter.Balls = removedPitchEvent.CountBefore.Balls;
                removedPitchEvent.CountAfter.Strikes = removedPitchEvent.CountBefore.Strikes;
                removedPitchEvent.AutoFixNextPitchEventsAfterUpdate(countAfterClone, outsAfter, runnerShifts);
            }

            // Returns early when the event is not in this at bat.
            if (!_events.Remove(eventToRemove))
            {
                return;
            }

            // Uses the removed event's old index, which now points to the event that followed it,
            // so every later event moves down one slot.
            foreach (AtBatEventBase e in _events.Skip(eventToRemove.AtBatEventIndex))
            {
                e.AtBatEventIndex--;
            }

            if (isLineupChange)
            {
                return;
            }

            var removedEventPitch = eventToRemove as IPitchEvent;

            if (removedEventPitch == null)
            {
                return;
            }

            var removedPitchEventIsPitch = removedEventPitch as Pitch;
            // Running count replayed from the removed event's CountBefore: each following event
            // starts where the previous one ended, so the next pitch now starts at the removed
            // pitch's starting count.
            IReadOnlyAtBatCount countBefore = removedEventPitch.CountBefore;


            foreach (var e in _events.Skip(eventToRemove.AtBatEventIndex).OfType<PitchEventBase>())
            {
                e.NumberInAtBat--;
                e.PitchEventNumberInGame--;

                // Counts are rebuilt only when a real Pitch was removed; removing a pick-off or
                // balk leaves later counts as they are.
                if (removedEventPitch is Pitch)
                {
                    e.CountBefore.CopyFrom(countBefore);

                    if (e is Pitch pitch)
                    {
                        pitch.DisplayIndex--;
                        // The pitch total drops only for pitches by the same player, and only when
                        // the removed pitch's modifier counted toward totals.
                        if (Equals(pitch.PitcherShift.Player, removedEventPitch.PitcherShift.Player) &&
                            !removedPitchEventIsPitch.Modifier.ShouldIgnoreForCounts())
                        {
                            pitch.TotalPitcherPitchesAfter--;
                        }

                        countBefore = countBefore.Increase(pitch.Result, pitch.Modifier, pitch.IsBunt());
                    }

                    e.CountAfter.CopyFrom(countBefore);
                }
            }

            // Later at bats get their game-wide numbers and pitch totals lowered, but their ball
            // and strike counts are not replayed.
            foreach (var e in NextAtBatsInGame.SelectMany(ab => ab.PitchEvents))
            {
                e.PitchEventNumberInGame -= 1;
                if (removedEventPitch is Pitch && e is Pitch pitch)
                {
                    if (Equals(pitch.PitcherShift.Player, removedEventPitch.PitcherShift.Player) &&
                        !removedPitchEventIsPitch.Modifier.ShouldIgnoreForCounts())
                    {
                        pitch.TotalPitcherPitchesAfter--;
                    }
                }
            }
        }

        public int CompareTo(AtBat other)
        {
            return Comparer.Compare(this, other);
        }

        public int CompareTo(IReadOnlyAtBat other)
        {
            return Comparer.Compare(this, other);
        }

        /// <summary>
        /// With afterInitialSubstitutions the lineup before the first non-lineup event is used, so
        /// leading lineup changes are included; otherwise the lineup before the very first event.
        /// If no such event exists, the lineup after the previous event in the game is used, then
        /// the game's starting lineup for that team. An at bat holding only lineup changes
        /// therefore falls through to the previous event when the flag is set.
        /// </summary>
        public IGameTeamLineup GetStartLineup(GameTeamType teamType, bool afterInitialSubstitutions)
        {
            IAtBatEvent subChange;
            if (afterInitialSubstitutions)
            {
                subChange = _events.FirstOrDefault(e => e.AtBatEventType != AtBatEventType.LineupChange);
            }
            else
            {
                subChange = Events.FirstOrDefault();
            }
            if (subChange != null)
            {
                return subChange.GetLineupBefore(teamType);
            }

            var prevEvent = PreviousEventsInGameReversed.FirstOrDefault();
            if (prevEvent != null)
            {
                return prevEvent.GetLineupAfter(teamType);
            }

            return InningHalf.Inning.Game[teamType].StartingLineup;
        }

        /// <summary>
        /// Lineup after the last event of any kind, including a trailing lineup change; an empty at
        /// bat uses the start lineup.
        /// </summary>
        public IGameTeamLineup GetEndLineup(GameTeamType teamType)
        {
            var eventToCheck = _events.LastOrDefault();

            if (eventToCheck != null)
            {
                return eventToCheck.GetLineupAfter(teamType);
            }

            return GetStartLineup(teamType, true);
        }

        /// <summary>
        /// Insert or edit change lineup event
        /// </summary>
        /// <param name="lineups">List of lineups to change</param>
        /// <returns>Was any changes made</returns>
        public bool ChangeLineups(IEnumerable<IGamePlayerShiftInfo> lineups)
        {
            ModelContract.RequiresArgumentNotNull(lineups != null, nameof(lineups));

            ChangeLineupMode mode;
            // A trailing lineup change is edited in place; otherwise a new one is appended and the
            // teams insert into it.
            var change = _events.LastOrDefault() as CompositeLineupChange;

            if (change == null)
            {
                mode = ChangeLineupMode.Insert;
                change = AddLineupChange();
            }
            else
            {
                mode = ChangeLineupMode.Edit;
            }

            // Each team can report other lineup change events that may now be empty; the set holds
            // each one once before RemoveIfEmpty is called on them.
            var changesToCheckIfEmpty = new HashSet<CompositeLineupChange>();

            InningHalf.OffenseTeam.ChangeLineup(lineups, mode, change, c => changesToCheckIfEmpty.Add(c));
            InningHalf.DefenseTeam.ChangeLineup(lineups, mode, change, c => changesToCheckIfEmpty.Add(c));

            foreach (var c in changesToCheckIfEmpty)
            {
                c.RemoveIfEmpty();
            }

            // Holds the RemoveIfEmpty result for this change; the final return is true only when
            // the change survived.
            var isEmpty = change?.RemoveIfEmpty();

            // In practice sessions a surviving change is stripped of batters on both teams and
            // checked again, so a change that only carried batters is dropped as well.
            if (isEmpty == false && InningHalf.Inning.Game.IsPracticeSessionOfType(PracticeSessionType.BattingPractice, PracticeSessionType.Bullpen))
            {
                // Try to clean up batters too
                change.RemoveAllBatters(InningHalf.OffenseTeam);
                change.RemoveAllBatters(InningHalf.DefenseTeam);

                isEmpty = change.RemoveIfEmpty();
            }

            return !isEmpty ?? false;
        }

        /// <summary>
        /// Locks the event list while it is read; the text shows the abbreviation, the first
        /// event's pitcher and batter surnames, every event's short abbreviation and the result.
        /// </summary>
        public override string ToString()
        {
            lock (_events)
            {
                var first = _events.FirstOrDefault();
                var seq = string.Concat(_events.Select(e => e.ShortAbbreviation));

                return $"{Abbreviation}. {first?.PitcherShift?.Player?.LastName} vs {first?.BatterShift?.Player?.LastName} - {seq} => {Result}";
            }
        }

        /// <summary>
        /// Splits on dots: the first part goes to InningHalf.Parse for inning number and kind, a
        /// missing second part means at bat 1, and a non-numeric second part makes Int32.Parse
        /// throw.
        /// </summary>
        public static Tuple<int, InningHalfKind, int> ParseInfo(string abbreviation)
        {
            var parts = abbreviation.Split('.');

            var inningHalf = InningHalf.Parse(parts[0]);

            int atBat;

            if (parts.Length == 1)
                atBat = 1;
            else
                atBat = Int32.Parse(parts[1]);

            return new Tuple<int, InningHalfKind, int>(inningHalf.Item1, inningHalf.Item2, atBat);
        }

        /// <summary>
        /// Truncates the game: player shifts after the last pitch event kept are removed from both
        /// teams, every later half is cleared, later at bats of this half are removed, and
        /// optionally this at bat too. With removeThis the kept event is the previous at bat's last
        /// pitch event, so a previous at bat must exist.
        /// </summary>
        public void RemoveNextAtBatsInGame(bool removeThis)
        {
            if (removeThis)
            {
                InningHalf.Inning.Game.AwayTeam.RemoveShiftsAfter(PreviousAtBatInGame.LastPitchEvent);
                InningHalf.Inning.Game.HomeTeam.RemoveShiftsAfter(PreviousAtBatInGame.LastPitchEvent);
            }
            else
            {
                InningHalf.Inning.Game.AwayTeam.RemoveShiftsAfter(LastPitchEvent);
                InningHalf.Inning.Game.HomeTeam.RemoveShiftsAfter(LastPitchEvent);
            }

            foreach (var ih in InningHalf.NextInningHalves)
            {
                ih.ClearAtBats();
            }

            // ToArray takes a snapshot because removing at bats changes the collection being
            // walked.
            foreach (var ab in NextAtBatsInInningHalf.ToArray())
            {
                ab.InningHalf.Remove(ab);
            }

            if (removeThis)
            {
                InningHalf.Remove(this);
            }
        }

        /// <summary>
        /// Finds the range of event indices in this at bat that belong to the current batter.
        /// Without pitch events both outputs are -1. The range starts as the first to last
        /// non-lineup event, one slot longer when a pitch event is being added. A pending batter
        /// change outside lineup changes collapses it to the end index. Otherwise a lineup change
        /// inside the range splits it when it puts a player from outside OffenseLineupBefore into
        /// the previous batter's order slot.
        /// </summary>
        public void GetCurrentBatterStartAndEndAtBatEventIndex(int currentEventAtBatEventIndex, bool pendingNonLineupBatterChange, bool addingNewPitchEvent, out int currentBatterAtBatStartEventIndex, out int currentBatterAtBatEndEventIndex)
        {
            if (!PitchEvents.Any())
            {
                currentBatterAtBatStartEventIndex = -1;
                currentBatterAtBatEndEventIndex = -1;
                return;
            }

            currentBatterAtBatStartEventIndex = Events.First(e => !(e is CompositeLineupChange)).AtBatEventIndex;
            currentBatterAtBatEndEventIndex = Events.Last(e => !(e is CompositeLineupChange)).AtBatEventIndex;
            if (addingNewPitchEvent)
            {
                currentBatterAtBatEndEventIndex++;
            }

            var lineupChanges = Events.Where(e => e is CompositeLineupChange).ToArray();
            if (pendingNonLineupBatterChange)
            {
                currentBatterAtBatStartEventIndex = currentBatterAtBatEndEventIndex;
                return;
            }

            if (!lineupChanges.Any())
            {
                return;
            }

            foreach (CompositeLineupChange lineupChange in lineupChanges)
            {
                if (lineupChange.AtBatEventIndex < currentBatterAtBatStartEventIndex ||
                    lineupChange.AtBatEventIndex > currentBatterAtBatEndEventIndex)
                {
                    continue;
                }
                // A change before the first pitch event has no previous batter and cannot split
                // the range.
                if (lineupChange.PreviousPitchEventInAtBat == null)
                {
                    continue;
                }
                // The batter is the same on both sides of the change, so the range is not split.
                if (lineupChange.PreviousPitchEventInAtBat.BatterShift.GamePlayer ==
                    lineupChange.NextPitchEventInAtBat?.BatterShift.GamePlayer)
                {
                    continue;
                }
                var battingOrderChanged = false;

                foreach (var lineup in lineupChange.LineupChanges)
                {
                    if (lineup.Item1?.BatOrder == lineupChange.PreviousPitchEventInAtBat.BatterShift.BatOrder)
                    {
                        if (lineupChange.OffenseLineupBefore.All(lp =>
                            lp.GamePlayer.Id != lineup.Item2?.GamePlayer.Id))
                        {
                            battingOrderChanged = true;
                            break;
                        }
                    }
                }

                if (!battingOrderChanged)
                {
                    continue;
                }

                // The side of the split follows the current event: for [pitch 0, pitch 1, change
                // 2, pitch 3] with a new player entering the previous batter's slot, current index
                // 3 gives start 2 and end 3, current index 1 gives start 0 and end 2, and -1 moves
                // the start.
                if (currentEventAtBatEventIndex == -1 || currentEventAtBatEventIndex > lineupChange.AtBatEventIndex)
                {
                    currentBatterAtBatStartEventIndex = lineupChange.AtBatEventIndex;
                }
                else
                {
                    currentBatterAtBatEndEventIndex = lineupChange.AtBatEventIndex;
                }
            }
        }

        /// <summary>
        /// Swaps an event for one of type TEvent at the same event index and corrects the pitch
        /// counters around it. An event already of type TEvent is returned unchanged, and lineup
        /// changes cannot be replaced. The callback receives the number of preceding pitch events
        /// plus pitcher and batter, taken from the old event when it was a pitch event, from the
        /// lineups when only the new one is, and 0 with nulls otherwise.
        /// </summary>
        private TEvent ReplaceWith<TEvent>(IAtBatEvent eventToReplace,
            Func<int, IGamePlayerShift, IGamePlayerShift, TEvent> createCallback)
            where TEvent : class, IAtBatEvent
        {
            if (eventToReplace is CompositeLineupChange)
            {
                throw new InvalidOperationException(
                    $"{nameof(CompositeLineupChange)} {eventToReplace} cannot be replaced by {typeof(TEvent).Name}.");
            }

            if (eventToReplace is TEvent sameType)
            {
                return sameType;
            }

            var newEvent = default(TEvent);

            if (eventToReplace is IPitchEvent pitchEvent)
            {
                // The new event reuses the old pitch event's slot and players.
                newEvent = createCallback.Invoke(
                    pitchEvent.NumberInAtBat - 1,
                    pitchEvent.PitcherShift,
                    pitchEvent.BatterShift);

                // Replacing a pitch event with a non-pitch event removes one pitch event, so later
                // events in this at bat and in the game move down one number.
                if (!typeof(IPitchEvent).GetTypeInfo().IsAssignableFrom(typeof(TEvent).GetTypeInfo()))
                {
                    foreach (PitchEventBase e in newEvent.NextPitchEventsInAtBat)
                    {
                        e.NumberInAtBat--;
                    }

                    foreach (var e in newEvent.NextPitchEventsInGame)
                    {
                        e.PitchEventNumberInGame--;
                    }
                }

                if (newEvent is IPitchEvent newPitchEvent)
                {
                    pitchEvent.StartRunnersOnBase.CopyTo(newPitchEvent.StartRunnersOnBase);
                    newPitchEvent.ScoreBefore.Set(eventToReplace.ScoreBefore);
                }
            }
            else if (typeof(IPitchEvent).GetTypeInfo().IsAssignableFrom(typeof(TEvent).GetTypeInfo()))
            {
                // A non-pitch event becoming a pitch event gets the pitcher from the defense
                // lineup before it and the batter after the previous same-kind pitch event's order
                // slot, or the first batter.
                var defenseLineup = eventToReplace.GetLineupBefore(InningHalf.DefenseTeam.GameTeamType);
                var offenseEndLineup = eventToReplace.GetLineupBefore(InningHalf.OffenseTeam.GameTeamType);

                var defPitcher = defenseLineup[FieldPosition.Pitcher].FirstOrDefault();

                var nextBatter = offenseEndLineup.GetNextBatter(PreviousPitchEventOfSameInningHalfKind?.BatterShift.BatOrder ?? 0);

                // The new pitch event follows the previous pitch event in this at bat, or is first
                // when there is none.
                newEvent = createCallback.Invoke(eventToReplace.PreviousPitchEventInAtBat?.NumberInAtBat ?? 0, defPitcher, nextBatter);
                var prevPitchEvent = eventToReplace.PreviousPitchEventInGame;

                if (prevPitchEvent == null)
                {
                    (newEvent as IPitchEvent).PitchEventNumberInGame = 1;
                }
                else
                {
                    (newEvent as IPitchEvent).PitchEventNumberInGame = prevPitchEvent.PitchEventNumberInGame + 1;
                }

                // One pitch event is gained, so later numbers move up by one.
                foreach (PitchEventBase e in eventToReplace.NextPitchEventsInAtBat)
                {
                    e.NumberInAtBat++;
                }

                foreach (var e in eventToReplace.NextPitchEventsInGame)
                {
                    e.PitchEventNumberInGame++;
                }

                if (newEvent is IPitchEvent eventAsPitchEvent)
                {
                    // Runners and score are copied only when the old event's start runners are a
                    // RunnersOnBasesCollection.
                    if (eventToReplace.StartRunnersOnBase is RunnersOnBasesCollection bases)
                    {
                        bases.CopyTo(eventAsPitchEvent.StartRunnersOnBase);
                        eventAsPitchEvent.ScoreBefore.Set(eventToReplace.ScoreBefore);
                    }
                }
            }
            else
            {
                newEvent = createCallback.Invoke(0, null, null);
            }

            var pitchToReplace = eventToReplace as Pitch;

            if (pitchToReplace != null)
            {
                // A Pitch replaced by a non-pitch lowers the display index of later pitches in
                // this at bat and the totals of later pitches by the same player in the game,
                // unless the old modifier was ignored for counts; Pitch replaced by Pitch changes
                // neither.
                if (!(newEvent is Pitch))
                {
                    // New event is not even an pitch
                    foreach (var pitch in eventToReplace.NextPitchesInAtBat)
                    {
                        pitch.DisplayIndex--;
                    }

                    foreach (var pitch in eventToReplace.NextPitchesInGame.Where(p =>
                        Equals(p.PitcherShift.Player, pitchToReplace.PitcherShift.Player) &&
                        !pitchToReplace.Modifier.ShouldIgnoreForCounts()))
                    {
                        pitch.TotalPitcherPitchesAfter--;
                    }
                }
            }
            else
            {
                // Old event was not a pitch, update new event
                var resultPitch = newEvent as Pitch;

                if (resultPitch != null)
                {
                    // A new Pitch continues the running total of the latest earlier pitch by the
                    // same player, or starts at 1 when there is none.
                    if (!resultPitch.Modifier.ShouldIgnoreForCounts())
                    {
                        resultPitch.TotalPitcherPitchesAfter = eventToReplace.PreviousPitchesInGameReversed
                            .Where(p => p.PitcherShift.Player.Equals(resultPitch.PitcherShift.Player))
                            .Select(p => p.TotalPitcherPitchesAfter).FirstOrDefault() + 1;
                    }

                    foreach (var pitch in eventToReplace.NextPitchesInAtBat)
                    {
                        pitch.DisplayIndex++;
                    }

                    foreach (var pitch in eventToReplace.NextPitchesInGame.Where(p => Equals(p.PitcherShift.Player, resultPitch.PitcherShift.Player) &&
                        !resultPitch.Modifier.ShouldIgnoreForCounts()))
                    {
                        pitch.TotalPitcherPitchesAfter++;
                    }
                }
            }

            // The slot is reused, so no other AtBatEventIndex changes.
            _events.RemoveAt(eventToReplace.AtBatEventIndex);
            _events.Insert(eventToReplace.AtBatEventIndex, newEvent);

            // Update video asset index
            var oldVideoEvent = eventToReplace as IVideoEvent;

            // Video assets follow the replacement only when both the old and the new event are
            // video events.
            if (oldVideoEvent != null)
            {
                var atVideoEvent = newEvent as IReadOnlyAtBatVideoEvent;
                if (atVideoEvent != null)
                    ((EventAssetsCollection)oldVideoEvent.Assets).MoveAssetsToAnotherEvent(atVideoEvent);
            }

            return newEvent;
        }

        /// <summary>
        /// The display index passed is the previous pitch's DisplayIndex, or 0, which is the number
        /// of pitches before the new one, as in AddPitch.
        /// </summary>
        internal Pitch ReplaceWithPitch(IAtBatEvent eventToReplace)
        {
            return ReplaceWith(eventToReplace, (pitchEventIndex, pitcher, batter) =>
                new Pitch(
                    this,
                    eventToReplace.AtBatEventIndex,
                    pitchEventIndex,
                    eventToReplace.PreviousPitchInAtBat?.DisplayIndex ?? 0,
                    pitcher, batter
                ));
        }

        /// <summary>
        /// Base and type are not checked here as AddPickOffEvent checks them.
        /// </summary>
        internal IPickOffEvent ReplaceWithPickOffEvent(IAtBatEvent eventToReplace, PickOffEventType eventType, int baseIndex)
        {
            return ReplaceWith(eventToReplace, (pitchEventIndex, pitcher, batter) =>
                new PickOffEvent(
                    this,
                    eventToReplace.AtBatEventIndex, pitchEventIndex, eventType, baseIndex, pitcher, batter
                ));
        }

        internal Balk ReplaceWithBalk(IAtBatEvent pitchEvent)
        {
            return ReplaceWith(pitchEvent, (pitchEventIndex, pitcher, batter) =>
                new Balk(
                    this,
                    pitchEvent.AtBatEventIndex, pitchEventIndex, pitcher, batter
                ));
        }

        internal RunnerLeftEarly ReplaceWithRunnerLeftEarly(IAtBatEvent pitchEvent)
        {
            return ReplaceWith(pitchEvent, (pitchEventIndex, pitcher, batter) =>
                new RunnerLeftEarly(
                    this,
                    pitchEvent.AtBatEventIndex, pitchEventIndex, pitcher, batter
                ));
        }

        internal IntentionalWalk ReplaceWithIntentionalWalk(IAtBatEvent pitchEvent)
        {
            return ReplaceWith(pitchEvent, (pitchEventIndex, pitcher, batter) =>
                new IntentionalWalk(
                    this,
                    pitchEvent.AtBatEventIndex, pitchEventIndex, pitcher, batter
                ));
        }

        /// <summary>
        /// Non-pitch replacements ignore the numbering and player arguments of the callback.
        /// </summary>
        internal Replay ReplaceWithReplay(IAtBatEvent pitchEvent)
        {
            return ReplaceWith(pitchEvent, (_, __, ___) => new Replay(this, pitchEvent.AtBatEventIndex));
        }

        internal Challenge ReplaceWithChallenge(IAtBatEvent pitchEvent)
        {
            return ReplaceWith(pitchEvent, (_, __, ___) => new Challenge(this, pitchEvent.AtBatEventIndex));
        }

        internal InterruptionOfPlay ReplaceWithInterruptionOfPlay(IAtBatEvent pitchEvent)
        {
            return ReplaceWith(pitchEvent, (_, __, ___) => new InterruptionOfPlay(this, pitchEvent.AtBatEventIndex));
        }

        internal OtherEvent ReplaceWithOther(IAtBatEvent eventToReplace)
        {
            return ReplaceWith(eventToReplace, (_, __, ___) => new OtherEvent(this, eventToReplace.AtBatEventIndex));
        }

        /// <summary>
        /// Reports mismatches between DisplayIndex and the at bat's position in its half, then
        /// resets DisplayIndex from that position before checking the events. The counter passed by
        /// ref runs across at bats: it is raised before each pitch event is checked, so the first
        /// pitch event of a game is checked against 1 when the caller starts at 0.
        /// </summary>
        internal IEnumerable<string> ValidateIntegrity(ref int pitchEventNumberInGame,
            Dictionary<GamePlayer, int> pitchCountByPitcher)
        {
            List<string> issues = new List<string>();

            if (DisplayIndex < 1)
            {
                issues.Add($"{this}  {nameof(DisplayIndex)} is {DisplayIndex}.");
            }

            if (DisplayIndex > InningHalf.AtBats.Count)
            {
                issues.Add(
                    $"{this} {nameof(DisplayIndex)} {DisplayIndex} >= {InningHalf} {nameof(InningHalf.AtBats)}.Count.");
            }

            if (DisplayIndex >= 1 && DisplayIndex <= InningHalf.AtBats.Count && InningHalf.AtBats[DisplayIndex - 1] != this)
            {
                issues.Add(
                    $"{this} {nameof(DisplayIndex)} = {DisplayIndex} but {InningHalf} Events[{DisplayIndex - 1} = {InningHalf.AtBats[DisplayIndex - 1]}].");
            }

            if (issues.Count > 0)
            {
                // Resetting happens after the checks, so the reported messages show the old value.
                DisplayIndex = InningHalf.AtBats.IndexOf(this) + 1;
            }

            foreach (AtBatEventBase e in Events)
            {
                if (e is IPitchEvent)
                {
                    pitchEventNumberInGame++;
                }

                // The per-pitcher dictionary is shared with every event so running totals carry
                // across at bats.
                issues.AddRange(e.ValidateIntegrity(pitchEventNumberInGame, pitchCountByPitcher));
            }

            return issues;
        }

        public bool IsOldFieldPositionFormat => CheckIsOldFieldPositionFormat(this);
        /// <summary>
        /// Used only by practice sessions, as the fallbacks in PitcherShift, BatterShift and the
        /// add and insert methods.
        /// </summary>
        public IGamePlayerShift SessionPitcher { get; set; }
        public IGamePlayerShift SessionBatter { get; set; }

        /// <summary>
        /// Compares only the game date with the cutoff; the at bat itself plays no part.
        /// </summary>
        public static bool CheckIsOldFieldPositionFormat(IReadOnlyAtBat ab)
        {
            return ab.InningHalf.Inning.Game.Date < OldFieldPositionDate;
        }

        public void Remove()
        {
            InningHalf.Remove(this);
        }

        /// <summary>
        /// Reassigns the owning half only; DisplayIndex and the halves' at bat lists are left
        /// unchanged.
        /// </summary>
        internal void MoveToInningHalf(InningHalf target)
        {
            InningHalf = target;
        }

        /// <summary>
        /// Moves every event to the front of the target, one at a time and back to front, so [A, B,
        /// C] placed before [X] ends as [A, B, C, X]. Lineup changes are not moved: they are
        /// removed here, which reverts their lineup effect, and passed to the callback with their
        /// after lineups so the caller can rebuild them. The callback is awaited for each event in
        /// turn, and database ids move at the end.
        /// </summary>
        public async Task MergeEventsToAsync(AtBat target, Func<IAtBatEvent, IGamePlayerShift[], Task> postProcessEvent)
        {
            var events = _events.ToArray();
            foreach (var e in events.Reverse().Cast<AtBatEventBase>())
            {
                // The owner changes before the removal, so the event already points at the target
                // while it is taken out of this list.
                e.AtBat = target;

                if (e is CompositeLineupChange lineup)
                {
                    // Preserve EntityId in this and move start and end lineups
                    var players = lineup.DefenseLineupAfter.Concat(lineup.OffenseLineupAfter).ToArray();

                    RemoveEvent(e);

                    await postProcessEvent(e, players);
                }
                else
                {
                    _events.Remove(e);
                    target._events.Insert(0, e);

                    // The target is renumbered after each insert at the front, because every event
                    // already there has moved up a slot.
                    UpdateEventIndices(target.Events);

                    // NOTE: Needed when events are added to an existing at bat
                    target._events.Reset();

                    await postProcessEvent(e, null);
                }
            }

            // Both sides are renumbered from list order once all moves are done.
            UpdateEventIndices(_events);
            UpdateEventIndices(target._events);

            MoveDatabaseEventIds(target);
        }

        /// <summary>
        /// Moves the first eventsToTake events to the end of the target in their original order;
        /// lineup changes among them are removed and handed to the callback as in
        /// MergeEventsToAsync. The target's events lose their database ids, since the target is a
        /// new at bat.
        /// </summary>
        public async Task SplitEventsToAsync(AtBat target, int eventsToTake, Func<IAtBatEvent, IGamePlayerShift[], Task> postProcessEvent)
        {
            var events = _events.ToArray();

            bool isLastEventASubstitution = false;

            foreach (var e in events.Take(eventsToTake).Cast<AtBatEventBase>())
            {
                e.AtBat = target;

                if (e is CompositeLineupChange lineup)
                {
                    isLastEventASubstitution = true;

                    // Preserve EntityId in this and move start and end lineups
                    var players = lineup.DefenseLineupAfter.Concat(lineup.OffenseLineupAfter).ToArray();

                    RemoveEvent(e);

                    await postProcessEvent(e, players);
                }
                else
                {
                    _events.Remove(e);
                    target._events.Add(e);

                    // After one or more lineup changes were removed, the target is renumbered once
                    // the next event arrives.
                    if (isLastEventASubstitution)
                    {
                        isLastEventASubstitution = false;
                        UpdateEventIndices(target.Events);
                    }

                    await postProcessEvent(e, null);
                }
            }

            UpdateEventIndices(_events);
            UpdateEventIndices(target._events);

            ClearDbEventIds(target._events);
        }

        private void ClearDbEventIds(IEnumerable<IAtBatEvent> events)
        {
            // Clear the database event ids as the target at bat is a completely new one
            foreach (var e in events)
            {
                if (e is IDatabaseIdEvent id)
                {
                    id.Id = EntityId.Empty;
                }
            }
        }

        /// <summary>
        /// Iterates a snapshot because the set is changed while its entries are moved.
        /// </summary>
        private void MoveDatabaseEventIds(AtBat to)
        {
            foreach (var eventId in DatabaseEventIds.ToArray())
            {
                DatabaseEventIds.Remove(eventId);
                to.DatabaseEventIds.Add(eventId);
            }
        }

        /// <summary>
        /// Rebuilds counters from list order: AtBatEventIndex starts at 0, while NumberInAtBat and
        /// DisplayIndex start at 1 and count only their kinds. For [lineup change, pitch, pick-off,
        /// pitch] that gives event indices 0 to 3, NumberInAtBat 1 to 3 on the last three, and
        /// DisplayIndex 1 and 2 on the two pitches. PitchEventNumberInGame is not touched.
        /// </summary>
        private void UpdateEventIndices(IEnumerable<IAtBatEvent> events)
        {
            int eventIndex = -1;
            int displayIndex = 0;
            int numberInAtBat = 0;

            foreach (AtBatEventBase e in events)
            {
                e.AtBatEventIndex = ++eventIndex;
                if (e is PitchEventBase pitchEvent)
                {
                    pitchEvent.NumberInAtBat = ++numberInAtBat;
                }
                if (e is Pitch pitch)
                {
                    pitch.DisplayIndex = ++displayIndex;
                }
            }
        }

        /// <summary>
        /// Orders at bats by inning half first and by DisplayIndex only within the same half.
        /// </summary>
        private sealed class AtBatComparer : IComparer<IReadOnlyAtBat>
        {
            public int Compare(IReadOnlyAtBat x, IReadOnlyAtBat y)
            {
                var retVal = x.InningHalf.CompareTo(y.InningHalf);

                if (retVal == 0)
                    retVal = x.DisplayIndex.CompareTo(y.DisplayIndex);

                return retVal;
            }
        }
    }
}
