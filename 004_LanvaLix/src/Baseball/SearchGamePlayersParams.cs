namespace LanvaLix.Baseball
{
    /// <summary>
    /// What to search game players by: personal details and team.
    /// </summary>
    public class SearchGamePlayersParams
    {
    }
}
