/*
 * Filter menu entry for the starting baserunner location. It adds only its menu identity to the
 * shared filter behaviour.
 */
namespace Pelberia.Baseball.Core.ViewModels.DataFilters
{
    using Services;

    public sealed class StartBaserunnerLocationDataFilterViewModel
        : DataFilterViewModelBase
    {
        public StartBaserunnerLocationDataFilterViewModel(
            IDataFilterStateProvider stateProvider)
            : base(stateProvider)
        {
        }

        internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.StartBaserunnerLocation;
    }
}
