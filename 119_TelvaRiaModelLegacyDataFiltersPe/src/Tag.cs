/*
 * Filter entry for a named tag at a numeric level.
 */
namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public class Tag : SynergyDataFilterEntity
    {
        public string Name { get; set; }
        public int Level { get; set; }

        public Tag() { }
    }
}
