using LanvaLix.Security;

namespace LanvaLix.Operations.QaReports;

/// <summary>
/// Represents a note for a QA report entry.
/// </summary>
public class QaReportNote
{
    /// <summary>
    /// The content of the note.
    /// </summary>
    public string Content { get; set; }

    /// <summary>
    /// User that created the note.
    /// </summary>
    public UserRef User { get; set; }

    /// <summary>
    /// The date that the note was created.
    /// </summary>
    public System.DateTime CreateDate { get; set; }
}
