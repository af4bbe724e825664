/*
 * Holds a ball-strike count as a mutable struct. Counts are compared balls first and then strikes,
 * and one equals any read-only count with the same two numbers.
 */
using System;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.Persistance
{
    public struct AtBatCountState :
        IAtBatCount,
        IEquatable<IReadOnlyAtBatCount>,
        IComparable<IReadOnlyAtBatCount>,
        IEquatable<IAtBatCount>,
        IComparable<IAtBatCount>
    {
        #region IAtBatCount

        public int Balls { get; set; }
        
        public int Strikes { get; set; }

        public int CompareTo(IAtBatCount other)
        {
            return CompareTo((IReadOnlyAtBatCount)other);
        }

        public bool Equals(IAtBatCount other)
        {
            return Equals((IReadOnlyAtBatCount)other);
        }
        
        #endregion //IAtBatCount

        #region IReadOnlyAtBatCount
        
        public int CompareTo(IReadOnlyAtBatCount other)
        {
            // Balls decide first: 2-1 against 1-2 gives a positive result although it has fewer
            // strikes. Strikes are compared only when balls match.
            var ballsComparison = Balls.CompareTo(other.Balls);
            return ballsComparison != 0 ? ballsComparison : Strikes.CompareTo(other.Strikes);
        }

        public bool Equals(IReadOnlyAtBatCount other)
        {
            // A null other makes other?.Balls null, so the comparison is false and other.Strikes
            // is never read.
            return Balls == other?.Balls && Strikes == other.Strikes;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IReadOnlyAtBatCount);
        }

        public override int GetHashCode()
        {
            return Balls.GetHashCode() ^ Strikes.GetHashCode();
        }

        #endregion //IReadOnlyAtBatCount
    }
}
