/*
 * Snapshots a period-time filter's per-period selection ranges when it is constructed.
 * RestoreState copies the saved ranges back onto the filter's live period models, and IsChanged
 * compares the live models with the snapshot. Both methods pair live periods with saved ones by
 * position, so the filter's period order must stay stable between the snapshot and the later call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TelvaRia.Model.Utilities;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.PeriodTime;

public class PeriodTimeState : FilterFacetGroupState<HeatMapShot>
{
	/// <summary>
	/// Copied values, not references to the filter's models, so later slider edits leave the
	/// snapshot untouched.
	/// </summary>
	internal IReadOnlyCollection<PeriodDefinition> StatePeriodDefinitions { get; }

	public PeriodTimeState(PeriodTimeFilter filter)
		: base(filter)
	{
		if (filter == null)
		{
			throw new ArgumentNullException("filter");
		}

		StatePeriodDefinitions = filter
			.PeriodDefinitions
			.Select(p =>
			{
				return new PeriodDefinition
				{
					SelectionStart = p.Model.SelectionStart,
					SelectionEnd = p.Model.SelectionEnd,
					Min = p.Model.Min,
					Max = p.Model.Max,
					Period = p.Model.Period,
					Label = p.Model.Label
				};
			})
			.ToList();
	}

	public override void RestoreState(IFilterFacetGroup<HeatMapShot> group)
	{
		// Only SelectionStart and SelectionEnd are restored; Min, Max, Period and Label are left
		// as they are.
		base.RestoreState(group);

		CommonContract.RequiresArgumentNotNull(group != null, "group");

		PeriodTimeFilter filter = (PeriodTimeFilter)group;

		List<ISelectableModel<PeriodDefinition>> periods = filter.PeriodDefinitions.ToList();
		// If the filter now has more periods than were saved, ElementAt on the snapshot throws for
		// the extra index.
		for (int i = 0; i < Pelberia.Helpers.Count(periods); i++)
		{
			PeriodDefinition current = periods.ElementAt(i).Model;
			PeriodDefinition statePeriod = StatePeriodDefinitions.ElementAt(i);

			current.SelectionStart = statePeriod.SelectionStart;
			current.SelectionEnd = statePeriod.SelectionEnd;
		}
	}

	public override bool IsChanged(IFilterFacetGroup<HeatMapShot> group)
	{
		CommonContract.RequiresArgumentNotNull(group != null, "group");

		PeriodTimeFilter filter = (PeriodTimeFilter)group;

		List<ISelectableModel<PeriodDefinition>> periods = filter.PeriodDefinitions.ToList();
		// A change in the number of periods counts as a change before any position-by-position
		// comparison is made.
		return base.IsChanged(group) || periods.Count != StatePeriodDefinitions.Count || HasAnyItemChanged(periods);
	}

	private bool HasAnyItemChanged(List<ISelectableModel<PeriodDefinition>> periods)
	{
		for (int i = 0; i < periods.Count; i++)
		{
			// Unselected periods are ignored, so moving the range of a period that is not selected
			// does not mark the state as changed.
			if (periods[i].IsSelected && HasAnyModelPropertyChanged(periods[i].Model, StatePeriodDefinitions.ElementAt(i)))
			{
				return true;
			}
		}

		return false;
	}

	private bool HasAnyModelPropertyChanged(PeriodDefinition currentPeriod, PeriodDefinition statePeriod)
	{
		return currentPeriod.SelectionStart != statePeriod.SelectionStart
			|| currentPeriod.SelectionEnd != statePeriod.SelectionEnd;
	}
}
