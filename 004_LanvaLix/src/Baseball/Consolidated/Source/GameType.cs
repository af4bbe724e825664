/*
 * Lists game types such as regular season, playoff rounds, spring training and exhibitions,
 * numbered implicitly from Other at 0 to Unofficial at 16.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public enum GameType
    {
        Other = 0,
        RegularSeason,
        FirstRound,
        LeagueDivisionSeries,
        LeagueChampionshipSeries,
        WildCardPlayoff,
        WorldSeries,
        SpringTraining,
        ExtendedSpringTraining,
        AllStarGame,
        InstructionalLeague,
        WinterLeague,
        Exhibition,
        Regionals,
        SuperRegionals,
        Intrasquad,
        Unofficial
    }
}
