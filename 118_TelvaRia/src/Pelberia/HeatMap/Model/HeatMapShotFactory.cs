/*
 * Turns raw Shot entities into HeatMapShot view models for the heat map, and sets each game's
 * period layout and court background from league, season and division tables. CreateHeatMapShot
 * copies the shot's fields and computes its filter flags. It also resolves the shooter, assist and
 * defender players through CreatePlayer/CreateAssistPlayer, and the game through CreateGame. The
 * caller's games and players lists act as shared caches keyed by ID: a missing entry is built
 * once, appended, and reused by later shots. A new game gets its period count, durations and
 * "Q"/"H" prefix from GetQuarterDefinitionForGame via InitializeGame. ProcessAllGamesQuaters can
 * then be run over the collected games to give them all the largest period count.
 */
using HeatMap.Model.Entities;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.HeatMap.Model
{
    public static class HeatMapShotFactory
    {
        /// <summary>
        /// One named period layout. Its Type is the key that PeriodMapping.Type and
        /// GetQuarterDefinitionForGame look up.
        /// </summary>
        public class PeriodDefinition
        {
            /// <summary>
            /// Matched with First, so if two definitions shared a Type only the earlier one would
            /// ever be used.
            /// </summary>
            public string           Type            { get; set; }
            public TimeSpan         PeriodDuration  { get; set; }
            public TimeSpan         OvertimeDuration{ get; set; }
            /// <summary>
            /// InitializeGame and ProcessAllGamesQuaters read this: more than 2 periods gives
            /// prefix "Q", 2 or fewer gives "H".
            /// </summary>
            public uint             PeriodsCount    { get; set; }
        }
        /// <summary>
        /// Maps a league, optionally from a given season on, to a PeriodDefinition Type.
        /// </summary>
        public class PeriodMapping
        {
            public uint iLeagueID           { get; set; }
            /// <summary>
            /// A value of 0 marks the league's base rule; a non-zero value applies to that season
            /// and later. The chosen rule is the highest Season not above the game's season.
            /// </summary>
            public uint Season              { get; set; }
            public string Type              { get; set; }
        }

        /// <summary>
        /// Division IDs checked only for league 5 games in GetCourtBackgroundLayerType.
        /// </summary>
        static uint[]   _collegeManDivision1      = new uint[] { 25, 589,  27, 28, 26, 30, 31, 32, 33, 29, 34, 35, 36, 38, 37, 39, 40, 41, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56 }; //MBB Division 1 from 2019 -> FIBA
        /// <summary>
        /// Each Type named in _quarterMapping must exist here, because GetQuarterDefinitionForGame
        /// uses First and would throw InvalidOperationException on a missing key.
        /// </summary>
        static PeriodDefinition[]
                _quarterDefinitions = new PeriodDefinition[]
        {
            new PeriodDefinition(){ Type="default", PeriodDuration=TimeSpan.FromMinutes(10), OvertimeDuration=TimeSpan.FromMinutes(5), PeriodsCount=4},
            new PeriodDefinition(){ Type="default12MQ", PeriodDuration=TimeSpan.FromMinutes(12), OvertimeDuration=TimeSpan.FromMinutes(5), PeriodsCount=4},
            new PeriodDefinition(){ Type="defaultHalf", PeriodDuration=TimeSpan.FromMinutes(20), OvertimeDuration=TimeSpan.FromMinutes(5), PeriodsCount=2},
            new PeriodDefinition(){ Type="default8MQ", PeriodDuration=TimeSpan.FromMinutes(8), OvertimeDuration=TimeSpan.FromMinutes(5), PeriodsCount=4},
            new PeriodDefinition(){ Type="defaultHalf15", PeriodDuration=TimeSpan.FromMinutes(15), OvertimeDuration=TimeSpan.FromMinutes(5), PeriodsCount=2},
            new PeriodDefinition(){ Type="defaultHalf16", PeriodDuration=TimeSpan.FromMinutes(16), OvertimeDuration=TimeSpan.FromMinutes(5), PeriodsCount=2},
        };

        /// <summary>
        /// Leagues not listed here end up with the "default" layout. Example: league 6 with season
        /// 2016 resolves to its 2015 row ("default"), while season 2014 falls to its 0 row
        /// ("defaultHalf").
        /// </summary>
        static PeriodMapping[]
                _quarterMapping = new PeriodMapping[]
        {
            new PeriodMapping(){ iLeagueID=0, Season=0, Type="default"},
            new PeriodMapping(){ iLeagueID=1, Season=0, Type="default12MQ"},
            new PeriodMapping(){ iLeagueID=10, Season=0, Type="default12MQ"},
            new PeriodMapping(){ iLeagueID=2, Season=0, Type="default"},
            new PeriodMapping(){ iLeagueID=5, Season=0, Type="defaultHalf"},
            new PeriodMapping(){ iLeagueID=6, Season=0, Type="defaultHalf"},
            new PeriodMapping(){ iLeagueID=6, Season=2015, Type="default"},
            new PeriodMapping(){ iLeagueID=7, Season=0, Type="default"},
            new PeriodMapping(){ iLeagueID=8, Season=0, Type="default"},
            new PeriodMapping(){ iLeagueID=9, Season=0, Type="default"},
            new PeriodMapping(){ iLeagueID=13, Season=0, Type="default12MQ"},
            new PeriodMapping(){ iLeagueID=27, Season=0, Type="defaultHalf"},
            new PeriodMapping(){ iLeagueID=27, Season=2010, Type="default8MQ"},
            new PeriodMapping(){ iLeagueID=28, Season=0, Type="default"},
            new PeriodMapping(){ iLeagueID=30, Season=0, Type="default12MQ"},
            new PeriodMapping(){ iLeagueID=30, Season=2014, Type="defaultHalf"},
            new PeriodMapping(){ iLeagueID=58, Season=0, Type="default12MQ"},
            new PeriodMapping(){ iLeagueID=58, Season=2010, Type="defaultHalf"},
            new PeriodMapping(){ iLeagueID=61, Season=0, Type="default"},
            new PeriodMapping(){ iLeagueID=65, Season=0, Type="defaultHalf15"},
            new PeriodMapping(){ iLeagueID=70, Season=0, Type="default"},
            new PeriodMapping(){ iLeagueID=71, Season=0, Type="defaultHalf16"},
            new PeriodMapping(){ iLeagueID=72, Season=0, Type="defaultHalf16"},
            new PeriodMapping(){ iLeagueID=73, Season=0, Type="defaultHalf16"},
        };

        /// <summary>
        /// shot.Player and shot.game are dereferenced directly, so both must be non-null. teamId
        /// only orients iSpread: a spread of 5 stays 5 when teamId is team A and becomes -5
        /// otherwise. Every call also appends the new shot to its game's Shots list, so converting
        /// the same shot twice adds it twice.
        /// </summary>
        public static HeatMapShot CreateHeatMapShot(Shot shot, IList<HeatMapShotGame> games, IList<HeatMapShotPlayer> players, uint teamId)
        {
            // Coordinates are stored as tenths: iPosX 125 becomes X 12.5. Type is "3pt" only when
            // iFGAttempt is 3; any other value, 0 included, reads as "2pt". The FG2/FG3 flags test
            // 2 and 3 exactly, so a shot with another attempt value sets none of them.
            HeatMapShot result = new HeatMapShot
            {
                Position            = new Avalonia.Point(shot.iPosX / 10d, shot.iPosY / 10d),
                Type                = shot.iFGAttempt == 3 ? "3pt" : "2pt",
                bShotMade           = shot.bShotMade,
                Player              = CreatePlayer(shot, shot.iPlayerID, shot.Player, players),
                AssistPlayer        = CreateAssistPlayer(shot, shot.iAssistPlayerID, shot.AssistPlayer, players),
                Game                = CreateGame(shot.game, games),
                iFGAttempt          = shot.iFGAttempt,
                iFGMade             = shot.iFGMade,
                iFTAttempt          = shot.iFTAttempt,
                iFTMade             = shot.iFTMade,
                iPosX               = shot.iPosX,
                iPosY               = shot.iPosY,
                iShotTypeID         = shot.iShotTypeID,
                iGameQuarter        = shot.iGameQuarter,
                strGameClock        = shot.strGameClock,
                iGameID             = shot.iGameID,
                bSideOOB            = shot.bSideOOB,
                bEndOOB             = shot.bEndOOB,
                bAfterTimeout       = shot.bTimeout,
                strPlayString       = shot.strPlayString,
                ShotString          = shot.ShotString,
                iPossessionEventID  = shot.iPossessionEventID,
                IsBallDelivered     = shot.IsBallDelivered,
                iPlayerId           = shot.Player.iPlayerId,
                iPlayerNumber       = shot.Player.iNumber,
                strPlayerName       = shot.Player.PlayerNumberName,
                iTeamId             = shot.bHome ? shot.game.iTeamIDA : shot.game.iTeamIDB,
                strTeamName         = shot.bHome ? shot.game.strTeamNameA : shot.game.strTeamNameB,
                iOpponentTeamId     = shot.bHome ? shot.game.iTeamIDB : shot.game.iTeamIDA,
                strOpponentTeamName = shot.bHome ? shot.game.strTeamNameB : shot.game.strTeamNameA,
                bTurnover           = shot.bTurnover,
                bShootingFoul       = shot.bShootingFoul,
                iSpread             = shot.iSpread * (teamId == shot.game.iTeamIDA ? 1 : -1),

                IsTransition        = HeatMapShotFilterHelper.IsTransition(shot),
                IsHalfCourt         = HeatMapShotFilterHelper.IsHalfCourt(shot),
                IsSpotUp            = FilterHelper.IsSpotUp(shot),
                IsPickAndRollBallHandler = HeatMapShotFilterHelper.IsPickAndRollBallHandler(shot),
                IsPostUp            = HeatMapShotFilterHelper.IsPostUp(shot),
                IsIsolation         = HeatMapShotFilterHelper.IsIsolation(shot),
                IsCut               = FilterHelper.IsCut(shot),
                IsHandoff           = FilterHelper.IsHandoff(shot),
                IsPickAndRollRollMan= FilterHelper.IsPnRRollMan(shot),
                IsOffensiveRebound  = FilterHelper.IsOffensiveRebound(shot),
                IsOffScreen         = FilterHelper.IsOffScreen(shot),
                IsAllOtherPlays     = FilterHelper.IsAllOtherPlays(shot),

                FG2Made          = shot.iFGAttempt == 2 && shot.bShotMade,
                FG2Miss          = shot.iFGAttempt == 2 && !shot.bShotMade,
                FG3Made          = shot.iFGAttempt == 3 && shot.bShotMade,
                FG3Miss          = shot.iFGAttempt == 3 && !shot.bShotMade,
                IsAndOneShot     = FilterHelper.IsAndOneShot(shot),
                IsShoutingFoul   = FilterHelper.IsShootingFoulShot(shot),
                IsBlockedShot    = FilterHelper.IsBlockedShot(shot),
                IsShotDistanceShort17 = HeatMapShotFilterHelper.IsShotDistanceShort17(shot),
                IsShotDistanceMedium17 = HeatMapShotFilterHelper.IsShotDistanceMedium17(shot),
                IsShotDistanceLong3pt = HeatMapShotFilterHelper.IsShotDistanceLong3pt(shot),
                IsDribbleJumper = HeatMapShotFilterHelper.IsDribbleJumper(shot),
                IsCatchAndShoot = FilterHelper.IsGuardedCS(shot) || FilterHelper.IsUnguardedCS(shot),
                IsCatchAndShootGuarded = FilterHelper.IsGuardedCS(shot),
                IsCatchAndShootUnguarded = FilterHelper.IsUnguardedCS(shot),
                IsEarlyJumper = HeatMapShotFilterHelper.IsEarlyJumper(shot),
                IsShotTypeDunk = HeatMapShotFilterHelper.IsShotTypeDunk(shot),
                IsShotTypeLayup = HeatMapShotFilterHelper.IsShotTypeLayup(shot),
                IsShotTypeTip = HeatMapShotFilterHelper.IsShotTypeTip(shot),
                IsShotTypeFloaterRunner = HeatMapShotFilterHelper.IsShotTypeFloaterRunner(shot),
                IsShotTypeHook = HeatMapShotFilterHelper.IsShotTypeHook(shot),
                IsShotTypeJumper = HeatMapShotFilterHelper.IsShotTypeJumper(shot),
                IsShotTypeRunningJumper = HeatMapShotFilterHelper.IsShotTypeRunningJumper(shot),
                IsShotTypeAlleyoop = HeatMapShotFilterHelper.IsShotTypeAlleyoop(shot),
                IsShotTypeDrivingLayup = HeatMapShotFilterHelper.IsShotTypeDrivingLayup(shot),
                IsShotTypeAnyType = HeatMapShotFilterHelper.IsShotTypeAnyType(shot),
                IsDriveLeft = HeatMapShotFilterHelper.IsDriveLeft(shot),
                IsDriveRight = HeatMapShotFilterHelper.IsDriveRight(shot),
                IsDriveStraight = HeatMapShotFilterHelper.IsDriveStraight(shot),
                IsDriveMiddle = HeatMapShotFilterHelper.IsDriveMiddle(shot),
                IsDriveBaseline = HeatMapShotFilterHelper.IsDriveBaseline(shot),
                IsDerivedFromPickAndRoll = HeatMapShotFilterHelper.IsDerivedFromPickAndRoll(shot),
                IsDerivedFromPostUp = HeatMapShotFilterHelper.IsDerivedFromPostUp(shot),
                IsDerivedFromIsolation = HeatMapShotFilterHelper.IsDerivedFromIsolation(shot),
                IsAfterPassPlayTypeSpotUp = HeatMapShotFilterHelper.IsAfterPassPlayTypeSpotUp(shot),
                IsAfterPassPlayTypeCut = HeatMapShotFilterHelper.IsAfterPassPlayTypeCut(shot),
                IsAfterPassPlayTypeRolls = HeatMapShotFilterHelper.IsAfterPassPlayTypeRolls(shot),
                IsAfterPassPlayTypePops = HeatMapShotFilterHelper.IsAfterPassPlayTypePops(shot),
                IsAfterPassPlayTypeSlips = HeatMapShotFilterHelper.IsAfterPassPlayTypeSlips(shot),

                IsVsZoneZone = HeatMapShotFilterHelper.IsVsZoneZone(shot),
                IsVsManMan = HeatMapShotFilterHelper.IsVsManMan(shot),
                IsVsPressPress = HeatMapShotFilterHelper.IsVsPressPress(shot),
                bHardDoubled = shot.bHardDoubled,
                IsHardDouble = HeatMapShotFilterHelper.IsHardDouble(shot),
                IsTrap = HeatMapShotFilterHelper.IsTrap(shot),
                IsFromAssist = FilterHelper.IsShotFromAssist(shot),
                IsFromHalfCourtOffense = HeatMapShotFilterHelper.IsFromHalfCourtOffense(shot),
                IsFromTurnover = HeatMapShotFilterHelper.IsFromTurnover(shot),
                IsFromFGA = HeatMapShotFilterHelper.IsFromFGA(shot),

                iDefensePlayerID = shot.iDefensePlayerID,
                iSmallDefensePlayerID = shot.iSmallDefensePlayerID,
                iBigDefensePlayerID = shot.iBigDefensePlayerID,

                Distance = HeatMapShotFilterHelper.GetDistance(shot),
                DistanceTitle = HeatMapShotFilterHelper.GetDistanceTitle(shot),

                DefensePlayer = CreatePlayer(shot, shot.iDefensePlayerID, shot.DefensePlayer, players),
                SmallDefensePlayer = CreatePlayer(shot, shot.iSmallDefensePlayerID, shot.SmallDefensePlayer, players),
                BigDefensePlayer = CreatePlayer(shot, shot.iBigDefensePlayerID, shot.BigDefensePlayer, players),
            };

            // Uses 0 as the assist ID when no assist player was resolved. The value passes through
            // int before going back to uint.
            result.iAssistPlayerId = (uint)(result.AssistPlayer == null ? 0 : (int)result.AssistPlayer.iPlayerId);
            result.strAssistPlayerName = result.AssistPlayer == null ? null : result.AssistPlayer.PlayerNumberName;
            // Must run after Game is assigned, because GetGameQuaterString reads
            // shot.Game.IsCollege and iGameQuarter from the finished result.
            result.QuarterString = GetGameQuaterString(games, result);
            // Game is the shared cached instance for this game ID, so shots from every call with
            // that game collect in one list.
            result.Game.Shots.Add(result);
            return result;
        }
        /// <summary>
        /// College games count halves unless some game in the list is a Canadian college home game.
        /// Example: college quarter 2 gives "H2" and quarter 3 gives "OT1". Elsewhere, quarter 4
        /// gives "Q4" and quarter 5 gives "OT1".
        /// </summary>
        private static string GetGameQuaterString(IList<HeatMapShotGame> games, HeatMapShot shot)
        {
            if (shot.Game.IsCollege)
            {
                // Checks the whole games list, not just this shot's game, so one Canadian home
                // game switches every college shot to quarter labels.
                if (!games.Any(g => g.IsCanadianCollegeHome))
                {
                    if (shot.iGameQuarter > 2)
                    {
                        return "OT" + (shot.iGameQuarter - 2).ToString();
                    }
                    return "H" + shot.iGameQuarter.ToString();
                }
            }

            // Handles non-college games and college games in a list that contains a Canadian
            // college home game.
            if (shot.iGameQuarter > 4)
            {
                return "OT" + (shot.iGameQuarter - 4).ToString();
            }
            else
            {
                return "Q" + shot.iGameQuarter.ToString();
            }
        }
        /// <summary>
        /// Returns the cached game with the same iGameID when there is one. In that case the passed
        /// Game's fields are ignored and the cached entry is not refreshed.
        /// </summary>
        public static HeatMapShotGame CreateGame(Game game, IList<HeatMapShotGame> games)
        {
            var result = games.FirstOrDefault(g => g.iGameID == game.iGameID);
            if (result == null)
            {
                // Key joins the short date, formatted with the current culture, and the game name
                // with a space.
                result = new HeatMapShotGame
                {
                    iGameID = game.iGameID,
                    strGameName = game.strGameName,
                    dtGameDate = game.dtGameDate,
                    strGameDate = game.dtGameDate.ToShortDateString(),
                    Key = string.Format("{0} {1}", game.dtGameDate.ToShortDateString(), game.strGameName),
                    iTeamIDA = game.iTeamIDA,
                    iTeamIDB = game.iTeamIDB,
                    strTeamNameA = game.strTeamNameA,
                    strTeamNameB = game.strTeamNameB,
                    iLeagueID = game.iLeagueID,
                    Season = game.iSeasonTagID,
                    IsCollege = game.IsCollege,
                    IsCanadianCollegeHome = game.IsCanadianCollegeHome
                };

                // InitializeGame reads iLeagueID, Season and IsCanadianCollegeHome, so it has to
                // run after the initializer has set them and before the game is shared through the
                // list.
                InitializeGame(result);
                games.Add(result);
            }
            return result;
        }
        /// <summary>
        /// Looks up the cache by the entity's own iPlayerId, so player must be non-null. A new
        /// player is appended and reused by later calls with the same ID.
        /// </summary>
        public static HeatMapShotPlayer CreatePlayer(global::HeatMap.Model.Entities.Player player, IList<HeatMapShotPlayer> players)
        {
            var result = players.FirstOrDefault(p => p.iPlayerId == player.iPlayerId);
            if (result == null)
            {
                result = new HeatMapShotPlayer
                {
                    iPlayerId = player.iPlayerId,
                    iTeamId = player.iTeamId,
                    iNumber = player.iNumber,
                    strFirstName = player.strFirstName,
                    strLastName = player.strLastName,
                    Name = player.PlayerNumberName,
                    strTeamName = player.strTeamName
                };
                players.Add(result);
            }
            return result;
        }
        public static HeatMapShotPlayer CreateAssistPlayer(Shot shot, uint playerID, global::HeatMap.Model.Entities.Player player, IList<HeatMapShotPlayer> players)
        {
            // As in the shot-based player version, a cached player found by ID is returned even
            // when the entity is null. Null comes back only if neither source has the player.
            if (playerID == 0 && player == null) return null;

            // The cache is searched by playerID, while a newly built entry stores player.iPlayerId
            // taken from the entity.
            var result = players.FirstOrDefault(p => p.iPlayerId == playerID);
            // Reached when an ID was given, nothing with that ID is cached, and there is no entity
            // to build from.
            if (result == null && player == null) return null;
            if (result == null)
            {
                result = new HeatMapShotPlayer
                {
                    iPlayerId = player.iPlayerId,
                    iTeamId = player.iTeamId,
                    iNumber = player.iNumber,
                    strFirstName = player.strFirstName,
                    strLastName = player.strLastName,
                    Name = player.PlayerNumberName,
                    strTeamName = player.strTeamName
                };

                players.Add(result);
            }
            return result;
        }

        public static HeatMapShotPlayer CreatePlayer(Shot shot, uint playerID, global::HeatMap.Model.Entities.Player player, IList<HeatMapShotPlayer> players)
        {
            // Returns null when there is neither an ID nor an entity. It also returns null
            // when the entity is null and no player with that ID is already cached.
            if (playerID == 0 && player == null) return null;
            // With playerID 0 and a non-null entity, this lookup returns any cached player whose
            // ID is 0 rather than building one from the entity. The method serves the shooter and
            // all three defender slots.
            var result = players.FirstOrDefault(p => p.iPlayerId == playerID);
            if (result == null && player == null) return null;
            if (result == null)
            {
                result = new HeatMapShotPlayer
                {
                    iPlayerId = player.iPlayerId,
                    iTeamId = player.iTeamId,
                    iNumber = player.iNumber,
                    strFirstName = player.strFirstName,
                    strLastName = player.strLastName,
                    Name = player.PlayerNumberName,
                    strTeamName = player.strTeamName
                };

                players.Add(result);
            }
            return result;
        }

        /// <summary>
        /// The Canadian division-group test runs before the league switch, so it yields FIBA
        /// whatever the league or season. Leagues the switch does not list fall through to NBA.
        /// </summary>
        public static CourtBackgroundLayerType GetCourtBackgroundLayerType(uint iLeagueID, uint iSeasonKey, uint iDivisionID, uint iDivisionGroupID)
        {
            if(DivisionGroup.CanadianCollegiateAthleticAssociationIDs.Contains(iDivisionGroupID) ||
                DivisionGroup.CanadianInteruniversitySportIDs.Contains(iDivisionGroupID))
            {
                return CourtBackgroundLayerType.FIBA;
            }

            switch (iLeagueID)
            {
                case 1:  // NBA D League
                case 8:  // Women's Pro League
                case 9:  // Nike Invitational
                case 10: // Nike All American
                case 30: // D-League
                case 65: // A-League
                case 113:// D-League
                    return CourtBackgroundLayerType.NBA;
                case 5:  // NCAA MBB
                    // Both conditions are needed. Season 2019 with a listed division gives FIBA;
                    // season 2018, or an unlisted division, gives CollegeMan.
                    if (iSeasonKey >= 2019 && _collegeManDivision1.Contains(iDivisionID))
                    {
                        return CourtBackgroundLayerType.FIBA;
                    }
                    else
                    {
                        return CourtBackgroundLayerType.CollegeMan;
                    }
                case 74: // NSCAA WCER
                case 86: // NSCAA WCEW
                    return CourtBackgroundLayerType.CollegeMan;
                case 6:  // NCAA WBB
                case 87: // NSCAA WWSCAA
                    return CourtBackgroundLayerType.CollegeWoman;
                case 2: // FIBA
                    // The cutoff here is inclusive, so 2013 is already FIBA and 2012 maps to
                    // CollegeWoman.
                    if (iSeasonKey >= 2013)
                        return CourtBackgroundLayerType.FIBA;
                    else
                        return CourtBackgroundLayerType.CollegeWoman;
                case 28: // Euroleague WOMENS
                    // This test is strict, so 2010 onward is FIBA and 2009 or earlier is FIBA2009.
                    if (iSeasonKey > 2009)
                        return CourtBackgroundLayerType.FIBA;
                    else
                        return CourtBackgroundLayerType.FIBA2009;
                case 7:  // NBL (Australia)
                case 61: // SBL (Singapore)
                    // This test is also strict, so 2011 onward is FIBA and 2010 still uses
                    // FIBA2009.
                    if (iSeasonKey > 2010)
                        return CourtBackgroundLayerType.FIBA;
                    else
                        return CourtBackgroundLayerType.FIBA2009;
                case 70: // FIBA U17 Women's World Cup
                    return CourtBackgroundLayerType.FIBA;
                case 27: // Euroleague MENS
                case 71: // FIBA U19 Women's World Cup
                case 72: // FIBA U16 Women's European Championship
                case 73: // FIBA U16 Championship Division B
                case 80: // FIBA U18 Women's World Cup
                case 82: // FIBA U17 Championship Division B
                case 83: // FIBA U17 Women's European Championship
                case 121: //FIBA U18 Women's European Championship
                case 127: //FIBA U16 Women's World Cup
                case 182: //2018 FIBA 3x3 Women's World Cup of Basketball
                    return CourtBackgroundLayerType.CollegeWoman;
            }
            // Fallback for every league ID not matched above.
            return CourtBackgroundLayerType.NBA;
        }

        /// <summary>
        /// Copies the resolved definition onto the game. ProcessAllGamesQuaters may later overwrite
        /// PeriodCount and PeriodPrefix but not the durations.
        /// </summary>
        private static void InitializeGame(HeatMapShotGame game)
        {
            var info            = GetQuarterDefinitionForGame(game);
            game.PeriodDuration = info.PeriodDuration;
            game.PeriodCount    = info.PeriodsCount;
            game.OvertimeDuration = info.OvertimeDuration;
            game.PeriodPrefix   = info.PeriodsCount > 2 ? "Q": "H";
        }

        /// <summary>
        /// Canadian college home games skip the league table and take "default". Otherwise the
        /// league's rules are sorted newest season first. Example: league 27 with season 2012 picks
        /// its 2010 row ("default8MQ"), and season 2009 picks its 0 row ("defaultHalf").
        /// </summary>
        private static PeriodDefinition GetQuarterDefinitionForGame(HeatMapShotGame game)
        {
            string qrtKey   = "default";

            if( game.IsCanadianCollegeHome )
            {
                return _quarterDefinitions.First(m => m.Type == qrtKey);
            }

            // 1. League -> Current data for One League per type
            var leagueRules = _quarterMapping.Where(m => m.iLeagueID == game.iLeagueID).OrderByDescending(m => m.Season);

            // Season is unsigned, so a league's Season 0 row passes the step-2 test for any game
            // season. The later fallbacks only come into play for leagues whose rows all have
            // non-zero seasons.
            if (leagueRules.Any())
            {
                // 2. League & Season -> 2 or more definitions
                var rule    = leagueRules.FirstOrDefault(m => m.Season <= game.Season);
                // 3. Fall back to default for league
                if (rule == null) rule = leagueRules.FirstOrDefault(m => m.Season == 0);
                // 4. Fall back to already defined as last resort
                if (rule == null) rule = leagueRules.FirstOrDefault();

                // If the league has no rules, qrtKey stays "default".
                if (rule != null) qrtKey = rule.Type;
            }

            // Throws if qrtKey names no definition, which is why every mapped Type must exist in
            // _quarterDefinitions.
            return _quarterDefinitions.First(q => q.Type == qrtKey);
        }

        /// <summary>
        /// Gives every game the largest PeriodCount found and recomputes the prefix from it.
        /// Example: a 2-half game and a 4-quarter game both end up with 4 periods and "Q". Period
        /// and overtime durations are left unchanged. A null or empty list returns without changes.
        /// </summary>
        public static void ProcessAllGamesQuaters(List<HeatMapShotGame> hmGames)
        {
            if (hmGames == null || !hmGames.Any())
                return;

            uint periodCounts = hmGames.Max(g => g.PeriodCount);
            foreach (var game in hmGames)
            {
                game.PeriodCount    = periodCounts;
                game.PeriodPrefix   = game.PeriodCount > 2 ? "Q":"H";
            }
        }
    }
}
