/*
 * Catcher-blocks filter page: it adds only its menu identity, CatcherBlocks, to the base view
 * model's behaviour.
 */
using Pelberia.Baseball.Core.Services;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters
{
    public sealed class CatcherBlocksDataFilterViewModel : DataFilterViewModelBase
    {
        public CatcherBlocksDataFilterViewModel(IDataFilterStateProvider stateProvider)
            : base(stateProvider)
        {
        }

        internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.CatcherBlocks;
    }
}
