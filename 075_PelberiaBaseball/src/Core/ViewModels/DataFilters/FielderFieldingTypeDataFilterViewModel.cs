/*
 * Editor page for the fielder fielding type section; all behavior comes from the base class
 * through its menu item.
 */
using Pelberia.Baseball.Core.Services;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public sealed class FielderFieldingTypeDataFilterViewModel : DataFilterViewModelBase
{
   public FielderFieldingTypeDataFilterViewModel(
      IDataFilterStateProvider stateProvider) : base(stateProvider) { }

   internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.FielderFieldingType;
}
