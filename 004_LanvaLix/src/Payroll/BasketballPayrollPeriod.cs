/*
 * Describes one basketball payroll period by its id, its start and end times and an availability
 * flag.
 */
using System;

namespace LanvaLix.Payroll
{
    public class BasketballPayrollPeriod : ApiEntity
    {
        public string PeriodId { get; set; }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public bool Available { get; set; }
    }
}
