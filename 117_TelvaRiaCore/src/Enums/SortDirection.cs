/*
 * Sort order flag where descending is the default zero value.
 */
namespace TelvaRia.Core.Enums;

public enum SortDirection
{
    Desc = 0,
    Asc = 1
}
