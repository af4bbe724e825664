/*
 * Extends payroll annotations with a logger source and a list of per-sport training bonus
 * eligibility entries.
 */
using System.Collections.Generic;

namespace LanvaLix.Payroll.Annotation
{
    public class LoggerAnnotation : PayrollAnnotation
    {
        public List<TrainingBonusEligible> TrainingBonusEligible { get; set; }

        public LoggerSourceEnum LoggerSource { get; set; }
    }

    public class TrainingBonusEligible
    {
        public string SportId { get; set; }
        public BonusEligible Eligible { get; set; }
    }
}
