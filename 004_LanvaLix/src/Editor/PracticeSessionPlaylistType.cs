namespace LanvaLix.Editor
{
    /// <summary>
    /// Zero is All, so an unset playlist type selects every event.
    /// </summary>
    public enum PracticeSessionPlaylistType
    {
        /// <summary>
        /// All Events
        /// </summary>
        All = 0,

        /// <summary>
        /// Points (Points Made + Foul)
        /// </summary>
        AllPoints = 1,

        /// <summary>
        /// Shot Attempts (Shot Made + Shot Miss)
        /// </summary>
        ShotAttempt = 2,

        /// <summary>
        /// Shots Made
        /// </summary>
        ShotMade = 3,

        /// <summary>
        /// Shots Missed
        /// </summary>
        ShotMiss = 4,

        /// <summary>
        /// Two-Point Shot Attempts (Shot 2 Made + Shot 2 Miss)
        /// </summary>
        Shot2Attempt = 5,

        /// <summary>
        /// Two-Point Shots Made
        /// </summary>
        Shot2Made = 6,

        /// <summary>
        /// Two-Point Shots Missed
        /// </summary>
        Shot2Miss = 7,

        /// <summary>
        /// Three-Point Shot Attempts (Shot 3 Made + Shot 3 Miss)
        /// </summary>
        Shot3Attempt = 8,

        /// <summary>
        /// Three-Point Shots Made
        /// </summary>
        Shot3Made = 9,

        /// <summary>
        /// Three-Point Shots Missed
        /// </summary>
        Shot3Miss = 10,

        /// <summary>
        /// Free Throw Attempts (Free Throw Made + Free Throw Missed)
        /// </summary>
        FreeThrowAttempt = 11,

        /// <summary>
        /// Free Throws Made
        /// </summary>
        FreeThrowMade = 12,

        /// <summary>
        /// Free Throws Missed
        /// </summary>
        FreeThrowMiss = 13,
        
        /// <summary>
        /// Turnover
        /// </summary>
        Turnover = 14,

        /// <summary>
        /// Assist
        /// </summary>
        Assist = 15,

        /// <summary>
        /// Block
        /// </summary>
        Block = 16,

        /// <summary>
        /// Steal
        /// </summary>
        Steal = 17,

        /// <summary>
        /// Foul
        /// </summary>
        Foul = 18,

        /// <summary>
        /// Rebound
        /// </summary>
        Rebound = 19,

        /// <summary>
        /// Offensive Rebound
        /// </summary>
        OffensiveRebound = 20,

        /// <summary>
        /// Defensive Rebound
        /// </summary>
        DefensiveRebound = 21
    }
}
