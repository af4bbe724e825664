namespace TelvaRia.Core.ViewModels.ReportGrid
{
    /// <summary>
    /// Default is member zero, so an uninitialised field of this type reads as Default.
    /// </summary>
    public enum TagReportColumnType
    {
        Default,
        PlayType,
        ShotType,
        ShotDistance,
    }
}
