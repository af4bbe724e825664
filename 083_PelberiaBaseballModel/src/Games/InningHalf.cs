/*
 * Represents one half of an inning: an ordered list of at-bats, a stored score, and the rules for
 * which game team bats and which fields. The add, insert, remove and move methods renumber the
 * 1-based display indexes of the other at-bats. When the list becomes or stops being empty, they
 * raise IsEmpty on both this half and its inning. The read-only properties walk the game lazily,
 * forward or reversed, through neighbouring halves reached via the owning inning, and re-enumerate
 * on every use. The comparer, the subtraction operator and the Abbreviation/Parse pair order
 * halves, count the steps between them and write them as short codes.
 */
using Pelberia.Baseball.Model.Practice;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Baseball.Model.Games
{
    public sealed class InningHalf : ReactiveObject,
        IComparable<InningHalf>, IReadOnlyInningHalf, IComparable<IReadOnlyInningHalf>
    {
        /// <summary>
        /// Inning and kind are fixed for the object's life; only code in this assembly can create a
        /// half.
        /// </summary>
        internal InningHalf(Inning inning, InningHalfKind kind)
        {
            Inning = inning;
            Kind = kind;
        }

        /// <summary>
        /// Display indexes are 1-based and return null when no at-bat carries the index; zero or
        /// negative throws.
        /// </summary>
        public AtBat this[int atBatDisplayIndex]
        {
            get
            {
                if (atBatDisplayIndex < 1)
                    throw new ArgumentOutOfRangeException(nameof(atBatDisplayIndex), atBatDisplayIndex, "Value must be positive.");

                // The fast path works only when list position matches display index. AddAtBat with
                // an explicit index appends regardless of its value, so the two can drift apart,
                // and the linear search below covers that.
                if (atBatDisplayIndex <= AtBats.Count)
                {
                    var atBat = AtBats[atBatDisplayIndex - 1];
                    if (atBat.DisplayIndex == atBatDisplayIndex)
                        return atBat;
                }

                return AtBats.FirstOrDefault(ab => ab.DisplayIndex == atBatDisplayIndex);
            }
        }

        public Inning Inning { get; }

        public InningHalfKind Kind { get; }

        public bool IsTop => Kind == InningHalfKind.Top;

        public bool IsBottom => Kind == InningHalfKind.Bottom;

        public IReadOnlyReactiveList<AtBat> AtBats => _atBats;

        /// <summary>
        /// IsEmpty and ScoreMatchesRuns both read the backing field, so their change notifications
        /// are raised here alongside Score. The inning's IsEmpty is raised as well.
        /// </summary>
        public int Score
        {
            get => _score;
            set
            {
                if (_score == value)
                    return;

                _score = value;
                this.RaisePropertyChanged();
                this.RaisePropertyChanged(nameof(IsEmpty));
                this.RaisePropertyChanged(nameof(ScoreMatchesRuns));
                Inning.RaisePropertyChanged(nameof(IsEmpty));
            }
        }

        /// <summary>
        /// Built from the first letter of the kind's name and the inning's display index, e.g. Top
        /// of inning 3 gives "T3"; Parse turns it back into (3, Top).
        /// </summary>
        public string Abbreviation => Kind.ToString().Substring(0, 1) + Inning.DisplayIndex;

        public int PitchesCount => AtBats.Sum(bt => bt.Pitches.Count);

        public GameTeam DefenseTeam
        {
            get
            {
                // In any practice session other than a sim game, the home team fields in both
                // halves.
                if (Inning.Game is PracticeSession practiceSession
                    && practiceSession.PracticeType != PracticeSessionType.SimGame)
                {
                    return Inning.Game.HomeTeam;
                }

                switch (Kind)
                {
                    case InningHalfKind.Top:
                        return Inning.Game.HomeTeam;

                    case InningHalfKind.Bottom:
                        return Inning.Game.AwayTeam;

                    default:
                        throw new NotSupportedException<InningHalfKind>(Kind);
                }
            }
        }

        public GameTeam OffenseTeam
        {
            get
            {
                // Batting practice and bullpen sessions also make the home team the offense, so
                // both sides can resolve to the same team there.
                if (Inning.Game.IsPracticeSessionOfType(PracticeSessionType.BattingPractice, PracticeSessionType.Bullpen))
                    return Inning.Game.HomeTeam;

                switch (Kind)
                {
                    case InningHalfKind.Top:
                        return Inning.Game.AwayTeam;

                    case InningHalfKind.Bottom:
                        return Inning.Game.HomeTeam;

                    default:
                        throw new NotSupportedException<InningHalfKind>(Kind);
                }
            }
        }

        /// <summary>
        /// Compares the stored score with the runs summed from the at-bats. Because CalculateScore
        /// can add a prior total into Score, the two can legitimately differ.
        /// </summary>
        public bool ScoreMatchesRuns
        {
            get
            {
                var runs = AtBats.Sum(ab => ab.ScoresEarned);
                return _score == runs;
            }
        }

        public bool IsEmpty => AtBats.IsEmpty && _score == 0;

        public AtBat FirstAtBat => AtBats.FirstOrDefault();

        public AtBat LastAtBat => AtBats.LastOrDefault();

        public IAtBatEvent FirstEvent => Events.FirstOrDefault();

        public IAtBatEvent LastEvent => EventsReversed.FirstOrDefault();

        public IPitchEvent FirstPitchEvent => PitchEvents.FirstOrDefault();

        public IPitchEvent LastPitchEvent => PitchEventsReversed.FirstOrDefault();

        public Pitch FirstPitch => Pitches.FirstOrDefault();

        public Pitch LastPitch => PitchesReversed.FirstOrDefault();

        /// <summary>
        /// Chronological order up to, but not including, this half. For the bottom of the 3rd this
        /// yields T1, B1, T2, B2, T3.
        /// </summary>
        public IEnumerable<InningHalf> PreviousInningHalves
        {
            get
            {
                foreach (var inning in Inning.PreviousInnings)
                {
                    yield return inning.Top;
                    yield return inning.Bottom;
                }

                if (Kind == InningHalfKind.Bottom)
                    yield return Inning.Top;
            }
        }

        /// <summary>
        /// Mirror of PreviousInningHalves, nearest half first. For the bottom of the 3rd this
        /// yields T3, B2, T2, B1, T1.
        /// </summary>
        public IEnumerable<InningHalf> PreviousInningHalvesReversed
        {
            get
            {
                if (Inning == null)
                    yield break;

                if (Kind == InningHalfKind.Bottom)
                    yield return Inning.Top;

                foreach (var inning in Inning.PreviousInningsReversed)
                {
                    yield return inning.Bottom;
                    yield return inning.Top;
                }
            }
        }

        public IEnumerable<InningHalf> PreviousInningHalvesOfSameKind
            => Inning.PreviousInnings.Select(i => i[Kind]);

        public IEnumerable<InningHalf> PreviousInningHalvesOfSameKindReversed
            => Inning.PreviousInningsReversed.Select(i => i[Kind]);

        /// <summary>
        /// A top half first yields its own bottom, then every later inning top-then-bottom.
        /// </summary>
        public IEnumerable<InningHalf> NextInningHalves
        {
            get
            {
                if (Kind == InningHalfKind.Top)
                    yield return Inning.Bottom;

                foreach (var inning in Inning.NextInnings)
                {
                    yield return inning.Top;
                    yield return inning.Bottom;
                }
            }
        }

        public IEnumerable<InningHalf> NextInningHalvesOfSameKind
            => Inning.NextInnings.Select(i => i[Kind]);

        /// <summary>
        /// Flattening across halves skips any later half that has no pitch events.
        /// </summary>
        public IPitchEvent NextPitchEventInGame => NextInningHalves
            .SelectMany(h => h.PitchEvents)
            .FirstOrDefault();

        public IEnumerable<AtBat> PreviousAtBats
            => PreviousInningHalves.SelectMany(h => h.AtBats);

        public IEnumerable<AtBat> PreviousAtBatsReversed
            => PreviousInningHalvesReversed.SelectMany(h => h.AtBats.Reverse());

        public IEnumerable<IAtBatEvent> Events => AtBats.SelectMany(ab => ab.Events);

        public IEnumerable<IAtBatEvent> EventsReversed
            => AtBats.Reverse().SelectMany(ab => ab.Events.Reverse());

        public IEnumerable<IPitchEvent> PitchEvents => AtBats.SelectMany(ab => ab.PitchEvents);

        public IEnumerable<IPitchEvent> PitchEventsReversed
            => AtBats.Reverse().SelectMany(ab => ab.PitchEvents.Reverse());

        public IEnumerable<Pitch> Pitches => AtBats.SelectMany(ab => ab.Pitches);

        public IEnumerable<Pitch> PitchesReversed
            => AtBats.Reverse().SelectMany(ab => ab.Pitches.Reverse());

        public IEnumerable<IAtBatEvent> PreviousEvents
            => PreviousInningHalves.SelectMany(h => h.Events);

        public IEnumerable<IAtBatEvent> PreviousEventsReversed
            => PreviousInningHalvesReversed.SelectMany(h => h.EventsReversed);

        public IAtBatEvent PreviousEvent => PreviousEventsReversed.FirstOrDefault();

        public IEnumerable<IPitchEvent> PreviousPitchEvents
            => PreviousInningHalves.SelectMany(h => h.PitchEvents);

        public IEnumerable<IPitchEvent> PreviousPitchEventsReversed
            => PreviousInningHalvesReversed.SelectMany(h => h.PitchEventsReversed);

        public IPitchEvent PreviousPitchEventInGame => PreviousPitchEventsReversed.FirstOrDefault();

        public IEnumerable<IPitchEvent> PreviousPitchEventsOfSameInningHalfKind
            => PreviousInningHalvesOfSameKind.SelectMany(h => h.PitchEvents);

        public IEnumerable<IPitchEvent> PreviousPitchEventsOfSameInningHalfKindReversed
           => PreviousInningHalvesOfSameKindReversed.SelectMany(h => h.PitchEventsReversed);

        public IPitchEvent PreviousPitchEventOfSameInningHalfKind
            => PreviousPitchEventsOfSameInningHalfKindReversed.FirstOrDefault();

        public IPitchEvent PreviousPitchEvent
            => PreviousPitchEventsReversed.FirstOrDefault();

        public IEnumerable<Pitch> PreviousPitches
            => PreviousInningHalves.SelectMany(h => h.Pitches);

        public IEnumerable<Pitch> PreviousPitchesReversed
            => PreviousInningHalvesReversed.SelectMany(h => h.PitchesReversed);

        public IEnumerable<Pitch> PreviousPitchesOfSameInningHalfKind
            => PreviousInningHalvesOfSameKind.SelectMany(h => h.Pitches);

        public IEnumerable<Pitch> PreviousPitchesOfSameInningHalfKindReversed
            => PreviousInningHalvesOfSameKindReversed.SelectMany(h => h.PitchesReversed);

        /// <summary>
        /// False, not null, when the half has no at-bats.
        /// </summary>
        public bool EndsWithEmptyAtBat => LastAtBat?.Events.IsEmpty ?? false;

        /// <summary>
        /// The empty check guarantees FirstEvent and LastEvent are non-null. E.g. if the first
        /// event starts at 0 outs and the last ends at 3, the result is 3.
        /// </summary>
        public int OutsCount
        {
            get
            {
                if (!Events.Any())
                    return 0;

                return LastEvent.OutsCountAfter - FirstEvent.OutsCountBefore;
            }
        }

        /// <summary>
        /// The top half adds the away team's prior runs and the bottom half the home team's, then
        /// adds the runs earned by the at-bats. Example: away already has 2 and the at-bats earn 1
        /// and 0, so Score becomes 3.
        /// </summary>
        public void CalculateScore(ScoreAndStatistics scoreWithStats = null)
        {
            var priorScore = 0;
            if (scoreWithStats != null)
            {
                priorScore = Kind == InningHalfKind.Top
                    ? scoreWithStats.AwayTeamRunsCount
                    : scoreWithStats.HomeTeamRunsCount;
            }

            if (AtBats.Count == 0)
            {
                Score = priorScore;
                return;
            }
            Score = AtBats.Sum(ab => ab.ScoresEarned) + priorScore;
        }

        public AtBat AddAtBat(AtBat insertBeforeAtBat = null)
        {
            if (insertBeforeAtBat == null)
                return AddAtBat(EntityId.Empty);
            else
                return InsertAtBat(insertBeforeAtBat);
        }

        /// <summary>
        /// Uses the highest display index rather than the count, so gaps are kept. With indexes 1,
        /// 2 and 5 the new at-bat gets 6; uniqueness is not checked.
        /// </summary>
        public AtBat AddAtBat(EntityId id)
        {
            var maxDisplayIndex = AtBats.Count == 0 ? 0 : AtBats.Max(ab => ab.DisplayIndex);
            return AddAtBat(id, maxDisplayIndex + 1, false);
        }

        /// <summary>
        /// The new at-bat takes the target's display index, and the target plus the at-bats that
        /// NextAtBatsInInningHalf yields move up by one. Example: with 1, 2, 3, inserting before 2
        /// turns the old 2 and 3 into 3 and 4, and the new one gets 2.
        /// </summary>
        public AtBat InsertAtBat(AtBat insertBeforeAtBat)
        {
            var displayIndex = insertBeforeAtBat.DisplayIndex;

            foreach (var atBat in insertBeforeAtBat.NextAtBatsInInningHalf)
            {
                atBat.DisplayIndex += 1;
            }

            insertBeforeAtBat.DisplayIndex += 1;
            // The list position is derived as display index minus one. If that falls outside the
            // list, the private overload appends instead.
            return AddAtBat(EntityId.Empty, displayIndex, false, displayIndex - 1);
        }

        /// <summary>
        /// Rejects zero, negative and already-used indexes, but always appends to the end of the
        /// list whatever the index.
        /// </summary>
        public AtBat AddAtBat(EntityId id, int displayIndex)
        {
            if (displayIndex <= 0)
                throw new ArgumentOutOfRangeException(nameof(displayIndex), displayIndex, "Value must be positive.");

            return AddAtBat(id, displayIndex, true);
        }

        /// <summary>
        /// The target must be the same kind and empty, with no at-bats and a zero score.
        /// </summary>
        public void MoveAtBats(InningHalf targetInningHalf)
        {
            if (Kind != targetInningHalf.Kind)
                throw new InvalidOperationException("Only moving to the same inning kind is supported.");

            if (!targetInningHalf.IsEmpty)
                throw new InvalidOperationException("Only moving to an empty inning half is supported.");

            // The snapshot keeps the at-bats for AddRange after MoveToInningHalf runs on each, and
            // before the source list is cleared.
            var atBats = _atBats.ToArray();
            Array.ForEach(atBats, x => x.MoveToInningHalf(targetInningHalf));
            targetInningHalf._atBats.AddRange(atBats);

            // The score moves with the at-bats, and the source drops to zero, so the source ends
            // up empty.
            targetInningHalf.Score = Score;
            ClearAtBats();
            Score = 0;

            this.RaisePropertyChanged(nameof(AtBats));
            targetInningHalf.RaisePropertyChanged(nameof(AtBats));
        }

        /// <summary>
        /// The shared creation path behind every public add and insert; only the explicit-index
        /// overload asks for the duplicate check.
        /// </summary>
        private AtBat AddAtBat(EntityId id, int displayIndex, bool validate, int insertAtIndex = -1)
        {
            if (validate && AtBats.Any(ab => ab.DisplayIndex == displayIndex))
                throw new ArgumentException($"At Bat {displayIndex} in {this} already exists.", nameof(displayIndex));

            // At-bats created while the game is unpublished are flagged internal.
            var atBat = new AtBat(id, this, displayIndex)
            {
                Internal = !Inning.Game.IsPublished
            };

            // A negative or past-the-end position means append.
            if (insertAtIndex < 0 || insertAtIndex > _atBats.Count)
                _atBats.Add(atBat);
            else
                _atBats.Insert(insertAtIndex, atBat);

            if (AtBats.Count == 1) // if first at bat was added to InningHalf
            {
                this.RaisePropertyChanged(nameof(IsEmpty));
                this.Inning.RaisePropertyChanged(nameof(IsEmpty));
            }

            return atBat;
        }

        /// <summary>
        /// Following at-bats are shifted down before removal, while the at-bat is still in the
        /// list. The removed at-bat's own index is decremented as well.
        /// </summary>
        internal void Remove(AtBat atBat)
        {
            ModelContract.RequiresArgumentNotNull(atBat != null, nameof(atBat));

            foreach (var nextAtBat in atBat.NextAtBatsInInningHalf)
            {
                nextAtBat.DisplayIndex -= 1;
            }

            _atBats.Remove(atBat);
            atBat.DisplayIndex -= 1;

            if (AtBats.Count == 0)
            {
                this.RaisePropertyChanged(nameof(IsEmpty));
                this.Inning.RaisePropertyChanged(nameof(IsEmpty));
            }
        }

        /// <summary>
        /// Unlike Remove, raises no IsEmpty notification itself; MoveAtBats raises what it needs
        /// afterwards.
        /// </summary>
        internal void ClearAtBats()
        {
            _atBats.Clear();
        }

        IReadOnlyInning IReadOnlyInningHalf.Inning => Inning;

        IReadOnlyGameTeam IReadOnlyInningHalf.OffenseTeam => OffenseTeam;

        IReadOnlyGameTeam IReadOnlyInningHalf.DefenseTeam => DefenseTeam;

        public override string ToString()
        {
            string suffix;
            // Only 1, 2 and 3 get special suffixes, so 11 gives "Top of the 11th".
            switch (Inning.DisplayIndex)
            {
                case 1: suffix = "st"; break;
                case 2: suffix = "nd"; break;
                case 3: suffix = "rd"; break;
                default: suffix = "th"; break;
            }

            return $"{Kind} of the {Inning.DisplayIndex}{suffix}";
        }

        public int CompareTo(InningHalf other) => Comparer.Compare(this, other);

        public int CompareTo(IReadOnlyInningHalf other) => Comparer.Compare(this, other);

        /// <summary>
        /// Accepts the form Abbreviation produces, with surrounding whitespace trimmed; the letter
        /// must be uppercase T or B.
        /// </summary>
        public static Tuple<int, InningHalfKind> Parse(string abbreviation)
        {
            ModelContract.RequiresArgumentNotNull(abbreviation, nameof(abbreviation));

            abbreviation = abbreviation.Trim();

            // The number is parsed before the letter is checked, so a non-numeric tail fails in
            // int.Parse rather than with the ArgumentException below.
            var inningIndex = int.Parse(abbreviation.Substring(1));

            InningHalfKind halfKind;
            switch (abbreviation[0])
            {
                case 'B': halfKind = InningHalfKind.Bottom; break;
                case 'T': halfKind = InningHalfKind.Top; break;
                default: throw new ArgumentException("Cannot parse " + abbreviation + " to half-inning.", nameof(abbreviation));
            }

            return new Tuple<int, InningHalfKind>(inningIndex, halfKind);
        }

        /// <summary>
        /// A bottom half moves on to the next inning's top, adding that inning to the game when the
        /// game's indexer returns none.
        /// </summary>
        public InningHalf GetOrCreateNextInningHalf()
        {
            switch (Kind)
            {
                case InningHalfKind.Top:
                    return Inning.Bottom;

                case InningHalfKind.Bottom:
                    var nextInning = Inning.Game[Inning.DisplayIndex + 1] ?? Inning.Game.GetOrAddInning(Inning.DisplayIndex + 1);
                    return nextInning.Top;

                default:
                    throw new NotSupportedException<InningHalfKind>(Kind);
            }
        }

        /// <summary>
        /// The pitch-event counter is passed by ref and the per-pitcher dictionary is shared, so
        /// both keep accumulating across halves. Messages come back in at-bat list order.
        /// </summary>
        internal IEnumerable<string> ValidateIntegrity(ref int pitchEventNumberInGame, Dictionary<GamePlayer, int> pitchCountByPitcher)
        {
            var messages = new List<string>();

            foreach (var atBat in AtBats)
            {
                messages.AddRange(atBat.ValidateIntegrity(ref pitchEventNumberInGame, pitchCountByPitcher));
            }

            return messages;
        }

        private sealed class InningHalfComparer : IComparer<IReadOnlyInningHalf>
        {
            /// <summary>
            /// Orders by inning first, then by the numeric value of the kind.
            /// </summary>
            public int Compare(IReadOnlyInningHalf x, IReadOnlyInningHalf y)
            {
                int result = x.Inning.CompareTo(y.Inning);
                if (result == 0)
                    result = x.Kind.CompareTo(y.Kind);

                return result;
            }
        }

        public static readonly IComparer<IReadOnlyInningHalf> Comparer = new InningHalfComparer();

        /// <summary>
        /// Returns how many half-steps a lies after b, negative when it lies before. Within one
        /// inning it is the difference of the kinds' numeric values. Otherwise the operands are
        /// swapped so a is the later inning, with the sign restored at the end.
        /// </summary>
        public static int operator -(InningHalf a, InningHalf b)
        {
            if (a.CompareTo(b) == 0)
                return 0;

            var indexDifference = a.Inning.DisplayIndex - b.Inning.DisplayIndex;

            if (indexDifference == 0)
                return a.Kind - b.Kind;

            int sign;

            if (indexDifference < 0)
            {
                (a, b) = (b, a);
                sign = -1;
                indexDifference = -1 * indexDifference;
            }
            else
            {
                sign = 1;
            }

            // Trace for T3 minus T1: the gap of 2 becomes 2, plus 1 for a top a gives 3, plus 2
            // for a top b gives 5, and the result is 5 - 1 = 4 (T1, B1, T2, B2, T3). For B3 minus
            // T1 the result is 5.
            indexDifference = (indexDifference - 1) * 2;

            switch (a.Kind)
            {
                case InningHalfKind.Top: ++indexDifference; break;
                case InningHalfKind.Bottom: indexDifference += 2; break;
            }

            switch (b.Kind)
            {
                case InningHalfKind.Top: indexDifference += 2; break;
                case InningHalfKind.Bottom: ++indexDifference; break;
            }

            return (indexDifference - 1) * sign;
        }

        private int _score;
        /// <summary>
        /// Storage order, which AddAtBat with an explicit index can make differ from display order.
        /// </summary>
        private readonly ReactiveList<AtBat> _atBats = new ReactiveList<AtBat>();
    }
}
