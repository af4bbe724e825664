using LanvaLix.Security;

namespace LanvaLix.Operations.QaReports;

/// <summary>
/// Represents a reference to a QA report.
/// </summary>
public class QaReportRef
{
    /// <summary>
    /// The database ID of the QA report.
    /// </summary>
    public string Id { get; set; }
    
    /// <summary>
    /// The game for this report.
    /// </summary>
    public BasicMonikerRef Game { get; set; }

    /// <summary>
    /// The user that logged the game
    /// </summary>
    public UserRef Logger { get; set; }
    
    /// <summary>
    /// The Id of the Sport being logged
    /// </summary>
    public string SportId { get; set; }
    
    /// <summary>
    /// The QA phase on which this report was made.
    /// </summary>
    public JobType Phase { get; set; }    
    
    /// <summary>
    /// If the report has been published already.
    /// </summary>
    public bool Published { get; set; }

    /// <summary>
    /// Date and time on which this report was published.
    /// </summary>
    public System.DateTime PublishDate { get; set; }
}
