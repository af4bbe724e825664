using System;
using System.ComponentModel;
using LanvaLix.Security;

namespace LanvaLix.Operations.PlayerTracking.QaPipeline
{
    /// <summary>
    /// Represents QA pipeline run containing QA report data.
    /// </summary>
    public class QaPipelineRun : ApiEntity
    {
        /// <summary>
        /// Gets or sets the media convert encoding job ID.
        /// This was the mediaconvert job to split the video into frames.
        /// We will use this to generate the unique directory for the run and for uniquely identifying the run as well.
        /// </summary>
        public string EncodingJobId { get; set; }
        
        /// <summary>
        /// Gets or sets the game ID for which the runs are associated with.
        /// </summary>
        public string GameId { get; set; }
        
        /// <summary>
        /// Gets or sets the clip ID for which the runs are associated with.
        /// </summary>
        public uint ClipId { get; set; }

        /// <summary>
        /// Gets or sets the ARGOS pipeline job ID for which the runs are associated with.
        /// </summary>
        public string ArgosJobId { get; set; }

        /// <summary>
        /// Gets or sets the name of the run.
        /// </summary>
        public string RunName { get; set; }
        
        /// <summary>
        /// Gets or sets the status of the run.
        /// </summary>
        public string Status { get; set; }
        
        /// <summary>
        /// Gets or sets the date and time when the pipeline job was started.
        /// </summary>
        public DateTime JobStartedAt { get; set; }
        
        /// <summary>
        /// Gets or sets the date and time when the pipeline job was completed.
        /// </summary>
        public DateTime? JobCompletedAt { get; set; }
        
        /// <summary>
        /// Gets or sets the user who created the run.
        /// </summary>
        public UserRef Creator { get; set; }
        
        /// <summary>
        /// Gets or sets the error message if the run failed.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets whether the QA run is locked to the prevent users from it's modification.
        /// </summary>
        [DefaultValue(false)]
        public bool IsLocked { get; set; }
        
        /// <summary>
        /// Gets or sets the date and time when the QA run was locked.
        /// </summary>
        public DateTime? LockedAt { get; set; }
        
        /// <summary>
        /// Gets or sets the user who locked the QA run.
        /// </summary>
        public UserRef LockedBy { get; set; }
    }
}
