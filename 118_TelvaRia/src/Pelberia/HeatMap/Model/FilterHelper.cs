/*
 * Classifies a single Shot into play-type and shot-type categories through static predicates that
 * read only the shot's flags, IDs and play paths, keeping no state. Several predicates build on
 * others: IsHalfCourt negates IsTransition, the out-of-bounds and timeout checks require half
 * court first, IsAroundBasket reuses IsPostUp, and IsBallDelivered ORs eight derived-offense and
 * roll-man checks. Play paths are tested in two forms: strPlayString by text fragments such as ">
 * Jumper >", and arrPlayString by a numeric play-type ID wrapped in commas. A null shot, or a null
 * play string on a predicate that reads it, throws NullReferenceException.
 */
using System.Linq;

using HeatMap.Model.Entities;

namespace Pelberia.HeatMap.Model
{
    public class FilterHelper
    {
        #region Public helper methods

        #region PCLA

        /// <summary>
        /// A shot is transition only when its root node is Transition and bBallDelivered is false,
        /// so a delivered shot with a Transition root counts as half court.
        /// </summary>
        public static bool IsTransition(Shot shot)
        {
            return !shot.bBallDelivered && shot.iRootNodeID == (int)Enumeration.PlayType.Transition;
        }


        /// <summary>
        /// Defined as the exact complement of IsTransition, so every shot falls in exactly one of
        /// the two.
        /// </summary>
        public static bool IsHalfCourt(Shot shot)
        {
            return !IsTransition(shot);
        }


        /// <summary>
        /// The out-of-bounds and timeout checks ignore their flag on transition shots; for example,
        /// a transition shot with bSideOOB set returns false here.
        /// </summary>
        public static bool IsSideOOB(Shot shot)
        {
            return IsHalfCourt(shot) && shot.bSideOOB;
        }


        public static bool IsEndOOB(Shot shot)
        {
            return IsHalfCourt(shot) && shot.bEndOOB;
        }


        public static bool IsAfterTimeout(Shot shot)
        {
            return IsHalfCourt(shot) && shot.bTimeout;
        }


        /// <summary>
        /// Matches a flagged jump shooter with at least one FG attempt, not doubled, and whose root
        /// is neither post-up nor transition; or a post-up path that turns into a jumper; or any
        /// play string containing " Jumper &gt;", whatever the flags or root.
        /// </summary>
        public static bool IsJumpShot(Shot shot)
        {
            return (shot.bJumpShooter && !shot.bDoubled && (shot.iFGAttempt > 0) &&
                (shot.iRootNodeID != (int)Enumeration.PlayType.Post_Up) &&
                (shot.iRootNodeID != (int)Enumeration.PlayType.Transition)) ||
                (shot.strPlayString.Contains("> Post-Up >") &&
                (shot.strPlayString.Contains("> Jumper >") || shot.strPlayString.Contains("> To Jumper >"))) ||
                shot.strPlayString.Contains(" Jumper >");
        }


        /// <summary>
        /// Returns true whenever bRunner is set or the shot type ID is Runner, whatever the other
        /// flags hold.
        /// </summary>
        public static bool IsRunner(Shot shot)
        {
            return (shot.iShotTypeID == (int)Enumeration.ShotType.Runner && shot.bToBasket && !shot.bLongShot &&
                !shot.bDoubled && (shot.iFGAttempt > 0) && (shot.iRootNodeID != (int)Enumeration.PlayType.Post_Up) &&
                (shot.iRootNodeID != (int)Enumeration.PlayType.Transition)) ||
                shot.bRunner || shot.iShotTypeID == (int)Enumeration.ShotType.Runner;
        }


        /// <summary>
        /// Covers non-doubled post-ups, flash cuts, transition paths that reach the basket, and
        /// non-doubled, non-runner attempts outside post-up and transition roots that either go to
        /// the basket or have one of the three cut roots.
        /// </summary>
        public static bool IsAroundBasket(Shot shot)
        {
            return (IsPostUp(shot) || shot.strPlayString.Contains(" > Cut > Flash >")
                || (shot.strPlayString.Contains("Transition >") && shot.strPlayString.Contains("To Basket >")) ||
                (!shot.bDoubled && (shot.iFGAttempt > 0) && (shot.iRootNodeID != (int)Enumeration.PlayType.Post_Up)
                && (shot.iRootNodeID != (int)Enumeration.PlayType.Transition) &&
                (shot.iShotTypeID != (int)Enumeration.ShotType.Runner) && (shot.bToBasket ||
                (shot.iRootNodeID == (int)Enumeration.PlayType.Cut_Overall) ||
                (shot.iRootNodeID == (int)Enumeration.PlayType.Transition_Cut) ||
                (shot.iRootNodeID == (int)Enumeration.PlayType.ISO_Cut)))) ||
                (IsPostUp(shot) && shot.IsUnderBasket);
        }


