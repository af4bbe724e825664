using System.Collections.Generic;
using System.ComponentModel;
using LanvaLix.Security;

namespace LanvaLix.Operations.QaReports;

/// <summary>
/// Represents a QA report for a logged game.
/// </summary>
public class QaReport : ApiEntity
{
    /// <summary>
    /// The game that the logger logged.
    /// </summary>
    public BasicMonikerRef Game { get; set; }

    /// <summary>
    /// The user that logged the game
    /// </summary>
    public UserRef Logger { get; set; }

    /// <summary>
    /// the Sport being logged
    /// </summary>
    public DocumentRef Sport { get; set; }

    /// <summary>
    /// The QA phase on which this report was made.
    /// </summary>
    public JobType Phase { get; set; }    
    
    /// <summary>
    /// If the report has been published already.
    /// </summary>
    [DefaultValue(false)] 
    public bool Published { get; set; }

    /// <summary>
    /// Date and time on which this report was published.
    /// </summary>
    [DefaultValue("1970-01-01T00:00:00")]
    public System.DateTime PublishDate { get; set; }
    
    /// <summary>
    /// Report entries for this report.
    /// Each entry represents an event in the game, and
    /// its notes.
    /// </summary>
    public List<QaReportEntry> ReportEntries { get; set; }
    
    /// <summary>
    /// Generic report note.
    /// </summary>
    public string Note { get; set; } = string.Empty;

    /// <summary>
    /// This is only for developer debug and support - and not necessarily always filled in.
    /// </summary>
    public string ReportSnapshot { get; set; }

    /// <summary>
    /// Date and time on which the snapshot was taken.
    /// </summary>
    [DefaultValue("1970-01-01T00:00:00")]
    public System.DateTime SnapshotDate { get; set; }
}
