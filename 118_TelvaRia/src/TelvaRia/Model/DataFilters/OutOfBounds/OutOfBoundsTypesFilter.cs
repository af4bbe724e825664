/*
 * Filters shots by out-of-bounds situation, with one enum-valued facet each for ATO, EOB and SOB.
 * The constructor registers a predicate that checks the matching shot flag. Selections are loaded
 * from and saved to the OutOfBoundsTypes slot as raw enum values, and the short summary lists the
 * selected values. Facets are ordered by enum value.
 */
using System.Collections.Generic;
using System.Linq;

using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.DataFilters.ShotTypes;
using TelvaRia.Model.Utilities;
using TelvaRia.Model.Utils;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.OutOfBounds;

[DataFilterKey("OutOfBoundsFilter")]
public class OutOfBoundsTypesFilter : DataFilterValueFacetGroup<OutOfBoundsTypesFilter, EnumEntity<FiltrationOutOfBoundsType>>
{
	public override string Name
	{
		get
		{
			return "Out Of Bounds";
		}
	}

	public override bool IsServerFilter
	{
		get
		{
			return false;
		}
	}

	public override string ShortSummary
	{
		get
		{
			return GetShortSummary();
		}
	}

	public OutOfBoundsTypesFilter()
		: base(CreateModelComparer())
	{
		// The predicate returns false when the shot carries the flag for the facet's type, for
		// example bEndOOB for EOB.
		Init((shot, pd) =>
		{
			switch (pd.Value)
			{
				case FiltrationOutOfBoundsType.ATO:
					{
						if (shot.bAfterTimeout)
						{
							return false;
						}

						break;
					}
				case FiltrationOutOfBoundsType.EOB:
					{
						if (shot.bEndOOB)
						{
							return false;
						}

						break;
					}
				case FiltrationOutOfBoundsType.SOB:
					{
						if (shot.bSideOOB)
						{
							return false;
						}

						break;
					}
			}

			// An enum value not named in the switch matches no shot flag and always gives true.
			return true;
		});
	}

	public override IFilterFacetGroupState<HeatMapShot> GetState()
	{
		return new OutOfBoundsTypesFilterState(this);
	}

	protected override void LoadSelection(DataFiltersSelectionState source)
	{
		// Stored enum values are matched back to facets through each entity's Value.
		SelectFrom(source.OutOfBoundsTypes.FiltrationOutOfBoundsTypes, st => st.Value);
	}

	protected override void TrueSaveSelectionState(DataFiltersSelectionState selectionState)
	{
		FiltrationOutOfBoundsType[] values = (from st in Selected
											  select st.Value).ToArray();

		selectionState.OutOfBoundsTypes = new OutOfBoundsTypesFilterSelectionState
		{
			FiltrationOutOfBoundsTypes = values
		};
	}

	public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState)
	{
		return filtersState.OutOfBoundsTypes;
	}

	private string GetShortSummary()
	{
		// Selecting ATO and SOB gives the summary "ATO, SOB"; with nothing selected, the result is
		// an empty string.
		return string.Join(", ", Selected.Select(p => p.Value));
	}

	private static IComparer<EnumEntity<FiltrationOutOfBoundsType>> CreateModelComparer()
	{
		return EntityComparer.NewComparerForEnumEntityByValue<FiltrationOutOfBoundsType>();
	}
}