        /// <summary>
        /// Requires the bGuarded flag, at least one FG attempt, no double and a non-transition
        /// root; unlike IsJumpShot, a post-up root is not excluded.
        /// </summary>
        public static bool IsGuardedCS(Shot shot)
        {
            return (shot.bGuarded && !shot.bDoubled && (shot.iFGAttempt > 0) &&
                (shot.iRootNodeID != (int)Enumeration.PlayType.Transition));
        }


        /// <summary>
        /// Same rule as IsGuardedCS, but keyed on bUnguarded.
        /// </summary>
        public static bool IsUnguardedCS(Shot shot)
        {
            return (shot.bUnguarded && !shot.bDoubled && (shot.iFGAttempt > 0) &&
                (shot.iRootNodeID != (int)Enumeration.PlayType.Transition));
        }


        /// <summary>
        /// Any nonzero assist player ID counts; a value of 0 is read as no assist.
        /// </summary>
        public static bool IsShotFromAssist(Shot shot)
        {
            return shot.iAssistPlayerID != 0;
        }


        public static bool IsBlockedShot(Shot shot)
        {
            return shot.iBlockPlayerID != 0;
        }


        /// <summary>
        /// Needs at least one free-throw attempt on the same shot and a nonzero iFGMade.
        /// </summary>
        public static bool IsAndOneShot(Shot shot)
        {
            return shot.iFTAttempt > 0 && shot.iFGMade != 0;
        }


        public static bool IsShootingFoulShot(Shot shot)
        {
            return shot.bShootingFoul;
        }


        /// <summary>
        /// Excludes both doubled and hard-doubled shots, while IsIsolation excludes only bDoubled.
        /// </summary>
        public static bool IsPostUp(Shot shot)
        {
            return shot.iRootNodeID == (int)Enumeration.PlayType.Post_Up && !shot.bDoubled && !shot.bHardDoubled;
        }


        /// <summary>
        /// Wrapping the ID in commas keeps it from matching inside a longer ID, so ",5," does not
        /// hit ",15,"; an ID at either end of arrPlayString matches only if the string itself
        /// begins and ends with a comma.
        /// </summary>
        public static bool IsPnRBallHandler(Shot shot)
        {
            return (shot.arrPlayString.Contains("," + (int)Enumeration.PlayType.PNR_Ball_Handler + ",")
                && !shot.bDoubled && shot.iFromPlayerID == 0 && !shot.bHardDoubled);
        }


        public static bool IsIsolation(Shot shot)
        {
            return shot.iRootNodeID == (int)Enumeration.PlayType.ISO_Overall && !shot.bDoubled;
        }


        public static bool IsSpotUp(Shot shot)
        {
            return shot.bAllSpotUp;
        }


        public static bool IsOffScreen(Shot shot)
        {
            return shot.iRootNodeID == (int)Enumeration.PlayType.Off_Screen;
        }


        public static bool IsHandoff(Shot shot)
        {
            return shot.iRootNodeID == (int)Enumeration.PlayType.Handoff;
        }


        /// <summary>
        /// Any of the three cut root IDs qualifies.
        /// </summary>
        public static bool IsCut(Shot shot)
        {
            return shot.iRootNodeID == (int)Enumeration.PlayType.Transition_Cut || shot.iRootNodeID == (int)Enumeration.PlayType.ISO_Cut
                || shot.iRootNodeID == (int)Enumeration.PlayType.Cut_Overall;
        }


        public static bool IsOffensiveRebound(Shot shot)
        {
            return shot.iRootNodeID == (int)Enumeration.PlayType.Offensive_Rebound;
        }


        /// <summary>
        /// Matches the Miscellaneous ID anywhere in the play path, not only at the root.
        /// </summary>
        public static bool IsAllOtherPlays(Shot shot)
        {
            return shot.arrPlayString.Contains("," + (int)Enumeration.PlayType.Miscellaneous + ",");
        }

