/*
 * Holds the lower-case field names that filter expressions are written with, plus a few literal
 * values, and builds player and team terms from them. Each simple term has the form "<keyword> eq
 * <id>". The player helpers pick the keyword from the PlayerFilterType role, and for some roles
 * they nest a match over a collection keyword through the Match and Build extensions. The team
 * helper maps each role to the defensive or the offensive team field. A role the switch does not
 * handle, or a blank team id, gives an empty string rather than an exception.
 */
using Pelberia.Baseball.Model.Games;
namespace Pelberia.Baseball.Model.DataFilters.Expressions
{
    /// <summary>
    /// The string values, not the constant names, are what end up in expression text, so changing a
    /// value changes every expression built with it. The names and texts do not always agree:
    /// PitchResult writes pitchtype and BipZone writes fieldzone.
    /// </summary>
    public static class ExpressionKeywords
    {
        //BaseRunner Filter
        public const string Touches = "touches";
        public const string Fielder = "fielder";
        public const string FieldingType = "fieldingtype";
        public const string FieldingExtraEffort = "fieldingextraeffort";
        public const string FieldingDirections = "fieldingdirections";
        public const string Catch = "catch";
        public const string ThrowType = "throwtype";
        public const string FielderPosition = "fielderposition";
        public const string FielderTouchOrder = "fieldertouchorder";
        public const string PreviousFielderPosition = "previousfielderposition";
        public const string NextFielderPosition = "nextfielderposition";
        public const string ThrowAccuracies = "throwaccuracies";
        public const string FielderThrowToBase = "fielderthrowtobase";
        public const string AdvancedTags = "advancedtags";
        public const string Slide = "slide";
        /// <summary>
        /// Collection keyword that the base-runner helpers search with Match, using Player as the
        /// inner field compared with the runner id.
        /// </summary>
        public const string AllMovements = "allmovements";
        public const string FieldingThrowAccuracies = "fieldingthrowaccuracies";
        public const string StealType = "stealtype";
        public const string RunType = "runtype";
        public const string RunnerHold = "runnerhold";
        public const string TagAttempt = "tagattempt";
        public const string Player = "player";
        /// <summary>
        /// The start and end runner locations use the short texts start and end, not longer keyword
        /// forms.
        /// </summary>
        public const string StartBaserunnerLocation = "start";
        public const string EndBaserunnerLocation = "end";
        public const string RunKind = "runkind";
        public const string VideoTracks = "videotracks";
        public const string PrevOuts = "prevouts";

        //Pitcher/AtBat Filter
        public const string EventType = "eventtype";
        public const string PitchResult = "pitchtype";
        public const string PitchResultModifier = "pitchresultmodifier";
        /// <summary>
        /// The three base-occupancy fields are each compared with the same runner id in the
        /// Baserunner case of GetPlayerExpression.
        /// </summary>
        public const string OnB1 = "onb1";
        public const string OnB2 = "onb2";
        public const string OnB3 = "onb3";
        public const string EndOnB1 = "endonb1";
        public const string EndOnB2 = "endonb2";
        public const string EndOnB3 = "endonb3";
        public const string Outs = "outs";
        public const string BatterBehind = "batterbehind";
        public const string BatterAhead = "batterahead";
        public const string PitcherAhead = "pitcherahead";
        public const string Balls = "balls";
        public const string Strikes = "strikes";
        public const string Trajectory = "trajectory";
        public const string HardSoft = "hardsoft";
        public const string Catcher = "catcher";
        public const string Batter = "batter";
        public const string Pitcher = "pitcher";
        public const string PickOffType = "pickofftype";
        public const string PitcherThrows = "pitcherthrows";
        public const string BatterStand = "batterstand";
        public const string LastPitch = "lastpitch";
        public const string FieldingThrowType = "fieldingthrowtype";
        public const string FieldingLocation = "fieldinglocation";

