/*
 * Translates between filter menu items and player filter types for the five player menus: Batters,
 * BaseRunners, Pitchers, Fielders and Catchers. Every other value maps to None in either
 * direction. The two switches are inverses for these five, so Pitchers goes to Pitcher and back to
 * Pitchers. Adding a player menu means updating all three methods together.
 */
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters
{
    public static class DataFilterMenuItemExtensions
    {
        /// <summary>
        /// Note the casing differs: BaseRunners maps to Baserunner. Any non-player menu, including
        /// None, yields PlayerFilterType.None.
        /// </summary>
        public static PlayerFilterType GetPlayerFilterType(this DataFilterMenuItem menuItem) =>
            menuItem switch
            {
                DataFilterMenuItem.Batters => PlayerFilterType.Batter,
                DataFilterMenuItem.BaseRunners => PlayerFilterType.Baserunner,
                DataFilterMenuItem.Pitchers => PlayerFilterType.Pitcher,
                DataFilterMenuItem.Fielders => PlayerFilterType.Fielder,
                DataFilterMenuItem.Catchers => PlayerFilterType.Catcher,
                _ => PlayerFilterType.None
            };

        /// <summary>
        /// Tests the same five items that GetPlayerFilterType maps to a player type.
        /// </summary>
        public static bool IsPlayerMenu(this DataFilterMenuItem menuItem) =>
            menuItem is DataFilterMenuItem.Batters ||
            menuItem is DataFilterMenuItem.BaseRunners ||
            menuItem is DataFilterMenuItem.Pitchers ||
            menuItem is DataFilterMenuItem.Fielders ||
            menuItem is DataFilterMenuItem.Catchers;

        /// <summary>
        /// Reverse of GetPlayerFilterType. PlayerFilterType.None, or any value not listed, yields
        /// DataFilterMenuItem.None.
        /// </summary>
        public static DataFilterMenuItem GetMenuItem(this PlayerFilterType playerFilterType) =>
            playerFilterType switch
            {
                PlayerFilterType.Baserunner => DataFilterMenuItem.BaseRunners,
                PlayerFilterType.Batter => DataFilterMenuItem.Batters,
                PlayerFilterType.Fielder => DataFilterMenuItem.Fielders,
                PlayerFilterType.Pitcher => DataFilterMenuItem.Pitchers,
                PlayerFilterType.Catcher => DataFilterMenuItem.Catchers,
                _ => DataFilterMenuItem.None
            };
    }
}
