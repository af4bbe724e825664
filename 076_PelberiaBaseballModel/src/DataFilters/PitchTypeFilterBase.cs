/*
 * Builds a pitch-type filter over at-bat events as a set of range facet groups, one per pitch-type
 * option, holding the two fixed "All" groups beside per-type groups. CreateFacets rebuilds the
 * per-type groups from the pitch types found in the items (or from every PitchType value when
 * there are none), then sorts all groups by sort index. LoadFrom and SaveSelectionState persist
 * selected ranges per pitch type through the abstract hooks a subclass supplies. Property changes
 * on child groups are re-raised as aggregate notifications, and VisibleFacetGroups hides empty
 * groups once counts are known.
 */
using System.Collections;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Common;
using Pelberia.Filtering;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Model.DataFilters.Persistance;

namespace Pelberia.Baseball.Model.DataFilters;

public abstract class PitchTypeFilterBase<T> : CompositeEditableFilterFacetGroup<IMultiGameAtBatEvent>, IDataFilter where T : struct, IEquatable<T>, IComparable<T>
{
	#region Constructor
	protected PitchTypeFilterBase()
	{
		// Only the two fixed options exist at construction; per-type groups are added later by
		// CreateFacets or LoadFrom.
		var facetGroups = _allTypes.Select(v => CreateFacetGroup(v)).ToArray();
		AddGroups(facetGroups);

		_facetGroups.ItemChanged.Subscribe(e => OnFacetGroupItemChanged(e.PropertyName));
		// While _hasCounts is false every group is visible; after CreateFacets receives items,
		// only groups with Count > 0 show, re-evaluated when the collection is reset.
		VisibleFacetGroups = _facetGroups.CreateDerivedCollection(g => g, g => !_hasCounts || ((PitchTypeFilterFacetGroup<T>)g).Count > 0);
	}
	#endregion
	#region Private Fields
	/// <summary>
	/// Groups for these options are never removed by CreateFacets.
	/// </summary>
	private static readonly HashSet<FilterPitchTypeOptions> _allTypes = new() { FilterPitchTypeOptions.All, FilterPitchTypeOptions.AllExcludingUnknown };

	private bool _hasCounts = false;
	/// <summary>
	/// default(T) marks an unset bound; for int, a group with Minimum 0 and Maximum 0 counts as
	/// untouched.
	/// </summary>
	private readonly T _defaultMinMax = default;
	#endregion

	#region Protected Methods
	protected abstract PitchTypeFilterFacetGroup<T> CreateFacetGroup(FilterPitchTypeOptions pitchType);
	protected abstract IDictionary<FilterPitchTypeOptions, RangeData<T>[]> LoadFromInternal(IDataFilterSelectionSource source);
	protected abstract void SaveSelectionState(DataFilterSelectionState state, IDictionary<FilterPitchTypeOptions, RangeData<T>[]> rangesToSave);
	#endregion

	#region Private Methods
	private void OnFacetGroupItemChanged(string? propertyName)
	{
		switch (propertyName)
		{
			// A selection change alters the changed, empty and summary state together.
			case nameof(PitchTypeFilterFacetGroup<T>.IsSelected):
				this.RaisePropertyChanged(nameof(IsChanged));
				this.RaisePropertyChanged(nameof(IsEmpty));
				this.RaisePropertyChanged(nameof(ShortSummary));
				break;
			case nameof(PitchTypeFilterFacetGroup<T>.ShortSummary):
				this.RaisePropertyChanged(nameof(ShortSummary));
				break;
			case nameof(PitchTypeFilterFacetGroup<T>.Minimum):
				this.RaisePropertyChanged(nameof(Minimum));
				break;
			case nameof(PitchTypeFilterFacetGroup<T>.Maximum):
				this.RaisePropertyChanged(nameof(Maximum));
				break;
		}
	}
	#endregion

	#region Public Properties
	public ReactiveUI.IReadOnlyReactiveList<IFilterFacetGroup<IMultiGameAtBatEvent>> VisibleFacetGroups { get; }

	public PitchTypeFilterFacetGroup<T> All => this[FilterPitchTypeOptions.All];

	public PitchTypeFilterFacetGroup<T> this[FilterPitchTypeOptions filterPitchType]
		=> FacetGroups.Cast<PitchTypeFilterFacetGroup<T>>().FirstOrDefault(g => g.PitchType == filterPitchType);

	public T Minimum
	{
		get
		{
			// Groups with both bounds unset are skipped; for [0,0], [80,95] and [70,90] the result
			// is 70, and with no set groups it is default.
			var minMaxGroups = _facetGroups.Cast<PitchTypeFilterFacetGroup<T>>().Where(g => !g.Minimum.Equals(_defaultMinMax) || !g.Maximum.Equals(_defaultMinMax)).ToArray();
			return minMaxGroups.Any() ? minMaxGroups.Min(g => g.Minimum) : default;
		}
	}

	public T Maximum
	{
		get
		{
			var minMaxGroups = _facetGroups.Cast<PitchTypeFilterFacetGroup<T>>().Where(g => !g.Minimum.Equals(_defaultMinMax) || !g.Maximum.Equals(_defaultMinMax)).ToArray();
			// Same groups as Minimum; for the example there the result is 95.
			return minMaxGroups.Any() ? minMaxGroups.Max(g => g.Maximum) : default;
		}
	}

