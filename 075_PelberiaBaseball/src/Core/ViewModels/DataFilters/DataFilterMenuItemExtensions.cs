using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters
{
    public static class DataFilterMenuItemExtensions
    {
        /// <summary>
        /// Menu entries that are not player groups map to PlayerFilterType.None.
        /// </summary>
        public static PlayerFilterType GetPlayerFilterType(this DataFilterMenuItem menuItem) =>
            menuItem switch
            {
                DataFilterMenuItem.Batters => PlayerFilterType.Batters,
                DataFilterMenuItem.BaseRunners => PlayerFilterType.BaseRunners,
                DataFilterMenuItem.Pitchers => PlayerFilterType.Pitchers,
                DataFilterMenuItem.Fielders => PlayerFilterType.Fielders,
                DataFilterMenuItem.Catchers => PlayerFilterType.Catchers,
                _ => PlayerFilterType.None
            };

        /// <summary>
        /// Must list the same five entries as the two mappings, or a player menu would map to None.
        /// </summary>
        public static bool IsPlayerMenu(this DataFilterMenuItem menuItem) =>
            menuItem is DataFilterMenuItem.Batters ||
            menuItem is DataFilterMenuItem.BaseRunners ||
            menuItem is DataFilterMenuItem.Pitchers ||
            menuItem is DataFilterMenuItem.Fielders ||
            menuItem is DataFilterMenuItem.Catchers;

        /// <summary>
        /// Inverse of GetPlayerFilterType; any other value, None included, maps to
        /// DataFilterMenuItem.None.
        /// </summary>
        public static DataFilterMenuItem GetMenuItem(this PlayerFilterType playerFilterType) =>
            playerFilterType switch
            {
                PlayerFilterType.BaseRunners => DataFilterMenuItem.BaseRunners,
                PlayerFilterType.Batters => DataFilterMenuItem.Batters,
                PlayerFilterType.Fielders => DataFilterMenuItem.Fielders,
                PlayerFilterType.Pitchers => DataFilterMenuItem.Pitchers,
                PlayerFilterType.Catchers => DataFilterMenuItem.Catchers,
                _ => DataFilterMenuItem.None
            };
    }
}
