/*
 * Catcher pop-time filter page built on the TimeSpan range base class. It supplies the model's
 * pop-time range group and its menu identity.
 */
using System;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters
{
    public sealed class CatcherPopTimeDataFilterViewModel : RangeDataFilterViewModelBase<TimeSpan>
    {
        public CatcherPopTimeDataFilterViewModel(IDataFilterStateProvider stateProvider)
            : base(stateProvider)
        {
        }

        /// <summary>
        /// Yields null while Model is null, so the base class has no range group to work with until
        /// a model exists.
        /// </summary>
        protected override RangeFilterFacetGroup<TimeSpan>? RangesParent => Model?.CatcherPopTimeFilter;

        internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.CatcherPopTime;
    }
}
