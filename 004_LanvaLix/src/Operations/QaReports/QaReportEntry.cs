using System.ComponentModel;

namespace LanvaLix.Operations.QaReports;

/// <summary>
/// Represents a report entry for a QA report.
/// Used to determine whether a given event is
/// marked as visible or not, and to store the notes
/// </summary>
public class QaReportEntry
{   
    /// <summary>
    /// Entry order in the game
    /// </summary>
    public int EventNumber { get; set; }
    /// <summary>
    /// Id for the Entry in the game.
    /// Chance ID or possession ID.
    /// </summary>
    public string EntryId { get; set; }
    
    /// <summary>
    /// Entry discriminator for sports that supports multiple entry types.
    /// </summary>
    public string Discriminator { get; set; }

    /// <summary>
    /// If the entry is visible in the published report.
    /// </summary>
    [DefaultValue(true)]
    public bool? Visible { get; set; } 
    
    /// <summary>
    /// Array of notes for this entry.
    /// All notes entered when grading a game.
    /// </summary>
    public QaReportNote[] Notes { get; set; }
}
