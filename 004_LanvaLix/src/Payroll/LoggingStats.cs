/*
 * Activity figures for logging: activity counts, total minutes worked, a completion flag and a
 * percentage held as a double.
 */
namespace LanvaLix.Payroll
{
    public class LoggingStats
    {
        public int Activity { get; set; }
        
        public int TotalActivity { get; set; }

        public int GameActivity { get; set; }

        public int TotalMinutesWorked { get; set; }

        public bool LoggingCompleted { get; set; }

        public double ActivityPercent { get; set; }
    }
}
