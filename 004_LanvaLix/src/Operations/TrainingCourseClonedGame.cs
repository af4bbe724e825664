/*
 * Records one game cloned for a logger within a training course: course, logger, source and clone
 * game references, an error text and a job id.
 */
using LanvaLix.Operations;
using LanvaLix.Security;

namespace LanvaLix.Operations
{
    public class TrainingCourseClonedGame : ApiEntity
    {
        public DocumentRef TrainingCourse { get; set; }

        public UserRef Logger { get; set; }

        public TrainingCourseGameRef Source { get; set; }

        public TrainingCourseGameRef Clone { get; set; }

        public string Error { get; set; }

        public string JobId { get; set; }
    }
}
