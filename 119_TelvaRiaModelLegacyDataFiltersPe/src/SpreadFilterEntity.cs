/*
 * Filter entry for a labeled numeric range from Start to End, plus an Exclude flag.
 */
namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public class SpreadFilterEntity : SynergyDataFilterEntity
    {
        public string Label { get; set; }
        public bool Exclude { get; set; }
        public double Start { get; set; }
        public double End { get; set; }

        public SpreadFilterEntity() { }
    }
}
