using LanvaLix.Baseball.Consolidated.Source;

namespace Pelberia.Baseball.DataContracts.Baseball.Practice
{
    public class PracticePitch : Source.Pitch
    {
        public PitchExecution PitchExecution { get; set; }
        /// <summary>
        /// Neither length nor values are checked here, and it may be null.
        /// </summary>
        public int[] IntendedPitchZone { get; set; }
        public SwingResult SwingResult { get; set; }
    }
}
