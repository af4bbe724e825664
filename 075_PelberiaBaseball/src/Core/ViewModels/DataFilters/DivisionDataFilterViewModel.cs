/*
 * Editor page for the division section of a data filter; all behavior comes from the base class
 * through the Division menu item.
 */
using Pelberia.Baseball.Core.Services;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public sealed class DivisionDataFilterViewModel : DataFilterViewModelBase
{
   public DivisionDataFilterViewModel(
       IDataFilterStateProvider stateProvider) : base(stateProvider) { }

   internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.Division;
}
