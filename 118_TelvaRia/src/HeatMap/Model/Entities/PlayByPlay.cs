// ReSharper disable InconsistentNaming

namespace HeatMap.Model.Entities;

/// <summary>
/// One play-by-play event row holding its game, quarter and clock position, up to two players, the
/// home and away scores, and many boolean flags describing the event.
/// </summary>
public class PlayByPlay
{
    /// <summary>
    /// Every id here is a uint, so zero is the lowest value and negative ids cannot be stored.
    /// </summary>
    public uint iPelberiaPlayByPlayID { get; set; }
    public uint iGameID { get; set; }
    public uint iGameQuarter { get; set; }
    public string strString { get; set; }
    public string strGameClock { get; set; }
    public string arrString { get; set; }
    /// <summary>
    /// Each player id sits beside its name, and nothing in the class keeps the two in step.
    /// </summary>
    public uint iPrimaryPlayerID { get; set; }
    public uint iSecondaryPlayerID { get; set; }
    public string strPrimaryPlayerName { get; set; }
    public string strSecondaryPlayerName { get; set; }
    public uint iHomeScore { get; set; }
    public uint iAwayScore { get; set; }
    /// <summary>
    /// The four timeout flags are independent booleans; this class does nothing to keep them
    /// mutually exclusive.
    /// </summary>
    public bool bOfficialTvTimeout { get; set; }
    public bool b30SecondTimeOut { get; set; }
    public bool b20SecondTimeOut { get; set; }
    public bool bFullTimeOut { get; set; }
    public bool bHome { get; set; }
    public bool bInThePaint { get; set; }
    public bool bFastBreak { get; set; }
    public bool bMadeShot { get; set; }
    /// <summary>
    /// The attempted point value is kept apart from bMadeShot, so a row can carry it whether the
    /// shot was made or not.
    /// </summary>
    public uint iPointsAttempted { get; set; }
    /// <summary>
    /// The shot-type flags are likewise separate booleans, and more than one may be true at once.
    /// </summary>
    public bool bFreeThrow { get; set; }
    public bool bLayup { get; set; }
    public bool bDunk { get; set; }
    public bool bTipIn { get; set; }
    public bool bTurnover { get; set; }
    public bool bJumper { get; set; }
    public bool bLostBall { get; set; }
    public bool bTravel { get; set; }
    public bool bJumpBall { get; set; }
    public bool bTeamRebound { get; set; }
    public bool bStolen { get; set; }
    public bool bAssist { get; set; }
    public bool bBlocked { get; set; }
    public bool bIllegal { get; set; }
    public bool bBadPass { get; set; }
    public bool bPlayerSwap { get; set; }
    public bool bDefensiveFoul { get; set; }
    public bool bOffensiveFoul { get; set; }
    public bool bTeamFoul { get; set; }
    public bool bDefensiveRebound { get; set; }
    public bool bOffensiveRebound { get; set; }
    public bool bPersonalFoul { get; set; }
    public bool bTechincalFoul { get; set; }
    public bool bSkip { get; set; }
    public uint iLoggerID { get; set; }
    public bool bTeamPlay { get; set; }
    public uint iPossessionEventID { get; set; }
    public bool bLineup { get; set; }
}
