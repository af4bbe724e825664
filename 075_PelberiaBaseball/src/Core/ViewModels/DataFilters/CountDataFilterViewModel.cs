/*
 * Count filter page: it adds only its menu identity, Count, to the base view model's behaviour.
 */
using Pelberia.Baseball.Core.Services;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters
{
    public sealed class CountDataFilterViewModel : DataFilterViewModelBase
    {
        public CountDataFilterViewModel(IDataFilterStateProvider stateProvider)
            : base(stateProvider)
        {
        }

        internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.Count;
    }
}
