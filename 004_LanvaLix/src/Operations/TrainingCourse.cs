/*
 * A training course entity with its template and a list of user references for its loggers.
 */
using LanvaLix.Operations;
using LanvaLix.Security;
using System.Collections.Generic;

namespace LanvaLix.Operations
{
    public class TrainingCourse : ApiEntity
    {
        public TrainingCourseTemplate Template { get; set; }

        public List<UserRef> Loggers { get; set; }
    }
}
