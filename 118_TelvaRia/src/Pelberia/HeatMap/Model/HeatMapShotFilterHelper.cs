/*
 * Static predicates that sort a Shot for heat-map filtering, each returning true or false from one
 * or a few of its fields. They test numeric ids (iRootNodeID, iFromRootNodeID, iShotTypeID), flags
 * such as bZone or bHardDoubled, and the comma-delimited arrPlayString, where a token like ",219,"
 * matches only a whole id because of its surrounding commas. Some predicates build on others:
 * IsHalfCourt negates IsTransition, and the after-pass checks share a private helper that finds a
 * ball-delivered marker and then looks for play ids after it. No state is kept, so calls may come
 * in any order.
 */
using System;
using System.Linq;
using HeatMap.Model.Entities;
using Pelberia.Controls.HeatMap;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace Pelberia.HeatMap.Model
{
    public class HeatMapShotFilterHelper
    {
        public static bool IsTransition(Shot shot)
        {
            // True only when bBallDelivered is false and the root id is 220, so a delivered shot
            // with root 220 does not count.
            return !shot.bBallDelivered && (shot.iRootNodeID == 220);
        }

        public static bool IsHalfCourt(Shot shot)
        {
            // Exact complement of IsTransition, so every shot falls into one of the two; a
            // root-220 shot with bBallDelivered set counts here.
            return !IsTransition(shot);
        }

        public static bool IsPickAndRollBallHandler(Shot shot)
        {
            return shot.iRootNodeID == 216;
        }

        public static bool IsPickAndRollBallHandlerOnly(Shot shot)
        {
            // Same test as IsPickAndRollBallHandler; IsTrap reaches the root-216 check through
            // this method.
            return IsPickAndRollBallHandler(shot);
        }

        public static bool IsPostUp(Shot shot)
        {
            return shot.iRootNodeID == 219;
        }

        public static bool IsIsolation(Shot shot)
        {
            return shot.iRootNodeID == 215;
        }

        public static bool IsEarlyJumper(Shot shot)
        {
            // The commas make the match whole-token, so ",197," does not match inside ",1970,";
            // the id may sit anywhere in the play string, not just at its root.
            return shot.arrPlayString.Contains(",197,");
        }

        public static bool IsShotTypePostUp(Shot shot)
        {
            return shot.arrPlayString.Contains(",219,");
        }

        public static bool IsShotTypeHook(Shot shot)
        {
            return shot.iShotTypeID == 406;
        }

        public static bool IsShotTypeTip(Shot shot)
        {
            return shot.iShotTypeID == 423;
        }

        public static bool IsShotTypeLayup(Shot shot)
        {
            // Both 424 and 425 count, so any shot that passes IsShotTypeDrivingLayup also passes
            // this test.
            return shot.iShotTypeID == 424 || shot.iShotTypeID == 425;
        }

        public static bool IsShotTypeAlleyoop(Shot shot)
        {
            return shot.iShotTypeID == 426;
        }

        public static bool IsShotTypeDunk(Shot shot)
        {
            return shot.iShotTypeID == 427;
        }

        public static bool IsShotTypeJumper(Shot shot)
        {
            return shot.iShotTypeID == 428;
        }

        public static bool IsShotTypeRunningJumper(Shot shot)
        {
            return shot.iShotTypeID == 429;
        }

        public static bool IsShotTypeFloaterRunner(Shot shot)
        {
            return shot.iShotTypeID == 430;
        }

        public static bool IsShotTypeDrivingLayup(Shot shot)
        {
            return shot.iShotTypeID == 425;
        }

        public static bool IsShotTypeAnyType(Shot shot)
        {
            return shot.iShotTypeID == 466;
        }

        public static bool IsShotDistanceShort17(Shot shot)
        {
            // The distance token alone is not enough; shots with iFGAttempt of zero are excluded
            // here and in the two checks below.
            return shot.arrPlayString.Contains(",228,") && shot.iFGAttempt != 0;
        }

        public static bool IsShotDistanceMedium17(Shot shot)
        {
            return shot.arrPlayString.Contains(",227,") && shot.iFGAttempt != 0;
        }

        public static bool IsShotDistanceLong3pt(Shot shot)
        {
            return shot.arrPlayString.Contains(",229,") && shot.iFGAttempt != 0;
        }

        public static bool IsDriveLeft(Shot shot)
        {
            // Either of two ids in the play string qualifies.
            return shot.arrPlayString.Contains(",497,") || shot.arrPlayString.Contains(",195,");
        }

        public static bool IsDriveRight(Shot shot)
        {
            return shot.arrPlayString.Contains(",496,") || shot.arrPlayString.Contains(",196,");
        }

        public static bool IsDriveStraight(Shot shot)
        {
            // Needs 233 and 498 adjacent and in that order: ",12,233,498," matches but
            // ",233,5,498," does not.
            return shot.arrPlayString.Contains(",233,498,");
        }

        public static bool IsDriveMiddle(Shot shot)
        {
            return shot.arrPlayString.Contains(",151,");
        }

        public static bool IsDriveBaseline(Shot shot)
        {
            return shot.arrPlayString.Contains(",150,");
        }

        public static bool IsDerivedFromPickAndRoll(Shot shot)
        {
            // A nonzero iFromRootNodeID takes precedence over iRootNodeID. Example: from 219, root
            // 216 gives false here and true in IsDerivedFromPostUp; from 0, root 216 gives true
            // here.
            uint iRootNum = (shot.iFromRootNodeID == 0) ? shot.iRootNodeID : shot.iFromRootNodeID;
            return iRootNum == 216;
        }

        public static bool IsDerivedFromPostUp(Shot shot)
        {
            uint iRootNum = (shot.iFromRootNodeID == 0) ? shot.iRootNodeID : shot.iFromRootNodeID;
            return iRootNum == 219;
        }

        public static bool IsDerivedFromIsolation(Shot shot)
        {
            uint iRootNum = (shot.iFromRootNodeID == 0) ? shot.iRootNodeID : shot.iFromRootNodeID;
            return iRootNum == 215;
        }

        private static int GetBallDeliveredIndexInternal(Shot shot)
        {
            // Returns the index of ",244," when it is found past position 0; otherwise the index
            // of ",243,", which is -1 when that is absent too.
            int trueIndexOfStr = shot.arrPlayString.IndexOf(",244,");
            if (trueIndexOfStr <= 0)
            {
                trueIndexOfStr = shot.arrPlayString.IndexOf(",243,");
            }
            return trueIndexOfStr;
        }

        private static bool IsAfterPassPlayTypeInternal(Shot shot, uint[] rootPlayTypes, string[] strPlayTypes = null)
        {
            // A shot whose root is not in rootPlayTypes fails even if a matching id follows the
            // marker.
            if (!rootPlayTypes.Contains(shot.iRootNodeID))
            {
                return false;
            }

            int trueIndexOfStr = GetBallDeliveredIndexInternal(shot);
            // An index of 0 or -1 counts as no delivery, so the shot fails.
            if (trueIndexOfStr > 0)
            {
                if (strPlayTypes != null)
                {
                    // When strings are given, only they are searched, not the root ids. The search
                    // starts one past the marker, so a token may share the marker's trailing
                    // comma, and the > test rejects -1.
                    return strPlayTypes.Any(pt => shot.arrPlayString.IndexOf(pt, trueIndexOfStr + 1) > trueIndexOfStr);
                }
                // Example with root 233: in ",5,244,233," the marker is at 2 and ",233," is found
                // at 6, which is greater than 2, so the shot counts as spot-up.
                return rootPlayTypes.Any(pt => shot.arrPlayString.IndexOf($",{pt},", trueIndexOfStr + 1) > trueIndexOfStr);
            }
            return false;
        }

        public static bool IsAfterPassPlayTypeSpotUp(Shot shot)
        {
            uint[] rootPlayTypes = { 233, 236 };
            return IsAfterPassPlayTypeInternal(shot, rootPlayTypes);
        }

        public static bool IsAfterPassPlayTypeCut(Shot shot)
        {
            uint[] rootPlayTypes = { 234, 237, 213 };
            return IsAfterPassPlayTypeInternal(shot, rootPlayTypes);
        }

        public static bool IsAfterPassPlayTypeRolls(Shot shot)
        {
            uint[] rootPlayTypes = { 235 };
            string[] strPlayTypes = { ",235,148," }; // ROLLS
            // Root must be 235 and ",235,148," must follow the marker; Pops and Slips differ only
            // in the second id.
            return IsAfterPassPlayTypeInternal(shot, rootPlayTypes, strPlayTypes);
        }

        public static bool IsAfterPassPlayTypePops(Shot shot)
        {
            uint[] rootPlayTypes = { 235 };
            string[] strPlayTypes = { ",235,147," }; // POPS
            return IsAfterPassPlayTypeInternal(shot, rootPlayTypes, strPlayTypes);
        }

        public static bool IsAfterPassPlayTypeSlips(Shot shot)
        {
            uint[] rootPlayTypes = { 235 };
            string[] strPlayTypes = { ",235,149," }; // SLIPS
            return IsAfterPassPlayTypeInternal(shot, rootPlayTypes, strPlayTypes);
        }

        public static bool IsVsZoneZone(Shot shot)
        {
            return shot.bZone;
        }

        public static bool IsVsManMan(Shot shot)
        {
            // A non-zone shot counts only with a positive field-goal attempt or a nonzero
            // free-throw attempt, unlike IsVsZoneZone, which needs no attempt.
            return !shot.bZone && (shot.iFGAttempt > 0 || shot.iFTAttempt != 0);
        }

        public static bool IsVsPressPress(Shot shot)
        {
            return shot.bFullCourtPress && shot.iFGAttempt != 0;
        }

        public static bool IsHardDouble(Shot shot)
        {
            // Pairs the flag with the ",219," play-string token, not with the root id that
            // IsPostUp tests.
            return shot.bHardDoubled && IsShotTypePostUp(shot);
        }

        public static bool IsTrap(Shot shot)
        {
            return shot.bHardDoubled && IsPickAndRollBallHandlerOnly(shot);
        }

        #region MultigameMatchup Only

        internal static bool IsFromHalfCourtOffense(Shot shot)
        {
            // Delegates to FilterHelper.IsHalfCourt, not to IsHalfCourt in this class.
            return FilterHelper.IsHalfCourt(shot);
        }

        internal static bool IsFromTurnover(Shot shot)
        {
            return false;
        }

        internal static bool IsFromFGA(Shot shot)
        {
            return shot.iFGAttempt != 0;
        }

        #endregion

        #region MultigameShootingProfile Only
        internal static bool IsDribbleJumper(Shot shot)
        {
            // Searches the readable strPlayString, not the id string; the '>' separators on both
            // sides must be present.
            return shot.strPlayString.Contains("> Dribble Jumper >");
        }
        internal static int GetDistance(Shot shot)
        {
            // Euclidean distance from the origin, truncated to int, then integer-divided by 10.
            // Example: (30, 40) gives 50, then 5.
            var distance = (int)Math.Sqrt((shot.iPosX * shot.iPosX) + (shot.iPosY * shot.iPosY));
            return distance / 10;
        }
        internal static string GetDistanceTitle(Shot shot)
        {
            int distance = GetDistance(shot);
            // Any position under 10 units from the origin yields 0 and shows "-": (3, 4) gives 5
            // then 0, while (6, 8) gives "1'".
            if (distance <= 0)
            {
                return "-";
            }

            return $"{distance}'";
        }
        #endregion
    }
}