        /// <summary>
        /// Each derived-offense check from here on requires a from-player ID above zero, and for
        /// the path-based ones every listed play-type ID must appear somewhere in arrPlayString, in
        /// any order.
        /// </summary>
        public static bool IsPostUpCuts(Shot shot)
        {
            return (shot.iFromPlayerID > 0) &&
                shot.arrPlayString.Contains("," + (int)Enumeration.PlayType.Post_Up + ",")
                && shot.arrPlayString.Contains("," + (int)Enumeration.PlayType.Post_Up_Cut + ",")
                && shot.arrPlayString.Contains("," + (int)Enumeration.PlayType.ISO_Cut + ",");
        }

        public static bool IsPostUpSpotUps(Shot shot)
        {
            return (shot.iFromPlayerID > 0) && shot.arrPlayString.Contains("," + (int)Enumeration.PlayType.Post_Up + ",")
                && shot.arrPlayString.Contains("," + (int)Enumeration.PlayType.Post_Up_Cut + ",")
                && shot.arrPlayString.Contains("," + (int)Enumeration.PlayType.ISO_SpotUp + ",");
        }

        /// <summary>
        /// The ISO variants compare the root IDs of this shot and of the play it came from, instead
        /// of searching the path string.
        /// </summary>
        public static bool IsISOCuts(Shot shot)
        {
            return (shot.iFromPlayerID > 0) && shot.iRootNodeID == (int)Enumeration.PlayType.ISO_Cut
                && shot.iFromRootNodeID == (int)Enumeration.PlayType.ISO_Overall;
        }

        public static bool IsISOSpotUps(Shot shot)
        {
            return (shot.iFromPlayerID > 0) && shot.iRootNodeID == (int)Enumeration.PlayType.ISO_SpotUp
                && shot.iFromRootNodeID == (int)Enumeration.PlayType.ISO_Overall;
        }

        public static bool IsPnRCuts(Shot shot)
        {
            return (shot.iFromPlayerID > 0) && shot.arrPlayString.Contains("," + (int)Enumeration.PlayType.PNR_Ball_Handler + ",")
                && shot.arrPlayString.Contains("," + (int)Enumeration.PlayType.Transition_Cut + ",")
                && shot.arrPlayString.Contains("," + (int)Enumeration.PlayType.PNR_RM_Cut + ",");
        }

        public static bool IsPnRSpotUps(Shot shot)
        {
            return (shot.iFromPlayerID > 0) && shot.arrPlayString.Contains("," + (int)Enumeration.PlayType.PNR_Ball_Handler + ",")
                && shot.arrPlayString.Contains("," + (int)Enumeration.PlayType.PNR_RM_Cut + ",")
                && shot.arrPlayString.Contains("," + (int)Enumeration.PlayType.PNR_SpotUp + ",");
        }

        /// <summary>
        /// Either of the two roll-man root IDs qualifies.
        /// </summary>
        public static bool IsPnRRollMan(Shot shot)
        {
            return shot.iRootNodeID == (int)Enumeration.PlayType.PNR_Roll_Man
                || shot.iRootNodeID == (int)Enumeration.PlayType.PNR_Roll_Man_2;
        }

        /// <summary>
        /// Man and zone are exact complements on bZone.
        /// </summary>
        public static bool IsVersusMan(Shot shot)
        {
            return !shot.bZone;
        }

        public static bool IsVersusZone(Shot shot)
        {
            return shot.bZone;
        }

        /// <summary>
        /// Slipping the pick counts as a roll; this and IsPnRRollManPops are private and called
        /// only from IsBallDelivered.
        /// </summary>
        private static bool IsPnRRollManRolls(Shot shot)
        {
            return shot.bRMRollsToBasket || shot.bRMSlipsThePick;
        }


        private static bool IsPnRRollManPops(Shot shot)
        {
            return shot.bRMPickPop;
        }


        /// <summary>
        /// True when any of the eight checks matches, and the two roll-man checks need no
        /// from-player ID; IsTransition reads the stored bBallDelivered flag instead of calling
        /// this method.
        /// </summary>
        public static bool IsBallDelivered(Shot shot)
        {
            return IsPnRCuts(shot) || IsPnRRollManPops(shot) || IsPnRRollManRolls(shot) || IsPnRSpotUps(shot) ||
                IsISOCuts(shot) || IsISOSpotUps(shot) || IsPostUpCuts(shot) || IsPostUpSpotUps(shot);
        }
        #endregion
        #endregion
    }
}
