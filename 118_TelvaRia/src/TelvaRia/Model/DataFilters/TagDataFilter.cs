/*
 * Pairs an IFilter with a LogicalOperator that starts as And and raises a change notification when
 * reassigned. The type is marked obsolete.
 */
using ReactiveUI;
using System;

namespace TelvaRia.Model.DataFilters;

[Obsolete("UX no longer supports LogicalOperator.")]
public class TagDataFilter : ReactiveObject, ITagDataFilter
{
  private LogicalOperator _operator;

  public TagDataFilter(IFilter filter)
  {
    Filter   = filter;
    Operator = LogicalOperator.And;
  }

  public IFilter Filter { get; }

  public LogicalOperator Operator
  {
    get { return _operator; }
    set { this.RaiseAndSetIfChanged(ref _operator, value); }
  }
}
