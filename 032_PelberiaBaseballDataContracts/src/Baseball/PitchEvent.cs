/*
 * One pitch record: four double measurements and a text description, each stored as set.
 */
namespace Pelberia.Baseball.DataContracts.Baseball
{
    public class PitchEvent
    {
        public double SzTop { get; set; }
        public double SzBot { get; set; }
        public double Px { get; set; }
        public double Pz { get; set; }
        public string Description { get; set; }
    }
}
