/*
 * A Pitch extended with execution, intended zone and swing result.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public class PracticePitch : Pitch
    {
        public PitchExecution PitchExecution { get; set; }
        /// <summary>
        /// An array, so null until assigned; no length is fixed here.
        /// </summary>
        public int[] IntendedPitchZone { get; set; }
        public SwingResult SwingResult { get; set; }
    }
}
