/*
 * Holds the away and home runs of a game, as an immutable ReadOnlyScore or a settable Score.
 * ScoreBase keeps the indexer, equality, ordering and "away-home" text, and Score gets the same
 * rules by wrapping its current values in a ReadOnlyScore.
 */
using System;

namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// Runs of the two teams. Scores compare by their total, then by the away team's runs, so the
    /// score after an event never compares below the score before it.
    /// </summary>
    public abstract class ScoreBase : IReadOnlyScore
    {
        public abstract int Home { get; }

        public abstract int Away { get; }

        /// <summary>
        /// Any team type other than Home or Away throws.
        /// </summary>
        public int this[GameTeamType teamType] => teamType switch
        {
            GameTeamType.Home => Home,
            GameTeamType.Away => Away,
            _ => throw new ArgumentOutOfRangeException(nameof(teamType), teamType, null)
        };

        public bool Equals(IReadOnlyScore other) => other != null && Home == other.Home && Away == other.Away;

        /// <summary>
        /// A null score compares below any score.
        /// </summary>
        public int CompareTo(IReadOnlyScore other)
        {
            if (other == null) return 1;
            // Example: away 3, home 2 against away 2, home 3 ties on the total of 5, so away 3
            // against 2 makes the first score greater.
            var result = (Home + Away).CompareTo(other.Home + other.Away);
            return result != 0 ? result : Away.CompareTo(other.Away);
        }

        public override bool Equals(object obj) => obj is IReadOnlyScore other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Away, Home);

        /// <summary>
        /// The away runs come first, so away 3, home 2 prints "3-2".
        /// </summary>
        public override string ToString() => $"{Away}-{Home}";
    }

    public sealed class ReadOnlyScore : ScoreBase
    {
        /// <summary>
        /// A shared 0-0 score, the same value a new Score() holds.
        /// </summary>
        public static readonly ReadOnlyScore Empty = new ReadOnlyScore(0, 0);

        private readonly int _away;
        private readonly int _home;

        public ReadOnlyScore(int away, int home)
        {
            _away = away;
            _home = home;
        }

        public override int Home => _home;

        public override int Away => _away;
    }

    public sealed class Score : IScore
    {
        public Score()
        {
        }

        public Score(int away, int home)
        {
            Set(away, home);
        }

        public int Home { get; set; }

        public int Away { get; set; }

        /// <summary>
        /// Delegating to a fresh ReadOnlyScore keeps the indexer, equality and ordering the same as
        /// ScoreBase.
        /// </summary>
        public int this[GameTeamType teamType] => new ReadOnlyScore(Away, Home)[teamType];

        public void Set(int away, int home)
        {
            Away = away;
            Home = home;
        }

        public void Set(IReadOnlyScore source) => Set(source.Away, source.Home);

        public void Clear() => Set(0, 0);

        public bool Equals(IReadOnlyScore other) => new ReadOnlyScore(Away, Home).Equals(other);

        public int CompareTo(IReadOnlyScore other) => new ReadOnlyScore(Away, Home).CompareTo(other);

        public bool Equals(IScore other) => Equals((IReadOnlyScore)other);

        public int CompareTo(IScore other) => CompareTo((IReadOnlyScore)other);

        public override bool Equals(object obj) => obj is IReadOnlyScore other && Equals(other);

        /// <summary>
        /// The hash follows the current runs, so it changes after Set or Clear.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Away, Home);

        public override string ToString() => $"{Away}-{Home}";
    }
}
