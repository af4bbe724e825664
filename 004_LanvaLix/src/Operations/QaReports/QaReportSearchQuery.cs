using System;

namespace LanvaLix.Operations.QaReports;

/// <summary>
/// Represents a search query for QA reports.
/// </summary>
public class QaReportSearchQuery
{
    /// <summary>
    /// Filter results by game ID.
    /// </summary>
    public string GameId { get; set; }
    
    /// <summary>
    /// Filter results by sport ID.
    /// </summary>
    public string SportId { get; set; }
    
    /// <summary>
    /// Filters results by logger ID.
    /// </summary>
    public string LoggerId { get; set; }
    
    /// <summary>
    /// Filter results by phase.
    /// </summary>
    public JobType? Phase { get; set; }
    
    /// <summary>
    /// Filter results by published flag.
    /// </summary>
    public bool? IsPublished { get; set; }
    
    /// <summary>
    /// Filter results by publish date.
    /// </summary>
    public DateTime? PublishDateStart { get; set; }
    
    /// <summary>
    /// Filter results by publish date.
    /// </summary>
    public DateTime? PublishDateEnd { get; set; }
    
    /// <summary>
    /// Set amount of results to skip.
    /// </summary>
    public int? Skip { get; set; }
    
    /// <summary>
    /// Set amount of results to take.
    /// </summary>
    public int? Take { get; set; }
}
