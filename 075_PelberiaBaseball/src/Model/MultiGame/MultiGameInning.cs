/*
 * Models one inning of a multi-game game. It creates both its top and bottom halves up front, so
 * neither half is ever missing. Events joins the top half's events before the bottom half's, and
 * inning comparisons order by DisplayIndex.
 */
#region Usings

using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.DataContracts.Source;
using Pelberia.Baseball.Model.Games;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

#endregion

namespace Pelberia.Baseball.Model.MultiGame
{
    #region Usings

    #endregion

    [DebuggerDisplay("{" + nameof(ToString) + "()}")]
    internal sealed class MultiGameInning : IMultiGameInning
    {
        #region Constructors and Destructors

        /// <summary>
        /// displayIndex is the inning number, the same key the game uses in its inning dictionary.
        /// </summary>
        internal MultiGameInning(MultiGameGame game, int displayIndex)
        {
            this.Game = game;
            this.DisplayIndex = displayIndex;
            this.Top = new MultiGameInningHalf(this, InningHalfKind.Top);
            this.Bottom = new MultiGameInningHalf(this, InningHalfKind.Bottom);
        }

        #endregion

        #region Properties

        internal MultiGameGame Game { get; }

        internal MultiGameInningHalf Top { get; }

        internal MultiGameInningHalf Bottom { get; }
        #endregion

        /// <summary>
        /// Top events come first, then bottom events, both evaluated lazily.
        /// </summary>
        internal IEnumerable<IMultiGameAtBatEvent> Events => Top.Events.Concat(Bottom.Events);

        IReadOnlyGame IReadOnlyInning.Game => this.Game;

        public int DisplayIndex { get; }

        IMultiGameGame IMultiGameInning.Game => Game;

        /// <summary>
        /// Uses int.CompareTo, so the result is the sign of the difference rather than the
        /// difference itself.
        /// </summary>
        public int CompareTo(IReadOnlyInning other)
        {
            return DisplayIndex.CompareTo(other.DisplayIndex);
        }

        public int CompareTo(IMultiGameInning other)
        {
            return DisplayIndex.CompareTo(other.DisplayIndex);
        }

        public override string ToString()
        {
            return $"Inning {DisplayIndex}";
        }
    }
}
