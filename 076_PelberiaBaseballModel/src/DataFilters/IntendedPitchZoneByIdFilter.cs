/*
 * Builds a filter group with one facet per intended pitch zone, and each facet tests whether an
 * at-bat event's recorded zone numbers include that zone. The facets are built once in the
 * constructor from the enum values rather than from event data. The public CreateFacets override
 * is empty, so later calls with event lists leave the facet set unchanged. Selected zones are
 * saved to and restored from the selection state's IntendedPitchZones array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class IntendedPitchZoneByIdFilter : DataFilterValueFacetGroup<IntendedPitchZone>
{
	internal IntendedPitchZoneByIdFilter(DataFilter dataFilter)
	{
		ArgumentNullException.ThrowIfNull(dataFilter, nameof(dataFilter));

		// Init gets the group-level predicate before any facets exist; base.CreateFacets is then
		// called directly because the CreateFacets override below does nothing.
		Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, IntendedPitchZone>((atBatEvent, zone) => IsFiltered(dataFilter, atBatEvent, zone)));
		base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>(), false);
	}

	public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
	{
	}

	public override string Summary => $"{Resources.Model.MultiGame.DataFilter.ZonesPitches}: {String.Join(", ", Selected.Select(EnumToString))}";

	protected override IEnumerable<IntendedPitchZone> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items) => Enum.GetValues<IntendedPitchZone>().Except(new[] { default(IntendedPitchZone) }).ToArray();

	/// <summary>
	/// Each facet's predicate is true when the event lacks this zone's number, including when the
	/// event has no zone list at all.
	/// </summary>
	protected override IValueFilterFacet<IMultiGameAtBatEvent, IntendedPitchZone> CreateFacet(IntendedPitchZone model, Func<string> getName = null, bool selected = false) => new ValueFilterFacet<IMultiGameAtBatEvent, IntendedPitchZone>(this, model, new FuncValueFilterPredicate<IMultiGameAtBatEvent, IntendedPitchZone>((p, _) => !ContainsZone(p, model)), selected);

	private static bool ContainsZone(IMultiGameAtBatEvent atBatEvent, IntendedPitchZone zone) => atBatEvent.IntendedPitchZones != null && atBatEvent.IntendedPitchZones.Contains((int)zone);

	protected override void LoadSelection(Persistance.IDataFilterSelectionSource source)
	{
		ArgumentNullException.ThrowIfNull(source, nameof(source));

		SelectFrom(source.State.IntendedPitchZones);
	}

	protected override void TrueSaveSelectionState(Persistance.DataFilterSelectionState selectionState)
	{
		ArgumentNullException.ThrowIfNull(selectionState, nameof(selectionState));

		selectionState.IntendedPitchZones = Selected.ToArray();
	}

	/// <summary>
	/// Renders a zone as its numeric value followed by the localized zone word, so a zone with
	/// value 4 shows as "4" and then that word.
	/// </summary>
	private static string EnumToString(IntendedPitchZone value) => $"{(int)value} {Resources.Model.MultiGame.DataFilter.Zone}";

	internal static bool IsFiltered(DataFilter dataFilter, IMultiGameAtBatEvent atBatEvent, IntendedPitchZone intendedZone)
	{
		if (dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType, [Practice.PracticeSessionType.Bullpen]))
			return true;

		return true;
	}
}
