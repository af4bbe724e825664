namespace LanvaLix.Baseball
{
    /// <summary>
    /// What to search game players by: personal details and team.
    /// </summary>
    public class SearchGamePlayersParams
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public System.DateTime BirthDate { get; set; }
        public string TeamId { get; set; }
    }
}
