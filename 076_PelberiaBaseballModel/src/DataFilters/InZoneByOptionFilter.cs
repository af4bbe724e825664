/*
 * Sorts at-bat events by how far their pitch zone lies from the strike zone, using InZoneOption
 * values. Zones turns a raw zone number into an option, CreateFacet builds one predicate per
 * option from numeric zone ranges, and the selection is saved to and loaded from the state's
 * InZone array. The option set is fixed: BuildDistinctValues ignores the events it is given and
 * the public CreateFacets override is empty. As a result, facets are built only by the
 * constructor's base call, which passes an empty array.
 */
using System.Reactive;
using System.Reactive.Subjects;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class InZoneByOptionFilter : DataFilterValueFacetGroup<InZoneOption>
{
	internal InZoneByOptionFilter(DataFilter dataFilter)
	{
		ArgumentNullException.ThrowIfNull(dataFilter);

		_dataFilter = dataFilter;

		Init(Zones);

		base.CreateFacets(Array.Empty<IMultiGameAtBatEvent>());
	}

	private readonly DataFilter _dataFilter;

	/// <summary>
	/// Maps an option to its localized label. isShort picks the abbreviated resource: ShortSummary
	/// uses the default, while Summary passes false. None has one label either way, and any value
	/// outside the named members throws ArgumentOutOfRangeException.
	/// </summary>
	internal static string EnumToString(InZoneOption value, bool isShort = true)
	{
		return value switch
		{
			InZoneOption.None => Resources.Model.MultiGame.DataFilter.None,
			InZoneOption.InZone => isShort
				? Resources.Model.MultiGame.DataFilter.Inzone_short
				: Resources.Model.MultiGame.DataFilter.InZone,
			InZoneOption.OneBallOffZone => isShort
				? Resources.Model.MultiGame.DataFilter.Off
				: Resources.Model.MultiGame.DataFilter.OneBallOffZone,
			InZoneOption.OutOfZone => isShort
				? Resources.Model.MultiGame.DataFilter.Out
				: Resources.Model.MultiGame.DataFilter.OutOfZone,
			InZoneOption.OutOfZoneOneBallOffZone => isShort
				? Resources.Model.MultiGame.DataFilter.OutOff
				: Resources.Model.MultiGame.DataFilter.OutOfZoneOneBallOffZone,

			_ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
		};
	}

	public override string Summary =>
		$"{Resources.Model.MultiGame.DataFilter.InZone}: {string.Join(", ", Selected.Select(s => EnumToString(s, false)))}";

	public override string ShortSummary =>
		string.Join(", ", Selected.Select(s => EnumToString(s)));

	public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
	{
	}

	protected override IEnumerable<InZoneOption> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
	{
		return Enum.GetValues<InZoneOption>()
			.Except([InZoneOption.None])
			.ToArray();
	}

	protected override void LoadSelection(IDataFilterSelectionSource source)
	{
		ArgumentNullException.ThrowIfNull(source);

		SelectFrom(source.State.InZone);
	}

	protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
	{
		ArgumentNullException.ThrowIfNull(selectionState);

		selectionState.InZone = Selected.ToArray();
	}

	/// <summary>
	/// Classifies the zone cast to PitchZone: Zone1–Zone9 give InZone, Zone10–Zone25 give
	/// OneBallOffZone, Zone26–Zone33 give OutOfZone, None gives None, and anything else throws
	/// NotSupportedException. For example, Zone12 yields OneBallOffZone. No zone maps to
	/// OutOfZoneOneBallOffZone here.
	/// </summary>
	internal static InZoneOption Zones(IMultiGameAtBatEvent atBatEvent)
	{
		return (PitchZone)atBatEvent.Zone switch
		{
			PitchZone.Zone1 or
				PitchZone.Zone2 or
				PitchZone.Zone3 or
				PitchZone.Zone4 or
				PitchZone.Zone5 or
				PitchZone.Zone6 or
				PitchZone.Zone7 or
				PitchZone.Zone8 or
				PitchZone.Zone9 =>
				InZoneOption.InZone,

			PitchZone.Zone10 or
				PitchZone.Zone11 or
				PitchZone.Zone12 or
				PitchZone.Zone13 or
				PitchZone.Zone14 or
				PitchZone.Zone15 or
				PitchZone.Zone16 or
				PitchZone.Zone17 or
				PitchZone.Zone18 or
				PitchZone.Zone19 or
				PitchZone.Zone20 or
				PitchZone.Zone21 or
				PitchZone.Zone22 or
				PitchZone.Zone23 or
				PitchZone.Zone24 or
				PitchZone.Zone25 =>
				InZoneOption.OneBallOffZone,

			PitchZone.Zone26 or
				PitchZone.Zone27 or
				PitchZone.Zone28 or
				PitchZone.Zone29 or
				PitchZone.Zone30 or
				PitchZone.Zone31 or
				PitchZone.Zone32 or
				PitchZone.Zone33 =>
				InZoneOption.OutOfZone,

			PitchZone.None =>
				InZoneOption.None,

			_ => throw new NotSupportedException<PitchZone>((PitchZone)atBatEvent.Zone)
		};
	}

	/// <summary>
	/// Each predicate is written in the negative and returns true for events whose Zone lies
	/// outside the option's range. InZone tests 1–9 and OneBallOffZone tests 10–25. OutOfZone
	/// returns true for any zone up to 25, so zone 30 gives false. The combined option returns true
	/// only up to 9, so zones 12 and 30 both give false. The predicate's value argument is ignored,
	/// and None or any other option throws.
	/// </summary>
	protected override IValueFilterFacet<IMultiGameAtBatEvent, InZoneOption> CreateFacet(
		InZoneOption model, Func<string>? getName = null, bool selected = false)
	{
		return model switch
		{
			InZoneOption.InZone => new ValueFilterFacet<IMultiGameAtBatEvent, InZoneOption>(
				this, model,
				new FuncValueFilterPredicate<IMultiGameAtBatEvent, InZoneOption>((p, _) =>
					p.Zone is not (> 0 and <= 9)), selected),

			InZoneOption.OneBallOffZone => new ValueFilterFacet<IMultiGameAtBatEvent, InZoneOption>(
				this, model,
				new FuncValueFilterPredicate<IMultiGameAtBatEvent, InZoneOption>((p, _) =>
					p.Zone is not (> 9 and <= 25)), selected),

			InZoneOption.OutOfZone => new ValueFilterFacet<IMultiGameAtBatEvent, InZoneOption>(
				this, model,
				new FuncValueFilterPredicate<IMultiGameAtBatEvent, InZoneOption>((p, _) =>
					p.Zone <= 25), selected),

			InZoneOption.OutOfZoneOneBallOffZone => new ValueFilterFacet<IMultiGameAtBatEvent, InZoneOption>(
				this, model,
				new FuncValueFilterPredicate<IMultiGameAtBatEvent, InZoneOption>((p, _) =>
					p.Zone <= 9), selected),

			_ => throw new NotSupportedException<InZoneOption>(model)
		};
	}
}
