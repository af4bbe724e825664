using Pelberia.Baseball.Model.Base.Localization;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// None is 0, so an unset mode reads as None; the rest are numbered by position.
    /// </summary>
    public enum DataFilterMode
    {
        None,

        MultiGame,

        DataPanel,

        MultiPractice,

        // Named by the data filters and reports of the baseball model.
        ViewAll,
        BipMapView,
        AdvancedAnalytics,
        All,
        Print,
        Assessment,

        // Named by the baseball view models: multi-opponent reports, the saved reports screen,
        // and the multi-game data panel grouped by session or by game.
        MultiOpponent,
        Reports,
        MultipleGamesBySession,
        MultipleGamesByGame,

        // Named by the players data provider: practice-only reports.
        PracticeOnly,

        // Named by the player filters: team-level scouting, several players, a converted report.
        Teams,
        MultiPlayer,
        Converted,
    }

    public enum PlayerFilterType
    { 
        None,

        Pitcher,

        Batter,

        Fielder,

        Baserunner,

        Catcher,

        /// <summary>
        /// One batter picked on his own, apart from the batters of a team.
        /// </summary>
        SingleBatter,

        StartingPitcher,

        RelievingPitcher,

        /// <summary>
        /// The batters the main player faced; the side a report counts the pitchers of.
        /// </summary>
        HittersOpponent,

        /// <summary>
        /// The pitchers the main player faced; the side a report counts the batters of.
        /// </summary>
        PitchersOpponent,

        /// <summary>
        /// The stats screen: the batters' side, counted like HittersOpponent.
        /// </summary>
        Statistics,

        /// <summary>
        /// The whole team, the players of one side together.
        /// </summary>
        Team,

        // Named by the baseball view models and services (075): the plural members are the sides of a
        // multi-player search.
        Union,
        Pitchers,
        Batters,
        Fielders,
        BaseRunners,
        Catchers,
        TeamPlayers,
        MyOwnPlayer,
        Hitter,

        // Named by the baseball app's converters (087).
        BaseballBatter,
        BaseballPitcher,
        SoftballBatter,
    }

    public enum ScoutingType
    {
        None,

        SelfScout, // having a question with the game data itself.

        OpponentScout, // scouting another team regardless of existing team's game data.

        Other,

        // What the scouting type mapper tells from the user's team and schedule: the user's own
        // games, an opponent on the schedule, and one that is not.
        OwnGames,
        OpponentOnSchedule,
        OpponentNotOnSchedule,

        // Named by the single-game telemetry (087) when no team or schedule is known.
        MyTeam,
    }
}
