namespace LanvaLix.Baseball.HistoricalPlayerData
{
    /// <summary>
    /// Historical figures of one batter for a season.
    /// </summary>
    public class HistoricalBatterDataResult
    {
    }
}
