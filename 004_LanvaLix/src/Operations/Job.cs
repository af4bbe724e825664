/*
 * Defines the job entity and the views built around it. A Job links a game, server, datacenter and
 * handler with its status, assignee, status history and the chain unit it belongs to. GameLoggers
 * groups per-job logger durations for one game. VideoStreamJob wraps a job with a stream name and
 * URL.
 */
namespace LanvaLix.Operations
{
    using System;
    using Sport;
    using Security;

    public class GameLoggers
    {
        public string GameId { get; set; }
        public JobLoggersDurations [] Jobs { get; set; }
    }

    public class JobLoggersDurations
    {
        public JobRef Job { get; set; }

        public LoggerDuration [] LoggersDurations { get; set; }
    }

    public class LoggerDuration
    {
        public UserRef Logger { get; set; }

        public int Duration { get; set; }
    }
    public class Job : ApiEntity
    {
        public DocumentRef Server { get; set; }
        public DocumentRef DataCenter { get; set; }
        public Game Game { get; set; }
        /// <summary>
        /// JobArgs is a string here, while CreateJobChainCommand carries encoding arguments as an
        /// object.
        /// </summary>
        public string JobArgs { get; set; }
        public JobStatus Status { get; set; }
        public DateTime Created { get; set; }
        public DateTime MinStartDate { get; set; }
        public DocumentRef JobHandler { get; set; }
        public string [] Comments { get; set; }
        public UserRef Assignee { get; set; }
        public JobType JobType { get; set; }
        public ChainRef Chain { get; set; }
        /// <summary>
        /// UnitNumber and UnitTitle name the chain unit this job belongs to, and the four Unit
        /// flags below hold that unit's state on the job.
        /// </summary>
        public int UnitNumber { get; set; }
        public string UnitTitle { get; set; }
        public JobHandlerType HandlerType { get; set; }
        /// <summary>
        /// An array with no initializer, so it is null until it is set.
        /// </summary>
        public JobStatusChanged[] StatusUpdates { get; set; }
        public bool UnitActivated { get; set; }
        public bool UnitIsInProgress { get; set; }
        public bool UnitCompleted { get; set; }
        public bool UnitFailed { get; set; }
    }

    public class VideoStreamJob
    {
        /// <summary>
        /// The job is fixed at construction because Job has only a getter; the stream name and URL
        /// can be set later.
        /// </summary>
        public VideoStreamJob(Job job)
        {
            this.Job = job;
        }
        
        public Job Job { get; }

        public string VideoStreamName { get; set; }
        public string VideoStreamUrl { get; set; }
    }
}
