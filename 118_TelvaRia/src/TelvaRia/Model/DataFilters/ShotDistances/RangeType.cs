/*
 * A two-valued range kind, short or long, numbered from 1.
 */
namespace TelvaRia.Model.DataFilters.ShotDistances;

public enum RangeType
{
    Short = 1,
    Long = 2
}
