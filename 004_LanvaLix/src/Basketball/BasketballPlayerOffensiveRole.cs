namespace LanvaLix.Basketball
{
    /// <summary>
    /// Represents the offensive role of a player on the basketball court.
    /// </summary>
    public enum BasketballPlayerOffensiveRole
    {
        /// <summary>
        /// Player's offensive role has not been determined.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Insufficient data to determine the player's offensive role.
        /// </summary>
        NotEnoughData = 1,

        /// <summary>
        /// Primary ball handler who initiates and organizes offensive plays.
        /// </summary>
        PlaymakingBallHandler = 2,

        /// <summary>
        /// Secondary ball handler who can initiate offense when needed.
        /// </summary>
        SecondaryBallHandler = 3,

        /// <summary>
        /// Ball handler focused on scoring rather than playmaking.
        /// </summary>
        ScoringBallHandler = 4,

        /// <summary>
        /// Wing player who creates opportunities through playmaking.
        /// </summary>
        PlaymakingWing = 5,

        /// <summary>
        /// Wing player who attacks the basket and slashes to the rim.
        /// </summary>
        SlashingWing = 6,

        /// <summary>
        /// Dynamic wing player who shoots off the catch or by moving without the ball.
        /// </summary>
        DynamicShootingWing = 7,

        /// <summary>
        /// Stationary wing player who shoots spot-up jumpers.
        /// </summary>
        SpotUpShootingWing = 8,

        /// <summary>
        /// Big man who initiates offense through passing from the post.
        /// </summary>
        PlaymakingBig = 9,

        /// <summary>
        /// Big man who scores primarily from the post.
        /// </summary>
        PostUpBig = 10,

        /// <summary>
        /// Big man who can shoot from various distances including beyond the arc.
        /// </summary>
        StretchBig = 11,

        /// <summary>
        /// Big man who scores near the rim through cuts, rolls, and offensive rebounds.
        /// </summary>
        RimFinishingBig = 12
    }
}
