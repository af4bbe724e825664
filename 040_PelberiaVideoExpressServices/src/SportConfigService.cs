using System;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Interfaces;

namespace Pelberia.VideoExpress.Services
{
    public class SportConfigService : ISportConfigService
    {
        private readonly IUserPreferencesService _userPreferences;

        public SportConfigService(IUserPreferencesService userPreferences)
        {
            _userPreferences = userPreferences ?? throw new ArgumentNullException(nameof(userPreferences));
        }

        public ISportConfig GetConfig()
        {
            // Baseball, softball and hockey are multi-angle and cannot take a full-game
            // upload; every other sport gets the opposite settings.
            switch (_userPreferences.Sport)
            {
                // Sport with multi angle by default and not able to upload full game at once
                case Sport.Baseball:
                case Sport.Softball:
                case Sport.Hockey:
                    return new SportConfig { Sport = _userPreferences.Sport, FullGameDownloads = false , MultiAngle = true};
                default:
                    return new SportConfig { Sport = _userPreferences.Sport, FullGameDownloads = true, MultiAngle = false };
            }
        }

        /// <summary>
        /// Only the listed league IDs count; a null ID is never a high school basketball league.
        /// </summary>
        public bool IsHighSchoolBasketballLeague(int? leagueID)
        {
            if (!leagueID.HasValue)
                return false;

            switch (leagueID.Value)
            {
                case 27:
                case 77:
                case 233:
                case 234:
                case 291:
                    return true;
            }

            return false;
        }
    }
}
