/*
 * Records one basketball payroll entry for a logger and a game within a period, with phase, type,
 * notes and money amounts.
 */
using System;
using LanvaLix.Security;
using LanvaLix.Sport;

namespace LanvaLix.Payroll
{
    public class BasketballPayrollRecord : ApiEntity
    {
        public string PeriodId { get; set; }

        public UserRef Logger { get; set; }

        public GameRef Game { get; set; }

        public DateTime LoggingDate { get; set; }
        
        public DateTime LastUpdated { get; set; }

        public int Phase { get; set; }

        public BasketballPayrollRecordType Type { get; set; }
        
        public string Notes { get; set; }

        public decimal Amount { get; set; }
        
        public decimal Adjustment { get; set; }

        /// <summary>
        /// Computed on each read and never stored: an Amount of 50.00 with an Adjustment of -7.50
        /// gives 42.50.
        /// </summary>
        public decimal AdjustedAmount => Amount + Adjustment;
    }
}
