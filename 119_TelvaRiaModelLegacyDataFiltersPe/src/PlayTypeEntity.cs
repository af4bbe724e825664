/*
 * Filter entry for one play type, with a display name alongside the FiltrationPlaytype value.
 */
using LanvaLix.Basketball;

namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public class PlayTypeEntity : SynergyDataFilterEntity
    {
        public string Name { get; set; }
        public FiltrationPlaytype PlayType { get; set; }

        public PlayTypeEntity() { }
    }
}
