/*
 * Delays restoring a saved selection until facets exist. LoadSelection only keeps the state. The
 * next CreateFacets call builds the facets first, then passes that state to LoadSelection once and
 * drops it.
 */
using TelvaRia.Model.DataFilters.Persistance;
using System.Collections.Generic;

namespace TelvaRia.Model.DataFilters;

public abstract class TeamDependentDelayedRestoreFilter<TFilter, TValue> : TeamDependentFilter<TFilter, TValue>
  where TFilter : DataFilterValueFacetGroup<TFilter, TValue>, IDataFilter, new()
{
  private DataFiltersSelectionState? _stateToRestore;

  protected TeamDependentDelayedRestoreFilter(IComparer<TValue> comparer = null) 
    : base(comparer)
  {
  }

  protected override void LoadSelection(DataFiltersSelectionState source)
  {
    _stateToRestore = source;
  }

  public override void Reset()
  {
    base.Reset();
    // Reset also discards any pending state, so a later CreateFacets does not reapply it.
    _stateToRestore = null;
  }

  public override void CreateFacets(IEnumerable<TValue> values, bool preserveSelection = false)
  {
    base.CreateFacets(values, preserveSelection);

    if (_stateToRestore != null)
    {
      LoadSelection(_stateToRestore);
      _stateToRestore = null;
    }
  }
}
