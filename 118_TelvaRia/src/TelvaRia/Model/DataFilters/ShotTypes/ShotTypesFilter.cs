/*
 * Filters shots by shot type, with one facet per FiltrationShotType value ordered by enum order.
 * The constructor registers a predicate that first compares the shot's type id and then checks
 * flags derived from the shot. LoadSelection rejects stored values that the enum does not define
 * before it selects facets, and TrueSaveSelectionState writes the selected values to the ShotTypes
 * slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Utils;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.ShotTypes;

[DataFilterKey("ShotTypesFilter")]
public class ShotTypesFilter : EnumFilter<ShotTypesFilter, FiltrationShotType>
{
	public override string Name
	{
		get
		{
			return "Shot Types";
		}
	}

	public override bool IsServerFilter
	{
		get
		{
			return false;
		}
	}

	public ShotTypesFilter()
		: base(CreateModelComparer())
	{
		Init((shot, item) =>
		{
			// This test compares the shot's type id with the enum's integer value, so the enum
			// values must line up with the shot type ids.
			if (shot.iShotTypeID == (int)item.Value)
			{
				return false;
			}

			// Some facets also match through a derived shot flag, so a shot whose type id differs
			// can still give false, for example a dribble jumper whose id differs from
			// DribbleJumper.
			switch (item.Value)
			{
				case FiltrationShotType.DribbleJumper:
					{
						if (shot.IsDribbleJumper)
						{
							return false;
						}
						break;
					}

				case FiltrationShotType.EarlyJumper:
					{
						if (shot.IsEarlyJumper)
						{
							return false;
						}
						break;
					}

				case FiltrationShotType.CatchAndShootJumper:
					{
						if (shot.IsCatchAndShoot)
						{
							return false;
						}
						break;
					}

				case FiltrationShotType.Guarded:
					{
						if (shot.IsCatchAndShootGuarded)
						{
							return false;
						}
						break;
					}

				case FiltrationShotType.Unguarded:
					{
						if (shot.IsCatchAndShootUnguarded)
						{
							return false;
						}
						break;
					}
			}

			return true;
		});
	}

	public override IFilterFacetGroupState<HeatMapShot> GetState()
	{
		return new ShotTypesFilterState(this);
	}

	protected override void LoadSelection(DataFiltersSelectionState source)
	{
		// The query is deferred and is enumerated again by Any and by Join.
		IEnumerable<FiltrationShotType> unsupportedShotTypes = from st in source.ShotTypes.FiltrationShotTypes
															   where !Enum.IsDefined(typeof(FiltrationShotType), st)
															   select st;

		if (unsupportedShotTypes.Any())
		{
			string unsupportedShotsTypesText = string.Join(", ", unsupportedShotTypes);
			// Loading fails with NotSupportedException listing the bad values, for example
			// "Following shot type values are not supported: 99.", and then nothing is selected.
			throw new NotSupportedException($"Following shot type values are not supported: {unsupportedShotsTypesText}.");
		}

		SelectFrom(source.ShotTypes.FiltrationShotTypes, st => st.Value);
	}

	protected override void TrueSaveSelectionState(DataFiltersSelectionState selectionState)
	{
		FiltrationShotType[] values = (from st in Selected
									   select st.Value).ToArray();

		selectionState.ShotTypes = new ShotTypesFilterSelectionState
		{
			FiltrationShotTypes = values
		};
	}

	public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState)
	{
		return filtersState.ShotTypes;
	}

	private static IComparer<EnumEntity<FiltrationShotType>> CreateModelComparer()
	{
		return EntityComparer.NewComparerForEnumEntityByOrder<FiltrationShotType>();
	}
}
