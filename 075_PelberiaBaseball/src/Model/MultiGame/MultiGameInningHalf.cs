/*
 * Models one half inning: it holds at bats keyed by id, creates them on demand, and resolves which
 * team bats and which fields from Kind and the session type. Events flattens the events of every
 * at bat, and ordering is delegated to InningHalf.Comparer.
 */
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.DataContracts.Source;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Pelberia.Baseball.Model.MultiGame
{
    #region Usings



    #endregion

    [DebuggerDisplay("{" + nameof(ToString) + "()}")]
    internal sealed class MultiGameInningHalf : IMultiGameInningHalf
    {
        #region Locals

        /// <summary>
        /// Keyed by at-bat id. AtBats and Events read Values without sorting.
        /// </summary>
        private readonly Dictionary<string, MultiGameAtBat> _atBats = new Dictionary<string, MultiGameAtBat>();

        #endregion

        #region Constructors and Destructors

        internal MultiGameInningHalf(MultiGameInning inning, InningHalfKind kind)
        {
            this.Inning = inning;
            this.Kind = kind;
        }
        #endregion
        #region Properties

        internal MultiGameInning Inning { get; }

        internal IEnumerable<MultiGameAtBat> AtBats => _atBats.Values;


        IReadOnlyInning IReadOnlyInningHalf.Inning => this.Inning;

        public InningHalfKind Kind { get; }

        IReadOnlyGameTeam IReadOnlyInningHalf.OffenseTeam => this.OffenseTeam;

        IReadOnlyGameTeam IReadOnlyInningHalf.DefenseTeam => this.DefenseTeam;

        #endregion

        #region IReadOnlyInningHalf Members

        IMultiGameInning IMultiGameInningHalf.Inning => Inning;

        #endregion

        /// <summary>
        /// The first letter of the Kind name followed by the inning number; for example, the top of
        /// inning 3 gives "T3".
        /// </summary>
        internal string Abbreviation => $"{this.Kind.ToString().Substring(0, 1)}{this.Inning.DisplayIndex}";

        /// <summary>
        /// Top halves are defended by the home team and bottom halves by the away team; any other
        /// Kind throws.
        /// </summary>
        internal ReadOnlyGameTeam DefenseTeam
        {
            get
            {
                switch (this.Kind)
                {
                    case InningHalfKind.Top:
                        return Inning.Game.HomeTeam;
                    case InningHalfKind.Bottom:
                        return this.Inning.Game.AwayTeam;
                }

                throw new NotSupportedException<InningHalfKind>(Kind);
            }
        }

        internal ReadOnlyGameTeam OffenseTeam
        {
            get
            {
                // In single- and multi-pitcher sessions the home team always bats, whatever the
                // half. DefenseTeam has no such case, so in a top half the home team is both
                // offense and defense.
                if (Inning.Game.IsPracticeSessionOfType(PracticeSessionType.MultiPitcher) || Inning.Game.IsPracticeSessionOfType(PracticeSessionType.SinglePitcher))
                {
                    return this.Inning.Game.HomeTeam;
                }

                switch (this.Kind)
                {
                    case InningHalfKind.Top:
                        return Inning.Game.AwayTeam;
                    case InningHalfKind.Bottom:
                        return this.Inning.Game.HomeTeam;
                }

                throw new NotSupportedException<InningHalfKind>(Kind);
            }
        }

        internal IEnumerable<IMultiGameAtBatEvent> Events => this.AtBats.SelectMany(ab => ab.Events);


        public int CompareTo(IReadOnlyInningHalf other)
        {
            return InningHalf.Comparer.Compare(this, other);
        }

        public int CompareTo(IMultiGameInningHalf other)
        {
            return InningHalf.Comparer.Compare(this, other);
        }

        /// <summary>
        /// An existing at bat is returned unchanged; numberInAtBat is used only when a new one is
        /// created.
        /// </summary>
        internal MultiGameAtBat GetOrAddAtBat(string atBatId, int numberInAtBat)
        {
            if (!this._atBats.TryGetValue(atBatId, out var ab))
            {
                ab = new MultiGameAtBat(atBatId, this, numberInAtBat);
                _atBats.Add(atBatId, ab);
            }
            return ab;
        }

        public override string ToString()
        {
            // Only 1, 2 and 3 get "st", "nd" and "rd"; every other number gets "th", so the bottom
            // of inning 11 reads "Bottom of the 11th".
            var suffix = "th";
            if (Inning.DisplayIndex == 1) suffix = "st";
            else if (Inning.DisplayIndex == 2) suffix = "nd";
            else if (Inning.DisplayIndex == 3) suffix = "rd";

            return $"{Kind} of the {Inning.DisplayIndex}{suffix}";
        }
    }
}
