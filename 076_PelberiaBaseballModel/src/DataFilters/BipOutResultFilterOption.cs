/*
 * Lists ball-in-play results that produce outs. None is 0 and the implicit values run up to
 * AllOuts, a grouping member, at 8.
 */
namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents out-producing ball-in-play results.
    /// </summary>
    public enum BipOutResultFilterOption : int
    {
        None = 0,
        Out,
        FieldersChoiceOut,
        DoublePlay,
        TriplePlay,
        SacrificeFly,
        SacrificeBunt,
        Other,
        AllOuts
    }
}
