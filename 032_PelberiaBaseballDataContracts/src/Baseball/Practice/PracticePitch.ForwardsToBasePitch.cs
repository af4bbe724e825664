using LanvaLix.Baseball.Consolidated.Source;

namespace Pelberia.Baseball.DataContracts.Baseball.Practice
{
    public class PracticePitch : Source.Pitch
    {
        // The same values as the base pitch's, so readers of the entity's Pitch see what was set here.
        public new PitchExecution PitchExecution { get => base.PitchExecution; set => base.PitchExecution = value; }
        /// <summary>
        /// Neither length nor values are checked here, and it may be null.
        /// </summary>
        public new int[] IntendedPitchZone { get => base.IntendedPitchZone; set => base.IntendedPitchZone = value; }
        public new SwingResult SwingResult { get => base.SwingResult; set => base.SwingResult = value; }
    }
}
