/*
 * Holds the runners on first, second and third for one at-bat event, filled from either of two
 * stored runner layouts. Slots are indexed by base number 1 to 3, slot 0 stays empty, and each
 * runner is resolved against the offense team of the parent's inning half.
 */
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.DataContracts.Baseball;
using Pelberia.Baseball.DataContracts.Source;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.MultiGame
{
    internal sealed class ReadOnlyRunnersOnBases :
        IReadOnlyRunnersOnBases
    {
        #region fields

        private readonly ReadOnlyGamePlayerShift?[] _runners = new ReadOnlyGamePlayerShift[4];
        private readonly MultiGameAtBatEventBase _parent;

        #endregion fields

        #region Constructor

        internal ReadOnlyRunnersOnBases(MultiGameAtBatEventBase parent)
        {
            _parent = parent;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Uses the base number directly as the array index, so 0 returns null and any value
        /// outside 0 to 3 throws IndexOutOfRangeException.
        /// </summary>
        public IReadOnlyGamePlayerShift? this[int baseNumber] => _runners[baseNumber];

        /// <summary>
        /// Lists the occupied bases in order: with runners on first and third it yields 1 and 3, so
        /// RunnersCount is 2.
        /// </summary>
        public IEnumerable<int> Bases => Enumerable.Range(1, 3).Where(i => _runners[i] != null);

		public int RunnersCount => Bases.Count();

		public bool HasRunners => Bases.Any();

		public bool IsEmpty => Bases.IsEmpty();

		public IEnumerable<IReadOnlyGamePlayerShift> Runners => _runners.Where(r => r != null)!;

		#endregion Properties

		internal void BuildRunners(RunnerConfiguration? dbRunners)
		{
			// A null layout leaves earlier runners in place; otherwise all three slots are
			// overwritten, and an empty base becomes null.
			if (dbRunners == null)
			{
				return;
			}

			_runners[1] = ReadOnlyGamePlayerShift.Create(_parent.AtBat.InningHalf.OffenseTeam, dbRunners.RunnerOn1b);
			_runners[2] = ReadOnlyGamePlayerShift.Create(_parent.AtBat.InningHalf.OffenseTeam, dbRunners.RunnerOn2b);
			_runners[3] = ReadOnlyGamePlayerShift.Create(_parent.AtBat.InningHalf.OffenseTeam, dbRunners.RunnerOn3b);
		}

		internal void BuildRunners(IOnbaseConfiguration? dbRunners)
		{
			if (dbRunners == null)
			{
				return;
			}

			_runners[1] = ReadOnlyGamePlayerShift.Create(_parent.AtBat.InningHalf.OffenseTeam, dbRunners.On1B);
			_runners[2] = ReadOnlyGamePlayerShift.Create(_parent.AtBat.InningHalf.OffenseTeam, dbRunners.On2B);
			_runners[3] = ReadOnlyGamePlayerShift.Create(_parent.AtBat.InningHalf.OffenseTeam, dbRunners.On3B);
		}

		public override string ToString()
        {
            return string.Join("; ", Bases.Select(b => $"{b}. {_runners[b]}"));
        }
    }
}
