/*
 * Pairs each statistic from two CustomReport objects, one for the target team and one for the
 * opponent, into a GameValueInt or GameValueDouble. The constructor reads every figure once
 * through a selector lambda and stores the pair in a get-only property. Because the selectors
 * return plain int or double values, the object is a snapshot taken at construction, and later
 * changes to either report do not reach it. Both helpers work the same way and differ only in the
 * numeric type of the selector. The target value is always passed before the opponent value.
 */
using ReactiveUI;
using TelvaRia.Model.DataFilters.Games;
using TelvaRia.Model.Reporting;
using System;

namespace TelvaRia.Model.DataFilters
{
    public class DefaultGameStats : ReactiveObject
    {
        /// <summary>
        /// Each property is built on its own, so the order of these assignments has no effect on
        /// the results. Counts go through CreateGameValueInt and ratios through
        /// CreateGameValueDouble, and the selector's return type has to match the helper that is
        /// chosen.
        /// </summary>
        public DefaultGameStats(CustomReport targetTeamStats, CustomReport opponentTeamStats)
        {
            Possessions = CreateGameValueInt(targetTeamStats, opponentTeamStats, cr => cr.possessions);
            // Ppp is taken from each report as a double already worked out there, not computed
            // here from possessions.
            Ppp = CreateGameValueDouble(targetTeamStats, opponentTeamStats, cr => cr.ppp);
            ShotAttempt = CreateGameValueInt(targetTeamStats, opponentTeamStats, cr => cr.shotAttempt);
            ShotMade = CreateGameValueInt(targetTeamStats, opponentTeamStats, cr => cr.shotMade);
            ShotMiss = CreateGameValueInt(targetTeamStats, opponentTeamStats, cr => cr.shotMiss);
            // Percentages and ratios are read as the report supplies them, not derived from the
            // made and attempt pairs in this class. Changing how a percentage is calculated
            // therefore means changing CustomReport, not this constructor.
            FieldGoalPercentage = CreateGameValueDouble(targetTeamStats, opponentTeamStats, cr => cr.FieldGoalPercentage);
            Shot2Attempt = CreateGameValueInt(targetTeamStats, opponentTeamStats, cr => cr.shot2Attempt);
            Shot2Made = CreateGameValueInt(targetTeamStats, opponentTeamStats, cr => cr.shot2Made);
            Shot2Miss = CreateGameValueInt(targetTeamStats, opponentTeamStats, cr => cr.shot2Miss);
            Shot2Percentage = CreateGameValueDouble(targetTeamStats, opponentTeamStats, cr => cr.Shot2Percentage);
            Shot3Attempt = CreateGameValueInt(targetTeamStats, opponentTeamStats, cr => cr.shot3Attempt);
            Shot3Made = CreateGameValueInt(targetTeamStats, opponentTeamStats, cr => cr.shot3Made);
            Shot3Miss = CreateGameValueInt(targetTeamStats, opponentTeamStats, cr => cr.shot3Miss);
            Shot3Percentage = CreateGameValueDouble(targetTeamStats, opponentTeamStats, cr => cr.Shot3Percentage);
            // The free throw counts come from the lowercase report members ftattempt, ftmade and
            // ftmiss.
            FtAttempt = CreateGameValueInt(targetTeamStats, opponentTeamStats, cr => cr.ftattempt);
            FtMade = CreateGameValueInt(targetTeamStats, opponentTeamStats, cr => cr.ftmade);
            FtMiss = CreateGameValueInt(targetTeamStats, opponentTeamStats, cr => cr.ftmiss);
            Turnover = CreateGameValueInt(targetTeamStats, opponentTeamStats, cr => cr.turnover);
            Assist = CreateGameValueInt(targetTeamStats, opponentTeamStats, cr => cr.assist);
            AssistToTurnovers = CreateGameValueDouble(targetTeamStats, opponentTeamStats, cr => cr.AssistToTurnovers);
            Steal = CreateGameValueInt(targetTeamStats, opponentTeamStats, cr => cr.steal);
            Stolen = CreateGameValueInt(targetTeamStats, opponentTeamStats, cr => cr.stolen);
            StealPercentage = CreateGameValueDouble(targetTeamStats, opponentTeamStats, cr => cr.StealPercentage);
            Block = CreateGameValueInt(targetTeamStats, opponentTeamStats, cr => cr.block);
            Blocked = CreateGameValueInt(targetTeamStats, opponentTeamStats, cr => cr.blocked);
            BlockPercentage = CreateGameValueDouble(targetTeamStats, opponentTeamStats, cr => cr.BlockPercentage);
            DefReb = CreateGameValueInt(targetTeamStats, opponentTeamStats, cr => cr.defReb);
            OffReb = CreateGameValueInt(targetTeamStats, opponentTeamStats, cr => cr.offReb);
            TotReb = CreateGameValueInt(targetTeamStats, opponentTeamStats, cr => cr.totReb);
            Foul = CreateGameValueInt(targetTeamStats, opponentTeamStats, cr => cr.foul);
            PlusOne = CreateGameValueInt(targetTeamStats, opponentTeamStats, cr => cr.plusOne);
            FtPercentage = CreateGameValueDouble(targetTeamStats, opponentTeamStats, cr => cr.FtPercentage);
        }

