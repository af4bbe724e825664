/*
 * Builds a ball-in-play zone filter for at-bat events from two facet groups: one picks named zone
 * options, the other picks individual field zones. It then turns their combined selection into
 * display summaries. The constructor adds both groups to the composite and forwards their
 * selection changes as ShortSummary notifications. ShortSummary reads the option facets by
 * position, replaces those flags with values worked out from the zone selection when any zone is
 * chosen, and runs an ordered chain of checks to pick one label. Loading and saving pass through
 * to both groups, option group first, and reset goes to every group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// Serves as its own filter predicate through the composite base, so the facet groups added in the
/// constructor decide which events pass.
/// </summary>
public sealed class BipZoneFilter : CompositeEditableFilterFacetGroup<IMultiGameAtBatEvent>, IDataFilter
{
	/// <summary>
	/// Zone lists behind each option, used by ShortSummary to test zone selections. A zone can sit
	/// in several lists: Foul2B belongs to AllInfield, Foul and InfieldLeftSide, so one selected
	/// zone can raise more than one flag.
	/// </summary>
	public static Dictionary<BipZoneOption, FieldZone[]> BipZoneOptionMap = new()
	{
		{ BipZoneOption.AllInfield, [FieldZone.Infield, FieldZone.InfieldGrass, FieldZone.FirstBase, FieldZone.Foul2B, FieldZone.CenterInfield, FieldZone.BetweenShortstopAndThird, FieldZone.BetweenSecondAndThird, FieldZone.SecondBase] },
		{ BipZoneOption.AllOutfield, [FieldZone.DeepOutfield, FieldZone.BetweenLeftOutfields, FieldZone.LeftOutfield, FieldZone.LeftCenterOutfield, FieldZone.CenterOutfield, FieldZone.RightCenterOutfield, FieldZone.RightOutfield, FieldZone.BetweenRightOutfields] },
		{ BipZoneOption.AllOutfieldLeft, [FieldZone.BetweenLeftOutfields, FieldZone.LeftOutfield, FieldZone.LeftCenterOutfield] },
		{ BipZoneOption.AllOutfieldCenter, [FieldZone.DeepOutfield, FieldZone.CenterOutfield] },
		{ BipZoneOption.AllOutfieldRight, [FieldZone.RightCenterOutfield, FieldZone.RightOutfield, FieldZone.BetweenRightOutfields] },
		{ BipZoneOption.AllHomeRuns, [FieldZone.FarGone] },
		{ BipZoneOption.Foul, [FieldZone.Foul2B, FieldZone.FoulOverFirst, FieldZone.FoulOverThird] },
		{ BipZoneOption.InfieldLeftSide, [FieldZone.SecondBase, FieldZone.Foul2B, FieldZone.BetweenSecondAndThird, FieldZone.CenterInfield, FieldZone.BetweenShortstopAndThird, FieldZone.FoulOverThird, FieldZone.InfieldGrass] },
		{ BipZoneOption.InfieldRightSide, [FieldZone.FirstBase, FieldZone.FoulOverFirst, FieldZone.Infield] }
	};

	/// <summary> Initializes a new instance of the <see cref="BipZoneFilter"/> class. </summary>
	/// <param name="dataFilter"> The data filter. </param>
	public BipZoneFilter(DataFilter dataFilter)
	{
		ArgumentNullException.ThrowIfNull(dataFilter);

		// Both groups are built from the same data filter instance.
		BipZoneByOption = new(dataFilter);
		BipZoneById = new(dataFilter);

		AddGroups(BipZoneByOption, BipZoneById);

		// ShortSummary has no backing field, so these subscriptions are what make bound views
		// re-read it when either group's selection changes.
		BipZoneByOption.Selected.Changed.Subscribe((_) => this.RaisePropertyChanged(nameof(ShortSummary)));
		BipZoneById.Selected.Changed.Subscribe((_) => this.RaisePropertyChanged(nameof(ShortSummary)));
	}

	/// <summary> Gets the filter by zone option. </summary>
	/// <value> The filter by zone option. </value>
	public BipZoneByOptionFilter BipZoneByOption { get; }

	public BipZoneByIdFilter BipZoneById { get; }

	/// <summary> Gets the filter predicate. </summary>
	public IFilterPredicate<IMultiGameAtBatEvent> FilterPredicate => this;

	/// <summary> Gets a value indicating whether this instance is server filter. </summary>
	/// <value> <c>true</c> if this instance is server filter; otherwise, <c>false</c>. </value>
	public bool IsServerFilter => false;

	/// <summary> Gets a value indicating whether this instance is valid. </summary>
	/// <value> <c>true</c> if this instance is valid; otherwise, <c>false</c>. </value>
	public bool IsValid => true;

	/// <summary> Gets the summary. </summary>
	/// <value> The summary. </value>
	public override string Summary
	{
		get
		{
			const string summaryDelimiter = "\n";
			const string valueDelimiter = "\n";

			// Yields a leading newline followed by the option summary and the zone summary on
			// separate lines, i.e. "\n" + option text + "\n" + zone text.
			return $"{summaryDelimiter}{string.Join(valueDelimiter, [
				BipZoneByOption.Summary,
				BipZoneById.Summary,
			])}";
		}
	}

	/// <summary> Gets the short summary. </summary>
	/// <value> The short summary. </value>
	public override string ShortSummary
	{
		get
		{
			// A single chosen zone is labeled by the zone group itself, skipping all the flag
			// logic below.
			if (BipZoneById.Selected.Count() == 1)
			{
				return BipZoneById.ShortSummary;
			}

			// These positions assume the option group lists its facets as infield left side,
			// infield right side, all infield, outfield left, center, right, all outfield, home
			// runs and fouls, at indexes 0 through 8. Reordering those facets changes which flag
			// each index feeds. Each "is" flag and its "has" partner start from the same facet.
			var isAllInfield = BipZoneByOption.AllFacets[2].IsSelected;
			var isAllOutfieldLeft = BipZoneByOption.AllFacets[3].IsSelected;
			var isAllOutfieldCenter = BipZoneByOption.AllFacets[4].IsSelected;
			var isAllOutfieldRight = BipZoneByOption.AllFacets[5].IsSelected;
			var isAllOutfield = BipZoneByOption.AllFacets[6].IsSelected;
			var isAllHomeRuns = BipZoneByOption.AllFacets[7].IsSelected;
			var isAllFouls = BipZoneByOption.AllFacets[8].IsSelected;
			var isInfieldLeftSide = BipZoneByOption.AllFacets[0].IsSelected;
			var isInfieldRightSide = BipZoneByOption.AllFacets[1].IsSelected;
			var hasInfield = BipZoneByOption.AllFacets[2].IsSelected;
			var hasOutfieldLeft = BipZoneByOption.AllFacets[3].IsSelected;
			var hasOutfieldCenter = BipZoneByOption.AllFacets[4].IsSelected;
			var hasOutfieldRight = BipZoneByOption.AllFacets[5].IsSelected;
			var hasOutfield = BipZoneByOption.AllFacets[6].IsSelected;
			var hasHomeRuns = BipZoneByOption.AllFacets[7].IsSelected;
			var hasFouls = BipZoneByOption.AllFacets[8].IsSelected;
			var isInfieldRight = false;
			var isInfieldLeft = false;

			// Once any zone is selected, every flag is recomputed from the zones, and option facet
			// choices no longer count.
			if (BipZoneById.Selected.Any())
			{
				// An "isAll" flag needs every zone of the option's list to be chosen; Intersect
				// drops duplicates, so the count cannot exceed the list length.
				isAllInfield = BipZoneById.Selected.Intersect(BipZoneOptionMap[BipZoneOption.AllInfield]).Count() == BipZoneOptionMap[BipZoneOption.AllInfield].Count();
				isAllOutfield = BipZoneById.Selected.Intersect(BipZoneOptionMap[BipZoneOption.AllOutfield]).Count() == BipZoneOptionMap[BipZoneOption.AllOutfield].Count();
				isAllOutfieldLeft = BipZoneById.Selected.Intersect(BipZoneOptionMap[BipZoneOption.AllOutfieldLeft]).Count() == BipZoneOptionMap[BipZoneOption.AllOutfieldLeft].Count();
				isAllOutfieldCenter = BipZoneById.Selected.Intersect(BipZoneOptionMap[BipZoneOption.AllOutfieldCenter]).Count() == BipZoneOptionMap[BipZoneOption.AllOutfieldCenter].Count();
				isAllOutfieldRight = BipZoneById.Selected.Intersect(BipZoneOptionMap[BipZoneOption.AllOutfieldRight]).Count() == BipZoneOptionMap[BipZoneOption.AllOutfieldRight].Count();
				isAllHomeRuns = BipZoneById.Selected.Intersect(BipZoneOptionMap[BipZoneOption.AllHomeRuns]).Count() == BipZoneOptionMap[BipZoneOption.AllHomeRuns].Count();
				isAllFouls = BipZoneById.Selected.Intersect(BipZoneOptionMap[BipZoneOption.Foul]).Count() == BipZoneOptionMap[BipZoneOption.Foul].Count();
				// A "has" flag needs only one zone from the list.
				hasInfield = BipZoneById.Selected.Any(x => BipZoneOptionMap[BipZoneOption.AllInfield].Contains(x));
				hasOutfield = BipZoneById.Selected.Any(x => BipZoneOptionMap[BipZoneOption.AllOutfield].Contains(x));
				isInfieldLeftSide = BipZoneById.Selected.Any(x => BipZoneOptionMap[BipZoneOption.InfieldLeftSide].Contains(x));
				isInfieldRightSide = BipZoneById.Selected.Any(x => BipZoneOptionMap[BipZoneOption.InfieldRightSide].Contains(x));
				hasHomeRuns = BipZoneById.Selected.Any(x => BipZoneOptionMap[BipZoneOption.AllHomeRuns].Contains(x));
				hasFouls = BipZoneById.Selected.Any(x => BipZoneOptionMap[BipZoneOption.Foul].Contains(x));
				// Left field counts only if fewer than both center zones are chosen or a right
				// zone is also chosen. The center list holds DeepOutfield and CenterOutfield, so
				// selecting both of them plus left zones and no right zone leaves this false.
				// Right field below uses the mirrored rule.
				hasOutfieldLeft = BipZoneById.Selected.Any(x => BipZoneOptionMap[BipZoneOption.AllOutfieldLeft].Contains(x)) && (BipZoneById.Selected.Intersect(BipZoneOptionMap[BipZoneOption.AllOutfieldCenter]).Count() < 2 || BipZoneById.Selected.Any(x => BipZoneOptionMap[BipZoneOption.AllOutfieldRight].Contains(x)));
				// DeepOutfield is in the center list, so this is true exactly when DeepOutfield is
				// selected; CenterOutfield alone does not set it.
				hasOutfieldCenter = BipZoneById.Selected.Any(x => BipZoneOptionMap[BipZoneOption.AllOutfieldCenter].Contains(x)) && BipZoneById.Selected.Contains(FieldZone.DeepOutfield);
				hasOutfieldRight = BipZoneById.Selected.Any(x => BipZoneOptionMap[BipZoneOption.AllOutfieldRight].Contains(x)) && (BipZoneById.Selected.Intersect(BipZoneOptionMap[BipZoneOption.AllOutfieldCenter]).Count() < 2 || BipZoneById.Selected.Any(x => BipZoneOptionMap[BipZoneOption.AllOutfieldLeft].Contains(x)));
				// Only FirstBase and SecondBase mark the right and left infield here.
				isInfieldRight = BipZoneById.Selected.Contains(FieldZone.FirstBase);
				isInfieldLeft = BipZoneById.Selected.Contains(FieldZone.SecondBase);
			}

			// Counts how many of the nine area flags are set. Example: zones FirstBase and
			// SecondBase set both infield side flags, giving two, so the result is Multiple unless
			// every infield zone is chosen.
			var hasMultipleSelections = new bool[]
			{
				isInfieldLeftSide,
				isInfieldRightSide,
				isAllInfield,
				hasOutfieldLeft,
				hasOutfieldCenter,
				hasOutfieldRight,
				isAllOutfield,
				hasHomeRuns,
				hasFouls,
			}.Where(x => x).Count() > 1;

			// A full infield or full outfield selection is exempt here so it can still reach its
			// own label further down.
			if (hasMultipleSelections && !isAllInfield && !isAllOutfield)
			{
				return $"({DataFilterResources.Multiple})";
			}

			// Infield and outfield together, or either of them with home runs or fouls, always
			// reads as Multiple.
			if (hasOutfield && hasInfield)
			{
				return $"({DataFilterResources.Multiple})";
			}

			if (hasOutfield || hasInfield)
			{
				if (hasHomeRuns || hasFouls)
				{
					return $"({DataFilterResources.Multiple})";
				}
			}

			// On the zone path FirstBase and SecondBase are themselves infield zones, so
			// hasInfield is already true here. Any partial infield selection containing either of
			// them therefore ends as Multiple: for example, FirstBase plus Infield sets one area
			// flag, passes the checks above and returns Multiple here.
			if (isInfieldRight || isInfieldLeft)
			{
				if (!isAllInfield)
				{
					if (hasInfield || hasOutfield || hasHomeRuns || hasFouls)
					{
						return $"({DataFilterResources.Multiple})";
					}
				}
			}

			if (hasInfield && hasOutfield && isInfieldRight && isInfieldLeft)
			{
				return $"({DataFilterResources.Multiple})";
			}

			// Full-area labels are checked broadest first: outfield, then infield, then a single
			// outfield third that is complete without the other two.
			if (isAllOutfield)
			{
				return DataFilterResources.AllOutfield;
			}

			if (isAllInfield)
			{
				return DataFilterResources.AllInfield;
			}

			// Example: zones LeftOutfield, LeftCenterOutfield and BetweenLeftOutfields fill only
			// the left list. They set a single area flag, pass every Multiple check and return
			// AllOutfieldLeft.
			if (isAllOutfieldLeft && !isAllOutfieldCenter && !isAllOutfieldRight)
			{
				return DataFilterResources.AllOutfieldLeft;
			}

			if (isAllOutfieldCenter && !isAllOutfieldLeft && !isAllOutfieldRight)
			{
				return DataFilterResources.AllOutfieldCenter;
			}

			if (isAllOutfieldRight && !isAllOutfieldLeft && !isAllOutfieldCenter)
			{
				return DataFilterResources.AllOutfieldRight;
			}

			if (isAllHomeRuns)
			{
				return DataFilterResources.AllHomeRuns;
			}

			if (isAllFouls)
			{
				return DataFilterResources.AllFouls;
			}

			if (isInfieldLeftSide && !isInfieldRightSide)
			{
				return DataFilterResources.InfieldLeftSide;
			}

			if (isInfieldRightSide && !isInfieldLeftSide)
			{
				return DataFilterResources.InfieldRightSide;
			}

			// Reached when neither group has a selection, and for any combination that no earlier
			// check names.
			return string.Empty;
		}
	}

	/// <summary>
	/// Restores both groups from the same source, option group first.
	/// </summary>
	public void LoadFrom(IDataFilterSelectionSource source)
	{
		BipZoneByOption.LoadFrom(source);
		BipZoneById.LoadFrom(source);
	}

	/// <summary>
	/// Each group in FacetGroups must implement IDataFilter, because the explicit cast throws
	/// InvalidCastException otherwise.
	/// </summary>
	public void Reset()
	{
		foreach (var facetGroup in FacetGroups)
		{
			((IDataFilter)facetGroup).Reset();
		}
	}

	/// <summary>
	/// Writes both groups' selections into the same state object.
	/// </summary>
	public void SaveSelectionState(DataFilterSelectionState state)
	{
		BipZoneByOption.SaveSelectionState(state);
		BipZoneById.SaveSelectionState(state);
	}

	/// <summary>
	/// Returns each listed zone unchanged and maps any other value to Infield, so the result is
	/// always one of the listed zones.
	/// </summary>
	public static FieldZone MapFieldZones(FieldZone value)
		=> value switch
		{
			FieldZone.Infield => FieldZone.Infield,
			FieldZone.CenterInfield => FieldZone.CenterInfield,
			FieldZone.InfieldGrass => FieldZone.InfieldGrass,
			FieldZone.CF => FieldZone.CF,
			FieldZone.LF => FieldZone.LF,
			FieldZone.LCF => FieldZone.LCF,
			FieldZone.RF => FieldZone.RF,
			FieldZone.RCF => FieldZone.RCF,
			FieldZone.LeftCenterOutfield => FieldZone.LeftCenterOutfield,
			FieldZone.LeftOutfield => FieldZone.LeftOutfield,
			FieldZone.RightCenterOutfield => FieldZone.RightCenterOutfield,
			FieldZone.RightOutfield => FieldZone.RightOutfield,
			FieldZone.DeepOutfield => FieldZone.DeepOutfield,
			FieldZone.BetweenRightOutfields => FieldZone.BetweenRightOutfields,
			FieldZone.BetweenLeftOutfields => FieldZone.BetweenLeftOutfields,
			FieldZone.FirstBase => FieldZone.FirstBase,
			FieldZone.SecondBase => FieldZone.SecondBase,
			FieldZone.ThirdBase => FieldZone.ThirdBase,
			FieldZone.FarGone => FieldZone.FarGone,
			FieldZone.BetweenShortstopAndThird => FieldZone.BetweenShortstopAndThird,
			FieldZone.BetweenSecondAndThird => FieldZone.BetweenSecondAndThird,
			FieldZone.FoulOverFirst => FieldZone.FoulOverFirst,
			FieldZone.FoulOverThird => FieldZone.FoulOverThird,
			FieldZone.Foul2B => FieldZone.Foul2B,
			FieldZone.CenterOutfield => FieldZone.CenterOutfield,
			_ => FieldZone.Infield,
		};
}
