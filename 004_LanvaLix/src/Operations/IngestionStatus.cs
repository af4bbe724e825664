namespace LanvaLix.Operations
{
    /// <summary>
    /// An enumeration defining ingestion status
    /// </summary>
    public enum IngestionStatus
    {
        /// <summary>
        /// Ingestion is pending.
        /// A new job in the ingestion queue is set to this
        /// </summary>
        Pending = 1,

        /// <summary>
        /// Ingestion is successful
        /// </summary>
        Succeeded = 2,

        /// <summary>
        /// Ingestion Succeeded but no detections are ingested.
        /// </summary>
        SucceededWithErrors = 3,

        /// <summary>
        /// Ingestion of the job has failed
        /// If a job has failed during ingestion, it'll stay in the ingestion queue and will not be re-processed
        /// </summary>
        Failed = 4
    }
}
