/*
 * Declares the play-type filter shown as "ISO Single Covered", the second sub-filter used by
 * IsoGroupFilter.
 */
using System;
using Pelberia.Filtering;
using TelvaRia.Model.DataFilters.Persistance;

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    [DataFilterKey("PlayTypeIsoSingleCoveredFilter")]
    public class IsoSingleCoveredFilter : PlayTypeFilterBase<IsoSingleCoveredFilter>
    {
        public override string Name
        {
            get { return "ISO Single Covered"; }
        }
    }
}
