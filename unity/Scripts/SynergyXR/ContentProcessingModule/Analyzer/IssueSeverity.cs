namespace SynergyXR.ContentProcessingModule.Analyzer
{
    /// <summary>How bad an issue is, from none to critical; the order is the ranking (Max gives the worst).</summary>
    public enum IssueSeverity
    {
        None,
        OK,
        Info,
        Warning,
        Error,
        Critical,
    }
}
