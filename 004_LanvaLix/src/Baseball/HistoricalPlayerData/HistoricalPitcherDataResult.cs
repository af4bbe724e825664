namespace LanvaLix.Baseball.HistoricalPlayerData
{
    /// <summary>
    /// Historical figures of one pitcher for a season.
    /// </summary>
    public class HistoricalPitcherDataResult
    {
    }
}
