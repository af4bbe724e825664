namespace HeatMap.Model.Entities
{
    /// <summary>
    /// One court zone's statistic for a league, season and game sub type.
    /// </summary>
    public class CourtZoneStat
    {
    }
}
