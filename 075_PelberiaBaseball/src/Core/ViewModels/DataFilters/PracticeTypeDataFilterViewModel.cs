using Pelberia.Baseball.Core.Services;

using Pelberia.Baseball.Model;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters
{
    /// <summary>
    /// View model for editing the practice (game/practice type) portion of data filters.
    /// <para>
    /// Corresponds to the "GAME/PRACTICE TYPE" flyout in the Data Filters tab bar.
    /// Uses the base implementation which exposes all facets without partitioning.
    /// </para>
    /// </summary>
    public sealed class PracticeTypeDataFilterViewModel : DataFilterViewModelBase
    {
        /// <summary>
        /// Adds nothing to the base constructor; all facets are shown without any column split.
        /// </summary>
        public PracticeTypeDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
        {}

        /// <summary>
        /// Ties this view model to the game/practice type entry of the data filter menu.
        /// </summary>
        internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.PracticeType;
    }
}
