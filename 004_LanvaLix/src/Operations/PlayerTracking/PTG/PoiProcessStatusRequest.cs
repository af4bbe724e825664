namespace LanvaLix.Operations.PlayerTracking.PTG;

/// <summary>
/// Request body for posting CV pipeline status to QA API
/// </summary>
public sealed class PoiProcessStatusRequest
{
    public string GameId { get; set; }
    public string JobId { get; set; }
    public POIPipelineStatus Status{ get; set; }
    public string StatusMessage{ get; set; }

    /// <summary>
    /// Creates a new PoiProcessStatusRequest.
    /// </summary>
    // ReSharper disable once UnusedMember.Global
    public PoiProcessStatusRequest()
    {
    }

    /// <summary>
    /// This convenience constructor only assigns the fields. The parameterless constructor is kept
    /// for JSON deserialisation.
    /// </summary>
    public PoiProcessStatusRequest(string gameId, string jobId, POIPipelineStatus status, string statusMessage)
    {
        GameId = gameId;
        JobId = jobId;
        Status = status;
        StatusMessage = statusMessage;
    }
}
