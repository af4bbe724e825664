/*
 * Tracks one video analysis run for a game asset and camera angle: creation time, optional start
 * and end dates, status with a failure reason, and the operations job it maps to. The execution
 * region keeps the server, a version number and a retry count.
 */
namespace LanvaLix.VideoAnalysis
{
    using System;
    using Baseball.Consolidated.Source;
    using Sport;

    public class VideoAnalysisJob : ApiEntity
    {
        public DateTime Created { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string SportId { get; set; }

        public DocumentRef GameRef { get; set; }

        public string OperationsJobId { get; set; }

        public JobStatus Status { get; set; }

        public string JobFailedReason { get; set; }

        public string AssetId { get; set; }
        public VideoCameraAngle AssetAngle { get; set; }

        #region Job Execution Info

        public string Server { get; set; }
        public long Version { get; set; }

        public int RetryCount { get; set; }
        
        #endregion
    }
}
