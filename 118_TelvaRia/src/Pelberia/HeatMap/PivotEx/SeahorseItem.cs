using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace Pelberia.HeatMap.PivotEx
{
    /// <summary>
    /// Carries no members; kept as a named item type.
    /// </summary>
    public class SeahorseItem
    {

    }
}
