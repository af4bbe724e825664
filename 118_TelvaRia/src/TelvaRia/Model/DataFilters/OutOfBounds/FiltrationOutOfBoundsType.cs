/*
 * Out-of-bounds types numbered 1 to 3, so 0 names no member.
 */
namespace TelvaRia.Model.DataFilters.OutOfBounds;

public enum FiltrationOutOfBoundsType
{
    ATO = 1,
    EOB,
    SOB,
}
