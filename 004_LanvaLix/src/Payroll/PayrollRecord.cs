/*
 * A payroll entry for one logger in a period: type, amount with its explanation and status, work
 * notes and dates, the rate used, the game and sport, logging stats, adjustment fields and nested
 * related records.
 */
using System;
using System.Collections.Generic;
using LanvaLix.Operations;
using LanvaLix.Sport;

namespace LanvaLix.Payroll
{
    public class PayrollRecord : ApiEntity
    {
        //GENERIC Properties
        public string PeriodId { get; set; }
        public PayrollRecordType Type { get; set; }
        public LoggerRef LoggerRef { get; set; }

        //Financial Properties
        public decimal Amount { get; set; }
        public string AmountExplanation { get; set; }
        public PaymentAmountStatus AmountStatus { get; set; }
        public DateTime CreationDate { get; set; }
        public bool IsManualEntry { get; set; }
        public bool Released { get; set; }

        //Worked Properties
        public string Notes { get; set; }
        public string LoggerNote { get; set; }
        public DateTime? LoggingDate { get; set; }
        public DateTime? PrimaryTimeZoneDate { get; set; }
        public int? Phase { get; set; }
        
        //IDS Properties
        public LoggerRate RateInfo { get; set; }
        public GameRef Game { get; set; }
        public DocumentRef Sport { get; set; }
        public LoggingStats LoggingStats { get; set; }
        public decimal Adjustment { get; set; }
        public PaymentAdjustmentType AdjustmentType { get; set; }
        /// <summary>
        /// Stored rather than computed: unlike BasketballPayrollRecord, nothing here ties this
        /// value to Amount plus Adjustment, so it changes only when it is assigned.
        /// </summary>
        public decimal AdjustedAmount { get; set; }
        public List<PayrollRecord> RelatedRecords { get; set; }
    }
}
