/*
 * A value facet group whose content depends on a team selection. It counts as empty while no
 * TeamContext is set.
 */
using System.Collections.Generic;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.DataFilters.Team;

namespace TelvaRia.Model.DataFilters;

public abstract class TeamDependentFilter<TFilter,TValue> : DataFilterValueFacetGroup<TFilter, TValue>, ITeamDependentDataFilter where TFilter : DataFilterValueFacetGroup<TFilter, TValue>, IDataFilter, new()
{
  protected TeamDependentFilter(IComparer<TValue> comparer = null)
    : base(comparer)
  {
  }

  public virtual ITeamSelection? TeamContext { get; set; }

  public override bool IsEmpty => base.IsEmpty || TeamContext == null;

  public override TFilter CloneFilter()
  {
    var result = (base.CloneFilter() as ITeamDependentDataFilter)!;
    // The clone receives TeamContext.Clone() instead of the same object, and a missing context
    // stays null.
    result.TeamContext = (TeamContext == null ? null : TeamContext.Clone())!;
    return (TFilter)result;
  }
}
