/*
 * One entry in a job's status history: the new status, when it changed, its ordinal and the
 * assignee at that point.
 */
namespace LanvaLix.Operations
{
    using System;
    using Security;

    public class JobStatusChanged
    {
        public JobStatus NewStatus { get; set; }
        public DateTime Updated { get; set; }
        public int Ordinal { get; set; }
        public UserRef Assignee { get; set; }
    }
}