        //Advanced Filter (also used by others)
        public const string Game = "game";
        public const string PitchKind = "pitchkind";
        public const string StartSpeed = "startspeed";
        public const string PitcherCount = "pitchercount";
        public const string OffensiveTeam = "offensiveteam";
        public const string DefensiveTeam = "defensiveteam";
        public const string League = "league";
        public const string Season = "season";
        public const string BatterOrder = "batterorder";
        public const string BatterPosition = "batterposition";
        public const string Inning = "inning";
        public const string Top = "top";
        public const string BatterEven = "battereven";
        public const string Score = "score";
        public const string PitchDelivery = "pitchdelivery";
        public const string MoundPosition = "moundposition";
        public const string PitcherLegKick = "pitcherlegkick";
        public const string ArmReleaseAngle = "armreleaseangle";
        public const string HandPosition = "handposition";
        public const string Stride = "stride";
        public const string BatterLegKick = "batterlegkick";
        public const string SwingType = "swingtype";
        public const string AtBatType = "atbattype";
        public const string BuntType = "bunttype";
        public const string Zone = "zone";
        public const string VideoCameraAngle = "videocameraangle";
        /// <summary>
        /// Keyword text is fieldzone, even though the constant is named BipZone.
        /// </summary>
        public const string BipZone = "fieldzone";
        public const string PitchNumber = "pitchnumber";
        public const string Competition = "competition";
        public const string Conference = "conference";
        public const string Division = "division";
        public const string CatcherBlock = "catcherblock";
        public const string CatcherThrow = "catcherthrow";
        public const string AtBat = "atbat";
        public const string Date = "date";
        public const string GameDayOfWeek = "gamedayofweek";
        public const string CatcherPopTime = "catcherpoptime";

        //PitchType Filter
        public const string ExitSpeed = "exitspeed";
        public const string SpinRate = "spinrate";
        public const string ExtensionFeet = "extensionfeet";
        public const string Tilt = "tilt";
        public const string EffectiveSpeed = "effectivespeed";
        public const string LaunchAngle = "launchangle";
        public const string HorizontalBreak = "breakx";
        /// <summary>
        /// Horizontal and vertical break use the short texts breakx and breaky.
        /// </summary>
        public const string VerticalBreak = "breaky";
        public const string BreakInchesVerticalInduced = "breakinchesverticalinduced";
        public const string ReleaseVerticalAngle = "releaseverticalangle";
        public const string ReleaseHorizontalAngle = "releasehorizontalangle";
        public const string SpinAxis = "spinaxis";
        public const string VerticalApproachAngle = "verticalapproachangle";
        public const string HorizontalApproachAngle = "horizontalapproachangle";
        public const string PitchReleaseHeight = "pitchreleaseheight";
        public const string PitchReleaseSide = "pitchreleaseside";
        public const string PitchHomePlateSpeed = "pitchhomeplatespeed";
        public const string PitchTimeToHomePlate = "pitchtimetohomeplate";
        public const string HitExitDirectionAngle = "hitexitdirectionangle";
        public const string HitSpinRate = "hitspinrate";
        public const string HitBearing = "hitbearing";
        public const string HitDistanceFeet = "hitdistancefeet";
        public const string DistanceLastTracked = "distancelasttracked";
        public const string HangTime = "hangtime";

        //Player filtering
        public const string IsCatcher = "iscatcher";

        //AtBat Filter
        public const string Labels = "label";
        public const string SourceTeamId = "sourceteamid";
        public const string BaseType = "basetype";

        //Fielding Filter
        public const string FieldingThrowToPosition = "fieldingthrowtoposition";

        //Diamond Custom Filters
        public const string PinchHitter = "batterpinchhitter";

        //Team Custom Filter
        public const string BaseRunner = "baserunner";

        //Values
        public const string NotOnBase = "0";
        public const string True = "true";
        public const string False = "false";

