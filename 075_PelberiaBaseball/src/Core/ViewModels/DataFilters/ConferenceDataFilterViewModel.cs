/*
 * Conference filter page: it adds only its menu identity, Conference, to the base view model's
 * behaviour.
 */
using Pelberia.Baseball.Core.Services;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters
{
    public sealed class ConferenceDataFilterViewModel : DataFilterViewModelBase
    {
        public ConferenceDataFilterViewModel(IDataFilterStateProvider stateProvider)
            : base(stateProvider)
        {
        }

        internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.Conference;
    }
}
