namespace LanvaLix.Payroll
{
    /// <summary>
    /// Uses the same numbers as CVIssueType, so values can be cast between the two enums for the
    /// codes both define.
    /// </summary>
    public enum CVBasketballIssueType
    { 
        // Codes Jersey - 101 - 199
        JerseyMissing = 101, // 101 was E_JERSEY_MISSING
        JerseySwitch = 102, // 102 was E_JERSEY_SWITCH
        JerseySwap = 103, // 103 was E_JERSEY_SWAP
        JerseyWrongTeam = 104, // 104 was E_JERSEY_WRONG_TEAM

        // Codes Player - 201 - 299
        PlayerFlicker = 201, // 201  was E_PLAYERS_FLICKER
        PlayerVanish = 202, // 202 was E_PLAYERS_VANISH
        PlayerSmoothing = 203, // 203 was E_PLAYERS_SMOOTHING
        PlayerMisidentified = 204, // 204 was E_PLAYER_MISIDENTIFIED
        PlayerOffscreen = 205, // 205 was E_PLAYERS_OFF_SCREEN
        PlayerSubstitution = 206, // 206 was E_PLAYER_SUBSTITUTION
        PlayerTeleport = 207, // 207 was E_PLAYER_TELEPORT
        PhantomPlayer = 208, // 208 was E_PHANTOM_PLAYER
        PlayerShotAttempt = 209, // 209 was E_PLAYER_SHOT_ATTEMPT

        // Codes Ball - 301 -399
        BallFlicker = 301, // 301 was E_BALL_FLICKER
        BallVanish = 302, // 302 was E_BALL_VANISH
        BallTeleport = 303, // 303 was E_BALL_TELEPORT

        // Codes BallHandler - 401 - 499
        BallHandlerMissing = 401, // 401 was E_BALL_HANDLER_MISSING
        BallHandlerMisidentified = 402, // 402 was E_BALL_HANDLER_MISIDENTIFIED
    }
}
