namespace LanvaLix.Operations.PlayerTracking.PTG;

/// <summary>
/// The request we use to systems like qa-api.
/// </summary>
public class CvProcessStatusRequest
{
    /// <summary>
    /// The status of the CV pipeline run.
    /// </summary>
    public CvPipelineStatus Status { get; set; }
    
    /// <summary>
    /// Pelberia internal S3 path for logs, to use it in QA.
    /// </summary>
    public string S3LogPath { get; set; }

    /// <summary>
    /// PTP game identifier.
    /// </summary>
    public string PtpGameId { get; set; }

    /// <summary>
    /// PTP job identifier.
    /// </summary>
    public string PtpJobId { get; set; }
}
