/*
 * Defines four placeholder ranks, mapped to unevenly spaced integer values.
 */
namespace TelvaRia.Core.Enums;

public enum PlaceholderRank
{
    Zero = 0,
    One = 5,
    Two = 7,
    Three = 10,
}
