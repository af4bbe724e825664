/*
 * Lists the screens a saved filter can belong to, split by sport.
 */
using Newtonsoft.Json;
using Pelberia.Baseball.Model.Base.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.Configurations
{
    public enum SavedFilterContext
    { 
        /// <summary>
        /// Values are set explicitly from 1, so the numbers stay fixed if members are reordered,
        /// and the default zero matches no member.
        /// </summary>
        BaseballGames = 1,

        BaseballPractices = 2,

        BaseballManagementTeams = 3,

        BaseballManagementPlayers = 4,

        BaseballSharedGames = 5,

        BaseballSharedPractices = 6,

        SoftballGames = 7,

        SoftballPractices = 8,

        SoftballManagementTeams = 9,

        SoftballManagementPlayers = 10,

        SoftballSharedGames = 11,

        SoftballSharedPractices = 12,
    }
}
