/*
 * Defines combinable bit flags that describe which bases are occupied.
 */
namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents combinations of baserunner occupancy states.
    /// </summary>
    [Flags]
    public enum BaserunnersOption : int
    {
        Empty = 0,
        /// <summary>
        /// None holds bit value 1, not zero. Empty is the zero value, so HasFlag(Empty) returns
        /// true for every value.
        /// </summary>
        None = 1,
        OnBase = 1 << 1,
        OnFirst = 1 << 2,
        OnSecond = 1 << 3,
        OnThird = 1 << 4,
        /// <summary>
        /// Combined states have their own bits. FirstAndSecond is 32, while OnFirst | OnSecond is
        /// 12, so the two forms do not compare equal.
        /// </summary>
        FirstAndSecond = 1 << 5,
        FirstAndThird = 1 << 6,
        SecondAndThird = 1 << 7,
        BasesLoaded = 1 << 8,
        RISP = 1 << 9
    }
}
