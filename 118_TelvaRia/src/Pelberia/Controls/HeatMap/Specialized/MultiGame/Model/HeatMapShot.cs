/*
 * Holds one shot or possession event for the multi-game heat map. It carries many independent
 * boolean flags for play type, shot type, distance, drive direction and defense, plus ids, names
 * and court position. Most members are plain settable properties that are filled in externally,
 * and HeatMapShotGame.Initialize later writes QuarterInfo, QuarterString, TotalFG and FGAtShot.
 * Time and DefensePlayers compute lazily and cache on first read, so their sources (strGameClock
 * and DefensePlayer) must be set before either is read.
 */
using Avalonia;
using System;
using System.Linq;

namespace Pelberia.Controls.HeatMap.Specialized.MultiGame.Model
{
    public class HeatMapShot
    {
        /// <summary>
        /// TimeSpan.MinValue marks "not parsed yet"; any other value is the cached result of the
        /// Time getter.
        /// </summary>
        private TimeSpan _time = TimeSpan.MinValue;
        /// <summary>
        /// Created once per shot and never replaced; UIState always returns this same instance.
        /// </summary>
        private HeatMapShotUIState _uiState = new HeatMapShotUIState();
        public string Type { get; set; }
        /// <summary>
        /// Game must be set before this is read, or the Game.Key access throws. TotalFG and
        /// FGAtShot stay null, and interpolate as empty, until Initialize fills them for shots
        /// counted as attempts.
        /// </summary>
        public string PlayerStatsDescription => $"{Game.Key} {strPlayerName} - {TotalFG} {FGAtShot}";
        public bool IsTransition { get; set; }
        public bool IsHalfCourt { get; set; }
        public bool IsSpotUp { get; set; }
        public bool IsPickAndRollBallHandler { get; set; }
        public bool IsPostUp { get; set; }
        public bool IsIsolation { get; set; }
        public bool IsCut { get; set; }
        public bool IsHandoff { get; set; }
        public bool IsPickAndRollRollMan { get; set; }
        public bool IsOffensiveRebound { get; set; }
        public bool IsOffScreen { get; set; }
        public bool IsAllOtherPlays { get; set; }
        public bool FG2Made { get; set; }
        public bool FG2Miss { get; set; }
        public bool FG3Made { get; set; }
        public bool FG3Miss { get; set; }
        public bool IsAndOneShot { get; set; }
        public bool IsShoutingFoul { get; set; }
        public bool IsBlockedShot { get; set; }
        public bool IsDribbleJumper { get; set; }
        public bool IsCatchAndShoot { get; set; }
        public bool IsCatchAndShootGuarded { get; set; }
        public bool IsCatchAndShootUnguarded { get; set; }

        public bool IsEarlyJumper { get; set; }
        public bool IsShotTypeFloaterRunner { get; set; }
        public bool IsShotTypeDunk { get; set; }
        public bool IsShotTypeLayup { get; set; }
        public bool IsShotTypeTip { get; set; }
        public bool IsShotTypeHook { get; set; }
        public bool IsShotTypeDrivingLayup { get; set; }
        public bool IsShotTypeAlleyoop { get; set; }
        public bool IsShotTypeJumper { get; set; }
        public bool IsShotTypeRunningJumper { get; set; }
        public bool IsShotTypeAnyType { get; set; }
        public bool IsShotDistanceShort17 { get; set; }
        public bool IsShotDistanceMedium17 { get; set; }
        public bool IsShotDistanceLong3pt { get; set; }
        /// <summary>
        /// Position is stored separately from iPosX and iPosY, and nothing here keeps them in sync.
        /// </summary>
        public Point Position { get; set; }
        public string strPosition => Position.ToString();
        public double iPosY { get; set; }
        public double iPosX { get; set; }
        public uint iGameQuarter { get; set; }
        /// <summary>
        /// Overwritten by HeatMapShotGame.Initialize when a period with a matching Index exists;
        /// otherwise it keeps whatever was set.
        /// </summary>
        public string QuarterString { get; set; }
        public string strGameClock { get; set; }
        public TimeSpan Time
        {
            get
            {
                // Parsed only on the first read; later changes to strGameClock are not reflected,
                // because the cached value is no longer MinValue.
                if (_time == TimeSpan.MinValue)
                {
                    // Accepts minutes:seconds with optional tenths or hundredths. For example,
                    // "05:23.4" gives 5 min 23.4 s and "12:00" gives 12 min. A null format
                    // provider means the current culture is used.
                    if (false == TimeSpan.TryParseExact(this.strGameClock, new[] { "mm\\:ss\\.f", "mm\\:ss\\.ff", "mm\\:ss" }, null, out _time))
                    {
                        // A null or unparseable clock becomes zero, and that zero is cached too,
                        // so parsing is not retried on later reads.
                        _time = TimeSpan.Zero;
                    }
                }

                return _time;
            }
        }
        public uint iGameID { get; set; }
        public HeatMapShotGame Game { get; set; }
        public uint iFGAttempt { get; set; }
        public uint iFGMade { get; set; }
        public uint iFTAttempt { get; set; }
        public uint iFTMade { get; set; }
        public bool bShotMade { get; set; }
        public uint iShotTypeID { get; set; }