	public IFilterPredicate<IMultiGameAtBatEvent> FilterPredicate => this;

	public bool IsServerFilter => false;

	public bool IsValid => true;
	#endregion

	#region Public Methods
	public void LoadFrom(IDataFilterSelectionSource source)
	{
		ModelContract.RequiresArgumentNotNull(source != null, nameof(source));
		// A null result leaves the current groups unchanged.
		if (LoadFromInternal(source) is { } stateData)
		{
			foreach (var state in stateData)
			{
				// A saved pitch type with no current group gets one created, so its ranges are
				// restored rather than dropped; every loaded group is marked selected.
				if (_facetGroups.Cast<PitchTypeFilterFacetGroup<T>>().FirstOrDefault(g => g.PitchType == state.Key) is not { } group)
				{
					group = CreateFacetGroup(state.Key);
					_facetGroups.Add(group);
				}
				group.IsSelected = true;
				group.LoadFrom(state.Value);
			}
		}
	}
	public void SaveSelectionState(DataFilterSelectionState state)
	{
		ModelContract.RequiresArgumentNotNull(state != null, nameof(state));
		// Only selected, non-empty groups are written, keyed by pitch type, each with one
		// RangeData per facet.
		var items = FacetGroups.Cast<PitchTypeFilterFacetGroup<T>>()
			.Where(g => g.IsSelected && !g.IsEmpty)
			.ToDictionary(g => g.PitchType, g => g.AllFacets.Cast<RangeFilterFacet<T>>().Select(f => f.CreateRangeData()).ToArray());
		SaveSelectionState(state, items);
	}
	public void Reset()
	{
		foreach (IResetable group in FacetGroups)
			group.Reset();
	}
	public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent>? items = null, bool preserveSelection = false)
	{
		// Drives the visibility filter on VisibleFacetGroups.
		_hasCounts = items is not null;
		// The first item's sport id picks which pitch types are left out of the built set.
		IEnumerable<PitchType> extraPitchTypes = IsBaseball(items?.FirstOrDefault()) ? new List<PitchType>() { PitchType.FastballFourSeam, PitchType.Cutter, PitchType.Curveball, PitchType.Slider, PitchType.Changeup, PitchType.Riseball } : new List<PitchType>() { PitchType.FastballFourSeam };
		HashSet<FilterPitchTypeOptions> pitchTypes;
		// Each remaining pitch type may map to several grouping options through
		// ToGroupPitchTypeOptions.
		if (items is null)
			pitchTypes = new(EnumHelper.GetValues<PitchType>()
				.Except(extraPitchTypes)
				.SelectMany(p => p.ToGroupPitchTypeOptions()));
		else
			pitchTypes = new(items.Select(pt => pt.PitchType)
				.Distinct()
				.Except(extraPitchTypes)
				.SelectMany(p => p.ToGroupPitchTypeOptions()));
		var result = _facetGroups.Cast<PitchTypeFilterFacetGroup<T>>();
		// With preserveSelection, groups whose type is still present are kept with their state;
		// otherwise every non-fixed group is removed and built anew.
		if (preserveSelection)
			result = result.Where(g => !_allTypes.Contains(g.PitchType) && !pitchTypes.Contains(g.PitchType)).ToArray();
		else
			result = result.Where(g => !_allTypes.Contains(g.PitchType)).ToArray();
		_facetGroups.RemoveAll(result);
		foreach (var pitchType in pitchTypes.OrderBy(pt => pt.GetSortIndex()))
		{
			var group = _facetGroups.Cast<PitchTypeFilterFacetGroup<T>>().FirstOrDefault(g => g.PitchType == pitchType);
			if (group is null)
			{
				group = CreateFacetGroup(pitchType);
				_facetGroups.Add(group);
			}
		}
		// The fixed groups are re-sorted in too, so the final order follows GetSortIndex for all
		// groups.
		var sortedGroups = _facetGroups.OrderBy(g => ((PitchTypeFilterFacetGroup<T>)g).PitchType.GetSortIndex()).ToArray();
		_facetGroups.Clear();
		_facetGroups.AddRange(sortedGroups);
		// Facets are built only after the group list is final, and then the visible view is
		// re-filtered.
		base.CreateFacets(items, preserveSelection);
		VisibleFacetGroups.Reset();
	}

	/// <summary>
	/// Returns true for any sport id other than the fixed one compared here.
	/// </summary>
	private static bool IsBaseball(IMultiGameAtBatEventBase? pitch) => pitch?.AtBat?.InningHalf?.Inning?.Game?.SportId != (EntityId)"5e1fac20b57e1521c892accb";
	
	public override void UpdateState(IEnumerable<IMultiGameAtBatEvent> items)
	{
		base.UpdateState(items);
		// Counts change in base.UpdateState, so visibility is only re-filtered when counts are in
		// use.
		if (_hasCounts)
			VisibleFacetGroups.Reset();
	}
	#endregion
}
