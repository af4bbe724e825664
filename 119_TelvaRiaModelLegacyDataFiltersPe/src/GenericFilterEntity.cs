/*
 * Filter entry that pairs a display name with a free-form filter string.
 */
namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public class GenericFilterEntity : SynergyDataFilterEntity
    {
        public string Name { get; set; }
        public string FilterString { get; set; }

        public GenericFilterEntity() { }
    }
}
