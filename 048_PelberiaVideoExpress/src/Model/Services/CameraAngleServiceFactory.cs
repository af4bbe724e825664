/*
 * Chooses the camera angle service for the configured sport and the current user's credential
 * scopes. Multi-angle baseball and softball get an admin, a rule-bypass or a plain baseball
 * service, checked in that order. Multi-angle hockey gets the hockey service. Any other case,
 * including every sport when multi-angle is off, gets the single-angle default.
 */
using System;
using System.Linq;
using Pelberia.VideoExpress.Model.Interfaces;

namespace Pelberia.VideoExpress.Model.Services
{
    public sealed class CameraAngleServiceFactory : ICameraAngleServiceFactory
    {
        #region Fields
        
        private readonly IUserService _userService;
        private readonly ISportConfigService _sportConfigService;

        #endregion

        #region Constructors

        public CameraAngleServiceFactory(IUserService userService, ISportConfigService sportConfigService)
        {
            _userService = userService ?? throw new ArgumentNullException(nameof(userService));
            _sportConfigService = sportConfigService ?? throw new ArgumentNullException(nameof(sportConfigService));
        }

        #endregion
        #region Public members

        public ICameraAngleService GetService()
        {
            // The configuration is read on every call; the factory caches nothing.
            var sport = _sportConfigService.GetConfig();
            
            if(sport.MultiAngle)
            {
                switch(sport.Sport)
                {
                    case Sport.Baseball:
                    case Sport.Softball:
                        // The admin scope is checked first, so a user holding both scopes gets the
                        // admin service.
                        if(_userService.Credential.Scopes.Contains("videoexpress_admin"))
                        {
                            return new PelberiaStuffBaseballCameraMultiAngleService(sport.Sport, _userService);
                        }
                        
                        if(_userService.Credential.Scopes.Contains("videoexpress_bypass_cf_rules"))
                        {
                            return new BypassCFRulesBaseballCameraMultiAngleService(sport.Sport, _userService);
                        }

                        return new BaseballCameraMultiAngleService(sport.Sport, _userService);
                    case Sport.Hockey:
                        return new HockeyCameraAngleService(_userService);
                }
            }

            return new DefaultCameraAngleService(sport.Sport);
        }

        #endregion
    }
}
