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
    }

    public enum PlayerFilterType
    { 
        None,

        Pitcher,

        Batter,

        Fielder,

        Baserunner,

        Catcher
    }

    public enum ScoutingType
    {
        None,

        SelfScout, // having a question with the game data itself.

        OpponentScout, // scouting another team regardless of existing team's game data.

        Other,
    }
}
