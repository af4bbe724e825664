/*
 * Filter entry holding a single shot distance category as a FiltrationDistancetype.
 */
using LanvaLix.Basketball;

namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public class ShotDistance : SynergyDataFilterEntity
    {
        public FiltrationDistancetype Distance { get; set; }

        public ShotDistance() { }
    }
}
