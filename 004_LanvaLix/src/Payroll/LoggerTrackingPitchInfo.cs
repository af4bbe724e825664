/*
 * Identifies a pitch by its string id and its number.
 */
namespace LanvaLix.Payroll
{
    public class LoggerTrackingPitchInfo
    {
        public string PitchId { get; set; }
        public int PitchNumber { get; set; }
    }
}