        /// <summary>
        /// Builds a direct equality term for one player in the given role; for example, id 42 as
        /// Pitcher gives "pitcher eq 42". The id is inserted verbatim, so it must already be in the
        /// form the expression text expects. includeHitterForBaseRunnerType only changes the
        /// Baserunner case.
        /// </summary>
        public static string GetPlayerExpression(string id, PlayerFilterType type, bool includeHitterForBaseRunnerType = false)
        {
            switch (type) 
            {
                case PlayerFilterType.Fielder:
                    return $"{Fielder} eq {id}";
                case PlayerFilterType.Pitcher:
                    return $"{Pitcher} eq {id}";
                case PlayerFilterType.Batter:
                    return $"{Batter} eq {id}";
                case PlayerFilterType.Catcher:
                    {
                        // An id equal to the oid text of Guid.Empty is written as a comparison
                        // with <null> instead of with that literal id. No other role gets this
                        // substitution.
                        if (id == $"oid({Guid.Empty})")
                        {
                            return $"{Catcher} eq <null>";
                        }

                        return $"{Catcher} eq {id}";
                    }
                case PlayerFilterType.Baserunner:
                    {
                        // Example: id 42 gives "(onb1 eq 42 or onb2 eq 42 or onb3 eq 42)", so a
                        // player standing on any of the three bases matches.
                        var playerMatch = $"({OnB1} eq {id} or {OnB2} eq {id} or {OnB3} eq {id})";

                        if (includeHitterForBaseRunnerType)
                        {
                            // Adds a second alternative in which the same id is both the batter
                            // and a player in the movements collection. The appended or sits
                            // outside the bracketed base group, and no outer brackets wrap the
                            // whole string.
                            playerMatch += $" or ({Batter} eq {id} and {AllMovements.Match(Player.Build(id, CompareOptions.Equal))})";
                        }
                        
                        return playerMatch;
                    }
                default:
                    // Roles not listed give an empty string, not an exception.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Matches any entry of the movements collection whose player equals the id. Unlike
        /// GetPlayerExpression, it does not look at the base-occupancy fields.
        /// </summary>
        private static string GetBaseRunnerMatchExpression(string id)
        {
            return AllMovements.Match(Player.Build(id, CompareOptions.Equal));
        }

        /// <summary>
        /// Unlike GetPlayerExpression, this matches fielders through the touches collection and
        /// baserunners through the movements collection. It also never swaps a catcher id for
        /// &lt;null&gt;.
        /// </summary>
        public static string GetPlayerCustomExpression(string id, PlayerFilterType type)
        {
            switch (type)
            {
                case PlayerFilterType.Fielder:
                    return Touches.Match(Fielder.Build(id, CompareOptions.Equal));
                case PlayerFilterType.Pitcher:
                    return $"{Pitcher} eq {id}";
                case PlayerFilterType.Batter:
                    return $"{Batter} eq {id}";
                case PlayerFilterType.Catcher:
                    return $"{Catcher} eq {id}";
                case PlayerFilterType.Baserunner:
                    return GetBaseRunnerMatchExpression(id);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns an empty string for a null, empty or whitespace team id before the role is
        /// looked at, so no team term is produced at all in that case.
        /// </summary>
        public static string GetTeamExpression(string teamId, PlayerFilterType type)
        {
            if (!string.IsNullOrWhiteSpace(teamId))
            {
                switch (type)
                {
                    // Pitcher, fielder and catcher share the defensive-team field. Batter and
                    // baserunner fall through to the offensive-team field below.
                    case PlayerFilterType.Fielder:
                    case PlayerFilterType.Pitcher:
                    case PlayerFilterType.Catcher:
                        return $"{DefensiveTeam} eq {teamId}";
                    case PlayerFilterType.Batter:
                    case PlayerFilterType.Baserunner:
                        return $"{OffensiveTeam} eq {teamId}";
                    default:
                        return string.Empty;
                }
            }
            return string.Empty;
        }
    }
}
