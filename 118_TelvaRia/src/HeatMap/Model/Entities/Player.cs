namespace HeatMap.Model.Entities
{
    /// <summary>
    /// A player as the heat map service returns it.
    /// </summary>
    public class Player
    {
        public uint iPlayerId { get; set; }
        public uint iTeamId { get; set; }
        public uint iNumber { get; set; }
        public string strFirstName { get; set; }
        public string strLastName { get; set; }
        public string strTeamName { get; set; }

        public string PlayerName => $"{strFirstName} {strLastName}".Trim();

        /// <summary>Shirt number before the name, as the shot string writes it: "#23 John Smith".</summary>
        public string PlayerNumberName => "#" + iNumber + " " + PlayerName;
    }
}
