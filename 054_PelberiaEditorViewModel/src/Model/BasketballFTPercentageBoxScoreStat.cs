/*
 * Defines the FT% percentage column from a stat name and two tag node ids.
 */
namespace Pelberia.Editor.ViewModel.Model;

internal class BasketballFTPercentageBoxScoreStat : PercentageBoxScoreStat
{
    public BasketballFTPercentageBoxScoreStat()
        : base("FT%",
               "5e456a24cdfb44a81c4b2c45",
               "5e998c25c11a4c000b60861e")
    {
    }
}
