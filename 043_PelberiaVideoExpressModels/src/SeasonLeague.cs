namespace Pelberia.Video.Express.Models
{
    /// <summary>
    /// Contains the League information populated from CORP,
    /// customer security profile and use button to select the league.
    /// </summary>
    public class SeasonLeague
    {
        public uint SeasonId { get; set; }
        public uint LeagueId { get; set; }
        public uint SportTypeId { get; set; }
        public string LeagueName { get; set; }
        /// <summary>
        /// IsDefault and IsSelected are independent flags, so a default league need not be the
        /// selected one.
        /// </summary>
        public bool IsDefault { get; set; }
        public bool IsSelected { get; set; }
    }
}
