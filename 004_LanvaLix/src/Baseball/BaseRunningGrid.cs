/*
 * Five integer counters that form one cell of a base-running report, used once per situation in
 * BaseRunningReportData.
 */
namespace LanvaLix.Baseball
{
    public class BaseRunningGrid
    {
        public int SbAttempts { get; set; }

        public int Sb { get; set; }

        public int Cs { get; set; }

        public int Rg { get; set; }

        public int Di { get; set; }

    }
}
