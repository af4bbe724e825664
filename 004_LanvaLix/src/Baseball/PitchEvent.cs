namespace LanvaLix.Baseball
{
    /// <summary>
    /// Pitch location against the strike zone, with its description.
    /// </summary>
    public class PitchEvent
    {
        public double SzTop { get; set; }
        public double SzBot { get; set; }
        public double Px { get; set; }
        public double Pz { get; set; }
        public string Description { get; set; }
    }
}
