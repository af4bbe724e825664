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

        /// <summary>The season (year) column of a game row.</summary>
        ByYear,

        // The names the link converters use.
        ByPlayType = PlayType,
        ByShotType = ShotType,
        ByShotDistance = ShotDistance,
        Distance = ShotDistance,
    }
}
