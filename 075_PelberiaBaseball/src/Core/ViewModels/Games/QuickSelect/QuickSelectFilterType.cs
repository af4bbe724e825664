/*
 * Names the five player roles a quick-select filter can target.
 */
namespace Pelberia.Baseball.Core.ViewModels.Games.QuickSelect;

public enum QuickSelectFilterType
{
    Pitcher,
    Hitter,
    Fielder,
    Baserunner,
    Catcher
}
