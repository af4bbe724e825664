/*
 * Offers one selectable facet per PitchZone value other than None, and stores the chosen zones in
 * the selection state's ZonePitches. The set of values is fixed: BuildDistinctValues ignores its
 * input and the public CreateFacets override does nothing, so only the constructor's base call
 * builds facets, and it passes no events. ZoneReplace reads PlayerFilterType to decide how each
 * event's zone is derived.
 */
using System.Reactive;
using System.Reactive.Subjects;
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class InZoneByIdFilter : DataFilterValueFacetGroup<PitchZone>
{
	internal InZoneByIdFilter(DataFilter dataFilter)
	{
		ArgumentNullException.ThrowIfNull(dataFilter);

		_dataFilter = dataFilter;

		Init(ZoneReplace);

		// Calls the base method directly because this class's own CreateFacets is empty. An empty
		// event list is enough, since the values do not depend on events.
		base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());
	}

	/// <summary>
	/// Each instance holds its own value. The change notification fires on the instance whose
	/// setter ran.
	/// </summary>
	private PlayerFilterType _playerFilterType = PlayerFilterType.Pitcher;
	private readonly DataFilter _dataFilter;

	public PlayerFilterType PlayerFilterType
	{
		get => _playerFilterType;
		set => this.RaiseAndSetIfChanged(
			ref _playerFilterType, value);
	}

	public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
	{
	}

	public override string Summary =>
		$"{Resources.Model.MultiGame.DataFilter.ZonesPitches}: {string.Join(", ", Selected.Select(EnumToString))}";


	protected override IEnumerable<PitchZone> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
	{
		return Enum.GetValues<PitchZone>()
			.Except([PitchZone.None])
			.ToArray();
	}

	protected override void LoadSelection(IDataFilterSelectionSource source)
	{
		ArgumentNullException.ThrowIfNull(source);

		SelectFrom(source.State.ZonePitches);
	}

	protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
	{
		ArgumentNullException.ThrowIfNull(selectionState);

		selectionState.ZonePitches = Selected.ToArray();
	}

	/// <summary>
	/// For Pitcher, the raw zone goes through InZoneFilter.MapZones; for any other player type it
	/// is returned unchanged. The field is read on every call, so a change to PlayerFilterType
	/// applies to later lookups.
	/// </summary>
	private PitchZone ZoneReplace(IMultiGameAtBatEvent atBatEvent)
	{
		return _playerFilterType == PlayerFilterType.Pitcher
			? InZoneFilter.MapZones((PitchZone)atBatEvent.Zone)
			: (PitchZone)atBatEvent.Zone;
	}

	/// <summary>
	/// Puts the numeric value before the localized Zone word; a zone whose value is 5 becomes "5 "
	/// followed by that word.
	/// </summary>
	private string EnumToString(PitchZone value)
	{
		return $"{(int)value} {Resources.Model.MultiGame.DataFilter.Zone}";
	}
}
