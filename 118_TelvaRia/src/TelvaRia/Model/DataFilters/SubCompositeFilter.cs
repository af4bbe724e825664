/*
 * Combines several child filter facet groups into one filter over HeatMapShot items, and every
 * child must be both an IDataFilter and an IMultiSelection or the casts throw. Edit, load, save,
 * reset, clear and facet-creation calls go to each child in turn, and the summaries are built from
 * the selected facets of available children. IsAllSelected is kept in step in both directions:
 * setting it pushes the value down to the available children, and changes in AllSelectedGroups
 * recompute it from them. RefreshFilter should run after availability changes so that
 * IsAllSelected and IsEmpty count only the children available in that context.
 */
using Pelberia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Utilities;
using Pelberia.Common;
using Pelberia.Filtering;
using ReactiveUI;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace TelvaRia.Model.DataFilters;

public abstract class SubCompositeFilter : CompositeFilterFacetGroup<HeatMapShot>, IDataFilter
{
  private bool _isAvailable;
  private bool _isAllSelected;

  public abstract string Name { get; }

  public abstract ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState);

  public IFilterPredicate<HeatMapShot> FilterPredicate
  {
    get { return this; }
  }

  public SubCompositeFilter()
  {
    IsAvailable = true;

    // Lists the child groups whose IsAllSelected is true. Items leaving this list can clear the
    // composite flag, and items entering it can only set it.
    AllSelectedGroups = base.FacetGroups
      .CreateDerivedCollection(
        (IFilterFacetGroup<HeatMapShot> f) => (IMultiSelection)f,
        (IFilterFacetGroup<HeatMapShot> f) => ((IMultiSelection)f).IsAllSelected);

    this.WhenAnyValue(p => p.IsAllSelected)
      .Subscribe(isAllSelected => { UpdateSelections(isAllSelected); });

    // A pure removal recomputes IsAllSelected from scratch, so one child losing its full selection
    // turns the composite flag off. A reset notification, where both lists are null, matches
    // neither subscription.
    AllSelectedGroups.Changed
      .Where(p => p.NewItems == null && p.OldItems != null)
      .Subscribe(_ => { UpdateAllSelection(); });

    AllSelectedGroups.Changed
      .Where(p => p.NewItems != null && p.OldItems == null)
      .Subscribe(_ => { UpdateAllSelectionOnSingleChange(); });
  }

  protected virtual void UpdateSelections(bool isAllSelected)
  {
    var selectionGroup = base
      .FacetGroups
      ?.Where(IsAvailableFilter)
      .Cast<IMultiSelection>()
      .ToList();

    // When turning the flag off while some child is already partly selected, the method returns
    // without touching the children. Deselecting one child flips the flag to false, and this check
    // stops that from clearing the others: with three children fully selected and one then
    // cleared, the other two keep their selection. The method also returns when turning the flag
    // on if every child is already fully selected.
    if (selectionGroup == null ||
        selectionGroup.Any(p => !p.IsAllSelected) && !isAllSelected ||
        selectionGroup.All(p => p.IsAllSelected) && isAllSelected)
    {
      return;
    }

    selectionGroup.DoNow(facet => { facet.IsAllSelected = isAllSelected; });
  }

  public bool IsChanged => base.FacetGroups.OfType<IEditableFilterFacetGroup<HeatMapShot>>().Any(f => f.IsChanged);
  public bool IsValid => true;

  /// <summary>
  /// Builds a new array on each access, and the cast throws if a child is not an IDataFilter.
  /// </summary>
  protected IReadOnlyCollection<IDataFilter> DataFilters => base.FacetGroups.Cast<IDataFilter>().ToArray();

  /// <summary>
  /// Also true when there are no children.
  /// </summary>
  public virtual bool IsServerFilter => DataFilters.All(p => p.IsServerFilter);
  public virtual bool LeaderboardsDisabled => false;

  public void BeginEdit()
  {
    DataFilters.DoNow(df => df.BeginEdit());
  }

  public void CancelEdit()
  {
    DataFilters.DoNow(df => df.CancelEdit());
  }

  public void EndEdit()
  {
    DataFilters.DoNow(df => df.EndEdit());
  }

  public void Load(DataFiltersSelectionState state)
  {
    DataFilters.DoNow(df => df.Load(state));
  }

  public void RefreshFilter(FilterRefreshContext context)
  {
    // Availability is set before the children refresh and before the flag is recomputed, so the
    // flag only considers children that are available in this context.
    FilterFacetGroupHelper.SetAvailability(this, context);

    foreach (var filter in DataFilters)
    {
      filter.RefreshFilter(context);
    }

    UpdateAllSelection();
    this.RaisePropertyChanged(nameof(ShortSummary));
    this.RaisePropertyChanged(nameof(IsEmpty));
  }

  public void Reset()
  {
    // Clearing the flag first lets UpdateSelections clear the children if they were all fully
    // selected, before each child resets itself.
    IsAllSelected = false;
    DataFilters.DoNow(df => df.Reset());
  }

  public void Clear()
  {
    IsAllSelected = false;
    DataFilters.DoNow(df => df.Clear());
  }

  public void Save(DataFiltersSelectionState state)
  {
    DataFilters.DoNow(df => df.Save(state));
  }

  /// <summary>
  /// The values go to every child, so this suits values all children take (an empty collection
  /// empties them all); the facet services fill each child with its own kind of values.
  /// </summary>
  public void CreateFacets(IReadOnlyCollection<object> values, bool preserveSelection = false)
  {
    DataFilters.DoNow(df => df.CreateFacets(values, preserveSelection));
    this.RaisePropertyChanged(nameof(IsEmpty));
  }

  public IFilterFacetGroupState<HeatMapShot> GetState()
  {
    return new CompositeFilterFacetGroupState<HeatMapShot>(this);
  }


  public override string ShortSummary => GetShortSummary();

  public override string Summary => GetSummary();

  public bool IsAvailable
  {
    get { return _isAvailable; }
    set
    {
      this.RaiseAndSetIfChanged(ref _isAvailable, value);
      this.RaisePropertyChanged(nameof(ShortSummary));
    }
  }

  /// <summary>
  /// True when no available child has content, including when no child is available.
  /// </summary>
  public bool IsEmpty => !base.FacetGroups.Where(IsAvailableFilter).Any(fg => !fg.IsEmpty);

  public bool IsAllSelected
  {
    get { return _isAllSelected; }
    set { this.RaiseAndSetIfChanged(ref _isAllSelected, value); }
  }

  public IReactiveDerivedList<IMultiSelection> AllSelectedGroups { get; }

  public IEnumerable<IFilterFacet<HeatMapShot>> GetSelectedOrderedFacets()
  {
    return base.FacetGroups
      .OfType<IDataFilter>()
      .Where(IsAvailableFilter)
      .SelectMany(p => p.GetSelectedOrderedFacets());
  }

  private string GetShortSummary()
  {
    var shortSummaryCount = GetSelectedOrderedFacets().Select(y => y.Name).ToArray().Count();
    // Shows the selected facet count in parentheses, for example "(3)" for three facets, and an
    // empty string when nothing is selected.
    return shortSummaryCount < 1 ? string.Empty : $"({shortSummaryCount})";
  }

  private string GetSummary()
  {
    var selectedNameList = GetSelectedOrderedFacets().Select(y => y.Name);

    return string.Join(", ", selectedNameList);
  }

  protected virtual void UpdateAllSelection()
  {
    var selectValues = base.FacetGroups?.Cast<IMultiSelection>();

    if (selectValues == null)
      return;

    // If no child is available the result is true, because All holds over an empty set.
    IsAllSelected = selectValues
      .Where(IsAvailableFilter)
      .All(p => p.IsAllSelected);
    this.RaisePropertyChanged(nameof(IsEmpty));
  }

  protected virtual void UpdateAllSelectionOnSingleChange()
  {
    var selectValues = base.FacetGroups?.Cast<IMultiSelection>();

    if (selectValues == null)
      return;

    // Only ever sets the flag to true. Lowering it is left to UpdateAllSelection, which runs on
    // removals.
    if (selectValues.Where(IsAvailableFilter).All(p => p.IsAllSelected))
    {
      IsAllSelected = true;
    }

    this.RaisePropertyChanged(nameof(IsEmpty));
  }

  private bool IsAvailableFilter<T>(T item)
  {
    var dataFilter = item as IDataFilter;

    // Items that are not IDataFilter count as unavailable.
    return dataFilter is { IsAvailable: true };
  }
}