        public HeatMapShotPlayer Player { get; set; }
        public uint iPlayerId { get; set; }
        public uint iFromPlayerId { get; set; }
        public uint iPlayerNumber { get; set; }
        public string strPlayerName { get; set; }
        public uint iTeamId { get; set; }
        public string strTeamName { get; set; }
        public uint iOpponentTeamId { get; set; }
        public string strOpponentTeamName { get; set; }
        public string strPlayString { get; set; }
        public string ShotString { get; set; }
        public uint iPossessionEventID { get; set; }
        public bool bTurnover { get; set; }
        public bool IsBallDelivered { get; set; }
        /// <summary>
        /// Both strings are filled by HeatMapShotGame.Initialize, only for shots in its FGAttempts
        /// list.
        /// </summary>
        public string TotalFG { get; set; }
        public string FGAtShot { get; set; }
        public bool bShootingFoul { get; set; }
        public int? iSpread { get; set; }
        public bool IsDriveLeft { get; set; }
        public bool IsDriveRight { get; set; }
        public bool IsDriveStraight { get; set; }
        public bool IsDriveBaseline { get; set; }
        public bool IsDriveMiddle { get; set; }
        public bool IsDerivedFromPickAndRoll { get; set; }
        public bool IsDerivedFromPostUp { get; set; }
        public bool IsDerivedFromIsolation { get; set; }
        public bool IsAfterPassPlayTypeSpotUp { get; set; }
        public bool IsAfterPassPlayTypeCut { get; set; }
        public bool IsAfterPassPlayTypeRolls { get; set; }
        public bool IsAfterPassPlayTypePops { get; set; }
        public bool IsAfterPassPlayTypeSlips { get; set; }
        public bool bAfterTimeout { get; set; }
        public bool bEndOOB { get; set; }
        public bool bSideOOB { get; set; }
        public bool IsVsZoneZone { get; set; }
        public bool IsVsManMan { get; set; }
        public bool IsVsPressPress { get; set; }
        public bool IsHardDouble { get; set; }
        public bool IsTrap { get; set; }
        public bool bHardDoubled { get; set; }
        public bool IsFromAssist { get; set; }
        public bool IsFromHalfCourtOffense { get; set; }
        public bool IsFromTurnover { get; set; }
        public bool IsFromFGA { get; set; }
        
        public uint iDefensePlayerID { get; set; }
        public uint iBigDefensePlayerID { get; set; }
        public uint iSmallDefensePlayerID { get; set; }
        public HeatMapShotPlayer AssistPlayer { get; set; }
        public HeatMapShotPlayer DefensePlayer { get; set; }
        public HeatMapShotPlayer SmallDefensePlayer { get; set; }
        public HeatMapShotPlayer BigDefensePlayer { get; set; }
        public uint iAssistPlayerId { get; set; }
        public string strAssistPlayerName { get; set; }


        /// <summary>
        /// Built on the first read of DefensePlayers and reused afterwards.
        /// </summary>
        private HeatMapShotPlayer[] _defensePlayers;
        public HeatMapShotPlayer[] DefensePlayers
        {
            get
            {
                if (_defensePlayers == null)
                {
                    // Yields zero or one player, and is empty when DefensePlayer is null.
                    // Assigning DefensePlayer after the first read does not change the cached
                    // array.
                    _defensePlayers = new[] { DefensePlayer }.Where(p => p != null).Distinct().ToArray();
                }


                return _defensePlayers;
            }
        }

        public HeatMapShotUIState UIState => _uiState;

        /// <summary>
        /// Set by HeatMapShotGame.Initialize from the period whose Index equals iGameQuarter, or
        /// null when none matches.
        /// </summary>
        public HeatMapShotPeriodInfo QuarterInfo { get; set; }

        public int Distance { get; set; }
        
        public string DistanceTitle { get; set; }
    }
}
