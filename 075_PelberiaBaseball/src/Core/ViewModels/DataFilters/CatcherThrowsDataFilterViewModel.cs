/*
 * Catcher-throws filter page: it adds only its menu identity, CatcherThrows, to the base view
 * model's behaviour.
 */
using Pelberia.Baseball.Core.Services;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters
{
    public sealed class CatcherThrowsDataFilterViewModel : DataFilterViewModelBase
    {
        public CatcherThrowsDataFilterViewModel(IDataFilterStateProvider stateProvider)
            : base(stateProvider)
        {
        }

        internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.CatcherThrows;
    }
}