        public GameValueInt Possessions { get; }
        public GameValueDouble Ppp { get; }
        public GameValueInt ShotAttempt { get; }
        public GameValueInt ShotMade { get; }
        public GameValueInt ShotMiss { get; }
        public GameValueDouble FieldGoalPercentage { get; }
        public GameValueInt Shot2Attempt { get; }
        public GameValueInt Shot2Made { get; }
        public GameValueInt Shot2Miss { get; }
        public GameValueDouble Shot2Percentage { get; }
        public GameValueInt Shot3Attempt { get; }
        public GameValueInt Shot3Made { get; }
        public GameValueInt Shot3Miss { get; }
        public GameValueDouble Shot3Percentage { get; }
        public GameValueInt FtAttempt { get; }
        public GameValueInt FtMade { get; }
        public GameValueInt FtMiss { get; }
        public GameValueInt Turnover { get; }
        public GameValueInt Assist { get; }
        public GameValueDouble AssistToTurnovers { get; }
        public GameValueInt Steal { get; }
        public GameValueInt Stolen { get; }
        public GameValueDouble StealPercentage { get; }
        public GameValueInt Block { get; }
        public GameValueInt Blocked { get; }
        public GameValueDouble BlockPercentage { get; }
        public GameValueInt DefReb { get; }
        public GameValueInt OffReb { get; }
        public GameValueInt TotReb { get; }
        public GameValueInt Foul { get; }
        public GameValueInt PlusOne { get; }
        public GameValueDouble FtPercentage { get; }

        /// <summary>
        /// The selector runs twice, on the target report first and then on the opponent report, and
        /// both results go into one GameValueInt. For example, if the target has 70 possessions and
        /// the opponent 68, this returns new GameValueInt(70, 68).
        /// </summary>
        private GameValueInt CreateGameValueInt(CustomReport targetTeamStats, CustomReport opponentTeamStats, Func<CustomReport, int> getter)
        {
            return new GameValueInt(getter(targetTeamStats), getter(opponentTeamStats));
        }

        /// <summary>
        /// Works the same way as CreateGameValueInt but for double figures. For example, a target
        /// Ppp of 1.05 and an opponent Ppp of 0.98 give new GameValueDouble(1.05, 0.98).
        /// </summary>
        private GameValueDouble CreateGameValueDouble(CustomReport targetTeamStats, CustomReport opponentTeamStats, Func<CustomReport, double> getter)
        {
            return new GameValueDouble(getter(targetTeamStats), getter(opponentTeamStats));
        }
    }

}
