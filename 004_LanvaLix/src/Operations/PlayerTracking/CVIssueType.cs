namespace LanvaLix.Operations.PlayerTracking
{
    /// <summary>
    /// Codes are grouped by hundreds per tracked subject, so the hundreds digit gives the category;
    /// new codes belong inside their own block.
    /// </summary>
    public enum CVIssueType
    {
        // Codes Jersey - 101 - 199

        JerseyMissing = 101, // 101 
        JerseySwitch = 102, // 102
        JerseySwap = 103, // 103
        JerseyWrongTeam = 104, // 104 was E_JERSEY_WRONG_TEAM

        // Codes Player - 201 - 299
        PlayerFlicker = 201, // 201  was E_PLAYERS_FLICKER
        PlayerVanish = 202, // 202 was E_PLAYERS_VANISH
        PlayerSmoothing = 203, // 203 was E_PLAYERS_SMOOTHING
        PlayerMisidentified = 204, // 204
        PlayerOffscreen = 205, // 205 was E_PLAYERS_OFF_SCREEN
        PlayerSubstitution = 206, // 206
        PlayerTeleport = 207, // 207
        PhantomPlayer = 208, // 208
        PlayerShotAttempt = 209, // 209
        PlayerSideline = 210, //210

        // Codes Ball - 301 -399
        BallFlicker = 301, // 301 was E_BALL_FLICKER
        BallVanish = 302, // 302 was E_BALL_VANISH
        BallTeleport = 303, // 303

        // Codes BallHandler - 401 - 499
        BallHandlerMissing = 401, // 401 was E_BALL_HANDLER_MISSING
        BallHandlerMisidentified = 402, // 402 was E_BALL_HANDLER_MISIDENTIFIED

        /// <summary>
        /// Sits in a 500 block of its own, apart from the jersey, player, ball and ball handler
        /// ranges.
        /// </summary>
        TeamChanceMismatch = 501 
    }
}
