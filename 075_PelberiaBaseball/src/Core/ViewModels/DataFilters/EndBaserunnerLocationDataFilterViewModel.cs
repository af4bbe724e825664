/*
 * Editor page for the end baserunner location section; all behavior comes from the base class
 * through its menu item.
 */
using Pelberia.Baseball.Core.Services;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public sealed class EndBaserunnerLocationDataFilterViewModel : DataFilterViewModelBase
{
   public EndBaserunnerLocationDataFilterViewModel(
      IDataFilterStateProvider stateProvider) : base(stateProvider) { }

   internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.EndBaserunnerLocation;
}
