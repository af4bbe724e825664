using System;
using System.Linq;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// Database-savable version of a RangeFilterFacetGroup that allows us to detect changes as well as update the original filter comnpletely with another
/// </summary>
internal class RangeFilterFacetGroupState<T> : IFilterFacetGroupState<IMultiGameAtBatEvent>
	where T : struct, IEquatable<T>, IComparable<T>
{
	readonly RangeData<T>[] _state;

	/// <summary>
	/// The facets are copied into range data at construction, so later edits to the group do not
	/// alter this snapshot.
	/// </summary>
	internal RangeFilterFacetGroupState(RangeFilterFacetGroup<T> filter)
	{
		// no need to observe filter collection changed event since we must take snapshot of it right now anyway
		_state = filter.AllFacets.Cast<RangeFilterFacet<T>>().Select(f => f.CreateRangeData()).ToArray();
	}

	/// <inheritdoc />
	public virtual bool IsChanged(IFilterFacetGroup<IMultiGameAtBatEvent> group)
	{
		ModelContract.RequiresArgumentNotNull(group != null, nameof(group));
		var filter = (RangeFilterFacetGroup<T>)group!;
		var rightNow = filter.AllFacets.Cast<RangeFilterFacet<T>>().Select(f => f.CreateRangeData()).ToArray();
		var isSame = rightNow.IsEquivalentTo(_state);

		// A change only counts when the current ranges are valid and differ from the snapshot.
		return ValidateRanges(filter) && !isSame;
	}

	/// <inheritdoc />
	public virtual void RestoreState(IFilterFacetGroup<IMultiGameAtBatEvent> group)
	{
		ModelContract.RequiresArgumentNotNull(group != null, nameof(group));
		var filter = (RangeFilterFacetGroup<T>)group;

		filter.ClearFacets();
		// A saved bound with no value takes the group's current bound, so restored open ranges
		// follow the present data.
		filter.AddFacets(_state.Select(r => filter.CreateFacet(r.Min ?? filter.Minimum, r.Max ?? filter.Maximum)));
	}

	protected bool ValidateRanges(RangeFilterFacetGroup<T> rangesParent)
	{
		if (rangesParent == null)
			return false;

		// NOTE : assuming the first facet is always Reset() to the whole range when needed using min/max of parent
		var ranges = rangesParent.AllFacets.Cast<RangeFilterFacet<T>>().Select(f => new Range<T>(f.Minimum, f.Maximum)).ToArray();
		// With fewer than two facets there is nothing to compare, so the ranges are valid.
		if (ranges.Count() < 2)
			return rangesParent.IsValidRanges = true;

		// Any facet after the first that spans exactly the group's whole range makes the set
		// invalid. The result is kept on the group: the filter screens show its IsValidRanges.
		return rangesParent.IsValidRanges = !ranges.Skip(1).Any(x => Equals(x.Minimum, rangesParent.Minimum) && Equals(x.Maximum, rangesParent.Maximum));
	}
}
