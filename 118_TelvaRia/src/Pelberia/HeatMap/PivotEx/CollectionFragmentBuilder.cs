namespace Pelberia.HeatMap.PivotEx
{
    /// <summary>
    /// Carries no members; kept as a named builder type.
    /// </summary>
    public class CollectionFragmentBuilder
    {

    }
}
