/*
 * Filters multi-game at-bat events by video camera angle, offering one facet per angle found in
 * the events' video assets or logged angle. The predicate either keeps events showing any one
 * selected angle (Or) or only events whose pitch videos show every selected angle (And). Facet
 * building resets the mode to Or, so the mode is saved around facet rebuilds and stored with the
 * selection. While an edit is open, TotalCount tracks how many pitches the whole data filter lets
 * through.
 */
namespace Pelberia.Baseball.Model.DataFilters;

using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;

public class CameraAngleFilter : DataFilterValueFacetGroup<VideoCameraAngle>
{
	/// <summary>
	/// Every enum value except Unknown and All, sorted by GetOrder; it limits which angles can
	/// become facets and is the fallback facet list when no event has a usable angle.
	/// </summary>
	private readonly VideoCameraAngle[] _allowedAngles;
	/// <summary>
	/// True only while UpdateState runs; the predicate then treats the mode as Or whatever
	/// FilterMode says.
	/// </summary>
	private bool _updatingState;
	private readonly DataFilter _dataFilter;
	private bool _hasAngles;
	private CameraAngleFilterMode _filterMode;
	private int _totalCount;

	internal CameraAngleFilter(DataFilter dataFilter)
	{
		_dataFilter = dataFilter;
		_allowedAngles = Enum.GetValues(typeof(VideoCameraAngle)).Cast<VideoCameraAngle>().Except([VideoCameraAngle.Unknown, VideoCameraAngle.All]).OrderBy(GetOrder).ToArray();
		// The lambda reads _updatingState and FilterMode on each call, not when the predicate is
		// built, so later changes take effect without rebuilding it.
		Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, VideoCameraAngle>((pitch, angle) => IsFiltered(pitch, angle, this, _updatingState)));
		base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());

		// ShortSummary is computed from Selected, so a change notification has to be raised here
		// by hand.
		Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
	}
	/// <summary>
	/// Unknown sorts last and every other angle sorts by its numeric enum value.
	/// </summary>
	private static int GetOrder(VideoCameraAngle angle)
	{
		if (angle == VideoCameraAngle.Unknown)
		{
			return int.MaxValue;
		}

		return (int)angle;
	}

	public override string Summary => "\n" + Resources.Model.MultiGame.DataFilter.CameraAngles + ": " + string.Join(", ", Selected.Select(s => EnumToString(s, false)));
	public override string ShortSummary => string.Join(", ", Selected.Select(s => EnumToString(s, false)));
	/// <summary>
	/// CF has one name whatever isShort is; All, or any value not listed, throws.
	/// </summary>
	public string EnumToString(VideoCameraAngle value, bool isShort = true)
	{
		return value switch
		{
			VideoCameraAngle.Unknown => isShort ? Resources.Model.MultiGame.DataFilter.UN : Resources.Model.MultiGame.DataFilter.Unknown,
			VideoCameraAngle.Broadcast => isShort ? Resources.Model.MultiGame.DataFilter.BC : Resources.Model.MultiGame.DataFilter.Broadcast,
			VideoCameraAngle.OtherBroadcast => isShort? Resources.Model.MultiGame.DataFilter.OBC : Resources.Model.MultiGame.DataFilter.OtherBroadcast,
			VideoCameraAngle.CF => Resources.Model.MultiGame.DataFilter.CFAngle,
			VideoCameraAngle.LHPOpen => isShort ? Resources.Model.MultiGame.DataFilter.LHPO : Resources.Model.MultiGame.DataFilter.LHPOpen,
			VideoCameraAngle.RHHOpen => isShort ? Resources.Model.MultiGame.DataFilter.RHHO : Resources.Model.MultiGame.DataFilter.RHHOpen,
			VideoCameraAngle.RHPOpen => isShort ? Resources.Model.MultiGame.DataFilter.RHPO : Resources.Model.MultiGame.DataFilter.RHPOpen,
			VideoCameraAngle.LHHOpen => isShort ? Resources.Model.MultiGame.DataFilter.LHHO : Resources.Model.MultiGame.DataFilter.LHHOpen,
			VideoCameraAngle.HighHome => isShort ? Resources.Model.MultiGame.DataFilter.HH : Resources.Model.MultiGame.DataFilter.HighHome,
			VideoCameraAngle.AboveHomePlate => isShort ? Resources.Model.MultiGame.DataFilter.AHP : Resources.Model.MultiGame.DataFilter.AboveHomePlate,
			VideoCameraAngle.LowHome => isShort ? Resources.Model.MultiGame.DataFilter.LH : Resources.Model.MultiGame.DataFilter.LowHome,
			VideoCameraAngle.Baserunners => isShort ? Resources.Model.MultiGame.DataFilter.BR : Resources.Model.MultiGame.DataFilter.Baserunner,
			VideoCameraAngle.Defense => isShort ? Resources.Model.MultiGame.DataFilter.Def : Resources.Model.MultiGame.DataFilter.Defense,
			VideoCameraAngle.Other1BSide => isShort ? Resources.Model.MultiGame.DataFilter.O1BS : Resources.Model.MultiGame.DataFilter.Other1BSide,
			VideoCameraAngle.Other3BSide => isShort ? Resources.Model.MultiGame.DataFilter.O3BS : Resources.Model.MultiGame.DataFilter.Other3BSide,
			VideoCameraAngle.Other1 => isShort ? Resources.Model.MultiGame.DataFilter.O1 : Resources.Model.MultiGame.DataFilter.Other1,
			VideoCameraAngle.Other2 => isShort ? Resources.Model.MultiGame.DataFilter.O2 : Resources.Model.MultiGame.DataFilter.Other2,
			VideoCameraAngle.Other3 => isShort ? Resources.Model.MultiGame.DataFilter.O3 : Resources.Model.MultiGame.DataFilter.Other3,
			_ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
		};
	}

	public bool HasAngles
	{
		get => _hasAngles;
		private set => this.RaiseAndSetIfChanged(ref _hasAngles, value);
	}

	public enum CameraAngleFilterMode
	{
		Or,
		And
	}

	public CameraAngleFilterMode FilterMode
	{
		get => _filterMode;

		set => this.RaiseAndSetIfChanged(ref _filterMode, value);
	}


	/// <summary>
	/// Merges the angles of every asset's angle videos with each event's logged angle, keeping only
	/// allowed angles. Null input returns an empty list and leaves HasAngles unchanged. An empty
	/// result falls back to all allowed angles with HasAngles false. Either way FilterMode returns
	/// to Or.
	/// </summary>
	protected override IEnumerable<VideoCameraAngle> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent>? items)
	{
		if (items == null)
		{
			return [];
		}

		var pitches = items as IMultiGameAtBatEvent[] ?? items.ToArray();

		// Angle is dereferenced with the null-forgiving operator, so an angle video with a null
		// Angle throws here.
		var pitchAsset = pitches.SelectMany(b => b.Assets).SelectMany(s => s.AngleVideos).Select(s => s.Angle!.Angle);
		var pitchAngle = pitches.Select(s => s.Assets.AsLoggedCameraAngle);
		var angles = pitchAsset.Union(pitchAngle).Distinct().Except([VideoCameraAngle.All]).Where(a => _allowedAngles.Contains(a)).OrderBy(GetOrder).ToArray();

		if(!angles.Any())
		{
			angles = _allowedAngles;
			HasAngles = false;
		}
		else
		{
			HasAngles = true;
		}
		
		FilterMode = CameraAngleFilterMode.Or;
		return angles;
	}

	/// <summary>
	/// Building distinct values forces FilterMode to Or, so the caller's mode is captured first and
	/// put back after the rebuild.
	/// </summary>
	public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent>? items, bool preserveSelection = false)
	{
		var mode = FilterMode;
		base.CreateFacets(items, preserveSelection);
		FilterMode = mode;
	}

	protected override void TrueSaveSelectionState(Persistance.DataFilterSelectionState selectionState)
	{
		if (selectionState == null)
			throw new ArgumentNullException(nameof(selectionState));
		selectionState.CameraAngles = Selected.ToArray();
		selectionState.CameraAngleMode = FilterMode;
	}
	protected override void LoadSelection(Persistance.IDataFilterSelectionSource source)
	{
		if(source == null)
			throw new ArgumentNullException(nameof(source));
		// A saved state with no angles leaves the current selection and mode untouched.
		if (source.State.CameraAngles?.Any() == true)
		{
			// With no facets yet there would be nothing to select, so facets are first built from
			// the saved angles.
			if(!AllFacets.Any())
			{
				CreateFacets(source.State.CameraAngles);
			}
			SelectFrom(source.State.CameraAngles);
			FilterMode = source.State.CameraAngleMode;
		}
	}

	public IEnumerable<VideoCameraAngle> OrderedSelected => Selected.OrderBy(OrderByPriority);

	/// <summary>
	/// Display priority, which differs from enum order. Angles not listed, such as Unknown, get 100
	/// and sort after all listed angles.
	/// </summary>
	private static int OrderByPriority(VideoCameraAngle angle)
	{
		return angle switch
		{
			VideoCameraAngle.Broadcast => 1,
			VideoCameraAngle.OtherBroadcast => 2,
			VideoCameraAngle.CF => 3,

			VideoCameraAngle.LowHome => 4,
			VideoCameraAngle.HighHome => 5,
			VideoCameraAngle.AboveHomePlate => 6,

			VideoCameraAngle.LHPOpen => 7,
			VideoCameraAngle.RHHOpen => 8,
			
			VideoCameraAngle.Other1BSide => 9,
			VideoCameraAngle.RHPOpen => 10,
			VideoCameraAngle.LHHOpen => 11,
			VideoCameraAngle.Other3BSide => 12,
			VideoCameraAngle.Baserunners => 13,
			VideoCameraAngle.Defense => 14,
			
			VideoCameraAngle.Other1 => 15,
			VideoCameraAngle.Other2 => 16,
			VideoCameraAngle.Other3 => 17,

			_ => 100
		};
	}

	public override void UpdateState(IEnumerable<IMultiGameAtBatEvent>? items)
	{
		_updatingState = true;
		base.UpdateState(items);
		_updatingState = false;
	}
	/// <summary>
	/// The mode is put back to Or before the base reset runs.
	/// </summary>
	public override void Reset()
	{
		FilterMode = CameraAngleFilterMode.Or;
		base.Reset();
	}

	public int TotalCount
	{
		get => _totalCount;
		private set => this.RaiseAndSetIfChanged(ref _totalCount, value);
	}

	/// <summary>
	/// For the length of the edit, TotalCount is recomputed on every facet IsSelected change and on
	/// every FilterMode change. WhenAnyValue also emits the current mode on subscription, so one
	/// recount follows straight away.
	/// </summary>
	public override void BeginEdit()
	{
		base.BeginEdit();
		CalculateTotalCount();
		_editDisposables.Add(
			_allFacets.ItemChanged
				.Where(i => i.PropertyName == nameof(IFilterFacet<IMultiGameAtBatEvent>.IsSelected))
				.Subscribe(_ => CalculateTotalCount()));
		_editDisposables.Add(
			this.WhenAnyValue(_ => _.FilterMode)
				.Subscribe(_ => CalculateTotalCount()));
	}

	/// <summary>
	/// Counts pitches that the whole data filter keeps, not only this angle filter.
	/// </summary>
	private void CalculateTotalCount()
	{
		TotalCount = (_dataFilter.Pitches.Source.Count(p => !_dataFilter.IsFiltered(p)));
	}

	/// <summary>
	/// Returns true when the event should be hidden for the given facet angle. The filter and flag
	/// are passed in because the method is static.
	/// </summary>
	private static bool IsFiltered(IMultiGameAtBatEvent atBatEvent, VideoCameraAngle cameraAngle, CameraAngleFilter filter, bool updatingState)
	{
		ArgumentNullException.ThrowIfNull(atBatEvent, nameof(atBatEvent));

		var mode = filter.FilterMode;
		if (updatingState)
			mode = CameraAngleFilterMode.Or;
		switch (mode)
		{
			case CameraAngleFilterMode.Or:
				// A null anywhere in the chain makes the negated Contains null, and null != false
				// is true, so an event with no assets counts as lacking the angle. Example: with
				// Assets null, both clauses are true and the event is hidden.
				return !atBatEvent?.Assets?.SelectMany(sm => sm?.AngleVideos)?.Select(s => s.Angle?.Name)?.Contains(VideoAngles.GetName(cameraAngle)) != false &&
				       atBatEvent?.Assets?.AsLoggedCameraAngle != cameraAngle;
			case CameraAngleFilterMode.And:
				{
					// And mode ignores the cameraAngle argument and checks against every selected
					// facet at once.
					var angles = filter.AllFacets.Where(f => f.IsSelected).Cast<ISelectableModel<VideoCameraAngle>>().Select(f => VideoAngles.GetName(f.Model)).ToArray();
					// With nothing selected, no event is hidden.
					if (!angles.Any())
						return false;
					// With exactly one angle the test matches Or, except that the logged angle is
					// compared by name.
					if (angles.Count() == 1)
					{
						var angle = angles.First();
						return !atBatEvent!.Assets?.SelectMany(sm => sm?.AngleVideos)?.Select(s => s.Angle?.Name)?.Contains(angle) != false &&
						       VideoAngles.GetName(atBatEvent!.Assets.AsLoggedCameraAngle) != angle;
					}
					// With two or more angles, only the event-only assets (the pitch itself) count and the logged angle
					// is ignored, so a pitch is shown only if all selected angle names occur among
					// its pitch videos.
					var pitchAngles = atBatEvent?.Assets?.Where(a => a.AssetType == VideoAssetType.EventOnly)?.SelectMany(sm => sm?.AngleVideos)?.Select(s => s.Angle?.Name).ToArray();
				
					// Example: Broadcast and CF are selected, and the event-only videos show only
					// Broadcast. CF is missing, so the event is hidden. An event with no assets is
					// hidden as well.
					return pitchAngles == null || !angles.All(angle => pitchAngles.Contains(angle));

				}
			default:
				throw new InvalidOperationException($"Provided filter mode is not supported - {mode}.");
		}
	}
}
