/*
 * Enum-backed entity with an integer value and an availability flag.
 */
namespace TelvaRia.Model.DataFilters;

public interface IEnumEntity
{
    int Value { get; }

    bool IsAvailable { get; }
}
