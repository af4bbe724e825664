namespace LanvaLix.Basketball
{
    /// <summary>
    /// The player arrays are optional. A null array is different from an empty one only if the
    /// service treats them differently.
    /// </summary>
    public class GetPlaylistForGameRequest
    {
        /// <summary>
        /// Game ID
        /// </summary>
        public string GameId { get; set; }
        
        /// <summary>
        /// Representing a playlist of the entire game that syncs up with the raw game video
        /// </summary>
        /// <value>
        ///   <c>true</c> if [full game video]; otherwise, <c>false</c>.
        /// </value>
        public bool FullGameVideo { get; set; }

        /// <summary>
        /// Statistic to check
        /// </summary>
        public FiltrationStatistic Statistic { get; set; }

        /// <summary>
        /// Array of playerIds to filter by.
        /// </summary>
        public string[] PlayerIds { get; set; }

        /// <summary>
        /// Array of playerIds to filter by in second filter box
        /// ATT: Effectively works only for 2-Player filtrations
        /// </summary>
        public string[] SecondaryPlayerIds { get; set; }

        /// <summary>
        /// Array of offensive playerIds to filter by.
        /// </summary>
        public string[] OffensivePlayerIds { get; set; }

        /// <summary>
        /// Array of defensive playerIds to filter by.
        /// </summary>
        public string[] DefensivePlayerIds { get; set; }

        /// <summary>
        /// Array of playerIds to filter by any lineup the possessions belongs to.
        /// </summary>
        public string[] LineupPlayerIds { get; set; }

        /// <summary>
        /// Id of team for which to filter data.
        /// </summary>
        public string TeamId { get; set; }

        /// <summary>
        /// Id of team as offensive team
        /// </summary>
        public string OffensiveTeamId { get; set; }

        /// <summary>
        /// Id of team as defensive team
        /// </summary>
        public string DefensiveTeamId { get; set; }
    }
}
