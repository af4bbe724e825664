/*
 * Records one audit event on a report: when it happened, which user was involved and what type of
 * event it was.
 */
using System;
using LanvaLix.Security;

namespace LanvaLix.Reporting
{
    public class ReportAudit : ApiEntity
    {
        public DateTime Timestamp { get; set; }

        public UserRef User { get; set; }

        public AuditType Type { get; set; }
    }
}
