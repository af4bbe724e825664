/*
 * Filter entry for a labeled period number, with numeric start and end bounds.
 */
namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public class PeriodFilterEntity : SynergyDataFilterEntity
    {
        public string Label { get; set; }
        public int Period { get; set; }
        public double Start { get; set; }
        public double End { get; set; }

        public PeriodFilterEntity() { }
    }
}
