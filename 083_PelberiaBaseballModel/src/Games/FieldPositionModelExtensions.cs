/*
 * Extension methods on FieldPosition that convert a position to its stored integer, look up its
 * localized name and abbreviation by enum name, and classify it. The classifications cover whether
 * several players may share it, whether it is one of the nine fielding spots, and whether it is
 * offense-only.
 */
using System;
using Pelberia.Baseball.Model.Base;
using Pelberia.Baseball.Model.Base.Localization;

namespace Pelberia.Baseball.Model.Games
{
    public static class FieldPositionModelExtensions
    {
        /// <summary>
        /// None and the three offense-only positions cannot be stored and throw. DesignatedHitter
        /// stores as 0, and DesignatedPlayer and ExtraHitter use fixed constants. Every other
        /// position stores as its enum integer.
        /// </summary>
        public static int ToDbValue(this FieldPosition value)
        {
            switch (value)
            {
                case FieldPosition.None:
                case FieldPosition.CourtesyRunner:
                case FieldPosition.PinchHitter:
                case FieldPosition.PinchRunner:
                    throw new NotSupportedException<FieldPosition>(value);
                case FieldPosition.DesignatedHitter:
                    return 0;
                case FieldPosition.DesignatedPlayer:
                    return 0b01100100;
                case FieldPosition.ExtraHitter:
                    return 0b11001000;
                default:
                    return (int)value;
            }
        }

        /// <summary>
        /// The enum member name, not its number, is the resource key, so renaming a member changes
        /// which string is found.
        /// </summary>
        public static string GetName(this FieldPosition value)
        {
            return SharedResourcesManager.FieldPosition.SafeGetString(value.ToString());
        }

        public static string GetAbbreviation(this FieldPosition value)
        {
            return SharedResourcesManager.FieldPositionAbbr.SafeGetString(value.ToString());
        }

        /// <summary>
        /// Returns true for None, ExtraHitter and the offense-only positions, so several players
        /// may hold them at once. Every defensive position and the designated positions return
        /// false.
        /// </summary>
        public static bool AllowDuplicatePlayersOnPosition(this FieldPosition position)
        {
            switch (position)
            {
                case FieldPosition.None:
                case FieldPosition.ExtraHitter:
                case FieldPosition.CourtesyRunner:
                case FieldPosition.PinchHitter:
                case FieldPosition.PinchRunner:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Only the nine defensive positions count. DesignatedHitter, DesignatedPlayer,
        /// ExtraHitter, None and the offense-only positions return false.
        /// </summary>
        public static bool IsFielding(this FieldPosition position)
        {
            switch (position)
            {
                case FieldPosition.Pitcher:
                case FieldPosition.Catcher:
                case FieldPosition.FirstBaseman:
                case FieldPosition.SecondBaseman:
                case FieldPosition.ThirdBaseman:
                case FieldPosition.ShortStop:
                case FieldPosition.LeftField:
                case FieldPosition.CenterField:
                case FieldPosition.RightField:
                    return true;
            }

            return false;
        }

        public static bool IsOffensiveOnly(this FieldPosition position)
        {
            switch (position)
            {
                case FieldPosition.CourtesyRunner:
                case FieldPosition.PinchHitter:
                case FieldPosition.PinchRunner:
                    return true;
            }

            return false;
        }
    }
}
