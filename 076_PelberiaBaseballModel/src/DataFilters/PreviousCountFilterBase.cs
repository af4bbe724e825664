/*
 * Provides the shared count filter: four preset counts (5, 10, 25, 50) plus a custom facet whose
 * SelectedValue and MaxValue carry the real setting. Reactive subscriptions keep them in step:
 * picking a preset writes its number into the custom facet, and each custom value change reselects
 * the matching preset. The custom facet selects itself only for values strictly between 0 and
 * MaxValue, and BeginEdit/EndEdit postpone that rule during multi-value writes. State classes
 * snapshot the custom values for restore and comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

using ReactiveUI;
using ReactiveUI.SourceGenerators;

using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

public abstract partial class PreviousCountFilterBase : DataFilterValueFacetGroup<int> {

	internal PreviousCountFilterBase(DataFilter dataFilter) {
		ArgumentNullException.ThrowIfNull(dataFilter);

		DataFilter = dataFilter;

		base.Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, int>(IsFiltered));

		Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));

		// The custom facet goes last, at index 4, and the subscriptions below reach the presets by
		// indexes 0 to 3.
		CustomFacet = new PreviousCountFilterFacet(this, 0, new FuncValueFilterPredicate<IMultiGameAtBatEvent, int>(IsFiltered)) {
		};

		// Add predefined options
		_allFacets.Add(CreateFacet(Option1));
		_allFacets.Add(CreateFacet(Option2));
		_allFacets.Add(CreateFacet(Option3));
		_allFacets.Add(CreateFacet(Option4));
		_allFacets.Add(CustomFacet);

		CustomFacet.WhenAnyValue(v => v.SelectedValue, v => v.MaxValue)
			.Subscribe(values => {
				this.RaisePropertyChanged(nameof(IsChanged));

				// A preset counts as selected only while the custom facet is selected and holds
				// exactly its value, e.g. 25 selects index 2 and 30 selects none.
				_allFacets[0].IsSelected = CustomFacet.IsSelected && values.Item1 == Option1;
				_allFacets[1].IsSelected = CustomFacet.IsSelected && values.Item1 == Option2;
				_allFacets[2].IsSelected = CustomFacet.IsSelected && values.Item1 == Option3;
				_allFacets[3].IsSelected = CustomFacet.IsSelected && values.Item1 == Option4;

				this.RaisePropertyChanged(nameof(ShortSummary));
			});

		// Only a change to selected is acted on, so deselecting a preset leaves the custom value
		// unchanged.
		_allFacets[0].WhenAnyValue(f => f.IsSelected).Where(value => value).Subscribe(_ => CustomFacet.SelectedValue = Option1);
		_allFacets[1].WhenAnyValue(f => f.IsSelected).Where(value => value).Subscribe(_ => CustomFacet.SelectedValue = Option2);
		_allFacets[2].WhenAnyValue(f => f.IsSelected).Where(value => value).Subscribe(_ => CustomFacet.SelectedValue = Option3);
		_allFacets[3].WhenAnyValue(f => f.IsSelected).Where(value => value).Subscribe(_ => CustomFacet.SelectedValue = Option4);
	}

	private const int Option1 = 5;
	private const int Option2 = 10;
	private const int Option3 = 25;
	private const int Option4 = 50;

	/// <inheritdoc />
	public override string ShortSummary => (CustomFacet.IsSelected ? CustomFacet.SelectedValue.ToString() : string.Empty) ?? "";

	/// <summary>
	/// The custom facet for user-defined counts.
	/// </summary>
	public PreviousCountFilterFacet CustomFacet { get; }

	public DataFilter DataFilter { get; }

	/// <summary>
	/// Gets the filtered at-bat IDs.
	/// </summary>
	/// <value>Enumerable of at-bat IDs after applying filters.</value>
	public IEnumerable<string> FilteredIds { get; protected set; }

	/// <summary>
	/// The maximum count of items available for filtering.
	/// </summary>
	[Reactive]
	public partial int MaxCount { get; protected set; }

	/// <summary>
	/// Gets a dictionary of at-bat IDs per game ID.
	/// </summary>
	/// <value>
	/// Dictionary where key is game ID and value is list of at-bat IDs.
	/// </value>
	public Dictionary<string, string[]> AtBatsPerGame { get; private set; }

	/// <summary>
	/// AtBat IDs.
	/// </summary>
	/// <value>Enumerable of AtBat IDs.</value>
	public IEnumerable<string> AtBatIds { get; private set; }

	/// <summary>
	/// Updates the filter state based on selected data items.
	/// </summary>
	/// <param name="items">Selected data items to use for calculating filter options.</param>
	/// <param name="retry">Indicates whether to retry if no items are selected.</param>
	protected abstract void UpdateState(IEnumerable<IMultiGameAtBatEvent> items, bool retry);

	public override void Reset() {
		CustomFacet.SelectedValue = CustomFacet.MaxValue;

		base.Reset();
	}

	public override void EndEdit() {
		base.EndEdit();

		// When nothing is selected after the edit, the custom facet returns to the full MaxCount
		// and every facet is deselected. This happens inside an edit block so the auto-select rule
		// does not fire in between.
		if (IsEmpty) {
			CustomFacet.BeginEdit();

			CustomFacet.MaxValue = MaxCount;
			CustomFacet.SelectedValue = MaxCount;

			AllFacets.DoNow(f => f.IsSelected = false);

			CustomFacet.EndEdit();
		}
	}

	public override IFilterFacetGroupState<IMultiGameAtBatEvent> GetState() => new PreviousCountFilterState(this);

	protected virtual bool IsFiltered(IMultiGameAtBatEvent atBatEvent, int value) => false;
}

public partial class PreviousCountFilterFacet : ValueFilterFacet<IMultiGameAtBatEvent, int> {

	[Reactive]
	public partial bool IsInEditMode { get; set; }

	[Reactive]
	public partial int SelectedValue { get; set; }

	/// <summary>
	/// The setter raises a change notification on every assignment, even of the same value, which
	/// re-runs the facet's selection rule.
	/// </summary>
	public int MaxValue {
		get;
		set {
			field = value;

			this.RaisePropertyChanged(nameof(MaxValue));
		}
	}

	public override string Name => SelectedValue.ToString();

	public PreviousCountFilterFacet(PreviousCountFilterBase parent, int model, IValueFilterPredicate<IMultiGameAtBatEvent, int> predicate, bool selected = false) :
		base(parent, model, predicate, selected) {

		// When user changes value, automatically mark as selected
		this.WhenAnyValue(v => v.SelectedValue, v => v.MaxValue, v => v.IsInEditMode).Subscribe(values => {
			(int selectedValue, int maxValue, bool editMode) = values;

			// While editing, no rule applies. EndEdit flips IsInEditMode and so re-runs the rule
			// once with the final values.
			if (editMode) {
				return;
			}

			if (IsSelected && selectedValue == maxValue) {
				return;
			}

			// Values above the maximum are clamped, and the assignment re-enters this handler. A
			// preset of 50 with MaxValue 30 becomes 30 and leaves the facet unselected, since 50 <
			// 30 is false.
			if (selectedValue > maxValue) {
				SelectedValue = maxValue;
			}

			// With max 120, a value of 25 selects the facet, while 0 and 120 do not.
			IsSelected = selectedValue > 0 && selectedValue < maxValue;
		});
	}

	internal void BeginEdit() => IsInEditMode = true;

	internal void EndEdit() => IsInEditMode = false;
}

class PreviousCountFilterFacetState : FilterFacetState<IMultiGameAtBatEvent> {
	internal int SelectedValue { get; private set; }

	internal int MaxValue { get; private set; }

	internal PreviousCountFilterFacetState(PreviousCountFilterFacet facet) : base(facet) {
		MaxValue = facet.MaxValue;
		SelectedValue = facet.SelectedValue;
	}

	/// <summary>
	/// The facet must be a PreviousCountFilterFacet or the cast throws. MaxValue is restored before
	/// SelectedValue so the clamp compares against the restored maximum.
	/// </summary>
	public override void RestoreState(IFilterFacet<IMultiGameAtBatEvent> facet) {
		base.RestoreState(facet);

		((PreviousCountFilterFacet)facet).MaxValue = MaxValue;
		((PreviousCountFilterFacet)facet).SelectedValue = SelectedValue;
	}
}

class PreviousCountFilterState : FilterFacetGroupState<IMultiGameAtBatEvent> {
	internal PreviousCountFilterState(PreviousCountFilterBase filter) : base(filter) { }

	protected override IFilterFacetState<IMultiGameAtBatEvent> GetState(IFilterFacet<IMultiGameAtBatEvent> facet) => facet switch {
		PreviousCountFilterFacet v => new PreviousCountFilterFacetState(v),
		_ => base.GetState(facet),
	};

	/// <summary>
	/// Besides the base comparison, the custom facet's selection and value are checked against the
	/// snapshot, so moving from 10 to 25 counts as a change.
	/// </summary>
	public override bool IsChanged(IFilterFacetGroup<IMultiGameAtBatEvent> filter) {
		if (base.IsChanged(filter)) {
			return true;
		}

		var concreteFilter = (PreviousCountFilterBase)filter;
		var customFacetState = (PreviousCountFilterFacetState)_state[concreteFilter.CustomFacet];

		return concreteFilter.CustomFacet.IsSelected != customFacetState.IsSelected || concreteFilter.CustomFacet.SelectedValue != customFacetState.SelectedValue;
	}
}
