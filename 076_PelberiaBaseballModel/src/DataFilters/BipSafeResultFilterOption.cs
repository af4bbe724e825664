/*
 * Lists ball-in-play results where the batter reaches safely. Single through Error are 1 to 6,
 * followed by the AllHits and AllExtraBaseHits groupings.
 */
namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents safe ball-in-play results.
    /// </summary>
    public enum BipSafeResultFilterOption : int
    {
        None = 0,
        Single,
        Double,
        Triple,
        HomeRun,
        FieldersChoiceSafe,
        Error,
        AllHits,
        AllExtraBaseHits
    }
}
