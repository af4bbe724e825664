/*
 * Declares an internal helper that groups a filter's heat map shot facets under keys, and a view
 * model that updates or resets filters. The update takes heat map zones, the composite filter and
 * an async per-filter initialisation callback.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model.DataFilters;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Core.ViewModels.HeatMap
{
    internal interface IQVSupport
    {
        /// <summary>
        /// This returns key/sequence pairs rather than a dictionary, so the groups keep the order
        /// in which they are produced.
        /// </summary>
        IEnumerable<KeyValuePair<string, IEnumerable<IFilterFacet<HeatMapShot>>>> 
            GroupAndOrderFacets(IDataFilter filter);
    }

    public interface IQVViewModel
    {
        Task UpdateFilters(
            IEnumerable<HeatMapZone> heatMapZones,
            ICompositeFilter compositeFilter,
            Func<IDataFilter, Task> initialize);

        void ResetFilters(ICompositeFilter compositeFilter);
    }
}
