/*
 * Tracks the minimum, maximum and average of one pitch value over a set of at-bat events, plus a
 * list of range facets that are edited inside those bounds. CreateFacets keeps only pitch events
 * and works out the bounds through overridable selectors. It then either rebuilds a single facet
 * covering the whole range, or keeps the existing facets and clamps each one to the new bounds.
 * Changes to the facet collection re-raise IsFirst on every facet and refresh ShortSummary.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// Filter group made up of RangeFilterFacet husk items
/// </summary>
public abstract class RangeFilterFacetGroup<T>
	: EditableFilterFacetGroup<IMultiGameAtBatEvent>, IResetable, IReadOnlyRange<T>
	where T : struct, IEquatable<T>, IComparable<T>
{
	#region Data

	private T _minimum;
	private T _maximum;
	private double _average;
	private int _count;
	private bool _isValidRanges = true;

	#endregion

	#region Ctors

	protected RangeFilterFacetGroup()
	{
		// Any add, remove or move can change which facet comes first, so every facet re-raises
		// IsFirst after each collection change.
		_allFacets.Changed.Subscribe(FixIsFirst);

		// ShortSummary depends on the facets' bounds, so it is refreshed whenever a facet's
		// Minimum or Maximum changes and whenever facets are removed.
		_allFacets.ItemChanged.Where(e => e.PropertyName == nameof(Minimum) || e.PropertyName == nameof(Maximum))
			.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));

		_allFacets.ItemsRemoved.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
	}

	#endregion

	#region Public Properties

	protected virtual T DefaultMinValue => default;
	protected virtual T DefaultMaxValue => default;

	public T Minimum
	{
		get => _minimum;
		set
		{
			// An unchanged value returns here, so HasMetricData is only notified when the bound
			// really moves.
			if (EqualityComparer<T>.Default.Equals(_minimum, value))
				return;

			this.RaiseAndSetIfChanged(ref _minimum, value);
			this.RaisePropertyChanged(nameof(HasMetricData));
		}
	}

	public T Maximum
	{
		get => _maximum;
		set
		{
			if (EqualityComparer<T>.Default.Equals(_maximum, value))
				return;

			this.RaiseAndSetIfChanged(ref _maximum, value);
			this.RaisePropertyChanged(nameof(HasMetricData));
		}
	}

	/// <summary>
	/// True when either bound differs from its default; for example, with both defaults 0, bounds
	/// of 0 and 95 give true.
	/// </summary>
	public bool HasMetricData => !Minimum.Equals(DefaultMinValue) || !Maximum.Equals(DefaultMaxValue);

	public double Average
	{
		get => _average;
		set => this.RaiseAndSetIfChanged(ref _average, value);
	}

	public override bool IsEmpty => VisibleFacets.Cast<RangeFilterFacet<T>>().All(f => f.IsEmpty);

	public int Count
	{
		get => _count;
		protected set
		{
			if (_count == value)
				return;

			var oldValue = _count;
			_count = value;
			this.RaisePropertyChanged();

			// HasFilterableItems only flips when Count crosses zero, as in 0→3 or 3→0, so a change
			// from 3 to 5 raises only Count.
			if ((oldValue == 0 ? value > 0 : value == 0))
				this.RaisePropertyChanged(nameof(HasFilterableItems));
		}
	}

	/// <inheritdoc />
	public override bool HasFilterableItems => Count > 0;

	public bool IsValidRanges
	{
		get => _isValidRanges;
		set
		{
			if (_isValidRanges == value)
				return;

			_isValidRanges = value;
			this.RaisePropertyChanged();
		}
	}

	#endregion

	/// <inheritdoc />
	public override IReadOnlyReactiveList<IFilterFacet<IMultiGameAtBatEvent>> VisibleFacets => _allFacets;

	#region Public Methods

	internal abstract T SelectPitchValue(IMultiGameAtBatEvent atBatEvent);

	internal abstract double CalcAverage(IEnumerable<T> values);

	protected virtual IEnumerable<IMultiGameAtBatEvent> GetItemsForMinMax(IEnumerable<IMultiGameAtBatEvent> items)
		=> items;

	public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent>? items, bool preserveSelection)
	{
		T newMin = DefaultMinValue;
		T newMax = DefaultMaxValue;
		double newAvg = 0;

		// Non-pitch events are dropped, and null items become an empty array, so the bounds stay
		// at DefaultMinValue and DefaultMaxValue and the average at 0.
		var events = items?.Where(p => p.AtBatEventType == AtBatEventType.Pitch).ToArray() ?? [];
		if (Helpers.Any(events))
		{
			var actualData = GetItemsForMinMax(events).ToArray();
			if (Helpers.Any(actualData))
			{
				// Separate min and max selectors let a subclass read a different value for each
				// side of the range from the same event.
				newMin = actualData.Select(SelectMinPitchValue).Min();
				newMax = actualData.Select(SelectMaxPitchValue).Max();
				newAvg = CalcAvg(actualData.Select(SelectAvgPitchValue));
			}
			else
			{
				// no data to get min & max - needed when pitch types selected etc
				newMin = default;
				newMax = default;
				newAvg = 0;
			}
		}

		// Existing facets are kept only when the caller asks for it and at least one facet exists;
		// otherwise the group falls through to Reset.
		if (preserveSelection && !_allFacets.IsEmpty)
		{
			using (var disposer = new System.Reactive.Disposables.CompositeDisposable())
			{
				foreach (var item in _allFacets)
				{
					var facet = (RangeFilterFacet<T>)item;
					var emptyMin = facet.IsEmptyMinimum();
					var emptyMax = facet.IsEmptyMaximum();
					// Each lambda runs when the using block disposes the composite, which is after
					// the group's Minimum, Maximum and Average are set below. The empty flags are
					// captured beforehand.
					disposer.Add(System.Reactive.Disposables.Disposable.Create(() =>
					{
						// An empty side takes the new bound, while a set side is only pulled
						// inward; for example, a facet of 80–90 with new bounds of 85–100 becomes
						// 85–90.
						if (emptyMin)
							facet.Minimum = newMin;
						else if (facet.Minimum.CompareTo(newMin) < 0)
							facet.Minimum = newMin;

						if (emptyMax)
							facet.Maximum = newMax;
						else if (facet.Maximum.CompareTo(newMax) > 0)
							facet.Maximum = newMax;
					}));
				}

				Minimum = newMin;
				Maximum = newMax;
				Average = newAvg;
			}
		}
		else
		{
			Minimum = newMin;
			Maximum = newMax;
			Average = newAvg;

			// Reset builds its single facet from the current Minimum and Maximum, so those must be
			// assigned before this call.
			Reset();
		}
	}

	/// <summary>
	/// Does nothing; recalculation goes through UpdateStateInternal, which calls CreateFacets with
	/// preserveSelection set.
	/// </summary>
	public override void UpdateState(IEnumerable<IMultiGameAtBatEvent> items)
	{
	}

	/// <inheritdoc cref="CreateFacets(IEnumerable{IMultiGameAtBatEvent}, bool)" />
	protected void UpdateStateInternal(IEnumerable<IMultiGameAtBatEvent> items)
		=> CreateFacets(items, true);

	protected virtual T SelectMinPitchValue(IMultiGameAtBatEvent atBatEvent) => SelectPitchValue(atBatEvent);

	protected virtual T SelectMaxPitchValue(IMultiGameAtBatEvent atBatEvent) => SelectPitchValue(atBatEvent);

	protected virtual T SelectAvgPitchValue(IMultiGameAtBatEvent atBatEvent) => SelectPitchValue(atBatEvent);

	protected virtual double CalcAvg(IEnumerable<T> values) => CalcAverage(values);

	/// <summary>
	/// Clears all facets and adds one spanning the whole range
	/// </summary>
	public virtual void Reset()
	{
		_allFacets.Clear();
		AddFacet();
	}

	internal virtual RangeFilterFacet<T> CreateFacet(T minimum, T maximum)
		=> new(this, minimum, maximum);

	public void AddFacet()
	{
		// Uses the group's current bounds, so the new facet spans the whole known range.
		AddFacet(_minimum, _maximum);
	}

	public void AddFacet(Range<T> range)
	{
		AddFacet(range.Minimum, range.Maximum);
	}

	public void AddFacet(T minimum, T maximum)
	{
		var facet = CreateFacet(minimum, maximum);
		_allFacets.Add(facet);
	}

	internal void AddFacets(IEnumerable<RangeFilterFacet<T>> facets)
		=> _allFacets.AddRange(facets);

	public void RemoveFacet(RangeFilterFacet<T> facet)
	{
		_allFacets.Remove(facet);
	}

	internal void ClearFacets() => _allFacets.Clear();

	/// <summary>
	/// Invalid ranges never count as changed (so Apply stays off), and the base only restores a changed
	/// group: Cancel puts the ranges saved at BeginEdit back itself while they are invalid.
	/// </summary>
	public override void CancelEdit()
	{
		if (_state != null && !IsValidRanges) _state.RestoreState(this);
		base.CancelEdit();
	}

	#endregion

	#region Interface Implementations

	/// <inheritdoc />
	public override IFilterFacetGroupState<IMultiGameAtBatEvent> GetState()
		=> new RangeFilterFacetGroupState<T>(this);

	#endregion

	private void FixIsFirst(NotifyCollectionChangedEventArgs _)
		=> _allFacets.Cast<ReactiveObject>().DoNow(f => f.RaisePropertyChanged("IsFirst"));
}
