/*
 * Combines an option-based and an id-based intended-pitch-zone group into one filter over at-bat
 * events. The constructor builds both groups, registers them with the base composite, and raises
 * ShortSummary again whenever either group's selection changes. Loading, saving and resetting pass
 * through to both groups in turn. IsFiltered checks each selected option and zone through the
 * groups' static IsFiltered helpers, using the shared DataFilter. ZoneOptionMap gives, for each
 * option, a bullpen zone set cast to IntendedPitchZone.
 */
using System.Collections.ObjectModel;
using System.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class IntendedPitchZoneFilter
	: CompositeEditableFilterFacetGroup<IMultiGameAtBatEvent>, IDataFilter
{
	public IntendedPitchZoneFilter(DataFilter dataFilter) : base()
	{
		ArgumentNullException.ThrowIfNull(dataFilter);

		_dataFilter = dataFilter;

		IntendedPitchZoneByOption = new IntendedPitchZoneByOptionFilter(dataFilter);
	
		IntendedPitchZoneById = new IntendedPitchZoneByIdFilter(dataFilter);

		AddGroups(IntendedPitchZoneByOption, IntendedPitchZoneById);

		IntendedPitchZoneByOption.Selected.Changed
			.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
	
		IntendedPitchZoneById.Selected.Changed
			.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
	}

	private readonly DataFilter _dataFilter;

	/// <summary>
	/// The arm-side and glove-side entries take the right-handed pitcher sets from
	/// BullpenPitchZonesCalculator. The dictionary is built once and wrapped as read-only.
	/// </summary>
	public static readonly ReadOnlyDictionary<IntendedPitchZoneOption, IntendedPitchZone[]> ZoneOptionMap = new(
		new Dictionary<IntendedPitchZoneOption, IntendedPitchZone[]>
		{
			{ IntendedPitchZoneOption.InZone, BullpenPitchZonesCalculator.InZone.Cast<IntendedPitchZone>().ToArray() },
			{ IntendedPitchZoneOption.Up, BullpenPitchZonesCalculator.Up.Cast<IntendedPitchZone>().ToArray() },
			{ IntendedPitchZoneOption.Down, BullpenPitchZonesCalculator.Down.Cast<IntendedPitchZone>().ToArray() },

			{ IntendedPitchZoneOption.ArmSide, BullpenPitchZonesCalculator.ArmSideRhp.Cast<IntendedPitchZone>().ToArray() },
			{ IntendedPitchZoneOption.GloveSide, BullpenPitchZonesCalculator.GloveSideRhp.Cast<IntendedPitchZone>().ToArray() },

			{ IntendedPitchZoneOption.UpAndArmSide, BullpenPitchZonesCalculator.UpAndArmSideRhp.Cast<IntendedPitchZone>().ToArray() },
			{ IntendedPitchZoneOption.UpAndGloveSide, BullpenPitchZonesCalculator.UpAndGloveSideRhp.Cast<IntendedPitchZone>().ToArray() },

			{ IntendedPitchZoneOption.DownAndArmSide, BullpenPitchZonesCalculator.DownAndArmSideRhp.Cast<IntendedPitchZone>().ToArray() },
			{ IntendedPitchZoneOption.DownAndGloveSide, BullpenPitchZonesCalculator.DownAndGloveSideRhp.Cast<IntendedPitchZone>().ToArray() },
		});

	public IntendedPitchZoneByOptionFilter IntendedPitchZoneByOption { get; }
	
	public IntendedPitchZoneByIdFilter IntendedPitchZoneById { get; }

	public IFilterPredicate<IMultiGameAtBatEvent> FilterPredicate => this;

	public bool IsServerFilter => false;
	public bool IsValid => true;

	/// <summary>
	/// The raw string produces a line break followed only by the option group's summary, so the id
	/// group's selection does not appear.
	/// </summary>
	public override string Summary =>
		$"""

		 {IntendedPitchZoneByOption.Summary}
		 """;


	/// <summary>
	/// Reads the option facets by position, so it relies on indexes 0 to 8 following the order
	/// below. With at most two selected, it shows the first selected label in that fixed priority;
	/// for example, Up plus DownAndGloveSide shows only Up. Nothing selected gives an empty string,
	/// and three or more give the Multiple text in parentheses.
	/// </summary>
	public override string ShortSummary
	{
		get
		{
			var inZone = IntendedPitchZoneByOption.AllFacets[0].IsSelected;
			var up = IntendedPitchZoneByOption.AllFacets[1].IsSelected;
			var down = IntendedPitchZoneByOption.AllFacets[2].IsSelected;

			var armSide = IntendedPitchZoneByOption.AllFacets[3].IsSelected;
			var gloveSide = IntendedPitchZoneByOption.AllFacets[4].IsSelected;

			var upArmSide = IntendedPitchZoneByOption.AllFacets[5].IsSelected;
			var upGloveSide = IntendedPitchZoneByOption.AllFacets[6].IsSelected;

			var downArmSide = IntendedPitchZoneByOption.AllFacets[7].IsSelected;
			var downGloveSide = IntendedPitchZoneByOption.AllFacets[8].IsSelected;

			if (new[] { inZone, up, down, armSide, gloveSide, upArmSide, upGloveSide, downArmSide, downGloveSide }.Count(w => w) <= 2)
			{
				return inZone
					? Resources.Model.MultiGame.DataFilter.In_Zone
					: up
					? Resources.Model.MultiGame.DataFilter.Up
					: down
					? Resources.Model.MultiGame.DataFilter.Down
					: armSide
					? Resources.Model.MultiGame.DataFilter.ArmSide
					: gloveSide
					? Resources.Model.MultiGame.DataFilter.GloveSide
					: upArmSide
					? Resources.Model.MultiGame.DataFilter.UpAndArmSide
					: upGloveSide
					? Resources.Model.MultiGame.DataFilter.UpAndGloveSide
					: downArmSide
					? Resources.Model.MultiGame.DataFilter.DownAndArmSide
					: downGloveSide
					? Resources.Model.MultiGame.DataFilter.DownAndGloveSide
					: string.Empty;
			}
			return "(" + Resources.Model.MultiGame.DataFilter.Multiple + ")";
		}
	}

	public void LoadFrom(IDataFilterSelectionSource source)
	{
		IntendedPitchZoneByOption.LoadFrom(source);
		IntendedPitchZoneById.LoadFrom(source);
	}

	public void Reset()
	{
		// Every registered group must implement IResetable, or the cast throws
		// InvalidCastException.
		foreach (var g in FacetGroups)
		{
			((IResetable)g).Reset();
		}
	}

	public void SaveSelectionState(DataFilterSelectionState state)
	{
		IntendedPitchZoneByOption.SaveSelectionState(state);
		IntendedPitchZoneById.SaveSelectionState(state);
	}

	/// <summary>
	/// Returns true only when the static helper returns true for every selected option and every
	/// selected zone, and at least one option or zone is selected. A false result for any option
	/// returns early, before zones are checked. With nothing selected in either group, the result
	/// is false. For example, with only Up selected and its helper returning true, the zone check
	/// passes with no zones to test and options.Any() gives true.
	/// </summary>
	public bool IsFiltered(IMultiGameAtBatEvent item)
	{
		var options = IntendedPitchZoneByOption.Selected;

		if (options.Any(option => !IntendedPitchZoneByOptionFilter.IsFiltered(_dataFilter, item, option)))
		{
			return false;
		}
		var zones = IntendedPitchZoneById.Selected;

		if (zones.Any(zone => !IntendedPitchZoneByIdFilter.IsFiltered(_dataFilter, item, zone)))
		{
			return false;
		}

		return options.Any() ||

		       zones.Any();
	}
}
