/*
 * Filter entry that selects plays by a single FiltrationResulttype value.
 */
using LanvaLix.Basketball;

namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public class PlayResult : SynergyDataFilterEntity
    {
        public FiltrationResulttype Result { get; set; }

        public PlayResult() { }
    }
}
