/*
 * Baseball service chosen for users with the admin scope. Its angle limit is the number of angles
 * the user service lists, and slots beyond 2 may pick any number from 1 to that count.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.VideoExpress.Model.Interfaces;

namespace Pelberia.VideoExpress.Model.Services
{
    internal sealed class PelberiaStuffBaseballCameraMultiAngleService : BaseballCameraMultiAngleService
    {
        #region Constructors

        internal PelberiaStuffBaseballCameraMultiAngleService(Sport sport, IUserService userService) : base(sport, userService)
        {
        }

        #endregion
        #region Public overrides

        public override int MaxCameraAngles => _userService.Angles.Count();

        public override IEnumerable<int> GetAllowedAngles(int order, IEnumerable<int> gameAngleIds)
        {
            // Slots 1 and 2 keep the base baseball lists; e.g. with 5 listed angles, slot 3 offers
            // 1 to 5.
            if(order >= 1 && order <= 2)
            {
                return base.GetAllowedAngles(order, gameAngleIds);
            }
            
            return Enumerable.Range(1, _userService.Angles.Count());
        }

        #endregion
    }
}
