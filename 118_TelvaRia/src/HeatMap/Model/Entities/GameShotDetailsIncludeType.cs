using System;

namespace HeatMap.Model.Entities
{
    /// <summary>
    /// Provides max flags for load
    /// </summary>
    [Flags]
    public enum GameShotDetailsIncludeType
    {
        Game = 1,
        Shots = 2,
        LineUps = 4,
        /// <summary>
        /// All combines the three flags, giving 7.
        /// </summary>
        All = Game | Shots | LineUps,

        // The names the multi-game shots loader (088) uses for the same flags: the games as stored,
        // their shot events and their box scores (line-ups).
        DBGames = Game,
        BigsEvents = Shots,
        Boxscore = LineUps
    }
}
