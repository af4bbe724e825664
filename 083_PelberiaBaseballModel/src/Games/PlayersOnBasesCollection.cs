/*
 * Wraps a RunnersOnBasesCollection and shows its bases 0 to 3 as GamePlayerShift values, building
 * each with GamePlayerShift.Create on every read rather than holding state of its own. Slot 0 is
 * counted in CountWithBatter and left out of CountWithoutBatter. Writes through the indexer go
 * straight into the wrapped collection and raise the matching On1B, On2B or On3B change notice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;


namespace Pelberia.Baseball.Model.Games
{
	/// <summary>
	/// Represents a collection of player shifts currently on bases.
	/// </summary>
	[Obsolete("Use RunnersOnBasesCollection class instead.")]
	public sealed class PlayersOnBasesCollection : ReactiveObject, IEnumerable<KeyValuePair<Int32, GamePlayerShift>>
	{
		private readonly RunnersOnBasesCollection _runners;

		[Obsolete("Use RunnersOnBasesCollection instead.")]
		internal PlayersOnBasesCollection(RunnersOnBasesCollection runners)
		{
			_runners = runners;
		}


		[Obsolete("Use RunnersOnBasesCollection properties instead.")]
		public RunnersOnBasesCollection Runners => _runners;

		/// <summary>
		/// Yields only the indexes 0 to 3 whose slot in the wrapped collection is non-null, so an
		/// empty collection yields nothing.
		/// </summary>
		[Obsolete("Use RunnersOnBasesCollection.Bases instead.", true)]
		public IEnumerable<Int32> Bases => Enumerable.Range(0, 4).Where(i => _runners[i] != null);

		[Obsolete("Use RunnersOnBasesCollection instead.", true)]
		public Int32 CountWithBatter => Enumerable.Range(0, 4).Count(i => _runners[i] != null);

		[Obsolete("Use RunnersOnBasesCollection.RunnersCount instead.", true)]
		public Int32 CountWithoutBatter => Enumerable.Range(1, 3).Count(i => _runners[i] != null);

		#region On1B, 2B and 3B properties

		[Obsolete("Use RunnersOnBasesCollection.On1B instead.", true)]
		public GamePlayerShift On1B => GamePlayerShift.Create(_runners.On1B);

		[Obsolete("Use RunnersOnBasesCollection.On2B instead.", true)]
		public GamePlayerShift On2B => GamePlayerShift.Create(_runners.On2B);

		[Obsolete("Use RunnersOnBasesCollection.On3B instead.", true)]
		public GamePlayerShift On3B => GamePlayerShift.Create(_runners.On3B);

		[Obsolete("Use RunnersOnBasesCollection instead.", true)]
		public GamePlayerShift this[Int32 baseIndex] {
			get { return GamePlayerShift.Create(_runners[baseIndex]); }
			// Writes to index 0 are dropped silently; other indexes are stored, and only 1, 2 and
			// 3 raise a change notice.
			set {
				if (baseIndex == 0)
					return;

				_runners[baseIndex] = value;
				switch (baseIndex) {
					case 1:
						this.RaisePropertyChanged(nameof(On1B));
						break;
					case 2:
						this.RaisePropertyChanged(nameof(On2B));
						break;
					case 3:
						this.RaisePropertyChanged(nameof(On3B));
						break;
				}
			}
		}

		#endregion

		#region IEnumerable

		/// <summary>
		/// Pairs each occupied index from Bases with a fresh GamePlayerShift read through the
		/// indexer.
		/// </summary>
		[Obsolete("Use RunnersOnBasesCollection instead.", true)]
		public IEnumerator<KeyValuePair<Int32, GamePlayerShift>> GetEnumerator() =>
			Bases.Select(i => new KeyValuePair<Int32, GamePlayerShift>(i, this[i])).GetEnumerator();

		[Obsolete("Use RunnersOnBasesCollection instead.", true)]
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() =>
			GetEnumerator();

		#endregion
	}
}
