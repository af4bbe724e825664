/*
 * Filter entry grouping several play types; the parameterless constructor leaves PlayTypes null
 * until it is assigned.
 */
using System.Collections.Generic;
using LanvaLix.Basketball;

namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public class CompositePlayTypeEntity : SynergyDataFilterEntity
    {
        public List<FiltrationPlaytype> PlayTypes { get; set; }

        public CompositePlayTypeEntity() { }
    }
}
