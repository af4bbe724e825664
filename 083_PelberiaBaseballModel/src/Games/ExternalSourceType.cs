namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// The outside system an external id or a data file belongs to. The values shared with the
    /// API's source types keep the API's numbers.
    /// </summary>
    public enum ExternalSourceType
    {
        Unknown = 0,
        TrackMan = 1,
        Yakkertech = 2,
        FlightScope = 3,
        HawkEye = 7,
        PelberiaPitchCharts = 8,
        Gameday = 100,
        WES,
        GameChanger,
        Stats360,
        FullCount,
    }
}
