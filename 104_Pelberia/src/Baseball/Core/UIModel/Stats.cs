/*
 * Holds chart statistics whose values are stored by property name and announced in one batch. A
 * run calls BeginStats with a token, then UpdateState, then EndStats. While the run lasts, Set
 * only records changed names, and EndStats raises PropertyChanged once per recorded name.
 * BasicStats holds six filterable collections of sub-stats plus plate-appearance stats and
 * forwards each phase to every Source entry. It stops early when the token requests cancellation,
 * and it re-applies the filters that hide zero-count entries before ending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ReactiveUI;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.UIModel.UIModel;
using Pelberia.Common;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.UIModel
{
	public class StatsBase : CompositeEditableFilterFacetGroup<IAtBatEventEx>
	{
		/// <summary>
		/// A HashSet, so a name set several times in one run is raised only once.
		/// </summary>
		private readonly HashSet<string> _changed = new();

		private Dictionary<string, object?> StatValues { get; } = new();

		/// <summary>
		/// Returns default when the name was never set, so Count reads 0 before its first Set.
		/// </summary>
		protected T? Get<T>([CallerMemberName] string name = null)
		{
			if (StatValues.TryGetValue(name, out var value))
				return (T?) value;

			return default;
		}

		/// <summary>
		/// A name is marked changed on its first Set or when Equals reports a different value.
		/// Dependent names are marked only in that case, but the value is stored every time.
		/// </summary>
		protected void Set<T>(T? value, [CallerMemberName] string name = null, params string[] dependantProps)
		{
			var isChanged = false;
			if (StatValues.TryGetValue(name, out var existing))
			{
				if (!Equals(existing, value))
				{
					_changed.Add(name);
					isChanged = true;
				}
			}
			else
			{
				_changed.Add(name);
				isChanged = true;
			}

			StatValues[name] = value;

			if (isChanged && dependantProps != null)
			{
				foreach (var depProp in dependantProps)
				{
					_changed.Add(depProp);
				}
			}
		}

		protected ChartsStatsToken Token { get; private set; }

		/// <summary>
		/// Clears pending names, so changes made outside a run are never raised.
		/// </summary>
		public virtual void BeginStats(ChartsStatsToken token)
		{
			Token = token;

			_changed.Clear();
		}

		/// <summary>
		/// Notifications come only after all values of the run are in place, so observers see one
		/// consistent set.
		/// </summary>
		public virtual void EndStats()
		{
			foreach (var name in _changed)
			{
				this.RaisePropertyChanged(name);
			}
			_changed.Clear();

			Token = default;
		}

		/// <summary>
		/// The token's predicate decides when it has one; otherwise the event's IsVisible does.
		/// </summary>
		public virtual bool Where(IAtBatEventEx atBatEvent)
		{
			return Token.Predicate?.Invoke(atBatEvent) ?? atBatEvent.IsVisible;
		}


		public BasicStatsTableAndRows Table { get; set; }
		public int Count
		{
			get { return Get<int>(); }
			set { Set(value); }
		}

		public int Order { get; set; }

		public int Order2 { get; set; }

		private readonly List<IMultiGameAtBatEvent> _tmp = new();

		/// <summary>
		/// Reuses the _tmp buffer across calls and returns a new array each time. PitchesOnly drops
		/// non-pitch events unless includeNonPitches is true.
		/// </summary>
		protected IMultiGameAtBatEvent[] ToPitches(IEnumerable<IAtBatEventEx> items, bool includeNonPitches = false)
		{
			_tmp.Clear();
			_tmp.AddRange(items.Where(Where).Select(p => p.AtBatEvent));

			return includeNonPitches
				? _tmp.ToArray()
				: _tmp.PitchesOnly().ToArray();
		}


		//helpers
		public static string FractionFmt(double value) => $"{value:#.000}";
		/// <summary>
		/// The % is literal text, so the value must already be a percentage. For example, 42.6
		/// gives "43%".
		/// </summary>
		public static string PercentageFmt(double value) => $"{value:0}%";

		public virtual Tuple<string, string> ToLoggingString() => new Tuple<string, string>("StatsBase", ToString());
	}

	public class BasicStats : StatsBase
	{
		public FilterableCollection<PitchTypeStat> PitchTypeStats { get; }
		public FilterableCollection<PitchResultStat> PitchResultStats { get; }
		public FilterableCollection<BipTypeStat> BipTypeStats { get; }
		public FilterableCollection<BuntBipTypeStat> BuntBipTypeStats { get; }
		public FilterableCollection<BipResultStat> BipResultStats { get; }
		public FilterableCollection<NonBipResultStat> NonBipResultStats { get; }
		
		public PlateAppearanceStats PlateAppearanceStats { get; }

		public bool IsBaseball { get; set; }

		public BasicStats()
		{
			var pitchestyleFilter = new FilterPredicate<PitchTypeStat>(p => p.Count <= 0);
			this.PitchTypeStats = new FilterableCollection<PitchTypeStat>(Array.Empty<PitchTypeStat>(), pitchestyleFilter, OrderByOrderThenCount);

			var pitchresultFilter = new FilterPredicate<PitchResultStat>(p => p.Count <= 0);
			this.PitchResultStats = new FilterableCollection<PitchResultStat>(Array.Empty<PitchResultStat>(), pitchresultFilter, OrderByOrderThenCount);

			var biptypeFilter = new FilterPredicate<BipTypeStat>(p => p.Count <= 0);
			this.BipTypeStats = new FilterableCollection<BipTypeStat>(Array.Empty<BipTypeStat>(), biptypeFilter, OrderByOrderThenCount);

			var buntbiptypeFilter = new FilterPredicate<BuntBipTypeStat>(p => p.Count <= 0);
			this.BuntBipTypeStats = new FilterableCollection<BuntBipTypeStat>(Array.Empty<BuntBipTypeStat>(), buntbiptypeFilter, OrderByOrderThenCount);

			var bipresultFilter = new FilterPredicate<BipResultStat>(p => p.Count <= 0);
			this.BipResultStats = new FilterableCollection<BipResultStat>(Array.Empty<BipResultStat>(), bipresultFilter, OrderByOrderThenCount);

			var nonBipResultFilter = new FilterPredicate<NonBipResultStat>(p => p.Count <= 0);
			this.NonBipResultStats = new FilterableCollection<NonBipResultStat>(Array.Empty<NonBipResultStat>(), nonBipResultFilter, OrderByOrderThenCount);

			PlateAppearanceStats = new PlateAppearanceStats();
		}

		/// <summary>
		/// Sorts descending by Order, then by Count, then by Order2. For example, Orders 2 and 1
		/// give 1 - 2 = -1, so p1 comes first. With equal Orders and Counts of 5 and 8, the result
		/// is 8 - 5 = 3, so p2 comes first.
		/// </summary>
		public static int OrderByOrderThenCount(StatsBase p1, StatsBase p2)
		{
			if (p1.Order != p2.Order)
				return p2.Order - p1.Order;

			var result = p2.Count - p1.Count;
			return result == 0
				? p2.Order2 - p1.Order2
				: result;
		}

		/// <summary>
		/// The base facets are built first. Each collection's Source is then created or updated
		/// from the same items, and only pitch types take IsBaseball.
		/// </summary>
		public override void CreateFacets(IEnumerable<IAtBatEventEx> items = null, bool preserveSelection = false)
		{
			base.CreateFacets(items, preserveSelection);

			PitchTypeStat.CreateOrUpdate(PitchTypeStats.Source, items, IsBaseball);
			PitchResultStat.CreateOrUpdate(PitchResultStats.Source, items);
			BipTypeStat.CreateOrUpdate(BipTypeStats.Source, items);
			BuntBipTypeStat.CreateOrUpdate(BuntBipTypeStats.Source, items);
			BipResultStat.CreateOrUpdate(BipResultStats.Source, items);
			NonBipResultStat.CreateOrUpdate(NonBipResultStats.Source, items);
		}

		/// <summary>
		/// Cancellation is checked after the base and after every entry. A cancelled run leaves
		/// later entries and PlateAppearanceStats without this run's update.
		/// </summary>
		public override void UpdateState(IEnumerable<IAtBatEventEx> items)
		{
			base.UpdateState(items);

			if (Token.IsCancellationRequested)
				return;

			foreach (var stats in PitchTypeStats.Source)
			{
				stats.UpdateState(items);
				if (Token.IsCancellationRequested)
					return;
			}

			foreach (var stats in PitchResultStats.Source)
			{
				stats.UpdateState(items);
				if (Token.IsCancellationRequested)
					return;
			}

			foreach (var stats in BipTypeStats.Source)
			{
				stats.UpdateState(items);
				if (Token.IsCancellationRequested)
					return;
			}

			foreach (var stats in BuntBipTypeStats.Source)
			{
				stats.UpdateState(items);
				if (Token.IsCancellationRequested)
					return;
			}

			foreach (var stats in BipResultStats.Source)
			{
				stats.UpdateState(items);
				if (Token.IsCancellationRequested)
					return;
			}

			foreach (var stats in NonBipResultStats.Source)
			{
				stats.UpdateState(items);
				if (Token.IsCancellationRequested)
					return;
			}

			PlateAppearanceStats.UpdateState(items);
		}

		public override void BeginStats(ChartsStatsToken token)
		{
			base.BeginStats(token);

			PlateAppearanceStats.BeginStats(token);
			// This enumerates Source, so hidden entries also get BeginStats, matching UpdateState
			// and EndStats, which touch every Source entry.
			foreach (var stats in PitchTypeStats.Source)
				stats.BeginStats(token);
			foreach (var stats in PitchResultStats.Source)
				stats.BeginStats(token);
			foreach (var stats in BipTypeStats.Source)
				stats.BeginStats(token);
			foreach (var stats in BuntBipTypeStats.Source)
				stats.BeginStats(token);
			foreach (var stats in BipResultStats.Source)
				stats.BeginStats(token);
			foreach (var stats in NonBipResultStats.Source)
				stats.BeginStats(token);
		}

		/// <summary>
		/// ApplyFilter runs on counts from UpdateState, before the children raise their
		/// notifications. base.EndStats runs last, so this object's own notifications follow those
		/// of its children.
		/// </summary>
		public override void EndStats()
		{
			PlateAppearanceStats.EndStats();

			PitchTypeStats.ApplyFilter();
			PitchResultStats.ApplyFilter();
			BipTypeStats.ApplyFilter();
			BuntBipTypeStats.ApplyFilter();
			BipResultStats.ApplyFilter();
			NonBipResultStats.ApplyFilter();

			foreach (var stats in PitchTypeStats.Source)
				stats.EndStats();
			foreach (var stats in PitchResultStats.Source)
				stats.EndStats();
			foreach (var stats in BipTypeStats.Source)
				stats.EndStats();
			foreach (var stats in BuntBipTypeStats.Source)
				stats.EndStats();
			foreach (var stats in BipResultStats.Source)
				stats.EndStats();
			foreach (var stats in NonBipResultStats.Source)
				stats.EndStats();

			base.EndStats();
		}
	}
}
