/*
 * Builds a filter group with one facet per intended-zone option, where each option stands for one
 * calculated zone of a pitch. For an event, BullpenPitchZonesCalculator reduces the recorded zone
 * numbers and the pitching hand to a single zone, and the option is compared with that zone by
 * matching names. As in the per-zone filter, facets come from the enum in the constructor only,
 * because the CreateFacets override is empty. Selections persist through the
 * IntendedPitchZoneOptions array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class IntendedPitchZoneByOptionFilter : DataFilterValueFacetGroup<IntendedPitchZoneOption>
{
	internal IntendedPitchZoneByOptionFilter(DataFilter dataFilter)
	{
		ArgumentNullException.ThrowIfNull(dataFilter, nameof(dataFilter));

		Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, IntendedPitchZoneOption>((atBatEvent, option) => IsFiltered(dataFilter, atBatEvent, option)));
		base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>(), false);
	}

	public override string Summary => $"{Resources.Model.MultiGame.DataFilter.IntendedPitchZone}: {String.Join(", ", Selected.Select(EnumToString))}";

	/// <summary>
	/// Maps an option to its localized label for the Summary text; any value outside the ten listed
	/// cases throws ArgumentOutOfRangeException.
	/// </summary>
	internal static string EnumToString(IntendedPitchZoneOption value) => value switch
	{
		IntendedPitchZoneOption.None => Resources.Model.MultiGame.DataFilter.None,
		IntendedPitchZoneOption.InZone => Resources.Model.MultiGame.DataFilter.In_Zone,
		IntendedPitchZoneOption.Up => Resources.Model.MultiGame.DataFilter.Up,
		IntendedPitchZoneOption.Down => Resources.Model.MultiGame.DataFilter.Down,
		IntendedPitchZoneOption.ArmSide => Resources.Model.MultiGame.DataFilter.ArmSide,
		IntendedPitchZoneOption.GloveSide => Resources.Model.MultiGame.DataFilter.GloveSide,
		IntendedPitchZoneOption.UpAndArmSide => Resources.Model.MultiGame.DataFilter.UpAndArmSide,
		IntendedPitchZoneOption.UpAndGloveSide => Resources.Model.MultiGame.DataFilter.UpAndGloveSide,
		IntendedPitchZoneOption.DownAndArmSide => Resources.Model.MultiGame.DataFilter.DownAndArmSide,
		IntendedPitchZoneOption.DownAndGloveSide => Resources.Model.MultiGame.DataFilter.DownAndGloveSide,
		_ => throw new ArgumentOutOfRangeException(nameof(value), value, null),
	};

	public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
	{
	}

	/// <summary>
	/// Facet values ignore the items and are every enum value except the zero value, so the facet
	/// list is fixed.
	/// </summary>
	protected override IEnumerable<IntendedPitchZoneOption> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items) => Enum.GetValues<IntendedPitchZoneOption>().Except(new[] { default(IntendedPitchZoneOption) }).ToArray();

	protected override void LoadSelection(Persistance.IDataFilterSelectionSource source)
	{
		ArgumentNullException.ThrowIfNull(source, nameof(source));

		SelectFrom(source.State.IntendedPitchZoneOptions);
	}

	protected override void TrueSaveSelectionState(Persistance.DataFilterSelectionState selectionState)
	{
		ArgumentNullException.ThrowIfNull(selectionState, nameof(selectionState));

		selectionState.IntendedPitchZoneOptions = Selected.ToArray();
	}

	/// <summary>
	/// A facet's predicate is true when the event's calculated zone is not this option's zone.
	/// </summary>
	protected override IValueFilterFacet<IMultiGameAtBatEvent, IntendedPitchZoneOption> CreateFacet(IntendedPitchZoneOption model, Func<string> getName = null, bool selected = false) => new ValueFilterFacet<IMultiGameAtBatEvent, IntendedPitchZoneOption>(this, model, new FuncValueFilterPredicate<IMultiGameAtBatEvent, IntendedPitchZoneOption>((p, _) => !CheckIfZoneOverlaps(p, model)), selected);

	/// <summary>
	/// Returns true only when a calculated zone exists and equals the option's zone;
	/// IntendedPitchZoneOption.None and any unlisted option fall to the default arm and give false.
	/// </summary>
	internal static bool CheckIfZoneOverlaps(IMultiGameAtBatEvent atBatEvent, IntendedPitchZoneOption zoneOption)
	{
		Games.IntendedPitchZone? selectedZone = BullpenPitchZonesCalculator.GetSelectedZone(atBatEvent.IntendedPitchZones, atBatEvent.PitchHand);

		if (selectedZone == null)
			return false;

		return zoneOption switch
		{
			IntendedPitchZoneOption.InZone => selectedZone == Games.IntendedPitchZone.InZone,
			IntendedPitchZoneOption.Up => selectedZone == Games.IntendedPitchZone.Up,
			IntendedPitchZoneOption.Down => selectedZone == Games.IntendedPitchZone.Down,
			IntendedPitchZoneOption.ArmSide => selectedZone == Games.IntendedPitchZone.ArmSide,
			IntendedPitchZoneOption.GloveSide => selectedZone == Games.IntendedPitchZone.GloveSide,
			IntendedPitchZoneOption.UpAndArmSide => selectedZone == Games.IntendedPitchZone.UpAndArmSide,
			IntendedPitchZoneOption.UpAndGloveSide => selectedZone == Games.IntendedPitchZone.UpAndGloveSide,
			IntendedPitchZoneOption.DownAndArmSide => selectedZone == Games.IntendedPitchZone.DownAndArmSide,
			IntendedPitchZoneOption.DownAndGloveSide => selectedZone == Games.IntendedPitchZone.DownAndGloveSide,
			_ => false
		};
	}

	/// <summary>
	/// Same name-for-name mapping as CheckIfZoneOverlaps, with None and unlisted options mapping to
	/// null.
	/// </summary>
	private static Games.IntendedPitchZone? MapToModelIntendedPitchZone(IntendedPitchZoneOption option) => option switch
	{
		IntendedPitchZoneOption.InZone => Games.IntendedPitchZone.InZone,
		IntendedPitchZoneOption.Up => Games.IntendedPitchZone.Up,
		IntendedPitchZoneOption.Down => Games.IntendedPitchZone.Down,
		IntendedPitchZoneOption.ArmSide => Games.IntendedPitchZone.ArmSide,
		IntendedPitchZoneOption.GloveSide => Games.IntendedPitchZone.GloveSide,
		IntendedPitchZoneOption.UpAndArmSide => Games.IntendedPitchZone.UpAndArmSide,
		IntendedPitchZoneOption.UpAndGloveSide => Games.IntendedPitchZone.UpAndGloveSide,
		IntendedPitchZoneOption.DownAndArmSide => Games.IntendedPitchZone.DownAndArmSide,
		IntendedPitchZoneOption.DownAndGloveSide => Games.IntendedPitchZone.DownAndGloveSide,
		_ => null
	};

	/// <summary>
	/// Group-level predicate: true when the session check at the top matches, when no zone can be
	/// calculated, or when the calculated zone differs from the option's zone. For example, option
	/// Up against a calculated Up gives false and against Down gives true; option None maps to
	/// null, so any calculated zone gives true.
	/// </summary>
	internal static bool IsFiltered(DataFilter dataFilter, IMultiGameAtBatEvent atBatEvent, IntendedPitchZoneOption intendedZone)
	{
		if (dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType, [Practice.PracticeSessionType.Bullpen]))
			return true;

		Games.IntendedPitchZone? selectedZone = BullpenPitchZonesCalculator.GetSelectedZone(atBatEvent.IntendedPitchZones, atBatEvent.PitchHand);
		// An event with no calculable zone returns true for every option.
		if (selectedZone == null)
			return true;

		return selectedZone != MapToModelIntendedPitchZone(intendedZone);
	}
}
