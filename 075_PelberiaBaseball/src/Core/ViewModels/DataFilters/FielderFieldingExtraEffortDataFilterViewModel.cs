/*
 * Editor page for the fielder fielding extra effort section; all behavior comes from the base
 * class through its menu item.
 */
using Pelberia.Baseball.Core.Services;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public sealed class FielderFieldingExtraEffortDataFilterViewModel : DataFilterViewModelBase
{
   public FielderFieldingExtraEffortDataFilterViewModel(
      IDataFilterStateProvider stateProvider) : base(stateProvider) { }

   internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.FielderFieldingExtraEffort;
}
