using ReactiveUI;

namespace TelvaRia.Model.DataFilters;

/// <summary>
/// Every subclass reports IsPelberiaData as true. Subclasses supply the name, equality and refresh.
/// </summary>
public abstract class PelberiaDataFilterEntity : ReactiveObject, IFilterEntity
{
  public bool IsPelberiaData => true;
  public abstract string Name { get; }

  protected PelberiaDataFilterEntity()
  {
  }

  public abstract bool Equals(IFilterEntity? other);

  public abstract void RefreshFacet(FilterRefreshContext context);
}
