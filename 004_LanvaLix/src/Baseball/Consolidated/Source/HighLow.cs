/*
 * Lists a high or low value, with Unknown as the zero default.
 */
namespace LanvaLix.Baseball.Consolidated.Source;

public enum HighLow
{
    Unknown = 0,
    High = 1,
    Low = 2
}
