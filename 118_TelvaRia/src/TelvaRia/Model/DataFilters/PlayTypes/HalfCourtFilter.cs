/*
 * Declares the play-type filter shown as "Half Court Overall"; the rest comes from
 * PlayTypeFilterBase.
 */
using System;
using TelvaRia.Model.DataFilters.Persistance;

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    [DataFilterKey("PlayTypeHalfCourtFilter")]
    public class HalfCourtFilter : PlayTypeFilterBase<HalfCourtFilter>
    {
        public override string Name
        {
            get { return "Half Court Overall"; }
        }
    }
}
