namespace LanvaLix.Operations.PlayerTracking.QaPipeline;

/// <summary>
/// Represents the visualization of the results for calibration issues.
/// </summary>
public class VisualizationItem
{
    /// <summary>
    /// The beginning of the time range for the problem.
    /// </summary>
    public int StartFrame { get; set; }
    
    /// <summary>
    /// The end of the time range for the problem.
    /// </summary>
    public int EndFrame { get; set; }
    
    /// <summary>
    /// The image data for visualization in base64 format.
    /// </summary>
    public string ImageData { get; set; }
}
