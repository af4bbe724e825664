/*
 * Hockey multi-angle rules: fixed angle lists per slot, a fixed default angle for slots 1 to 6,
 * and open viewing of angles 20 and 21. All other behaviour comes from the shared multi-angle
 * base.
 */
using System.Collections.Generic;
using Pelberia.VideoExpress.Model.Interfaces;

namespace Pelberia.VideoExpress.Model.Services
{
    internal sealed class HockeyCameraAngleService : MultiAngleServiceBase
    {
        #region Constructors

        internal HockeyCameraAngleService(IUserService userService) : base(userService)
        {
        }

        #endregion
        #region Overrides of MultiAngleServiceBase

        /// <summary>
        /// Without a credential limit, MaxCameraAngles falls back to 1. The base CanViewAngle then
        /// denies non-admins, because 1 is not above 1.
        /// </summary>
        protected override int DefaultMaxCameraAngles => 1;
        
        public override Sport Sport => Sport.Hockey;

        /// <summary>
        /// Slot 1 offers 20, 23, 22 and slot 2 offers 23, 20, 24, 25, 26, 22. Every other order,
        /// including 0 and negative values, offers 24, 25, 26, 22.
        /// </summary>
        public override IEnumerable<int> GetAllowedAngles(int order, IEnumerable<int> gameAngleIds)
        {
            switch(order)
            {
                case 1:
                    return new[] { 20, 23, 22 };
                case 2:
                    return new[] { 23, 20, 24, 25, 26, 22 };
                default:
                    return new[] { 24, 25, 26, 22 };
            }
        }

        /// <summary>
        /// For slots beyond 6 or below 1, the base picks the first allowed angle, or null when none
        /// are allowed.
        /// </summary>
        public override int? GetDefaultAngle(int order, IEnumerable<int> allowedAngles)
        {
            switch(order)
            {
                case 1:
                    return 20;
                case 2:
                    return 23;
                case 3:
                    return 24;
                case 4:
                    return 25;
                case 5:
                    return 26;
                case 6:
                    return 22;
                default:
                    return base.GetDefaultAngle(order, allowedAngles);
            }
        }

        public override bool CanViewAngle(int angleId, int teamId)
        {
            switch(angleId)
            {
                // Angles 20 and 21 are visible to every user. Other angles follow the base admin
                // and team rule.
                case 20:
                case 21:
                    return true;
                default:
                    return base.CanViewAngle(angleId, teamId);
            }
        }

        #endregion
    }
}
