/*
 * Describes one validation finding: its severity, error type, category, message, and the asset and
 * time span it concerns. A summary counts findings by information, warning and error.
 */
namespace LanvaLix.Operations;

public class GameValidationResult
{
    public ValidationSeverity Severity { get; set; }
    
    public ValidationErrorType ErrorType { get; set; }
    
    public ValidationCategory Category { get; set; }
    
    public string ErrorMessage { get; set; }
    
    public string EventDescription { get; set; }
    
    public string AssetId { get; set; }

    /// <summary>
    /// StartTime and EndTime are ulong, so neither can be negative.
    /// </summary>
    public ulong StartTime { get; set; }
    
    public ulong EndTime { get; set; }
}

public class GameValidationSummary
{
    public int TotalInformation { get; set; }
    
    public int TotalWarning { get; set; }
    
    public int TotalErrors { get; set; }
}
